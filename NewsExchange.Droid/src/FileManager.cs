/*
 * Android log writer, registered with the Forms dependency service, that appends text to the file
 * at Logger.CurrentLogFilePath.
 */
using System;
using System.IO;
using NewsExchange.Droid;
using NewsExchangeCommon.Core;
using NewsExchangeCommon.Interfaces;
using Xamarin.Forms;

[assembly: Dependency(typeof(FileManager))]
namespace NewsExchange.Droid
{
    /// <summary>
    /// Appends to the log file that MainActivity names in Logger.CurrentLogFilePath.
    /// </summary>
    public class FileManager : IFileManager
    {
        /// <summary>
        /// Static, so appends from every instance are serialized on one lock.
        /// </summary>
        static readonly object _Lock = new object();

        public void Write(string text)
        {
            lock (_Lock)
            {
                File.AppendAllText(Logger.CurrentLogFilePath, text);
            }
        }

        public void WriteLine(string text)
        {
            Write(text + Environment.NewLine);
        }
    }
}
