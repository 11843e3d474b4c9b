/*
 * Drives a StarClubManager built by Club through the player's paths: entering the club online and
 * offline, a network change while on a club page, picking a challenge and reporting the game's
 * result, the hint popups and the preloader. Each test makes its own Club and asserts on what it
 * recorded: dialogs, pages, navigation requests, hints and preloader overlays. FueService and
 * PreloaderService are static, so state carried between tests is cleared by Club.Dispose, and the
 * preloader test also unhooks its own handler.
 */
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Torrarex.Win10.StarClub.Helpers;
using Torrarex.Win10.StarClub.Service;
using Torrarex.Win10.StarClub.Service.CommunicateData;
using Torrarex.Win10.StarClub.Tests.Helpers;
using Torrarex.Win10.StarClub.ViewModels;
using Windows.UI;
using Xunit;

namespace Torrarex.Win10.StarClub.Tests
{
    /// <summary>
    /// Entering the club, playing a challenge, the hints and the preloader.
    /// </summary>
    public class FlowTests
    {
        /// <summary>
        /// Club.Dialog records each retry dialog as "header: message", so this is the full entry:
        /// header "Internet needed", then the message.
        /// </summary>
        private const string OfflineDialog = "Internet needed: Connect to the internet to play Star Club.";

        [Fact]
        public async Task ComeToPuzzleModeAndLoadData_Online_LoadsSettingsAndProgress()
        {
            using var club = new Club();
            // The flag is set on the first manager and read back from a second manager built on
            // the same folders, so it must be saved and then loaded again by
            // ComeToPuzzleModeAndLoadData.
            await club.Manager.UserProgressService.SetFueIsShown("FirstEnterMessage");
            var manager = club.Build();

            await manager.ComeToPuzzleModeAndLoadData();

            Assert.True(manager.WorldsSettingsService.IsWorldsSettingsLoaded);
            Assert.True(manager.UserProgressService.IsFueShown("FirstEnterMessage"));
            Assert.False(manager.NavigatedFromMode);
            // Online entry should show no dialog and leave the current page alone.
            Assert.Empty(club.Dialogs);
            Assert.Empty(club.Pages);
        }

        [Fact]
        public async Task ComeToPuzzleModeAndLoadData_OfflineDeclined_SendsThePlayerToTheMainPage()
        {
            using var club = new Club();
            // Club.Answer still gives false, so the player declines the retry dialog.
            club.Network.InternetAccess = false;

            await club.Manager.ComeToPuzzleModeAndLoadData();

            Assert.Equal(OfflineDialog, Assert.Single(club.Dialogs));
            Assert.IsType<MainPage>(Assert.Single(club.Pages));
            // Declining should both navigate the shared NavigationManager to MainPage and raise a
            // Home request on the manager's Navigation.
            Assert.Equal(NavigationTarget.Home, Assert.Single(club.Requests));
            Assert.True(club.Manager.Navigation.IsErrorAndExitMainMenu);
            Assert.True(club.Manager.NavigatedFromMode);
        }

        [Fact]
        public async Task ComeToPuzzleMode_OfflineRetriedOnceOnline_StaysInTheClub()
        {
            using var club = new Club();
            club.Network.InternetAccess = false;
            // The assignment inside FromResult runs each time Answer is called, so the network
            // comes back at the moment the player taps retry and the answer is true.
            club.Answer = () => Task.FromResult(club.Network.InternetAccess = true);

            await club.Manager.ComeToPuzzleMode();

            // A single dialog shows the retry's second check passed without asking again.
            Assert.Single(club.Dialogs);
            Assert.Empty(club.Pages);
            Assert.False(club.Manager.Navigation.IsErrorAndExitMainMenu);
        }

