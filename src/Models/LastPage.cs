/*
 * Data contract named LastPage that wraps a single string-to-string dictionary.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Torrarex.Win10.StarClub.Models
{
    [DataContract(Name = "LastPage")]
    [KnownType(typeof(Dictionary<string,string>))]
    public class LastPage
    {
        [DataMember]
        public Dictionary<string, string> LastPageDictionary { get; set; }
    }
}
