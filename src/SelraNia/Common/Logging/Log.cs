/*
 * Keeps one shared Log instance. Every level writes a single line to standard error, made of the
 * time, the level, the message and any exception.
 */
using System;

namespace SelraNia.Common.Logging
{
    /// <summary>
    /// Writes log lines to the standard error of the process that hosts the site.
    /// </summary>
    public class Log
    {
        private static readonly Log log = new Log();

        public static Log GetLog()
        {
            return log;
        }

        public void Info(string message)
        {
            Write("INFO", message, null);
        }

        public void Warn(string message)
        {
            Write("WARN", message, null);
        }

        public void Warn(string message, Exception ex)
        {
            Write("WARN", message, ex);
        }

        public void Error(string message, Exception ex)
        {
            Write("ERROR", message, ex);
        }

        private static void Write(string level, string message, Exception ex)
        {
            // A null exception formats as an empty string, leaving the last field blank.
            Console.Error.WriteLine("{0:u} {1} {2} {3}", DateTime.Now, level, message, ex);
        }
    }
}
