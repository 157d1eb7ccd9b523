/*
 * Fetches the list of ELTATIA alerts with a bearer token and a 20-second timeout on the inherited
 * client. A timeout becomes AppTimeoutException and a 401 becomes NotAuthorizedException. Other
 * HTTP failures return an empty list.
 */
using System;
using Flurl.Http;
using System.Collections.Generic;
using NewsExchangeCommon.Core;
using NewsExchangeCommon.Models;
using System.Threading.Tasks;
using NewsExchangeCommon.Models.Exceptions;

namespace NewsExchangeCommon.Wrappers
{
    public class NotificationsWrapper : BaseWrapper
    {
        public async Task<List<ELTATIAAlertDTO>> GetNotifications()
        {
            List<ELTATIAAlertDTO> resList = new List<ELTATIAAlertDTO>();
            try
            {

                resList = await _flurlClient.Request("eltatiaAlerts")
                    .WithOAuthBearerToken(await ContextHelper.AccessToken())
                    .WithTimeout(20)
                    .GetAsync()
                    .ReceiveJson<List<ELTATIAAlertDTO>>();

            }
            catch (FlurlHttpTimeoutException ftex)
            {
                // The timeout handler sits above the FlurlHttpException one because it is a
                // subtype. Unlike NewsWrapper, this class keeps using the same client after a
                // timeout.
                ExceptionHandling.Handle(ftex);
                throw new AppTimeoutException();
            }
            catch (FlurlHttpException fex)
            {
                ExceptionHandling.Handle(fex);
                if (fex.StatusCode == (int)System.Net.HttpStatusCode.Unauthorized)
                {
                    throw new NotAuthorizedException();
                }
            }
            return resList;

        }
    }
}
