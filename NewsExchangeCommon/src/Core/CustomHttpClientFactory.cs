/*
 * Flurl client factory whose handlers accept a server certificate only when the platform reports
 * no SSL policy errors.
 */
using Flurl.Http.Configuration;
using System.Net.Http;
using System.Net.Security;

namespace NewsExchangeCommon.Core
{
    /// <summary>Custom client factory</summary>
    public class CustomHttpClientFactory : DefaultHttpClientFactory
    {
        /// <summary>Create message handler</summary>
        public override HttpMessageHandler CreateMessageHandler()
        {
            var handler = base.CreateMessageHandler();

            // Only an HttpClientHandler gets the validation callback; any other handler type from
            // the base factory is returned unchanged.
            if (handler is HttpClientHandler clientHandler)
            {
                clientHandler.ServerCertificateCustomValidationCallback = (message, cert, chain, errors) => {
                    return errors == SslPolicyErrors.None;
                };
            }

            return handler;
        }
    }
}
