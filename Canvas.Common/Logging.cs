namespace Canvas.Common
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using static Canvas.Common.ApplicationEnums;

    /// <summary>
    /// Writes the log file in LogDirectory, which the client's start sets. Messages above the set
    /// level are left out, and nothing is written at OFF. For contact support the log is moved to
    /// a file with the extension EXT_LOG_FILE_UPLOAD, which the sync sends and then deletes.
    /// </summary>
    public class Logging
    {
        /// <summary>
        /// Extension of the log files saved for upload.
        /// </summary>
        public const string EXT_LOG_FILE_UPLOAD = "upload";

        private static readonly object _lock = new object();

        /// <summary>
        /// The level texts the settings screen shows and the LOG_LEVEL setting stores.
        /// </summary>
        private static readonly Dictionary<LOG_LEVEL, string> _levelItems = new Dictionary<LOG_LEVEL, string>
        {
            { LOG_LEVEL.OFF, "Off" },
            { LOG_LEVEL.ERROR, "Error" },
            { LOG_LEVEL.WARN, "Warning" },
            { LOG_LEVEL.INFO, "Information" },
            { LOG_LEVEL.DEBUG, "Debug" },
            { LOG_LEVEL.TRACE, "Trace" },
            { LOG_LEVEL.VERBOSE, "Verbose" },
            { LOG_LEVEL.Diagnostic, "Diagnostic" },
            { LOG_LEVEL.ALL, "All" },
        };

        public static string LogDirectory { get; set; }

        public static LOG_LEVEL LogLevel { get; set; } = LOG_LEVEL.INFORMATION;

        public static string LogFilePath
        {
            get { return Path.Combine(LogDirectory ?? string.Empty, "Canvas.log"); }
        }

        public static void LogMessage(string className, string methodName, string message, LOG_LEVEL level)
        {
            if (string.IsNullOrEmpty(LogDirectory) || LogLevel == LOG_LEVEL.OFF || level > LogLevel)
            {
                return;
            }

            lock (_lock)
            {
                Directory.CreateDirectory(LogDirectory);
                File.AppendAllText(LogFilePath, string.Format("{0:yyyy-MM-dd HH:mm:ss} {1} {2}.{3}: {4}{5}",
                    DateTime.Now, level, className, methodName, message, Environment.NewLine));
            }
        }

        /// <summary>
        /// Logs an exception's message and stack trace at ERROR.
        /// </summary>
        public static void LogException(string className, string methodName, Exception ex)
        {
            LogMessage(className, methodName, ex.Message + Environment.NewLine + ex.StackTrace, LOG_LEVEL.ERROR);
        }

        /// <summary>
        /// Sets the level from which messages are left out.
        /// </summary>
        public static void UpdateLogLevel(LOG_LEVEL level)
        {
            LogLevel = level;
        }

        /// <summary>
        /// The level for a settings text ("Error", "Information", ...) or a level name; ERROR for
        /// an empty or unknown text.
        /// </summary>
        public static LOG_LEVEL GetLogLevelText(string text)
        {
            foreach (KeyValuePair<LOG_LEVEL, string> item in _levelItems)
            {
                if (string.Equals(item.Value, text, StringComparison.OrdinalIgnoreCase))
                {
                    return item.Key;
                }
            }

            LOG_LEVEL level;
            return Enum.TryParse(text, true, out level) ? level : LOG_LEVEL.ERROR;
        }

        /// <summary>
        /// The settings text for a level name (any of a level's names).
        /// </summary>
        public static string GetLogLevelItem(string levelName)
        {
            return _levelItems[GetLogLevelText(levelName)];
        }

        /// <summary>
        /// Moves the log written so far to a new file for upload, so that the next upload sends it.
        /// The upload lists LogDirectory, which nothing has made yet while no line was written.
        /// </summary>
        public static void SaveForUpload()
        {
            lock (_lock)
            {
                Directory.CreateDirectory(LogDirectory);
                if (File.Exists(LogFilePath))
                {
                    File.Move(LogFilePath, Path.Combine(LogDirectory, string.Format("Canvas_{0:yyyyMMddHHmmssfff}.{1}", DateTime.Now, EXT_LOG_FILE_UPLOAD)));
                }
            }
        }

        /// <summary>
        /// Whether log files saved for upload wait in LogDirectory.
        /// </summary>
        public static bool UploadFilesExist()
        {
            return Directory.Exists(LogDirectory) && Directory.GetFiles(LogDirectory, "*." + EXT_LOG_FILE_UPLOAD).Length > 0;
        }

        /// <summary>
        /// Deletes the log files saved for upload once they have been sent.
        /// </summary>
        public static void LogFileCleanUp()
        {
            if (!Directory.Exists(LogDirectory))
            {
                return;
            }

            lock (_lock)
            {
                foreach (string file in Directory.GetFiles(LogDirectory, "*." + EXT_LOG_FILE_UPLOAD))
                {
                    File.Delete(file);
                }
            }
        }
    }
}
