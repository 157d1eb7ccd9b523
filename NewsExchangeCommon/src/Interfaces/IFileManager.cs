namespace NewsExchangeCommon.Interfaces
{
    /// <summary>
    /// The platform's log file, written by Logger.
    /// </summary>
    public interface IFileManager
    {
        void Write(string text);
        void WriteLine(string text);
    }
}
