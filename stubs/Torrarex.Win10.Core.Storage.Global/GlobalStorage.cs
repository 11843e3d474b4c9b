// Stand-in (a replacement written for this build) for the maker's Core global storage (not to be
// had here): the host's read-only data, kept in a folder as <root>/<group>/<id>/<path>.
using System.IO;
using System.Threading.Tasks;
using Torrarex.Win10.Core.Errors;

namespace Torrarex.Win10.Core.Storage.Global
{
    public enum GlobalDataType
    {
        Worlds,
        World
    }

    public class GlobalStorageException : CoreException
    {
        public GlobalStorageException(string message) : base(message)
        {
        }
    }

    public interface IGlobalStorage
    {
        /// <summary>
        /// Returns the full path of the resource, or throws a CoreException when it is absent.
        /// </summary>
        Task<string> GetResourceReferenceAsync(int groupId, int id, string path);
    }

    public class FolderGlobalStorage : IGlobalStorage
    {
        private readonly string _rootFolder;

        public FolderGlobalStorage(string rootFolder)
        {
            _rootFolder = rootFolder;
        }

        public Task<string> GetResourceReferenceAsync(int groupId, int id, string path)
        {
            var fullPath = Path.GetFullPath(Path.Combine(_rootFolder, groupId.ToString(), id.ToString(), path.Replace('\\', '/')));
            if (!File.Exists(fullPath))
            {
                throw new GlobalStorageException($"Resource {groupId}/{id}/{path} is not in the storage");
            }
            return Task.FromResult(fullPath);
        }
    }
}
