/*
 * Exception type that carries a message, optionally with the exception that caused it.
 */
using System;

namespace PRIDERIO.OpenSave
{
    [Serializable()]
    public class JsonOpenFileException : Exception
    {
        public JsonOpenFileException(string message) : base(message)
        { }
        /// <summary>
        /// The causing exception stays reachable through InnerException.
        /// </summary>
        public JsonOpenFileException(string message, System.Exception innerException) : base(message, innerException)
        { }
    }
}
