/*
 * Lists the screens navigation can target: home, a world, a challenge or a pack.
 */
using Torrarex.Win10.StarClub.Helpers;
using Torrarex.Win10.StarClub.Logic;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace Torrarex.Win10.StarClub.Service
{
	public enum NavigationTarget
	{
		Home,
		WorldView,
		ChallengeView,
		PackView
	}
}
