/*
 * Sends a password change request as JSON to the "changepassword" endpoint under the MSA base URL.
 * Its headers are taken from SharedAppManager, so the license id and access token must already be
 * set there. Validation is a separate presence check, and ChangePassword does not call it.
 */
using System;
using System.Collections.Generic;
using AlteRix.Services;

namespace AlteRix.Models
{
    public class ChangePasswordViewModel
    {
        public string UserName { get; set; }

        public string CurrentPassword { get; set; }

        public string NewPassword { get; set; }

        public string NewPasswordConfirmation { get; set; }

        public ChangePasswordModel ChangePassword(ChangePasswordViewModel change)
        {

            try
            {
                // The AccessToken value is placed in the Authorization header exactly as stored,
                // with no scheme prefix added here.
                var dictionary = new Dictionary<string, string>
                {
                    { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId },
                    { "Authorization",SharedAppManager.Instance.AccessToken }
                };

                ChangePasswordModel changePasswordModel =
                     RequestHelper.GetResponse<ChangePasswordModel>(new RequestParams()
                     {
                         Url = SharedAppManager.Instance.GetMSABaseURL() + "changepassword",
                         AdditionalHeaders = dictionary,
                         Method = eHttpMethod.POST,
                         PostData = change,
                         ContentType = eContentType.JSON
                     }, false, null);

                return changePasswordModel;
            }
            catch (Exception e)
            {

                throw e;
            }
        }

        /// <summary>
        /// Returns false when any of the shared UserName or CustomerLicenseId, or the current, new
        /// or confirmation password, is null or empty. UserName on the passed model is not checked.
        /// </summary>
        public bool Validation(ChangePasswordViewModel change)
        {
            if (string.IsNullOrEmpty(SharedAppManager.Instance.UserName) || string.IsNullOrEmpty(change.CurrentPassword)
            || string.IsNullOrEmpty(change.NewPassword) || string.IsNullOrEmpty(change.NewPasswordConfirmation) || string.IsNullOrEmpty(SharedAppManager.Instance.CustomerLicenseId))
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }
}
