/*
 * Supplies StarClub views on top of the challenge view contract: the first-use popup with its
 * closed event, a preloader with a given background and its hiding, an error view with a retry
 * command, a coming-soon preview and arbitrary popups.
 */
using Torrarex.Win10.Xaml.Toolkit.Popup;
using System;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace Torrarex.Win10.StarClub.Service
{
	/// <summary>
	/// Provides access to StarClub view
	/// </summary>
	public interface IStarClubViewProvider : IChallengeViewProvider
	{
		event EventHandler FuePopupClosed;
		UserControl GetFueControl(string message, string image);
		UserControl GetPreloaderControl(SolidColorBrush bgColor);
		void HidePreloaderControl();
		UserControl GetErrorControl(string message, Core.Mvvm.Commands.RelayCommand tryAgainCommand);
		void ShowPreviewPopupComingSoon();
		void ShowPopup(Core.Popup.Base.PopupBase popup);
	}
}
