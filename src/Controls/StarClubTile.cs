/*
 * Shows a tappable tile with a title, a star count, sticker text and a count of completed
 * collections with a localized label. Tapping the layout root runs a bound command. Each
 * dependency property's static change callback casts the source and forwards to an instance
 * handler, which writes into cached template parts. Most handlers return early until the base
 * class reports the template applied, so OnApplyTemplate must fetch every part first and then push
 * all current values into them. Visual state is one comma-joined string naming a state from each
 * of four groups, rebuilt after every relevant change.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Torrarex.Win10.Core.Localization;
using Torrarex.Win10.Xaml.Toolkit;
using Torrarex.Win10.Utils.Logging;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Automation;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;

namespace Torrarex.Win10.StarClub.Controls
{
    /// <summary>
    /// Declares the template contract: four visual state groups and the named parts.
    /// OnApplyTemplate also requires PART_LayoutRoot and PART_StarsNumber and throws if either is
    /// missing.
    /// </summary>
    [TemplateVisualState(GroupName = TileViewsGroupName, Name = TileNormalStateName)]
    [TemplateVisualState(GroupName = BadgeStatesGroupName, Name = NewBadgeVisibleStateName)]
    [TemplateVisualState(GroupName = BadgeStatesGroupName, Name = NewBadgeHiddenStateName)]
    [TemplateVisualState(GroupName = StatisticStatesGroupName, Name = StatisticVisibleStateName)]
    [TemplateVisualState(GroupName = StatisticStatesGroupName, Name = StatisticHiddenStateName)]
    [TemplateVisualState(GroupName = StarsNumberGroupName, Name = StarsVisibleStateName)]
    [TemplateVisualState(GroupName = StarsNumberGroupName, Name = StarsHiddenStateName)]
    [TemplatePart(Name = CollectionsNumberPartName, Type = typeof(Run))]
    [TemplatePart(Name = CollectionsCompletedPartName, Type = typeof(Run))]
    [TemplatePart(Name = CollectionsTitlePartName, Type = typeof(Run))]
    [TemplatePart(Name = TileTitlePartName, Type = typeof(TextBlock))]
    [TemplatePart(Name = StickerTextBlockPartName, Type = typeof(TextBlock))]
    public sealed class StarClubTile : CustomControlPrimitive
    {
        #region Constants

        /// <summary>
        /// Group and state names must match the template's visual state groups exactly, since
        /// GetCurrentVisualStateName joins them verbatim into one comma-separated string.
        /// </summary>
        private const string TileViewsGroupName = "TileViewVisualStatesGroup";
        private const string BadgeStatesGroupName = "BadgeVisualStatesGroup";
        private const string TileNormalStateName = "NormalState";
        private const string NewBadgeVisibleStateName = "NewBadgeVisible";
        private const string NewBadgeHiddenStateName = "NewBadgeHidden";
        private const string StatisticStatesGroupName = "StatisticVisualStatesGroup";
        private const string StatisticVisibleStateName = "StatisticVisible";
        private const string StatisticHiddenStateName = "StatisticHidden";
        private const string StarsNumberGroupName = "StarsNumberStatesGroup";
        private const string StarsVisibleStateName = "StarsVisible";
        private const string StarsHiddenStateName = "StarsHidden";

        /// <summary>
        /// Part names looked up in OnApplyTemplate; every part except PART_TitleText is required.
        /// </summary>
        private const string LayoutRootPartName = "PART_LayoutRoot";
        private const string CollectionsNumberPartName = "PART_CollectionsCountText";
        private const string CollectionsCompletedPartName = "PART_CollectionsCompletedText";
        private const string CollectionsTitlePartName = "PART_CollectionsTitleText";
        private const string TileTitlePartName = "PART_TitleText";
        private const string StarsNumberPartName = "PART_StarsNumber";
        private const string StickerTextBlockPartName = "PART_StickerText";

        #endregion Constants

        #region Static Members

        /// <summary>
        /// Defaults to 0, which keeps the statistic visible; any negative value selects
        /// StatisticHidden, e.g. -1 hides the block.
        /// </summary>
        public static readonly DependencyProperty CollectionsCompletedProperty =
            DependencyProperty.Register(
                "CollectionsCompleted",
                typeof(int),
                typeof(StarClubTile),
                new PropertyMetadata(0, OnCollectionsCompletedPropertyChanged));

        /// <summary>
        /// Format text in which every "[Challenges]" token is replaced with the localized
        /// collections word; a null format shows the word alone.
        /// </summary>
        public static readonly DependencyProperty CollectionsCompletedTitleProperty =
            DependencyProperty.Register(
                "CollectionsCompletedTitle",
                typeof(string),
                typeof(StarClubTile),
                new PropertyMetadata(DependencyProperty.UnsetValue, OnCollectionsCompletedTitlePropertyChanged));

        /// <summary>
        /// Run by OnLayoutTapped with CommandParameter, only when CanExecute returns true.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(
                "Command",
                typeof(ICommand),
                typeof(StarClubTile),
                new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register(
                "CommandParameter",
                typeof(object),
                typeof(StarClubTile),
                new PropertyMetadata(null));

        /// <summary>
        /// Written to the optional title part; with no such part the value is kept but not shown.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(
                "Title",
                typeof(string),
                typeof(StarClubTile),
                new PropertyMetadata(DependencyProperty.UnsetValue, OnTitlePropertyChanged));

        /// <summary>
        /// Defaults to 0 (stars visible); a negative count selects StarsHidden while still being
        /// written as text.
        /// </summary>
        public static readonly DependencyProperty StarsEarnedProperty =
            DependencyProperty.Register(
                "StarsEarned",
                typeof(int),
                typeof(StarClubTile),
                new PropertyMetadata(0, OnStarsEarnedPropertyChanged));

        /// <summary>
        /// True selects NewBadgeVisible, false NewBadgeHidden; changing it only triggers a visual
        /// state update.
        /// </summary>
        public static readonly DependencyProperty IsNewBadgeProperty =
            DependencyProperty.Register(
                "IsNewBadge",
                typeof(bool),
                typeof(StarClubTile),
                new PropertyMetadata(false, OnIsNewBadgeAvailablePropertyChanged));

        /// <summary>
        /// Copied into the sticker text block; before the template exists the value waits for
        /// OnApplyTemplate.
        /// </summary>
        public static readonly DependencyProperty StickerTextProperty =
            DependencyProperty.Register(
                "StickerText",
                typeof(string),
                typeof(StarClubTile),
                new PropertyMetadata(DependencyProperty.UnsetValue, OnStickerTextPropertyChanged));

        #endregion Static Members

        #region Fields

        /// <summary>
        /// Cached by OnApplyTemplate and replaced on every re-templating; _title may stay null
        /// because its part is optional.
        /// </summary>
        private UIElement _layout;
        private Run _collectionsNumber;
        private Run _collectionsCompleted;
        private TextBlock _title;
        private TextBlock _starsNumber;
        private TextBlock _stickerTextBlock;

        #endregion Fields

        #region Properties

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }

            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }

            set { SetValue(CommandParameterProperty, value); }
        }

        public int CollectionsCompleted
        {
            get { return (int)GetValue(CollectionsCompletedProperty); }

            set { SetValue(CollectionsCompletedProperty, value); }
        }

        public string CollectionsCompletedTitle
        {
            get { return (string)GetValue(CollectionsCompletedTitleProperty); }

            set { SetValue(CollectionsCompletedTitleProperty, value); }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }

            set { SetValue(TitleProperty, value); }
        }

        public int StarsEarned
        {
            get { return (int)GetValue(StarsEarnedProperty); }

            set { SetValue(StarsEarnedProperty, value); }
        }

        public string StickerText
        {
            get { return (string)GetValue(StickerTextProperty); }

            set { SetValue(StickerTextProperty, value); }
        }

        public bool IsNewBadge
        {
            get { return (bool)GetValue(IsNewBadgeProperty); }

            set { SetValue(IsNewBadgeProperty, value); }
        }

        #endregion Properties

        #region Constructors and Destructors

        public StarClubTile()
        {
            // Makes the control use the default style keyed by its own type, which supplies the
            // template.
            DefaultStyleKey = typeof(StarClubTile);
        }

        #endregion Constructors and Destructors

        #region Methods

        /// <summary>
        /// Fetches the template's parts, listens for taps on the layout root, then shows the values
        /// set before the template was applied.
        /// </summary>
        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Unhooks the previous root before re-templating so an old template's root no longer
            // runs the command.
            if (_layout != null)
            {
                _layout.Tapped -= OnLayoutTapped;
            }

            // GetRequiredTemplatePart throws MissingTemplatePartException when a part is absent or
            // has another type, so a broken template fails here instead of at the first update.
            _layout = GetRequiredTemplatePart<UIElement>(LayoutRootPartName);
            _collectionsNumber = GetRequiredTemplatePart<Run>(CollectionsNumberPartName);
            _collectionsCompleted = GetRequiredTemplatePart<Run>(CollectionsCompletedPartName);
            // Optional part: the as-cast yields null when it is missing, and OnTitleChanged checks
            // for that.
            _title = GetTemplateChild(TileTitlePartName) as TextBlock;
            _starsNumber = GetRequiredTemplatePart<TextBlock>(StarsNumberPartName);
            _stickerTextBlock = GetRequiredTemplatePart<TextBlock>(StickerTextBlockPartName);

            _layout.Tapped += OnLayoutTapped;

            // Property callbacks fired before this point were skipped or had no parts, so every
            // stored value is pushed now; the sticker's null or non-string value becomes an empty
            // string.
            OnTitleChanged(GetValue(TitleProperty) as string);
            SetStarsEarnedNumber(StarsEarned);
            _stickerTextBlock.Text = GetValue(StickerTextProperty) as string ?? string.Empty;
            OnCollectionsInfoChanged(CollectionsCompleted, GetValue(CollectionsCompletedTitleProperty) as string);
            // Applies the combined state once, after all parts hold their values.
            UpdateVisualState(false);
        }

        /// <summary>
        /// Looks a part up by name and casts it to T, throwing instead of returning null.
        /// </summary>
        private T GetRequiredTemplatePart<T>(string name) where T : DependencyObject
        {
            var part = GetTemplateChild(name) as T;
            if (part == null)
            {
                throw new MissingTemplatePartException(typeof(T), name);
            }

            return part;
        }

        /// <summary>
        /// Example: IsNewBadge true, CollectionsCompleted 3, StarsEarned -1 gives
        /// "NormalState,NewBadgeVisible,StatisticVisible,StarsHidden"; zero counts as visible in
        /// both count groups.
        /// </summary>
        protected override string GetCurrentVisualStateName()
        {
            return
                new StringBuilder(TileNormalStateName).Append(',')
                    .Append(IsNewBadge ? NewBadgeVisibleStateName : NewBadgeHiddenStateName).Append(',')
                    .Append(0 <= CollectionsCompleted ? StatisticVisibleStateName : StatisticHiddenStateName)
                    .Append(',')
                    .Append(0 <= StarsEarned ? StarsVisibleStateName : StarsHiddenStateName).ToString();
        }

        /// <summary>
        /// "G" with the current culture writes the plain integer without group separators, e.g.
        /// 1500 becomes "1500". Callers must ensure the stars part exists.
        /// </summary>
        private void SetStarsEarnedNumber(int value)
        {
            // Current culture always selected
            _starsNumber.Text = value.ToString("G", CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Reads CommandParameter once so CanExecute and Execute receive the same object; with no
        /// command the tap does nothing.
        /// </summary>
        private void OnLayoutTapped(object sender, TappedRoutedEventArgs e)
        {
            if (Command == null)
            {
                return;
            }

            object parameter = CommandParameter;

            if (Command.CanExecute(parameter))
            {
                Command.Execute(parameter);
            }
        }

        /// <summary>
        /// Shared by both collection property callbacks and OnApplyTemplate, so the count and its
        /// label are always rewritten together. Example: count 7 and format "[Challenges] done"
        /// give "7" and the localized word followed by " done"; "D" keeps a leading minus for
        /// negatives.
        /// </summary>
        private void OnCollectionsInfoChanged(int collectionsCompleted, string format)
        {
            if (!IsTemplateApplied)
            {
                return;
            }

            _collectionsNumber.Text = collectionsCompleted.ToString("D", CultureInfo.CurrentCulture);
            _collectionsCompleted.Text = (format ?? "[Challenges]").Replace("[Challenges]", CoreLocalizationManager.Instance.CollectionsWordText);
            UpdateVisualState(true);
        }

        /// <summary>
        /// Checks the part rather than the template flag, since _title is null both before
        /// templating and when the part is absent.
        /// </summary>
        private void OnTitleChanged(string value)
        {
            if (_title != null)
            {
                _title.Text = value;
            }
        }

        /// <summary>
        /// Skipped before templating because _starsNumber is unset; OnApplyTemplate writes the
        /// value later.
        /// </summary>
        private void OnStarsEarnedChanged(int value)
        {
            if (!IsTemplateApplied)
            {
                return;
            }

            SetStarsEarnedNumber(value);
            UpdateVisualState(true);
        }

        /// <summary>
        /// Only the badge state depends on this value, so refreshing the visual state is enough.
        /// </summary>
        private void OnIsNewBadgeAvailableChanged()
        {
            if (!IsTemplateApplied)
            {
                return;
            }
            UpdateVisualState(true);
        }

        /// <summary>
        /// After templating a null value is written as-is, whereas OnApplyTemplate substitutes an
        /// empty string.
        /// </summary>
        private void OnStickerTextChanged(string value)
        {
            if (!IsTemplateApplied)
            {
                return;
            }

            _stickerTextBlock.Text = value;
        }

        /// <summary>
        /// Pairs the new count with the current title so the label is rebuilt from both.
        /// </summary>
        private static void OnCollectionsCompletedPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var control = (StarClubTile)source;
            control.OnCollectionsInfoChanged((int)e.NewValue, control.CollectionsCompletedTitle);
        }

        /// <summary>
        /// Pairs the new format with the current count, mirroring the count callback.
        /// </summary>
        private static void OnCollectionsCompletedTitlePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var control = (StarClubTile)source;
            control.OnCollectionsInfoChanged(control.CollectionsCompleted, (string)e.NewValue);
        }

        private static void OnTitlePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ((StarClubTile)source).OnTitleChanged((string)e.NewValue);
        }

        private static void OnStarsEarnedPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ((StarClubTile)source).OnStarsEarnedChanged((int)e.NewValue);
        }

        private static void OnIsNewBadgeAvailablePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ((StarClubTile)source).OnIsNewBadgeAvailableChanged();
        }

        private static void OnStickerTextPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            ((StarClubTile)source).OnStickerTextChanged((string)e.NewValue);
        }

        #endregion Methods
    }
}
