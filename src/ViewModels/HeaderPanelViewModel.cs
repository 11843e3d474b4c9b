/*
 * Keeps the header's star counter as display text and animates it upward toward the stored star
 * progress. The constructor reads the current progress from the user progress service and
 * subscribes to its data update event. UpdateStarsCount compares the displayed count with the
 * stored one. When the stored count is higher, it starts a background loop that adds one star
 * every 200 ms until the two match.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Torrarex.Win10.Core.Mvvm;

namespace Torrarex.Win10.StarClub.ViewModels
{
    public class HeaderPanelViewModel : ViewModelBase
    {
        #region Const

        /// <summary>
        /// Delay in milliseconds between two one-star increments of the counter.
        /// </summary>
        private const int TimeAdd = 200;

        #endregion

        #region Fields

        #endregion

        #region Constructors

        private string _starsCount;

        public string StarsCount
        {
            get
            {
                return _starsCount;
            }
            set
            {
                _starsCount = value;
                RaisePropertyChanged(nameof(StarsCount));
            }
        }


        private Logic.IStarClubManager _starClubManager;

        public HeaderPanelViewModel(Logic.IStarClubManager starClubManager)
        {
            _starClubManager = starClubManager;
            StarsCount = _starClubManager.UserProgressService.GetStarsProgress().ToString(CultureInfo.CurrentCulture);
            _starClubManager.UserProgressService.UserDataUpdated += UserProgressServiceUserDataUpdated;
        }

        #endregion

        #region Event handlers

        private void UserProgressServiceUserDataUpdated(object sender, bool e)
        {
            // Detaches on the first update, so later updates from the service are not mirrored
            // here; even that first update refreshes the count only when the event argument is
            // false.
            _starClubManager.UserProgressService.UserDataUpdated -= UserProgressServiceUserDataUpdated;
            if (!e)
            {
                StarsCount = _starClubManager.UserProgressService.GetStarsProgress().ToString(CultureInfo.CurrentCulture);
            }
        }

        #endregion


        #region Public methods

        public bool IsCountStarsReceiveChanged()
        {
            int countStars = Convert.ToInt32(StarsCount, CultureInfo.CurrentCulture);
            if (CalculateStars() > countStars)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Method calculates the amount of stars
        /// </summary>
        /// <returns></returns>
        private int CalculateStars()
        {
            var evalStars = GetDifference();
            var countStars = Convert.ToInt32(StarsCount, CultureInfo.CurrentCulture);
            // Adds a positive difference one step at a time. When the stored progress is not above
            // the displayed count, the loop does not run and the displayed value is returned.
            // Example: shown "5" with 8 stored gives 8.
            for (int i = 1; i <= evalStars; i++)
            {
                countStars++;
            }
            return countStars;
        }

        public void UpdateStarsCount()
        {
            if (IsCountStarsReceiveChanged())
            {
                // Example: shown "5" with 8 stored gives 3 steps, so the counter reads 6, 7 and 8
                // at 200 ms intervals.
                var countStars = CalculateStars() - Convert.ToInt32(StarsCount, CultureInfo.CurrentCulture);
                AddStarsByTime(countStars, TimeAdd);
            }
        }

        /// <summary>
        /// Fire-and-forget: each step re-reads StarsCount, so the count climbs by one per delay
        /// without awaiting callers, and stops once it has reached the stored progress.
        /// </summary>
        private async void AddStarsByTime(int count, int time)
        {
            for (var i = 0; i < count; i++)
            {
                await Task.Delay(time);
                if (!IsCountStarsReceiveChanged())
                {
                    break;
                }
                StarsCount = (Convert.ToInt32(StarsCount) + 1).ToString();
            }
        }

        private int GetDifference()
        {
            return _starClubManager.UserProgressService.GetStarsProgress() - Convert.ToInt32(StarsCount, CultureInfo.CurrentCulture);
        }

        #endregion
    }
}
