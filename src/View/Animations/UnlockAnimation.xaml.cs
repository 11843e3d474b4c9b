/*
 * An unlocking star that flies in two halves, each with a normal and a simple storyboard.
 * StartAnimation decides the variant, passes it to the view model and begins the matching first
 * half. When that half ends, HalfCycleAnimationCompleted fires and the matching second half
 * begins; the second half's end raises AnimationCompleted. StopAnimation skips both halves of the
 * chosen variant to their fill state.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Animation;
using Torrarex.Win10.StarClub.ViewModels;
using System;
using Torrarex.Win10.StarClub.Helpers;

namespace Torrarex.Win10.StarClub.View.Animations
{
    public sealed partial class UnlockAnimation
    {
        #region Events
        /// <summary>
        /// Raised once per start, when the first half ends and before the second half begins.
        /// </summary>
        public event EventHandler HalfCycleAnimationCompleted;
        #endregion

        public UnlockAnimation()
        {
            InitializeComponent();
            DataContext = new AwardAnimationViewModel();
        }

        #region Internal methods
        /// <summary>
        /// Unlike the earning star, the simple flag is decided before the view model is initialised
        /// and is passed to it.
        /// </summary>
        override internal void StartAnimation()
        {
            if (Math.Abs(EndPos.X - StartPos.X) <= starSprite.ActualWidth * 3 
                || (Window.Current.CoreWindow.Bounds.Width <= MinScreenResolution))
            {
                IsSimpleAnimation = true;
            }

            ((AwardAnimationViewModel)DataContext)
                .Init(StartPos, EndPos, AnimationType.UnlockingAnimation, IsSimpleAnimation);

            if (!IsSimpleAnimation)
            {
                sbUnlockFirstHalf.Begin();
                sbUnlockFirstHalf.Completed += SbUnlockOnCompleted;
            }
            else
            {
                sbUnlockFirstHalfSimple.Begin();
                sbUnlockFirstHalfSimple.Completed += SbUnlockOnCompleted;
            }
        }

        /// <summary>
        /// Both halves are skipped because the stop may arrive during either half.
        /// </summary>
        override internal void StopAnimation()
        {
            if (!IsSimpleAnimation)
            {
                sbUnlockFirstHalf.SkipToFill();
                sbUnlockSecondHalf.SkipToFill();
            }
            else
            {
                sbUnlockFirstHalfSimple.SkipToFill();
                sbUnlockSecondHalfSimple.SkipToFill();
            }

        }
        #endregion

        #region Private methods

        /// <summary>
        /// The first half has ended: reports the half cycle and flies on with the matching second
        /// half.
        /// </summary>
        private void SbUnlockOnCompleted(object sender, object e)
        {
            var firstHalf = (Storyboard)sender;
            firstHalf.Completed -= SbUnlockOnCompleted;
            HalfCycleAnimationCompleted?.Invoke(this, EventArgs.Empty);

            // The second half is picked by which first half just ended, so normal and simple
            // storyboards are never mixed.
            var secondHalf = firstHalf == sbUnlockFirstHalf ? sbUnlockSecondHalf : sbUnlockSecondHalfSimple;
            secondHalf.Completed += SbUnlockSecondHalfOnCompleted;
            secondHalf.Begin();
        }

        private void SbUnlockSecondHalfOnCompleted(object sender, object e)
        {
            ((Storyboard)sender).Completed -= SbUnlockSecondHalfOnCompleted;
            OnAnimationCompleted();
        }
        #endregion
    }
}
