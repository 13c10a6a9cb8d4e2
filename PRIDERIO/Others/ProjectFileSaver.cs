/*
 * Writes a CellMap with BinaryFormatter to the path given at construction, in the form
 * ProjectFileLoader reads. FileMode.Create replaces any existing file.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using PRIDERIO.DeviceMap;

namespace PRIDERIO.Others
{
    public class ProjectFileSaver
    {
        public ProjectFileSaver(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                throw new FileNotFoundException("Empty file path");
            }
            _path = filePath;
        }
        public void Save(CellMap cellMap)
        {
            using(var fs = File.Open(_path, FileMode.Create))
            {
                var binSerializer = new BinaryFormatter();
                // Every object reachable from cellMap is written. If one of them has a type
                // outside the loader's list, ProjectFileLoader refuses the file.
                binSerializer.Serialize(fs, cellMap);
            }
        }
        string _path;
    }
}
