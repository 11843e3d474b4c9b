using Torrarex.Win10.StarClub.Logic;
using Torrarex.Win10.StarClub.ViewModels.ItemTemplates;
using System;
using Windows.UI.Xaml;
using Torrarex.Win10.StarClub.Helpers;
using System.Linq;

namespace Torrarex.Win10.StarClub.ViewModels.DataSource
{
    /// <summary>
    /// Builds the challenge tiles for the active world and pack. It also counts completed
    /// challenges and flags a newly finished one for animation.
    /// </summary>
    public class ChallengeDataSource : StarClubDataSourceBase
    {
        internal int CompletedChallengesCount;
        StarClubDataGroup _challenges;
        public bool IsNeedStartAnimation { get; private set; }
        public event EventHandler StopHeaderAnimation;
        private readonly IStarClubManager _starClubManager;

        public ChallengeDataSource(IStarClubManager starClubManager)
        {
            _starClubManager = starClubManager;
        }

        /// <summary>
        /// Each call adds another group to ItemGroups and counts the completed challenges again, so
        /// call CLearup before calling this again.
        /// </summary>
        public void Init()
        {
            IsNeedStartAnimation = false;
            _challenges = new StarClubDataGroup("Challenges");
            ItemGroups.Add(_challenges);

            foreach (var challenge in _starClubManager.WorldsSettingsService.ActivePack.Challenges)
            {
                // Copy captured by the click closure so the navigation targets this tile's
                // challenge.
                var starClubChallenge = challenge;
                var isChallengeCompleted =
                    _starClubManager.UserProgressService.IsChallengeCompleted(_starClubManager.WorldsSettingsService.ActiveWorld.Id, _starClubManager.WorldsSettingsService.ActivePack.Id, challenge.Id);
                if (isChallengeCompleted) CompletedChallengesCount++;
                // Falls back to a transfer object with an empty title when no data matches, so the
                // title parsing below still runs.
                var transferDataSource = _starClubManager.DataSource.ChallengeTransferDataSources
                                             .FirstOrDefault(ct => ct.Id == challenge.ChallengeData.Id)
                    ?? new Service.CommunicateData.ChallengeTransferDataSource { Title = string.Empty };

                var needNewLabelAnimation = false;

                // Only the active challenge can trigger the completion animation, and only when it
                // is marked completed.
                if (challenge.Id == _starClubManager.WorldsSettingsService.ActiveChallenge.Id && _starClubManager.WorldsSettingsService.ActiveChallenge.ChallengeData.Completed)
                {
                    var userChallengeProgress = _starClubManager.UserProgressService.GetUserChallengeProgress(
                                                                _starClubManager.WorldsSettingsService.ActiveWorld.Id,
                                                                _starClubManager.WorldsSettingsService.ActivePack.Id,
                                                                challenge.Id);
                    if (userChallengeProgress != null && userChallengeProgress.StateBeforeStart == State.NotCompleted && userChallengeProgress.State == State.Completed)
                    {
                        // Marking the progress as Completed here makes the animation play once; on
                        // the next Init the NotCompleted->Completed check fails.
                        userChallengeProgress.StateBeforeStart = State.Completed;
                        IsNeedStartAnimation = true;
                        needNewLabelAnimation = true;
                    }
                }

                // Title format is "Name: words... last". With "Forest: Big tree 3", Title becomes
                // "Forest", SubTitle "Big tree" and SubTitleSecond "3". With no colon the index is
                // -1, so Title is empty and the whole string becomes the subtitle part.
                var splitIndex = transferDataSource.Title.IndexOf(":", StringComparison.Ordinal);
                var subTitles = transferDataSource.Title.Substring(splitIndex + 1).Trim().Split(' ');
                var subTitle = string.Empty;
                var titleAfterColon = transferDataSource.Title.Substring(splitIndex + 1);
                // The last word goes to SubTitleSecond and the words before it to SubTitle; a single
                // word stays in SubTitle.
                if (subTitles != null && subTitles.Any())
                    subTitle = subTitles.Count() >= 2 ? string.Join(" ", subTitles.Take(subTitles.Count() - 1)) : titleAfterColon.Trim();

                var challengeTileItemTemplate = new ChallengeTileItemTemplate(challenge.Id)
                {
                    RibbonVisibility = isChallengeCompleted ? Visibility.Visible : Visibility.Collapsed,
                    Difficulty = challenge.ChallengeData.Difficulty,
                    OnClickAction = o =>
                    {
                        RequestStopAnimation();
                        _starClubManager.Navigation.NavigateToGameplay(starClubChallenge);
                    },
                    BackgroundSourcePath = transferDataSource.BackgroundPath,
                    Title = transferDataSource.Title.Substring(0, Math.Max(splitIndex, 0)).Trim(),
                    SubTitle = subTitle,
                    SubTitleSecond = subTitles != null && subTitles.Count() >= 2 ? subTitles[subTitles.Count() - 1].Trim() : string.Empty
                };
                // While the animation runs the ribbon stays hidden; Update shows it once the
                // animation has finished.
                if (needNewLabelAnimation)
                {
                    challengeTileItemTemplate.RibbonVisibility = Visibility.Collapsed;
                    challengeTileItemTemplate.IsAnimated = true;
                }
                _challenges.Items.Add(challengeTileItemTemplate);
            }
        }

        /// <summary>
        /// Called after the completion animation; it increments the count even if no tile has this
        /// id.
        /// </summary>
        public void Update(string challengeId)
        {
            CompletedChallengesCount++;
            var item = _challenges.Items.FirstOrDefault(c => c.UniqueId == challengeId) as ChallengeTileItemTemplate;
            if (item != null)
            {
                item.RibbonVisibility = Visibility.Visible;
                item.IsAnimated = false;
            }
        }

        /// <summary>
        /// Handlers receive null EventArgs.
        /// </summary>
        private void RequestStopAnimation()
        {
            StopHeaderAnimation?.Invoke(this, null);
        }

        public void CLearup()
        {
            ItemGroups.Clear();
            CompletedChallengesCount = 0;
        }
    }
}
