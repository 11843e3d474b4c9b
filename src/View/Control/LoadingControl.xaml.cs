/*
 * Covers the whole window with a loading overlay hosted in a popup, showing a localized loading
 * text over a configurable background brush. Show must run before Hide, because the HideState
 * storyboard's completion closes the popup that Show created.
 */
namespace Torrarex.Win10.StarClub.View.Control
{
    using global::Windows.UI.Xaml;
    using global::Windows.UI.Xaml.Controls;
    using global::Windows.UI.Xaml.Controls.Primitives;
    using global::Windows.UI.Xaml.Media;
    using Core.Localization;

    public sealed partial class LoadingControl : UserControl
    {
        public static readonly DependencyProperty BgColorProperty = DependencyProperty.Register("BgColor", typeof(SolidColorBrush), typeof(LoadingControl), new PropertyMetadata(null));

        private Popup _popup;

        public static string LoadingText => CoreLocalizationManager.Instance.GetLocalizedString("LoadingText");

        public SolidColorBrush BgColor
        {
            get { return (SolidColorBrush)GetValue(BgColorProperty); }
            set { SetValue(BgColorProperty, value); }
        }

        public LoadingControl()
        {
            this.InitializeComponent();

            // Binds the XAML to this control's own BgColor and LoadingText.
            this.DataContext = this;
            HideState.Completed += (sender, o) => _popup.IsOpen = false;
        }

        public void Show()
        {
            this.Width = Window.Current.Bounds.Width;
            this.Height = Window.Current.Bounds.Height;

            // A new popup is made on each call, sized like the control to the window bounds at
            // that moment.
            _popup = new Popup()
            {
                Child = this,
                Width = Window.Current.Bounds.Width,
                Height = Window.Current.Bounds.Height,
                IsOpen = true
            };
        }

        public void Hide()
        {
            HideState.Begin();
        }
    }
}
