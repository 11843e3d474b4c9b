/*
 * Builds the collections, packs and challenges view models and the header over a Club fixture, and
 * checks the tiles they produce and how taps, the back key and state updates act on them. The
 * Collections and Packs helpers construct and initialise a screen, Tile finds a tile by unique id
 * across all groups, and EarnElevenStars finishes farm so that ocean (8 stars) and jungle (6
 * stars) become affordable. Taps go through each tile's OnClickAction, and data source events and
 * ShowFlyoutAction are hooked to record navigations and flyout texts. Hints, popups, sounds and
 * page changes are read back from the fixture.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Torrarex.Win10.Core.Audio;
using Torrarex.Win10.StarClub.Helpers;
using Torrarex.Win10.StarClub.Models;
using Torrarex.Win10.StarClub.Tests.Helpers;
using Torrarex.Win10.StarClub.ViewModels;
using Torrarex.Win10.StarClub.ViewModels.DataSource;
using Torrarex.Win10.StarClub.ViewModels.ItemTemplates;
using Windows.UI.Xaml;
using Xunit;

namespace Torrarex.Win10.StarClub.Tests
{
    /// <summary>
    /// The view models of the collections, packs and challenges screens.
    /// </summary>
    public class ScreenTests
    {
        private static async Task<StartClubCollectionsControlViewModel> Collections(Club club, TestStripes stripes = null)
        {
            // A new TestStripes is used unless the caller passes one in order to inspect dropped
            // stripes.
            var screen = new StartClubCollectionsControlViewModel(club.Manager, club.NavigationManager, stripes ?? new TestStripes(), club.Audio, club.Keyboard);
            await screen.InitializeAsync();
            return screen;
        }

        private static async Task<StarClubPackControlViewModel> Packs(Club club)
        {
            var screen = new StarClubPackControlViewModel(club.Manager, club.Audio, club.NavigationManager, club.Keyboard);
            // The packs screen is always built for world 201 from Animals.js.
            await screen.InitializeAsync(201, "Animals.js");
            return screen;
        }

        private static SetItemTemplate Tile(CollectionViewModelBase screen, string id)
        {
            // Searches every group; First throws when no tile has the id, and the cast expects a
            // SetItemTemplate.
            return (SetItemTemplate)screen.Model.ItemGroups.SelectMany(g => g.Items).First(t => t.UniqueId == id);
        }

        /// <summary>
        /// Finishes the farm pack and reloads, which leaves the player 11 stars.
        /// </summary>
        private static async Task EarnElevenStars(Club club)
        {
            await club.EnterPack("farm");
            await club.Manager.CompleteActivePack();
            // The reload is what makes the 11 stars count, as in the progress tests.
            await club.Manager.UserProgressService.Load();
        }

        [Fact]
        public async Task Collections_InitializeAsync_BuildsAGroupOfWorldTilesPerPriorityEntry()
        {
            using var club = new Club();
            // A localization entry replaces the title shown on the world's tile.
            club.Manager.DataSource.LocalizationDictionary["Animals"] = "Wild animals";

            var screen = await Collections(club);

            // Groups follow the two priority entries: animals and ocean fall in Nature, which
            // leaves space in Sky.
            Assert.Equal(new[] { "Nature", "Sky" }, screen.Model.ItemGroups.Select(g => g.Title));
            Assert.Equal(new[] { "animals", "ocean" }, screen.Model.ItemGroups[0].Items.Select(t => t.UniqueId));
            var animals = Tile(screen, "animals");
            // Animals shows 0 of 2 packs and 0 of 17 stars, is free and is open.
            Assert.Equal(("Wild animals", "0/2 packs completed", "0/17", "0", true), (animals.Title, animals.NumberComplited, animals.PackProgress, animals.PriceToUnlock, animals.IsOpen));
            Assert.EndsWith("animals.png", animals.IconSourcePath);
            var ocean = Tile(screen, "ocean");
            // Ocean is closed, cannot be opened at zero stars and hides its crown.
            Assert.Equal(("Ocean", false, false, Visibility.Collapsed), (ocean.Title, ocean.IsOpen, ocean.CanBeOpened, ocean.CrownVisibility));
            Assert.Equal(Visibility.Visible, Tile(screen, "space").ComingSoonVisibility);
            Assert.Equal("STAR CLUB", screen.Header);
            Assert.Same(screen.Model.ItemGroups, screen.ItemsDataSource.Source);
            // At zero stars the welcome hint is shown once.
            Assert.Equal("Welcome to Star Club! Win challenges to earn stars.", Assert.Single(club.Views.Hints));
        }

        [Fact]
        public async Task Collections_EmptyCatalogue_SendsThePlayerToTheMainPage()
        {
            using var club = new Club();
            // A catalogue with no worlds and no priority entries.
            club.Write("103/101/Worlds/Worlds.js", """{ "PMWorldsListList": [], "CollectionGroupPriorityTable": [] }""");

            var screen = await Collections(club);

            // Model stays null and the player is sent to the main page.
            Assert.Null(screen.Model);
            Assert.IsType<MainPage>(Assert.Single(club.Pages));
        }

        [Fact]
        public async Task Collections_LockedWorldTheStarsDoNotPayFor_ShowsTheStarsStillNeeded()
        {
            using var club = new Club();
            var screen = await Collections(club);
            var flyouts = new List<string>();
            ((WorldDataSource)screen.Model).ShowFlyoutAction = flyouts.Add;

            // Ocean costs 8 stars and the player has 0, so the tap shows a flyout with the 8 still
            // needed instead of unlocking.
            Tile(screen, "ocean").OnClickAction(null);

            Assert.Equal("Earn 8 more stars to unlock this collection.", Assert.Single(flyouts));
        }

        [Fact]
        public async Task Collections_AffordableWorld_FirstTapMakesItActive_ASecondTapOpensItsPacks()
        {
            using var club = new Club();
            await EarnElevenStars(club);
            var screen = await Collections(club);
            PackPageNavigationEventArgs opened = null;
            ((WorldDataSource)screen.Model).PackPageNavigation += (sender, e) => opened = e;
            var ocean = Tile(screen, "ocean");
            // With 11 stars ocean's price of 8 is covered.
            Assert.True(ocean.CanBeOpened);

            // The first tap unlocks ocean and makes it active but does not navigate, and
            // CanBeOpened turns off.
            ocean.OnClickAction(null);
            Assert.False(ocean.CanBeOpened);
            Assert.Equal("ocean", club.Manager.WorldsSettingsService.ActiveWorld.Id);
            Assert.Null(opened);

            // The second tap raises PackPageNavigation with world 202 and Ocean.js.
            ocean.OnClickAction(null);
            Assert.Equal((202, "Ocean.js"), (opened.WorldId, opened.WorldName));
        }

        [Fact]
        public async Task Collections_WorldOfAnotherTheme_ShowsComingSoonInsteadOfOpening()
        {
            using var club = new Club();
            var screen = await Collections(club);
            var opened = false;
            ((WorldDataSource)screen.Model).PackPageNavigation += (sender, e) => opened = true;

            // Space belongs to another theme: the tap plays one button click and counts a Coming
            // soon popup, with no navigation.
            Tile(screen, "space").OnClickAction(null);

            Assert.Equal(1, club.Views.ComingSoonPopups);
            Assert.Equal(CommonSounds.ButtonClick, Assert.Single(club.Audio.Played));
            Assert.False(opened);
        }

        [Fact]
        public async Task Collections_DropStripeUpdateAndBackKey()
        {
            using var club = new Club();
            // Both animals packs are completed, which leaves the world in
            // CompletedWithOutAnimation.
            await club.EnterPack("farm");
            await club.Manager.CompleteActivePack();
            club.Manager.WorldsSettingsService.SetActivePack("jungle");
            await club.Manager.CompleteActivePack();
            var stripes = new TestStripes();
            var screen = await Collections(club, stripes);
            var animals = Tile(screen, "animals");
            animals.IsNewCollection = true;

            // Dropping the same stripe twice reaches TestStripes only once and clears
            // IsNewCollection.
            screen.DropStripe("animals");
            screen.DropStripe("animals");
            Assert.Equal("animals", Assert.Single(stripes.Dropped));
            Assert.False(animals.IsNewCollection);

            Assert.Equal(State.CompletedWithOutAnimation, animals.State);
            // Update promotes the world to Completed on the tile and in the progress service, and
            // shows the crown.
            screen.Update();
            Assert.Equal((State.Completed, Visibility.Visible), (animals.State, animals.CrownVisibility));
            Assert.Equal(State.Completed, club.Manager.UserProgressService.GetWorldState("animals"));

            // Back leads to the main page with a single click sound.
            club.Keyboard.PressBack();
            Assert.IsType<MainPage>(club.Pages.Last());
            Assert.Equal(CommonSounds.ButtonClick, Assert.Single(club.Audio.Played));
        }

        [Fact]
        public async Task Packs_InitializeAsync_BuildsThePackTilesHeaderAndStars()
        {
            using var club = new Club();
            // The manager is prepared before the packs screen loads world 201.
            await club.Manager.ComeToPuzzleModeAndLoadData();

            var screen = await Packs(club);

            Assert.Equal(("Animals", "0/17"), (screen.Header, screen.StarStatistic));
            Assert.Equal("0/2 packs completed", screen.Model.ItemGroups[0].Title);
            var farm = Tile(screen, "farm");
            // Titles join the pack's Name and DigitNamePack, so farm with "1" becomes "Farm 1";
            // farm holds 6 stars.
            Assert.Equal(("Farm 1", "0/6", true), (farm.Title, farm.PackProgress, farm.IsOpen));
            Assert.EndsWith("farm.png", farm.IconSourcePath);
            var jungle = Tile(screen, "jungle");
            // At zero stars jungle is closed, shows its price of 6 and cannot be opened.
            Assert.Equal(("Jungle 2", false, "6", "stars to unlock", false), (jungle.Title, jungle.IsOpen, jungle.PriceToUnlock, jungle.TextToUnlock, jungle.CanBeOpened));
            // The packs screen shows no hint at zero stars.
            Assert.Empty(club.Views.Hints);
        }

        [Fact]
        public async Task Packs_TapOnAnOpenPack_SelectsItNavigatesAndSaves()
        {
            using var club = new Club();
            await club.Manager.ComeToPuzzleModeAndLoadData();
            var screen = await Packs(club);
            string opened = null;
            ((PackDataSource)screen.Model).ChallengePageNavigation += (sender, e) => opened = e.PackId;

            // Tapping an open pack makes it active, fills three challenge transfer sources, raises
            // ChallengePageNavigation and saves progress with farm as the only stored pack.
            Tile(screen, "farm").OnClickAction(null);

            Assert.Equal("farm", opened);
            Assert.Equal("farm", club.Manager.WorldsSettingsService.ActivePack.Id);
            Assert.Equal(3, club.Manager.DataSource.ChallengeTransferDataSources.Count);
            var saved = await club.ReadProgress<UserProgress>(Constants.UserProgressFilename + Constants.ArkArchiveExtention);
            Assert.Equal("farm", Assert.Single(Assert.Single(saved.Worlds).Packs).Id);
        }

        [Fact]
        public async Task Packs_LockedPack_ShowsTheStarsNeeded_OrOpensOnTheFirstAffordableTap()
        {
            using var club = new Club();
            await club.Manager.ComeToPuzzleModeAndLoadData();
            var flyouts = new List<string>();
            var screen = await Packs(club);
            ((PackDataSource)screen.Model).ShowFlyoutAction = flyouts.Add;
            Tile(screen, "jungle").OnClickAction(null);
            // 6 stars are needed, starting from 0.
            Assert.Equal("Earn 6 more stars to unlock this pack.", Assert.Single(flyouts));

            await EarnElevenStars(club);
            // The screen is rebuilt so that its tiles reflect the 11 stars.
            screen = await Packs(club);
            string opened = null;
            ((PackDataSource)screen.Model).ChallengePageNavigation += (sender, e) => opened = e.PackId;
            var jungle = Tile(screen, "jungle");
            Assert.True(jungle.CanBeOpened);
            Assert.Equal("You have enough stars to unlock a new pack. Tap it to unlock it.", Assert.Single(club.Views.Hints));

            // The first affordable tap unlocks jungle without navigating; only the second tap
            // opens its challenges.
            jungle.OnClickAction(null);
            Assert.False(jungle.CanBeOpened);
            Assert.Null(opened);
            Assert.True(club.Manager.UserProgressService.IsCollectionOpened(club.Manager.WorldsSettingsService.ActiveWorld, club.Manager.WorldsSettingsService.ActiveWorld.Packs[1]));
            jungle.OnClickAction(null);
            Assert.Equal("jungle", opened);
        }

        [Fact]
        public async Task Packs_UpdateState_TurnsTheCrownOfAFinishedPackOn()
        {
            using var club = new Club();
            await club.EnterPack("farm");
            await club.Manager.CompleteActivePack();
            var screen = await Packs(club);
            var farm = Tile(screen, "farm");
            // After CompleteActivePack, farm sits in CompletedWithOutAnimation with its crown
            // hidden.
            Assert.Equal((State.CompletedWithOutAnimation, Visibility.Collapsed), (farm.State, farm.CrownVisibility));

            // UpdateState promotes farm to Completed on the tile and in the progress service, and
            // shows the crown.
            screen.UpdateState();

            Assert.Equal((State.Completed, Visibility.Visible), (farm.State, farm.CrownVisibility));
            Assert.Equal(State.Completed, club.Manager.UserProgressService.GetPackState("animals", "farm"));
        }

        [Fact]
        public async Task Challenges_Initialize_BuildsTilesFromTheHostsTitlesWithRibbonsForTheWon()
        {
            using var club = new Club();
            await club.EnterPack("farm");
            club.Play("farm-1");
            var screen = new StarClubChallengesControlViewModel(club.Manager, club.Audio, club.NavigationManager, club.Keyboard);

            screen.Initialize();

            var tiles = screen.Model.ItemGroups[0].Items.Cast<ChallengeTileItemTemplate>().ToList();
            // The second tile takes "Deal 2" as its title and "big words" and "20" as its
            // subtitles from the host data, with its background named after the data id.
            Assert.Equal(("Deal 2", "big words", "20", 2, "deal-102.png"), (tiles[1].Title, tiles[1].SubTitle, tiles[1].SubTitleSecond, tiles[1].Difficulty, tiles[1].BackgroundSourcePath));
            // Only the won farm-1 shows a ribbon, and it accounts for 1 of farm's 6 stars.
            Assert.Equal(new[] { Visibility.Visible, Visibility.Collapsed, Visibility.Collapsed }, tiles.Select(t => t.RibbonVisibility));
            Assert.Equal("1/6", screen.StarStatistic);
            Assert.Equal("Farm 1", screen.GetLocalizedPackName());
            Assert.False(((ChallengeDataSource)screen.Model).IsNeedStartAnimation);
        }

        [Fact]
        public async Task Challenges_ATitleWithoutAColonOrHostData_LeavesTheTitleEmpty()
        {
            using var club = new Club();
            await club.EnterPack("farm");
            // A title without a colon, and the removal of the second host entry, exercise the
            // fallbacks.
            club.Manager.DataSource.ChallengeTransferDataSources[0].Title = "Big words 10";
            club.Manager.DataSource.ChallengeTransferDataSources.RemoveAt(1);
            var screen = new StarClubChallengesControlViewModel(club.Manager, club.Audio, club.NavigationManager, club.Keyboard);

            screen.Initialize();

            var tiles = screen.Model.ItemGroups[0].Items.Cast<ChallengeTileItemTemplate>().ToList();
            // Without a colon the title is empty and the text splits into "Big words" and the
            // trailing "10".
            Assert.Equal(("", "Big words", "10"), (tiles[0].Title, tiles[0].SubTitle, tiles[0].SubTitleSecond));
            // The tile whose host data was removed gets three empty strings.
            Assert.Equal(("", "", ""), (tiles[1].Title, tiles[1].SubTitle, tiles[1].SubTitleSecond));
        }

        [Fact]
        public async Task Challenges_CLearupThenInit_CountsTheWonOnce_AndCleanupAfterRemoveItemsDoesNothing()
        {
            using var club = new Club();
            await club.EnterPack("farm");
            club.Play("farm-1");
            var model = new ChallengeDataSource(club.Manager);
            model.Init();

            // CLearup followed by Init must count farm-1 once, not twice.
            model.CLearup();
            model.Init();
            Assert.Equal(1, model.CompletedChallengesCount);

            // After RemoveItems, Cleanup leaves ItemGroups null without throwing.
            model.RemoveItems();
            model.Cleanup();
            Assert.Null(model.ItemGroups);
        }

        [Fact]
        public async Task Challenges_AChallengeJustWonIsAnimatedOnce()
        {
            using var club = new Club();
            await club.EnterPack("farm");
            // The handler finishes every selected challenge at once as won.
            club.Manager.ChallengeSelected += (sender, e) => e.FinishedChallengeAction(ChallengeState.Completed);
            // Navigating to farm-3 selects it, so the handler marks it won.
            await club.Manager.Navigation.NavigateToGameplay(club.Manager.WorldsSettingsService.ActivePack.Challenges[2]);
            var screen = new StarClubChallengesControlViewModel(club.Manager, club.Audio, club.NavigationManager, club.Keyboard);

            screen.Initialize();
            var won = (ChallengeTileItemTemplate)screen.Model.ItemGroups[0].Items[2];
            // The just-won tile is animated, with its ribbon hidden until the animation ends.
            Assert.True(((ChallengeDataSource)screen.Model).IsNeedStartAnimation);
            Assert.Equal((true, Visibility.Collapsed), (won.IsAnimated, won.RibbonVisibility));

            // UpdateChallenges ends the animation, shows the ribbon and adds farm-3's 3 stars,
            // giving 3 of 6.
            screen.UpdateChallenges("farm-3");
            Assert.Equal((false, Visibility.Visible, "3/6"), (won.IsAnimated, won.RibbonVisibility, screen.StarStatistic));

            var again = new StarClubChallengesControlViewModel(club.Manager, club.Audio, club.NavigationManager, club.Keyboard);
            again.Initialize();
            // A new screen does not animate farm-3 again.
            Assert.False(((ChallengeDataSource)again.Model).IsNeedStartAnimation);
        }

        [Fact]
        public async Task Header_ShowsTheCount_AndRisesToIt_AfterProgressGrows()
        {
            using var club = new Club();
            await club.EnterPack("farm");
            // This header is created before any play, so it shows 0.
            var header = new HeaderPanelViewModel(club.Manager);
            club.Play("farm-1");
            club.Play("farm-2");
            await club.Manager.UserProgressService.Save();
            var loadedHeader = new HeaderPanelViewModel(club.Manager);
            await club.Manager.UserProgressService.Load();

            // After the load the second header shows 3: farm-1's 1 plus farm-2's 2.
            Assert.Equal(("0", "3"), (header.StarsCount, loadedHeader.StarsCount));
            // The first header sees that the received star count differs from the one it shows;
            // the second does not.
            Assert.True(header.IsCountStarsReceiveChanged());
            Assert.False(loadedHeader.IsCountStarsReceiveChanged());

            header.UpdateStarsCount();
            // UpdateStarsCount changes the count asynchronously, so the test polls for up to 50 ×
            // 100 ms, about 5 seconds.
            for (var wait = 0; wait < 50 && header.StarsCount != "3"; wait++)
            {
                await Task.Delay(100);
            }
            Assert.Equal("3", header.StarsCount);
        }
    }
}
