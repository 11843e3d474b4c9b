/*
 * Data contract for the worlds collection. The serialized list is held in PMWorldsListList, while
 * WorldsList returns a filtered copy that keeps only worlds whose validator reports them valid.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Torrarex.Win10.StarClub.Models
{
    [DataContract(Name = "PMWorlds")]
    [KnownType(typeof(Dictionary<string, string>))]
    public class Worlds
    {
        private List<World> _worldsList;

        [DataMember]
        public List<World> PMWorldsListList
        {
            get
            {
                return _worldsList;
            }

            set
            {
                _worldsList = value;
            }
        }

        public List<World> WorldsList
        {
            get
            {
                if (PMWorldsListList != null)
                {
                    // A new list is built on each read, so changes to the result do not affect the
                    // stored list.
                    return PMWorldsListList.Where(x => x.Validator.IsValid).ToList();
                }

                return null;
            }
        }

        [DataMember(Name = "CollectionGroupPriorityTable")]
        public List<CollectionGroupPriorityTable> CollectionGroupPriorityTableList { get; set; }

        public Worlds()
        {
            // An instance made with this constructor starts with empty lists rather than null
            // ones.
            PMWorldsListList = new List<World>();
            CollectionGroupPriorityTableList = new List<CollectionGroupPriorityTable>();
        }
    }
}
