/*
 * Loads three lookup lists (categories, sources and transmission types), each through a
 * bearer-authenticated GET with a 20-second timeout on the inherited client. Every method starts
 * with an empty list and keeps it when any exception occurs, after passing the exception to
 * ExceptionHandling. Callers therefore always get a list and cannot tell a failed request from an
 * empty result.
 */
using System;
using Flurl.Http;
using NewsExchangeCommon.Models;
using System.Collections.Generic;
using NewsExchangeCommon.Core;
using System.Threading.Tasks;
using System.Linq;

namespace NewsExchangeCommon.Wrappers
{
   public class NamedObjectsWrapper:BaseWrapper
    {
        public async Task<List<NamedObjectDTO>> GetCategories()
        {
            List<NamedObjectDTO> res = new List<NamedObjectDTO>();
            try
            {

                res = await _flurlClient.Request("categories")
                    .WithOAuthBearerToken(await ContextHelper.AccessToken())
                    .WithTimeout(20)
                    .GetAsync()
                    .ReceiveJson<List<NamedObjectDTO>>();
            }
            catch (Exception exc)
            {
                ExceptionHandling.Handle(exc);
            }
            return res;
        }

        public async Task<List<NamedObjectDTO>> GetSources()
        {
            List<NamedObjectDTO> res = new List<NamedObjectDTO>();
            try
            {

                var sources =  await _flurlClient.Request("sources")
                    .WithOAuthBearerToken(await ContextHelper.AccessToken())
                    .WithTimeout(20)
                    .GetAsync()
                    .ReceiveJson<List<string>>();
                // The sources endpoint returns bare strings; each becomes a NamedObjectDTO with
                // only qcode set, so ["X","Y"] gives two objects with qcode X and Y. A null body
                // makes Select throw, which the catch turns into an empty list.
                res = sources.Select(s => new NamedObjectDTO { qcode = s }).ToList();
            }
            catch (Exception exc)
            {
                ExceptionHandling.Handle(exc);
            }
            return res;
        }

        public async Task<List<NamedObjectDTO>> GetTransmissionTypes()
        {
            List<NamedObjectDTO> res = new List<NamedObjectDTO>();
            try
            {

                res = await _flurlClient.Request("transmissionTypes")
                    .WithOAuthBearerToken(await ContextHelper.AccessToken())
                    .WithTimeout(20)
                    .GetAsync()
                    .ReceiveJson<List<NamedObjectDTO>>();
            }
            catch (Exception exc)
            {
                ExceptionHandling.Handle(exc);
            }
            return res;
        }
    }
}
