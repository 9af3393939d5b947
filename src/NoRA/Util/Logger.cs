using System;
using IrasBasic;

namespace NoRA.Util
{
    public enum LogLevel
    {
        Debug
    }

    /// <summary>
    /// Logging of the NoRA display; every line goes to LogWriter under LogCategory.General.
    /// </summary>
    public class Logger
    {
        private static readonly Logger instance = new Logger();

        public static Logger Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The app's data folder, where the log and the databases live.
        /// </summary>
        public static string PathToDataDirectory()
        {
            return Database.DataPath;
        }

        public static void L(string message)
        {
            Instance.Log(message);
        }

        public static void Log(LogLevel level, string message)
        {
            Instance.Log(string.Format("{0}: {1}", level, message));
        }

        public void Log(string message)
        {
            LogWriter.Write(LogCategory.General, message);
        }
    }
}
