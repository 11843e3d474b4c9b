/*
 * Reads the user's progress counters from the star club manager's user progress service into
 * read-only properties and reports readiness through the Initialized event. On the first
 * Initialize call it loads world settings and then user progress; the counters are filled only
 * when the progress service raises UserDataUpdated. That handler marks the instance initialized
 * and raises Initialized. Later Initialize calls skip loading and raise Initialized at once with
 * the stored values. Initialize is async void, so callers learn of completion from the event, not
 * by awaiting it.
 */
using System;
using Torrarex.Win10.StarClub.Logic;

namespace Torrarex.Win10.StarClub.Statistic
{
    public class Statistic
    {
        private readonly IStarClubManager _starClubManager;
        /// <summary>
        /// Raised with a null argument, both after a data update and on every Initialize call made
        /// once data has been stored.
        /// </summary>
        public event EventHandler<object> Initialized;

        public int TotalStars { get; private set; }

        public int ChallengesCompleted { get; private set; }

        public int PacksUnlocked { get; private set; }

        public int CollectionsUnlocked { get; private set; }

        public int CrownsEarned { get; private set; }

        public float CompletionPercent { get; private set; }

        public int CollectionCompleted { get; private set; }

        public Statistic(IStarClubManager starClubManager)
        {
            _starClubManager = starClubManager;
        }

        private bool _initialized;
        public async void Initialize()
        {
            // Stays false until the first UserDataUpdated arrives, so repeated calls before then
            // reload settings and progress again.
            if (_initialized == false)
            {
                // Subscribes before loading so the update raised by Load is not missed; a call made
                // before the first update replaces the subscription rather than adding one.
                _starClubManager.UserProgressService.UserDataUpdated -= UserProgressServiceOnUserDataUpdated;
                _starClubManager.UserProgressService.UserDataUpdated += UserProgressServiceOnUserDataUpdated; ;
                await _starClubManager.WorldsSettingsService.LoadWorldsSettings(true);
                await _starClubManager.UserProgressService.Load();
            }
            else
            {
                DoInitialized();
            }
        }

        private void UserProgressServiceOnUserDataUpdated(object sender, Boolean eventArgs)
        {
            TotalStars = _starClubManager.UserProgressService.GetStarsProgress();
            ChallengesCompleted = _starClubManager.UserProgressService.GetComplitedChallengesCount();
            PacksUnlocked = _starClubManager.UserProgressService.GetUnlockedByUserPacksCount();
            CollectionsUnlocked = _starClubManager.UserProgressService.GetUnlockedByUserWorldsCount();
            // Counts a crown for each completed pack and each completed world; for example 3
            // completed packs and 1 completed world give 4.
            CrownsEarned = _starClubManager.UserProgressService.GetComplitedPacksCount() + _starClubManager.UserProgressService.GetComplitedWorldsCount();
            CompletionPercent = _starClubManager.UserProgressService.GetChallengesComplitionRate();
            CollectionCompleted = _starClubManager.UserProgressService.GetComplitedWorldsCount();

            // Set before raising the event so later Initialize calls return the stored counters
            // instead of loading again.
            _initialized = true;
            DoInitialized();
        }

        private void DoInitialized()
        {
            Initialized?.Invoke(this, null);
        }
    }
}
