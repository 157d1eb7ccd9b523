/*
 * Fetches the streaming source for an id as plain text: a GET to live/{id} on the inherited client
 * with a bearer token, returning the raw body.
 */
using Flurl.Http;
using NewsExchangeCommon.Core;
using NewsExchangeCommon.Models;
using NewsExchangeCommon.Models.Realm;
using System;
using System.Threading.Tasks;

namespace NewsExchangeCommon.Wrappers
{
    public class LiveWrapper : BaseWrapper
    {
        public LiveWrapper():base()
        {
          
        }
        /// <summary>
        /// Nothing is caught here, so HTTP errors reach the caller as FlurlHttpException.
        /// </summary>
        public async Task<string> GetLiveStreamingSource(string id)
        {
           return await _flurlClient.Request("live")
                .AppendPathSegment(id)
                .WithHeader("Accept", "text/plain")
                .WithOAuthBearerToken(await ContextHelper.AccessToken())
                .GetAsync().ReceiveString();
        }
    }
}
