/*
 * Builds the grouped tiles of the collection (world) screen and handles taps on them. Init sorts
 * the collection group priority table, gives worlds that have no group the first-priority group,
 * and then creates one StarClubDataGroup per priority entry that has worlds. Each group is filled
 * with SetItemTemplate tiles that carry progress text, unlock price and state from the user
 * progress service. A tile tap runs ChooseWorld, which shows a coming-soon popup, activates or
 * navigates to the world, or shows a locked-tile message. SetCrownComplete later turns tiles
 * completed without animation into tiles with a visible crown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.UI.Xaml;
using Torrarex.Win10.Core.Audio;
using Torrarex.Win10.Core.Localization;
using Torrarex.Win10.StarClub.Helpers;
using Torrarex.Win10.StarClub.Logic;
using Torrarex.Win10.StarClub.Models;
using Torrarex.Win10.StarClub.Service;
using Torrarex.Win10.StarClub.ViewModels.ItemTemplates;
using System.Globalization;
using Windows.UI;

namespace Torrarex.Win10.StarClub.ViewModels.DataSource
{
    public class WorldDataSource : StarClubDataSourceBase
    {
        /// <summary>
        /// Only worlds with this theme respond to taps normally; worlds with any other theme show
        /// their coming-soon label and open the coming-soon popup.
        /// </summary>
        private const string DefaultThemeForPreview = "classic";

        private readonly IStarClubManager _starClubManager;
        private readonly IStarClubCollectionStripeProvider _stripeProvider;
        private readonly AudioManager _audioManager;

        /// <summary>
        /// Handed to ErrorService so it can show the locked-tile message.
        /// </summary>
        public Action<string> ShowFlyoutAction { get; set; }
        /// <summary>
        /// Raised through DoPackPageNavigation with the world's WorldId and FileName.
        /// </summary>
        public event EventHandler<PackPageNavigationEventArgs> PackPageNavigation;

        public WorldDataSource(IStarClubManager starClubManager, IStarClubCollectionStripeProvider stripeProvider, AudioManager audioManager)
        {
            _starClubManager = starClubManager;
            _stripeProvider = stripeProvider;
            _audioManager = audioManager;
        }

        /// <summary>
        /// If the priority table is null or empty, nothing is added and ItemGroups stays as it was.
        /// </summary>
        public async Task Init()
        {
            var collectionOrder = new List<World>();

            if (_starClubManager.WorldsSettingsService.WorldsSettings.CollectionGroupPriorityTableList != null &&
                _starClubManager.WorldsSettingsService.WorldsSettings.CollectionGroupPriorityTableList.Count > 0)
            {
                // Sorted ascending, so element 0 has the lowest priority value and is the default
                // group for worlds without one.
                var collectionPriority = _starClubManager.WorldsSettingsService.WorldsSettings.CollectionGroupPriorityTableList
                                                         .OrderBy(q => q.CollectionGroupPriority).ToList();

                foreach (var w in _starClubManager.WorldsSettingsService.WorldsSettings.WorldsList)
                {
                    if (w.CollectionGroup == null)
                    {
                        // Writes the group onto the world object held in the settings, so later
                        // reads of that world see this group.
                        w.CollectionGroup = new CollectionGroup { CollectionPriority = collectionPriority[0].CollectionGroupPriority, CollectionGroupName = collectionPriority[0].CollectionGroupName };
                        collectionOrder.Add(w);
                    }
                    else
                    {
                        collectionOrder.Add(w);
                    }
                }

                // Groups are added in priority order; a world whose group name matches no table
                // entry gets no tile.
                foreach (var param in collectionPriority)
                {
                    // Within a group, tiles follow each world's CollectionGroup.CollectionPriority
                    // in ascending order.
                    var worldsInGroup = collectionOrder.FindAll(wl => wl.CollectionGroup.CollectionGroupName == param.CollectionGroupName)
                                                       .OrderBy(w => w.CollectionGroup.CollectionPriority).ToList();

                    if (!worldsInGroup.Any()) continue;

                    var title = CoreLocalizationManager.Instance.GetLocalizedString(worldsInGroup.FirstOrDefault().CollectionGroup.CollectionGroupName);
                    // If the group name has no localization (NoText), the raw group name is used
                    // as the title.
                    title = title == LocalizationManagerBase.NoText ? worldsInGroup.FirstOrDefault().CollectionGroup.CollectionGroupName : CoreLocalizationManager.Instance.GetLocalizedString(worldsInGroup.FirstOrDefault().CollectionGroup.CollectionGroupName);

                    var group = new StarClubDataGroup(param.CollectionGroupName) {Title = title};

                    ItemGroups.Add(group);
                    foreach (var currentWorld in worldsInGroup)
                    {
                        var isWorldOpened = _starClubManager.UserProgressService.IsCollectionOpened(currentWorld);

                        // Removes the [Stars] placeholder and leaves only the label; the number
                        // itself appears through PriceToUnlock.
                        var textToUnlockDesc = CoreLocalizationManager.Instance.GetLocalizedString("StarsToUnlock").Replace("[Stars]", string.Empty).Trim();

                        string worldName = "";
                        // If the dictionary is null, the key is missing or the value is empty, the
                        // check below falls back to the world's raw Name.
                        _starClubManager.DataSource.LocalizationDictionary?.TryGetValue(currentWorld.Name, out worldName);

                        if (string.IsNullOrEmpty(worldName))
                        {
                            worldName = currentWorld.Name;
                        }

                        Visibility comingSoonVisibility = Visibility.Visible;
                        if (currentWorld.Theme == DefaultThemeForPreview)
                        {
                            comingSoonVisibility = Visibility.Collapsed;
                        }

                        // OnClickAction captures isWorldOpened as it is now, so a later tap uses
                        // the opened state from when Init ran.
                        var worldTile = new SetItemTemplate(currentWorld.Id)
                        {
                            IsOpen = isWorldOpened,
                            IconSourcePath = await _starClubManager.WorldsSettingsService.GetIconPath(currentWorld),
                            Title = worldName,
                            NumberComplited = GetNumberComplitedString(currentWorld),
                            PackProgress = GetStarsReceivedInWorld(currentWorld),
                            PriceToUnlock = currentWorld.PriceOfUnlocking.ToString(CultureInfo.CurrentCulture),
                            LabelColor = Colors.Black,
                            OnClickAction = (o) => ChooseWorld(isWorldOpened, currentWorld, o as UIElement),
                            State = _starClubManager.UserProgressService.GetWorldState(currentWorld.Id),
                            TextToUnlock = textToUnlockDesc,
                            StarSourceIcon = new Uri("ms-appx:///Torrarex.Win10.StarClub/Assets/star.png"),
                            ComingSoonVisibility = comingSoonVisibility
                        };

                        // The crown shows only for State.Completed; tiles in
                        // CompletedWithOutAnimation keep it hidden until SetCrownComplete.
                        worldTile.CrownVisibility = worldTile.State == State.Completed
                            ? Visibility.Visible
                            : Visibility.Collapsed;

                        worldTile.IsNewCollection = false;

                        // Applies only to a priced world that is unlockable and still closed, and
                        // then sets the flag to true only for the classic theme.
                        if (_starClubManager.UserProgressService.IsWorldCanBeUnlocked(currentWorld) && currentWorld.PriceOfUnlocking > 0 && !isWorldOpened)
                            worldTile.CanBeOpened = currentWorld.Theme == DefaultThemeForPreview;

                        group.Items.Add(worldTile);
                    }
                }
            }
        }

        private string GetNumberComplitedString(World world)
        {
            var complitedPacksCount = _starClubManager.UserProgressService.GetComplitedPacksCount(world.Id);
            var packAmount = world.PackAmount;

            // For example, 2 completed packs out of 5 give "2/5 " followed by the lowercased
            // DataSetCompleted text, with [DataSet] replaced by the localized PacksDataSet text.
            return complitedPacksCount + "/" + packAmount + " " +CoreLocalizationManager.Instance.GetLocalizedString("DataSetCompleted").Replace("[DataSet]", CoreLocalizationManager.Instance.GetLocalizedString("PacksDataSet")).ToLower();
        }

        private string GetStarsReceivedInWorld(World world)
        {
            var receivedStarsPacks = _starClubManager.UserProgressService.GetStarsProgress(world.Id);
            var overallCountPacks = world.StarAmount;

            // For example, 12 stars earned out of 30 give "12/30".
            return receivedStarsPacks + "/" + overallCountPacks;
        }

        private void ChooseWorld(bool isWorldOpened, World world, UIElement element)
        {
            if (world.Theme != DefaultThemeForPreview)
            {
                _audioManager.PlaySound(CommonSounds.ButtonClick);
                _starClubManager.StarClubViewProvider.ShowPreviewPopupComingSoon();
                return;
            }

            if (isWorldOpened || _starClubManager.UserProgressService.IsWorldCanBeUnlocked(world))
            {
                var currentCollection = _starClubManager.UserProgressService.IsWorldLock(world);

                // Looks only in the first group for a tile still flagged CanBeOpened with this id.
                // If one is found, the first tap clears the flag and makes the world active
                // without navigating, and later taps navigate.
                var tileInGroupToRemove = ItemGroups.FirstOrDefault().Items.FirstOrDefault(i => ((SetItemTemplate)i).CanBeOpened && i.UniqueId == world.Id);

                if (tileInGroupToRemove != null)
                {
                    ((SetItemTemplate)tileInGroupToRemove).CanBeOpened = false;

                    _starClubManager.WorldsSettingsService.SetActiveWorldBySettings(world.FileName);

                    return;
                }
                DoPackPageNavigation(new PackPageNavigationEventArgs(world.WorldId, world.FileName));
            }
            else
            {
                // For example, a price of 50 with 32 stars earned inserts "18" into the
                // NotificationLockTile text.
                var remainingStars = (world.PriceOfUnlocking - _starClubManager.UserProgressService.GetStarsProgress()).ToString(CultureInfo.CurrentCulture);

                ErrorService.ShowDialogUserNavigationMistake(CoreLocalizationManager.Instance.GetLocalizedString("NotificationLockTile")
                                                                                  .Replace("[StarsRemaningValue]", remainingStars)
                                                                                  .Replace("[DataSet]", CoreLocalizationManager.Instance.GetLocalizedString("CollectionDataSet")), ShowFlyoutAction);
            }
        }

        private void DoPackPageNavigation(PackPageNavigationEventArgs e)
        {
            // Copies the handler to a local first, so a subscriber removed between the check and
            // the call cannot cause a null invocation.
            var handler = PackPageNavigation;
            handler?.Invoke(this, e);
        }

        public void SetCrownComplete()
        {
            IEnumerable<StarClubTileItem> setItemToSetCrowns = new List<StarClubTileItem>();

            // Joins the items from all groups whose state is CompletedWithOutAnimation into one
            // sequence; each item is cast to SetItemTemplate.
            setItemToSetCrowns = ItemGroups.Aggregate(setItemToSetCrowns, (current, starClubDataGroup) => current.Concat(starClubDataGroup.Items.Where(i => ((SetItemTemplate)i).State == State.CompletedWithOutAnimation)));

            foreach (SetItemTemplate setItem in setItemToSetCrowns)
            {
                setItem.State = State.Completed;
                setItem.CrownVisibility = Visibility.Visible;
            }

            // Runs after the tiles are updated so the progress service records the crowns as
            // shown.
            _starClubManager.UserProgressService.UpdateWorldAnimatedCrownsState();
        }
    }
}
