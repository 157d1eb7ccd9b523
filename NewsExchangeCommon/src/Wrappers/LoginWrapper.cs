using System;
using Flurl.Http;
using NewsExchangeCommon.Models;
using NewsExchangeCommon.Core;
using System.Net;
using NewsExchangeCommon.Models.Exceptions;
using System.Threading.Tasks;

namespace NewsExchangeCommon.Wrappers
{
    public class LoginWrapper : BaseWrapper
    {
        
        /// <summary>
        /// A 401 becomes NotAuthorizedException; any other failure is only handled, so null is
        /// returned and the stored token is kept.
        /// </summary>
        public async Task<TokenDTO> Login(string email, string password)
        {
            TokenDTO resToken = null;

            try
            {

                 resToken = await _flurlClient.Request("login")
                    .WithBasicAuth(email, password)
                    .WithTimeout(60)
                    .GetAsync()
                    .ReceiveJson<TokenDTO>();
            }
            catch (FlurlHttpException fex)
            {
                ExceptionHandling.Handle(fex);
                if (fex.StatusCode == (int)HttpStatusCode.Unauthorized)
                {
                    throw new NotAuthorizedException();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandling.Handle(ex);
            }
            // Only a token that the server gave replaces the stored one.
            if (resToken != null) await ContextHelper.Token(resToken);
            return resToken;
        }

    
        /// <summary>
        /// Skips the request when no token is stored, and returns null then.
        /// </summary>
        public async Task<TokenDTO> LoginWithToken()
        {
            TokenDTO resToken = null;
            // Throws if ContextHelper.Token() returns null, since .token is read directly.
            if (!string.IsNullOrEmpty((await ContextHelper.Token()).token))
            {
                try
                {
                 resToken = await _flurlClient.Request("login")
                        .WithOAuthBearerToken(await ContextHelper.AccessToken())
                        .WithTimeout(60)
                        .GetAsync()
                        .ReceiveJson<TokenDTO>();
                }
                catch (FlurlHttpException fex)
                {
                    ExceptionHandling.Handle(fex);
                // Only 401 is turned into NotAuthorizedException; other HTTP failures fall through
                // and keep the stored token.
                if (fex.StatusCode == (int)HttpStatusCode.Unauthorized)
                {
                    throw new NotAuthorizedException();
                }
                
                
            }
  
            }
            if (resToken != null) await ContextHelper.Token(resToken);
            return resToken;
        }

    }
}
