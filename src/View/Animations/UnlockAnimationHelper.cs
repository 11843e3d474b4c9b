/*
 * Plays a two-stage unlock effect on a collection tile. StartAnimation has the shared Animation
 * build its unlocking animation between the finish element and the tile, then waits for that
 * animation's halfway event. At that point the tile's "unlockSprite" SpriteAnimator is made
 * visible and started. When the sprite reports completion, the tile's "spProgress" panel is shown
 * and its "spLock" panel is collapsed.
 */
using System;
using Torrarex.Win10.StarClub.Helpers;
using Torrarex.Win10.StarClub.View;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Torrarex.Win10.Xaml.Toolkit.Controls;

namespace Torrarex.Win10.StarClub.View.Animations
{
    /// <summary>
    /// Unlock animation for collection tile
    /// </summary>
    class UnlockAnimationHelper
    {
        private readonly UIElement _tile;
        private readonly Animation _animation;
        private readonly UIElement _finishElement;

        public UnlockAnimationHelper(UIElement tile, UIElement finishElement, Animation animation)
        {
            _tile = tile;
            _animation = animation;
            _finishElement = finishElement;
        }

        public void StartAnimation()
        {
            _animation.CreateUnlockingAnimation(_finishElement, _tile);
            _animation.HalfAnimationCompleted += AnimationHalfAnimationCompleted;
        }

        private void AnimationHalfAnimationCompleted(object sender, EventArgs eventArgs)
        {
            if (_animation != null)
            {
                // Detaches itself on the first halfway event, so one subscription starts the
                // sprite at most once.
                _animation.HalfAnimationCompleted -= AnimationHalfAnimationCompleted;
            }
            if (_tile == null)
            {
                return;
            }

            var animator = _tile.FindChild<SpriteAnimator>("unlockSprite");
            // Without the tile or its sprite the sequence ends here, and the lock panel stays
            // visible.
            if (animator == null)
            {
                return;
            }

            animator.Visibility = Visibility.Visible;
            animator.AnimationCompleted += SpriteOnAnimationEnd;
            animator.Start();
        }

        private void SpriteOnAnimationEnd(object sender, EventArgs eventArgs)
        {
            if (_tile != null)
            {
                var stackPanel = _tile.FindChild<StackPanel>("spProgress");
                if (stackPanel != null)
                {
                    stackPanel.Visibility = Visibility.Visible;
                }
                var stackPanelLock = _tile.FindChild<StackPanel>("spLock");
                if (stackPanelLock != null)
                {
                    stackPanelLock.Visibility = Visibility.Collapsed;
                }
            }

        }

    }
}
