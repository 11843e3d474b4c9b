/*
 * Builds a StarClubManager on folder storage and then walks the club the way a player would,
 * printing each screen. Loading comes first, then the collections, the packs of the first open
 * collection, and the challenges of the first open pack. One challenge is played, the challenges
 * screen is rebuilt, and the statistics are printed. For each screen the program builds the view
 * model, initializes it, prints its tiles, and clicks an open tile. The tile's navigation event
 * captures the arguments the next screen needs, and the screen is cleaned up. Handlers on the
 * manager supply the challenge titles and report every game as won. The exit code is 1 when
 * loading sends the player back to the main page, and 0 otherwise.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Torrarex.Win10.Core.Audio;
using Torrarex.Win10.Core.Errors;
using Torrarex.Win10.Core.Input;
using Torrarex.Win10.Core.Navigation;
using Torrarex.Win10.Core.Network;
using Torrarex.Win10.Core.Storage.Global;
using Torrarex.Win10.Core.UserData;
using Torrarex.Win10.StarClub.Helpers;
using Torrarex.Win10.StarClub.Logic;
using Torrarex.Win10.StarClub.Service.CommunicateData;
using Torrarex.Win10.StarClub.ViewModels;
using Torrarex.Win10.StarClub.ViewModels.DataSource;
using Torrarex.Win10.StarClub.ViewModels.ItemTemplates;
using ClubStatistic = Torrarex.Win10.StarClub.Statistic.Statistic;

namespace StarClubExample
{
    /// <summary>
    /// Does the host game's part: builds the club on a data folder and a progress folder, then
    /// walks it as a player would. Usage: Example [dataFolder] [progressFolder]
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Both arguments are optional. With none, data comes from SampleData beside the program,
        /// and progress goes to StarClubExample/local and StarClubExample/cloud under the temp
        /// folder.
        /// </summary>
        public static async Task<int> Main(string[] args)
        {
            var dataFolder = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "SampleData");
            var progressFolder = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "StarClubExample");
            Console.WriteLine($"Data: {dataFolder}\nProgress: {progressFolder}");

            var navigation = new NavigationManager();
            var keyboard = new KeyboardProcessor();
            var audio = new AudioManager();
            var views = new ConsoleViewProvider();
            // The retry helper wraps RetryDialog, which always declines, so a load that fails is
            // not retried and its error action runs.
            var manager = new StarClubManager(
                new FolderUserDataManager(Path.Combine(progressFolder, "local"), Path.Combine(progressFolder, "cloud")),
                new FolderGlobalStorage(dataFolder), new CoreExceptionHelper(ConsoleViewProvider.RetryDialog), navigation,
                views, new NetworkService(), typeof(MainPage), typeof(CollectionsPage), typeof(PacksPage));

            // The host names each challenge of the selected pack, and plays the one selected.
            manager.PackSelected += (sender, e) => manager.DataSource.ChallengeTransferDataSources =
                e.Challenges.Select((c, i) => new ChallengeTransferDataSource { Id = c.Id, Title = $"Deal {i + 1}: words {10 * c.Difficulty}" }).ToList();
            // The game is reported as won at once through FinishedChallengeAction. The
            // PackSelected handler above titles challenges by index and difficulty: index 1 with
            // difficulty 3 becomes "Deal 2: words 30".
            manager.ChallengeSelected += (sender, e) =>
            {
                Console.WriteLine($"Game: playing {e.Challenge.Id} of {e.CollectionName} / {e.PackName} ({e.ThemeKey}) ... won");
                e.FinishedChallengeAction(ChallengeState.Completed);
            };
            manager.Navigation.NavigationRequested += (sender, e) => Console.WriteLine($"Club asks the host for: {e.Target}");

            // Loading must finish before any screen is built, and it decides whether the walk goes
            // on.
            await manager.ComeToPuzzleModeAndLoadData();
            if (manager.Navigation.IsErrorAndExitMainMenu)
            {
                Console.WriteLine("The club sent the player back to the main page.");
                return 1;
            }

            Console.WriteLine("\n== Collections");
            // Navigating records the page type in the history, creates a CollectionsPage and
            // raises Navigated, which is the host's way of showing the page.
            navigation.Navigate(typeof(CollectionsPage));
            // A new StripeProvider is created on each run, so dropped stripes are not remembered
            // between runs.
            var collections = new StartClubCollectionsControlViewModel(manager, navigation, new StripeProvider(), audio, keyboard);
            await collections.InitializeAsync();
            // Two calls, each raising FuePopupClosed once, to dismiss the hints this screen may
            // have opened.
            views.CloseHint();
            views.CloseHint();
            PrintTiles(collections);
            // The packs section reads this, so the click below must raise PackPageNavigation.
            PackPageNavigationEventArgs packPage = null;
            var worlds = (WorldDataSource)collections.Model;
            worlds.PackPageNavigation += (sender, e) => packPage = e;
            // Every item of every group is cast to SetItemTemplate. First throws when no
            // collection is open.
            var world = worlds.ItemGroups.SelectMany(g => g.Items).Cast<SetItemTemplate>().First(t => t.IsOpen);
            world.OnClickAction(null);
            collections.Cleanup();

            Console.WriteLine($"\n== Packs of {packPage.WorldName}");
            navigation.Navigate(typeof(PacksPage));
            var packs = new StarClubPackControlViewModel(manager, audio, navigation, keyboard);
            // The world id and name come from the arguments captured when the tile was clicked.
            await packs.InitializeAsync(packPage.WorldId, packPage.WorldName);
            views.CloseHint();
            PrintTiles(packs);
            ChallengePageNavigationEventArgs challengePage = null;
            ((PackDataSource)packs.Model).ChallengePageNavigation += (sender, e) => challengePage = e;
            // Only the first group is searched for an open pack.
            packs.Model.ItemGroups[0].Items.Cast<SetItemTemplate>().First(t => t.IsOpen).OnClickAction(null);
            packs.Cleanup();

            Console.WriteLine($"\n== Challenges of pack {challengePage.PackId}");
            navigation.Navigate(typeof(ChallengesPage));
            var challenges = new StarClubChallengesControlViewModel(manager, audio, navigation, keyboard);
            challenges.Initialize();
            PrintTiles(challenges);
            // A tile whose ribbon is not visible is one that PrintTiles does not mark done.
            // Ribbons [visible, hidden] pick the second tile; when all are visible, the first tile
            // is picked.
            var tiles = challenges.Model.ItemGroups[0].Items.Cast<ChallengeTileItemTemplate>().ToList();
            (tiles.FirstOrDefault(t => t.RibbonVisibility != Windows.UI.Xaml.Visibility.Visible) ?? tiles[0]).OnClickAction(null);
            challenges.Cleanup();

            Console.WriteLine("\n== Back from the game");
            // A fresh view model is built after the game so that the printed tiles show the state
            // after the win, including the just-won flag.
            challenges = new StarClubChallengesControlViewModel(manager, audio, navigation, keyboard);
            challenges.Initialize();
            PrintTiles(challenges);

            var statistic = new ClubStatistic(manager);
            // The handler is subscribed before Initialize so that an Initialized event raised
            // during the call is still printed.
            statistic.Initialized += (sender, e) => Console.WriteLine(
                $"Statistic: stars {statistic.TotalStars}, challenges {statistic.ChallengesCompleted}, packs unlocked {statistic.PacksUnlocked}, " +
                $"collections unlocked {statistic.CollectionsUnlocked}, crowns {statistic.CrownsEarned}, completion {statistic.CompletionPercent:P0}");
            statistic.Initialize();
            Console.WriteLine($"Stars: {manager.UserProgressService.GetStarsProgress()}, completed: {manager.GetCompletedChallengesCount()} challenges, {manager.GetCompletedPacksCount()} packs, {manager.GetCompletedWorldsCount()} collections");
            return 0;
        }

        /// <summary>
        /// Prints the header, with the star statistic when it is not null. Each group is labelled
        /// by its title, or by its UniqueId when it has none. A set tile shows its title padded to
        /// 12 characters and whether it is open or locked; a locked set with price 30 that can be
        /// opened prints "locked, 30 stars, affordable". A challenge tile shows its titles and
        /// difficulty, "done" when its ribbon is visible and the ribbon note when it is animated.
        /// Any other item shows only its title.
        /// </summary>
        private static void PrintTiles(CollectionViewModelBase screen)
        {
            Console.WriteLine(screen.StarStatistic == null ? screen.Header : $"{screen.Header} stars: {screen.StarStatistic}");
            foreach (var group in screen.Model.ItemGroups)
            {
                Console.WriteLine($" [{group.Title ?? group.UniqueId}]");
                foreach (var item in group.Items)
                {
                    Console.WriteLine(item is SetItemTemplate set
                        ? $"  {set.Title,-12} {(set.IsOpen ? "open" : $"locked, {set.PriceToUnlock} stars{(set.CanBeOpened ? ", affordable" : "")}")}" +
                          $"  {set.NumberComplited} stars {set.PackProgress}  {set.State}  icon {set.IconSourcePath}"
                        : item is ChallengeTileItemTemplate challenge
                            ? $"  {challenge.Title} / {challenge.SubTitle} / {challenge.SubTitleSecond}  difficulty {challenge.Difficulty}" +
                              $"{(challenge.RibbonVisibility == Windows.UI.Xaml.Visibility.Visible ? "  done" : "")}{(challenge.IsAnimated ? "  (just won: ribbon animation)" : "")}"
                            : $"  {item.Title}");
                }
            }
        }
    }
}
