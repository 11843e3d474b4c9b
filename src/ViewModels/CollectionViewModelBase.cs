/*
 * Shared base for the Star Club collection screens (worlds, packs and challenges). It carries the
 * bindable header text, background color, star statistic text, image visibility and current data
 * source, and each setter stores the value and raises PropertyChanged even when the value is
 * unchanged. Subclasses fill these properties from their own initialize methods and assign
 * AudioManager in their constructors. Cleanup drops the audio manager reference before handing
 * over to the base cleanup.
 */
using Windows.UI;
using Torrarex.Win10.Core.Mvvm;
using Torrarex.Win10.StarClub.ViewModels.DataSource;
using Windows.UI.Xaml;
using Torrarex.Win10.Core.Localization;
using Torrarex.Win10.Core.Audio;
using Torrarex.Win10.Core.Input;
using Torrarex.Win10.Core.Navigation;

namespace Torrarex.Win10.StarClub.ViewModels
{
    public class CollectionViewModelBase : NavigationAwareViewModelBase
    {
        #region Properties

        /// <summary>
        /// Audio manager instance. Could be hard null due to app lifecycle edge cases.
        /// </summary>
        public AudioManager AudioManager { get; protected set; }

        private Color _backgroundColor;

        public Color BackgroundColor
        {
            get { return _backgroundColor; }
            set
            {
                _backgroundColor = value;
                RaisePropertyChanged(nameof(BackgroundColor));
            }
        }

        private string _header;

        public string Header
        {
            get { return _header; }
            set
            {
                _header = value;
                RaisePropertyChanged(nameof(Header));
            }
        }


        private StarClubDataSourceBase _model;

        /// <summary>
        /// Holds the data source whose ItemGroups the subclasses bind and clear. The subclasses
        /// cast it back to their own concrete source type, so it must hold that type before they
        /// call into it.
        /// </summary>
        public StarClubDataSourceBase Model
        {
            get
            {
                return _model;
            }
            set
            {
                _model = value;
                RaisePropertyChanged(nameof(Model));
            }
        }

        private string _starStatistic;
        public string StarStatistic
        {
            get
            {
                return _starStatistic;
            }
            set
            {
                _starStatistic = value;
                RaisePropertyChanged(nameof(StarStatistic));
            }
        }

        private Visibility _imageVisibility;

        public Visibility ImageVisibility
        {
            get { return _imageVisibility; }
            set
            {
                _imageVisibility = value;
                RaisePropertyChanged(nameof(ImageVisibility));
            }
        }

        #endregion

        #region Constructors

        public CollectionViewModelBase(INavigationManager navigationManager, KeyboardProcessor keyboardProcessor) : base(navigationManager, keyboardProcessor)
        {
        }

        #endregion

        #region Overrides of BaseNotify

        public override void Cleanup()
        {
            // Released before the base cleanup so the view model no longer holds the audio manager
            // after teardown.
            AudioManager = null;
            base.Cleanup();
        }
        #endregion
    }
}
