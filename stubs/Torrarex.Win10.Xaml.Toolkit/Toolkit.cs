// Stand-ins for the maker's Xaml.Toolkit types that the library's compiled code uses: view types,
// no rendering here.
using Windows.UI.Xaml.Controls;

namespace Torrarex.Win10.Xaml.Toolkit.Popup
{
    /// <summary>
    /// The host's provider of the views that a game mode shows.
    /// </summary>
    public interface IChallengeViewProvider
    {
    }
}

namespace Torrarex.Win10.Xaml.Toolkit.Controls
{
    public class ArkPopUp : UserControl
    {
        public static string ErrorImagePath => "ms-appx:///Torrarex.Win10.Xaml.Toolkit/Assets/error.png";
    }
}
