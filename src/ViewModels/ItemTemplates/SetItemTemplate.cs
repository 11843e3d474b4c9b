/*
 * Bindable tile state for a set: its State, star and lock icons, completion and progress texts,
 * unlock price and text, and the visibility of crown and update labels. Most setters return early
 * when the value is unchanged, so RaisePropertyChanged runs only on a real change. CanBeOpened is
 * a plain auto-property that raises nothing. The localized stripe and update texts are read once
 * when the instance is built, while the RTL and LTR visibilities are worked out on every read.
 */
using Windows.UI.Xaml;
using Torrarex.Win10.Core.Localization;
using Torrarex.Win10.StarClub.Helpers;

namespace Torrarex.Win10.StarClub.ViewModels.ItemTemplates
{
    public class SetItemTemplate : StarClubTileItem
    {
        /// <summary>
        /// The same State enum that ChallengeDataSource compares against NotCompleted and
        /// Completed.
        /// </summary>
        private State _state;
        private System.Uri _lockerSource;
        private System.Uri _starSource;
        private string _numberComplited;
        private string _packProgress;
        private string _priceToUnlock;
        private string _textToUnlock;
        private bool _isOpen;
        private Visibility _crownVisibility;
        private Visibility _comingSoonVisibility;
        private bool _isNewCollection;
        /// <summary>
        /// Setting State does not touch IsOpen, CrownVisibility or the icons, so callers must set
        /// each of them separately.
        /// </summary>
        public State State
        {
            get
            {
                return _state;
            }
            set
            {
                if (value == _state)
                {
                    return;
                }
                _state = value;
                RaisePropertyChanged("State");
            }
        }
        public System.Uri StarSourceIcon
        {
            get
            {
                return _starSource;
            }

            set
            {
                if (value == _starSource)
                {
                    return;
                }
                _starSource = value;
                RaisePropertyChanged("StarSourceIcon");
            }
        }
        public System.Uri LockerSourceIcon
        {
            get
            {
                return _lockerSource;
            }

            set
            {
                if (value == _lockerSource)
                {
                    return;
                }
                _lockerSource = value;
                RaisePropertyChanged("LockerSourceIcon");
            }
        }
        public string NumberComplited
        {
            get
            {
                return _numberComplited;
            }

            set
            {
                if (value == _numberComplited)
                {
                    return;
                }
                _numberComplited = value;
                RaisePropertyChanged("NumberComplited");
            }
        }
        public string PackProgress
        {
            get
            {
                return _packProgress;
            }

            set
            {
                if (value == _packProgress)
                {
                    return;
                }
                _packProgress = value;
                RaisePropertyChanged("PackProgress");
            }
        }

        public string PriceToUnlock
        {
            get
            {
                return _priceToUnlock;
            }

            set
            {
                // string.Equals(a, b) gives the same ordinal result as == here and treats two
                // nulls as equal, so assigning null to a price that is already null raises
                // nothing.
                if (string.Equals(value, _priceToUnlock))
                {
                    return;
                }
                _priceToUnlock = value;
                RaisePropertyChanged("PriceToUnlock");
            }
        }

        public string TextToUnlock
        {
            get
            {
                return _textToUnlock;
            }

            set
            {
                if (string.Equals(value, _textToUnlock))
                {
                    return;
                }
                _textToUnlock = value;
                RaisePropertyChanged("TextToUnlock");
            }
        }

        public bool IsOpen
        {
            get
            {
                return _isOpen;
            }

            set
            {
                if (value == _isOpen)
                {
                    return;
                }
                _isOpen = value;
                RaisePropertyChanged("IsOpen");
            }
        }

        public Visibility CrownVisibility
        {
            get
            {
                return _crownVisibility;
            }

            set
            {
                if (value == _crownVisibility)
                {
                    return;
                }
                _crownVisibility = value;
                RaisePropertyChanged("CrownVisibility");
            }
        }

        /// <summary>
        /// Unlike the other members, a change to this value after binding does not notify the view.
        /// </summary>
        public bool CanBeOpened { get; set; }

        /// <summary>
        /// Read once per instance at construction, so a later language change does not update it.
        /// </summary>
        public string StripeText { get; } = CoreLocalizationManager.Instance.NewText;
        /// <summary>
        /// Trims the localized "Update" text and puts " \r\b " in place of every inner space. Like
        /// StripeText, it is computed once per instance.
        /// </summary>
        public string ComingSoon { get; private set; } = CoreLocalizationManager.Instance.GetLocalizedString("Update").Trim().Replace(" ", " \r\b ");
        public Visibility ComingSoonVisibility
        {
            get
            {
                return _comingSoonVisibility;
            }

            set
            {
                if (value == _comingSoonVisibility)
                {
                    return;
                }
                _comingSoonVisibility = value;
                RaisePropertyChanged("ComingSoonVisibility");
            }
        }

        public bool IsNewCollection
        {
            get
            {
                return _isNewCollection;
            }

            set
            {
                if (value == _isNewCollection)
                {
                    return;
                }
                _isNewCollection = value;
                RaisePropertyChanged("IsNewCollection");
            }
        }

        public SetItemTemplate(string uniqueId)
            : base(uniqueId)
        { }

        /// <summary>
        /// Uses the fixed id "designMode" when no id is given.
        /// </summary>
        public SetItemTemplate()
            : base("designMode")
        { }

        /// <summary>
        /// Both values are computed on each read from the static IsRightToLeft flag, so exactly one
        /// of the two is Visible. No notification is raised if the flag changes.
        /// </summary>
        public Visibility RtlModeVisibility => LocalizationManagerBase.IsRightToLeft ? Visibility.Visible : Visibility.Collapsed;
        public Visibility LtrModeVisibility => LocalizationManagerBase.IsRightToLeft ? Visibility.Collapsed : Visibility.Visible;
    }
}
