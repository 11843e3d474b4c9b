/*
 * Plays the star-club overlays on a root grid: an earning run drops a ribbon over a tile and then
 * streams stars to a destination, and an unlocking run streams stars from a tile to a destination.
 * Positions are measured in window coordinates and stored as offsets from the window centre
 * captured at construction. Stars are created up front, kept in one list and started one after
 * another with a fixed delay. Only the first star's events are forwarded, as
 * HalfAnimationCompleted and StarAnimationCompleted. StopAnimation sets a stop flag, halts every
 * star, removes the overlays from the grid and empties the list.
 */
#region

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;
using Torrarex.Win10.Core.Audio;
using Torrarex.Win10.Core.Localization;
using Torrarex.Win10.StarClub.Helpers;
using Torrarex.Win10.StarClub.Logic;

#endregion

namespace Torrarex.Win10.StarClub.View.Animations
{
    public class Animation
    {
        /// <summary>
        /// Raised with null event args when the first star of the current run reports that its
        /// flight has ended.
        /// </summary>
        public event EventHandler StarAnimationCompleted;

        /// <summary>
        /// Raised when the ribbon has appeared in an earning run, or when the first unlock star
        /// finishes its first half in an unlocking run.
        /// </summary>
        public event EventHandler HalfAnimationCompleted;

        public IStarClubManager StarClubManager { get; }

        #region Private and ReadOnly fields

        /// <summary>
        /// The star loops run from 0 through this value inclusive, so each run creates nine stars.
        /// </summary>
        private const int StarGroupPair = 8;
        /// <summary>
        /// Upward offset, multiplied by scaleY, between a centre point and where the stars sit: the
        /// start point for earning and the end point for unlocking.
        /// </summary>
        private const int StarShift = 50;
        private const int RibbonShift = 40;

        private readonly Grid _rootElement;

        private readonly AudioManager _audioManager;
        /// <summary>
        /// Set only by CreateEarningAnimation; StopAnimation removes it from the grid only for an
        /// earning run.
        /// </summary>
        private AnimatedRibbon _animRibbon;
        /// <summary>
        /// Every star of the current run in start order. Index 0 is the only star whose events are
        /// subscribed. StopAnimation replaces the list with an empty one.
        /// </summary>
        private List<BaseAnimationView> _stars;
        private UIElement _tile;
        /// <summary>
        /// Centre of the window, read once in the constructor and not updated afterwards; every
        /// offset below is computed relative to it.
        /// </summary>
        private Point _initPoint;
        private AnimationType _type;
        /// <summary>
        /// Set by StopAnimation and checked by RibbonAppeared and the StartAnimation loop; no
        /// method of this class clears it.
        /// </summary>
        private bool _isStopped;

        #endregion

        #region Private methods

        /// <summary>
        /// Returns the tile's bounds in window coordinates, built from its RenderSize, so any
        /// scaling applied by its ancestors shows up in Width and Height.
        /// </summary>
        private Rect InitStartRectangle()
        {
            return _tile.TransformToVisual(Window.Current.Content)
                                  .TransformBounds(new Rect(0, 0, _tile.RenderSize.Width, _tile.RenderSize.Height));
        }

        #endregion

        #region Public methods

        public Animation(Grid rootElement, IStarClubManager context, AudioManager audioManager)
        {
            StarClubManager = context;

            _rootElement = rootElement;
            _audioManager = audioManager;

            // For example, a 1920x1080 window gives (960, 540).
            _initPoint = new Point(Window.Current.Bounds.Width / 2, Window.Current.Bounds.Height / 2);
            _stars = new List<BaseAnimationView>();
        }

        /// <summary>
        /// Ratio of the tile's on-screen size to its RenderSize, set by CreateEarningAnimation; a
        /// tile 200 wide drawn 300 wide gives 1.5. CreateUnlockingAnimation reads scaleY without
        /// setting it, so it gets the last earning value, or 0 on a fresh instance.
        /// </summary>
        double scaleX;
        double scaleY;

