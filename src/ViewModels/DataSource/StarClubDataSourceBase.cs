using System.Collections.ObjectModel;
using System.Linq;
using Torrarex.Win10.StarClub.ViewModels.ItemTemplates;

namespace Torrarex.Win10.StarClub.ViewModels.DataSource
{
    /// <summary>
    /// Base class for any data sources in Star club.
    /// </summary>
    public abstract partial class StarClubDataSourceBase
    {
        /// <summary>
        /// All groups of result data source
        /// </summary>
        public ObservableCollection<StarClubDataGroup> ItemGroups { get; private set; }

        /// <summary>
        /// Adding groups in the data source
        /// </summary>
        /// <param name="group"></param>
        protected void AddGroup(StarClubDataGroup group)
        {
            // The collection is created lazily on the first added group, so ItemGroups is null
            // until then.
            if (ItemGroups == null)
            {
                ItemGroups = new ObservableCollection<StarClubDataGroup>();
            }
            ItemGroups.Add(group);
        }

        /// <summary>
        /// After this, ItemGroups is null until the next AddGroup, and Cleanup has nothing to clear.
        /// </summary>
        public void RemoveItems()
        {
            ItemGroups = null;
        }

        public virtual void Cleanup()
        {
            if (ItemGroups == null)
            {
                return;
            }

            // Each item is cleared before the groups are removed, while they are still reachable.
            var items = ItemGroups.SelectMany(group => group.Items);
            foreach (var item in items)
            {
                item.Clear();
            }
            ItemGroups.Clear();
        }
    }
}