        [Fact]
        public void NetworkChange_RechecksOnlyWhileOnAClubPage()
        {
            using var club = new Club();
            // ErrorService subscribes once per process; let this test's manager be that one.
            typeof(ErrorService).GetField("isAttached", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            // Build comes after the reset so the manager made here is the one that attaches.
            var manager = club.Build();

            club.NavigationManager.Navigate(typeof(ClubPage));
            Assert.True(manager.IsOnStarClubPage);
            // Change sets the flag first and then raises NetworkStatusChanged, so the handler sees
            // the machine offline.
            club.Network.Change(false);

            Assert.Equal(OfflineDialog, Assert.Single(club.Dialogs));
            Assert.IsType<MainPage>(club.Pages.Last());
            Assert.False(manager.IsOnStarClubPage);
            // Once back on MainPage the manager is off the club pages, so a second offline change
            // should add no dialog.
            club.Network.Change(false);
            Assert.Single(club.Dialogs);
        }

        [Fact]
        public async Task ChallengeTile_ReachesTheGame_AndAWinIsRecordedAndSaved()
        {
            using var club = new Club();
            // EnterPack leaves farm as the active pack of the Animals world.
            await club.EnterPack("farm");
            var screen = new StarClubChallengesControlViewModel(club.Manager, club.Audio, club.NavigationManager, club.Keyboard);
            screen.Initialize();
            StarClubChallengeEventArgs game = null;
            club.Manager.ChallengeSelected += (sender, e) => game = e;

            // Group 0 is the farm pack and item 1 its second challenge, farm-2, since the farm
            // challenges are listed farm-1, farm-2, farm-3.
            screen.Model.ItemGroups[0].Items[1].OnClickAction(null);

            // The theme "classic" and the names "Animals" and "Farm" come from the world file;
            // comparing one tuple checks all four at once.
            Assert.Equal(("farm-2", "classic", "Animals", "Farm"), (game.Challenge.Id, game.ThemeKey, game.CollectionName, game.PackName));
            Assert.True(club.Manager.NavigatedFromMode);

            // Reporting the result should send the player back to the challenge view and clear
            // NavigatedFromMode.
            game.FinishedChallengeAction(ChallengeState.Completed);

            Assert.Equal(NavigationTarget.ChallengeView, club.Requests.Last());
            Assert.False(club.Manager.NavigatedFromMode);
            // A fresh manager loading from disk proves the win was saved, not only held in memory;
            // progress is keyed by the lowercase ids.
            var saved = club.Build();
            await saved.UserProgressService.Load();
            Assert.Equal(1, saved.UserProgressService.GetUserChallengeProgress("animals", "farm", "farm-2").WinCount);
        }

        [Fact]
        public async Task GameResult_FailedReplayRecordsALoss_CancelledRecordsNothing()
        {
            using var club = new Club();
            await club.EnterPack("farm");
            StarClubChallengeEventArgs game = null;
            club.Manager.ChallengeSelected += (sender, e) => game = e;
            // Challenges[0] is farm-1.
            await club.Manager.Navigation.NavigateToGameplay(club.Manager.WorldsSettingsService.ActivePack.Challenges[0]);

            // A failed replay counts as one game played; the cancelled finish afterwards should
            // add neither a game nor a completion, so the total stays 1.
            game.ReplayChallangeAction(ChallengeState.Failed);
            game.FinishedChallengeAction(ChallengeState.Cancelled);

            var progress = club.Manager.UserProgressService;
            Assert.Equal(1, progress.GetTotalPlayed());
            Assert.False(progress.IsChallengeCompleted("animals", "farm", "farm-1"));
            Assert.Equal(NavigationTarget.ChallengeView, club.Requests.Last());
        }

        [Fact]
        public async Task ChallengeTile_Offline_RaisesNoEvent()
        {
            using var club = new Club();
            await club.EnterPack("farm");
            // Offline is set after entering, so only the tile's own network check fails.
            club.Network.InternetAccess = false;
            var selected = false;
            club.Manager.ChallengeSelected += (sender, e) => selected = true;

            await club.Manager.Navigation.NavigateToGameplay(club.Manager.WorldsSettingsService.ActivePack.Challenges[0]);

            Assert.False(selected);
            Assert.Equal(OfflineDialog, Assert.Single(club.Dialogs));
            Assert.IsType<MainPage>(club.Pages.Last());
        }

        [Fact]
        public async Task FirstEnterHint_IsShownOnce_AndMarkedShownWhenClosed()
        {
            using var club = new Club();
            await club.Manager.ComeToPuzzleModeAndLoadData();

            // The second call comes while the first hint is still on screen and should add
            // nothing, so Hints ends with one entry.
            FueService.TryShowFirstEnterMessage();
            FueService.TryShowFirstEnterMessage();
            Assert.True(FueService.IsFueOnScreen);
            // Closing the hint is what should mark FirstEnterMessage as shown; after that the
            // third call shows nothing.
            club.Views.CloseHint();
            FueService.TryShowFirstEnterMessage();

            Assert.Equal("Welcome to Star Club! Win challenges to earn stars.", Assert.Single(club.Views.Hints));
            Assert.False(FueService.IsFueOnScreen);
            Assert.True(club.Manager.UserProgressService.IsFueShown("FirstEnterMessage"));
        }

        [Fact]
        public async Task UnlockHints_AreShownOnceTheStarsPayForALockedPackOrWorld()
        {
            using var club = new Club();
            await club.EnterPack("farm");
            // With no stars earned yet neither unlock hint should be shown.
            FueService.TryShowUnlockingPackMessage();
            FueService.TryShowUnlockingWorldMessage();
            Assert.Empty(club.Views.Hints);

            await club.Manager.CompleteActivePack();
            // Reloading progress after completing the pack lets the earned stars count toward the
            // locked pack and world.
            await club.Manager.UserProgressService.Load();
            Assert.True(FueService.IsNeedFueOnScreen);
            FueService.TryShowUnlockingPackMessage();
            // The world hint is asked for only after the pack hint is closed, so both end up
            // recorded in order.
            club.Views.CloseHint();
            FueService.TryShowUnlockingWorldMessage();

            Assert.Equal(new[]
            {
                "You have enough stars to unlock a new pack. Tap it to unlock it.",
                "You have enough stars to unlock a new collection. Tap it to unlock it."
            }, club.Views.Hints);
            Assert.False(FueService.IsNeedFueOnScreen);
        }

        [Fact]
        public async Task Hints_AreNotShownOnceTheModeIsLeft()
        {
            using var club = new Club();
            await club.Manager.ComeToPuzzleModeAndLoadData();

            // Leaving the mode should both block the hint and keep the flag unset, so it can still
            // be shown on a later visit.
            club.Manager.ComeOutFromPuzzleMode();
            FueService.TryShowFirstEnterMessage();

            Assert.Empty(club.Views.Hints);
            Assert.False(club.Manager.UserProgressService.IsFueShown("FirstEnterMessage"));
        }

        [Fact]
        public void Preloader_CountsShows_CreatesTheOverlayOnce_AndRemovesItAtTheLastHide()
        {
            using var club = new Club();
            var hidden = 0;
            void OnHide() => hidden++;
            // PreloaderHide is a static event, so the finally block removes this handler to keep
            // it from counting in later tests.
            PreloaderService.PreloaderHide += OnHide;
            try
            {
                PreloaderService.ShowPreloadControl(PreloaderBg.Transparent);
                // The second show only raises the count; its Opaque background is not used because
                // the overlay already exists.
                PreloaderService.ShowPreloadControl(PreloaderBg.Opaque);
                // One hide for two shows leaves the count at 1 and the overlay up.
                PreloaderService.HidePreloadControl();
                Assert.True(PreloaderService.IsPreloaderShowing());
                PreloaderService.HidePreloadControl();
                Assert.False(PreloaderService.IsPreloaderShowing());

                PreloaderService.ShowPreloadControl(PreloaderBg.Opaque);
                PreloaderService.ShowPreloadControl(PreloaderBg.Opaque);
                // ForceHide drops the overlay at once whatever the count, here 2.
                PreloaderService.ForceHidePreloadControl();

                Assert.False(PreloaderService.IsPreloaderShowing());
                // One brush per created overlay: the Transparent one from the first round, then
                // the Opaque one from the second.
                Assert.Equal(new[] { Color.FromArgb(85, 255, 255, 255), Color.FromArgb(255, 17, 55, 104) }, club.Views.Preloaders.Select(b => b.Color));
                Assert.Equal(2, club.Views.PreloaderHides);
                Assert.Equal(2, hidden);
            }
            finally
            {
                PreloaderService.PreloaderHide -= OnHide;
            }
        }
    }
}
