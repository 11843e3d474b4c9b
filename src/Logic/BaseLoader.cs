/*
 * Gives the group-data loaders a shared base: the group id is fixed to StarClubManager.SCGroup,
 * and each load goes through the inherited LoadAndValidateWithHandlingAsync with the error
 * service's custom message handler, header and image source attached.
 */
using System;
using System.Threading.Tasks;
using Torrarex.Win10.Core.Errors;
using Torrarex.Win10.Core.Storage.Global;
using Torrarex.Win10.StarClub.Service;

namespace Torrarex.Win10.StarClub.Logic
{
    public abstract class BaseLoader<T> : ValidatingLoader<T> where T : class
    {
        private readonly ErrorService _errorService;

        protected override int GroupId => StarClubManager.SCGroup;

        public BaseLoader(IGlobalStorage globalStorage, ICoreExceptionHelper coreExceptionHelper, ErrorService errorService) : base(globalStorage, coreExceptionHelper)
        {
            _errorService = errorService;
        }

        protected async Task<T> LoadAndValidateWithErrorServiceAsync(int id, string key, bool silent, Action<CoreException> failedCallback)
        {
            return await LoadAndValidateWithHandlingAsync(
                id, 
                $@"{key}\{key}.js",
                silent, 
                failedCallback, 
                _errorService.CustomErrorMessagesHandler, 
                _errorService.CustomErrorHeader, 
                _errorService.CustomErrorImageSrc);
        }
    }
}
