/*
 * Hosts one StarClubManager in a temporary folder the way a game would: Club writes the world
 * catalogue and the Animals world file, builds the manager on folder storage and records what the
 * host sees. Dialogs, Pages, Requests and TestViews collect retry dialogs, navigated pages,
 * navigation requests, hints and preloader overlays, while TestNetwork and Answer let a test
 * switch the network and pick the player's reply. Build can make further managers on the same data
 * and folders to check that progress was saved. Tests run one at a time, as set in the assembly
 * attribute, because FueService, PreloaderService and ErrorService keep static state that Dispose
 * partly clears.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Torrarex.Win10.Core.Audio;
using Torrarex.Win10.Core.Errors;
using Torrarex.Win10.Core.Input;
using Torrarex.Win10.Core.Mvvm.Commands;
using Torrarex.Win10.Core.Navigation;
using Torrarex.Win10.Core.Network;
using Torrarex.Win10.Core.Popup.Base;
using Torrarex.Win10.Core.Storage.Global;
using Torrarex.Win10.Core.UserData;
using Torrarex.Win10.StarClub.Helpers;
using Torrarex.Win10.StarClub.Logic;
using Torrarex.Win10.StarClub.Models;
using Torrarex.Win10.StarClub.Service;
using Torrarex.Win10.StarClub.Service.CommunicateData;
using Torrarex.Win10.StarClub.View;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Torrarex.Win10.StarClub.Tests.Helpers
{
    /// <summary>
    /// Page types handed to the manager for its main page and its club pages; after navigating to
    /// ClubPage the manager reports IsOnStarClubPage.
    /// </summary>
    public class MainPage { }
    public class ClubPage : IStarClubPage { }

    /// <summary>
    /// A host game around one StarClubManager: data and progress in a temp folder, the host's
    /// views, network, audio and retry dialog recorded.
    /// </summary>
    public sealed class Club : IDisposable
    {
        /// <summary>
        /// The world catalogue, written to 103/101/Worlds/Worlds.js: Animals costs 0 stars, Ocean 8
        /// and Space 30, and each world's packs are null here, to be read from its own file.
        /// </summary>
        public const string Catalogue = """
            { "PMWorldsListList": [
              { "ID": "space", "WorldId": 203, "Name": "Space", "FileName": "Space.js", "PriceOfUnlocking": 30, "CompleteBonus": 10,
                "PMPacks": null, "PackAmount": 3, "StarAmount": 30, "ChallengeAmount": 6, "Theme": "space",
                "CollectionGroup": { "CollectionPriority": 1, "CollectionGroupName": "Sky" } },
              { "ID": "ocean", "WorldId": 202, "Name": "Ocean", "FileName": "Ocean.js", "PriceOfUnlocking": 8, "CompleteBonus": 10,
                "PMPacks": null, "PackAmount": 2, "StarAmount": 18, "ChallengeAmount": 4, "Theme": "classic",
                "CollectionGroup": { "CollectionPriority": 2, "CollectionGroupName": "Nature" } },
              { "ID": "animals", "WorldId": 201, "Name": "Animals", "FileName": "Animals.js", "ImgPath": "animals.png", "PriceOfUnlocking": 0,
                "CompleteBonus": 10, "PMPacks": null, "PackAmount": 2, "StarAmount": 17, "ChallengeAmount": 5, "Theme": "classic",
                "CollectionGroup": { "CollectionPriority": 1, "CollectionGroupName": "Nature" } } ],
              "CollectionGroupPriorityTable": [
                { "CollectionGroupPriority": 2, "CollectionGroupName": "Sky" },
                { "CollectionGroupPriority": 1, "CollectionGroupName": "Nature" } ] }
            """;

        /// <summary>
        /// The Animals world file: jungle is listed first but numbered "2", farm is "1", and farm
        /// holds farm-1 to farm-3 with difficulties 1 to 3, the only pack with an image written.
        /// </summary>
        public const string Animals = """
            { "ID": "animals", "WorldId": 201, "Name": "Animals", "FileName": "Animals.js", "PriceOfUnlocking": 0, "CompleteBonus": 10,
              "PackAmount": 2, "StarAmount": 17, "ChallengeAmount": 5, "Theme": "classic",
              "PMPacks": [
                { "ID": "jungle", "Name": "Jungle", "DigitNamePack": "2", "PriceOfUnlocking": 6, "CompleteBonus": 5, "PMChallenges": [
                  { "ID": "jungle-1", "PriceOfUnlocking": 0, "CompleteBonus": 0, "ChallengeData": { "Key": "deal-201", "Difficulty": 2 } },
                  { "ID": "jungle-2", "PriceOfUnlocking": 0, "CompleteBonus": 0, "ChallengeData": { "Key": "deal-202", "Difficulty": 4 } } ] },
                { "ID": "farm", "Name": "Farm", "DigitNamePack": "1", "ImgPath": "farm.png", "PriceOfUnlocking": 0, "CompleteBonus": 5, "PMChallenges": [
                  { "ID": "farm-1", "PriceOfUnlocking": 0, "CompleteBonus": 0, "ChallengeData": { "Key": "deal-101", "Difficulty": 1 } },
                  { "ID": "farm-2", "PriceOfUnlocking": 0, "CompleteBonus": 0, "ChallengeData": { "Key": "deal-102", "Difficulty": 2 } },
                  { "ID": "farm-3", "PriceOfUnlocking": 0, "CompleteBonus": 0, "ChallengeData": { "Key": "deal-103", "Difficulty": 3 } } ] } ] }
            """;

        /// <summary>
        /// A fresh folder under the system temp path for each Club, deleted with all its contents
        /// in Dispose.
        /// </summary>
        private readonly string _root;

        public NavigationManager NavigationManager { get; } = new NavigationManager();
        public KeyboardProcessor Keyboard { get; } = new KeyboardProcessor();
        public TestAudio Audio { get; } = new TestAudio();
        public TestViews Views { get; } = new TestViews();
        public TestNetwork Network { get; } = new TestNetwork();
        /// <summary>
        /// Each retry dialog as "header: message"; Answer tells whether the player retries.
        /// </summary>
        public List<string> Dialogs { get; } = new List<string>();
        /// <summary>
        /// By default the player declines every retry dialog.
        /// </summary>
        public Func<Task<bool>> Answer { get; set; } = () => Task.FromResult(false);
        public List<object> Pages { get; } = new List<object>();
        public List<NavigationTarget> Requests { get; } = new List<NavigationTarget>();
        /// <summary>
        /// Always the manager most recently made by Build; tests that build a second one read its
        /// data through the returned value.
        /// </summary>
        public StarClubManager Manager { get; set; }

        /// <summary>
        /// With withData false the data folder gets no catalogue or world file.
        /// </summary>
        public Club(bool withData = true)
        {
            // The "N" format gives 32 hex digits with no hyphens, so parallel runs never share a
            // folder.
            _root = Path.Combine(Path.GetTempPath(), "StarClubTests", Guid.NewGuid().ToString("N"));
            if (withData)
            {
                Write("103/101/Worlds/Worlds.js", Catalogue);
                Write("103/201/Animals/Animals.js", Animals);
                Write("103/101/Worlds/animals.png", "image");
                Write("103/201/Animals/farm.png", "image");
            }
            // Hooked before the first Build so pages navigated by every manager, sharing this one
            // NavigationManager, land in Pages.
            NavigationManager.Navigated += (sender, e) => Pages.Add(e.Target);
            Manager = Build();
        }

        /// <summary>
        /// A new manager on the same data and progress; another local folder is another device
        /// sharing the cloud copy.
        /// </summary>
        public StarClubManager Build(string localFolder = "local")
        {
            // Each manager gets its own player data for localFolder but shares the data folder,
            // the cloud folder, the views, the network and the dialog with the others.
            Manager = new StarClubManager(
                PlayerData(localFolder),
                new FolderGlobalStorage(Path.Combine(_root, "data")),
                new CoreExceptionHelper(Dialog), NavigationManager, Views, Network,
                typeof(MainPage), typeof(ClubPage), typeof(ClubPage));
            // Each manager's requests go to the same Requests list.
            Manager.Navigation.NavigationRequested += (sender, e) => Requests.Add(e.Target);
            // The host names the challenges of the pack selected, as "Name: words N".
            Manager.PackSelected += (sender, e) => Manager.DataSource.ChallengeTransferDataSources = e.Challenges
                .Select((c, i) => new ChallengeTransferDataSource { Id = c.Id, Title = $"Deal {i + 1}: big words {10 * (i + 1)}", BackgroundPath = c.Id + ".png" })
                .ToList();
            return Manager;
        }

        /// <summary>
        /// Paths are relative to the data folder, and missing folders are created first so nested
        /// paths such as 103/201/Animals can be written; an existing file is overwritten.
        /// </summary>
        public void Write(string dataPath, string content)
        {
            var path = Path.Combine(_root, "data", dataPath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
        }

        /// <summary>
        /// Writes a file of the player's data straight into the local folder.
        /// </summary>
        public Task WriteProgress<T>(string fileName, T data)
        {
            // Goes through a new FolderUserDataManager on the "local" folder, not through the
            // manager, so a test can set up progress before entering the club.
            return PlayerData().Save(Constants.StorageFolderFormat, fileName, data);
        }

        public Task<T> ReadProgress<T>(string fileName) where T : class
        {
            return PlayerData().Load<T>(Constants.StorageFolderFormat, fileName);
        }

        /// <summary>
        /// Opens a file of the player's local data with no sharing, as another process would.
        /// </summary>
        public FileStream LockProgress(string fileName)
        {
            // The caller must dispose the stream; until then any other open of the file fails,
            // which lets tests watch how saving copes with a locked file.
            return new FileStream(Path.Combine(_root, "local", Constants.StorageFolderFormat, fileName), FileMode.Open, FileAccess.ReadWrite, FileShare.None);
        }

        /// <summary>
        /// Enters the club and opens a pack of the Animals world as the screens do.
        /// </summary>
        public async Task<Pack> EnterPack(string packId)
        {
            // The steps run in this order: data is loaded, world 201 is made active with its file
            // name as the catalogue gives it, its progress is saved, then the pack is picked and
            // its progress saved.
            await Manager.ComeToPuzzleModeAndLoadData();
            await Manager.WorldsSettingsService.SetActiveWorld(201, "Animals.js");
            await Manager.UserProgressService.SaveWorldUserProgress();
            Manager.WorldsSettingsService.SetActivePack(packId);
            await Manager.UserProgressService.SavePackUserProgress(Manager.WorldsSettingsService.ActivePack);
            return Manager.WorldsSettingsService.ActivePack;
        }

        /// <summary>
        /// Records a result of a challenge of the active pack, as the game's callback does.
        /// </summary>
        public void Play(string challengeId, ChallengeState result = ChallengeState.Completed)
        {
            var settings = Manager.WorldsSettingsService;
            // First throws InvalidOperationException if the active pack has no challenge with that
            // id.
            var challenge = settings.ActivePack.Challenges.First(c => c.Id == challengeId);
            // The or-assignment keeps a challenge completed once it was won; a later failure or
            // cancel cannot clear the flag.
            challenge.ChallengeData.Completed |= result == ChallengeState.Completed;
            Manager.UserProgressService.UpdateUserProgress(settings.ActiveWorld.Id, settings.ActivePack.Id, challenge, result);
        }

        public void Dispose()
        {
            // The hint and preloader services are static, so they are closed here or the next test
            // would start with a hint on screen or a preloader count above zero.
            FueService.CloseFue();
            PreloaderService.ForceHidePreloadControl();
            if (Directory.Exists(_root))
            {
                Directory.Delete(_root, true);
            }
        }

        /// <summary>
        /// The player's data of a device; with no flow extension registered it reads and writes
        /// the local copy alone.
        /// </summary>
        private FolderUserDataManager PlayerData(string localFolder = "local")
        {
            // A new instance on each call; the local folder differs per device while "cloud" is
            // shared by all managers of this Club.
            return new FolderUserDataManager(Path.Combine(_root, localFolder), Path.Combine(_root, "cloud"));
        }

        /// <summary>
        /// Handed to CoreExceptionHelper as its retry dialog; the image is ignored, and Answer is
        /// called again for every dialog, so a test can change its reply between them.
        /// </summary>
        private async Task<bool> Dialog(string header, string message, string image)
        {
            Dialogs.Add($"{header}: {message}");
            return await Answer();
        }
    }

    /// <summary>
    /// Every collection has a stripe until DropStripe names it; loading and saving do nothing, and
    /// a dropped id may be listed more than once.
    /// </summary>
    public class TestStripes : IStarClubCollectionStripeProvider
    {
        public List<string> Dropped { get; } = new List<string>();

        public Task LoadDataAsync() => Task.CompletedTask;
        public Task SaveDataAsync() => Task.CompletedTask;
        public bool HasStripe(string collectionId) => !Dropped.Contains(collectionId);
        public void DropStripe(string collectionId) => Dropped.Add(collectionId);
    }

    public class TestNetwork : INetworkService
    {
        /// <summary>
        /// Setting this alone raises no event; use Change to make the manager react.
        /// </summary>
        public bool InternetAccess { get; set; } = true;
        public event EventHandler<object> NetworkStatusChanged;

        public void Change(bool internetAccess)
        {
            InternetAccess = internetAccess;
            // Raised with this service as sender and a null argument.
            NetworkStatusChanged?.Invoke(this, null);
        }
    }

    public class TestAudio : AudioManager
    {
        public List<CommonSounds> Played { get; } = new List<CommonSounds>();

        /// <summary>
        /// Records the sound instead of playing it, so tests can check which sounds were asked for.
        /// </summary>
        public override void PlaySound(CommonSounds sound)
        {
            Played.Add(sound);
        }
    }

    public class TestViews : IStarClubViewProvider
    {
        public List<string> Hints { get; } = new List<string>();
        public List<SolidColorBrush> Preloaders { get; } = new List<SolidColorBrush>();
        public int PreloaderHides { get; private set; }
        public int ComingSoonPopups { get; private set; }

        public event EventHandler FuePopupClosed;

        /// <summary>
        /// Each hint message is recorded when its control is asked for, so Hints lists hints in the
        /// order shown.
        /// </summary>
        public UserControl GetFueControl(string message, string image)
        {
            Hints.Add(message);
            return new UserControl();
        }

        /// <summary>
        /// Plays the player closing the hint popup by raising FuePopupClosed.
        /// </summary>
        public void CloseHint()
        {
            FuePopupClosed?.Invoke(this, EventArgs.Empty);
        }

        public UserControl GetPreloaderControl(SolidColorBrush bgColor)
        {
            // Records the brush of every overlay created, which FlowTests compares by color.
            Preloaders.Add(bgColor);
            return new UserControl();
        }

        public void HidePreloaderControl()
        {
            // Counts removals of the overlay, not calls to HidePreloadControl.
            PreloaderHides++;
        }

        /// <summary>
        /// The message and retry command are dropped; an empty control is returned.
        /// </summary>
        public UserControl GetErrorControl(string message, RelayCommand tryAgainCommand) => new UserControl();

        public void ShowPreviewPopupComingSoon()
        {
            ComingSoonPopups++;
        }

        public void ShowPopup(PopupBase popup) { }
    }
}
