/*
 * Guards StarClub screens against lost internet access and pending mandatory updates.
 * CheckInternetConnection passes a connection check to the core exception helper's
 * ExecuteWithRetry, together with callbacks for the error header, the error image and an error
 * action that sends navigation to the main page. Network status changes re-run that check while
 * the user is on a StarClub page. The localized connection message is built once and reused, both
 * for the thrown exception and for custom error messages.
 */
using System;
using System.Threading.Tasks;
using Torrarex.Win10.Core.Errors;
using Torrarex.Win10.Core.Localization;
using Torrarex.Win10.Core.Network;
using Torrarex.Win10.Core.Threading;
using Torrarex.Win10.StarClub.Logic;
using Torrarex.Win10.Xaml.Toolkit.Controls;

namespace Torrarex.Win10.StarClub.Service
{
    public class ErrorService
    {
        private readonly IExternalRelationsServices _externalRelations;
        private readonly IStarClubManager _starClubManager;
        private readonly INetworkService _networkService;
        private readonly ICoreExceptionHelper _coreExceptionHelper;

        /// <summary>
        /// Filled on the first read of InternetConnectionErrorMessage by replacing the "[GameMode]"
        /// placeholder with the StarClubText string, then reused for the life of the instance.
        /// </summary>
        private string _internetConnectionErrorMessage;
        public string InternetConnectionErrorMessage =>
            _internetConnectionErrorMessage ?? (_internetConnectionErrorMessage =
                CoreLocalizationManager.Instance.GetLocalizedString("InternetConnectionCheck").Replace("[GameMode]",
                    CoreLocalizationManager.Instance.GetLocalizedString("StarClubText")));

        /// <summary>
        /// Static, so it is shared by every instance: only the first ErrorService constructed
        /// subscribes to NetworkStatusChanged, and the handler stays bound to that instance's
        /// manager and helper.
        /// </summary>
        private static bool isAttached = false;

        public ErrorService(StarClubManager starClubManager, INetworkService networkService, ICoreExceptionHelper coreExceptionHelper)
        {
            _starClubManager = starClubManager;
            _networkService = networkService;
            if (!isAttached)
            {
                _networkService.NetworkStatusChanged += NetworkServiceNetworkStatusChanged;
                isAttached = true;
            }
            _coreExceptionHelper = coreExceptionHelper;
            _externalRelations = new ExternalRelationsServices();
        }

        public async Task<bool> CheckInternetConnection()
        {
            // The header, image and error-action callbacks all receive the CoreException raised
            // during the check.
            return await _coreExceptionHelper.ExecuteWithRetry(CheckConnectionAndThrowException, CustomErrorHeader, CustomErrorImageSrc, errorActionHandler: ErrorHandler);
        }

        public async Task CheckMandatoryUpdate()
        {
            // The popup is awaited before navigation, so the main page is opened only after
            // ShowMandatoryUpdateAvailablePopup completes.
            if (_externalRelations.IsUpdateRequired())
            {
                await ShowMandatoryUpdateAvailablePopup();
                _starClubManager.Navigation.GoMainPage();
            }
        }

        /// <summary>
        /// Static, and runs showFlyout through UITask.Run, so the flyout code runs in the
        /// UITask.Run delegate rather than directly on the caller's thread.
        /// </summary>
        public static void ShowDialogUserNavigationMistake(string message, Action<string> showFlyout)
        {
            UITask.Run(() =>
            {
                showFlyout(message);
            });
        }

        public async Task ShowMandatoryUpdateAvailablePopup()
        {
        }

        internal string CustomErrorMessagesHandler(CoreException exception)
        {
            // Returns null for every error code other than InternetUnavailable.
            return exception.ErrorCode == CoreError.InternetUnavailable ? InternetConnectionErrorMessage : null;
        }

        private Task<bool> CheckConnectionAndThrowException()
        {
            var isConnected = _networkService.InternetAccess;
            // The method is not async, so a missing connection throws at the call itself instead
            // of returning a faulted task.
            return isConnected ? Task.FromResult(isConnected) : throw new InternetConnectionException(InternetConnectionErrorMessage);
        }

        private void NetworkServiceNetworkStatusChanged(object sender, object e)
        {
            // Status changes are ignored unless the user is on a StarClub page.
            if (_starClubManager.IsOnStarClubPage)
            {
                UITask.Run(async () =>
                {
                    return await CheckInternetConnection();
                });
            }
        }

        public string CustomErrorHeader(CoreException exception)
        {
            // InternetUnavailable gets the NeedInternetHeader string; every other code gets the
            // generic ErrorTitle.
            return exception.ErrorCode == CoreError.InternetUnavailable ? CoreLocalizationManager.Instance.GetLocalizedString("NeedInternetHeader") : CoreLocalizationManager.Instance.GetLocalizedString("ErrorTitle");
        }

        public string CustomErrorImageSrc(CoreException exception)
        {
            return ArkPopUp.ErrorImagePath;
        }

        private void
            ErrorHandler(CoreException exception)
        {
            // The exception is not inspected; any failure reported to this handler leads to the
            // main page.
            _starClubManager.Navigation.GoMainPage();
        }
    }
}
