/*
 * Gives each derived wrapper its own Flurl client, created in the constructor against
 * ContextHelper.BASE_URL with CustomHttpClientFactory supplying the HTTP clients; subclasses build
 * every request from the protected _flurlClient.
 */
using System.Net.Http;
using Flurl.Http;
using Flurl.Http.Configuration;
using NewsExchangeCommon.Core;
using IHttpClientFactory = Flurl.Http.Configuration.IHttpClientFactory;

namespace NewsExchangeCommon.Wrappers
{
    public class BaseWrapper
    {
        protected IFlurlClient _flurlClient = null;

        public BaseWrapper()
        {
            _flurlClient = new FlurlClient(ContextHelper.BASE_URL).Configure(settings =>
            {
                settings.HttpClientFactory = new NewsExchangeCommon.Core.CustomHttpClientFactory();
            });
        }

    }

}
