/*
 * Immutable pair of a FileAction and a path. A null path is stored as an empty string, so FilePath
 * is never null.
 */
namespace PRIDERIO.Others
{
    public class FileActionInfo
    {
        public FileActionInfo(FileAction fileActionType, string filePath = null)
        {
            Type = fileActionType;
            FilePath = filePath ?? string.Empty;
        }
        public FileAction Type { get; private set; }

        public string FilePath { get; private set; }
    }
}
