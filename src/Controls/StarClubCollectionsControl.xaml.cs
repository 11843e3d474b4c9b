/*
 * Drives the grid of worlds. It binds the grid's items panel, makes earned tiles sparkle on a
 * timer, plays crown animations for newly completed worlds, and runs an unlock sequence when an
 * openable world is clicked. Tile grids report themselves through their Loaded event and go into
 * one of two lists: one for the sparkle timer, and one for crowns held back while FueService
 * reports a hint on screen. A click builds an Animation from the header's star icon to the tile;
 * its half-way event starts the tile's unlock sprite, and the end of that sprite fades out the
 * enclosing LockedWorldItem. A key press, pointer press or window resize while this runs cuts it
 * short through StopAnimation, which still starts the unlock sprite.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media;
using Torrarex.Win10.StarClub.Helpers;
using Torrarex.Win10.StarClub.Service;
using Torrarex.Win10.StarClub.View.Animations;
using Torrarex.Win10.StarClub.View.Control;

namespace Torrarex.Win10.StarClub.Controls
{
    public sealed partial class StarClubCollectionsControl: UserControl
    {
        #region DependencyProperies

        /// <summary>
        /// Grid that hosts the unlock animation's visuals; ClickItem passes it to each new
        /// Animation.
        /// </summary>
        public static readonly DependencyProperty AnimationRootProperty =
            DependencyProperty.Register("AnimationRoot", typeof(Grid), typeof(StarClubCollectionsControl), new PropertyMetadata(null));

        public Grid AnimationRoot
        {
            get { return (Grid)GetValue(AnimationRootProperty); }
            set { SetValue(AnimationRootProperty, value); }
        }

        /// <summary>
        /// Played by StartCrownAnimation and stopped when any crown sprite completes.
        /// </summary>
        public static readonly DependencyProperty CrownAppearanceSoundProperty =
            DependencyProperty.Register("CrownAppearanceSound", typeof(MediaElement), typeof(StarClubCollectionsControl), new PropertyMetadata(DependencyProperty.UnsetValue));

        public MediaElement CrownAppearanceSound
        {
            get { return (MediaElement)GetValue(CrownAppearanceSoundProperty); }
            set { SetValue(CrownAppearanceSoundProperty, value); }
        }

        public static readonly DependencyProperty UnlockingSoundProperty =
            DependencyProperty.Register("UnlockingSound", typeof(MediaElement), typeof(StarClubCollectionsControl), new PropertyMetadata(DependencyProperty.UnsetValue));

        /// <summary>
        /// Registered with the view model's AudioManager under the element's Name on load, and
        /// unregistered on unload.
        /// </summary>
        public MediaElement UnlockingSound
        {
            get { return (MediaElement)GetValue(UnlockingSoundProperty); }
            set { SetValue(UnlockingSoundProperty, value); }
        }

        public static readonly DependencyProperty ItemsPanelProperty = 
            DependencyProperty.Register("ItemsPanel", typeof(ItemsPanelTemplate), typeof(StarClubCollectionsControl), null);

        /// <summary>
        /// Changing the header moves the HeaderLoaded subscription from the old value to the new
        /// one, so only the current header sets _headerControl.
        /// </summary>
        public static readonly DependencyProperty HeaderMenuProperty = DependencyProperty.Register(
            "HeaderMenu", typeof(IHeaderControl), typeof(StarClubCollectionsControl), 
            new PropertyMetadata(DependencyProperty.UnsetValue, OnHeaderMenuPropertyChanged));

        public IHeaderControl HeaderMenu
        {
            get { return (IHeaderControl) GetValue(HeaderMenuProperty); }
            set { SetValue(HeaderMenuProperty, value); }
        }

        public ItemsPanelTemplate ItemsPanel
        {
            get { return (ItemsPanelTemplate) GetValue(ItemsPanelProperty); }
            set { SetValue(ItemsPanelProperty, value); }
        }
        #endregion

        /// <summary>
        /// Tile grids of worlds in the Completed state; the timer picks one of them at random to
        /// sparkle.
        /// </summary>
        private readonly List<object> _earnedItems;
        private readonly DispatcherTimer _timer;
        /// <summary>
        /// Tile grids whose crown animation waits until the hint is closed.
        /// </summary>
        private readonly List<Grid> _animatedItems; 
        /// <summary>
        /// True from the start of a crown sprite until any crown sprite completes.
        /// </summary>
        public bool CrownAnimationWasStarted;
        private HeaderControl _headerControl;
        /// <summary>
        /// Lets StartUnlockAnimation run the unlock sprite at most once per click, whether the
        /// half-way event or an interruption triggers it.
        /// </summary>
        private bool _unlockAnimationStarted;
        /// <summary>
        /// Once set, later crown completions no longer call the view model's Update; nothing in
        /// this class resets it.
        /// </summary>
        private bool _isSetUpdate;
        /// <summary>
        /// Current unlock animation; null when none has been created or after StopAnimation.
        /// </summary>
        private Animation _animation;
        /// <summary>
        /// Container of the last clicked openable tile, searched for the unlock sprite.
        /// </summary>
        private UIElement _tile;

        public StarClubCollectionsControl()
        {
            this._earnedItems = new List<object>();
            this._animatedItems = new List<Grid>();
            this.InitializeComponent();
            // Binds the grid's ItemsPanel to this control's ItemsPanel property, so the host can
            // swap the layout.
            GvWorlds.SetBinding(ItemsControl.ItemsPanelProperty, new Binding { Path = new PropertyPath("ItemsPanel"),Source = this });
            // Every 5 seconds OnTimerTick makes one earned tile sparkle.
            _timer = new DispatcherTimer {Interval = TimeSpan.FromSeconds(5)};
            _timer.Tick += OnTimerTick;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The binding is set again on each load; the timer and the FueService subscription are
            // undone in OnUnloaded.
            GvWorlds.SetBinding(ItemsControl.ItemsPanelProperty, new Binding {Path = new PropertyPath("ItemsPanel"), Source = this});
            _timer.Start();
            FueService.OnFueClosed += CloseFueAction;
            // The unlock animation plays this sound by its name, "UnlockingLockSound".
            if (UnlockingSound != null)
            {
                ((ViewModels.StartClubCollectionsControlViewModel)DataContext).AudioManager.RegisterSound(UnlockingSound.Name, UnlockingSound);
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            _timer.Stop();
            FueService.OnFueClosed -= CloseFueAction;
            // Drops any CoreWindow handlers a click left attached, so window input stops reaching
            // this control once it leaves the tree.
            UnsubscribeEvents();
            // The page may have cleaned the view model up already, taking its AudioManager.
            var audioManager = (DataContext as ViewModels.StartClubCollectionsControlViewModel)?.AudioManager;
            if (UnlockingSound != null && audioManager != null)
            {
                audioManager.UnregisterSound(UnlockingSound.Name);
            }
        }

        /// <summary>
        /// An opened world's tile has loaded: an earned one sparkles from time to time, one still
        /// to be crowned gets its crown now, or once the hint on screen is closed.
        /// </summary>
        private void FrameworkElement_OnLoaded(object sender, RoutedEventArgs e)
        {
            var grid = (Grid)sender;
            // Tiles bound to anything other than SetItemTemplate are ignored.
            var item = grid.DataContext as ViewModels.ItemTemplates.SetItemTemplate;
            if (item == null)
            {
                return;
            }

            if (item.State == State.Completed)
            {
                _earnedItems.Add(grid);
            }
            else if (item.State == State.CompletedWithOutAnimation)
            {
                // The crown is held back so it does not play under the hint; CloseFueAction starts
                // it later.
                if (FueService.IsFueOnScreen)
                {
                    _animatedItems.Add(grid);
                }
                else
                {
                    StartCrownAnimation(grid);
                }
            }
        }

        private void OnGridPointerEntered(object sender, PointerRoutedEventArgs e)
        {
            var viewModel = (ViewModels.StartClubCollectionsControlViewModel)DataContext;
            var item = (sender as Grid)?.DataContext as ViewModels.ItemTemplates.SetItemTemplate;
            // Only new collections react: pen and mouse drop the stripe only while the pointer is
            // in range, touch always drops it, and other device types do nothing.
            if (item != null && item.IsNewCollection)
            {
                switch (e.Pointer.PointerDeviceType)
                {
                    case Windows.Devices.Input.PointerDeviceType.Pen:
                    case Windows.Devices.Input.PointerDeviceType.Mouse:
                    {
                        if (e.Pointer.IsInRange)
                            viewModel.DropStripe(item.UniqueId);
                    }
                        break;
                    case Windows.Devices.Input.PointerDeviceType.Touch:
                        viewModel.DropStripe(item.UniqueId);
                        break;
                }
            }

        }

        private void UpdateWorldsProgress(string worldId)
        {
            var manager = ((ViewModels.StartClubCollectionsControlViewModel)DataContext).StarClubManager;
            // Linear search by Id; only the first matching world's progress is updated, and an
            // unknown id updates nothing.
            foreach (var world in manager.WorldsSettingsService.WorldsSettings.WorldsList)
            {
                if (world.Id != worldId)
                    continue;
                manager.UserProgressService.UpdateUserProgress(world);
                break;
            }

        }

        private void StartCrownAnimation(Grid sender)
        {
            var viewModel = (ViewModels.StartClubCollectionsControlViewModel)DataContext;
            var manager = viewModel.StarClubManager;
            // The crown plays only if the tile has a "starSprite" and the data source has
            // animations enabled; otherwise no flag is set and no sound plays.
            var animator = UiHelper.FindChild<Torrarex.Win10.Xaml.Toolkit.Controls.SpriteAnimator>(sender, "starSprite");
            if (animator != null && manager.DataSource.IsAnimationEnabled)
            {
                animator.Visibility = Visibility.Visible;
                animator.Start();
                CrownAnimationWasStarted = true;
                viewModel.AudioManager.PlaySound(CrownAppearanceSound);
                // The handler is attached to each animator and removed again in
                // OnSpriteAnimatorAnimationCompleted.
                animator.AnimationCompleted += OnSpriteAnimatorAnimationCompleted;
            }
        }


        private void OnHeaderControlLoaded(object sender, RoutedEventArgs e)
        {
            var viewModel = (ViewModels.StartClubCollectionsControlViewModel)DataContext;
            // Stored so ClickItem can find the header's star icon and
            // AnimationStarAnimationCompleted can play its stars animation.
            _headerControl = (HeaderControl)sender;
            _headerControl.Initialize(viewModel.StarClubManager, viewModel.AudioManager);
        }

        private void OnSpriteAnimatorAnimationCompleted(object sender, EventArgs e)
        {
            // One shared sound serves all crowns, so the first completion stops it even while
            // other crowns are still playing.
            CrownAppearanceSound.Stop();
            var animator = sender as Torrarex.Win10.Xaml.Toolkit.Controls.SpriteAnimator;
            if (animator != null)
            {
                animator.Visibility = Visibility.Collapsed;
                animator.AnimationCompleted -= OnSpriteAnimatorAnimationCompleted;
            }
            CrownAnimationWasStarted = false;
            // The view model's Update runs only after the first crown completes; for example,
            // three crowns completing trigger one Update.
            if (!_isSetUpdate)
            {
                _isSetUpdate = true;
                ((ViewModels.StartClubCollectionsControlViewModel) DataContext).Update();
            }
        }

        private void CloseFueAction()
        {
            // Starts the crown on each grid deferred by FrameworkElement_OnLoaded.
            foreach (var grid in _animatedItems)
            {
                StartCrownAnimation(grid);
            }
        }

        private void StartUnlockAnimation()
        {
            if (_unlockAnimationStarted == true) return;

            // The flag is set before the sprite lookup, so a tile without an "unlockSprite" still
            // counts as started and is not searched again for this click.
            _unlockAnimationStarted = true;
            var animator = UiHelper.FindChild<Torrarex.Win10.Xaml.Toolkit.Controls.SpriteAnimator>(_tile, "unlockSprite");
            if (animator == null)
            {
                return;
            }

            animator.Visibility = Visibility.Visible;
            // SpriteOnAnimationEnd removes this handler and fades the tile out.
            animator.AnimationCompleted += SpriteOnAnimationEnd;
            animator.Start();
        }

        private void SpriteOnAnimationEnd(object sender, EventArgs e)
        {
            var animator = sender as Torrarex.Win10.Xaml.Toolkit.Controls.SpriteAnimator;
            if (animator != null)
            {
                animator.AnimationCompleted -= SpriteOnAnimationEnd;
            }

            // Climbs the visual tree to the first ancestor whose exact type is LockedWorldItem;
            // subclasses do not match, and if none is found, parent ends as null and nothing
            // fades.
            DependencyObject parent = VisualTreeHelper.GetParent(animator);
            while (parent != null)
            {
                if (parent.GetType() == typeof(LockedWorldItem))
                    break;
                parent = VisualTreeHelper.GetParent(parent);
            }

            if (animator != null)
                animator.Visibility = Visibility.Collapsed;
            (parent as LockedWorldItem)?.StartFadeOut();
        }

        private void StopAnimation()
        {
            // Returns early when there is no animation, so a second interruption does nothing.
            if (_animation == null)
            {
                return;
            }

            _animation.StopAnimation();
            // Both handlers are removed before the field is cleared, so neither runs against a
            // dropped animation.
            _animation.HalfAnimationCompleted -= AnimationHalfAnimationCompleted;
            _animation.StarAnimationCompleted -= AnimationStarAnimationCompleted;
            _animation = null;
            // An interrupted animation still unlocks the tile; the flag skips this if the half-way
            // point already started the sprite.
            StartUnlockAnimation();
        }

        private void AnimationStarAnimationCompleted(object sender, EventArgs e)
        {
            // One-shot: the header's stars animation plays once per Animation.
            _animation.StarAnimationCompleted -= AnimationStarAnimationCompleted;
            _headerControl.PlayStarsAnimation();
        }

        private void AnimationHalfAnimationCompleted(object sender, EventArgs e)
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

        private void ClickItem(ItemClickEventArgs e)
        {
            object resource;
            var viewModel = (ViewModels.StartClubCollectionsControlViewModel)DataContext;
            var clickedItem = e.ClickedItem as ViewModels.ItemTemplates.SetItemTemplate;
            var container = GvWorlds.ContainerFromItem(e.ClickedItem);
            if (clickedItem == null)
            {
                return;
            }

            // Every clicked item loses its new-collection mark first, whether or not it can be
            // opened.
            clickedItem.IsNewCollection = false;

            // The unlock sequence runs only for items that have an action and can be opened; other
            // items get only the flyout setup, the action and the click sound.
            if (clickedItem.OnClickAction != null && clickedItem.CanBeOpened)
            {
                _tile = (UIElement)container;
                _animation = new Animation(AnimationRoot, viewModel.StarClubManager, viewModel.AudioManager);
                // Without a realized container the Animation is still stored, but no input
                // handlers or animation events are attached.
                if (_tile != null)
                {
                    var icon = UiHelper.FindChild<Image>(_headerControl, "ImgStarWorld");
                    var coreWindow = Window.Current.CoreWindow;

                    // A pointer press, resize or key press interrupts the animation; each of these
                    // handlers removes all three subscriptions.
                    coreWindow.PointerPressed += OnCoreWindowPointerPressed;
                    coreWindow.SizeChanged += OnCoreWindowSizeChanged;
                    coreWindow.KeyDown += OnCoreWindowKeyDown;

                    // Reset so that this click's half-way event or interruption can start the
                    // unlock sprite.
                    _unlockAnimationStarted = false;
                    _animation.CreateUnlockingAnimation(icon, _tile);
                    _animation.HalfAnimationCompleted += AnimationHalfAnimationCompleted;
                    _animation.StarAnimationCompleted += AnimationStarAnimationCompleted;
                    // Progress is updated as the animation starts, for the world whose Id matches
                    // the clicked item's UniqueId.
                    UpdateWorldsProgress(clickedItem.UniqueId);
                }
            }

            // When the control's resources hold "CustomFlyoutPresenter", the world data source's
            // flyout action is replaced so its messages appear anchored at this tile, with that
            // style, for DefaultDuration.
            if (Resources.TryGetValue("CustomFlyoutPresenter", out resource) && resource != null)
            {
                ((ViewModels.DataSource.WorldDataSource) viewModel.Model).ShowFlyoutAction =
                    msg =>
                        Xaml.Toolkit.FlyoutService.FlyoutService.ShowFlyout((FrameworkElement)container, msg, Xaml.Toolkit.FlyoutService.FlyoutService.DefaultDuration)
                            .FlyoutPresenterStyle = resource as Style;
            }
            // The action receives the container, which is null when the grid has no realized
            // container for the item.
            clickedItem.OnClickAction?.Invoke(container);
            viewModel.AudioManager.PlaySound(Core.Audio.CommonSounds.ButtonClick);
        }

        private void OnTimerTick(object sender, object e)
        {
            // There is nothing to sparkle until a Completed tile has loaded.
            if (_earnedItems == null || _earnedItems.Count <= 0) return;

            var rand = new Random();
            // A new Random is made on each tick; Next excludes its upper bound, so with 3 earned
            // tiles the index is 0, 1 or 2.
            var starControl = (Grid)_earnedItems[rand.Next(0, _earnedItems.Count)];

            // A tile without a "crownSpark" sprite is skipped for this tick.
            var starSparkAnimator = UiHelper.FindChild<Torrarex.Win10.Xaml.Toolkit.Controls.SpriteAnimator>(starControl, "crownSpark");
            if (starSparkAnimator == null)
            {
                return;
            }

            starSparkAnimator.Start();
        }

        private void OnGridViewItemClick(object sender, ItemClickEventArgs e)
        {
            ClickItem(e);
        }

        /// <summary>
        /// Undoes the CoreWindow subscriptions made by ClickItem.
        /// </summary>
        private void UnsubscribeEvents()
        {
            var coreWindow = Window.Current.CoreWindow;
            coreWindow.PointerPressed -= OnCoreWindowPointerPressed;
            coreWindow.SizeChanged -= OnCoreWindowSizeChanged;
            coreWindow.KeyDown -= OnCoreWindowKeyDown;
        }

        /// <summary>
        /// The key, size and pointer handlers all do the same thing: drop the window subscriptions,
        /// then stop the animation, which still starts the unlock sprite.
        /// </summary>
        private void OnCoreWindowKeyDown(CoreWindow sender, KeyEventArgs e)
        {
            UnsubscribeEvents();
            StopAnimation();
        }

        private void OnCoreWindowSizeChanged(CoreWindow sender, WindowSizeChangedEventArgs e)
        {
            UnsubscribeEvents();
            StopAnimation();
        }

        private void OnCoreWindowPointerPressed(CoreWindow sender, PointerEventArgs e)
        {
            UnsubscribeEvents();
            StopAnimation();
        }

        private void OnItemsPanelChanged(ItemsPanelTemplate value)
        {
            GvWorlds.ItemsPanel = value;
        }

        private void OnHeaderMenuChanged(IHeaderControl current, IHeaderControl previous)
        {
            if (previous != null) previous.HeaderLoaded -= OnHeaderControlLoaded;
            if (current != null) current.HeaderLoaded += OnHeaderControlLoaded;
        }

        private static void OnItemsPanelPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ((StarClubCollectionsControl)source).OnItemsPanelChanged((ItemsPanelTemplate)e.NewValue);
        }

        private static void OnHeaderMenuPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ((StarClubCollectionsControl) source).OnHeaderMenuChanged((IHeaderControl) e.NewValue, (IHeaderControl) e.OldValue);
        }
    }
}
