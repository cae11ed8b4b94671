/*
 * Models the token and login responses deserialised from JSON. Most properties bind by matching
 * the JSON key names as they stand. The two date keys begin with a dot, which a C# identifier
 * cannot, so they need explicit JsonProperty mappings. LoginResponseModel inherits every token
 * field and adds user, licence and server details. SharedAppManager stores these objects and reads
 * access_token, username, customerLicenseId and expires from them.
 */
using System;

namespace AlteRix
{
    public class AccessTokenResponseModel
    {
        public string currentProfileId { get; set; }
        public string access_token { get; set; }
        public string token_type { get; set; }
        public int expires_in { get; set; }
        public string refresh_token { get; set; }
        public string username { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = ".issued")]
        public string issued { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = ".expires")]
        public string expires { get; set; }
        public string customerLicenseId { get; set; }
        public string error { get; set; }
        public string error_description { get; set; }
    }

    public class LoginResponseModel: AccessTokenResponseModel
    {
       
        public string UserName { get; set; }
        public string Status { get; set; }
        public string LicenceLevel { get; set; }
        public string DefaultLanguage { get; set; }
        public string TimezoneOffset { get; set; }

        public string EntropyVersion { get; set; }
        public string EntropyInstanceName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }

        public string ExpiryStatus {get;set;}
        public string ExpiryTitle { get; set; }
        public string ExpiryMessage { get; set; }

        public string Version { get; set; }
        public string InstanceName { get; set; }
        public string CurrentProfileId { get; set; }

        /// <summary>
        /// Returns EntropyInstanceName, not InstanceName; ServerVersionName below likewise returns
        /// EntropyVersion, not Version.
        /// </summary>
        public string ServerInstanceName()
        {
            return EntropyInstanceName;
        }
        public string ServerVersionName()
        {
            return EntropyVersion;
        }
    }
}
