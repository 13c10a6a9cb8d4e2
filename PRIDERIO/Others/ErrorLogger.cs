/*
 * Writes timestamped messages to a log file. The constructor creates the file or empties it. Each
 * Log call then appends one line holding the current LogMessage, so LogMessage must be set before
 * calling Log.
 */
using System;
using System.IO;

namespace PRIDERIO.Others
{
    public class ErrorLogger
    {
        public ErrorLogger(string logFilePath)
        {
            //clear old file
            using (File.CreateText(logFilePath))
            { }
            _log_file_path = logFilePath;
        }

        public string LogMessage { get; set; }

        public void Log()
        {
            using(var sw = new StreamWriter(_log_file_path, true))
            {
                // Adding the time of day to the date gives the current DateTime, which string
                // concatenation formats with the current culture. No separator comes before "Log:
                // ".
                var message = DateTime.Now.Date + DateTime.Now.TimeOfDay + "Log: " + LogMessage;
                sw.WriteLine(message);
            }
        }

        string _log_file_path;
    }
}
