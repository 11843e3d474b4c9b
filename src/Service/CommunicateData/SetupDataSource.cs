/*
 * Holds the app's setup. The constructor fills in defaults for every property; MainPage can be set
 * only there, and the other properties can be changed afterwards.
 */
using System;
using System.Collections.Generic;
using Windows.UI;

namespace Torrarex.Win10.StarClub.Service.CommunicateData
{
    /// <summary>
    /// This class stores the Setup for the App.
    /// </summary>
    public class SetupDataSource
    {
        public Type MainPage { get; private set; }

        public Color BackgroundColor { get; set; }

        public List<ChallengeTransferDataSource> ChallengeTransferDataSources { get; set; }

        public string MainTileImage { get; set; }

        public string PinImageSmallSourcePath { get; set; }

        public string PinImageSourcePath { get; set; }

        public bool IsAnimationEnabled { get; set; }

        public Dictionary<string, string> LocalizationDictionary { get; set; }

        /// <summary>
        /// Initializes the <see cref="SetupDataSource" /> and sets default values.
        /// </summary>
        /// <param name="mainPage">The <see cref="Type" /> of the main page.</param>
        public SetupDataSource(Type mainPage)
        {
            // Alpha is 255, so the default background is fully opaque.
            BackgroundColor = Color.FromArgb(255, 17, 55, 104);
            ChallengeTransferDataSources = new List<ChallengeTransferDataSource>();
            IsAnimationEnabled = true;
            MainPage = mainPage;
            // The ms-appx URIs point to files inside the app package.
            MainTileImage = @"ms-appx:///Torrarex.Win10.StarClub/Assets/main_tile.png";
            PinImageSourcePath = @"ms-appx:///Torrarex.Win10.StarClub/Assets/Pin/270x270.png";
            PinImageSmallSourcePath = @"ms-appx:///Torrarex.Win10.StarClub/Assets/Pin/155x105.png";
            // Starts empty rather than null, so lookups and additions work without a null check.
            LocalizationDictionary = new Dictionary<string, string>();
        }
    }
}
