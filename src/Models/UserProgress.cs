/*
 * Root of a user's saved progress: worlds serialized as "PMWorldsListList" and a sorted set of
 * shown FUE keys.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Torrarex.Win10.StarClub.Models
{
    [DataContract(Name = "UserProgress")]
    [KnownType(typeof(Dictionary<string, string>))]
    public class UserProgress
    {
        [DataMember(Name = "PMWorldsListList")]
        public List<UserWorldProgress> Worlds { get; set; }

        [DataMember]
        public SortedSet<string> FueShowed { get; set; }

        /// <summary>
        /// Has no DataMember, so it is not serialized.
        /// </summary>
        public int Stars { get; set; }

        public UserProgress()
        {
            Worlds = new List<UserWorldProgress>();
            FueShowed = new SortedSet<string>();
        }

        /// <summary>
        /// True only when both collections are empty. It throws if either collection has been set
        /// to null.
        /// </summary>
        public bool IsEmpty()
        {
            return Worlds.Count == 0 && FueShowed.Count == 0;
        }
    }
}
