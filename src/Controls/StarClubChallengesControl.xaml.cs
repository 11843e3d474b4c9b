/*
 * Shows the Star Club challenges in a grid and plays an earning animation on the active
 * challenge's tile, in which a ribbon falls on the tile and stars fly to the header's star. The
 * main path starts when the header loads: the control initializes the header, pauses 300 ms, waits
 * for the grid's one-time load signal, then finds the tile and builds the animation. OnLoaded goes
 * through the same wait and search, but stops any animation it builds straight away. The view
 * model in DataContext supplies the manager, the audio manager and the data model. Two
 * MediaElement sounds are registered with that audio manager only while the control is loaded.
 * Halfway through the animation the challenge list is refreshed, and at its end the header's star
 * count goes up.
 */
using System;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Torrarex.Win10.StarClub.ViewModels;
using Torrarex.Win10.StarClub.ViewModels.DataSource;
using Torrarex.Win10.StarClub.View.Animations;
using Torrarex.Win10.StarClub.View.Control;
using Torrarex.Win10.StarClub.ViewModels.ItemTemplates;

using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Torrarex.Win10.Xaml.Toolkit.Interfaces;
using Torrarex.Win10.Utils.DateTimeTools;

namespace Torrarex.Win10.StarClub.Controls
{
    public sealed partial class StarClubChallengesControl : UserControl
    {
        /// <summary>
        /// The grid the animation is drawn in; CreateAnimation passes it to the Animation
        /// constructor.
        /// </summary>
        public static readonly DependencyProperty AnimationRootProperty = 
            DependencyProperty.Register(
                "AnimationRoot", typeof(Grid), typeof(StarClubChallengesControl), new PropertyMetadata(null));

        /// <summary>
        /// Each change re-registers the sound through the callback, but only while the control is
        /// loaded.
        /// </summary>
        public static readonly DependencyProperty RibbonFallSoundProperty = 
            DependencyProperty.Register(
                "RibbonFallSound", typeof(MediaElement), typeof(StarClubChallengesControl), 
                new PropertyMetadata(DependencyProperty.UnsetValue, OnRibbonFallSoundPropertyChanged));

        public static readonly DependencyProperty CollectedStarsSoundProperty = 
            DependencyProperty.Register(
                "CollectedStarsSound", typeof(MediaElement), typeof(StarClubChallengesControl),
                new PropertyMetadata(DependencyProperty.UnsetValue, OnCollectedStarsSoundPropertyChanged));

        /// <summary>
        /// Setting this moves the HeaderLoaded subscription from the old header to the new one; the
        /// header's load is what starts the animation path.
        /// </summary>
        public static readonly DependencyProperty HeaderMenuProperty =
            DependencyProperty.Register(
                "HeaderMenu", typeof(IHeaderControl), typeof(StarClubChallengesControl), 
                new PropertyMetadata(null, OnHeaderMenuPropertyChanged));

        public static readonly DependencyProperty ScrollViewerProperty =
            DependencyProperty.Register(
                "ScrollViewer", typeof(ScrollViewer), typeof(StarClubChallengesControl), 
                new PropertyMetadata(DependencyProperty.UnsetValue, OnScrollViewerPropertyChanged));

        /// <summary>
        /// The constructor binds the grid's ItemsPanel to this property, so a panel set on the
        /// control reaches GvChallenges.
        /// </summary>
        public static readonly DependencyProperty ItemsPanelProperty =
                DependencyProperty.Register(
                    "ItemsPanel", typeof(ItemsPanelTemplate), typeof(StarClubChallengesControl), null);
        
        /// <summary>
        /// Gates sound registration. It is true between OnLoaded and OnUnloaded.
        /// </summary>
        private bool _isLoaded;
        private int _indexAnimatedChallenge;

        /// <summary>
        /// Raised once, from DoLoadFinish, to release every task waiting in WaitControlLoaded.
        /// </summary>
        private event Action LoadFinish;
        /// <summary>
        /// Set on the grid's first load and never reset, so after that, waits return at once, even
        /// across unload and reload.
        /// </summary>
        private bool _isLoadFinish;

        /// <summary>
        /// The element registered now, kept so its name can be unregistered when it is replaced or
        /// cleared.
        /// </summary>
        private MediaElement _ribbonFallSound;
        private MediaElement _collectedStarsSound;
        
