/*
 * Central error sink that logs an exception's message and stack trace, or a plain text, at ERROR
 * level. It then passes the error to the optional ExceptionHandlingDoWhen hook.
 */
using System;
using NewsExchangeCommon.Interfaces;

namespace NewsExchangeCommon.Core
{
    public class ExceptionHandling
    {
        private static Logger LoggerInstance {
            get {
                return Logger.Instance;
            }
        }

        /// <summary>
        /// Static and null by default; while it is null, handling only logs.
        /// </summary>
        public static IExceptionHandling ExceptionHandlingDoWhen;

        public static bool Handle(Exception exc) {
            LoggerInstance.LogError(nameof(ExceptionHandling), exc.Message);
            LoggerInstance.LogError(nameof(ExceptionHandling), exc.StackTrace);

            ExceptionHandlingDoWhen?.DoWhenExceptionHandling(exc);
            // Always returns true, so the result carries no information about the outcome.
            return true;
        }

        public static bool Handle(string txt)
        {
            LoggerInstance.LogError(nameof(ExceptionHandling), txt);

            ExceptionHandlingDoWhen?.DoWhenExceptionHandling(txt);
            return true;
        }
    }
}
