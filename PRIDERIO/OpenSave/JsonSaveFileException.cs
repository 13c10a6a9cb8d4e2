/*
 * Exception type that carries a message, optionally with the exception that caused it.
 */
using System;

namespace PRIDERIO.OpenSave
{
    [Serializable()]
    public class JsonSaveFileException : Exception
    {
        public JsonSaveFileException(string message) : base(message)
        { }
        /// <summary>
        /// The causing exception stays reachable through InnerException.
        /// </summary>
        public JsonSaveFileException(string message, System.Exception innerException) : base(message, innerException)
        { }
    }
}
