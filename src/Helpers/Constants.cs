/*
 * Holds shared file names, extensions and folder names as internal static readonly strings, so
 * only code in this assembly can read them.
 */
namespace Torrarex.Win10.StarClub.Helpers
{
    static class Constants
    {
        internal static readonly string WorldsArchiveExtention = ".zip";
        internal static readonly string JsFileExtention = ".js";
        internal static readonly string DiskCacheFolder = "DiskCache";
        /// <summary>
        /// WorldFolder and WorldDataFile have the same value, "Worlds".
        /// </summary>
        internal static readonly string WorldFolder = "Worlds";
        internal static readonly string WorldDataFile = "Worlds";
        internal static readonly string UserProgressFilename = "PMUserProgress";
        internal static readonly string ArkArchiveExtention = ".bin";
        /// <summary>
        /// Unlike UserProgressFilename, this name already ends with its ".bin" extension.
        /// </summary>
        internal static readonly string LastPageFilename = "PuzzleModeSettings.bin";
        internal static readonly string StorageFolderFormat = "StarClub";
    }
}
