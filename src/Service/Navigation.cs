/*
 * Routes the club's screen changes by raising NavigationRequested for listeners, and calls the
 * core navigation manager directly only when returning to the main page. Starting a challenge
 * checks connectivity and makes the challenge active in WorldsSettingsService. It then syncs the
 * challenge's completed flag from UserProgressService and hands two callbacks to the challenge
 * view through CallChallengeSelected. Those callbacks later record the result and save progress.
 * The last visited world or pack is stored as a string dictionary through UserDataManager, and
 * both gameplay and saving read ActiveWorld and ActivePack, so those must be set first.
 */
using System;
using System.Threading.Tasks;
using Torrarex.Win10.Core.Threading;
using Torrarex.Win10.StarClub.Events;
using Torrarex.Win10.StarClub.Helpers;
using Torrarex.Win10.StarClub.Logic;
using Torrarex.Win10.StarClub.Service.CommunicateData;

namespace Torrarex.Win10.StarClub.Service
{
    public class Navigation
    {
        private StarClubManager _starClubManager;
        private Core.Navigation.INavigationManager _navigationManagerCore;
        public event EventHandler<StarClubNavigationEventArgs> NavigationRequested;
        public bool IsErrorAndExitMainMenu { get; internal set; }
        internal bool IsNeedCustomNavigate { get; set; }

        public Navigation(StarClubManager starClubManager, Core.Navigation.INavigationManager navigationManagerCore)
        {
            _starClubManager = starClubManager;
            _navigationManagerCore = navigationManagerCore;
        }

        /// <summary>
        /// PrepareAds is awaited first, so the WorldView request is raised only after ads
        /// preparation finishes; being async void, callers cannot await or observe its completion.
        /// </summary>
        public async void NavigateToPuzzleMode()
        {
            await _starClubManager.PrepareAds();
            RequestNavigation(NavigationTarget.WorldView);
        }

        /// <summary>
        /// Does nothing when DataSource.MainPage is null. Otherwise it navigates the core manager,
        /// raises Home, sets IsErrorAndExitMainMenu and leaves puzzle mode, in that order.
        /// </summary>
        public void GoMainPage()
        {
            var mainPage = _starClubManager.DataSource.MainPage;
            if (mainPage != null)
            {
                _navigationManagerCore.Navigate(mainPage);
                RequestNavigation(NavigationTarget.Home);
                IsErrorAndExitMainMenu = true;
                _starClubManager.ComeOutFromPuzzleMode();
            }
        }

        /// <summary>
        /// When the connection check returns false, the method returns without changing any active
        /// state or raising anything.
        /// </summary>
        internal async Task NavigateToGameplay(Models.StarClubChallenge challenge)
        {
            var isInternetConnected = await _starClubManager.ErrorService.CheckInternetConnection();
            
            if (isInternetConnected)
            {
                // ActiveChallenge is assigned before its ChallengeData is touched, so the
                // completed flag is overwritten with the stored result looked up by world id, pack
                // id and challenge id.
                _starClubManager.WorldsSettingsService.ActiveChallenge = challenge;
                _starClubManager.WorldsSettingsService.ActiveChallenge.ChallengeData.Completed =
                    _starClubManager.UserProgressService.IsChallengeCompleted(
                        _starClubManager.WorldsSettingsService.ActiveWorld.Id,
                        _starClubManager.WorldsSettingsService.ActivePack.Id,
                        challenge.Id);

                _starClubManager.UserProgressService.UpdateUserProgressStateOnStart(
                        _starClubManager.WorldsSettingsService.ActiveWorld.Id,
                        _starClubManager.WorldsSettingsService.ActivePack.Id, challenge);

                // The view receives FinishedChallengeAction and ReplayChallangeAction as
                // callbacks, plus the world theme, world name and pack name for display.
                _starClubManager.CallChallengeSelected(
                        new CommunicateData.StarClubChallengeEventArgs(_starClubManager.WorldsSettingsService.ActiveChallenge,
                            FinishedChallengeAction, ReplayChallangeAction,
                            _starClubManager.WorldsSettingsService.ActiveWorld.Theme,
                            _starClubManager.WorldsSettingsService.ActiveWorld.Name,
                            _starClubManager.WorldsSettingsService.ActivePack.Name));
            }
        }

