/*
 * Reads a SaveLadderObject back from the JSON file at the path given at construction, using
 * Newtonsoft's JsonSerializer.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace PRIDERIO.OpenSave
{
    class JSonOpen
    {
        public JSonOpen(string filePath)
        {
            // A null or empty path is rejected with ArgumentNullException before any file access.
            if (string.IsNullOrEmpty(filePath))
                throw new ArgumentNullException("filePath", "Empty file path");
            OpenFilePath = filePath;
        }

        /// <summary>
        /// Any read or parse failure, including a missing file, is wrapped in JsonOpenFileException
        /// along with the path.
        /// </summary>
        public SaveLadderObject Open()
        {
            try
            {
                using (StreamReader file = File.OpenText(OpenFilePath))
                {
                    var serializer = new JsonSerializer();
                    // The deserializer is asked for SaveLadderObject directly, and the result is
                    // cast to it.
                    var save_ladder_structure = (SaveLadderObject)
                        serializer.Deserialize(file, typeof(SaveLadderObject));
                    return save_ladder_structure;
                }
            }
            catch (Exception ex)
            {
                throw new JsonOpenFileException(string.Format("Cannot open file. File path: {0}", OpenFilePath), ex);
            }
        }

        public string OpenFilePath { get; protected set; }
    }
}
