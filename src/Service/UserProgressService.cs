/*
 * Keeps one player's progress through worlds, packs and challenges in a single in-memory
 * UserProgress object, answers lock, completion, star and play-count queries from it, and persists
 * it through an IUserDataManager. Load replaces the object, demotes pack and world states that too
 * few completed entries back, promotes newly finished ones to CompletedWithOutAnimation, then
 * raises UserDataUpdated(false). Save runs the same promotion before writing and raises
 * UserDataUpdated(true). The UpdateUserProgress overloads add missing world, pack and challenge
 * entries, filling gaps from the active world and pack. During data-flow sync, Merge keeps
 * whichever side is non-empty or hands both to Merger, and PostMerge recomputes the star total.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Torrarex.Win10.Core.UserData;
using Torrarex.Win10.Core.UserData.Flow;
using Torrarex.Win10.StarClub.Helpers;
using Torrarex.Win10.StarClub.Logic;
using Torrarex.Win10.StarClub.Models;
using MergeOptions = Torrarex.Win10.Core.UserData.Flow.MergeOptions;

namespace Torrarex.Win10.StarClub.Service
{
    public class UserProgressService : IUserProgressService, IUserDataFlowExtension
    {
        /// <summary>
        /// Storage backend used by Load and Save, both with the same folder and file name that
        /// GetFiles reports.
        /// </summary>
        private IUserDataManager _userStorage;
        /// <summary>
        /// Current progress; Load replaces it, and the other members read or change it in place.
        /// </summary>
        private UserProgress _userProgress;
        private StarClubManager _starClubManager;
        private readonly ExternalRelationsServices _externRelations = new ExternalRelationsServices();
        public MergeOptions MergeOptions => MergeOptions.PreserveBoth;

        public UserProgressService(StarClubManager starClubManager, 
            IUserDataManager userStorage)
        {
            _starClubManager = starClubManager;
            _userProgress = new UserProgress();
            _userStorage = userStorage; 
        }

        /// <summary>
        /// A free world (price 0) is open even with no user entry; otherwise it is open only when
        /// progress holds a world entry with the same Id.
        /// </summary>
        public bool IsCollectionOpened(World world)
        {
            if (world.PriceOfUnlocking == 0)
            {
                return true;
            }

            if (_userProgress.Worlds == null)
            {
                return false;
            }

            return _userProgress.Worlds.FirstOrDefault(w => w.Id == world.Id) != null;
        }

        /// <summary>
        /// A free pack is open regardless of its world; a priced pack needs both its world entry
        /// and a pack entry with the same Id inside it.
        /// </summary>
        public bool IsCollectionOpened(World world, Pack pack)
        {
            if (pack.PriceOfUnlocking == 0)
            {
                return true;
            }

            if (_userProgress.Worlds == null)
            {
                return false;
            }

            var userWorld = _userProgress.Worlds.FirstOrDefault(w=>w.Id == world.Id);
            if (userWorld == null)
            {
                return false;
            }

            return userWorld.Packs.FirstOrDefault(p => p.Id == pack.Id) != null;
        }

        /// <summary>
        /// Locked means priced and absent from progress; unlike IsCollectionOpened, Worlds is not
        /// checked for null here.
        /// </summary>
        public bool IsWorldLock(World world)
        {
            return world.PriceOfUnlocking != 0 && _userProgress.Worlds.All(w=>w.Id != world.Id);
        }

        /// <summary>
        /// Only compares the star balance with the price, and equal counts as enough: 10 stars
        /// against price 10 gives true.
        /// </summary>
        public bool IsWorldCanBeUnlocked(World world)
        {
            return _userProgress.Stars >= world.PriceOfUnlocking;
        }

        public bool IsPackCanBeUnlocked(Pack pack)
        {
            return _userProgress.Stars >= pack.PriceOfUnlocking;
        }

        /// <summary>
        /// Rate is completed challenge entries divided by the sum of ChallengeAmount over the
        /// configured worlds. Example: 3 completed against settings totalling 40 gives 0.075.
        /// </summary>
        public float GetChallengesComplitionRate()
        {
            var challengesCount = 0;

            // Deferred query; it is enumerated only in the fallback below.
            var usedChallenges = _userProgress.Worlds
                .SelectMany(world => world.Packs)
                .SelectMany(p => p.Challenges);

            var completedChallenges = _userProgress.Worlds
                .SelectMany(world => world.Packs)
                .SelectMany(p => p.Challenges)
                .Count(challenge => challenge.State == State.Completed);

            challengesCount =  _starClubManager.WorldsSettingsService.WorldsSettings.WorldsList.Sum(ch => ch.ChallengeAmount);

            // When settings give no total, the number of challenge entries in progress becomes the
            // divisor, and 0 is returned if that is also zero, avoiding division by zero.
            if (challengesCount == 0)
            {
                challengesCount = usedChallenges.Count();
                if (challengesCount == 0)
                {
                    return 0;
                }
            }

            return ((float)completedChallenges) / challengesCount;
        }

        /// <summary>
        /// Among worlds with no user entry, picks the lowest PriceOfUnlocking; the strict
        /// comparison keeps the earlier world on ties. Prices 30, 10, 10 yield the first 10-price
        /// world. Returns null when every world has an entry or the input is empty.
        /// </summary>
        public World GetFirstLockedWord(IEnumerable<World> worlds)
        {
            World firstUnlockedWorld = null;
            foreach (var world in worlds.Where(world => _userProgress.Worlds.All(uwp => uwp.Id != world.Id)))
            {
                if (firstUnlockedWorld == null || firstUnlockedWorld.PriceOfUnlocking > world.PriceOfUnlocking)
                {
                    firstUnlockedWorld = world;
                }
            }

            return firstUnlockedWorld;
        }

        /// <summary>
        /// Counts every recorded attempt: entries with 2 wins and 1 loss plus 0 wins and 3 losses
        /// give 6.
        /// </summary>
        public int GetTotalPlayed()
        {
            var winsCount = 0;
            var losesCount = 0;

            foreach (var challenge in _userProgress.Worlds
                .SelectMany(world => world.Packs)
                .SelectMany(pack => pack.Challenges))
            {
                winsCount += challenge.WinCount;
                losesCount += challenge.LoseCount;
            }
            return winsCount + losesCount;
        }

        /// <summary>
        /// True: user data has been updated after saving
        /// False: user data has been updated after loading   
        ///</summary>
        public event EventHandler<bool> UserDataUpdated;

        /// <summary>
        /// The flag tells handlers whether the update came from Save (true) or Load (false).
        /// </summary>
        private void OnUserDataUpdated(bool afterSave) => UserDataUpdated?.Invoke(this, afterSave);
        /// <summary>
        /// True only when world, pack and challenge all resolve and the challenge state is exactly
        /// Completed; any other state gives false.
        /// </summary>
        public bool IsChallengeCompleted(string worldId, string packId, string challengeId)
        {
            var world = _userProgress.Worlds.FirstOrDefault(w => w.Id == worldId);
            if (world != null && world.Packs != null)
            {
                var pack = world.Packs.FirstOrDefault(p => p.Id == packId);
                if (pack != null)
                {
                    var challenge = pack.Challenges.FirstOrDefault(c => c.Id == challengeId);
                    if (challenge != null && challenge.State == State.Completed)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the entry only when it is exactly Completed; an existing but unfinished
        /// challenge also yields null.
        /// </summary>
        public UserChallengeProgress GetUserChallengeProgress(string worldId, string packId, string challengeId)
        {
            var world = _userProgress.Worlds.FirstOrDefault(w => w.Id == worldId);
            if (world != null && world.Packs != null)
            {
                var pack = world.Packs.FirstOrDefault(p => p.Id == packId);
                if (pack != null)
                {
                    var challenge = pack.Challenges.FirstOrDefault(c => c.Id == challengeId);
                    if (challenge != null && challenge.State == State.Completed)
                    {
                        return challenge;
                    }
                    
                    return null;
                }
            }

            return null;
        }

        public int GetComplitedChallengesCount()
        {
            return _userProgress.Worlds
                .SelectMany(world => world.Packs)
                .SelectMany(pack => pack.Challenges)
                .Count(challenge => challenge.State == State.Completed);
        }

        /// <summary>
        /// Counts world entries flagged LockedAtBeginning; presence of an entry is what marks a
        /// priced world as opened elsewhere in this class.
        /// </summary>
        public int GetUnlockedByUserWorldsCount()
        {
            return _userProgress.Worlds.Count(world => world.LockedAtBeginning);      
        }

        /// <summary>
        /// Any state other than NotCompleted counts, so CompletedWithOutAnimation worlds are
        /// included.
        /// </summary>
        public int GetComplitedWorldsCount()
        {
            return _userProgress.Worlds.Count(world => world.State != State.NotCompleted);
        }

        public int GetUnlockedByUserPacksCount()
        {
            return _userProgress.Worlds
                .SelectMany(world => world.Packs)
                .Count(pack => pack.LockedAtBeginning);
        }

        public int GetComplitedPacksCount()
        {
            return _userProgress.Worlds
                .SelectMany(world => world.Packs)
                .Count(pack => pack.State != State.NotCompleted);
        }

        /// <summary>
        /// Returns 0 when the world has no entry.
        /// </summary>
        public int GetComplitedPacksCount(string worldId)
        {
            var worldComplitedPacksCount = 0;
            var world = _userProgress.Worlds.FirstOrDefault(w => w.Id == worldId);
            if (world != null && world.Packs != null)
            {
                worldComplitedPacksCount += world.Packs.Count(pack => pack.State != State.NotCompleted);
            }
            return worldComplitedPacksCount;
        }

        /// <summary>
        /// Stored total; within this class it is recalculated only by CalculateUserProgress through
        /// PostMerge.
        /// </summary>
        public int GetStarsProgress()
        {
            return _userProgress.Stars;
        }

        /// <summary>
        /// Sums Difficulty of exactly Completed challenges in the world, without pack bonuses.
        /// Challenges of difficulty 1 and 3 completed give 4.
        /// </summary>
        public int GetStarsProgress(string worldId)
        {
            var worldStars = 0;
            var world = _userProgress.Worlds.FirstOrDefault(w => w.Id == worldId);
            if (world != null && world.Packs != null)
            {
                worldStars +=
                    world.Packs.SelectMany(pack => pack.Challenges)
                        .Where(challenge => challenge.State == State.Completed)
                        .Sum(challenge => challenge.Difficulty);
            }
            return worldStars;
        }

        /// <summary>
        /// Unlike GetStarsProgress(worldId), counts every state except NotCompleted and returns 0
        /// when Worlds is null or the world or pack is missing.
        /// </summary>
        public int GetStarsInPack(string worldId, Pack pack)
        {
            if (_userProgress.Worlds == null)
            {
                return 0;
            }
            var world = _userProgress.Worlds.FirstOrDefault(w => w.Id == worldId);
            if (world != null)
            {
                var userPack = world.Packs.FirstOrDefault(p => p.Id == pack.Id);
                if (userPack != null)
                {
                    return userPack.Challenges.FindAll(ch => ch.State != State.NotCompleted ).Sum(c => c.Difficulty);
                }
            }

            return 0;
        }

        /// <summary>
        /// A missing world and a missing pack both report NotCompleted.
        /// </summary>
        public State GetPackState(string worldId, string packId)
        {
            var world = _userProgress.Worlds.FirstOrDefault(w=>w.Id == worldId);
            if (world != null)
            {
                var pack = world.Packs.FirstOrDefault(p=>p.Id == packId);
                if (pack != null)
                {
                    return pack.State;
                }
                return State.NotCompleted;
            }
            return State.NotCompleted;
        }

        public State GetWorldState(string worldId)
        {
            var world = _userProgress.Worlds.FirstOrDefault(w=>w.Id == worldId);
            if (world != null)
            {
                return world.State;
            }
            return State.NotCompleted;
        }

        /// <summary>
        /// Turns this world's CompletedWithOutAnimation packs into Completed; Save runs even when
        /// the world is not found.
        /// </summary>
        public async Task UpdatePackAnimatedCrownsState(string worldId)
        {
            var world = _userProgress.Worlds.FirstOrDefault(w => w.Id== worldId);
            if (world != null)
            {
                foreach (var pack in world.Packs)
                {
                    if (pack.State == State.CompletedWithOutAnimation)
                    {
                        pack.State = State.Completed;
                    }
                }
            }
            await Save();
        }

        /// <summary>
        /// Same step for all worlds, again always followed by Save.
        /// </summary>
        public async Task UpdateWorldAnimatedCrownsState()
        {
            if (_userProgress.Worlds != null)
            {
                foreach (var world in _userProgress.Worlds)
                {                    
                    if (world.State == State.CompletedWithOutAnimation)
                    {
                        world.State = State.Completed;
                    }
                }
            }
            await Save();
        }

        public bool IsFueShown(string fueName)
        {
            return _userProgress.FueShowed.Contains(fueName);
        }

        /// <summary>
        /// Saves at once so the shown flag is written to storage.
        /// </summary>
        public async Task SetFueIsShown(string fueName)
        {
            _userProgress.FueShowed.Add(fueName);
            await Save();
        }

        public async Task Load()
        {
            try
            {
                _userProgress =
                    await _userStorage.Load<UserProgress>(
                        Constants.StorageFolderFormat,
                        $"{Constants.UserProgressFilename}{Constants.ArkArchiveExtention}") ??
                    new UserProgress();
            }
            catch (Exception exception) when (!(exception is System.IO.IOException) || exception is System.IO.FileNotFoundException)
            {
                // If the file is unreadable or missing, progress falls back to a fresh empty
                // object rather than failing startup. Any other I/O error goes on to the caller,
                // so that the next save does not overwrite the file with empty progress.
                _userProgress = new UserProgress();
            }
            // Order matters: VerifyProgress demotes first, then promotion re-marks what still
            // qualifies. Example: a world marked Completed whose packs are all
            // CompletedWithOutAnimation is demoted, since fewer than PacksCount packs are exactly
            // Completed, and then promoted back to CompletedWithOutAnimation, since every pack is
            // not NotCompleted.
            VerifyProgress(_userProgress);
            UpdateProgressWithOutMerge(_userProgress);
            // Handlers receive false, meaning the data came from loading.
            OnUserDataUpdated(false);
        }

        /// <summary>
        /// Keeps the in-memory object unless it reports itself empty.
        /// </summary>
        public async Task LoadIfEmpty()
        {
            if (_userProgress.IsEmpty())
            {
                await Load();
            }
        }

        public void UpdatePackState(Pack localPack)
        {
        }

        /// <summary>
        /// Local empty: cloud is returned after promotion, and this branch also wins when both are
        /// empty. Cloud empty: local is returned. Otherwise Merger.Merge(local, cloud) builds the
        /// result. Both objects must be UserProgress or the casts throw.
        /// </summary>
        public Task<object> Merge(object cloud, object local, MergeActionTarget target)
        {
            object result;
            if (((UserProgress) local).IsEmpty())
            {
                UpdateProgressWithOutMerge((UserProgress) cloud);
                result = cloud;
            }
            else if (((UserProgress) cloud).IsEmpty())
            {
                UpdateProgressWithOutMerge((UserProgress) local);
                result = local;
            }
            else
            {
                result = Merger.Merge((UserProgress) local, (UserProgress) cloud);
            }
            return Task.FromResult(result);
        }

        /// <summary>
        /// Recomputes Stars on the object passed in, which need not be the one held in memory.
        /// </summary>
        public void PostMerge(object data, MergeActionTarget target)
        {
            CalculateUserProgress((UserProgress)data);
        }

        /// <summary>
        /// Promotion runs before writing so the stored file carries the updated states.
        /// </summary>
        public async Task Save()
        {
            UpdateProgressWithOutMerge(_userProgress);
            try
            {
                await _userStorage.Save(Constants.StorageFolderFormat, $"{Constants.UserProgressFilename}{Constants.ArkArchiveExtention}", _userProgress);
            }
            catch (System.Threading.LockRecursionException)
            {
            }
            OnUserDataUpdated(true);
        }

        public async Task SaveWorldUserProgress()
        {
            // Ensures the active world has an entry, which is what IsCollectionOpened checks, and
            // persists it.
            UpdateUserProgress(_starClubManager.WorldsSettingsService.ActiveWorld);
            await Save();
        }

        public async Task SavePackUserProgress(Pack activePack)
        {
            // Ensures the given pack has an entry under the active world, then persists.
            UpdateUserProgress(_starClubManager.WorldsSettingsService.ActiveWorld.Id, activePack);
            await Save();
        }       
       
        /// <summary>
        /// Stars are Difficulty summed over challenges not NotCompleted, plus CompleteBonus for
        /// each pack whose qualifying count equals ChallengesCount. Difficulties 1, 2 and 3 all
        /// done with ChallengesCount 3 and bonus 5 give 11.
        /// </summary>
        private void CalculateUserProgress(UserProgress userProgress)
        {
            var stars = 0;
            foreach (var world in userProgress.Worlds)
            {
                foreach (var pack in world.Packs)
                {
                    var challenges = pack.Challenges.FindAll(ch => ch.State != State.NotCompleted);
                    if (challenges != null)
                    {
                        stars += challenges.Sum(ch => ch.Difficulty);
                        if (pack.ChallengesCount == challenges.Count)
                        {
                            stars += pack.CompleteBonus;
                        }
                    }
                }
            }
            userProgress.Stars = stars;
        }

        /// <summary>
        /// Adds an entry only when none has this Id, so repeated calls do not duplicate.
        /// </summary>
        public void UpdateUserProgress(World world)
        {
            if (_userProgress.Worlds.Find(w=>w.Id == world.Id) == null)
            {
                _userProgress.Worlds.Add(new UserWorldProgress(world));
            }
        }

        /// <summary>
        /// When the world entry is missing it is created from ActiveWorld and looked up again by
        /// worldId, so worldId must then be the active world's Id or currentWorld stays null.
        /// </summary>
        public void UpdateUserProgress(string worldId, Pack pack)
        {
            var currentWorld = _userProgress.Worlds.Find(w => w.Id == worldId);
            if (currentWorld == null)
            {
                UpdateUserProgress(_starClubManager.WorldsSettingsService.ActiveWorld);
                currentWorld = _userProgress.Worlds.Find(w => w.Id == worldId);
            }

            if (currentWorld.Packs.Find(p=>p.Id == pack.Id) == null)
            {
                _userProgress.Worlds.Find(w=> w.Id == worldId).Packs.Add(new UserPackProgress(pack));
            }
        }

        /// <summary>
        /// Records one finished attempt, creating world and pack entries from the active world and
        /// pack when missing.
        /// </summary>
        public void UpdateUserProgress(string worldId, string packId, StarClubChallenge challenge, ChallengeState challengeResult)
        {
            if (!_userProgress.Worlds.Any(w => w.Id == worldId))
            {
                UpdateUserProgress(_starClubManager.WorldsSettingsService.ActiveWorld);
            }

            if (!_userProgress.Worlds.Find(w => w.Id == worldId).Packs.Any(p => p.Id == packId))
            {
                UpdateUserProgress(worldId, _starClubManager.WorldsSettingsService.ActivePack);
            }

            var userChallenge = _userProgress.Worlds.Find(w => w.Id == worldId)
                .Packs.Find(p => p.Id == packId)
                .Challenges.FirstOrDefault(ch => ch.Id == challenge.Id);

            if (userChallenge != null)
            {                
                // The state before this attempt is kept before being overwritten.
                userChallenge.StateBeforeStart = userChallenge.State;
                // State follows ChallengeData.Completed, not challengeResult.
                userChallenge.State = challenge.ChallengeData.Completed ? State.Completed : State.NotCompleted;
            }
            else
            {
                userChallenge = new UserChallengeProgress(challenge);
                _userProgress.Worlds.Find(w => w.Id == worldId)
                    .Packs.Find(p => p.Id == packId)
                    .Challenges.Add(userChallenge);
            }

            // Results other than Completed or Failed leave both counters unchanged.
            if (challengeResult == ChallengeState.Completed)
            {
                userChallenge.WinCount += 1; 
            }
            else if (challengeResult == ChallengeState.Failed)
            {
                userChallenge.LoseCount += 1;
            }
        }

        private string CreateFolderPath()
        {
            return Constants.StorageFolderFormat;

        }

        /// <summary>
        /// Demotes packs whose exactly Completed challenges fall short of ChallengesCount, then
        /// worlds whose exactly Completed packs fall short of PacksCount; NotCompleted entries are
        /// left alone.
        /// </summary>
        private static UserProgress VerifyProgress(UserProgress userProgress)
        {
            foreach (var world in userProgress.Worlds)
            {
                foreach (var pack in world.Packs
                    .Select(pack=> new {pack, completedChallenges = pack.Challenges.Count(ch=>ch.State == State.Completed)})
                    .Where(c=>c.completedChallenges < c.pack.ChallengesCount && 
                    c.pack.State != State.NotCompleted)
                    .Select(c=>c.pack))
                {
                    pack.State = State.NotCompleted;
                }

                if (world.Packs.Count(w=>w.State == State.Completed)<world.PacksCount 
                    && world.State != State.NotCompleted)
                {
                    world.State = State.NotCompleted;
                }
            }
            return userProgress;
        }

        /// <summary>
        /// Promotion only: packs first, then the world, so the world check sees the updated pack
        /// states; nothing is ever demoted here.
        /// </summary>
        private static void UpdateProgressWithOutMerge(UserProgress userProgress)
        {
            foreach (var world in userProgress.Worlds)
            {
                foreach(var pack in world.Packs)
                {
                    pack.State = UpdatePackState(pack);
                }
                world.State = UpdateWorld(world);
            }
        }

        /// <summary>
        /// A NotCompleted world becomes CompletedWithOutAnimation when the count of packs not
        /// NotCompleted equals PacksCount exactly.
        /// </summary>
        private static State UpdateWorld(UserWorldProgress world)
        {
            if (world.State == State.NotCompleted)
            {
                if (world.Packs.Count(c => c.State != State.NotCompleted) == world.PacksCount)
                {
                    world.State = State.CompletedWithOutAnimation;
                }
            }
            return world.State;
        }

        /// <summary>
        /// A NotCompleted pack becomes CompletedWithOutAnimation when the count of challenges not
        /// NotCompleted equals ChallengesCount exactly.
        /// </summary>
        private static State UpdatePackState(UserPackProgress pack)
        {
            if (pack.State == State.NotCompleted)
            {
                if (pack.Challenges.Count(c => c.State != State.NotCompleted) == pack.ChallengesCount)
                {
                    pack.State = State.CompletedWithOutAnimation;
                }
            }
            return pack.State;
        }

        /// <summary>
        /// Describes to the data flow the single file this service owns, using the same path as
        /// Load and Save.
        /// </summary>
        public List<FlowFileDescription> GetFiles()
        {
            return new List<FlowFileDescription>
            {
                {new FlowFileDescription(Constants.StorageFolderFormat, $"{Constants.UserProgressFilename}{Constants.ArkArchiveExtention}", typeof(UserProgress))}
            };
        }

        /// <summary>
        /// Remembers the pre-attempt state, or adds a fresh entry; unlike the recording overload,
        /// the world and pack entries must already exist.
        /// </summary>
        public void UpdateUserProgressStateOnStart(string worldId, string packId, StarClubChallenge challenge)
        {
            var userChallenge = _userProgress.Worlds.Find(w => w.Id == worldId)
                .Packs.Find(p => p.Id == packId)
                .Challenges.FirstOrDefault(ch => ch.Id == challenge.Id);

            if (userChallenge != null)
            {
                userChallenge.StateBeforeStart = userChallenge.State;
            }
            else
            {
                userChallenge = new UserChallengeProgress(challenge);
                _userProgress.Worlds.Find(w => w.Id == worldId)
                    .Packs.Find(p => p.Id == packId)
                    .Challenges.Add(userChallenge);
            }
        }
    }
}
