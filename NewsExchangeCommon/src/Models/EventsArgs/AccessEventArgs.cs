/*
 * Event data carrying one access token string, set at construction and settable afterward.
 */
using System;

namespace NewsExchangeCommon.Models.EventsArgs
{
    public class AccessEventArgs : EventArgs
    {
        public string AccessToken { get; set; }

        public AccessEventArgs(string accessToken)
        {
            AccessToken = accessToken;
        }
    }
}
