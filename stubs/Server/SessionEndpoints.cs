// Stand-in for the MSA server: what the app asks right after login: the version check (EntropyVersion), the language
// strings of the user's language (language) and the session settings (config).
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace SYDALIX.Server
{
    public static class SessionEndpoints
    {
        public static void Map(WebApplication app, Store store)
        {
            // Given the app's version, the lowest server version it works with (data/versions.json: the entry of the highest
            // app version not above the one asked). Login then compares it with the server version it was given.
            app.MapGet("/msa/EntropyVersion", Api.Handler(context => Api.WithSession(context, store, session =>
            {
                string asked = Api.Query(context, "AppVersion");
                if (!Api.TryVersion(asked, out Version appVersion))
                {
                    return Api.Invalid("AppVersion '" + asked + "' is not a version number.");
                }
                var entries = (store.Versions["Compatibility"] as JArray ?? new JArray())
                    .Select(e => new { Entry = e, Version = Api.TryVersion((string)e["AppVersion"], out Version v) ? v : null })
                    .Where(e => e.Version != null)
                    .OrderBy(e => e.Version)
                    .ToList();
                if (entries.Count == 0)
                {
                    return Api.NotFound("No app versions are known to this server.");
                }
                var match = entries.LastOrDefault(e => e.Version <= appVersion) ?? entries.First();
                // No Errors list here: Login skips the version check when the answer has one.
                return Api.Json(new JObject
                {
                    ["ResultType"] = Api.Ok,
                    ["Message"] = "App " + asked + " needs server " + (string)match.Entry["MinCompSourceAppVersion"] + " or later.",
                    ["EntropyVersion"] = new JObject
                    {
                        ["MobileAppVersion"] = (string)store.Versions["LatestMobileAppVersion"],
                        ["MinCompSourceAppVersion"] = (string)match.Entry["MinCompSourceAppVersion"],
                    },
                });
            })));

            app.MapGet("/msa/config", Api.Handler(context => Api.WithSession(context, store, session => Config(store, session))));
            app.MapGet("/msa/connect/config", Api.Handler(context => Api.WithSession(context, store, session => Config(store, session))));

            // The language strings of the user's default language, keys it lacks taken from the fallback language.
            app.MapGet("/msa/language", Api.Handler(context => Api.WithSession(context, store, session =>
            {
                UserRecord user = store.FindUser(session.UserName, session.CustomerLicenseId);
                var strings = new JArray();
                foreach (var pair in store.LanguageStrings(user?.DefaultLanguage).OrderBy(p => p.Key, StringComparer.Ordinal))
                {
                    strings.Add(new JObject { ["Key"] = pair.Key, ["Text"] = pair.Value });
                }
                var answer = new JObject { ["LanguageStrings"] = strings };
                return Api.Success(answer, strings.Count + " strings in " + (user?.DefaultLanguage ?? Store.FallbackLanguage) + ".");
            })));
        }

        private static IResult Config(Store store, Session session)
        {
            LicenceRecord licence = store.FindLicence(session.CustomerLicenseId);
            var answer = new JObject
            {
                ["SessionExpire"] = new JObject { ["AppSessionExpireTime"] = licence?.SessionExpireMinutes ?? 20 },
            };
            return Api.Success(answer, "Settings of " + (licence?.InstanceName ?? session.CustomerLicenseId) + ".");
        }
    }
}
