/*
 * Chooses whether the preloader's background is transparent or opaque, the two values being
 * Transparent and Opaque.
 */
using Torrarex.Win10.StarClub.Helpers;
using Torrarex.Win10.StarClub.Logic;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Torrarex.Win10.Core.Localization;
using Torrarex.Win10.Core.Mvvm.Commands;
using Torrarex.Win10.Core.Popup.Base;
using Torrarex.Win10.Core.Utils;
using Windows.UI.Xaml;

namespace Torrarex.Win10.StarClub.Service
{
	public enum PreloaderBg
	{
		Transparent,
		Opaque
	}
}
