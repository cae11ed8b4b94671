// Stand-in for the MSA server: the records it keeps about users, licences and sessions.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace SYDALIX.Server
{
    /// <summary>
    /// A user of one customer licence, as data/users.json holds it.
    /// </summary>
    public class UserRecord
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string CustomerLicenseId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Status { get; set; }
        public string LicenceLevel { get; set; }
        public string DefaultLanguage { get; set; }
        public string TimezoneOffset { get; set; }
        public string TimeZoneId { get; set; }
        public string CurrentProfileId { get; set; }
        public string PasswordChangedOn { get; set; }
        public List<ProfileRecord> Profiles { get; set; } = new List<ProfileRecord>();
    }

    /// <summary>
    /// One profile (role) a user can switch to.
    /// </summary>
    public class ProfileRecord
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Member { get; set; }
    }

    /// <summary>
    /// A customer licence: its server instance and its settings, as data/licences.json holds it.
    /// </summary>
    public class LicenceRecord
    {
        public string CustomerLicenseId { get; set; }
        public string InstanceName { get; set; }
        public string ServerVersion { get; set; }
        public string CompanyName { get; set; }
        public string CompanyLogo { get; set; }
        public int SessionExpireMinutes { get; set; }
        public int TokenLifetimeMinutes { get; set; }
        public int PasswordExpiryDays { get; set; }
        public bool AllowRegistration { get; set; }
    }

    /// <summary>
    /// A bearer token handed out by loginuser.
    /// </summary>
    public class Session
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public string UserName { get; set; }
        public string CustomerLicenseId { get; set; }
        public DateTime IssuedUtc { get; set; }
        public DateTime ExpiresUtc { get; set; }
    }

    /// <summary>
    /// The records of one customer licence, seeded from data/&lt;licence id&gt;/ and changed by what is posted.
    /// Each list holds objects in the shape the app's models read.
    /// </summary>
    public class Tenant
    {
        public string CustomerLicenseId { get; set; }
        public string Folder { get; set; }
        public JObject Menu { get; set; }
        public JArray Tree { get; set; }
        public JArray EventTypes { get; set; }
        public JArray Categories { get; set; }
        public JArray Updates { get; set; }
        public JArray Audits { get; set; }
        public JArray Tasks { get; set; }
        public JArray Checklists { get; set; }
        public JObject AuditForms { get; set; }
        public JArray Actions { get; set; }
        public JArray Findings { get; set; }
        public JArray NorlaniaFindings { get; set; }
        public JObject ActionForms { get; set; }
        public JObject UnifiedAudits { get; set; }
        public List<JObject> UpdateEvents { get; } = new List<JObject>();
        public List<JObject> PushRegistrations { get; } = new List<JObject>();
        public List<JObject> Incidents { get; } = new List<JObject>();
        public List<JObject> PasswordResetRequests { get; } = new List<JObject>();
    }
}
