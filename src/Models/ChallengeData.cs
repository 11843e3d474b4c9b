using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Torrarex.Win10.StarClub.Models
{
    [DataContract]
    [KnownType(typeof(Dictionary<string, string>))]
    public class ChallengeData : ChallengeDataBase
    {
        [DataMember]
        public bool AdditionalDataNeeded { get; set; }

        [DataMember]
        public Dictionary<string, string> Data { get; set; }

        /// <summary>
        /// Date is set from the UTC clock, so the base setter's UTC label holds.
        /// </summary>
        public ChallengeData(Dictionary<string, string> data)
        {
            Data = data;
            Date = DateTime.UtcNow;
        }
    }
}
