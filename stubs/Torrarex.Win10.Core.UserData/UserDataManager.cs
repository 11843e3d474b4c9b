// Stand-in (a replacement written for this build) for the maker's Core user-data manager (not to be
// had here): the player's data in a local folder, with a second "cloud" copy in another folder for
// the files that a registered flow extension lists.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Torrarex.Win10.Core.UserData.Flow;

namespace Torrarex.Win10.Core.UserData
{
    public interface IUserDataManager
    {
        /// <summary>
        /// Returns null when the file does not exist and no extension lists it.
        /// </summary>
        Task<T> Load<T>(string folder, string fileName) where T : class;
        Task Save<T>(string folder, string fileName, T data);
        void RegisterFlowExtension(IUserDataFlowExtension extension);
    }

    public class FolderUserDataManager : IUserDataManager
    {
        private readonly string _localRoot;
        private readonly string _cloudRoot;
        private readonly List<IUserDataFlowExtension> _extensions = new List<IUserDataFlowExtension>();

        public FolderUserDataManager(string localRoot, string cloudRoot)
        {
            _localRoot = localRoot;
            _cloudRoot = cloudRoot;
        }

        public void RegisterFlowExtension(IUserDataFlowExtension extension)
        {
            _extensions.Add(extension);
        }

        /// <summary>
        /// For a flow file the local and the cloud copies are merged by the extension (a missing
        /// copy is a new empty object of the listed type) and PostMerge runs on the result.
        /// </summary>
        public async Task<T> Load<T>(string folder, string fileName) where T : class
        {
            var (extension, description) = FindFlow(folder, fileName);
            if (extension == null)
            {
                return (T)Read(typeof(T), _localRoot, folder, fileName);
            }

            var local = Read(description.DataType, _localRoot, folder, fileName) ?? Activator.CreateInstance(description.DataType);
            var cloud = Read(description.DataType, _cloudRoot, folder, fileName) ?? Activator.CreateInstance(description.DataType);
            var merged = await extension.Merge(cloud, local, MergeActionTarget.Local);
            extension.PostMerge(merged, MergeActionTarget.Local);
            return (T)merged;
        }

        /// <summary>
        /// A flow file is written to both copies, any other file to the local one.
        /// </summary>
        public Task Save<T>(string folder, string fileName, T data)
        {
            Write(_localRoot, folder, fileName, data);
            if (FindFlow(folder, fileName).Extension != null)
            {
                Write(_cloudRoot, folder, fileName, data);
            }
            return Task.CompletedTask;
        }

        private (IUserDataFlowExtension Extension, FlowFileDescription Description) FindFlow(string folder, string fileName)
        {
            foreach (var extension in _extensions)
            {
                var description = extension.GetFiles().FirstOrDefault(f => f.Folder == folder && f.FileName == fileName);
                if (description != null)
                {
                    return (extension, description);
                }
            }
            return (null, null);
        }

        private static object Read(Type type, string root, string folder, string fileName)
        {
            var path = Path.Combine(root, folder, fileName);
            if (!File.Exists(path))
            {
                return null;
            }
            using (var stream = File.OpenRead(path))
            {
                return new DataContractSerializer(type).ReadObject(stream);
            }
        }

        private static void Write<T>(string root, string folder, string fileName, T data)
        {
            var directory = Path.Combine(root, folder);
            Directory.CreateDirectory(directory);
            using (var stream = File.Create(Path.Combine(directory, fileName)))
            {
                new DataContractSerializer(typeof(T)).WriteObject(stream, data);
            }
        }
    }
}
