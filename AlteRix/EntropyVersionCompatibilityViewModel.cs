/*
 * Asks the server whether the given app version is compatible, adding the version as given to the
 * EntropyVersion query string. Exceptions reach the caller instead of becoming null.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using AlteRix.Models;
using AlteRix.Services;


namespace AlteRix
{
    public class EntropyVersionCompatibilityViewModel
    {
        public EntropyVersionResponseModel CheckEntropyVersionCompatibility(string AppVersion, string CustomerLicenseId, string AccessToken)
        {
            try
            {
                // The token goes into Authorization exactly as passed, so the caller must supply
                // any scheme prefix such as "Bearer ".
                Dictionary<string, string> requestHeaders = new Dictionary<string, string> { { "Authorization", AccessToken }, { "CustomerLicenseId", CustomerLicenseId } };
                var entropyResponse = RequestHelper.GetResponse<EntropyVersionResponseModel>
                (new RequestParams
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + "EntropyVersion?AppVersion=" + AppVersion,
                    AdditionalHeaders = requestHeaders,
                    Method = eHttpMethod.GET,
                    ContentType = eContentType.JSON
                }, false);
                return entropyResponse;

            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
