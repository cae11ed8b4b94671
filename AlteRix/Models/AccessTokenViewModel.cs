/*
 * Posts a form-data login request to the "loginuser" endpoint and returns the parsed
 * AccessTokenResponseModel. The grant type, username, password and license id are read from the
 * instance passed in, not from this one. GetUserPassword looks up a stored user through
 * UserLoggedInDetails and returns that user's password.
 */
using AlteRix.Services;
using System;
using System.Collections.Generic;

namespace AlteRix.Models
{
  public  class AccessTokenViewModel
    {
        public string grant_type { get; set; }

        public string password { get; set; }

        public string username { get; set; }

        public string customerLicenseId { get; set; }

        /// <summary>
        /// Created in the constructor, so GetUserPassword can call it without a null check.
        /// </summary>
        private UserLoggedInDetails userLoggedInDetails;

        public AccessTokenViewModel()
        {
            userLoggedInDetails = new UserLoggedInDetails();
        }

        public AccessTokenResponseModel FetchAccessToken(AccessTokenViewModel accessTokenViewModel)
        {
            try
            {
                // The license id goes out twice: once as this header and once as the lowercase
                // "customerlicenseid" form field below.
                var dictionaryHeaders = new Dictionary<string, string>
                {
                    { "CustomerLicenseId", accessTokenViewModel.customerLicenseId }
                };

                var accessTokenResponseModel = new AccessTokenResponseModel();

                var dictionaryPayload = new Dictionary<string, string>
                {
                    { "grant_type", accessTokenViewModel.grant_type },
                    { "username", accessTokenViewModel.username },
                    { "password", accessTokenViewModel.password },
                    {"customerlicenseid",accessTokenViewModel.customerLicenseId }


                };

                // Despite its name, this holds the MSA base URL, not a token.
                var accessToken = SharedAppManager.Instance.GetMSABaseURL();

                var requestParam = new RequestParams()
                {
                    Url = accessToken.Replace("msa/", "") + "loginuser",
                    AdditionalHeaders = dictionaryHeaders,
                    Method = eHttpMethod.POST,
                    PostData = dictionaryPayload,
                    ContentType = eContentType.FORMDATA

                };

                AccessTokenResponseModel accessTokenViewModel1 =
                     RequestHelper.GetResponse<AccessTokenResponseModel>(requestParam, false, null);

                return accessTokenViewModel1;
            }
            catch (Exception e)
            {

                throw e;
            }
        }

        public String GetUserPassword(string username, string customerLicenseId)
        {

            // An empty string is returned when no logged-in user matches the username and license
            // id.
            var userPassword = String.Empty;
            var userLoggedInDetails = this.userLoggedInDetails.GetLoggedInUser(username, customerLicenseId);
            if (userLoggedInDetails != null)
            {
                userPassword = userLoggedInDetails.Password;
            }
            return userPassword;
        }
    }
}
