// Stand-in (a replacement written for this build) for the maker's Core retry helper (not to be had
// here): runs an action and, on a CoreException, asks the host's dialog whether to try again.
using System;
using System.Threading.Tasks;

namespace Torrarex.Win10.Core.Errors
{
    public interface ICoreExceptionHelper
    {
        Task<T> ExecuteWithRetry<T>(Func<Task<T>> action,
                                    Func<CoreException, string> headerHandler = null,
                                    Func<CoreException, string> imageHandler = null,
                                    Func<CoreException, bool> canRetryHandler = null,
                                    Action<CoreException> retryHandler = null,
                                    Func<CoreException, string> messageHandler = null,
                                    Action<CoreException> errorActionHandler = null);
    }

    public class CoreExceptionHelper : ICoreExceptionHelper
    {
        private readonly Func<string, string, string, Task<bool>> _retryDialog;

        /// <param name="retryDialog">The host's dialog: told the header, the message and the image,
        /// it answers true when the player wants to try again.</param>
        public CoreExceptionHelper(Func<string, string, string, Task<bool>> retryDialog)
        {
            _retryDialog = retryDialog;
        }

        /// <summary>
        /// Returns the action's result; when the player declines a retry (or the error cannot be
        /// retried), the error action runs and the default value is returned.
        /// </summary>
        public async Task<T> ExecuteWithRetry<T>(Func<Task<T>> action,
                                                 Func<CoreException, string> headerHandler = null,
                                                 Func<CoreException, string> imageHandler = null,
                                                 Func<CoreException, bool> canRetryHandler = null,
                                                 Action<CoreException> retryHandler = null,
                                                 Func<CoreException, string> messageHandler = null,
                                                 Action<CoreException> errorActionHandler = null)
        {
            while (true)
            {
                CoreException error;
                try
                {
                    return await action();
                }
                catch (CoreException exception)
                {
                    error = exception;
                }

                var message = messageHandler?.Invoke(error) ?? error.Message;
                if ((canRetryHandler?.Invoke(error) ?? true) &&
                    await _retryDialog(headerHandler?.Invoke(error), message, imageHandler?.Invoke(error)))
                {
                    retryHandler?.Invoke(error);
                    continue;
                }

                errorActionHandler?.Invoke(error);
                return default(T);
            }
        }
    }
}
