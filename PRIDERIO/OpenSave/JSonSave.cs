/*
 * Writes a SaveLadderObject as JSON to the path given at construction, using Newtonsoft's
 * JsonSerializer and replacing any existing file.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace PRIDERIO.OpenSave
{
    class JSonSave
    {
        public JSonSave(string filePath)
        {
            // An empty path is reported with ArgumentNullException, just as a null one is.
            if (string.IsNullOrEmpty(filePath))
                throw new ArgumentNullException("filePath", "Empty file path");
            SaveFilePath = filePath;
        }

        public void Save(SaveLadderObject saveLadderObject)
        {
            try
            {
                using (var file = File.CreateText(SaveFilePath))
                {
                    var serializer = new JsonSerializer();
                    serializer.Serialize(file, saveLadderObject);
                }
            }
            catch (Exception ex)
            {
                // Any failure, serialization errors included, is rethrown as JsonSaveFileException
                // carrying the path and the original exception.
                throw new JsonSaveFileException(string.Format("Cannot save file. File path: {0}", SaveFilePath), ex);
            }
        }

        public string SaveFilePath { get; protected set; }
    }
}