        /// <summary>
        /// Container of the active challenge's tile, found by StartAnimationIfNeed. While it is
        /// null, CreateAnimation does nothing.
        /// </summary>
        private UIElement _tile;
        /// <summary>
        /// The running earning animation, or null when there is none. StopAnimation and
        /// OnStarAnimationCompleted both clear it.
        /// </summary>
        private Animation _animation;
        /// <summary>
        /// Set only when the header raises HeaderLoaded. CreateAnimation needs it first, so it is
        /// never null while _animation is set.
        /// </summary>
        private HeaderControl _headerControl;
        
        public Grid AnimationRoot
        {
            get { return (Grid)GetValue(AnimationRootProperty); }
            set { SetValue(AnimationRootProperty, value); }
        }

        public IHeaderControl HeaderMenu
        {
            get { return (IHeaderControl)GetValue(HeaderMenuProperty); }
            set { SetValue(HeaderMenuProperty, value); }
        }

        public MediaElement RibbonFallSound
        {
            get { return (MediaElement)GetValue(RibbonFallSoundProperty); }
            set { SetValue(RibbonFallSoundProperty, value); }
        }

        public MediaElement CollectedStarsSound
        {
            get { return (MediaElement)GetValue(CollectedStarsSoundProperty); }
            set { SetValue(CollectedStarsSoundProperty, value); }
        }

        public ScrollViewer ScrollViewer
        {
            get { return (ScrollViewer)GetValue(ScrollViewerProperty); }
            set { SetValue(ScrollViewerProperty, value); }
        }

        public ItemsPanelTemplate ItemsPanel
        {
            get { return (ItemsPanelTemplate)GetValue(ItemsPanelProperty); }
            set { SetValue(ItemsPanelProperty, value); }
        } 

        public StarClubChallengesControl()
        {
            InitializeComponent();

            // A binding with this control as its source, so the grid follows later changes to
            // ItemsPanel and not just its first value.
            var binding = new Binding();
            binding.Path = new PropertyPath("ItemsPanel");
            binding.Source = this;
            GvChallenges.SetBinding(GridView.ItemsPanelProperty, binding);
        }

        private void StartAnimationIfNeed()
        {
            // The cast throws if DataContext holds any other type; the other handlers in this
            // control cast the same way.
            StarClubChallengesControlViewModel viewModel = (StarClubChallengesControlViewModel)DataContext;

            ChallengeDataSource model = viewModel.Model as ChallengeDataSource;
            // Returns early when the model is not a ChallengeDataSource or asks for no animation.
            // _tile keeps whatever value it had before.
            if (model == null || !model.IsNeedStartAnimation)
            {
                return;
            }

            if (GvChallenges?.Items == null)
            {
                return;
            }

            // Cleared first, so when no item matches the active challenge id, no tile is left over
            // from an earlier search.
            _tile = null;
            ItemCollection items = GvChallenges.Items;
            string activeChallengeId = viewModel.StarClubManager.WorldsSettingsService.ActiveChallenge.Id;
            for (int i = 0; i < items.Count; i++)
            {
                ChallengeTileItemTemplate item = items[i] as ChallengeTileItemTemplate;
                if (item != null && item.UniqueId == activeChallengeId)
                {
                    // The container of the first item whose UniqueId matches. Any later duplicates
                    // are ignored because of the break.
                    _tile = (UIElement)GvChallenges.ContainerFromIndex(i);
                    _indexAnimatedChallenge = i;
                    break;
                }
            }
        }

        private void StopAnimation()
        {
            // Doing nothing when no animation runs keeps the call harmless on a click, an unload
            // or a load that built no animation.
            if (_animation == null)
            {
                return;
            }

            _animation.StopAnimation();
            _animation = null;
            // Stopping early still raises the header's star count, so the header shows the earned
            // stars even when the animation is cut short.
            _headerControl.IncreaseStarsAnimation();
        }

        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            _isLoaded = true;
            // Property changes made before loading were ignored, so the current values are
            // registered here.
            RegisterRibbonFallSound(RibbonFallSound);
            RegisterCollectStarsSound(CollectedStarsSound);

            // Tile containers exist only after the grid has loaded.
            await WaitControlLoaded();

            StartAnimationIfNeed();
            CreateAnimation();
            // The animation built on this path is stopped at once, which also raises the header's
            // star count.
            StopAnimation();
           
        }

