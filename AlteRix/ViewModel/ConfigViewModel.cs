/*
 * Fetches the configuration from the config endpoint under the MSA base URL, using a GET that
 * carries the access token, the customer license id and a Mobile platform header. It returns the
 * parsed ConfigResponseModel.
 */
using System;
using System.Collections.Generic;
using AlteRix.Models;
using AlteRix.Services;

namespace AlteRix.ViewModel
{
    public class ConfigViewModel
    {
        public ConfigResponseModel GetConfigSettings()
        {
            try
            {
                // The access token is sent as the raw Authorization value, with no scheme prefix
                // added.
                var additionalHeaders = new Dictionary<string, string>()
                {
                    {"Authorization", SharedAppManager.Instance.AccessToken },
                    { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId },
                    { "Platform", "Mobile" }
                };

                // The path is appended with no separator, so the base URL must end with a slash.
                // When the token is empty, RequestHelper returns null instead of throwing.
                var reqParam = new RequestParams()
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + "config",
                    AdditionalHeaders = additionalHeaders,
                    Method = eHttpMethod.GET,
                    ContentType = eContentType.JSON
                };

                var response = RequestHelper.GetResponse<ConfigResponseModel>(reqParam, false);
                return response;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
