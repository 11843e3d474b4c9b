/*
 * Shows a ribbon that plays the ribbonAppear storyboard, then collapses itself and raises
 * RibbonAppeared. A caller constructs it with the star club manager and calls BeginAnimation. It
 * can also read RibbonCenter to locate the flash in window coordinates. When the manager reports
 * animations off, the storyboard is jumped to its end.
 */
using System;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Shapes;
using Torrarex.Win10.StarClub.Logic;

namespace Torrarex.Win10.StarClub.View.Animations
{
    public sealed partial class AnimatedRibbon
    {
        /// <summary>
        /// Window widths at or below this value collapse the glow effect, so a width of exactly
        /// 1600 also loses it.
        /// </summary>
        private const int MinScreenResolution = 1600;

        private static readonly DependencyProperty RectangleWidthProperty =
            DependencyProperty.Register("RectangleWidth", typeof(double), typeof(AnimatedRibbon), null);

        private static readonly DependencyProperty RectangleHeightProperty =
            DependencyProperty.Register("RectangleHeight", typeof(double), typeof(AnimatedRibbon), null);

        private IStarClubManager StarClubManager { get; }

        public double RectangleWidth
        {
            get { return (double)GetValue(RectangleWidthProperty); }
            set { SetValue(RectangleWidthProperty, value); }
        }

        public double RectangleHeight
        {
            get { return (double)GetValue(RectangleHeightProperty); }
            set { SetValue(RectangleHeightProperty, value); }
        }

        public event EventHandler RibbonAppeared;

        public FrameworkElement ImgRibbon
        {
            get
            {
                return this.imgRibbon;
            }
        }
    
        public AnimatedRibbon(IStarClubManager context)
        {
            this.InitializeComponent();
            this.StarClubManager = context;

            if (Window.Current.CoreWindow.Bounds.Width <= MinScreenResolution)
            {
                this.glowEffect.Visibility = Visibility.Collapsed;
            }

            // Subscribed once here, and the handler removes itself, so only the first completion
            // collapses the ribbon and raises RibbonAppeared.
            this.ribbonAppear.Completed += this.RibbonAppearOnCompleted;
        }

        public Point RibbonCenter
        {
            get 
            {
                // Transforming the window origin into the flash's space gives the flash's position
                // negated. Shifting by half its size and negating again yields its center raised
                // by 50. For an untransformed 80x60 flash at (100, 200), (-100, -200) becomes
                // (-140, -180), returned as (140, 180).
                var ribbonTopLeftCorner = Window.Current.Content.TransformToVisual(this.white_flash).TransformPoint(new Point(0, 0));
                ribbonTopLeftCorner.X -= this.white_flash.ActualWidth / 2;
                ribbonTopLeftCorner.Y -= this.white_flash.ActualHeight / 2 - 50;

                return new Point(-ribbonTopLeftCorner.X, - ribbonTopLeftCorner.Y);
            }
        }

        private void RibbonAppearOnCompleted(object sender, object o)
        {
            this.Visibility = Visibility.Collapsed;

            var ribbonAppear = sender as Storyboard;

            if (ribbonAppear != null)
            {
                ribbonAppear.Completed -= this.RibbonAppearOnCompleted;
            }

            this.RibbonAppeared?.Invoke(this, new EventArgs());
        }

        public void BeginAnimation()
        {
            this.ribbonAppear.Begin();

            // The storyboard is begun before this check, so with animations disabled it is moved
            // straight to its final frame rather than played.
            if (!this.StarClubManager.DataSource.IsAnimationEnabled)
            {
                this.StopAnimation();
            }
        }
        public void StopAnimation()
        {
            this.ribbonAppear.SkipToFill();
        }
    }
}
