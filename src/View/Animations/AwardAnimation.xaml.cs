/*
 * An earning star that flies from StartPos to EndPos using one of two storyboards; a short hop or
 * a narrow window selects the simple one. StartAnimation initialises the view model, picks the
 * storyboard and begins it. Its completion raises AnimationCompleted once, and StopAnimation skips
 * whichever storyboard was chosen to its fill state.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Animation;
using Torrarex.Win10.StarClub.ViewModels;
using System;
using Torrarex.Win10.StarClub.Helpers;

namespace Torrarex.Win10.StarClub.View.Animations
{
    public sealed partial class AwardAnimation
    {
        public AwardAnimation()
        {
            InitializeComponent();
            DataContext = new AwardAnimationViewModel();
        }

        #region Internal methods

        /// <summary>
        /// The view model always receives false as its simple flag here, before IsSimpleAnimation
        /// is decided.
        /// </summary>
        override internal void StartAnimation()
        {
            ((AwardAnimationViewModel)DataContext)
                .Init(StartPos, EndPos, AnimationType.EarningAnimation, false);

            // The simple storyboard is used when the horizontal distance is at most three sprite
            // widths, as with a 40-wide sprite and a 100-pixel hop, or when the window is at most
            // 1216 wide. Once set, the flag stays true for this instance.
            if (Math.Abs(EndPos.X - StartPos.X) <= starSprite.ActualWidth * 3 
                || (Window.Current.CoreWindow.Bounds.Width <= MinScreenResolution))
            {
                IsSimpleAnimation = true;
            }

            if (IsSimpleAnimation)
            {
                sbAwardSimple.Begin();
                sbAwardSimple.Completed += SbAwardCompleted;
            }
            else
            {
              sbAward.Begin();
              sbAward.Completed += SbAwardCompleted;
            }
        }

        /// <summary>
        /// Uses the same flag as StartAnimation, so the storyboard that was begun is the one
        /// stopped.
        /// </summary>
        override internal void StopAnimation()
        {
            if (IsSimpleAnimation)
            {
                sbAwardSimple.SkipToFill();
            }
            else
            {
                sbAward.SkipToFill();
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Detaches itself from the storyboard that ended, so a star reports its end once per start.
        /// </summary>
        private void SbAwardCompleted(object sender, object e)
        {
            ((Storyboard)sender).Completed -= SbAwardCompleted;
            OnAnimationCompleted();
        }

        #endregion
    }
}