        public void CreateEarningAnimation(UIElement tile, UIElement destination)
        {
            _type = AnimationType.EarningAnimation;
            _tile = tile;

            _animRibbon = new AnimatedRibbon(StarClubManager);
            _rootElement.Children.Add(_animRibbon);

            var startCoord = InitStartRectangle();
            scaleX = startCoord.Width / _tile.RenderSize.Width;
            scaleY = startCoord.Height / _tile.RenderSize.Height;

            // Offset of the tile centre from the window centre. With _initPoint (960, 540), a tile
            // at (100, 200) sized 300x400 gives (100-960+150, 200-540+200) = (-710, -140).
            var initPoint = new Point(startCoord.Left - _initPoint.X + startCoord.Width / 2,
                                     startCoord.Top - _initPoint.Y + startCoord.Height / 2);
            // Under right-to-left layout the horizontal offset is negated.
            _animRibbon.RenderTransform = !LocalizationManagerBase.IsRightToLeft
                                              ? new TranslateTransform { X = initPoint.X, Y = initPoint.Y }
                                              : new TranslateTransform { X = -1 * initPoint.X, Y = initPoint.Y };
            _animRibbon.RectangleWidth = startCoord.Width;
            _animRibbon.RectangleHeight = startCoord.Height;
            // The ribbon image's base size of 128x186 and its margins are scaled, so the ribbon
            // matches the tile's on-screen size.
            _animRibbon.ImgRibbon.Width = 128 * scaleX;
            _animRibbon.ImgRibbon.Height = 186 * scaleY;
            _animRibbon.ImgRibbon.Margin = new Thickness(100 * scaleX, -35 * scaleY, 100 * scaleX, 0);

            // Stars are built and added to the grid now but not started; they only start from
            // RibbonAppeared.
            CreateStarFlow(destination);

            _audioManager.PlaySound("RibbonFallStarClub");
          
            _animRibbon.BeginAnimation();
            // Detached again in RibbonAppeared, so the handler runs once per earning run.
            _animRibbon.RibbonAppeared += RibbonAppeared;
        }

        /// <summary>
        /// Detaches itself first, then removes the ribbon from the grid before reporting the half
        /// point.
        /// </summary>
        private void RibbonAppeared(object sender, EventArgs eventArgs)
        {
            _animRibbon.RibbonAppeared -= RibbonAppeared;
            _rootElement.Children.Remove(_animRibbon);
            OnHalfAnimationCompleted();

            // StopAnimation skips the ribbon to its end, which still raises RibbonAppeared: the
            // tile is told, but no stars and no sound start after a stop.
            if (!_isStopped)
            {
                // Starts the stars 100 ms apart.
                StartAnimation("CollectedStarsSound", 100);
            }
        }

