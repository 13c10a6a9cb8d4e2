/*
 * Reads a project back into a CellMap from a file that ProjectFileSaver wrote with
 * BinaryFormatter. The nested binder maps each type named in the stream to one of a fixed set of
 * CellMap types and throws SerializationException for any other type. Read also rejects a stream
 * whose root object is not a CellMap.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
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
            using(var fs = File.OpenRead(_path))
            {
                // Only the types a saved CellMap is made of are built from the file.
                var binSerializer = new BinaryFormatter { Binder = new CellMapBinder() };
                // as yields null for any other root object, and the check below turns that into a
                // FileLoadException.
                var cellMap = binSerializer.Deserialize(fs) as CellMap;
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

        /// <summary>
        /// Refuses every type in the file that a CellMap is not made of, before it is built.
        /// </summary>
        private class CellMapBinder : SerializationBinder
        {
            private static readonly Type[] _cell_map_types =
            {
                typeof(CellMap), typeof(List<RowInfo>), typeof(RowInfo), typeof(DeviceInfo),
                typeof(CellMapPosition), typeof(PLCEnums.DeviceType)
            };

            public override Type BindToType(string assemblyName, string typeName)
            {
                // Both the full type name and the full assembly name must match. The assembly's
                // full name includes its version, so a file saved by a build with another assembly
                // version is refused too.
                var type = _cell_map_types.FirstOrDefault(t => t.FullName == typeName && t.Assembly.FullName == assemblyName);
                if(type == null)
                {
                    throw new SerializationException(string.Format("Not a project file type: {0}", typeName));
                }
                return type;
            }
        }
    }
}
