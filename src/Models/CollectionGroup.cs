using System.Runtime.Serialization;

namespace Torrarex.Win10.StarClub.Models
{

	/// <summary>
	/// Represents the CollectionGroup JSON structure:
	/// "CollectionGroup" : 
    ///        { 
    ///         "CollectionPriority" : 1, 
    ///         "CollectionGroupName" : "CollectionGroup_A"
    ///        }
	/// </summary>
    [DataContract]
	public class CollectionGroup
	{
		/// <summary>
		/// Gets or sets the collection priority.
		/// </summary>
		/// <value>The collection priority.</value>
		[DataMember]
		public int CollectionPriority { get; set; }


		/// <summary>
		/// Gets or sets the name of the collection group.
		/// </summary>
		/// <value>The name of the collection group.</value>
		[DataMember]
		public string CollectionGroupName { get; set; }	
	}
}
