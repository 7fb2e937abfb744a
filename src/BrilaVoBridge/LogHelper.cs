using System;
using System.IO;

namespace BrilaVoBridge
{
    /// <summary>
    /// Appends dated lines to the program's log file.
    /// </summary>
    public static class LogHelper
    {
        // Errors are logged from the UI thread and from the registration thread at once.
        private static readonly object LogLock = new object();

        public static readonly string LogFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BrilaVoBridge", "WelneVia.log");

        public static void LogMessageWithDate(string text)
        {
            lock (LogLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(LogFile));
                File.AppendAllText(LogFile, string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}{2}", DateTime.Now, text, Environment.NewLine));
            }
        }
    }
}
