using System.Runtime.Serialization;

namespace Torrarex.Win10.StarClub.Models
{

	/// <summary>
	/// Represents the JSON Object 'CollectionGroupPriorityTable' from the StarclubConfig.json
	/// </summary>
	[DataContract]
	public class CollectionGroupPriorityTable
	{
		/// <summary>
		/// Gets or sets the collection group priority.
		/// </summary>
		/// <value>The collection group priority.</value>
		[DataMember]
		public int CollectionGroupPriority { get; set; }


		/// <summary>
		/// Gets or sets the name of the collection group.
		/// </summary>
		/// <value>The name of the collection group.</value>
		[DataMember]
		public string CollectionGroupName { get; set; }
	}
}
