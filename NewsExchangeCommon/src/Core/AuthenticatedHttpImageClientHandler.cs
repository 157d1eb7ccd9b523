/*
 * Attaches a bearer token to every request sent through this handler: each send awaits
 * ContextHelper.AccessToken(), adds it as the Authorization header, then hands the request to the
 * base HttpClientHandler.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace NewsExchangeCommon.Core
{
    public class AuthenticatedHttpImageClientHandler : HttpClientHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            request.Headers.Add("Authorization", "Bearer " + await ContextHelper.AccessToken());
            return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
        }
    }
}