        /// <summary>
        /// Builds the earning stars. Each starts StarShift*scaleY above the tile centre and flies
        /// to the destination centre. The destination bounds use DesiredSize, while the tile bounds
        /// use RenderSize.
        /// </summary>
        private void CreateStarFlow(UIElement destination)
        {
            var startCoord = InitStartRectangle();
            var rectDestination = destination.TransformToVisual(Window.Current.Content)
                                             .TransformBounds(new Rect(0, 0, destination.DesiredSize.Width,
                                                                       destination.DesiredSize.Height));

            var initialPoint = new Point(rectDestination.Left - _initPoint.X + rectDestination.Width / 2,
                                                         rectDestination.Top - _initPoint.Y + rectDestination.Height / 2);

            // An invisible 2x2 probe is placed at the centre offset and measured, so that the
            // destination is read in the same window coordinates the stars use. Each probe is
            // removed from the root grid once it has been measured.
            var rectTmp = new Rectangle { Width = 2, Height = 2, Opacity = 0 };
            _rootElement.Children.Add(rectTmp);
            rectTmp.RenderTransform = new TranslateTransform { X = initialPoint.X, Y = initialPoint.Y };
            var destinationStarPosition = rectTmp.TransformToVisual(Window.Current.Content)
                                                 .TransformBounds(new Rect(0, 0, rectTmp.Width,
                                                                           rectTmp.Height));
            _rootElement.Children.Remove(rectTmp);

            var rect = new Rectangle { Width = 2, Height = 2, Opacity = 0 };
            _rootElement.Children.Add(rect);

            var initPoint = new Point(startCoord.Left - _initPoint.X + startCoord.Width / 2,
                                      startCoord.Top - _initPoint.Y +
                                      startCoord.Height / 2 - StarShift * scaleY);

            rect.RenderTransform = new TranslateTransform { X = initPoint.X, Y = initPoint.Y };
            
            var initStarPosition = rect.TransformToVisual(Window.Current.Content)
                                       .TransformBounds(new Rect(0, 0, rect.Width, rect.Height));
            _rootElement.Children.Remove(rect);

            for (var i = 0; i <= StarGroupPair; i++)
            {
                // All nine stars get the same start, end and scale; they differ only in when
                // StartAnimation starts them.
                var currentStar = new AwardAnimation
                {
                    StartPos = new Point(initStarPosition.X,
                                         initStarPosition.Y),
                    EndPos = new Point(destinationStarPosition.X, destinationStarPosition.Y),
                    ScaleX = scaleX,
                    ScaleY = scaleY
                };

                _rootElement.Children.Add(currentStar);
                _stars.Add(currentStar);
            }
            // Only the first star is watched, and it is started first, so StarAnimationCompleted
            // fires when that star lands, not after the last one.
            _stars[0].AnimationCompleted += OnAnimationCompleted;
        }

        /// <summary>
        /// Builds unlock stars that fly from the tile centre to StarShift*scaleY above the
        /// destination centre, then starts them at once, 75 ms apart. No ribbon is used.
        /// </summary>
        public void CreateUnlockingAnimation(UIElement tile, UIElement destination)
        {
            _tile = tile;
            _type = AnimationType.UnlockingAnimation;

            var startCoord = InitStartRectangle();

            var rectTile = tile.TransformToVisual(Window.Current.Content)
                                .TransformBounds(new Rect(0, 0, tile.DesiredSize.Width, tile.DesiredSize.Height));

            var initialPoint = new Point(rectTile.Left - _initPoint.X + rectTile.Width / 2,
                                        rectTile.Top - _initPoint.Y + rectTile.Height / 2);

            // Same invisible-probe measurement as in CreateStarFlow, used here to fix the start at
            // the tile centre.
            var rectTmp = new Rectangle { Width = 2, Height = 2, Opacity = 0 };
            _rootElement.Children.Add(rectTmp);
            rectTmp.RenderTransform = new TranslateTransform { X = initialPoint.X, Y = initialPoint.Y };
            var initStarPosition = rectTmp.TransformToVisual(Window.Current.Content)
                                                 .TransformBounds(new Rect(0, 0, rectTmp.Width,
                                                                           rectTmp.Height));
            _rootElement.Children.Remove(rectTmp);

            var rect = new Rectangle { Width = 2, Height = 2, Opacity = 0 };
            _rootElement.Children.Add(rect);

            // startCoord is overwritten with the destination bounds, measured from DesiredSize.
            startCoord = destination.TransformToVisual(Window.Current.Content)
                          .TransformBounds(new Rect(0, 0, destination.DesiredSize.Width, destination.DesiredSize.Height));

            var initPoint = new Point(startCoord.Left - _initPoint.X + startCoord.Width / 2,
                                      startCoord.Top - _initPoint.Y +
                                      startCoord.Height / 2 - StarShift * scaleY);

            rect.RenderTransform = new TranslateTransform { X = initPoint.X, Y = initPoint.Y };
            var destinationStarPosition = rect.TransformToVisual(Window.Current.Content)
                                                      .TransformBounds(new Rect(0, 0, rect.Width, rect.Height));
            _rootElement.Children.Remove(rect);

            for (var i = 0; i <= StarGroupPair; i++)
            {
                // Unlock stars are given no ScaleX or ScaleY.
                var currentStar = new UnlockAnimation
                {
                    StartPos = new Point(initStarPosition.X, initStarPosition.Y),
                    EndPos = new Point(destinationStarPosition.X, destinationStarPosition.Y)
                };
              _rootElement.Children.Add(currentStar);
                _stars.Add(currentStar);
            }

            ((UnlockAnimation)_stars[0]).HalfCycleAnimationCompleted += OnHalfCycleAnimationCompleted;
            // Both the half-cycle and completion events come from the first star only.
            _stars[0].AnimationCompleted += OnAnimationCompleted;

            StartAnimation("UnlockingLockSound", 75);
        }

