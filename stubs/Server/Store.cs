// Stand-in for the MSA server: what it holds. Seeded from the data folder (users, licences, versions, language strings
// and one folder of records per customer licence); what the app posts changes it in memory for the life of the server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SYDALIX.Server
{
    public class Store
    {
        private readonly List<UserRecord> users;
        private readonly List<LicenceRecord> licences;
        private readonly Dictionary<string, Tenant> tenants = new Dictionary<string, Tenant>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>(StringComparer.Ordinal);
        private readonly Dictionary<string, Dictionary<string, string>> languages = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        public const string FallbackLanguage = "en-GB";

        public Store(string dataDir)
        {
            DataDir = Path.GetFullPath(dataDir);
            users = ReadFile<List<UserRecord>>("users.json") ?? new List<UserRecord>();
            licences = ReadFile<List<LicenceRecord>>("licences.json") ?? new List<LicenceRecord>();
            Versions = ReadFile<JObject>("versions.json") ?? new JObject();
        }

        public string DataDir { get; }

        public JObject Versions { get; }

        public IReadOnlyList<UserRecord> Users => users;

        #region Users and licences

        public LicenceRecord FindLicence(string customerLicenseId)
        {
            return licences.FirstOrDefault(l => string.Equals(l.CustomerLicenseId, customerLicenseId?.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        public UserRecord FindUser(string userName, string customerLicenseId)
        {
            return users.FirstOrDefault(u => string.Equals(u.UserName, userName?.Trim(), StringComparison.OrdinalIgnoreCase)
                && string.Equals(u.CustomerLicenseId, customerLicenseId?.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        public void AddUser(UserRecord user)
        {
            users.Add(user);
        }

        #endregion

        #region Sessions

        public Session OpenSession(UserRecord user, LicenceRecord licence)
        {
            int minutes = licence.TokenLifetimeMinutes > 0 ? licence.TokenLifetimeMinutes : 60;
            var now = DateTime.UtcNow;
            var session = new Session
            {
                AccessToken = NewToken(),
                RefreshToken = NewToken(),
                UserName = user.UserName,
                CustomerLicenseId = user.CustomerLicenseId,
                IssuedUtc = new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerSecond, DateTimeKind.Utc),
            };
            session.ExpiresUtc = session.IssuedUtc.AddMinutes(minutes);
            sessions[session.AccessToken] = session;
            return session;
        }

        /// <summary>
        /// The live session of a bearer token, or null when the token is unknown or has expired.
        /// </summary>
        public Session FindSession(string accessToken)
        {
            if (string.IsNullOrEmpty(accessToken) || !sessions.TryGetValue(accessToken, out Session session))
            {
                return null;
            }
            if (session.ExpiresUtc <= DateTime.UtcNow)
            {
                sessions.Remove(accessToken);
                return null;
            }
            return session;
        }

        public Session FindSessionByRefreshToken(string refreshToken)
        {
            return sessions.Values.FirstOrDefault(s => s.RefreshToken == refreshToken);
        }

        public void CloseSession(Session session)
        {
            sessions.Remove(session.AccessToken);
        }

        private static string NewToken()
        {
            return Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        #endregion

        #region Language strings

        /// <summary>
        /// The language strings of a language, each key the fallback language has and this one lacks taken from the fallback.
        /// </summary>
        public Dictionary<string, string> LanguageStrings(string language)
        {
            var result = new Dictionary<string, string>(LoadLanguage(FallbackLanguage));
            if (!string.IsNullOrEmpty(language) && !string.Equals(language, FallbackLanguage, StringComparison.OrdinalIgnoreCase))
            {
                foreach (var pair in LoadLanguage(language))
                {
                    result[pair.Key] = pair.Value;
                }
            }
            return result;
        }

        private Dictionary<string, string> LoadLanguage(string language)
        {
            if (!languages.TryGetValue(language, out Dictionary<string, string> strings))
            {
                strings = ReadFile<Dictionary<string, string>>(Path.Combine("languages", language + ".json")) ?? new Dictionary<string, string>();
                languages[language] = strings;
            }
            return strings;
        }

        #endregion

        #region Records of a licence

        public Tenant GetTenant(string customerLicenseId)
        {
            if (!tenants.TryGetValue(customerLicenseId, out Tenant tenant))
            {
                string folder = Path.Combine(DataDir, customerLicenseId);
                tenant = new Tenant
                {
                    CustomerLicenseId = customerLicenseId,
                    Folder = folder,
                    Menu = ReadFile<JObject>(Path.Combine(customerLicenseId, "menu.json")),
                    Tree = ReadFile<JArray>(Path.Combine(customerLicenseId, "tree.json")) ?? new JArray(),
                    EventTypes = ReadFile<JArray>(Path.Combine(customerLicenseId, "eventtypes.json")) ?? new JArray(),
                    Categories = ReadFile<JArray>(Path.Combine(customerLicenseId, "categories.json")) ?? new JArray(),
                    Updates = ReadFile<JArray>(Path.Combine(customerLicenseId, "updates.json")) ?? new JArray(),
                    Audits = ReadFile<JArray>(Path.Combine(customerLicenseId, "audits.json")) ?? new JArray(),
                    Tasks = ReadFile<JArray>(Path.Combine(customerLicenseId, "tasks.json")) ?? new JArray(),
                    Checklists = ReadFile<JArray>(Path.Combine(customerLicenseId, "checklists.json")) ?? new JArray(),
                    AuditForms = ReadFile<JObject>(Path.Combine(customerLicenseId, "auditforms.json")) ?? new JObject(),
                    Actions = ReadFile<JArray>(Path.Combine(customerLicenseId, "actions.json")) ?? new JArray(),
                    Findings = ReadFile<JArray>(Path.Combine(customerLicenseId, "findings.json")) ?? new JArray(),
                    NorlaniaFindings = ReadFile<JArray>(Path.Combine(customerLicenseId, "norlaniafindings.json")) ?? new JArray(),
                    ActionForms = ReadFile<JObject>(Path.Combine(customerLicenseId, "actionforms.json")) ?? new JObject(),
                    UnifiedAudits = ReadFile<JObject>(Path.Combine(customerLicenseId, "unifiedaudits.json")) ?? new JObject { ["Audits"] = new JArray() },
                };
                tenants[customerLicenseId] = tenant;
            }
            return tenant;
        }

        #endregion

        private T ReadFile<T>(string relativePath) where T : class
        {
            string path = Path.Combine(DataDir, relativePath);
            if (!File.Exists(path))
            {
                return null;
            }
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path), Api.JsonSettings);
        }
    }
}
