/*
 * A tile item that also acts as a group: it owns a child list of tiles, which callers such as
 * ChallengeDataSource.Init fill, and two header click commands.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Torrarex.Win10.StarClub.ViewModels.ItemTemplates
{
    public class StarClubDataGroup : StarClubTileItem
    {
        public ICommand HeaderClick { get; set; }
        public ICommand SubHeaderClick { get; set; }

        /// <summary>
        /// Get-only and created once, so bound views always see the same collection and follow its
        /// adds and clears.
        /// </summary>
        public ObservableCollection<StarClubTileItem> Items { get; } = new ObservableCollection<StarClubTileItem>();

        public StarClubDataGroup(string uniqueId)
            : base(uniqueId)
        { }
    }
}
