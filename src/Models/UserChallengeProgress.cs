using System.Runtime.Serialization;
using Torrarex.Win10.StarClub.Helpers;

namespace Torrarex.Win10.StarClub.Models
{
	[DataContract(Name = "ChallengeData")]

	public class UserChallengeProgress
	{
		[DataMember(Name = "ID")]
		public string Id { get; set; }
		[DataMember]
		public State State { get; set; }
		[DataMember]
		public int LoseCount { get; set; }
		[DataMember]
		public int WinCount { get; set; }
		[DataMember]
		public int Difficulty { get; set; }
		/// <summary>
		/// Needed only after all win/lose progressbar animations are done and packs and world state should updates
		/// </summary>
		public State StateBeforeStart { get; set; }

		/// <summary>
		/// challenge.ChallengeData must not be null or this throws.
		/// </summary>
		public UserChallengeProgress(StarClubChallenge challenge)
		{
			Id = challenge.Id;
			Difficulty = challenge.ChallengeData.Difficulty;
			State = challenge.ChallengeData.Completed ? State.Completed : State.NotCompleted;
			LoseCount = 0;
			WinCount = 0;
			// Saves the starting state so that later updates can compare against it.
			StateBeforeStart = State;
		}
	}
}
