/*
 * Shows a single loading overlay shared through static state, reference-counted so that nested
 * callers can each show and hide it. Every show increments a counter, but only the first one
 * creates the overlay through the view provider. Each hide decrements the counter, and the overlay
 * is removed when the counter reaches zero. The force hide clears the counter at once.
 * PreloaderHide fires whenever the overlay is removed, and Initialize must run before any show or
 * hide because both use _starClubManager.
 */
using System;
using Windows.UI;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Torrarex.Win10.StarClub.Logic;

namespace Torrarex.Win10.StarClub.Service
{
    public static class PreloaderService
    {
        public static Color DefaulPreloaderBgColor { get; set; }
        public static event Action PreloaderHide;

        private static UserControl _curLoadingControl;
        private static int _timesPreloaderShown;
        private static IStarClubManager _starClubManager;

        public static void Initialize(IStarClubManager starClubManager)
        {
            _starClubManager = starClubManager;
        }

        public static void ShowPreloadControl(PreloaderBg bgKind)
        {
            // The counter grows even when the overlay already exists, so two shows need two hides.
            _timesPreloaderShown++;
            if (_curLoadingControl != null)
            {
                return;
            }
            // Transparent uses white with alpha 85 of 255, about one third opaque; any other kind
            // uses the data source background color.
            var bgColor = bgKind == PreloaderBg.Transparent
                ? new SolidColorBrush(Color.FromArgb(85, 255, 255, 255))
                : new SolidColorBrush(_starClubManager.DataSource.BackgroundColor);
            _curLoadingControl = _starClubManager.StarClubViewProvider.GetPreloaderControl(bgColor);
        }

        public static void HidePreloadControl()
        {
            if (_curLoadingControl != null)
            {
                // Keeps the counter from going below zero when hides outnumber shows.
                if (_timesPreloaderShown == 0)
                {
                    return;
                }
                _timesPreloaderShown--;
                // For example, after three shows, the first two hides only lower the count to 1
                // and then 0, and the third removes the overlay.
                if (_timesPreloaderShown == 0)
                {
                    _starClubManager.StarClubViewProvider.HidePreloaderControl();
                    _curLoadingControl = null;
                    OnPreloaderHide();
                }
            }
        }

        public static void ForceHidePreloadControl()
        {
            // Skips hiding and the event when the counter is already zero.
            if (_timesPreloaderShown != 0)
            {
                _timesPreloaderShown = 0;
                _starClubManager.StarClubViewProvider.HidePreloaderControl();
                _curLoadingControl = null;
                OnPreloaderHide();
            }
        }
        public static bool IsPreloaderShowing()
        {
            return _curLoadingControl != null;
        }

        private static void OnPreloaderHide()
        {
            PreloaderHide?.Invoke();
        }
    }
}
