/*
 * Holds the bindable state of a tile on top of StarClubTileItem: a background Uri, progress and
 * collection texts, and the visibility of a new-puzzle sticker. Each setter returns early when the
 * new value equals the stored one, so RaisePropertyChanged is called only on a real change. The
 * sticker text is a static property that is rebuilt from localized strings on every read.
 */
using System;
using System.Globalization;
using Windows.UI.Xaml;
using Torrarex.Win10.Core.Localization;
using Torrarex.Win10.StarClub.ViewModels.ItemTemplates;

namespace Torrarex.Win10.StarClub.ViewModels.DataSource
{
    public class MainTileItem : StarClubTileItem
    {
        private Uri _backgroundSourceUri;
        private string _userProgress;
        private string _userPackProgress;
        private Visibility _newPuzzleAvaiableVisible;
        private string _userCollections;

        public Uri BackgroundSourceUri
        {
            get
            {
                return _backgroundSourceUri;
            }

            set
            {
                // Uri overloads ==, so two Uri objects with the same address count as equal and
                // raise no notification.
                if (value == _backgroundSourceUri)
                {
                    return;
                }
                _backgroundSourceUri = value;
                RaisePropertyChanged("BackgroundSourceUri");
            }
        }
        public string UserProgress
        {
            get
            {
                return _userProgress;
            }

            set
            {
                if (value == _userProgress)
                {
                    return;
                }
                _userProgress = value;
                RaisePropertyChanged("UserProgress");
            }
        }
        public string UserPackProgress
        {
            get
            {
                return _userPackProgress;
            }

            set
            {
                if (value == _userPackProgress)
                {
                    return;
                }
                _userPackProgress = value;
                RaisePropertyChanged("UserPackProgress");
            }
        }
        public Visibility NewPuzzleAvaiableVisible
        {
            get { return _newPuzzleAvaiableVisible; }
            set
            {
                if (value == _newPuzzleAvaiableVisible)
                {
                    return;
                }
                _newPuzzleAvaiableVisible = value;
                RaisePropertyChanged("NewPuzzleAvaiableVisible");
            }
        }

        /// <summary>
        /// Because it is rebuilt on each read, it follows the current localization. Being static,
        /// it has no change notification.
        /// </summary>
        public static string NewPuzzleAvaiableText
        {
            get
            {
                // Puts the lowercased "CollectionDataSet" text into the "[CollectionDatSet]"
                // placeholder of "TileSticker". If those read "New [CollectionDatSet]" and
                // "Puzzles", the result is "New puzzles".
                var result = CoreLocalizationManager.Instance.GetLocalizedString("TileSticker").Replace("[CollectionDatSet]", CoreLocalizationManager.Instance.GetLocalizedString("CollectionDataSet").ToLower());
                // The text is uppercased for every culture except Dutch ("nl"), so the example
                // becomes "NEW PUZZLES". ToLower and ToUpper both follow the current culture.
                if (CultureInfo.CurrentCulture.TwoLetterISOLanguageName != "nl") result = result.ToUpper();
                return result;
            }
        }


        public string UserCollections
        {
            get
            {
                return _userCollections;
            }

            set
            {
                if (value == _userCollections)
                {
                    return;
                }
                _userCollections = value;
                RaisePropertyChanged("UserCollections");
            }
        }

        public MainTileItem(string uniqueId) : base(uniqueId)
        {
            // Sets the field rather than the property, so the sticker starts hidden without
            // raising a change notification.
            _newPuzzleAvaiableVisible = Visibility.Collapsed;
        }
    }
}