        public async Task SaveLastPack()
        {
            // Stores both the world file name and the pack id under the keys "WorldFileName" and
            // "PackId"; SaveLastWold stores only the first key.
            var lastPageInfo = new Models.LastPage()
            {
                LastPageDictionary = new System.Collections.Generic.Dictionary<string, string>
                {
                { "WorldFileName", _starClubManager.WorldsSettingsService.ActiveWorld.FileName },
                { "PackId", _starClubManager.WorldsSettingsService.ActivePack.Id }
                }
            };

            await SaveLastPage(lastPageInfo);
        }

        internal async Task SaveLastWold()
        {
            var lastPageInfo = new Models.LastPage()
            {
                LastPageDictionary = new System.Collections.Generic.Dictionary<string, string>
                {
                { "WorldFileName", _starClubManager.WorldsSettingsService.ActiveWorld.FileName }
                }
            };

            await SaveLastPage(lastPageInfo);
        }

        public async Task ResetLastPage()
        {
            // Saving an empty LastPage overwrites whatever world or pack was stored before.
            await SaveLastPage(new Models.LastPage());
        }

        private async Task SaveLastPage(Models.LastPage lastPageData)
        {
            // All save paths write the same folder and file name, so each call replaces the
            // previous contents.
            await _starClubManager.UserDataManager.Save(Constants.StorageFolderFormat, Constants.LastPageFilename, lastPageData);
        }

        /// <summary>
        /// Returns a new, empty LastPage without reading storage.
        /// </summary>
        private async Task<Models.LastPage> LoadLastPage()
        {
            return new Models.LastPage();
        }

        /// <summary>
        /// A Completed result sets the in-memory flag before progress is saved; then ChallengeView
        /// is requested and ReturnToPuzzleMode is scheduled through UITask.Run.
        /// </summary>
        private async void FinishedChallengeAction(ChallengeState challengeState)
        {
            if (challengeState == ChallengeState.Completed)
            {
                _starClubManager.WorldsSettingsService.ActiveChallenge.ChallengeData.Completed =
                    true;
            }
            await UpdateUserProgress(_starClubManager.WorldsSettingsService.ActiveChallenge, challengeState);

            RequestNavigation(NavigationTarget.ChallengeView);
            UITask.Run(ReturnToPuzzleMode);
        }

        /// <summary>
        /// Unlike the finished callback, this only records progress: it neither sets the completed
        /// flag nor navigates.
        /// </summary>
        private async void ReplayChallangeAction(ChallengeState challengeState)
        {
            await UpdateUserProgress(_starClubManager.WorldsSettingsService.ActiveChallenge, challengeState);
        }

        private async Task UpdateUserProgress(Models.StarClubChallenge challenge, ChallengeState challengeState)
        {
            // Only Completed and Failed are recorded and saved; any other state leaves progress
            // untouched.
            if (challengeState == ChallengeState.Completed ||
                challengeState == ChallengeState.Failed)
            {
                _starClubManager.UserProgressService.UpdateUserProgress(
                    _starClubManager.WorldsSettingsService.ActiveWorld.Id,
                    _starClubManager.WorldsSettingsService.ActivePack.Id, challenge, challengeState);
                await _starClubManager.UserProgressService.Save();
            }
        }

        /// <summary>
        /// With no subscribers, the request is silently dropped; navigationParam defaults to null.
        /// </summary>
        internal void RequestNavigation(NavigationTarget target, object navigationParam = null)
        {
            NavigationRequested?.Invoke(this, new StarClubNavigationEventArgs {Target = target, Parameter = navigationParam});
        }

        private async Task ReturnToPuzzleMode()
        {
            await _starClubManager.ComeToPuzzleMode();
        }
    }
}
