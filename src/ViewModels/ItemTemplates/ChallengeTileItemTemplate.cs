/*
 * Tile view model for one challenge, adding its key, difficulty, ribbon visibility and an
 * animation flag to the shared tile item. The two bindable setters return early on an unchanged
 * value, so bindings see PropertyChanged only on a real change.
 */
using Windows.UI.Xaml;

namespace Torrarex.Win10.StarClub.ViewModels.ItemTemplates
{
    public class ChallengeTileItemTemplate : StarClubTileItem
    {
        #region Fields

        /// <summary>
        /// The ribbon starts collapsed until a caller sets it visible.
        /// </summary>
        private Visibility _ribbonVisibility = Visibility.Collapsed;

        private bool _isAnimated;

        #endregion

        #region Properties

        public string Key { get; set; }

        /// <summary>
        /// Challenge's difficulty
        /// </summary>
        public int Difficulty { get; set; }

        public Visibility RibbonVisibility
        {
            get
            {
                return _ribbonVisibility;
            }
            set
            {
                if (value == _ribbonVisibility)
                {
                    return;
                }
                _ribbonVisibility = value;
                RaisePropertyChanged(nameof(RibbonVisibility));
            }
        }

        public bool IsAnimated
        {
            get
            {
                return _isAnimated;
            }
            set
            {
                if (value == _isAnimated)
                {
                    return;
                }
                _isAnimated = value;
                RaisePropertyChanged(nameof(IsAnimated));
            }
        }
        #endregion

        #region Constructors

        public ChallengeTileItemTemplate(string uniqueId) : base(uniqueId)
        {
        }

        
        #endregion
    }
}
