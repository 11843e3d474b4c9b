/*
 * Base bindable tile: a string id plus titles, a background and an icon (each as an image and as a
 * path), a label color, pin images and a click action. Unlike MainTileItem and SetItemTemplate,
 * every setter here stores the value and calls RaisePropertyChanged with no equality check, so
 * assigning the same value still notifies. ChallengeDataSource finds tiles by UniqueId and sets
 * OnClickAction to stop its header animation and navigate.
 */
using System;
using Torrarex.Win10.Core.Mvvm;
using Windows.UI;
using Windows.UI.Xaml.Media;

namespace Torrarex.Win10.StarClub.ViewModels.ItemTemplates
{
    public class StarClubTileItem : TileDataItem
    {
        private string _uniqueId;
        private string _title;
        private string _subTitle;
        private string _subTitleSecond;
        private ImageSource _backGround;
        private string _backgroundSourcePath;
        private bool _flipBackgroundForRTL;
        private ImageSource _icon;
        private string _iconSourcePath;
        private Color _labelColor;
        private Action<object> _onClickAction;
        private string _pinImageSourcePath;
        private string _pinImageSmallSourcePath;
        private bool _isPinnable;

        /// <summary>
        /// Assigns through the UniqueId setter, so a notification is raised already during
        /// construction.
        /// </summary>
        public StarClubTileItem(string uniqueId)
        {
            UniqueId = uniqueId;
        }

        /// <summary>
        /// Used as a lookup key. ChallengeDataSource.Update takes the first item whose UniqueId
        /// matches, so if a group holds duplicates, the later ones are left untouched.
        /// </summary>
        public string UniqueId
        {
            get
            {
                return _uniqueId;
            }

            set
            {
                _uniqueId = value;
                RaisePropertyChanged("UniqueId");
            }
        }

        /// <summary>
        /// Together with SubTitle and SubTitleSecond, filled by ChallengeDataSource from a single
        /// colon-separated transfer title.
        /// </summary>
        public string Title
        {
            get
            {
                return _title;
            }

            set
            {
                _title = value;
                RaisePropertyChanged("Title");
            }
        }

        public string SubTitle
        {
            get
            {
                return _subTitle;
            }

            set
            {
                _subTitle = value;
                RaisePropertyChanged("SubTitle");
            }
        }

        public string SubTitleSecond
        {
            get
            {
                return _subTitleSecond;
            }

            set
            {
                _subTitleSecond = value;
                RaisePropertyChanged("SubTitleSecond");
            }
        }

        /// <summary>
        /// Both an ImageSource and a path are kept, and setting one does not change the other.
        /// </summary>
        public ImageSource Background
        {
            get
            {
                return _backGround;
            }

            set
            {
                _backGround = value;
                RaisePropertyChanged("Background");
            }
        }

        public string BackgroundSourcePath
        {
            get
            {
                return _backgroundSourcePath;
            }

            set
            {
                _backgroundSourcePath = value;
                RaisePropertyChanged("BackgroundSourcePath");
            }
        }

        /// <summary>
        /// WorldItemTemplate sets this from LocalizationManagerBase.IsRightToLeft when it is built.
        /// </summary>
        public bool FlipBackgroundForRTL
        {
            get
            {
                return _flipBackgroundForRTL;
            }

            set
            {
                _flipBackgroundForRTL = value;
                RaisePropertyChanged(nameof(FlipBackgroundForRTL));
            }
        }

        public ImageSource Icon
        {
            get
            {
                return _icon;
            }

            set
            {
                _icon = value;
                RaisePropertyChanged("Icon");
            }
        }

        public string IconSourcePath
        {
            get
            {
                return _iconSourcePath;
            }

            set
            {
                _iconSourcePath = value;
                RaisePropertyChanged("IconSourcePath");
            }
        }

        public Color LabelColor
        {
            get
            {
                return _labelColor;
            }

            set
            {
                _labelColor = value;
                RaisePropertyChanged("LabelColor");
            }
        }

        /// <summary>
        /// Takes one object argument. The action that ChallengeDataSource assigns ignores that
        /// argument, stops the header animation first and then navigates to gameplay.
        /// </summary>
        public Action<object> OnClickAction
        {
            get
            {
                return _onClickAction;
            }

            set
            {
                _onClickAction = value;
                RaisePropertyChanged("OnClickAction");
            }
        }

        /// <summary>
        /// The pin images and IsPinnable are independent; nothing here requires a path when
        /// IsPinnable is true.
        /// </summary>
        public string PinImageSourcePath
        {
            get { return _pinImageSourcePath; }
            set
            {
                _pinImageSourcePath = value;
                RaisePropertyChanged("PinImageSourcePath");
            }
        }

        public string PinImageSmallSourcePath
        {
            get { return _pinImageSmallSourcePath; }
            set
            {
                _pinImageSmallSourcePath = value;
                RaisePropertyChanged("PinImageSmallSourcePath");
            }
        }

        public bool IsPinnable
        {
            get { return _isPinnable; }
            set
            {
                _isPinnable = value;
                RaisePropertyChanged("IsPinnable");
            }
        }
    }
}
