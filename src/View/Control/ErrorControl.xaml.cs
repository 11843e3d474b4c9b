/*
 * Displays an error popup with a title, a message and two buttons. Its texts and two optional
 * caller commands are dependency properties that can be bound. Each button command runs the
 * caller's OkCommand or TryAgainCommand when one is set, and then calls Close with the stored
 * popup service. The layout direction follows the localization manager's right-to-left setting.
 */
using System.Diagnostics.CodeAnalysis;
using Torrarex.Win10.Core.Localization;
using Torrarex.Win10.Core.Mvvm.Commands;
using Torrarex.Win10.Core.Popup;
using Torrarex.Win10.Core.Popup.Base;
using Windows.UI.Xaml;

namespace Torrarex.Win10.StarClub.View.Control
{
    public sealed partial class ErrorControl
    {
        private readonly IPopupService _popupService;

        private RelayCommand _closeButtonCommand;
        private RelayCommand _tryAgainButtonCommand;

        public ErrorControl()
        {
            // Read once, at construction, so an open control keeps the direction it was built
            // with.
            FlowDirection = LocalizationManagerBase.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            InitializeComponent();
        }

        /// <summary>
        /// The default title is looked up once, when the static fields are initialized, so it stays
        /// in the language that was active then.
        /// </summary>
        internal static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(ErrorControl), new PropertyMetadata(CoreLocalizationManager.Instance.GetLocalizedString("StarClubText")));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// The defaults for MessageBody, OkText and TryAgainText are the literal property names,
        /// and they are shown as they are until a caller sets them.
        /// </summary>
        internal static readonly DependencyProperty MessageBodyProperty = DependencyProperty.Register("MessageBody", typeof(string), typeof(ErrorControl), new PropertyMetadata("MessageBody"));

        public string MessageBody
        {
            get { return (string)GetValue(MessageBodyProperty); }
            set { SetValue(MessageBodyProperty, value); }
        }

        internal static readonly DependencyProperty OkTextProperty = DependencyProperty.Register("OkText", typeof(string), typeof(ErrorControl), new PropertyMetadata("OkText"));

        public string OkText
        {
            get { return (string)GetValue(OkTextProperty); }
            set { SetValue(OkTextProperty, value); }
        }

        internal static readonly DependencyProperty TryAgainTextProperty = DependencyProperty.Register("TryAgainText", typeof(string), typeof(ErrorControl), new PropertyMetadata("TryAgainText"));

        public string TryAgainText
        {
            get { return (string)GetValue(TryAgainTextProperty); }
            set { SetValue(TryAgainTextProperty, value); }
        }

        /// <summary>
        /// There is no metadata, so the command defaults to null. The click handlers then skip it
        /// and only close.
        /// </summary>
        internal static readonly DependencyProperty OkCommandProperty = DependencyProperty.Register("OkCommand", typeof(RelayCommand), typeof(ErrorControl), null);

        public RelayCommand OkCommand
        {
            get { return (RelayCommand)GetValue(OkCommandProperty); }
            set { SetValue(OkCommandProperty, value); }
        }

        internal static readonly DependencyProperty TryAgainCommandProperty = DependencyProperty.Register("TryAgainCommand", typeof(RelayCommand), typeof(ErrorControl), null);

        public RelayCommand TryAgainCommand
        {
            get { return (RelayCommand)GetValue(TryAgainCommandProperty); }
            set { SetValue(TryAgainCommandProperty, value); }
        }


        /// <summary>
        /// Runs the caller's command first, with a null parameter, and then closes. If the command
        /// throws, Close is never reached.
        /// </summary>
        private void ButtonClose_OnClick()
        {
            OkCommand?.Execute(null);

            Close(_popupService);
        }

        private void ButtonTry_OnClick()
        {
            TryAgainCommand?.Execute(null);

            Close(_popupService);
        }

        [SuppressMessage("ReSharper", "ConvertToAutoProperty")]
        public RelayCommand CloseButtonCommand
        {
            // Created on first read and cached, so every binding gets the same instance. The
            // setter replaces it, and setting null makes the next read build a new command that
            // calls ButtonClose_OnClick.
            get { return _closeButtonCommand ?? (_closeButtonCommand = new RelayCommand(ButtonClose_OnClick)); }
            set { _closeButtonCommand = value; }
        }

        [SuppressMessage("ReSharper", "ConvertToAutoProperty")]
        public RelayCommand TryAgainButtonCommand
        {
            // Built lazily in the same way, running ButtonTry_OnClick.
            get { return _tryAgainButtonCommand ?? (_tryAgainButtonCommand = new RelayCommand(ButtonTry_OnClick)); }
            set { _tryAgainButtonCommand = value; }
        }
    }
}
