// Stand-in (a replacement written for this build) for the maker's Core user-data flow contract (not
// to be had here): an extension lists its files and merges their local and cloud copies.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torrarex.Win10.Core.UserData.Flow
{
    public enum MergeOptions
    {
        /// <summary>
        /// Neither copy wins outright: the extension merges both.
        /// </summary>
        PreserveBoth
    }

    /// <summary>
    /// Where the merged result goes.
    /// </summary>
    public enum MergeActionTarget
    {
        Local
    }

    public class FlowFileDescription
    {
        public string Folder { get; }
        public string FileName { get; }
        public Type DataType { get; }

        public FlowFileDescription(string folder, string fileName, Type dataType)
        {
            Folder = folder;
            FileName = fileName;
            DataType = dataType;
        }
    }

    public interface IUserDataFlowExtension
    {
        MergeOptions MergeOptions { get; }
        List<FlowFileDescription> GetFiles();
        Task<object> Merge(object cloud, object local, MergeActionTarget target);
        void PostMerge(object data, MergeActionTarget target);
    }
}
