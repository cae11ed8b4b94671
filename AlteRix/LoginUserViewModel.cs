/*
 * Drives the login screen. It checks the entered credentials, posts them as a password-grant form
 * to the login endpoint, and keeps the response so that SaveCredentials can store the server
 * instance name with the saved user row. Saved users, remembered users, language strings and login
 * data are kept in local SQLite tables through UserLoggedInDetails, LanguageStrings and
 * SQLiteHelper. Shared values such as the base URL, access token and cached lists are on
 * SharedAppManager.Instance. When the device is online, locations and event types are fetched on a
 * background task and cached in Realm or through CaptureDataHandler.
 */
using AlteRix.Services;
using AlteRix.Models;
using Plugin.Connectivity;
using Realms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Net.Http;
using Xamarin.Auth;
using System.Net;

namespace AlteRix
{
    public class LoginUserViewModel
    {
        /// <summary>
        /// Set by Login and read by SaveCredentials. Calling Login first on the same instance makes
        /// the instance name come from the fresh response.
        /// </summary>
        private LoginResponseModel LoginModel;
        private SQLiteHelper sQLiteHelper = SQLiteHelper.getObject;
        /// <summary>
        /// A single record object: SaveCredentials fills and inserts it, and the query methods
        /// below are also called on it, so its fields keep the last values saved.
        /// </summary>
        private UserLoggedInDetails userLoggedIn = new UserLoggedInDetails();
        private LanguageStrings languageStrings = new LanguageStrings();
        private CaptureDataHandler captureEventHandler = new CaptureDataHandler();

        public string UserName { get; set; }
        public string Password { get; set; }
        public string UserSelectedCustomerLicenseId { get; set; }
        /// <summary>
        /// User name and password come from the argument, but the licence id comes from this
        /// instance, so both must be set. Returns true only when all three are non-empty.
        /// </summary>
        public bool Validate(LoginUserViewModel loginViewModel)
        {
            var isLoginSuccessful = false;
            if (!string.IsNullOrEmpty(loginViewModel.UserName) && !string.IsNullOrEmpty(loginViewModel.Password)
                && !string.IsNullOrEmpty(UserSelectedCustomerLicenseId))
            {
                isLoginSuccessful = true;
            }
            return isLoginSuccessful;
        }

