/*
 * Loads the list of worlds for the fixed main world id under the key "Worlds", which gives the
 * path Worlds\Worlds.js. Validate throws when the list is absent, and ValidateNotCritical returns
 * the first world whose properties fail.
 */
using System;
using System.Threading.Tasks;
using Torrarex.Win10.Core.Errors;
using Torrarex.Win10.Core.Storage.Global;
using Torrarex.Win10.StarClub.Models;
using Torrarex.Win10.StarClub.Service;

namespace Torrarex.Win10.StarClub.Logic
{
    public class WorldsLoader : BaseLoader<Worlds>
    {
        protected override GlobalDataType DataType => GlobalDataType.Worlds;
        
        public WorldsLoader(IGlobalStorage globalStorage, ICoreExceptionHelper coreExceptionHelper, ErrorService errorService) 
            : base(globalStorage, coreExceptionHelper, errorService)
        {
        }

        public async Task<Worlds> LoadAndValidateAsync(bool silent, Action<CoreException> failedCallback)
        {
            return await LoadAndValidateWithErrorServiceAsync(StarClubManager.SCMainWorldId, "Worlds", silent, failedCallback);
        }

        protected override void Validate(Worlds data)
        {
            base.Validate(data);

            // WorldsList only filters entries, so null here means the stored list itself is null,
            // not that every world was filtered out.
            if (data.WorldsList == null)
            {
                ThrowException("World list is missing");
            }
        }

        protected override GlobalStorageException ValidateNotCritical(Worlds data)
        {
            var exception = base.ValidateNotCritical(data);
            if (exception != null)
            {
                return exception;
            }

            // Only worlds whose validator reports valid are iterated, because WorldsList drops the
            // rest.
            foreach (var world in data.WorldsList)
            {
                exception = ValidateProperties(world, "World", "WorldId", world.Id);

                if (exception != null)
                {
                    return exception;
                }
            }

            return null;
        }
    }
}
