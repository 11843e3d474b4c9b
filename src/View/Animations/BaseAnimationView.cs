/*
 * Base control for one animated star. It holds the start and end points as dependency properties,
 * a few shared settings and a completion event. Animation calls StartAnimation and StopAnimation
 * through this type. The derived views override both methods and call OnAnimationCompleted when
 * their flight ends.
 */
#region

using System;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

#endregion

namespace Torrarex.Win10.StarClub.View.Animations
{
    public class BaseAnimationView : UserControl
    {
        #region Resourses
        #region Dependency Properties
        /// <summary>
        /// Start point in window coordinates. It defaults to (0, 0) until Animation sets it before
        /// the star is started.
        /// </summary>
        public static readonly DependencyProperty StartPosProperty = DependencyProperty.Register("StartPos",
                                                                                                 typeof(Point),
                                                                                                 typeof(
                                                                                                     BaseAnimationView),
                                                                                                 new PropertyMetadata(
                                                                                                     new Point(0,
                                                                                                               0)));

        public Point StartPos
        {
            get { return (Point)GetValue(StartPosProperty); }
            set { SetValue(StartPosProperty, value); }
        }

        /// <summary>
        /// End point in window coordinates, also defaulting to (0, 0).
        /// </summary>
        public static readonly DependencyProperty EndPosProperty = DependencyProperty.Register("EndPos",
                                                                                               typeof(Point),
                                                                                               typeof(
                                                                                                   BaseAnimationView),
                                                                                               new PropertyMetadata(
                                                                                                   new Point(0, 0)));

        public Point EndPos
        {
            get { return (Point)GetValue(EndPosProperty); }
            set { SetValue(EndPosProperty, value); }
        }

        #endregion

        #region Constants

        /// <summary>
        /// Window width in pixels at or below which the derived views switch to their simple
        /// storyboards.
        /// </summary>
        internal const int MinScreenResolution = 1216;

        #endregion

        #region Public Fields

        /// <summary>
        /// Tile scale copied in by Animation; only earning stars are given it.
        /// </summary>
        public double ScaleX;
        public double ScaleY;
        /// <summary>
        /// Decided in StartAnimation and read again in StopAnimation, so the storyboard that was
        /// begun is the one that gets stopped.
        /// </summary>
        internal bool IsSimpleAnimation;

        #endregion

        #endregion

        #region Events

        /// <summary>
        /// Raised with EventArgs.Empty; Animation listens to it on the first star of a run only.
        /// </summary>
        public event EventHandler AnimationCompleted;

        #endregion

        #region Protected methods

        protected virtual void OnAnimationCompleted()
        {
            AnimationCompleted?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Empty here, so a plain base instance does nothing and never raises AnimationCompleted.
        /// </summary>
        internal virtual void StartAnimation()
        {
        }

        internal virtual void StopAnimation()
        {
        }

        #endregion
    }
}
