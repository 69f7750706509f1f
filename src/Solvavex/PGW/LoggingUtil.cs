/*
 * Appends timestamped Info or Error entries to pgw.log in the application base directory; info and
 * error both route through log, which expands exceptions and reports its own failures only to the
 * console.
 */
using System;
using System.IO;

namespace Solvavex.PGW
{
    internal class LoggingUtil
    {

        private enum msgType
        {
            Info=0,
            Error=1
        }

        public static void error(object msg)
        {
            log(msg, msgType.Error);
        }

        public static void info(object msg)
        {
            log(msg, msgType.Info);
        }

        private static void log(object msg, msgType type)
        {
            try
            {
                string baseDir = AppDomain.CurrentDomain.BaseDirectory;
                string logFile = Path.Combine(baseDir,"pgw.log");
                
                string output = string.Format("[{0}] ---> [{1:yyyy-MM-dd HH:mm:ss}] {2}",
                    type, DateTime.Now, msg);

                // An Exception replaces the plain line with its type name, message and stack
                // trace, so one entry can span several lines.
                if (msg is Exception ex)
                    output = string.Format("[{0}] ---> [{1:yyyy-MM-dd HH:mm:ss}] {2}: {3}\n{4}",
                        type, DateTime.Now, ex.GetType().Name, ex.Message, ex.StackTrace);

                File.AppendAllText(logFile, output + Environment.NewLine);
            }
            catch (Exception logEx)
            {
                // Write failures never reach the caller; the entry is dropped.
                Console.WriteLine("Error logging exception: " + logEx.Message);
            }

        }
    }
}
