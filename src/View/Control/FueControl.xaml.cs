/*
 * Shows a popup card with a header, an image source string, body text and a button label, each a
 * bindable dependency property that defaults to null. Its close command raises Closed and then
 * passes the control itself to OnClosePopup, so the host that set the callback can act on this
 * element. The layout direction follows the localization manager's right-to-left setting.
 */
using System;
using Torrarex.Win10.Core.Localization;
using Torrarex.Win10.Core.Mvvm.Commands;
using Torrarex.Win10.Core.Popup.Base;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media.Imaging;

namespace Torrarex.Win10.StarClub.View.Control
{
    public sealed partial class FueControl
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
            "Header", typeof(string), typeof(FueControl), new PropertyMetadata(null));

        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register(
            "ImageSource", typeof(string), typeof(FueControl), new PropertyMetadata(null));

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(FueControl), new PropertyMetadata(null));

        public static readonly DependencyProperty ButtonTextProperty = DependencyProperty.Register(
            "ButtonText", typeof(string), typeof(FueControl), new PropertyMetadata(null));

        private RelayCommand _closeButtonCommand;

        public FueControl()
        {
            FlowDirection = LocalizationManagerBase.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            InitializeComponent();
        }

        /// <summary>
        /// Set by the host, and it receives this control on close. If it is unset, closing only
        /// raises Closed.
        /// </summary>
        public Action<UIElement> OnClosePopup { get; set; }

        public event EventHandler Closed;

        public bool IsLightDismissEnabled { get; private set; }

        public bool IsKeyboardNavigationAlowed { get; private set; }

        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// Held as a plain string, not an image object.
        /// </summary>
        public string ImageSource
        {
            get { return (string)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public string ButtonText
        {
            get { return (string)GetValue(ButtonTextProperty); }
            set { SetValue(ButtonTextProperty, value); }
        }

        private void OnClosed()
        {
            // Closed fires before OnClosePopup, and its handlers get null as both sender and
            // arguments.
            Closed?.Invoke(null, null);

            OnClosePopup?.Invoke(this);
        }

        /// <summary>
        /// Built on first read and cached. Assigning null makes the next read create a new command
        /// that calls OnClosed.
        /// </summary>
        public RelayCommand CloseButtonCommand { get { return _closeButtonCommand ?? (_closeButtonCommand = new RelayCommand(OnClosed)); } set { _closeButtonCommand = value; } }
    }
}
