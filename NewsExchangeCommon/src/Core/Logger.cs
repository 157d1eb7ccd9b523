/*
 * Lazily created singleton logger that formats each message with a timestamp, level and class name
 * and hands it to the IFileManager obtained through DependencyService. Messages below Level are
 * dropped. LogTime pairs calls per class name to report elapsed time. Formatting or write failures
 * are not rethrown but written through the same file manager's WriteLine.
 */
using System;
using System.Collections.Generic;
using NewsExchangeCommon.Interfaces;
using Xamarin.Forms;

namespace NewsExchangeCommon.Core
{
    public class Logger
    {
        public enum LogLevel
        {
            DEBUG,
            INFO,
            WARNING,
            ERROR
        }

        static string _CurrentLogFilePath;

        /// <summary>
        /// Only stored and returned here; LogMessage does not use it.
        /// </summary>
        public static string CurrentLogFilePath
        {
            get { return _CurrentLogFilePath; }
            set { _CurrentLogFilePath = value; }
        }

        public static string GetCurrentLogFilePath() {
            return CurrentLogFilePath;
        }

        private static Logger _instance;
        private static readonly object _Lock = new object();

        public static Logger Instance
        {
            get
            {
                if (_instance == null)
                {
                    // The initializer's INFO is overwritten at once, so the singleton starts at
                    // DEBUG and passes every level until Level is changed.
                    _instance = new Logger() {
                        Level = LogLevel.INFO
                    };
                    _instance.Level = LogLevel.DEBUG;
                }
                return _instance;
            }
        }

        public LogLevel Level { get; set; }

        /// <summary>
        /// Start times keyed by class name, held between the two calls of a LogTime pair.
        /// </summary>
        Dictionary<string, DateTime> LastDT = new Dictionary<string, DateTime>();

        public void LogTime(String className, String basemsg, params object[] parameters)
        {
            string timeDiffInfo = string.Empty;
            var timeNow = DateTime.Now;
            var lastTime = DateTime.Now;
            // The first call for a class stores the time and logs an empty diff. The second logs
            // the elapsed TimeSpan and removes the entry, so a third call starts a new pair.
            // Example: calls at 10:00:00 and 10:00:02.5 log "()" and then "(0:00:00:02.5000000)".
            if (LastDT != null && LastDT.ContainsKey(className))
            {
                lastTime = LastDT[className];
                timeDiffInfo = timeNow.Subtract(lastTime).ToString("G");
                LastDT.Remove(className);
            }
            else
            {
                LastDT[className] = timeNow;
            }

            // basemsg ends up in text that LogMessage formats again when parameters are given, so
            // any braces in it are read as placeholders.
            var msg = string.Format("{0} {1:G} ({2})", basemsg, timeNow.TimeOfDay, timeDiffInfo);
            LogMessage(className, LogLevel.DEBUG, msg, parameters);
        }

        public void LogDebug(String className, String message, params object[] parameters)
        {
            // Null or empty messages are skipped silently; the other level methods do the same.
            if (string.IsNullOrEmpty(message))
            {
                return;
            }
            LogMessage(className, LogLevel.DEBUG, message, parameters);
        }

        public void LogInfo(String className, String message, params object[] parameters)
        {
            if (string.IsNullOrEmpty(message))
            {
                return;
            }
            LogMessage(className, LogLevel.INFO, message, parameters);
        }

        public void LogWarning(String className, String message, params object[] parameters)
        {
            if (string.IsNullOrEmpty(message))
            {
                return;
            }
            LogMessage(className, LogLevel.WARNING, message, parameters);
        }

        public void LogError(String className, String message, params object[] parameters)
        {
            if (string.IsNullOrEmpty(message))
            {
                return;
            }
            LogMessage(className, LogLevel.ERROR, message, parameters);
        }

        public void LogError(String className, Exception exc)
        {
            if (exc == null)
            {
                return;
            }
            // Exception entries carry the full ToString output, including inner exceptions and the
            // stack, with no parameter formatting.
            LogMessage(className, LogLevel.ERROR, exc.ToString());
        }

        void LogMessage(String className, LogLevel level, String message, params object[] parameters)
        {
            try
            {
                // The enum order DEBUG < INFO < WARNING < ERROR makes this a threshold. For
                // example, with Level set to WARNING, DEBUG and INFO messages are dropped.
                if (level < Level)
                {
                    return;
                }

                string resultMsg = string.Format ("[{0:MM/dd/yy HH:mm:ss}]\t| LogLevel : {1}\t| Class : {2}\t| {3} \r\n", DateTime.Now, level, className, message);

                if (parameters != null && parameters.Length > 0)
                {
                    // Parameters are applied to the whole assembled line, so {0} in the message
                    // takes the first parameter. A brace mismatch throws FormatException, and the
                    // catch writes that out instead of the line.
                    resultMsg = string.Format(resultMsg, parameters);
                }

                DependencyService.Get<IFileManager>().Write(resultMsg);

                lock (_Lock)
                {
                }
            }
            catch (Exception e)
            {
                DependencyService.Get<IFileManager>().WriteLine(e.Message);
                DependencyService.Get<IFileManager>().WriteLine(e.StackTrace);
            }
        }
    }
}
