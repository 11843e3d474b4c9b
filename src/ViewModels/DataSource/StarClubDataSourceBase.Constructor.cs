/*
 * Starts every data source with an empty observable group collection, which subclasses such as
 * PackDataSource then fill.
 */
using System.Collections.ObjectModel;
using Torrarex.Win10.StarClub.ViewModels.ItemTemplates;

namespace Torrarex.Win10.StarClub.ViewModels.DataSource
{
    public partial class StarClubDataSourceBase
    {
        public StarClubDataSourceBase()
        {
            ItemGroups = new ObservableCollection<StarClubDataGroup>();
        }
    }
}
