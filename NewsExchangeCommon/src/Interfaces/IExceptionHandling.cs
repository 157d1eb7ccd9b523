using System;

namespace NewsExchangeCommon.Interfaces
{
    /// <summary>
    /// App-level hook that ExceptionHandling calls after logging an error.
    /// </summary>
    public interface IExceptionHandling
    {
        void DoWhenExceptionHandling(Exception exc);
        void DoWhenExceptionHandling(string txt);
    }
}
