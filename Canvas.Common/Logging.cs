namespace Canvas.Common
{
    using System;
    using System.IO;
    using static Canvas.Common.ApplicationEnums;

    /// <summary>
    /// Writes the log file in LogDirectory, which the client's start sets.
    /// </summary>
    public class Logging
    {
        private static readonly object _lock = new object();

        public static string LogDirectory { get; set; }

        public static LOG_LEVEL LogLevel { get; set; } = LOG_LEVEL.ALL;

        public static string LogFilePath
        {
            get { return Path.Combine(LogDirectory ?? string.Empty, "Canvas.log"); }
        }

        public static void LogMessage(string className, string methodName, string message, LOG_LEVEL level)
        {
            if (string.IsNullOrEmpty(LogDirectory) || level > LogLevel)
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
    }
}
