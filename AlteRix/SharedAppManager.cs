/*
 * Process-wide singleton that holds the signed-in session: token, user name, licence id, profile
 * id, language strings and app details. Callers write this state through the Set methods and read
 * it through get-only properties. The tag builders join an identifier with the current user name
 * and licence id, so stored records stay separate per user and licence. The tag builders and
 * GetMSABaseURL read this shared state, so a session must be set before they are called.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.IO;

namespace AlteRix
{
    public sealed class SharedAppManager
    {
        /// <summary>
        /// Created by the static initializer. Together with the private constructor, this makes
        /// Instance return the same object to every caller.
        /// </summary>
        private static readonly SharedAppManager INSTANCE = new SharedAppManager();

        private SharedAppManager()
        {
        }

        public static SharedAppManager Instance
        {
            get
            {
                return INSTANCE;
            }
        }

        private string _AccessToken { get; set; }
        private string _UserName { get; set; }
        private string _CustomerLicenseId { get; set; }
        private string _AppVersion { get; set; }
        private string _BuildNumber { get; set; }
        private int _SessionTime { get; set; }
        private List<AccessTokenResponseModel> _AccessTokenResponseModel { get; set; }
        private List<string> _AllCustomerLicenseIds { get; set; }
        private List<LoginResponseModel> _CurrentLoggedInUserDetails { get; set; }
        private List<UserLoggedInDetails> _RememberUserLoggedInDetails { get; set; }
        private Dictionary<string, string> _LangStrings { get; set; }
        private string _EntropyInstanceName { get; set; }

        private string _DefaultLanguage { get; set; }

        public int SessionTime => _SessionTime;
        
        private string _CurrentProfileId { get; set; }
        public string CurrentProfileID => _CurrentProfileId;
        public string AccessToken => _AccessToken;
        public string CustomerLicenseId => _CustomerLicenseId;
        /// <summary>
        /// Apostrophes are escaped through ValidUserName, so "o'neil" comes back as "o%27neil". A
        /// null _UserName yields null, because ValidUserName catches the exception and returns its
        /// input.
        /// </summary>
        public string UserName => _UserName.ValidUserName();
        public string AppVersion => _AppVersion;
        public string BuildNumber => _BuildNumber;
        public string EntropyInstanceName => _EntropyInstanceName;
        public List<AccessTokenResponseModel> AccessTokenResponseModel => _AccessTokenResponseModel;
        public List<string> AllCustomerLicenseIds => _AllCustomerLicenseIds;
        public List<LoginResponseModel> CurrentLoggedInUserDetails => _CurrentLoggedInUserDetails;
        public List<UserLoggedInDetails> RememberUserLoggedInDetails => _RememberUserLoggedInDetails;
        public Dictionary<string, string> LangStrings => _LangStrings;
        public string DefaultLanguage => _DefaultLanguage;

        public string GetProfileIdTag(string profileId)
        {
            // Joins the parts with no separator: profile "12", user "ann" and licence "7" give
            // "12ann7". The user name here is the escaped form.
            return $"{profileId}{Instance.UserName}{Instance.CustomerLicenseId}";
        }

        public void SetCurrentProfileId(string currentProfileId)
        {
            _CurrentProfileId = currentProfileId;
        }

        public string GetCurrentProfileId()
        {
            return _CurrentProfileId;
        }

        /// <summary>
        /// Replaces any earlier response with a one-element list. The "Bearer " prefix makes
        /// AccessToken usable as-is as an HTTP Authorization header value.
        /// </summary>
        public void SetUserSession(AccessTokenResponseModel model)
        {
            _AccessTokenResponseModel = new List<AccessTokenResponseModel>() {model};
            _AccessToken = "Bearer " + model.access_token;
            _CustomerLicenseId = model.customerLicenseId;
            _UserName = model.username;
        }
        /// <summary>
        /// Sets only the user name and licence id. The token and the stored response list keep
        /// whatever values they already held.
        /// </summary>
        public void SetUserSessionForOffline(string userName, string customerLicId)
        {
            _UserName = userName;
            _CustomerLicenseId = customerLicId;
        }
        public void SetEntropyName(string entropyName)
        {
            _EntropyInstanceName = entropyName;
        }

        public void SetSessionTime(int SessionTime)
        {
            _SessionTime = SessionTime;
        }

        public void SetAppVersion(string appVersion)
        {
            _AppVersion = appVersion;
        }
        public void SetBuildNumber(string buildNumber)
        {
            _BuildNumber = buildNumber;
        }

        public void SetCustomerLicensceIDs(List<string> licensceIds)
        {
            _AllCustomerLicenseIds = licensceIds;
        }

        public void SetCurrentLoggedInUserDetails(LoginResponseModel currentUser)
        {
            _CurrentLoggedInUserDetails = new List<LoginResponseModel>() { currentUser };
        }

        public void SetRememberUserLoggedInDetails(List<UserLoggedInDetails> userDetail)
        {
            _RememberUserLoggedInDetails = userDetail;
        }

        public void SetLangStrings(Dictionary<string, string> stringDict)
        {
            _LangStrings = stringDict;
        }

        /// <summary>
        /// Keeps the first text seen for each key, so later duplicates are dropped. For example,
        /// entries (A,"x") and then (A,"y") leave A mapped to "x". The new dictionary replaces the
        /// old one rather than merging with it.
        /// </summary>
        public void SetLangStrings(List<LanguageStringDetailsModel> LanguageStrings)
        {

            Dictionary<string, string> langStringDictionary = new Dictionary<string, string>();

            foreach (var langString in LanguageStrings)
            {
                if (!langStringDictionary.ContainsKey(langString.Key))
                {
                    langStringDictionary.Add(langString.Key, langString.Text);
                }
            }

            _LangStrings = langStringDictionary;
        }
        public void SetDefaultLanguage(string language)
        {
            _DefaultLanguage = language;
        }

        /// <summary>
        /// Resets only the token, response list, licence id and user name. Profile id, login
        /// details, language strings, licence list and version data survive.
        /// </summary>
        public void ClearUserSession()
        {
            _AccessTokenResponseModel = null;
            _AccessToken = null;
            _CustomerLicenseId = null;
            _UserName = null;
        }

        /// <summary>
        /// Looks up on-premise settings for the current licence id. Their domain is used when it is
        /// non-empty; otherwise AppSettings.BaseURI is used. GetImageUrl builds image links on top
        /// of this result.
        /// </summary>
        public string GetMSABaseURL()
        {
            OnPremiseMSA onPremiseMSA= new OnPremiseMSA();
            var onPremise = onPremiseMSA.GetOnPremise(_CustomerLicenseId);
            string baseUrl;
            if (!string.IsNullOrEmpty(onPremise.OnPremiseMSADomain))
            {
                baseUrl= onPremise.OnPremiseMSADomain;
            }
            else
            {
                baseUrl = AppSettings.BaseURI;
            }
            return baseUrl;
        }

        /// <summary>
        /// Finds a stored response whose username matches case-insensitively and whose licence id
        /// matches exactly. It is valid only while that response's expires time lies after the
        /// current UTC time. A missing list, an empty list or no match gives false, and an
        /// unparseable expires value throws.
        /// </summary>
        public bool IsValidAccessToken(string username, string customerLicenseId)
        {
            var valid = false;
            if(_AccessTokenResponseModel != null && _AccessTokenResponseModel.Count >0 )
            {
                var user = _AccessTokenResponseModel.Find(x => (x.username.Equals(username, StringComparison.InvariantCultureIgnoreCase) && x.customerLicenseId == customerLicenseId));
                if(user!= null)
                {
                    valid |= (DateTimeOffset.Parse(user.expires).UtcDateTime > DateTime.UtcNow);
                }          
            }
            return valid;
        }


        /// <summary>
        /// Builds the same format as GetProfileIdTag: identifier 3 with user "ann" and licence "7"
        /// gives "3ann7".
        /// </summary>
        public string GetDatabaseTag(int identifier)
        {
            return $"{identifier}{Instance.UserName}{Instance.CustomerLicenseId}";
        }

        public string GetDatabaseTag(string identifier)
        {
            return $"{identifier}{Instance.UserName}{Instance.CustomerLicenseId}";
        }

        /// <summary>
        /// Adds the current profile id after the identifier: "5" with profile "12", user "ann" and
        /// licence "7" gives "512ann7".
        /// </summary>
        public string GetUnifiedDatabaseTag(string identifier)
        {
            return $"{identifier}{Instance.CurrentProfileID}{Instance.UserName}{Instance.CustomerLicenseId}";
        }

        public string GetTempServiceRequestDownloadFolder()
        {
            // Creates the folder under MyDocuments on first use, so each caller receives a path
            // that exists.
            var databasePath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/TempServiceRequest";
            if (!Directory.Exists(databasePath))
            {
                Directory.CreateDirectory(databasePath);
            }
            return databasePath;
        }

        /// <summary>
        /// Deletes only the files directly inside the folder. Subfolders and the folder itself
        /// remain, and the folder is created first if it is absent.
        /// </summary>
        public void DeleteTempServiceRequestDownloadFolder()
        {

            var files = Directory.EnumerateFiles(GetTempServiceRequestDownloadFolder());
            foreach (var file in files)
            {
                File.Delete(file);
            }
        }
    }
}
