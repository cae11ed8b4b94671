/*
 * Registers a new user by posting the filled-in view model to the registeruser endpoint, and
 * checks the registration input beforehand. RegisterUser and Validation read the instance passed
 * to them, not this one. The customer license ID travels as a header, and the object itself is the
 * request body. Storing a default location is handed to a private UserDefaultLocation.
 */
using System;
using AlteRix.Models;
using RestSharp;
using AlteRix.Services;
using System.Collections.Generic;

namespace AlteRix
{
    public class RegisterUserViewModel
    {
        public string UserName { get; set; }
        public string NewPassword { get; set; }
        public string NewPasswordConfirmation { get; set; }
        public string TimezoneOffset { get; set; }
        public string CustomerLicenseId { get; set; }


        private UserDefaultLocation userDefaultLocation = new UserDefaultLocation();

        public RegisterResponseModel RegisterUser(RegisterUserViewModel register)
        {   
            try
            {
                Dictionary<string, string> headers = new Dictionary<string, string>() { 
                    { "CustomerLicenseId", register.CustomerLicenseId }
                };

                // Unlike the profile calls, PostData here is the view-model object itself rather
                // than a JSON string, and no Authorization header is sent.
                RegisterResponseModel model = RequestHelper.GetResponse<RegisterResponseModel>(new RequestParams{ Url = SharedAppManager.Instance.GetMSABaseURL() + "registeruser", AdditionalHeaders = headers, Method = eHttpMethod.POST, PostData = register, ContentType = eContentType.JSON });
                return model;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Validation passes only when all five string properties are neither null nor empty; it
        /// does not compare the two passwords.
        /// </summary>
        public bool Validation(RegisterUserViewModel register)
        {
            if (String.IsNullOrEmpty(register.UserName) || String.IsNullOrEmpty(register.NewPassword) || 
                String.IsNullOrEmpty(register.NewPasswordConfirmation) || String.IsNullOrEmpty(register.TimezoneOffset) || 
                String.IsNullOrEmpty(register.CustomerLicenseId))
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// A valid password has at least 8 characters, at least one letter of either case, and at
        /// least one digit; other characters are allowed. For example, "abcdefg1" passes,
        /// "abcdefgh" fails for lack of a digit, and "ab1" fails on length without scanning. A null
        /// password throws ArgumentNullException.
        /// </summary>
        public bool ValidatePassword(string password)
        {
            if (password == null) throw new ArgumentNullException();
            bool length = password.Length >= 8;
            bool digit = false;
            bool ch = false;

            if (length)
            {
                foreach (char c in password)
                {
                    if (Char.IsUpper(c) || Char.IsLower(c)) ch = true;
                    else if (Char.IsDigit(c)) digit = true;
                }
            }
            return length && digit && ch;
        }
        public void InsertUserDefaultLocation(UserDefaultLocation userDefault)
        {
            userDefaultLocation.InsertData(userDefault);
        }
    }

    public class TimeZoneModel
    {
        public string BaseUtcOffset { get; set; }
        public string TimeZoneId { get; set; }
    }
}
