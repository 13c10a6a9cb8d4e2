using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using PRIDERIO.DeviceMap;

namespace PRIDERIO.Others
{
    public class ProjectFileLoader
    {
        public ProjectFileLoader(string filePath)
        {
            if(string.IsNullOrWhiteSpace(filePath))
            {
                throw new FileNotFoundException("Empty file path");
            }
            _path = filePath;
        }

        public CellMap Read()
        {
            using(var fs = File.Open(_path, FileMode.Open))
            {
                var binserializer = new BinaryFormatter();
                var cellMap = binserializer.Deserialize(fs) as CellMap;
                if(cellMap == null)
                {
                    throw new FileLoadException("Corrupted saved file!");
                }
                else
                {
                    return cellMap;
                }
            }
        }
        string _path;
    }
}
