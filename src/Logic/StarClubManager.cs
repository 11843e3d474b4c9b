/*
 * Coordinates a puzzle mode for a host app. The main constructor builds the progress, settings,
 * error, loader and navigation services around this manager and hooks into the host's navigation.
 * Entering the mode resets the exit flags and checks connectivity and mandatory updates before
 * world settings and user progress load in parallel. Pack and challenge selections are raised as
 * events to host subscribers, and a handled challenge selection leaves the mode. Resource paths
 * come from global storage through the exception helper's retry, using the error service's custom
 * header, image and messages.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Torrarex.Win10.Core.Errors;
using Torrarex.Win10.Core.Navigation;
using Torrarex.Win10.Core.Network;
using Torrarex.Win10.Core.Storage.Global;
using Torrarex.Win10.Core.UserData;
using Torrarex.Win10.Core.UserData.Flow;
using Torrarex.Win10.Core.Utils;
using Torrarex.Win10.StarClub.Helpers;
using Torrarex.Win10.StarClub.Logic;
using Torrarex.Win10.StarClub.Models;
using Torrarex.Win10.StarClub.Service;
using Torrarex.Win10.StarClub.Service.CommunicateData;
using Torrarex.Win10.StarClub.View;
using Windows.UI.Xaml.Controls;


namespace Torrarex.Win10.StarClub.Logic
{
    public class StarClubManager : IStarClubManager
    {
        /// <summary>
        /// Used only by the icon path lookups; the main constructor sets it, the second constructor
        /// does not.
        /// </summary>
        private readonly IGlobalStorage _globalStorage;
        private readonly ICoreExceptionHelper _coreExceptionHelper;
        private readonly WorldsLoader _worldsLoader;
        private readonly WorldLoader _worldLoader;
        /// <summary>
        /// Group and world ids passed to GetResourceReferenceAsync; the single-argument icon lookup
        /// always reads from group 103, world 101.
        /// </summary>
        internal const int SCGroup = 103;
        internal const int SCMainWorldId = 101;
        /// <summary>
        /// Set by both constructors and exposed through UserDataManager; the other lowercase fields
        /// are set only by the second constructor.
        /// </summary>
        private IUserDataManager userDataManager;
        private IGlobalStorage globalStorage;
        private ICoreExceptionHelper coreExceptionHelper;
        private INavigationManager navigationManager;
        private INetworkService networkService;
        private Type type;

        public event EventHandler<StarClubChallengeEventArgs> ChallengeSelected;
        public event EventHandler<StarClubPackEventArgs> PackSelected;
        public SetupDataSource DataSource { get; set; }
        public Service.Navigation Navigation { get; }
        public IWorldsSettingsService WorldsSettingsService { get; }
        public IUserProgressService UserProgressService { get; }
        public ErrorService ErrorService { get; }
        public IStarClubViewProvider StarClubViewProvider { get; private set; }
        public bool NavigatedFromMode { get; internal set; }
        public Type MainPageType { get; }
        public Type WorldPageType { get; }
        public Type PackPageType { get; set; }
        public bool IsOnStarClubPage { get; private set; }
        internal IUserDataManager UserDataManager => userDataManager;

        /// <summary>
        /// Build order matters: ErrorService must exist before both loaders, which take it as an
        /// argument. PreloaderService and FueService are initialized last, after every service
        /// property is assigned.
        /// </summary>
        public StarClubManager(IUserDataManager userStorage, IGlobalStorage globalStorage,
            ICoreExceptionHelper coreExceptionHelper, INavigationManager navigationManagerCore, IStarClubViewProvider starClubViewProvider,
            INetworkService networkService, Type mainPageType, Type worldPageType, Type packPageType)
        {
            _globalStorage = globalStorage;
            _coreExceptionHelper = coreExceptionHelper;
            MainPageType = mainPageType;
            WorldPageType = worldPageType;
            PackPageType = packPageType;
            StarClubViewProvider = starClubViewProvider;

            // UserProgressService is created before it is registered with the user-data flow, so
            // the registration receives a constructed instance.
            UserProgressService = new UserProgressService(this, userStorage);
            // The host's user-data flow merges the local and cloud progress through the service.
            userStorage.RegisterFlowExtension((IUserDataFlowExtension)UserProgressService);
            userDataManager = userStorage;
            WorldsSettingsService = new WorldsSettingsService(this);
            DataSource = new SetupDataSource(mainPageType);
            ErrorService = new ErrorService(this, networkService, _coreExceptionHelper);
            _worldsLoader = new WorldsLoader(globalStorage, coreExceptionHelper, ErrorService);
            _worldLoader = new WorldLoader(globalStorage, coreExceptionHelper, ErrorService);
            Navigation = new Service.Navigation(this, navigationManagerCore);
            navigationManagerCore.Navigated += OnNavigated;
            PreloaderService.Initialize(this);
            FueService.Initialize(this);
        }

        /// <summary>
        /// Assigns only the injected references and the navigation subscription; none of the
        /// service properties are built here.
        /// </summary>
        public StarClubManager(IUserDataManager userDataManager, IGlobalStorage globalStorage, ICoreExceptionHelper coreExceptionHelper, INavigationManager navigationManager, IStarClubViewProvider starClubViewProvider, INetworkService networkService, Type type)
        {
            this.userDataManager = userDataManager;
            this.globalStorage = globalStorage;
            this.coreExceptionHelper = coreExceptionHelper;
            this.navigationManager = navigationManager;
            this.navigationManager.Navigated += OnNavigated;
            StarClubViewProvider = starClubViewProvider;
            this.networkService = networkService;
            this.type = type;
        }
       

        public int GetCompletedPacksCount()
        {
            return UserProgressService.GetComplitedPacksCount();
        }

        public int GetCompletedWorldsCount()
        {
            return UserProgressService.GetComplitedWorldsCount();
        }

        public int GetCompletedChallengesCount()
        {
           return UserProgressService.GetComplitedChallengesCount();
        }

        /// <summary>
        /// The error checks finish before loading starts. The settings load (not silent) and the
        /// progress load then run concurrently, and the returned task completes once both are done.
        /// </summary>
        public async Task ComeToPuzzleModeAndLoadData()
        {
            await ComeToPuzzleMode();
            await Task.WhenAll(WorldsSettingsService.LoadWorldsSettings(false), UserProgressService.Load()); 
        }
        
        public async Task ComeToPuzzleMode()
        {
            // Clears the flags that ComeOutFromPuzzleMode and the navigation service may have set
            // on an earlier visit.
            Navigation.IsErrorAndExitMainMenu = false;
            NavigatedFromMode = false;
            await CheckErrors();
        }

        /// <summary>
        /// Sets NavigatedFromMode, which ComeToPuzzleMode clears again on the next entry.
        /// </summary>
        public void ComeOutFromPuzzleMode()
        {
            FueService.CloseFue();
            NavigatedFromMode = true;
        }

        public async Task PrepareAds()
        {}

        public async Task CompleteActivePack()
        {
            // Counts down from the last index to 0; with 3 challenges j takes 2, 1, 0. With no
            // challenges the loop body never runs but the pack is still saved.
            for (int j = WorldsSettingsService.ActivePack.Challenges.Count; --j > -1;)
            {
                var challenge = WorldsSettingsService.ActivePack.Challenges[j];
                challenge.ChallengeData.Completed = true;

                // Each challenge's progress is updated under the active world and pack ids before
                // the single save below.
                UserProgressService.UpdateUserProgress(WorldsSettingsService.ActiveWorld.Id, WorldsSettingsService.ActivePack.Id, challenge, ChallengeState.Completed);
            }

            await UserProgressService.SavePackUserProgress(WorldsSettingsService.ActivePack);
        }
        
        internal void CallPackSelectedEvent(List<ChallengeData> challenges)
        {
            PackSelected?.Invoke(this, new StarClubPackEventArgs(challenges));
        }

        internal void CallChallengeSelected(StarClubChallengeEventArgs challengeEventArgs)
        {
            // Copying the delegate lets the null check and the call use the same handler list.
            // Without a subscriber nothing is raised and the mode is not left.
            var handler = ChallengeSelected;
            if (handler != null)
            {
                handler(this, challengeEventArgs);
                // Leaving the mode closes the first-use UI and marks NavigatedFromMode after the
                // host has handled the selection.
                ComeOutFromPuzzleMode();
            }
        }

        private async Task CheckErrors()
        {
            // The internet check completes before the mandatory-update check starts; they never
            // overlap.
            await ErrorService.CheckInternetConnection();
            await ErrorService.CheckMandatoryUpdate();
        }

        internal async Task<Models.Worlds> LoadWorldsAsync(bool silent, Action<Win10.Core.Errors.CoreException> failedCallback)
        {
            return await _worldsLoader.LoadAndValidateAsync(silent, failedCallback);
        }

        internal async Task<World> LoadWorldAsync(int id, string key, Action<CoreException> failedCallback)
        {
            // World loads always pass false for the flag that LoadWorldsAsync lets callers choose
            // as silent.
            return await _worldLoader.LoadAndValidateAsync(id, key, false, failedCallback);
        }

        internal async Task<string> GetSCIconPath(string path)
        {
            return await _coreExceptionHelper.ExecuteWithRetry(
                () => _globalStorage.GetResourceReferenceAsync(SCGroup, SCMainWorldId, path),
                ErrorService.CustomErrorHeader,
                ErrorService.CustomErrorImageSrc,
                null, null, 
                ErrorService.CustomErrorMessagesHandler);
        }

        /// <summary>
        /// Same retry and error display as the overload above, but with a caller-chosen world id in
        /// place of 101.
        /// </summary>
        internal async Task<string> GetSCIconPath(int id, string path)
        {
            return await _coreExceptionHelper.ExecuteWithRetry(
                () => _globalStorage.GetResourceReferenceAsync(SCGroup, id, path),
                ErrorService.CustomErrorHeader,
                ErrorService.CustomErrorImageSrc,
                null, null, 
                ErrorService.CustomErrorMessagesHandler);
        }

        private void OnNavigated(object sender, NavigatedEventArgs e)
        {
            // Recomputed on every host navigation, so it drops back to false whenever the target
            // does not implement IStarClubPage.
            this.IsOnStarClubPage = (e.Target is IStarClubPage);
        }
    }
}
