/*
 * Drives the Star Club collections screen, one grouped list of world tiles. InitializeAsync loads
 * world settings and sends the user to the main page when there are no worlds. Otherwise it
 * switches the manager into puzzle mode, builds and awaits a WorldDataSource, and wraps its groups
 * in a grouped CollectionViewSource before setting the header, color and first-use messages.
 * DropStripe clears the new flag of one collection tile and hands its id to the stripe provider.
 * Update and Cleanup work on the same Model.
 */
using System.Linq;
using System.Threading.Tasks;
using Torrarex.Win10.Core.Audio;
using Torrarex.Win10.Core.Input;
using Torrarex.Win10.Core.Localization;
using Torrarex.Win10.Core.Navigation;
using Torrarex.Win10.StarClub.Service;
using Torrarex.Win10.StarClub.ViewModels.DataSource;
using Torrarex.Win10.StarClub.ViewModels.ItemTemplates;
using Windows.UI.Xaml.Data;
using Torrarex.Win10.StarClub.Logic;
using Windows.UI.Xaml;
using System;

namespace Torrarex.Win10.StarClub.ViewModels
{
    /// <summary>
    /// With it View Model base class you can work with data source
    /// </summary>
    public class StartClubCollectionsControlViewModel : CollectionViewModelBase
    {
        #region Fields

        /// <summary>
        /// Shared with the WorldDataSource built in InitializeAsync and used again by DropStripe.
        /// </summary>
        private readonly IStarClubCollectionStripeProvider _stripeProvider;

        private CollectionViewSource _itemsDataSource;

        #endregion

        #region Properties

        public IStarClubManager StarClubManager { get; private set; }

        /// <summary>
        /// Data source wit data model
        /// </summary>
        public CollectionViewSource ItemsDataSource
        {
            get { return _itemsDataSource; }
            set
            {
                _itemsDataSource = value;
                RaisePropertyChanged(nameof(ItemsDataSource));
            }
        }

        #endregion

        #region Constructors

        public StartClubCollectionsControlViewModel(IStarClubManager context,
                                                    INavigationManager navigationManager, 
                                                    IStarClubCollectionStripeProvider stripeProvider,
                                                    AudioManager audioManager,
                                                    KeyboardProcessor keyboardProcessor) : base(navigationManager, keyboardProcessor)
        {
            _stripeProvider = stripeProvider;
            StarClubManager = context;
            AudioManager = audioManager;
        }

        #endregion

        #region Public methods
        /// <summary>
        /// When state updated update the state on collection
        /// </summary>
        public void Update()
        {
            ((WorldDataSource)Model).SetCrownComplete();
        }
        public async Task InitializeAsync()
        {
            await StarClubManager.WorldsSettingsService.LoadWorldsSettings(false);
            if (!StarClubManager.WorldsSettingsService.WorldsSettings.WorldsList.Any())
            {
                StarClubManager.Navigation.GoMainPage();
                return;
            }

            await StarClubManager.ComeToPuzzleMode();
            if (StarClubManager.Navigation.IsErrorAndExitMainMenu || StarClubManager == null)
            {
                return;
            }
            var dataSource = new WorldDataSource(StarClubManager, _stripeProvider, AudioManager);
            await dataSource.Init();
            // Assigned only after Init completes, so Model never points to a half-filled source.
            Model = dataSource;

            // Set through the field, not the property, so no ItemsDataSource change notification
            // is raised here. Each group's Items property supplies the inner items.
            _itemsDataSource = new CollectionViewSource()
            {
                Source = Model.ItemGroups,
                IsSourceGrouped = true,
                ItemsPath = new PropertyPath("Items"),
            };

            BackgroundColor = StarClubManager.DataSource.BackgroundColor;
            Header = CoreLocalizationManager.Instance.StarClubTitleText;
            ImageVisibility = Visibility.Collapsed;

            FueService.TryShowFirstEnterMessage();
            FueService.TryShowUnlockingWorldMessage();
        }

        public Task CleanupAsync()
        {
            // Nothing is released asynchronously; returns an already completed task.
            return Task.FromResult(false);
        }

        #endregion
        #region Overrides of BaseNotify

        public override void Cleanup()
        {
#pragma warning disable 618
            // Null-conditional, so cleanup also works when InitializeAsync returned before a data
            // source was built.
            Model?.ItemGroups?.Clear();
#pragma warning restore 618
            _itemsDataSource = null;
            base.Cleanup();
        }
        #endregion

        public void DropStripe(string collectionId)
        {
            foreach (var x in Model.ItemGroups)
            {
                // An item that is not a SetItemTemplate counts as not found, and the search goes
                // on in the next group.
                var tile = x.Items.FirstOrDefault(model => string.Equals(collectionId, model.UniqueId)) as SetItemTemplate;
                if (tile != null)
                {
                    if (!tile.IsNewCollection)
                    {
                        // A tile already marked as not new stops the search, so a stripe is
                        // dropped only for a tile still flagged as new.
                        break;
                    }
                    tile.IsNewCollection = false;
                    _stripeProvider.DropStripe(tile.UniqueId);
                    return;
                }
            }
        }

        protected override void GoBack()
        {
            // Plays the click sound before navigating back to the manager's main page type.
            AudioManager.PlaySound(CommonSounds.ButtonClick);
            NavigationManager.GoBack(StarClubManager.MainPageType);
        }


    }
}
