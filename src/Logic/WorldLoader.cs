/*
 * Loads one world's data by id and key, then checks it in two passes. Validate runs the base
 * checks, then the world's critical properties and the presence of packs, and throws on failure.
 * ValidateNotCritical returns the first problem it finds among the packs and their challenges as
 * an exception instead of throwing it.
 */
using System;
using System.Threading.Tasks;
using Torrarex.Win10.Core.Errors;
using Torrarex.Win10.Core.Storage.Global;
using Torrarex.Win10.StarClub.Models;
using Torrarex.Win10.StarClub.Service;

namespace Torrarex.Win10.StarClub.Logic
{
    public class WorldLoader : BaseLoader<World>
    {
        protected override GlobalDataType DataType => GlobalDataType.World;
        
        public WorldLoader(IGlobalStorage globalStorage, ICoreExceptionHelper coreExceptionHelper, ErrorService errorService) 
            : base(globalStorage, coreExceptionHelper, errorService)
        {
        }

        public async Task<World> LoadAndValidateAsync(int id, string key, bool silent, Action<CoreException> failedCallback)
        {
            return await LoadAndValidateWithErrorServiceAsync(id, key, silent, failedCallback);
        }

        protected override void Validate(World data)
        {
            base.Validate(data);

            var exception = ValidateCriticalProperties(data, "World", "WorldId", data.Id);
            if (exception != null)
            {
                throw exception;
            }

            // ValidateNotCritical loops over Packs without a null check of its own.
            if (data.Packs == null)
            {
                ThrowException("Packs are missing");
            }
        }

        protected override GlobalStorageException ValidateNotCritical(World data)
        {
            // Any problem from the base checks is returned before any pack is examined.
            var exception = base.ValidateNotCritical(data);
            if (exception != null)
            {
                return exception;
            }

            foreach (var pack in data.Packs)
            {
                exception = ValidateProperties(pack, "Pack", "PackId", pack.Id);
                if (exception != null)
                {
                    return exception;
                }

                // A pack's challenges are checked only after the pack itself passes. The scan
                // stops at the first failure, so problems in later packs or challenges are not
                // reported.
                foreach (var challenge in pack.PMChallenges)
                {
                    exception = ValidateProperties(challenge, "Challenge", "ChallengeId", challenge.Id);
                    if (exception != null)
                    {
                        return exception;
                    }
                }
            }

            return null;
        }
    }
}
