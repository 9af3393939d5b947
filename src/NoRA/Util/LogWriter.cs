using System;
using System.Collections.Generic;
using IrasBasic;

namespace NoRA.Util
{
    /// <summary>
    /// Writes log lines to the console (logcat on the device), for the categories that have been
    /// enabled since Initialize.
    /// </summary>
    internal static class LogWriter
    {
        private static readonly HashSet<LogCategory> enabled = new HashSet<LogCategory>();

        public static void Initialize()
        {
            lock (enabled)
            {
                enabled.Clear();
            }
        }

        public static void Enable(LogCategory category)
        {
            lock (enabled)
            {
                enabled.Add(category);
            }
        }

        public static void Write(LogCategory category, string message)
        {
            lock (enabled)
            {
                if (!enabled.Contains(category))
                    return;
            }
            Console.WriteLine("{0:HH:mm:ss.fff} [{1}] {2}", DateTime.Now, category, message);
        }
    }
}