        /// <summary>
        /// Ends a running animation and unregisters the sounds; they are registered again on the
        /// next load.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            StopAnimation();
            // The page may have cleaned the view model up already, taking its AudioManager.
            if ((DataContext as StarClubChallengesControlViewModel)?.AudioManager != null)
            {
                RegisterRibbonFallSound(null);
                RegisterCollectStarsSound(null);
            }
            // Cleared last, so the null registrations above still run, and sound property changes
            // are ignored until the next load.
            _isLoaded = false;
        }

        /// <summary>
        /// The grid has loaded its tiles, so the waiters of WaitControlLoaded may go on; the signal
        /// fires once.
        /// </summary>
        private void OnGridViewLoaded(object sender, RoutedEventArgs e)
        {
            if (!_isLoadFinish)
            {
                DoLoadFinish();
            }
        }

        private void OnGridViewItemClick(object sender, ItemClickEventArgs e)
        {
            StopAnimation();
            StarClubTileItem item = e.ClickedItem as StarClubTileItem;
            // Items of other types, and items with no action, are ignored; the animation is still
            // stopped.
            item?.OnClickAction?.Invoke(item);
        }

        private void DoLoadFinish()
        {
            // The flag is set before the event is raised, so a waiter starting during the callback
            // returns at once and does not subscribe to an event that has already fired.
            _isLoadFinish = true;
            LoadFinish?.Invoke();
        }

        private async void OnPreloaderHide()
        {
            // The header may load before the grid, so the tile search has to wait for the grid's
            // tiles.
            await WaitControlLoaded();

            StartAnimationIfNeed();
            CreateAnimation();
        }

        private async Task WaitControlLoaded()
        {
            if (!_isLoadFinish)
            {
                // Each waiter gets its own source, completed by its own handler on LoadFinish. The
                // handlers are never removed, which is harmless only because the event fires once.
                var completionSource = new TaskCompletionSource<bool>();
                LoadFinish += () => completionSource.SetResult(true);
                await completionSource.Task;
            }
        }

        /// <summary>
        /// Builds the earning animation for the tile that StartAnimationIfNeed found: the ribbon
        /// falls on the tile and the stars fly to the header's star. Nothing happens without a tile,
        /// or before the header has loaded.
        /// </summary>
        private void CreateAnimation()
        {
            if (_tile == null || _headerControl == null)
            {
                return;
            }

            StarClubChallengesControlViewModel viewModel = (StarClubChallengesControlViewModel)DataContext;
            // Scrolls first, so the tile is in view when the animation is built from it.
            GridViewScrollToTileItem();
            _animation = new Animation(AnimationRoot, viewModel.StarClubManager, viewModel.AudioManager);
            _animation.CreateEarningAnimation(_tile, _headerControl.StarImage);
            // Each handler detaches itself when it runs.
            _animation.HalfAnimationCompleted += OnRibbonHalfAnimationCompleted;
            _animation.StarAnimationCompleted += OnStarAnimationCompleted;
        }

        private void GridViewScrollToTileItem()
        {
            // Centres the tile under the header. For example, a 1000x800 window with a 100 header
            // gives point = (-500, -300). A tile at top 900 with height 100 then gives tile.Y =
            // 900 + 300 + 50 = 1250, which is at least 800, so the view scrolls down by 450.
            Point point = new Point(-Window.Current.Bounds.Width / 2, -Window.Current.Bounds.Height / 2 + HeaderMenu.HeaderHeight);
            // The tile's bounds in the coordinates of the window content.
            Rect rect = _tile.TransformToVisual(Window.Current.Content).TransformBounds(new Rect(0, 0, _tile.RenderSize.Width, _tile.RenderSize.Height));
            // The tile's centre, shifted by the negated point; a value at or beyond the window
            // height means the tile should scroll into view.
            Point tile = new Point(rect.Left - point.X + rect.Width / 2, rect.Top - point.Y + rect.Height / 2);
            if (tile.Y >= Window.Current.Bounds.Height)
            {
                ScrollViewer.ScrollToVerticalOffset(ScrollViewer.VerticalOffset + tile.Y - Window.Current.Bounds.Height);
                // Brings the grid's layout up to date with the new offset before the animation is
                // built.
                GvChallenges.UpdateLayout();
            }
        }

        private void OnRibbonHalfAnimationCompleted(object sender, EventArgs e)
        {
            if (_animation != null)
            {
                _animation.HalfAnimationCompleted -= OnRibbonHalfAnimationCompleted;
            }
            StarClubChallengesControlViewModel viewModel = (StarClubChallengesControlViewModel)DataContext;
            // At the halfway point the challenges are rebuilt around the active challenge id, so
            // the grid can show the new state while the stars still fly.
            viewModel.UpdateChallenges(viewModel.StarClubManager.WorldsSettingsService.ActiveChallenge.Id);
        }

        private void OnStarAnimationCompleted(object sender, EventArgs e)
        {
            if (_animation != null)
            {
                _animation.StarAnimationCompleted -= OnStarAnimationCompleted;
                // Cleared so that a later StopAnimation does not raise the star count a second
                // time.
                _animation = null;
            }
            _headerControl.IncreaseStarsAnimation();
        }

        private void RegisterRibbonFallSound(MediaElement mediaElement)
        {
            if (!_isLoaded)
            {
                return;
            }
            
            StarClubChallengesControlViewModel viewModel = (StarClubChallengesControlViewModel)DataContext;
            // The old element is unregistered by its name before it is replaced, so the audio
            // manager is left holding at most one ribbon sound from this control.
            if (_ribbonFallSound != null)
            {
                viewModel.AudioManager.UnregisterSound(_ribbonFallSound.Name);
            }
            _ribbonFallSound = mediaElement;
            // A null element only unregisters, which is how OnUnloaded releases the sound.
            if (_ribbonFallSound != null)
            {
                viewModel.AudioManager.RegisterSound(_ribbonFallSound.Name, _ribbonFallSound);
            }
        }

        private void RegisterCollectStarsSound(MediaElement mediaElement)
        {
            if (!_isLoaded)
            {
                return;
            }

            StarClubChallengesControlViewModel viewModel = (StarClubChallengesControlViewModel)DataContext;
            // Same pattern as the ribbon sound: unregister the old element by name, then register
            // the new one if it is not null.
            if (_collectedStarsSound != null)
            {
                viewModel.AudioManager.UnregisterSound(_collectedStarsSound.Name);
            }
            _collectedStarsSound = mediaElement;
            if (_collectedStarsSound != null)
            {
                viewModel.AudioManager.RegisterSound(_collectedStarsSound.Name, _collectedStarsSound);
            }
        }

        private async void OnHeaderControlLoaded(object sender, RoutedEventArgs e) 
        {
            StarClubChallengesControlViewModel viewModel = (StarClubChallengesControlViewModel)DataContext;
            _headerControl = (HeaderControl) sender;
            // The header gets the same managers the animation uses.
            _headerControl.Initialize(viewModel.StarClubManager, viewModel.AudioManager);
            ChallengeDataSource model = (ChallengeDataSource)viewModel.Model;
            // Removing before adding keeps one subscription when the header loads more than once.
            model.StopHeaderAnimation -= OnStopHeaderAnimation;
            model.StopHeaderAnimation += OnStopHeaderAnimation;
            // A fixed 300 ms pause before the animation path starts.
            await Task.Delay(300);
            OnPreloaderHide();
        }

        /// <summary>
        /// A tile was tapped: the header's star burst stops with its count brought up to date.
        /// </summary>
        private void OnStopHeaderAnimation(object sender, EventArgs e)
        {
            _headerControl.StopAnimation();
        }

        private void OnHeaderMenuChanged(IHeaderControl current, IHeaderControl previous)
        {
            // Unsubscribing from the previous header stops a replaced header from starting the
            // animation path.
            if (previous != null)
            {
                previous.HeaderLoaded -= OnHeaderControlLoaded;
            }

            if (current != null)
            {
                current.HeaderLoaded += OnHeaderControlLoaded;
            }
        }

        private static void OnHeaderMenuPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ((StarClubChallengesControl)source).OnHeaderMenuChanged((IHeaderControl)e.NewValue, (IHeaderControl)e.OldValue);
        }

        private static void OnRibbonFallSoundPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ((StarClubChallengesControl)source).RegisterRibbonFallSound((MediaElement)e.NewValue);
        }

        private static void OnCollectedStarsSoundPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ((StarClubChallengesControl)source).RegisterCollectStarsSound((MediaElement)e.NewValue);
        }

        private static void OnScrollViewerPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            
        }
    }
}
