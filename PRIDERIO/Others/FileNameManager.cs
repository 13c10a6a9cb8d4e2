using System.IO;
using System.Linq;

namespace PRIDERIO.Others
{
    /// <summary>
    /// Splits a full path on backslashes only, so it expects Windows-style paths.
    /// </summary>
    internal class FileNameManager
    {
        private string filePath;
        private string fileName;

        /// <summary>
        /// Constructor for FileNameManager.
        /// </summary>
        public FileNameManager(string fileFullPath)
        {
            if (string.IsNullOrWhiteSpace(fileFullPath))
            {
                // Whitespace-only input also counts as empty.
                throw new FileNotFoundException("Empty file path");
            }

            //to receive a fileName in string array
            string[] splitWords = fileFullPath.Split(new char[] { '\\' }, System.StringSplitOptions.RemoveEmptyEntries);
            // With empty entries removed, a trailing backslash is ignored: "C:\a\b\" gives "b".
            fileName = splitWords.Last();

            //to receive a filePath
            filePath = fileFullPath;
        }

        public string GetFileFullPath()
        {
            return filePath;
        }

        /// <summary>
        /// Get the file name with its extension.
        /// </summary>
        public string GetFileName()
        {
            return fileName;
        }

        /// <summary>
        /// Get the full path with a new extension.
        /// </summary>
        public string GetFileFullPathWithNewExtension(string newExtension)
        {
            // Only the part before the first dot is kept: "a.b.txt" with ".csv" becomes "a.csv".
            string newFileNameWithNewExtension = fileName.Split('.')[0] + newExtension;
            // Rejoining with single backslashes drops empty segments, so a leading "\\" or
            // repeated separators are not kept.
            string[] filePaths = filePath.Split(new char[] { '\\' },System.StringSplitOptions.RemoveEmptyEntries);
            filePaths[filePaths.Length - 1] = newFileNameWithNewExtension;
            return string.Join(@"\",filePaths);
        }
    }
}