        /// <summary>
        /// Detaches from the first star of the current list; after StopAnimation the list is empty
        /// and the guard skips this step.
        /// </summary>
        private void OnAnimationCompleted(object sender, EventArgs eventArgs)
        {
            if (_stars != null && _stars.Count > 0)
            {
                _stars[0].AnimationCompleted -= OnAnimationCompleted;
            }
            OnStarAnimationCompleted();
        }

        private void OnStarAnimationCompleted()
        {
            // The delegate is copied before the null check, so the call uses the handlers present
            // at the time of the check.
            var handler = StarAnimationCompleted;
            handler?.Invoke(this, null);
        }

        private void OnHalfCycleAnimationCompleted(object sender, EventArgs eventArgs)
        {
            if (_stars != null && _stars.Count > 0)
            {
                ((UnlockAnimation)_stars[0]).HalfCycleAnimationCompleted -= OnHalfCycleAnimationCompleted;
            }
            OnHalfAnimationCompleted();
        }

        private void OnHalfAnimationCompleted()
        {
            var handler = HalfAnimationCompleted;
            handler?.Invoke(this, null);
        }

        /// <summary>
        /// async void, so callers cannot await it. The sound plays once, then the stars start in
        /// list order, one every delay milliseconds. The stop flag is checked before each star, so
        /// a StopAnimation during a wait keeps the remaining stars from starting.
        /// </summary>
        public async void StartAnimation(string soundName, int delay)
        {
            _audioManager.PlaySound(soundName);

            foreach (var star in _stars)
            {
                if (_isStopped)
                {
                    break;
                }
                star.StartAnimation();

                await Task.Delay(delay);
            }
        }

        public void StopAnimation()
        {
            // Set first so that a pending RibbonAppeared or an awaiting StartAnimation loop sees
            // it.
            _isStopped = true;

            if (_stars != null && _stars.Count > 0)
            {
                // Detached before the stars are stopped, so completion of the first star is no
                // longer forwarded as StarAnimationCompleted.
                _stars[0].AnimationCompleted -= OnAnimationCompleted;

                foreach (var star in _stars)
                {
                    star.StopAnimation();
                }

                // The ribbon is stopped and removed only inside this block, which runs only when
                // the list holds stars.
                if (_type == AnimationType.EarningAnimation)
                {
                    if (_animRibbon != null)
                    {
                        _animRibbon.StopAnimation();
                        _rootElement.Children.Remove(_animRibbon);
                    }
                }
                else if (_type == AnimationType.UnlockingAnimation)
                {
                    ((UnlockAnimation)_stars[0]).HalfCycleAnimationCompleted -=
                        OnHalfCycleAnimationCompleted;
                }

                foreach (var star in _stars)
                {
                    _rootElement.Children.Remove(star);
                }
            }

            // A fresh list, so the next create call starts from an empty run.
            _stars = new List<BaseAnimationView>();
        }
        #endregion
    }
}