        /// <summary>
        /// The URL is built by removing every "msa/" from the base URL and then adding "loginuser".
        /// For example, a base ending in "/msa/" becomes one ending in "/loginuser". The licence id
        /// is sent both as a header and as a form field, and exceptions are rethrown.
        /// </summary>
        public LoginResponseModel Login()
        {
            try
            {
                var additionalHeaders = new Dictionary<string, string>
                {
                    { "CustomerLicenseId", UserSelectedCustomerLicenseId }
                };

                var formParams = new Dictionary<string, string>
                {
                    { "grant_type", "password" },
                    { "username", UserName },
                    { "password", Password },
                    { "customerlicenseid", UserSelectedCustomerLicenseId }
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
        /// Reloads SharedAppManager's remembered-user list from the database, setting it to null
        /// when there are none. Returns at most one entry, mapping user name to licence id. That
        /// entry is the newest remembered user, because GetRememberedUsers orders by
        /// CreatedDateTime descending. Returns an empty dictionary when nobody is remembered.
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
        /// Inserts a new saved-user row using the credentials from the argument and the licence id
        /// from this instance. Nothing happens if any of the three values is null, empty or
        /// whitespace.
        /// </summary>
        public void SaveCredentials(LoginUserViewModel loginViewModel,string CurrentProfileId="",bool isCheckboxSelected = false)
        {
            if (!string.IsNullOrWhiteSpace(loginViewModel.UserName) && !string.IsNullOrWhiteSpace(loginViewModel.Password)
                && !string.IsNullOrWhiteSpace(UserSelectedCustomerLicenseId))
            {
                userLoggedIn.UserName = loginViewModel.UserName;
                userLoggedIn.CustomerLicenseId = UserSelectedCustomerLicenseId;
                userLoggedIn.Password = loginViewModel.Password;
                userLoggedIn.IsRemembered = isCheckboxSelected;
                userLoggedIn.CreatedDateTime = DateTime.Now;
                // Without a login response on this instance, the instance name is copied from the
                // stored row for the same user and licence. GetLoggedInUser returns an empty
                // record when there is no such row, and the name is then null.
                if (LoginModel !=null)
                {
                  userLoggedIn.EntropyInstanceName = LoginModel.EntropyInstanceName;                
                }
                else
                {
                    string serverInstanceName = userLoggedIn.GetLoggedInUser(loginViewModel.UserName, UserSelectedCustomerLicenseId).EntropyInstanceName;
                    userLoggedIn.EntropyInstanceName = serverInstanceName;
                }
                userLoggedIn.InsertLoggedInUser();
                // When more than one saved user row exists after the insert, the whole TouchId
                // table is dropped, which clears the Touch ID setting for every account.
                if ((loginViewModel.UserLoggedInDetails()).Count > 1) 
                {
                    TouchId.DeleteUser();
                }
            }
        }

        /// <summary>
        /// Returns each distinct licence id among the saved users. Distinct keeps the first
        /// occurrence, so the order follows the newest-first list. Returns an empty list when there
        /// are no saved users.
        /// </summary>
        public List<string> LoggedInUserCutomerLicenseIds()
        {
            List<string> allCustomerLicenseIds = new List<string>();
            var loggedInUsers = userLoggedIn.GetLoggedInUsers();
            if (loggedInUsers != null && loggedInUsers.Any())
            {
                var allDistinctIDsList = loggedInUsers.Select(idslist => idslist.CustomerLicenseId).Distinct().ToList();

                allDistinctIDsList.ForEach(id => allCustomerLicenseIds.Add(id));
            }

            var customerIds = allCustomerLicenseIds;
            return customerIds;
        }
       /// <summary>
       /// Loads the cached strings for the most recently saved user (row 0 of the newest-first
       /// list) into SharedAppManager as a key-to-text dictionary. Any failure is swallowed,
       /// including duplicate keys that make ToDictionary throw, and the shared strings then stay
       /// as they were.
       /// </summary>
       public void GetRecentLoggedinUserLanguageStrings()
        {
            try{
                 var loggedInUsers = userLoggedIn.GetLoggedInUsers();
                 if (loggedInUsers != null && loggedInUsers.Any())
                 {
                     List<LanguageStrings> languageDataInfo = languageStrings.GetLanguageStrings(loggedInUsers[0].UserName, loggedInUsers[0].CustomerLicenseId);
                     if (languageDataInfo != null && languageDataInfo.Any())
                     {
                         SharedAppManager.Instance.SetLangStrings(languageDataInfo.ToDictionary(
                         data => data.Key, // Lanugage Key
                         data => data.Text)); // Lanugage  Value
                     }
                 }
            }
            catch
            {

            }
        }

        public bool DeleteCredentials(string userName,string customerLicId)
        {
            return userLoggedIn.DeleteLoggedInUser(userName, customerLicId);
        }

        public bool IsUserLoggedIn(string userName, string customerLicId)
        {
            return userLoggedIn.IsUserLoggedIn(userName, customerLicId);
        }

        public UserLoggedInDetails GetLoggedInUser(string userName, string customerLicId)
        {
            return userLoggedIn.GetLoggedInUser(userName, customerLicId);
        }

        public List<UserLoggedInDetails> UserLoggedInDetails()
        { 
            return userLoggedIn.GetLoggedInUsers();
        }

        /// <summary>
        /// Returns null when no row matches, because GetLoggedInUser then returns a new record
        /// whose nullable ID is unset.
        /// </summary>
        public int? GetLogedInUserID(string userName, string customerLicId)
        {
            var getUserID = userLoggedIn.GetLoggedInUser(userName, customerLicId).ID;
            return getUserID;
        }

        /// <summary>
        /// Returns the shared licence-id list only when it has at least one entry. Otherwise it
        /// returns null rather than an empty list.
        /// </summary>
        public List<string> FillDropdown()
        {
            if (SharedAppManager.Instance.AllCustomerLicenseIds != null && SharedAppManager.Instance.AllCustomerLicenseIds.Count > 0)
            {
                return SharedAppManager.Instance.AllCustomerLicenseIds;
            }

            return null;
        }

        /// <summary>
        /// When offline, the model is read from the Realm cache under the location tag. When
        /// online, the API call runs on a worker task, and after a non-null result every cached
        /// LocationsDetailAPI object is deleted before the new model is added.
        /// </summary>
        public async void GetLocationsApi()
        {
            LocationsInternalModel locationsModel = null;
            if (!CrossConnectivity.Current.IsConnected)
            {
                locationsModel = RealmManager.GetObject<LocationsInternalModel>(SharedAppManager.Instance.GetDatabaseTag(Constants.LocationTag));
            }
            else
            {  
                await Task.Factory.StartNew(() => {
                    locationsModel = CallLocationsInternalApi();               
                });
                if (locationsModel != null)
                {
                    RealmManager.DeleteAllObjects<LocationsDetailAPI>();
                }
                RealmManager.Add(locationsModel);
            }
        }


        /// <summary>
        /// Contacts the server only when online and when no event types are stored locally; a
        /// non-empty local set ends the method early. Fetched types are stored through InsertData
        /// only when the response has at least one.
        /// </summary>
        public async void GetEventsAPI()
        {
            IncidenceResponseModel IncidenceResponseModel = new IncidenceResponseModel();
            if (CrossConnectivity.Current.IsConnected)
            {
                List<EventTypes> eventData = new List<EventTypes>();
                eventData = captureEventHandler.FetchEventsData();
                if(eventData!=null && eventData.Count>0)
                    return;
                await Task.Factory.StartNew(() => {
                    IncidenceResponseModel = captureEventHandler.GetEvents();
                });
                if (IncidenceResponseModel != null && IncidenceResponseModel.EventTypes.Count>0)
                {
                    List<EventTypes> events = captureEventHandler.InsertData(IncidenceResponseModel);                
                }
            }
        }


        /// <summary>
        /// Sends the access token as Authorization, plus the licence id and Platform "Mobile", with
        /// the user name formatted into the GetLocations path. The response is tagged with the
        /// location database tag, which is the key GetLocationsApi reads back when offline. Any
        /// exception, including one from a null response, gives null.
        /// </summary>
        private LocationsInternalModel CallLocationsInternalApi()
        {
            try
            {
                var additionalHeaders = new Dictionary<string, string>();
                additionalHeaders.Add("Authorization", SharedAppManager.Instance.AccessToken);
                additionalHeaders.Add("CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId);
                additionalHeaders.Add("Platform", "Mobile");
                LocationsInternalModel response = RequestHelper.GetResponse<LocationsInternalModel>(
                      new RequestParams
                      {
                          Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.GetLocations, SharedAppManager.Instance.UserName),
                          AdditionalHeaders = additionalHeaders,
                          Method = eHttpMethod.GET,
                          PostData = null,
                          ContentType = eContentType.JSON
                      }); ;
                response.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.LocationTag);
                return response;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        
        /// <summary>
        /// Writes every entry of the shared language dictionary as a LanguageStrings row for this
        /// user and licence. Each key is written with its own InsertOrReplace call and stamped with
        /// the current time.
        /// </summary>
        public void InsertIntoTable(string userName, string customerLicenseId)
        {
            foreach (KeyValuePair<string, string> pair in SharedAppManager.Instance.LangStrings)
            {
                LanguageStrings languageObject = new LanguageStrings
                {
                    UserName = userName,
                    CustomerLicenseId = customerLicenseId,
                    Key = pair.Key,
                    Text = pair.Value,
                    DateTime = DateTime.Now
                };
               sQLiteHelper.InsertOrReplace<LanguageStrings>(languageObject);
            }
        }

        /// <summary>
        /// Ignores a null response or one with no user name, and does nothing when the LoginData
        /// table is missing. Any existing row for the user and this instance's selected licence id
        /// is deleted first and then the new row is written, so that pair is left with just the new
        /// row.
        /// </summary>
        public void InsertLoginInfo(LoginResponseModel loginResponseModel)
        {
            if (loginResponseModel != null && !String.IsNullOrEmpty(loginResponseModel.UserName))
            {
                if (sQLiteHelper.TableExists<LoginData>("LoginData"))
                {
                    var query = sQLiteHelper.DeleteDataByQuery<LoginData>(string.Format(@"Delete from LoginData
                    where UserName='{0}' and CustomerLicenseId='{1}'",
                     StringExtensionClass.ValidUserName(loginResponseModel.UserName), EscapeSqlValue(UserSelectedCustomerLicenseId)));
                    LoginData data = new LoginData
                    {
                        UserName = loginResponseModel.UserName,
                        CustomerLicenseId = UserSelectedCustomerLicenseId,
                        EntropyInstanceName = loginResponseModel.ServerInstanceName(),
                        Status = loginResponseModel.Status,
                        DefaultLanguage = loginResponseModel.DefaultLanguage,
                        EntropyVersion = loginResponseModel.ServerVersionName(),
                        TimezoneOffset = loginResponseModel.TimezoneOffset,
                        FirstName = loginResponseModel.FirstName,
                        LastName = loginResponseModel.LastName,
                        Email = loginResponseModel.Email,
                        CurrentProfileId = loginResponseModel.currentProfileId
                    };
                    sQLiteHelper.InsertOrReplace<LoginData>(data);
                }
            }
        }

        public List<LoginData> FetchLoginInfoFromDB(string username,string customerLicenseId)
        {
            List<LoginData> loginInfo = new List<LoginData>();
            if (sQLiteHelper.TableExists<LoginData>("LoginData"))
            {
                loginInfo = sQLiteHelper.QueryDatabase<LoginData>(string.Format(
                   @"Select * from LoginData where UserName='{0}' and CustomerLicenseId='{1}'", EscapeSqlValue(username), EscapeSqlValue(customerLicenseId)));
            }            
            return loginInfo;
        }

        /// <summary>
        /// Doubles each single quote so the value fits inside a quoted SQL literal; for example,
        /// it's becomes it''s. Null stays null.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value?.Replace("'", "''");
        }

    }
}
