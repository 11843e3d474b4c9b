// Stand-in (a replacement written for this build) for the maker's Core validating loader (not to be
// had here): finds a JSON file through the global storage, reads it and validates it.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using Torrarex.Win10.Core.Errors;
using Torrarex.Win10.Core.Utils;

namespace Torrarex.Win10.Core.Storage.Global
{
    public abstract class ValidatingLoader<T> where T : class
    {
        private readonly IGlobalStorage _globalStorage;
        private readonly ICoreExceptionHelper _coreExceptionHelper;

        protected abstract int GroupId { get; }

        protected abstract GlobalDataType DataType { get; }

        protected ValidatingLoader(IGlobalStorage globalStorage, ICoreExceptionHelper coreExceptionHelper)
        {
            _globalStorage = globalStorage;
            _coreExceptionHelper = coreExceptionHelper;
        }

        /// <summary>
        /// Not silent, the load runs through the retry helper, whose dialog uses the three handlers
        /// and which calls failedCallback when the player gives up; silent, a failure calls
        /// failedCallback at once. A failed load returns null.
        /// </summary>
        protected async Task<T> LoadAndValidateWithHandlingAsync(int id, string path, bool silent,
                                                                 Action<CoreException> failedCallback,
                                                                 Func<CoreException, string> messageHandler,
                                                                 Func<CoreException, string> headerHandler,
                                                                 Func<CoreException, string> imageHandler)
        {
            if (!silent)
            {
                return await _coreExceptionHelper.ExecuteWithRetry(() => LoadAndValidateAsync(id, path),
                    headerHandler, imageHandler, null, null, messageHandler, failedCallback);
            }

            try
            {
                return await LoadAndValidateAsync(id, path);
            }
            catch (CoreException exception)
            {
                failedCallback?.Invoke(exception);
                return null;
            }
        }

        /// <summary>
        /// Throws on a critical fault.
        /// </summary>
        protected virtual void Validate(T data)
        {
            if (data == null)
            {
                ThrowException($"{DataType} data is missing");
            }
        }

        /// <summary>
        /// Returns a problem that does not stop the load, or null.
        /// </summary>
        protected virtual GlobalStorageException ValidateNotCritical(T data)
        {
            return null;
        }

        protected GlobalStorageException ValidateCriticalProperties(IValidateProperties entity, string entityName, string idName, object id)
        {
            return MissingPropertiesException(entity, entityName, idName, id, true);
        }

        protected GlobalStorageException ValidateProperties(IValidateProperties entity, string entityName, string idName, object id)
        {
            return MissingPropertiesException(entity, entityName, idName, id, false);
        }

        protected void ThrowException(string message)
        {
            throw new GlobalStorageException(message);
        }

        private static GlobalStorageException MissingPropertiesException(IValidateProperties entity, string entityName, string idName, object id, bool criticalOnly)
        {
            var missing = entity.Validator.GetMissingProperties(criticalOnly).ToList();
            return missing.Count == 0
                ? null
                : new GlobalStorageException($"{entityName} ({idName} {id}) misses {string.Join(", ", missing)}");
        }

        private async Task<T> LoadAndValidateAsync(int id, string path)
        {
            var file = await _globalStorage.GetResourceReferenceAsync(GroupId, id, path);
            T data;
            try
            {
                using (var stream = File.OpenRead(file))
                {
                    data = (T)new DataContractJsonSerializer(typeof(T)).ReadObject(stream);
                }
            }
            catch (Exception exception) when (exception is SerializationException || exception is IOException)
            {
                throw new GlobalStorageException($"{DataType} data in {path} cannot be read: {exception.Message}");
            }

            Validate(data);
            var problem = ValidateNotCritical(data);
            if (problem != null)
            {
                Trace.WriteLine($"{DataType} data in {path}: {problem.Message}");
            }
            return data;
        }
    }
}
