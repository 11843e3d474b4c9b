namespace Torrarex.Win10.StarClub.View.Control
{
    using System;
    using global::Windows.Foundation;
    using global::Windows.UI.Xaml;
    using global::Windows.UI.Xaml.Controls;
    using ViewModels;
    using Logic;
    using Torrarex.Win10.Core.Audio;
    using Torrarex.Win10.StarClub.Controls;

    public sealed partial class HeaderControl : UserControl, IHeaderControl
    {
        HeaderPanelViewModel _model;        
        IStarClubManager       _starClubManager;
        AudioManager         _audioManager;

        public static readonly DependencyProperty HeadderTextProperty =
            DependencyProperty.Register("HeadderText", typeof(string), typeof(HeaderControl), new PropertyMetadata(null));

        /// <summary>
        /// Initializes a new instance of the HeaderControl class.
        /// </summary>
        public HeaderControl()
        {
            // Wired here, since InitializeComponent runs only in Initialize, which the club's
            // screens call once they hear HeaderLoaded.
            this.Loaded += (sender, e) => this.HeaderLoaded?.Invoke(this, e);
        }

        /// <summary>
        /// Raised with the header as sender once it has loaded.
        /// </summary>
        public event RoutedEventHandler HeaderLoaded;

        /// <summary>
        /// The height the header takes on the page.
        /// </summary>
        public double HeaderHeight => this.ActualHeight;

        /// <summary>
        /// Initializes the header
        /// </summary>
        /// <param name="starClubContext">The manager providing the star club data</param>
        /// <param name="audioManager">The manager used to play the header sounds</param>
        public void Initialize(IStarClubManager starClubContext, AudioManager audioManager)
        {
            _starClubManager = starClubContext;
            _audioManager = audioManager;
            _model = new HeaderPanelViewModel(_starClubManager);
            this.DataContext = _model;

            // XAML parts are created only here, so named elements such as Root, ImgStarWorld and
            // StarBurstSprite stay null until Initialize runs.
            InitializeComponent();
            
            // Root gets the same model so its bindings resolve against HeaderPanelViewModel.
            this.Root.DataContext = _model;

            this.StarImage = ImgStarWorld;
        }


        /// <summary>
        /// The action to perform when the back key is pressed
        /// </summary>
        public Action BackAction { get; set; }

        /// <summary>
        /// Get/Set the text for the header
        /// </summary>
        public string HeadderText
        {
            get { return (string)GetValue(HeadderTextProperty); }
            set { SetValue(HeadderTextProperty, value); }
        }
        /// <summary>
        /// Target for our sprite animations
        /// </summary>
        public UIElement StarImage { get; private set; }

        public void IncreaseStarsAnimation()
        {
            // The burst only plays when the model reports a changed received-star count; the count
            // is then synced so the next call does not replay it.
            if (this._model.IsCountStarsReceiveChanged())
            {
                PlayStarsAnimation();

                this._model.UpdateStarsCount();
            }
        }

        public void PlayStarsAnimation()
        {
            this.StarBurstSprite.Visibility = Visibility.Visible;
            StarBurstSprite.Start();
            // The handler is attached on every play and detached when the animation ends, so it
            // fires once per burst.
            StarBurstSprite.AnimationCompleted += StarBurstSpriteAnimationEnd;
            _audioManager.PlaySound(LandingSound);
        }

        public void StopAnimation()
        {
            // Stopping early still syncs the star count, matching what the completed handler does.
            this._model.UpdateStarsCount();
            this.StarBurstSprite.Visibility = Visibility.Collapsed;
        }

        void StarBurstSpriteAnimationEnd(object sender, EventArgs e)
        {
            // Detaching here balances the subscription made in PlayStarsAnimation.
            StarBurstSprite.AnimationCompleted -= StarBurstSpriteAnimationEnd;
            this._model.UpdateStarsCount();
            this.StarBurstSprite.Visibility = Visibility.Collapsed;
        }
    }
}
