/*
 * Makes a new tile under its own id from another item, copying only Title, Background and Icon and
 * setting the RTL flip once from the current layout direction.
 */
using Torrarex.Win10.Core.Localization;

namespace Torrarex.Win10.StarClub.ViewModels.ItemTemplates
{
    public class WorldItemTemplate : StarClubTileItem
    {
        public WorldItemTemplate(string uniqueId, StarClubTileItem item)
            : base(uniqueId)
        {
            Title = item.Title;
            Background = item.Background;
            Icon = item.Icon;
            FlipBackgroundForRTL = LocalizationManagerBase.IsRightToLeft;
        }
    }
}
