/*
 * A second login view model that sends the same login request and does the same remembered-user
 * lookup as LoginUserViewModel. Login reads UserName and UserSelectedCustomerLicenseId, while
 * Validate reads Username and CustomerLicenseId, so callers must fill whichever pair the method
 * they call uses. The SaveCredentials overload that takes a LoginUserViewModel inserts a
 * saved-user row through the shared UserLoggedInDetails record.
 */
using AlteRix.Services;
using AlteRix.Models;
using Plugin.Connectivity;
using Realms;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.Net.Http;
using Xamarin.Auth;

namespace AlteRix
{
    public class LoginViewModel
    {
        private LoginResponseModel LoginModel;
        private SQLiteHelper sQLiteHelper = SQLiteHelper.getObject;
        private UserLoggedInDetails userLoggedIn = new UserLoggedInDetails();
        private LanguageStrings languageStrings = new LanguageStrings();
        private CaptureDataHandler captureEventHandler = new CaptureDataHandler();

        /// <summary>
        /// UserName and Username are separate properties: Login sends UserName, while Validate and
        /// the first SaveCredentials read Username.
        /// </summary>
        public string UserName { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string CustomerLicenseId { get; set; }
        public string UserSelectedCustomerLicenseId { get; set; }
        /// <summary>
        /// True only when Username, Password and CustomerLicenseId on the argument are all
        /// non-empty.
        /// </summary>
        public bool Validate(LoginViewModel loginViewModel)
        {
            bool isLoginSuccessful = false;
            if (!string.IsNullOrEmpty(loginViewModel.Username) && !string.IsNullOrEmpty(loginViewModel.Password) 
                && !string.IsNullOrEmpty(loginViewModel.CustomerLicenseId))
            {
                isLoginSuccessful = true;
            }
            return isLoginSuccessful;
        }

        public void SaveCredentials(LoginViewModel loginViewModel)
        {
            if (!string.IsNullOrWhiteSpace(loginViewModel.Username) && !string.IsNullOrWhiteSpace(loginViewModel.Password)
                && !string.IsNullOrWhiteSpace(loginViewModel.CustomerLicenseId))
            {
                var userLoggedIn = new Account();
                userLoggedIn.Username = loginViewModel.Username;
                userLoggedIn.Properties.Add("Password", loginViewModel.Password);
                userLoggedIn.Properties.Add("CustomerLicenseId", loginViewModel.CustomerLicenseId);
            }
        }

        /// <summary>
        /// Every "msa/" is removed from the base URL before "loginuser" is added. The credentials
        /// go as password-grant form fields, and the selected licence id is sent as both header and
        /// field. The response is kept for the second SaveCredentials, and exceptions are rethrown.
        /// </summary>
        public LoginResponseModel Login()
        {
            try
            {
                var additionalHeaders = new Dictionary<string, string>
                {
                    { "CustomerLicenseId", this.UserSelectedCustomerLicenseId }
                };

                var formParams = new Dictionary<string, string>
                {
                    { "grant_type", "password" },
                    { "username", this.UserName },
                    { "password", this.Password },
                    { "customerlicenseid", this.UserSelectedCustomerLicenseId }
                };

                LoginResponseModel response = RequestHelper.GetResponse<LoginResponseModel>(
                         new RequestParams
                         {
                             Url = SharedAppManager.Instance.GetMSABaseURL().Replace("msa/", "") + "loginuser",
                             AdditionalHeaders = additionalHeaders,
                             Method = eHttpMethod.POST,
                             PostData = formParams,
                             ContentType = eContentType.FORMDATA
                         });
                LoginModel = response;
                return response;            
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reloads the shared remembered-user list, setting it to null when empty. Returns the
        /// newest remembered user as a single user-name-to-licence-id entry, or an empty
        /// dictionary.
        /// </summary>
        public Dictionary<string, string> RememberMe()
        {
            Dictionary<string, string> Users = new Dictionary<string, string>();
            var rememberedUsers = userLoggedIn.GetRememberedUsers();
            if (rememberedUsers != null && rememberedUsers.Any())
            {
                SharedAppManager.Instance.SetRememberUserLoggedInDetails(rememberedUsers);
            }
            else
            {
                SharedAppManager.Instance.SetRememberUserLoggedInDetails(null);
            }
            if (SharedAppManager.Instance.RememberUserLoggedInDetails != null &&
                SharedAppManager.Instance.RememberUserLoggedInDetails.Count > 0)
            {
                UserLoggedInDetails DefaultUsers = SharedAppManager.Instance.RememberUserLoggedInDetails.FirstOrDefault(x => x.IsRemembered == true);
                if (DefaultUsers != null)
                {
                    Users.Add(DefaultUsers.UserName, DefaultUsers.CustomerLicenseId);
                }
            }
            return Users;

        }
        /// <summary>
        /// Takes user name and password from a LoginUserViewModel but the licence id from this
        /// instance, and requires all three to be non-blank. After a Login on this object, the
        /// instance name comes from LoginModel.InstanceName; otherwise it comes from the stored
        /// row, or is null when there is none. Once more than one saved user exists, the TouchId
        /// table is dropped.
        /// </summary>
        public void SaveCredentials(LoginUserViewModel loginViewModel, bool isCheckboxSelected = false)
        {
            if (!string.IsNullOrWhiteSpace(loginViewModel.UserName) && !string.IsNullOrWhiteSpace(loginViewModel.Password)
                && !string.IsNullOrWhiteSpace(UserSelectedCustomerLicenseId))
            {
                userLoggedIn.UserName = loginViewModel.UserName;
                userLoggedIn.CustomerLicenseId = UserSelectedCustomerLicenseId;
                userLoggedIn.Password = loginViewModel.Password;
                userLoggedIn.IsRemembered = isCheckboxSelected;
                userLoggedIn.CreatedDateTime = DateTime.Now;
                if (LoginModel != null)
                {
                    userLoggedIn.EntropyInstanceName = LoginModel.InstanceName;

                }
                else
                {
                    string serverInstanceName = userLoggedIn.GetLoggedInUser(loginViewModel.UserName, UserSelectedCustomerLicenseId).EntropyInstanceName;
                    userLoggedIn.EntropyInstanceName = serverInstanceName;
                }
                userLoggedIn.InsertLoggedInUser();
                if ((loginViewModel.UserLoggedInDetails()).Count > 1)
                {
                    TouchId.DeleteUser();
                }
            }
        }
       } }
