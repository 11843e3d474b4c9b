/*
 * Drives the challenge list for the active pack. Initialize builds a ChallengeDataSource from the
 * manager, then copies the background color and the active world and pack. The star statistic text
 * needs the world and pack, so that order matters. UpdateChallenges refreshes one challenge after
 * a game and recomputes the statistic. The pack title is looked up through the localization
 * manager, with a fallback to the raw pack name.
 */
using System.Globalization;
using Torrarex.Win10.Core.Audio;
using Torrarex.Win10.Core.Input;
using Torrarex.Win10.Core.Navigation;
using Torrarex.Win10.StarClub.Models;
using Torrarex.Win10.StarClub.ViewModels.DataSource;
using Torrarex.Win10.StarClub.Logic;
using Windows.UI;
using System.Linq;
using Torrarex.Win10.Core.Localization;
using Torrarex.Win10.StarClub.Service;
using static System.String;
using System;

namespace Torrarex.Win10.StarClub.ViewModels
{
    /// <summary>
    /// With it View Model base class you can work with data source
    /// </summary>
    public class StarClubChallengesControlViewModel : CollectionViewModelBase
    {
        /// <summary>
        /// The world by which  the challenges are defined
        /// </summary>
        public World World { get; private set; }

        /// <summary>
        /// The pack by which  the challenges are defined
        /// </summary>
        public Pack Pack { get; private set; }

        /// <summary>
        /// The main manager for clubs
        /// </summary>
        public IStarClubManager StarClubManager { get; private set; }

        public StarClubChallengesControlViewModel(IStarClubManager starClubManager, AudioManager audioManager, INavigationManager navigationManager, KeyboardProcessor keyboardProcessor) : base(navigationManager, keyboardProcessor)
        {
            StarClubManager = starClubManager;
            AudioManager = audioManager;
        }

        public void Initialize()
        {
            // Replaces any previous data source. UpdateChallenges later casts Model back to
            // ChallengeDataSource, so Initialize must run first.
            Model = new ChallengeDataSource(StarClubManager);
            ((ChallengeDataSource)Model).Init();
            BackgroundColor = StarClubManager.DataSource.BackgroundColor;
            World = StarClubManager.WorldsSettingsService.ActiveWorld;
            Pack = StarClubManager.WorldsSettingsService.ActivePack;
            StarStatistic = GetStarProgress();
        }

        /// <summary>
        /// Notice about result of  challenges game
        /// </summary>
        /// <param name="challengeId"></param>
        public void UpdateChallenges(string challengeId)
        {
            ((ChallengeDataSource)Model).Update(challengeId);
            StarStatistic = GetStarProgress();
        }

        public string GetLocalizedPackName()
        {
            var name = CoreLocalizationManager.Instance.GetLocalizedString(Pack.Name);
            // A lookup that returns the NoText marker falls back to the raw pack name; otherwise
            // the "[PackDataSet]" marker and trailing spaces are stripped. Example: "Animals
            // [PackDataSet]" becomes "Animals", and with DigitNamePack "2" the result is "Animals
            // 2".
            var localizedName = string.Equals(LocalizationManagerBase.NoText, name, StringComparison.Ordinal) ? Pack.Name : name.Replace("[PackDataSet]", string.Empty).TrimEnd();
            if (!IsNullOrEmpty(Pack.DigitNamePack))
            {
                localizedName = Format(CultureInfo.CurrentCulture, "{0} {1}", localizedName, Pack.DigitNamePack);
            }
            return localizedName;
        }

        private string GetStarProgress()
        {
            var completedChallenges = StarClubManager.UserProgressService.GetStarsInPack(World.Id, Pack);
            // The denominator sums challenge difficulties rather than counting challenges:
            // difficulties 1, 2 and 3 give "x/6".
            var availableChallenges = Pack.Challenges.Sum(challenge => challenge.ChallengeData.Difficulty);
            return Format(CultureInfo.CurrentCulture, "{0}/{1}", completedChallenges, availableChallenges);
        }

        #region Overrides of BaseNotify

        public override void Cleanup()
        {
            // Clears the data source's groups before the base releases the audio manager.
            Model.ItemGroups.Clear();
            base.Cleanup();
        }
        #endregion
    }
}
