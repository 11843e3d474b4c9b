/*
 * Shows a challenge's difficulty as a translated title and a row of star images, reading the level
 * from a ChallengeTileItemTemplate data context. Stars are built when the control loads and
 * removed when it unloads. The strip collapses when the level is zero or below.
 */
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Imaging;
using Torrarex.Win10.StarClub.Helpers;
using Torrarex.Win10.StarClub.ViewModels.ItemTemplates;

namespace Torrarex.Win10.StarClub.View.Control
{
    public sealed partial class ChallengeDifficultyStrip
    {
        private const int StarWidth = 26;
        private const int StarHeight = 26;

        public string DifficultyTitle => DifficultyTranslator.TranslateDifficulty(Difficulty);

        public Visibility Visible => Difficulty <= 0 ? Visibility.Collapsed : Visibility.Visible;

        /// <summary>
        /// Recomputed on every read. Any other DataContext, including null, falls back to
        /// DifficultyTranslator.DefaultDifficulty.
        /// </summary>
        private int Difficulty => DataContext is ChallengeTileItemTemplate ? (DataContext as ChallengeTileItemTemplate).Difficulty : DifficultyTranslator.DefaultDifficulty;

        private readonly Uri _starImagePath = new Uri("ms-appx:///Torrarex.Win10.StarClub/Assets/difficultyStar.png");

        public ChallengeDifficultyStrip()
        {
            InitializeComponent();
        }

        public void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // One BitmapImage is shared by all stars instead of one per star. For example,
            // Difficulty 3 adds three 26x26 images, each with a 2-pixel left margin, which makes a
            // row 84 pixels wide. A level of 0 or below adds nothing.
            var image = new BitmapImage(_starImagePath);
            // Stars are appended here and cleared in OnUnloaded, so a strip loaded again shows one
            // row.
            for (var i = 0; i < Difficulty; i++)
            {
                var starControl = new Image
                                  {
                                      Source = image,
                                      VerticalAlignment = VerticalAlignment.Center,
                                      HorizontalAlignment = HorizontalAlignment.Center,
                                      Width = StarWidth,
                                      Height = StarHeight,
                                      Margin = new Thickness(2, 0, 0, 0)
                                  };

                spStars.Children.Add(starControl);
            }
        }

        public void OnUnloaded(object sender, RoutedEventArgs routedEventArgs)
        {
            spStars.Children.Clear();
        }
    }
}
