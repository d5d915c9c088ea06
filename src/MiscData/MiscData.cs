using System.IO;

namespace MiscData
{
    public static class MiscData
    {
        /// <summary>
        /// The program's log file, in the working folder.
        /// </summary>
        public const string LogFile = "log.txt";

        static readonly object LogLock = new object();

        /// <summary>
        /// Appends the values as one line to the log file.
        /// </summary>
        public static void Log(object[] values)
        {
            lock (LogLock)
                File.AppendAllText(LogFile, string.Join(" ", values) + System.Environment.NewLine);
        }
    }
}
