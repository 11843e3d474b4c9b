/*
 * Implements the club's host-side interfaces on the console. The view provider prints each hint,
 * loading screen, error and popup, and returns an empty UserControl wherever a control is asked
 * for. A hint counts as closed only when the host calls CloseHint, which raises FuePopupClosed.
 * RetryDialog always declines. StripeProvider remembers dropped stripes only in memory.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Torrarex.Win10.Core.Mvvm.Commands;
using Torrarex.Win10.Core.Popup.Base;
using Torrarex.Win10.StarClub.Service;
using Torrarex.Win10.StarClub.View;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace StarClubExample
{
    // The host game's pages: the club's own three implement IStarClubPage.
    public class MainPage { }
    public class CollectionsPage : IStarClubPage { }
    public class PacksPage : IStarClubPage { }
    public class ChallengesPage : IStarClubPage { }

    /// <summary>
    /// The host's views, written to the console. A hint stays open until CloseHint.
    /// </summary>
    public class ConsoleViewProvider : IStarClubViewProvider
    {
        /// <summary>
        /// Raised only by CloseHint. Nothing in this class raises it when a hint is shown.
        /// </summary>
        public event EventHandler FuePopupClosed;

        public UserControl GetFueControl(string message, string image)
        {
            Console.WriteLine($"  [hint] {message}");
            return new UserControl();
        }

        /// <summary>
        /// Each call raises FuePopupClosed once, whether or not a hint is open. The program calls
        /// it after a screen initializes, as if the player had dismissed the hint.
        /// </summary>
        public void CloseHint()
        {
            FuePopupClosed?.Invoke(this, EventArgs.Empty);
        }

        public UserControl GetPreloaderControl(SolidColorBrush bgColor)
        {
            Console.WriteLine("  [loading]");
            return new UserControl();
        }

        public void HidePreloaderControl() { }

        public UserControl GetErrorControl(string message, RelayCommand tryAgainCommand)
        {
            Console.WriteLine($"  [error] {message}");
            return new UserControl();
        }

        public void ShowPreviewPopupComingSoon()
        {
            Console.WriteLine("  [popup] coming soon");
        }

        public void ShowPopup(PopupBase popup)
        {
            Console.WriteLine($"  [popup] {popup}");
        }

        /// <summary>
        /// The retry dialog: the console host shows it and declines.
        /// </summary>
        public static Task<bool> RetryDialog(string header, string message, string image)
        {
            Console.WriteLine($"  [dialog] {header}: {message}");
            // The answer is always false, so CoreExceptionHelper.ExecuteWithRetry runs the error
            // action and returns the default value instead of retrying the failed load.
            return Task.FromResult(false);
        }
    }

    public class StripeProvider : IStarClubCollectionStripeProvider
    {
        /// <summary>
        /// Held only in memory: LoadDataAsync and SaveDataAsync do nothing, so drops last only as
        /// long as this instance.
        /// </summary>
        private readonly HashSet<string> _dropped = new HashSet<string>();

        public Task LoadDataAsync() => Task.CompletedTask;
        public Task SaveDataAsync() => Task.CompletedTask;
        /// <summary>
        /// A collection has its stripe until it is dropped; dropping the same id twice leaves the
        /// set unchanged.
        /// </summary>
        public bool HasStripe(string collectionId) => !_dropped.Contains(collectionId);
        public void DropStripe(string collectionId) => _dropped.Add(collectionId);
    }
}
