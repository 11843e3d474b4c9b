/*
 * Prepares the pack screen for a chosen world. InitializeAsync makes the world active, saves world
 * progress, then builds and awaits a PackDataSource. Only after that does it fill the header, star
 * text and background color and let the first-use service show its unlocking-pack message. It
 * returns early, leaving Model unset, when no active world results or when navigation reports an
 * error exit, which is why Cleanup checks Model for null.
 */
using System;
using System.Threading.Tasks;
using Torrarex.Win10.Core.Audio;
using Torrarex.Win10.Core.Input;
using Torrarex.Win10.Core.Navigation;
using Torrarex.Win10.StarClub.Logic;
using Torrarex.Win10.StarClub.Service;
using Torrarex.Win10.StarClub.ViewModels.DataSource;

namespace Torrarex.Win10.StarClub.ViewModels
{
    /// <summary>
    /// With it View Model base class you can work with data source
    /// </summary>
    public class StarClubPackControlViewModel : CollectionViewModelBase
    {
        #region Fields
        #endregion

        #region Properties


        public IStarClubManager StarClubManager { get; private set; }
        #endregion
        #region Constructors

        public StarClubPackControlViewModel(IStarClubManager starClubManager, AudioManager audioManager, INavigationManager navigationManager, KeyboardProcessor keyboardProcessor) : base(navigationManager, keyboardProcessor)
        {
            StarClubManager = starClubManager;
            AudioManager = audioManager;
        }

        #endregion
        #region Public methods

        public async Task InitializeAsync(int worldId, string worldName)
        {
            await StarClubManager.WorldsSettingsService.SetActiveWorld(worldId, worldName);
            if (StarClubManager.WorldsSettingsService.ActiveWorld == null)
            {
                return;
            }
            await StarClubManager.UserProgressService.SaveWorldUserProgress();

            // Stops before any data source is created if saving progress led to an error exit to
            // the main menu.
            if (StarClubManager.Navigation.IsErrorAndExitMainMenu)
            {
                return;
            }

            Model = new PackDataSource(StarClubManager);
            await ((PackDataSource)Model).Init();
            // The title comes from the localization dictionary keyed by the world name. It falls
            // back to the name itself when the dictionary is absent or has no entry.
            Header = StarClubManager.DataSource.LocalizationDictionary != null && StarClubManager.DataSource.LocalizationDictionary.TryGetValue(StarClubManager.WorldsSettingsService.ActiveWorld.Name, out var title) ? title : StarClubManager.WorldsSettingsService.ActiveWorld.Name;
            StarStatistic = CreateStarsReceivedText();
            BackgroundColor = StarClubManager.DataSource.BackgroundColor;

            // Runs only after all of the screen's data is in place.
            FueService.TryShowUnlockingPackMessage();
        }

        /// <summary>
        /// New state logic
        /// </summary>
        public void UpdateState()
        {
            ((PackDataSource)Model).SetCrownComplete();
        }
        #endregion

        #region Private methods

        private string CreateStarsReceivedText()
        {
            var world = StarClubManager.WorldsSettingsService.ActiveWorld;
            var count = StarClubManager.UserProgressService.GetStarsProgress(world.Id);
            // Example: 12 stars earned in a world of 30 gives "12/30".
            return $"{count}/{world.StarAmount}";
        }
        #endregion
        #region Overrides of BaseNotify

        public override void Cleanup()
        {
            if (Model != null)
            {
                ((PackDataSource)Model).Cleanup();
            }
            base.Cleanup();
        }
        #endregion
    }
}
