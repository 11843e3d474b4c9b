// Stand-in for the maker's Core popup base: a view type, no rendering here.
using Windows.UI.Xaml.Controls;

namespace Torrarex.Win10.Core.Popup.Base
{
    public class PopupBase : UserControl
    {
    }
}
