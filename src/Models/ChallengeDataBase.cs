/*
 * Serializable base for a challenge's response data: the date, coin count, key, completion flag,
 * lose count and difficulty. Every path that sets Date, whether a constructor, a caller or the
 * serializer, goes through the setter, so the stored value is always labelled UTC.
 */
using System;
using System.Runtime.Serialization;

namespace Torrarex.Win10.StarClub.Models
{
    /// <summary>
    /// Base response data of a challenge.
    /// </summary>
    [DataContract]
    public class ChallengeDataBase
    {
        private DateTime _date;

        public ChallengeDataBase()
        {
        }

        /// <summary>
        /// Sets Date through the property, so the UTC relabelling in the setter also applies here.
        /// </summary>
        public ChallengeDataBase(DateTime currentDate)
        {
            Date = currentDate;
        }

        [DataMember]
        public DateTime Date
        {
            get { return _date; }
            set
            {
                _date = value;
                // SpecifyKind changes only the Kind label and leaves the ticks alone, so a local
                // 10:00 becomes 10:00 UTC rather than being converted.
                _date = DateTime.SpecifyKind(_date, DateTimeKind.Utc);
            }
        }

        [DataMember]
        public int Coins { get; set; }

        /// <summary>
        /// Serialized under the name "Key" rather than "Id".
        /// </summary>
        [DataMember(Name = "Key")]
        public string Id { get; set; }

	    [DataMember]
	    public bool Completed { get; set; }

        [DataMember]
        public int LoseTimes { get; set; }

        [DataMember]
        public int Difficulty { get; set; }
    }
}
