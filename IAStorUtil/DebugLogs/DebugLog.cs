using System;
using System.Globalization;
using System.IO;

namespace IAStorUtil.DebugLogs
{
    /// <summary>A log of what went wrong, for support, in the user's application data.</summary>
    public static class DebugLog
    {
        private static readonly object sLock = new object();
        private static StreamWriter sWriter;

        public static string LogFile
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "IAStorUI", "DebugLog.txt");
            }
        }

        public static void LogEvent(string message)
        {
            try
            {
                lock (sLock)
                {
                    if (sWriter == null)
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(LogFile));
                        sWriter = new StreamWriter(LogFile, true) { AutoFlush = true };
                    }
                    sWriter.WriteLine(DateTime.Now.ToString("s", CultureInfo.InvariantCulture) + " " + message);
                }
            }
            catch (IOException)
            {
                // a log that cannot be written is no reason to fail
            }
        }

        /// <summary>Closes the log as the program ends.</summary>
        public static void Exit()
        {
            lock (sLock)
            {
                if (sWriter != null)
                {
                    sWriter.Dispose();
                    sWriter = null;
                }
            }
        }
    }
}
