/*
 * Writes log messages to a text file and, once LoggerSetup has succeeded, to the Windows event
 * log. The file is log.txt in the folder named by the 'logpath' app setting; without that setting,
 * file output is skipped. Until LoggerSetup runs, or if it fails, the event-log flag stays false
 * and only the file is written.
 */
using System;
using System.IO;
using System.Configuration;
using System.Diagnostics;

namespace TelraNix
{
    public static class EventLogger
    {
        /// <summary>
        /// Set only by LoggerSetup; it guards every EventLog.WriteEntry call.
        /// </summary>
        static private bool _eventLogIsAvailable;
        static private string _sSource;
        static private string _sLog;

        private static void WriteLineToLogFile(string line)
        {
            string logFilePath = ConfigurationSettings.AppSettings["logpath"];
            if (!String.IsNullOrEmpty(logFilePath))
            {
                string fullPath = Path.Combine(logFilePath, "log.txt");
                // Creates the folder when it is missing, so a fresh path doesn't stop the append.
                Directory.CreateDirectory(logFilePath);
                File.AppendAllText(fullPath, line + Environment.NewLine);
            }
        }
        private static void WriteErrorToFile(string line)
        {
            WriteLineToLogFile("ERROR: " + line);
        }

        private static void WriteInfoToFile(string line)
        {
            WriteLineToLogFile("INFO : " + line);
        }

        public static void LoggerSetup()
        {
            _sSource = "Fenlefen";
            _sLog = "EncryptService";

            // Any exception while checking for or creating the source, for example from missing
            // rights, leaves event-log output off.
            try
            {
                if (!EventLog.SourceExists(_sSource))
                {
                    EventLog.CreateEventSource(_sSource, _sLog);
                }

                WriteInfoToFile("Event log initialized to source " + _sSource + " and log " + _sLog);
                _eventLogIsAvailable = true;
            }
            catch (Exception)
            {
                WriteErrorToFile("Event log could not initialized to source " + _sSource + " and log " + _sLog);
                _eventLogIsAvailable = false;
            }
        }

        /// <summary>
        /// Both exception texts fall back to 'N/A' when absent; the default event ID is 10, against
        /// 0 in Logg.
        /// </summary>
        public static void LoggError(string message = "", Exception exception = null, int eventID = 10)
        {
            string innerExceptionStr = exception != null && exception.InnerException != null ? exception.InnerException.ToString() : "N/A";
            string exceptionStr = exception != null ? exception.ToString() : "N/A";
            string sEvent = "Error - " + message + " - Exception: " + exceptionStr + " - Inner: " + innerExceptionStr;

            WriteErrorToFile(sEvent);
            if (_eventLogIsAvailable)
            {
                EventLog.WriteEntry(_sSource, sEvent, EventLogEntryType.Error, eventID);
            }
        }

        public static void Logg(string message, int eventID = 0)
        {
            WriteInfoToFile(message);
            if (_eventLogIsAvailable)
            {
                EventLog.WriteEntry(_sSource, message, EventLogEntryType.Information, eventID);
            }
        }
    }
}
