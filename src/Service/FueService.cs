/*
 * Shows one-time first-use hints in StarClub and records which ones the player has seen.
 * Initialize must run first, since every check reads the static manager. Each TryShow method
 * checks a persistent shown flag by key plus an unlock condition, then ShowFue asks the view
 * provider for a control and attaches a one-shot FuePopupClosed handler. When the player closes
 * the popup, the key is saved as shown and CloseFue clears the state and raises OnFueClosed. All
 * state is static, so only one hint is tracked at a time.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Torrarex.Win10.Core.Localization;
using Torrarex.Win10.StarClub.Logic;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace Torrarex.Win10.StarClub.Service
{
    public static class FueService
    {
        #region Fields

        private static UserControl _currentFueControl;
        private static IStarClubManager _starClubManager;
        private static EventHandler _fueClosedHandler;

        #endregion Fields

        #region Public Static Events

        public static event Action OnFueClosed;

        #endregion Public Static Events

        #region Public Static Properties

        public static bool IsFueOnScreen => _currentFueControl != null;

        /// <summary>
        /// Uses the same condition as TryShowUnlockingPackMessage, so callers can ask whether that
        /// hint would appear without showing it.
        /// </summary>
        public static bool IsNeedFueOnScreen => !IsShown("UnlockingPackMessage") && CanUnlockPack();

        #endregion Public Static Properties

        #region Public Static Methods

        public static void Initialize(IStarClubManager starClubManager)
        {
            _starClubManager = starClubManager;
        }

        public static void TryShowFirstEnterMessage()
        {
            if (!IsShown("FirstEnterMessage"))
            {
                // The "[GameMode]" placeholder in SCFUE1 is replaced with the StarClubText string
                // before display.
                ShowFue(CoreLocalizationManager.Instance.GetLocalizedString("SCFUE1").Replace("[GameMode]", CoreLocalizationManager.Instance.GetLocalizedString("StarClubText")),
                        "ms-appx:///Torrarex.Win10.StarClub/Assets/fue_1_1.png", "FirstEnterMessage");
            }
        }

        public static void TryShowUnlockingPackMessage()
        {
            if (!IsShown("UnlockingPackMessage") && CanUnlockPack())
            {
                // Reuses the SCFUE2 template; only the "[DataSet]" substitution and the image
                // differ from the world hint.
                ShowFue(CoreLocalizationManager.Instance.GetLocalizedString("SCFUE2").Replace("[DataSet]", CoreLocalizationManager.Instance.GetLocalizedString("PackDataSet")),
                        "ms-appx:///Torrarex.Win10.StarClub/Assets/fue_2_1.png", "UnlockingPackMessage");
            }
        }

        public static void TryShowUnlockingWorldMessage()
        {
            if (!IsShown("UnlockingWorldMessage") && IsCanUnlockWorld())
            {
                ShowFue(CoreLocalizationManager.Instance.GetLocalizedString("SCFUE2").Replace("[DataSet]", CoreLocalizationManager.Instance.GetLocalizedString("CollectionDataSet")),
                       "ms-appx:///Torrarex.Win10.StarClub/Assets/fue_3_1.png", "UnlockingWorldMessage");
            }
        }

        public static void EmergencyCloseMessage()
        {
            if (IsFueOnScreen)
            {
                CloseFue();
            }
        }

        #endregion Public Static Methods

        #region Private Static Methods

        private static bool CanUnlockPack()
        {
            // True when any pack of the active world is still closed and its price does not exceed
            // the player's stars. For example, with 10 stars a closed pack priced 10 qualifies,
            // because !(10 > 10) is true, while one priced 12 does not.
            return _starClubManager.WorldsSettingsService.ActiveWorld.Packs.Any(pack =>
                !_starClubManager.UserProgressService.IsCollectionOpened(_starClubManager.WorldsSettingsService.ActiveWorld, pack) &&
                !(pack.PriceOfUnlocking > _starClubManager.UserProgressService.GetStarsProgress()));
        }

        private static bool IsCanUnlockWorld()
        {
            // Same affordability rule as CanUnlockPack, but checked across every world in the list
            // rather than the packs of the active world.
            return
                _starClubManager.WorldsSettingsService
                    .WorldsSettings.WorldsList
                    .Any(world =>
                        !_starClubManager.UserProgressService.IsCollectionOpened(world) && !(world.PriceOfUnlocking > _starClubManager.UserProgressService.GetStarsProgress()));
        }

        private static bool IsShown(string key)
        {
            return _starClubManager.UserProgressService.IsFueShown(key);
        }

        private static async Task SetShowed(string key)
        {
            await _starClubManager.UserProgressService.SetFueIsShown(key);
        }

        private static void ShowFue(string message, string image, string fueName)
        {
            // No hint is shown while NavigatedFromMode is set, and the key is not marked, so the
            // hint can appear on a later attempt.
            if (_starClubManager.NavigatedFromMode)
            {
                return;
            }
            
            // A request made while a hint is already up is dropped without marking its key.
            if (IsFueOnScreen)
            {
                return;
            }
            _currentFueControl = _starClubManager.StarClubViewProvider.GetFueControl(message, image);

            // Declared as null first so the lambda can refer to itself and detach after the first
            // close.
            EventHandler closedHandler = null;
            closedHandler = async (sender, args) =>
            {
                _starClubManager.StarClubViewProvider.FuePopupClosed -= closedHandler;

                // The key is saved before CloseFue, so OnFueClosed subscribers run after the hint
                // is already recorded as shown.
                await SetShowed(fueName);
                CloseFue();
            };

            _starClubManager.StarClubViewProvider.FuePopupClosed += closedHandler;
            // Kept so CloseFue can detach the handler when a hint is closed in code rather than by
            // the player.
            _fueClosedHandler = closedHandler;
        }

        /// <summary>
        /// Raises OnFueClosed even if no hint was showing. A hint closed here, not by the player,
        /// stays unmarked.
        /// </summary>
        public static void CloseFue()
        {
            _currentFueControl = null;
            if (_fueClosedHandler != null)
            {
                _starClubManager.StarClubViewProvider.FuePopupClosed -= _fueClosedHandler;
                _fueClosedHandler = null;
            }
            // Raised after the fields are cleared, so IsFueOnScreen reads false inside
            // subscribers.
            OnFueClosed?.Invoke();
        }

        #endregion Private Static Methods
    }
}
