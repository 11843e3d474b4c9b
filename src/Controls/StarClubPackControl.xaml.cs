/*
 * Runs a grid of pack tiles and the crown, sparkle and unlocking animations and sounds around
 * them. As tiles load, earned ones go into a list that a five-second timer picks from at random to
 * replay a sparkle. Tiles still due a crown play it at once, or wait in a second list while
 * FueService reports its hint on screen or needed. Clicking an openable tile builds an Animation
 * that flies stars from the header to the tile; its half-way event starts the tile's unlock
 * sprite, whose end fades out the enclosing LockedItem. A pointer press, key press or resize
 * during the flight unsubscribes those window handlers and cuts it short.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Torrarex.Win10.StarClub.View.Animations;
using Torrarex.Win10.StarClub.View.Control;
using Torrarex.Win10.StarClub.ViewModels;
using Torrarex.Win10.StarClub.ViewModels.DataSource;
using Torrarex.Win10.StarClub.ViewModels.ItemTemplates;
using Torrarex.Win10.StarClub.Service;
using Torrarex.Win10.Core.Audio;
using Torrarex.Win10.Xaml.Toolkit;
using Torrarex.Win10.Xaml.Toolkit.FlyoutService;
using Torrarex.Win10.Xaml.Toolkit.Controls;
using Torrarex.Win10.StarClub.Helpers;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media.Animation;

namespace Torrarex.Win10.StarClub.Controls
{
    public sealed partial class StarClubPackControl
    {
        /// <summary>
        /// Grid the unlocking Animation draws in; each click passes it to a new Animation.
        /// </summary>
        public static readonly DependencyProperty AnimationRootProperty = DependencyProperty.Register("AnimationRoot", typeof(Grid), typeof(StarClubPackControl), 
            new PropertyMetadata(null));
        /// <summary>
        /// A change goes through RegisterCrownSound, which ignores it until the control is loaded;
        /// OnLoaded then registers whatever value is current.
        /// </summary>
        public static readonly DependencyProperty CrownAppearanceSoundProperty = DependencyProperty.Register("CrownAppearanceSound", typeof(MediaElement), typeof(StarClubPackControl),
            new PropertyMetadata(DependencyProperty.UnsetValue, OnCrownAppearanceSoundPropertyChanged));
        public static readonly DependencyProperty UnlockingLockSoundProperty = DependencyProperty.Register("UnlockingLockSound", typeof(MediaElement), typeof(StarClubPackControl),
            new PropertyMetadata(DependencyProperty.UnsetValue, OnUnlockingLockSoundPropertyChanged));
        /// <summary>
        /// Header whose HeaderLoaded event supplies _headerControl; a change moves that
        /// subscription from the old header to the new one.
        /// </summary>
        public static readonly DependencyProperty HeaderMenuProperty = DependencyProperty.Register("HeaderMenu", typeof (IHeaderControl), typeof(StarClubPackControl), 
            new PropertyMetadata(DependencyProperty.UnsetValue, OnHeaderMenuPropertyChanged));

        /// <summary>
        /// Registered with no metadata, so it has no change callback; the constructor binds the
        /// GridView's ItemsPanel to it.
        /// </summary>
        public static readonly DependencyProperty ItemsPanelProperty =
            DependencyProperty.Register("ItemsPanel", typeof(ItemsPanelTemplate), typeof(StarClubPackControl), null);

        /// <summary>
        /// Read by GridViewScrollToTileItem, which needs it set before scrolling.
        /// </summary>
        public static readonly DependencyProperty ScrollViewerProperty = DependencyProperty.Register(
            "ScrollViewer", typeof (ScrollViewer), typeof (StarClubPackControl), new PropertyMetadata(DependencyProperty.UnsetValue));

        /// <summary>
        /// Gate for both sound registration methods: true only between OnLoaded and OnUnloaded.
        /// </summary>
        private bool _isLoaded;
        /// <summary>
        /// Keeps viewModel.UpdateState to one call, whichever crown path reaches it first.
        /// </summary>
        private bool _isSetUpdate; //check if setUpdate has been triggered
        /// <summary>
        /// Reset on each click so the unlock sprite starts once, whether reached from the half-way
        /// event or from StopAnimation.
        /// </summary>
        private bool _unlockAnimationStarted = false;
        /// <summary>
        /// Kept so its Name can be unregistered when the sound is replaced or released.
        /// </summary>
        private MediaElement _crownAppearanceSound;
        private MediaElement _unlockingSound;
        private Animation _animation;
        private HeaderControl _headerControl;
        /// <summary>
        /// The sprite started last, crown or unlock; completion handlers and the resize skip act on
        /// this one.
        /// </summary>
        private SpriteAnimator _sprite;
        private readonly DispatcherTimer _timer;

        public Grid AnimationRoot
        {
            get { return (Grid)GetValue(AnimationRootProperty); }
            set { SetValue(AnimationRootProperty, value); }
        }

        public MediaElement CrownAppearanceSound
        {
            get{ return (MediaElement)GetValue(CrownAppearanceSoundProperty); }
            set{ SetValue(CrownAppearanceSoundProperty, value);}
        }

        
        public MediaElement UnlockingLockSound
        {
            get{ return (MediaElement)GetValue(UnlockingLockSoundProperty); }
            set{ SetValue(UnlockingLockSoundProperty, value);}
        }
      
        public IHeaderControl HeaderMenu
        {
            get{ return (IHeaderControl)GetValue(HeaderMenuProperty);}
            set{ SetValue(HeaderMenuProperty, value);}
        }

        public ScrollViewer ScrollViewer
        {
            get { return (ScrollViewer) GetValue(ScrollViewerProperty);}
            set{ SetValue(ScrollViewerProperty, value); }
        }

        public bool CrownAnimationWasStarted { get; private set; }

        public ItemsPanelTemplate ItemsPanel
        {
            get { return (ItemsPanelTemplate)GetValue(ItemsPanelProperty); }
            set { SetValue(ItemsPanelProperty, value); }
        }

        /// <summary>
        /// Tiles whose crown is held back until CloseFueAction starts it.
        /// </summary>
        private readonly IList<Grid> _animatedItems ;
        /// <summary>
        /// Earned tiles the timer picks from for a sparkle.
        /// </summary>
        private readonly IList<object> _earnedItems;
        /// <summary>
        /// Container of the last openable tile clicked; the unlock sprite and the scroll are found
        /// from it.
        /// </summary>
        private UIElement _tile;
        
        public StarClubPackControl()
        {
            _animatedItems = new List<Grid>();
            _earnedItems = new List<object>();

            _timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(5)
            };
            _timer.Tick += OnTimerTick;

            InitializeComponent();
            // Source is this control, so setting ItemsPanel here replaces the GridView's panel.
            ItemsGridView.SetBinding(ItemsControl.ItemsPanelProperty, new Binding { Path = new PropertyPath("ItemsPanel"), Source = this });

            //fallback on resize
            Window.Current.CoreWindow.SizeChanged += OnCoreWindowSizeChangedSkipCrown;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            _isLoaded = true;
            // Must follow setting _isLoaded, or both calls return early and nothing is registered.
            RegisterCrownSound(CrownAppearanceSound);
            RegisterUnlockingSound(UnlockingLockSound);
            FueService.OnFueClosed += CloseFueAction;

            _timer.Start();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            _timer.Stop();
            FueService.OnFueClosed -= CloseFueAction;
            // Drops window handlers an unfinished unlock left behind.
            UnsubscribeEvents();
            // The page may have cleaned the view model up already, taking its AudioManager.
            if ((DataContext as StarClubPackControlViewModel)?.AudioManager != null)
            {
                RegisterCrownSound(null);
                RegisterUnlockingSound(null);
            }
            // Set last, so the releases above still run and later property changes wait for the
            // next load.
            _isLoaded = false;
        }

        private void OnTimerTick(object sender, object e)
        {
            if (_earnedItems == null || _earnedItems.Count <= 0)
            {
                return;
            }
            var random = new Random();
            // The upper bound is exclusive: with three earned tiles r is 0, 1 or 2.
            int r = random.Next(0, _earnedItems.Count);
            // Entries are the tile Grids added by OnOpenedPackTileGridLoaded, so the cast holds.
            var parent = (Grid)_earnedItems[r];
            var spark = parent.FindChild<SpriteAnimator>("crownSpark");
            spark?.Start();
        }

        #region Event Handlers

        private void StartCrownAnimation(Grid sender)
        {
            var viewModel = (StarClubPackControlViewModel)DataContext;
            _sprite = sender.FindChild<SpriteAnimator>("starSprite");
            // With no sprite or animations disabled, the crown is skipped and the state update
            // below runs directly.
            if (_sprite != null && viewModel.StarClubManager.DataSource.IsAnimationEnabled)
            {
                _sprite.Visibility = Visibility.Visible;
                _sprite.Start();
                CrownAnimationWasStarted = true;
                viewModel.AudioManager.PlaySound(CrownAppearanceSound);
                // The handler collapses the sprite and makes the one state update.
                _sprite.AnimationCompleted += OnSpriteAnimatorCrownAppearanceAnimationCompleted;
            }
            else if (!_isSetUpdate)
            {
                _isSetUpdate = true;
                viewModel.UpdateState();
            }
        }

        private void StartUnlockAnimation()
        {
            // StopAnimation and the half-way event can both arrive here for the same click.
            if (_unlockAnimationStarted)
            {
                return;
            }
            _unlockAnimationStarted = true;

            // Looked up inside the clicked tile, so _tile must be set.
            _sprite = _tile.FindChild<SpriteAnimator>("unlockSprite");
            if (_sprite != null)
            {
                _sprite.Visibility = Visibility.Visible;
                _sprite.AnimationCompleted += OnSpriteAnimatorUnlockAnimationCompleted;
                _sprite.Start();
            }
        }

        private void CloseFueAction()
        {
            // Each deferred tile goes through the same path as an immediate crown.
            foreach (var star in _animatedItems)
            {
                StartCrownAnimation(star);
            }
        }

        

        /// <summary>
        /// An opened pack's tile has loaded: an earned one sparkles from time to time, one still to
        /// be crowned gets its crown now, or once the pending hint is closed.
        /// </summary>
        private void OnOpenedPackTileGridLoaded(object sender, RoutedEventArgs e)
        {
            var grid = (Grid)sender;
            var item = grid.DataContext as SetItemTemplate;
            if (item == null)
            {
                return;
            }

            // Completed tiles only sparkle; CompletedWithOutAnimation tiles still need their
            // crown.
            if (item.State == State.Completed)
            {
                _earnedItems.Add(grid);
            }
            else if (item.State == State.CompletedWithOutAnimation)
            {
                // While the hint shows or is pending, the crown would play under it, so the tile
                // waits.
                if (FueService.IsFueOnScreen || FueService.IsNeedFueOnScreen)
                {
                    _animatedItems.Add(grid);
                }
                else
                {
                    StartCrownAnimation(grid);
                }
            }
        }

        private void OnGridViewItemClick(object sender, ItemClickEventArgs e)
        {
            OnClickItem(e);
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// An affordable locked pack plays the unlocking animation, stars flying from the header to
        /// the tile; then the tile's own action runs and the click sounds.
        /// </summary>
        private void OnClickItem(ItemClickEventArgs e)
        {
            object resource;
            var viewModel = (StarClubPackControlViewModel)DataContext;
            var clickedItem = e.ClickedItem as SetItemTemplate;
            var container = ItemsGridView.ContainerFromItem(e.ClickedItem);
            if (clickedItem == null)
            {
                return;
            }

            // Only a tile with an action that can be opened gets the star flight; the flyout setup
            // and the click action below do not depend on this.
            if (clickedItem.OnClickAction != null && clickedItem.CanBeOpened)
            {
                _tile = (UIElement)container;
                // Built from the view model's managers on every qualifying click, replacing the
                // previous one.
                _animation = new Animation(AnimationRoot, viewModel.StarClubManager, viewModel.AudioManager);
                if (_tile != null)
                {
                    var coreWindow = Window.Current.CoreWindow;
                    // Any press, resize or key press now cancels the flight through StopAnimation.
                    coreWindow.PointerPressed += OnCoreWindowPointerPressed;
                    coreWindow.SizeChanged += OnCoreWindowSizeChanged;
                    coreWindow.KeyDown += OnCoreWindowKeyDown;

                    // Cleared before the flight so this click's unlock sprite can start.
                    _unlockAnimationStarted = false;
                    // Needs _headerControl, which is only set once the header has raised
                    // HeaderLoaded.
                    _animation.CreateUnlockingAnimation(_headerControl.StarImage, _tile);
                    // Both events unsubscribe their own handlers when they fire.
                    _animation.HalfAnimationCompleted += AnimationHalfAnimationCompleted;
                    _animation.StarAnimationCompleted += AnimationStarAnimationCompleted;
                }
            }

            // When the control's resources hold this style, the model's flyouts are shown anchored
            // on the clicked tile with it.
            if (Resources.TryGetValue("CustomFlyoutPresenter", out resource) && resource != null)
            {
                ((PackDataSource)viewModel.Model).ShowFlyoutAction =
                    msg => FlyoutService.ShowFlyout((FrameworkElement)container, msg, FlyoutService.DefaultDuration)
                                        .FlyoutPresenterStyle = resource as Style;
            }
            clickedItem.OnClickAction(container);
            viewModel.AudioManager.PlaySound(CommonSounds.ButtonClick);
        }

        /// <summary>
        /// Undoes the CoreWindow subscriptions made by OnClickItem.
        /// </summary>
        private void UnsubscribeEvents()
        {
            var coreWindow = Window.Current.CoreWindow;
            coreWindow.PointerPressed -= OnCoreWindowPointerPressed;
            coreWindow.SizeChanged -= OnCoreWindowSizeChanged;
            coreWindow.KeyDown -= OnCoreWindowKeyDown;
        }

        /// <summary>
        /// Swaps which MediaElement is registered under its Name with the AudioManager; null only
        /// unregisters the old one.
        /// </summary>
        private void RegisterCrownSound(MediaElement mediaElement)
        {
            if (!_isLoaded)
            {
                return;
            }

            // ReSharper disable once SuspiciousTypeConversion.Global
            var viewModel = (StarClubPackControlViewModel)DataContext;
            
            // The previous sound is removed first so its name is not left registered.
            if (_crownAppearanceSound != null)
            {
                // ReSharper disable once PossibleNullReferenceException
                viewModel.AudioManager.UnregisterSound(_crownAppearanceSound.Name);
            }

            _crownAppearanceSound = mediaElement;

            if (_crownAppearanceSound != null)
            {
                viewModel.AudioManager.RegisterSound(_crownAppearanceSound.Name, _crownAppearanceSound);
            }
        }

        /// <summary>
        /// Same swap as RegisterCrownSound, for the unlocking sound.
        /// </summary>
        private void RegisterUnlockingSound(MediaElement mediaElement)
        {
            if (!_isLoaded)
            {
                return;
            }

            // ReSharper disable once SuspiciousTypeConversion.Global
            var viewModel = (StarClubPackControlViewModel)DataContext;

            if (_unlockingSound != null)
            {
                // ReSharper disable once PossibleNullReferenceException
                viewModel.AudioManager.UnregisterSound(_unlockingSound.Name);
            }

            _unlockingSound = mediaElement;

            if (_unlockingSound != null)
            {
                viewModel.AudioManager.RegisterSound(_unlockingSound.Name, _unlockingSound);
            }
        }

        /// <summary>
        /// One-shot: detaches itself, then the header plays its stars animation.
        /// </summary>
        private void AnimationStarAnimationCompleted(object sender, EventArgs eventArgs)
        {
            _animation.StarAnimationCompleted -= AnimationStarAnimationCompleted;
            _headerControl.PlayStarsAnimation();
        }

        /// <summary>
        /// Half-way through the flight the tile's unlock sprite starts.
        /// </summary>
        private void AnimationHalfAnimationCompleted(object sender, EventArgs eventArgs)
        {
            if (_animation != null)
            {
                _animation.HalfAnimationCompleted -= AnimationHalfAnimationCompleted;
            }

            if (_tile != null)
            {
                StartUnlockAnimation();
            }
        }

        /// <summary>
        /// Ends the flight early but still shows the unlock; clearing _animation makes a second
        /// call do nothing.
        /// </summary>
        private void StopAnimation()
        {
            if (_animation != null)
            {
                _animation.StopAnimation();
                _animation.StarAnimationCompleted -= AnimationStarAnimationCompleted;
                _animation.HalfAnimationCompleted -= AnimationHalfAnimationCompleted;
                _animation = null;
                StartUnlockAnimation();
            }
        }

        /// <summary>
        /// Scrolls when the tile's measured point falls past the window bottom. Example: height
        /// 800, header 100, tile top 600 and height 200 give Y = 600 + 400 - 100 + 100 = 1000, so
        /// the offset grows by 200.
        /// </summary>
        private void GridViewScrollToTileItem()
        {
            var windowCenterPoint = new Point(-Window.Current.Bounds.Width * 0.5, -Window.Current.Bounds.Height * 0.5 + HeaderMenu.HeaderHeight);
            var boundsInGlobalDomain = _tile
                                          .TransformToVisual(Window.Current.Content)
                                          .TransformBounds(new Rect(0, 0, _tile.RenderSize.Width, _tile.RenderSize.Height)); //get global coordinates

            // Subtracting the negated centre adds half the window size; the header height is taken
            // off Y.
            var tilePosition = new Point(boundsInGlobalDomain.Left - windowCenterPoint.X + boundsInGlobalDomain.Width*0.5,
                                         boundsInGlobalDomain.Top - windowCenterPoint.Y + boundsInGlobalDomain.Height *0.5);

            if (tilePosition.Y >= Window.Current.Bounds.Height)
            {
                // ScrollToVerticalOffset sets an absolute offset, so the overshoot is added to the
                // current one. HeaderMenu and ScrollViewer must be set before this runs.
                ScrollViewer.ScrollToVerticalOffset(ScrollViewer.VerticalOffset + (tilePosition.Y - Window.Current.Bounds.Height));
                // Lays the grid out again so reads after the scroll see its new position.
                ItemsGridView.UpdateLayout();
            }
        }

        #endregion

        #region Header Event Handlers

        private void OnHeaderControlLoaded(object sender, RoutedEventArgs e)
        {
            var viewModel = (StarClubPackControlViewModel)DataContext;
            // Assumes the sender of HeaderLoaded is a HeaderControl.
            _headerControl = (HeaderControl)sender;
            _headerControl.Initialize(viewModel.StarClubManager, viewModel.AudioManager);
        }

        #endregion

        #region Component Event Handlers
        /// <summary>
        /// A key press cancels the unlock flight, as pointer presses and resizes do.
        /// </summary>
        private void OnCoreWindowKeyDown(CoreWindow sender, Windows.UI.Core.KeyEventArgs args)
        {
            UnsubscribeEvents();
            StopAnimation();
        }

        /// <summary>
        /// Any window resize while a crown plays makes the crown sprite Skip.
        /// </summary>
        private void OnCoreWindowSizeChangedSkipCrown(CoreWindow sender, WindowSizeChangedEventArgs args)
        {
            if (_sprite != null && CrownAnimationWasStarted)
            {
                _sprite.Skip();
            }
        }

        private void OnCoreWindowSizeChanged(CoreWindow sender, WindowSizeChangedEventArgs args)
        {
            UnsubscribeEvents();
            StopAnimation();
        }

        private void OnCoreWindowPointerPressed(CoreWindow sender, PointerEventArgs args)
        {
            UnsubscribeEvents();
            StopAnimation();
        }

        private void OnSpriteAnimatorCrownAppearanceAnimationCompleted(object sender, EventArgs e)
        {
            // Cleared first so the resize handler no longer skips this sprite.
            CrownAnimationWasStarted = false;
            CrownAppearanceSound.Stop();
            // _sprite may already point at a newer sprite, so only the one that finished is hidden
            // and detached.
            if (_sprite != null && sender == _sprite)
            {
                _sprite.Visibility = Visibility.Collapsed;
                _sprite.AnimationCompleted -= OnSpriteAnimatorCrownAppearanceAnimationCompleted;
            }

            // Same one-time update StartCrownAnimation makes when the crown is skipped.
            if (!_isSetUpdate)
            {
                var viewModel = (StarClubPackControlViewModel)DataContext;
                _isSetUpdate = true;
                viewModel.UpdateState();
            }
        }

        private void OnSpriteAnimatorUnlockAnimationCompleted(object sender, EventArgs e)
        {
            var sprite = sender as SpriteAnimator;

            if (sprite == null)
            {
                return;
            }

            sprite.AnimationCompleted -= OnSpriteAnimatorUnlockAnimationCompleted;
            // Climbs the visual tree to the first ancestor whose type is exactly LockedItem; a
            // subclass does not match.
            var parent = VisualTreeHelper.GetParent(sprite);
            while (parent != null)
            {
                if (parent.GetType() == typeof (LockedItem))
                {
                    break;
                }
                parent = VisualTreeHelper.GetParent(parent);
            }
            sprite.Visibility = Visibility.Collapsed;
            // With no such ancestor the sprite is hidden and nothing fades.
            if (parent != null)
            {
                ((LockedItem)parent).StartFadeOut();
            }
        }

        /// <summary>
        /// Moves the HeaderLoaded subscription so only the current header supplies _headerControl.
        /// </summary>
        private void OnHeaderMenuChanged(IHeaderControl current, IHeaderControl previous)
        {
            if (previous != null)
            {
                previous.HeaderLoaded -= OnHeaderControlLoaded;
            }
            if (current != null)
            {
                current.HeaderLoaded += OnHeaderControlLoaded;
            }
        }

        #endregion

        #region Dependency Properties Functions

        /// <summary>
        /// Static callbacks forward each new value to the instance that owns the property.
        /// </summary>
        private static void OnCrownAppearanceSoundPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ((StarClubPackControl)source).RegisterCrownSound((MediaElement)e.NewValue);
        }
     
        private static void OnUnlockingLockSoundPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ((StarClubPackControl)source).RegisterUnlockingSound((MediaElement)e.NewValue);
        }
       
        private static void OnHeaderMenuPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ((StarClubPackControl)source).OnHeaderMenuChanged((IHeaderControl)e.NewValue, (IHeaderControl)e.OldValue);
        }
        #endregion
    }
}
