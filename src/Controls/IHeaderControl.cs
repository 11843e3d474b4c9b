/*
 * Declares what a header control exposes: its height and a routed notification when it has loaded.
 */
using Windows.UI.Xaml;

namespace Torrarex.Win10.StarClub.Controls
{
	public interface IHeaderControl
	{
		double HeaderHeight { get; }
		event RoutedEventHandler HeaderLoaded;
	}
}
