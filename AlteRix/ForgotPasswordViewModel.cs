/*
 * Holds a user name and customer licence id for a password reset and checks that both are filled
 * in. It posts this object as JSON to the base URL plus the ForgotPassword path, and also sends
 * the licence id as a CustomerLicenseId header.
 */
using AlteRix.Services;
using System;
using System.Collections.Generic;

namespace AlteRix
{
    public class ForgotPasswordViewModel
    {
        public string UserName { get; set; }
        public string CustomerLicenseId { get; set; }

        /// <summary>
        /// The request body and header are built from this instance's properties, so set UserName
        /// and CustomerLicenseId on it before calling. Request exceptions are rethrown to the
        /// caller.
        /// </summary>
        public ResponseModel ForgotPassword(ForgotPasswordViewModel forgot = null)
        {
            try
            {
                var additionalHeaders = new Dictionary<string, string>
                {
                    { "CustomerLicenseId", CustomerLicenseId }
                };
                ResponseModel response = RequestHelper.GetResponse<ResponseModel>(
                           new RequestParams
                           {
                               Url = SharedAppManager.Instance.GetMSABaseURL() + AppAPI.ForgotPassword,
                               AdditionalHeaders = additionalHeaders,
                               Method = eHttpMethod.POST,
                               PostData = this,
                               ContentType = eContentType.JSON
                           }); ; 
                return response;

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Both overloads return false when either field is null or empty. This one checks the
        /// passed object, and the other checks this instance.
        /// </summary>
        public bool Validation(ForgotPasswordViewModel forgot)
        {
            if (string.IsNullOrEmpty(forgot.UserName) || string.IsNullOrEmpty(forgot.CustomerLicenseId))
            {
                return false;
            }
            return true;
        }

        public bool Validation()
        {
            if (string.IsNullOrEmpty(UserName) || string.IsNullOrEmpty(CustomerLicenseId))
            {
                return false;
            }
            return true;
        }
    }
}
