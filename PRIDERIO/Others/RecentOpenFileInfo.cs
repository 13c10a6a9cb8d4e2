/*
 * One recent-file entry that ConfigSaver stores as JSON. Only FilePath is written.
 */
using System;
using System.Linq;
using Newtonsoft.Json;

namespace PRIDERIO.Others
{
    [Serializable]
    public class RecentOpenFileInfo
    {
        public RecentOpenFileInfo()
        {

        }

        public RecentOpenFileInfo(string filepath)
        {
            FilePath = filepath;
        }
        public string FilePath { get; set; }

        /// <summary>
        /// Derived from FilePath by splitting on backslashes and taking the last piece, so
        /// C:\proj\a.prj gives a.prj. RemoveEmptyEntries skips a trailing backslash. A null, empty
        /// or all-backslash path throws.
        /// </summary>
        [JsonIgnore]
        public string FileName
        {
            get
            {
                return FilePath.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries).Last();
            }
        }
    }

}
