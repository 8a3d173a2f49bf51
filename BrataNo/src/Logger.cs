/*
 * Static logger that appends timestamped lines to a file and writes entries to the Windows event
 * log, both governed by the settings passed once to Initialize. Until Initialize has run,
 * WriteToFile and WriteToEventLog do nothing, while WriteToEventLogWithoutInitialization writes in
 * any case. Failures while writing the file are passed to the event log, and failures while
 * writing to the event log are ignored.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace BrataNo
{

    public class Logger
    {
        private const string fileEntryLongFormatStr = "{0}\t{1}:\t{2}";
        private const string fileEntryShortFormatStr = "{0}\t{1}";
        private const string m_eventLogSourceStr = "OBRODEX";
        private const string m_eventLogLogStr = "OBRODEXLog";
        private const string m_eventLogFormatStr = "Instance: {0}\n{1}";
        /// <summary>
        /// These fields are shared by every caller. m_logFile caches the FileInfo for the first
        /// FileName used and is not rebuilt if Initialize is later called with a different name.
        /// </summary>
        private static LogSettings m_settings;
        private static FileInfo m_logFile;
        private static bool m_isInitialized;

        public static void Initialize(LogSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings", "Invalid parameter value.");
            }

            m_settings = settings;
            m_isInitialized = true;
        }

        public static void WriteToFile(string message)
        {
            WriteToFile(null, message);
        }

        public static void WriteToFile(string caller, string message)
        {
            try
            {
                if (m_isInitialized
                    && m_settings.EnableFileLogging)
                {
                    if (m_logFile == null)
                    {
                        m_logFile = new FileInfo(m_settings.FileName);
                    }
                    // Size cap: with MaxFileSize 1000 and a file of 1200 bytes, the file is
                    // deleted and this entry starts a new one. A value of 0 or less turns the cap
                    // off.
                    if (m_logFile.Exists
                        &&
                        m_settings.MaxFileSize > 0
                        &&
                        m_logFile.Length > m_settings.MaxFileSize)
                    {
                        m_logFile.Delete();
                    }
                    using (StreamWriter streamWriter = m_logFile.AppendText())
                    {
                        if (!string.IsNullOrEmpty(caller))
                        {
                            streamWriter.WriteLine(fileEntryLongFormatStr, DateTime.Now, caller, message);
                        }
                        else
                        {
                            streamWriter.WriteLine(fileEntryShortFormatStr, DateTime.Now, message);
                        }
                        streamWriter.Flush();
                        // Refresh updates the cached Length, so the size check on the next call
                        // sees this write.
                        m_logFile.Refresh();
                    }
                }
            }
            catch (Exception ex)
            {
                // The error reaches the event log only when event log logging is enabled in the
                // settings.
                Logger.WriteToEventLog(ex.Message, true);
            }
        }

        public static void WriteToEventLog(string message, bool isError)
        {
            if (m_isInitialized
                    && m_settings.EnableEventLogLogging)
            {
                WriteEventLogEntry(m_settings.ServiceName, message, isError);
            }
        }

        public static void WriteToEventLogWithoutInitialization(string message, bool isError)
        {
            // No ServiceName is available here, so the assembly's code base is used as the
            // instance label.
            WriteEventLogEntry(Logger.GetApplicationPath(), message, isError);
        }

        private static void WriteEventLogEntry(string serviceName, string message, bool isError)
        {
            try
            {
                // All entries use the same source whatever serviceName is. The name appears only
                // in the message text.
                if (!EventLog.SourceExists(m_eventLogSourceStr))
                {
                    EventLog.CreateEventSource(m_eventLogSourceStr, m_eventLogLogStr);
                }
                using (EventLog eventLog = new EventLog())
                {
                    eventLog.Source = m_eventLogSourceStr;
                    eventLog.WriteEntry(string.Format(m_eventLogFormatStr, serviceName, message),
                    isError ? EventLogEntryType.Error : EventLogEntryType.Information);
                }
            }
            catch
            {
            }
        }

        private static string GetApplicationPath()
        {
            return Assembly.GetExecutingAssembly().CodeBase;
        }
    }
}
