/*
 * Saves a ClipboardInfo as JSON at one fixed file path and reads it back, going through
 * SaveClipboard in both directions. Reading turns every failure into a null result, while writing
 * wraps every failure in an IOException that names the path.
 */
namespace PRIDERIO.Clipboard
{
    using Newtonsoft.Json;
    using System;
    using System.IO;
    using PRIDERIO.OpenSave;

    /// <summary>
    /// This class is responsible for serializing and deserializing the
    /// clipboard.
    /// </summary>
    public class ClipboardSerializer
    {
        public ClipboardSerializer(string filePath)
        {
            FilePath = filePath;
        }

        /// <summary>
        /// Gets the file path of the serialized file.
        /// </summary>
        public string FilePath { get; private set; }

        public ClipboardInfo Deserialize()
        {
            // This stays null unless the file opens, parses and yields a SaveClipboard. The empty
            // catch below swallows every exception, so a missing file, bad JSON or a failure
            // inside GetClipboardInfo all give the caller null.
            ClipboardInfo cbinfo = null;
            try
            {
                using (StreamReader file = File.OpenText(FilePath))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    // The as-cast leaves saveClipboard null when the deserialized object is null
                    // or is not a SaveClipboard, and that case also returns null.
                    SaveClipboard saveClipboard =
                    serializer.Deserialize(file, typeof(SaveClipboard))
                    as SaveClipboard;
                    if (saveClipboard != null)
                    {
                        cbinfo = saveClipboard.GetClipboardInfo();
                    }
                }
            }
            catch (Exception)
            {
            }
            return cbinfo;
        }

        /// <summary>
        /// A failed write throws an IOException that names the file.
        /// </summary>
        public void Serialize(ClipboardInfo clipboardInfo)
        {
            try
            {
                using (FileStream fStream = File.Create(FilePath))
                {
                }
                // CreateText creates or truncates the file, so any earlier contents are replaced
                // rather than appended to.
                using (StreamWriter file = File.CreateText(FilePath))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    SaveClipboard saveClipboard = new SaveClipboard(clipboardInfo);
                    serializer.Serialize(file, saveClipboard);
                }
            }
            catch (Exception ex)
            {
                // The caught exception is kept as InnerException, so the cause of the failed write
                // stays visible.
                throw new IOException(string.Format("Cannot write the clipboard. File path: {0}", FilePath), ex);
            }
        }
    }
}
