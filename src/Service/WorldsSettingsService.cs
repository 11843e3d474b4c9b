/*
 * Holds the worlds catalogue and the currently chosen world, pack and challenge, fetching data
 * through the StarClubManager. LoadWorldsSettings pulls the whole catalogue, reorders the PM list
 * by unlock price and raises WorldDataLoaded; a call made while a load is running waits for that
 * event instead of fetching again. SetActiveWorld loads a world afresh, SetActiveWorldBySettings
 * looks one up in the catalogue, and SetActivePack then picks a pack from the active world and
 * hands its challenge data to the manager. A null world name sends navigation to the main page and
 * resets the last page. The icon helpers build image paths, falling back to a grey placeholder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using Torrarex.Win10.StarClub.Events;
using Torrarex.Win10.StarClub.Helpers;
using Torrarex.Win10.StarClub.Models;
using Torrarex.Win10.StarClub.Logic;
using Torrarex.Win10.StarClub.Service;

using Torrarex.Win10.StarClub;

using Torrarex.Win10.Core.Threading;
using Torrarex.Win10.Core.Errors;


namespace Torrarex.Win10.StarClub.Service
{
    /// <summary>
    /// Worlds Settings service.
    /// </summary>
    internal class WorldsSettingsService : IWorldsSettingsService
    {
        /// <summary>
        /// True only from the start of a load until its finally block; later callers see it and
        /// wait rather than start a second fetch.
        /// </summary>
        private bool _isWorldDataLoading;
        private readonly IExternalRelationsServices _externRelations;
        private StarClubManager _starClubManager;

        /// <summary>
        /// Worlds settings reference.
        /// </summary>
        public Worlds WorldsSettings { private set; get; }

        /// <summary>
        /// Active world reference.
        /// </summary>
        public World ActiveWorld { private set; get; }

        /// <summary>
        /// Active pack reference.
        /// </summary>
        public Pack ActivePack { private set; get; }

        public StarClubChallenge ActiveChallenge { set; get; }

        /// <summary>
        /// Indicates worlds settings loaded state.
        /// </summary>
        public bool IsWorldsSettingsLoaded { private set; get; }

        /// <summary>
        /// Indicates worlds settings loading state.
        /// </summary>
        public bool IsWorldsSettingsLoading { get { return _isWorldDataLoading; } }

        /// <summary>
        /// Triggers when worlds data on update.
        /// </summary>
        public event EventHandler<StarClubDataLoadedEventArgs> WorldDataLoaded;

        /// <summary>
        /// Every property starts as an empty object, so reads before any load don't meet null.
        /// </summary>
        public WorldsSettingsService(StarClubManager starClubManager)
        {
            _starClubManager = starClubManager;
            ActiveWorld = new World();
            ActivePack = new Pack();
            WorldsSettings = new Worlds();
            ActiveChallenge = new StarClubChallenge();

            //set settings not loaded
            IsWorldsSettingsLoaded = false;
        }

        /// <summary>
        /// Loads Worlds settings.
        /// </summary>
        public async Task LoadWorldsSettings(bool silent)
        {
            // Waiting callers resume when WorldDataLoaded fires, on success or failure alike, so
            // they must check IsWorldsSettingsLoaded to learn the outcome.
            if (_isWorldDataLoading) //wait while worlds data finished loading
                await WaitForWorldSettings();
            else
                try
                {
                    _isWorldDataLoading = true;
                    // Cleared first so observers see "not loaded" for the whole fetch.
                    IsWorldsSettingsLoaded = false;
                    var result = await GetWorlds(silent);
                    // A null result becomes an empty Worlds and is still reported as a success
                    // below.
                    WorldsSettings = result ?? new Worlds();
                    // When the catalogue has worlds, the PM list is replaced by a copy ordered by
                    // PriceOfUnlocking ascending, e.g. prices 300, 0, 100 become 0, 100, 300;
                    // equal prices keep their order.
                    if (WorldsSettings.WorldsList != null && WorldsSettings.WorldsList.Count > 0)
                        WorldsSettings.PMWorldsListList = new List<World>(WorldsSettings.PMWorldsListList.OrderBy(ws => ws.PriceOfUnlocking));
                    OnWorldDataLoaded(true);
                }
                catch (StarClubException ex)
                {
                    // A StarClubException is not rethrown; the failure is reported only through
                    // the event and IsWorldsSettingsLoaded.
                    OnWorldDataLoaded(false);
                }
                catch (Exception)
                {
                    // Any other exception goes on to this caller, after the callers waiting in
                    // WaitForWorldSettings are told that the load failed.
                    OnWorldDataLoaded(false);
                    throw;
                }
                finally
                {
                    // Runs after the event has fired, whatever the outcome, so the next call
                    // starts a fresh load.
                    _isWorldDataLoading = false;
                }
        }

        public async Task SetActiveWorld(int worldId, string worldName)
        {
            if (worldName == null)
            {
                await UITask.Run(_starClubManager.Navigation.GoMainPage);
                await _starClubManager.Navigation.ResetLastPage();
                return;
            }

            try
            {
                // Removes every occurrence of Constants.JsFileExtention so the name can serve as
                // the world key.
                worldName = worldName.Replace(Constants.JsFileExtention, string.Empty);
                var world = await GetSingleWorld(worldId, worldName);
                ActiveWorld = world;
                // Packs get the same ascending price sort as the worlds list.
                if (ActiveWorld.Packs != null && ActiveWorld.Packs.Count > 0)
                    ActiveWorld.PMPacks = new List<Pack>(ActiveWorld.PMPacks.OrderBy(p => p.PriceOfUnlocking));
            }
            catch (Exception ex)
            {
                // If loading throws, ActiveWorld keeps its previous value and the user is sent to
                // the main page.
                await UITask.Run(_starClubManager.Navigation.GoMainPage);
            }
        }

        public void SetActivePack(string id)
        {
            // Relies on an active world with Packs; an unknown id leaves ActivePack null.
            ActivePack = ActiveWorld.Packs.FirstOrDefault(p => p.Id == id);

            // Takes each challenge's ChallengeData in pack order and passes that list to the
            // manager's pack-selected event.
            var challenges = ActivePack.Challenges.Select((challenge) => { return challenge.ChallengeData; }).ToList();
            _starClubManager.CallPackSelectedEvent(challenges);
        }

        /// <summary>
        /// Notifies subscribers that worlds data loaded.
        /// </summary>
        /// <param name="result">Result of data loading.</param>
        private void OnWorldDataLoaded(bool result)
        {
            // Set before invoking handlers, so they already see the final state.
            IsWorldsSettingsLoaded = result;
            WorldDataLoaded?.Invoke(this, new StarClubDataLoadedEventArgs(result));
        }

        /// <summary>
        /// Waits for worlds data loading.
        /// </summary>
        private async Task WaitForWorldSettings()
        {
            // TrySetResult tolerates the event firing more than once. The handler is removed once
            // the wait is over.
            var completion = new TaskCompletionSource<bool>();
            EventHandler<StarClubDataLoadedEventArgs> handler = (sender, args) => completion.TrySetResult(true);
            WorldDataLoaded += handler;
            await completion.Task;
            // Detached once the wait ends so later loads don't complete a finished
            // TaskCompletionSource.
            WorldDataLoaded -= handler;
        }

        private async Task<Worlds> GetWorlds(bool silent)
        {
            // The failure callback passed here has an empty body.
            return await _starClubManager.LoadWorldsAsync(silent, FailedLoadStarClubWorlds);
        }

        private void FailedLoadStarClubWorlds(CoreException obj)
        {
        }

        private async Task<World> GetSingleWorld(int worldId, string worldKey)
        {
            return await _starClubManager.LoadWorldAsync(worldId, worldKey, null);
        }

        public async void SetActiveWorldBySettings(string worldName)
        {
            if (worldName == null)
            {
                await UITask.Run(_starClubManager.Navigation.GoMainPage);
                await _starClubManager.Navigation.ResetLastPage();
                return;
            }

            try
            {
                // Matches the exact FileName; no match sets ActiveWorld to null.
                ActiveWorld = WorldsSettings.WorldsList.FirstOrDefault(w => w.FileName == worldName);
            }
            catch (StarClubException ex)
            {
                _starClubManager.Navigation.GoMainPage();
            }

        }

        public async Task<string> GetIconPath(World world)
        {
            // A null or empty ImgPath yields the bundled grey placeholder instead of a lookup.
            if (string.IsNullOrEmpty(world.ImgPath))            //handle case of no image
                return @"ms-appx:///Torrarex.Win10.StarClub/Assets/collection_grey.png";

            return await _starClubManager.GetSCIconPath(Path.Combine(Constants.WorldFolder, world.ImgPath));
        }


        public async Task<string> GetIconPath(World world, Pack pack)
        {
            if (string.IsNullOrEmpty(pack.ImgPath))             //handle case of no image
                return @"ms-appx:///Torrarex.Win10.StarClub/Assets/collection_grey.png";

            // Pack images live under a folder named after the world's file name without the JS
            // extension, and the world id goes along with the path.
            return await _starClubManager.GetSCIconPath(world.WorldId,
                                                        Path.Combine(world.FileName.Replace(Constants.JsFileExtention, string.Empty),
                                                        pack.ImgPath));
        }

    }
}
