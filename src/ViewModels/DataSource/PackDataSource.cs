/*
 * Builds one "Packs" group of tiles for the active world's packs and handles clicks on those
 * tiles. Each tile shows a localized title, star progress, lock state and unlock price. Init must
 * run first, because ClickAction and SetCrownComplete read the first entry of ItemGroups and cast
 * its items to SetItemTemplate. Clicking an opened or unlockable pack either clears a pending "can
 * be opened" flag or sets the pack active and raises ChallengePageNavigation, then saves progress.
 * Clicking a locked pack shows a dialog with the stars still needed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Windows.UI.Xaml;
using Torrarex.Win10.Core.Localization;
using Torrarex.Win10.StarClub.Helpers;
using Torrarex.Win10.StarClub.Logic;
using Torrarex.Win10.StarClub.Models;
using Torrarex.Win10.StarClub.Service;
using Torrarex.Win10.StarClub.ViewModels.ItemTemplates;
using System.Globalization;

namespace Torrarex.Win10.StarClub.ViewModels.DataSource
{
    public class PackDataSource : StarClubDataSourceBase
    {
        private const string StarPath = "ms-appx:///Torrarex.Win10.StarClub/Assets/star.png";
        private const string LockerPath = "ms-appx:///Torrarex.Win10.StarClub/Assets/locker.png";

        private readonly IStarClubManager _starClubManager;

        public Action<Pack> NavigateAction { get; set; }

        public Action<string> ShowFlyoutAction { get; set; }

        public event EventHandler<ChallengePageNavigationEventArgs> ChallengePageNavigation;

        public PackDataSource(IStarClubManager starClubManager)
        {
            _starClubManager = starClubManager;
        }

        public async Task Init()
        {
            // The group title suffix is built once before the loop, with the "[DataSet]"
            // placeholder replaced by the localized packs dataset name.
            var allCompletePhrase = CoreLocalizationManager.Instance
                                    .GetLocalizedString("DataSetCompleted")
                                    .Replace("[DataSet]", CoreLocalizationManager.Instance.GetLocalizedString("PacksDataSet"));

            var pGroup = new StarClubDataGroup("Packs");
            ItemGroups.Add(pGroup);

            // The completed count is read once and used only in the group title at the end.
            var completeCount = _starClubManager.UserProgressService.GetComplitedPacksCount(_starClubManager.WorldsSettingsService.ActiveWorld.Id);

            foreach (var packTemp in _starClubManager.WorldsSettingsService.ActiveWorld.Packs)
            {
                var isUnlock = _starClubManager.UserProgressService.IsCollectionOpened(_starClubManager.WorldsSettingsService.ActiveWorld, packTemp);

                // The "[Stars]" placeholder is blanked rather than filled, so this text comes out
                // the same for every pack.
                var toUnlock = CoreLocalizationManager.Instance
                                        .GetLocalizedString("StarsToUnlock")
                                        .Replace("[Stars]", string.Empty).Trim();

                var text = CoreLocalizationManager.Instance
                                        .GetLocalizedString(packTemp.Name);

                // With no localized string the raw pack name is used; otherwise the
                // "[PackDataSet]" placeholder and trailing whitespace are removed.
                text = text == LocalizationManagerBase.NoText
                           ? packTemp.Name
                           : text.Replace("[PackDataSet]", string.Empty).TrimEnd();

                // For example, title "Animals" with DigitNamePack "2" becomes "Animals 2".
                if (!string.IsNullOrEmpty(packTemp.DigitNamePack))
                {
                    text = string.Format(CultureInfo.CurrentCulture, "{0} {1}", text, packTemp.DigitNamePack);
                }

                var item = new SetItemTemplate(packTemp.Id)
                               {
                                   IconSourcePath = await _starClubManager.WorldsSettingsService.GetIconPath(_starClubManager.WorldsSettingsService.ActiveWorld, packTemp),
                                   OnClickAction = o => ClickAction(packTemp, (UIElement)o),
                                   PackProgress = GetStarProgress(packTemp),
                                   IsOpen = isUnlock,
                                   PriceToUnlock = packTemp.PriceOfUnlocking.ToString(CultureInfo.CurrentCulture),
                                   LockerSourceIcon = new Uri(LockerPath),
                                   StarSourceIcon = new Uri(StarPath),
                                   Title = text,
                                   State = _starClubManager.UserProgressService.GetPackState(_starClubManager.WorldsSettingsService.ActiveWorld.Id, packTemp.Id),
                                   TextToUnlock = toUnlock,
                                   IsPinnable = true,
                                   PinImageSmallSourcePath = StarPath,
                                   PinImageSourcePath = StarPath
                               };

                // A tile is flagged only when unlocking is allowed, its price is above zero and it
                // is still closed, so free packs never get the flag; ClickAction later consumes
                // it.
                if (_starClubManager.UserProgressService.IsPackCanBeUnlocked(packTemp) && packTemp.PriceOfUnlocking > 0 && !isUnlock)
                {
                    item.CanBeOpened = true;
                }

                // Only the Completed state shows the crown here; CompletedWithOutAnimation stays
                // collapsed until SetCrownComplete runs.
                item.CrownVisibility = item.State == State.Completed ? Visibility.Visible : Visibility.Collapsed;

                pGroup.Items.Add(item);
            }

            // For example, 3 completed out of 10 packs gives "3/10" followed by the completion
            // phrase.
            pGroup.Title = string.Format(
                CultureInfo.CurrentCulture,
                "{0}/{1} {2}",
                completeCount,
                _starClubManager.WorldsSettingsService.ActiveWorld.Packs.Count,
                allCompletePhrase);
        }

        /// <summary>
        /// Runs as async void from the tile click, so nothing awaits the progress save.
        /// </summary>
        private async void ClickAction(Pack pack, UIElement element)
        {
            var world = _starClubManager.WorldsSettingsService.ActiveWorld;

            if (_starClubManager.UserProgressService.IsCollectionOpened(world, pack) ||
                _starClubManager.UserProgressService.IsPackCanBeUnlocked(pack))
            {
                // A tile still flagged CanBeOpened uses up the click by clearing the flag. Only an
                // unflagged tile sets the active pack and navigates, and progress is saved in both
                // cases.
                var item =
                    ItemGroups
                        .FirstOrDefault().Items
                        .FirstOrDefault(i => ((SetItemTemplate)i).CanBeOpened && i.UniqueId == pack.Id);

                if (item != null)
                {
                    ((SetItemTemplate)item).CanBeOpened = false;
                }
                else
                {
                    _starClubManager.WorldsSettingsService.SetActivePack(pack.Id);

                    // Navigation happens only if a handler is subscribed.
                    if (ChallengePageNavigation != null)
                    {
                        ChallengePageNavigation(this, new ChallengePageNavigationEventArgs(pack.Id));
                    }
                }

                await _starClubManager.UserProgressService.SavePackUserProgress(pack);
            }
            else
            {
                // For example, a price of 50 with 35 stars earned puts "15" into the dialog text.
                var remainingStars = (pack.PriceOfUnlocking - _starClubManager.UserProgressService.GetStarsProgress()).ToString(CultureInfo.CurrentCulture);
                ErrorService.ShowDialogUserNavigationMistake(CoreLocalizationManager.Instance.GetLocalizedString("NotificationLockTile")
                    .Replace("[StarsRemaningValue]", remainingStars).Replace("[DataSet]", CoreLocalizationManager.Instance.GetLocalizedString("PackDataSet")), ShowFlyoutAction);
            }
        }

        public void SetCrownComplete()
        {
            // The query is lazy and is evaluated in the loop below. It picks items still awaiting
            // the crown animation, and each is switched to Completed with a visible crown.
            var list = ItemGroups.FirstOrDefault().Items.Where(i => ((SetItemTemplate)i).State == State.CompletedWithOutAnimation);

            foreach (SetItemTemplate item in list)
            {
                item.State = State.Completed;
                item.CrownVisibility = Visibility.Visible;
            }

            // The service is told afterwards so that the stored crown state for the active world
            // matches the tiles.
            _starClubManager.UserProgressService.UpdatePackAnimatedCrownsState(_starClubManager.WorldsSettingsService.ActiveWorld.Id);
        }

        public void Cleanup()
        {
            // The null-conditional makes Cleanup a no-op if ItemGroups is null.
            ItemGroups?.Clear();
        }

        private string GetStarProgress(Pack pack)
        {
            var progress = _starClubManager.UserProgressService.GetStarsInPack(_starClubManager.WorldsSettingsService.ActiveWorld.Id, pack);

            // The maximum is the sum of challenge difficulties; difficulties 1, 2 and 3 with 4
            // earned give "4/6".
            var maxStars = pack.Challenges.Sum(challenge => challenge.ChallengeData.Difficulty);

            return string.Format(CultureInfo.CurrentCulture, "{0}/{1}", progress, maxStars);
        }
    }
}
