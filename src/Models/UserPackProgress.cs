/*
 * Per-user progress for one pack, serialized as "PMPack" with its challenge progress under
 * "PMChallenges". It is built either empty or from a Pack definition, and Merger reads
 * ChallengesCount from it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Torrarex.Win10.StarClub.Helpers;

namespace Torrarex.Win10.StarClub.Models
{
    [DataContract(Name = "PMPack")]
    public class UserPackProgress
    {
        [DataMember(Name = "ID")]
        public string Id { get; set; }

        [DataMember]
        public State State { get; set; }

        [DataMember]
        public bool LockedAtBeginning { get; set; }
        [DataMember]
        public int CompleteBonus { get; set; }

        [DataMember(Name = "PMChallenges")]
        public List<UserChallengeProgress> Challenges { get; set; }

        [DataMember]
        public int ChallengesCount { get; set; }

        /// <summary>
        /// Starts with a random GUID Id, an empty challenge list and NotCompleted.
        /// </summary>
        public UserPackProgress()
        {
            Id = Guid.NewGuid().ToString();
            Challenges = new List<UserChallengeProgress>();
            State = State.NotCompleted;
        }

        public UserPackProgress(Pack pack)
        {
            Id = pack.Id;
            CompleteBonus = pack.CompleteBonus;
            State = State.NotCompleted;
            Challenges = new List<UserChallengeProgress>();
            // Pack.Challenges holds only valid challenges and builds a new list on each read. When
            // it is null, the list stays empty and ChallengesCount stays 0.
            if (pack.Challenges != null)
            {
                foreach (var challenge in pack.Challenges)
                {
                    Challenges.Add(new UserChallengeProgress(challenge));
                }
            }
            // The pack starts locked only when its price is above 0, so a price of 0 gives false.
            LockedAtBeginning = pack.PriceOfUnlocking > 0;
            if (pack.Challenges != null)
                ChallengesCount = pack.Challenges.Count;
        }
    }
}
