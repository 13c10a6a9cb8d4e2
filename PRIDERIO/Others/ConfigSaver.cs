/*
 * Writes the recent-files list as JSON to the path given at construction, in the format
 * ConfigLoader reads.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace PRIDERIO.Others
{
    public class ConfigSaver
    {
        public ConfigSaver(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                throw new FileNotFoundException("Empty file path");
            }
            _path = filePath;
        }

        public void Save(List<RecentOpenFileInfo> recentOpenFiles)
        {
            // FileMode.Create truncates any earlier file, so each save replaces the whole list. A
            // null list is written as JSON null, which ConfigLoader reads back as an empty list.
            using (var sw = new StreamWriter(File.Open(_path, FileMode.Create)))
            {
                sw.Write(JsonConvert.SerializeObject(recentOpenFiles));
            }
        }
        string _path;
    }
}
