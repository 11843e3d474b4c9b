using Torrarex.Win10.Core.Extensions;
using Torrarex.Win10.Utils.Logging;
using Torrarex.Win10.Core.Popup.Helpers;
using Torrarex.Win10.StarClub.Views;
using Torrarex.Win10.StarClub.Helpers;
using Torrarex.Win10.StarClub.Logic;
using Windows.UI.Popups;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.ApplicationModel.Core;
using Torrarex.Win10.Core.Localization;
using Torrarex.Win10.Core.Mvvm.Commands;
using Torrarex.Win10.Core.Popup.Base;
using Torrarex.Win10.Core.Utils;
using Torrarex.Win10.StarClub.Controls;
using Torrarex.Win10.Utils.Popup;
using Torrarex.Win10.Xaml.Toolkit.Popup.FuncBased;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media.Imaging;

namespace Torrarex.Win10.StarClub.Service
{
	/// <summary>
	/// Background choice for the preloader.
	/// </summary>
	public enum PreloaderBg
	{
		/// <summary>
		/// Transparent lets the page behind stay visible; Opaque covers it.
		/// </summary>
		Transparent,
		Opaque
	}
}
