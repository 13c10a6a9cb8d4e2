/*
 * Loads the recent-files list from a JSON file whose path is fixed at construction, in the format
 * ConfigSaver writes. A missing file throws from File.Open. An empty file, malformed JSON or a
 * literal JSON null all give an empty list, so callers only have to handle I/O errors.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace PRIDERIO.Others
{
    public class ConfigLoader
    {
        public ConfigLoader(string filePath)
        {
            // Whitespace-only paths are refused here, so Read never opens a blank path.
            if (string.IsNullOrWhiteSpace(filePath))
            {
                throw new FileNotFoundException("Empty file path");
            }
            _path = filePath;
        }

        public List<RecentOpenFileInfo> Read()
        {
            using (var fs = File.Open(_path, FileMode.Open))
            {
                if (fs.Length > 0)
                {
                    List<RecentOpenFileInfo> recentOpenFiles = null;
                    try
                    {
                        using (var reader = new StreamReader(fs))
                        {
                            recentOpenFiles = JsonConvert.DeserializeObject<List<RecentOpenFileInfo>>(reader.ReadToEnd());
                        }
                    }
                    catch (JsonException)
                    { }
                    // Entries that are null or have a blank FilePath are dropped, so every entry
                    // returned has a path for FileName to split.
                    if (recentOpenFiles != null)
                    {
                        return
                            recentOpenFiles.Where(f => f != null && !string.IsNullOrWhiteSpace(f.FilePath))
                                .ToList();
                    }
                }
                return new List<RecentOpenFileInfo>();
            }
        }

        string _path;
    }
}
