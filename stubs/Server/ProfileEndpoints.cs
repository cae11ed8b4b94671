// Stand-in for the MSA server: the user's own profile (connect/profile/getuserdetails and saveuserdetails, a form of
// data fields as the app's ProfileDetailResponse reads it) and the profiles (roles) the user can switch between
// (connect/profile/list and connect/profile/switch).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SYDALIX.Server
{
    public static class ProfileEndpoints
    {
        public static void Map(WebApplication app, Store store)
        {
            // The profile is found from the token: the app sends a placeholder CustomerLicenseId header on these calls.
            app.MapGet("/msa/connect/profile/getuserdetails", Api.Handler(context => Api.WithSession(context, store, session =>
            {
                UserRecord user = store.FindUser(session.UserName, session.CustomerLicenseId);
                return Api.Success(new JObject { ["ProfileModel"] = ProfileForm(store, user) }, "Profile of " + user.UserName + ".");
            })));

            // The ProfileModel posted back (as a JSON string): each editable field by its FieldName.
            app.MapPost("/msa/connect/profile/saveuserdetails", Api.Handler(context => Api.WithSession(context, store, async session =>
            {
                UserRecord user = store.FindUser(session.UserName, session.CustomerLicenseId);
                JObject body = await Api.ReadJson(context);
                var fields = (body.GetValue("DataFields", StringComparison.OrdinalIgnoreCase) as JArray ?? new JArray()).OfType<JObject>().ToList();
                if (fields.Count == 0)
                {
                    return Api.Invalid("The profile form has no fields.");
                }

                string firstName = user.FirstName, lastName = user.LastName, email = user.Email;
                TimeZoneOption timeZone = null;
                string language = null;
                foreach (JObject field in fields)
                {
                    string name = Api.Field(field, "FieldName");
                    JToken value = field.GetValue("Value", StringComparison.OrdinalIgnoreCase);
                    switch (name)
                    {
                        case "FirstName":
                            firstName = TextOf(value);
                            break;
                        case "LastName":
                            lastName = TextOf(value);
                            break;
                        case "Email":
                            email = TextOf(value);
                            break;
                        case "TimeZone":
                            timeZone = PickOption(TimeZones(store), value, t => t.Id, t => t.DisplayValue);
                            if (timeZone == null)
                            {
                                return Api.Invalid("Choose a time zone from the list.");
                            }
                            break;
                        case "Language":
                            var picked = PickOption(Languages(store), value, l => l.Id, l => l.DisplayValue);
                            if (picked == null)
                            {
                                return Api.Invalid("Choose a language from the list.");
                            }
                            language = picked.Code;
                            break;
                    }
                }
                if (string.IsNullOrWhiteSpace(firstName) || string.IsNullOrWhiteSpace(lastName))
                {
                    return Api.Invalid("The first name and last name are required.");
                }
                if (string.IsNullOrWhiteSpace(email) || !email.Contains('@'))
                {
                    return Api.Invalid("Enter a valid e-mail address.");
                }

                user.FirstName = firstName.Trim();
                user.LastName = lastName.Trim();
                user.Email = email.Trim();
                if (timeZone != null)
                {
                    user.TimeZoneId = timeZone.TimeZoneId;
                    user.TimezoneOffset = timeZone.BaseUtcOffset;
                }
                if (language != null)
                {
                    user.DefaultLanguage = language;
                }
                return Api.Success(new JObject { ["ProfileModel"] = ProfileForm(store, user) }, "Your profile has been saved.");
            })));

            // ProfileListResponse: the user's profiles grouped by member (organisation), the current one marked.
            app.MapGet("/msa/connect/profile/list", Api.Handler(context => Api.WithSession(context, store, session =>
            {
                UserRecord user = store.FindUser(session.UserName, session.CustomerLicenseId);
                var members = new JArray();
                foreach (var group in user.Profiles.GroupBy(p => p.Member ?? ""))
                {
                    var profiles = new JArray();
                    foreach (ProfileRecord profile in group)
                    {
                        profiles.Add(new JObject
                        {
                            ["Id"] = profile.Id,
                            ["Title"] = profile.Name,
                            ["SubTitle"] = group.Key,
                            ["HasOpenItems"] = false,
                            ["IsDefault"] = profile == user.Profiles.First(),
                            ["IsCurrentProfile"] = profile.Id == user.CurrentProfileId,
                        });
                    }
                    members.Add(new JObject { ["Value"] = group.Key, ["FieldName"] = "Member", ["Profiles"] = profiles });
                }
                var answer = new JObject
                {
                    ["ListModel"] = new JObject { ["SwitchProfileURL"] = "connect/profile/switch", ["Member"] = members },
                };
                return Api.Success(answer, user.Profiles.Count + " profiles.");
            })));

            app.MapPost("/msa/connect/profile/switch", Api.Handler(context => Api.WithSession(context, store, async session =>
            {
                UserRecord user = store.FindUser(session.UserName, session.CustomerLicenseId);
                JObject body = await Api.ReadJson(context);
                string profileId = Api.Field(body, "ProfileId");
                ProfileRecord profile = user.Profiles.FirstOrDefault(p => p.Id == profileId);
                if (profile == null)
                {
                    return Api.Invalid("Profile " + profileId + " is not one of " + user.UserName + "'s profiles.");
                }
                user.CurrentProfileId = profile.Id;
                return Api.Success(new JObject(), "You now work as " + profile.Name + " (" + profile.Member + ").");
            })));
        }

        /// <summary>
        /// The profile as a form of data fields (AuditDatafield): text fields and drop-downs with their options.
        /// </summary>
        private static JObject ProfileForm(Store store, UserRecord user)
        {
            var timeZones = TimeZones(store);
            var languages = Languages(store);
            TimeZoneOption timeZone = timeZones.FirstOrDefault(t => t.TimeZoneId == user.TimeZoneId)
                ?? timeZones.FirstOrDefault(t => t.BaseUtcOffset == user.TimezoneOffset);
            LanguageOption language = languages.FirstOrDefault(l => string.Equals(l.Code, user.DefaultLanguage, StringComparison.OrdinalIgnoreCase));
            var fields = new JArray
            {
                TextField(1, "UserName", "Username", user.UserName, true, false),
                TextField(2, "FirstName", "First name", user.FirstName, false, true),
                TextField(3, "LastName", "Last name", user.LastName, false, true),
                TextField(4, "Email", "E-mail", user.Email, false, true),
                DropDown(5, "TimeZone", "Time zone", timeZones.Select(t => (t.Id, t.DisplayValue)), timeZone?.Id, timeZone?.DisplayValue),
                DropDown(6, "Language", "Language", languages.Select(l => (l.Id, l.DisplayValue)), language?.Id, language?.DisplayValue),
            };
            return new JObject { ["DataFields"] = fields };
        }

        private static JObject TextField(int id, string name, string label, string value, bool readOnly, bool mandatory)
        {
            return new JObject
            {
                ["Id"] = id,
                ["DataFieldId"] = id,
                ["FieldName"] = name,
                ["FieldLabel"] = label,
                ["FieldType"] = "DataFieldString",
                ["IsMandatory"] = mandatory,
                ["IsEditable"] = !readOnly,
                ["ReadOnly"] = readOnly,
                ["Status"] = new JObject { ["Value"] = value ?? "" },
                ["Value"] = value ?? "",
            };
        }

        private static JObject DropDown(int id, string name, string label, IEnumerable<(int Id, string Text)> options, int? selectedId, string selectedText)
        {
            var optionArray = new JArray();
            foreach (var option in options)
            {
                optionArray.Add(new JObject { ["Id"] = option.Id, ["DisplayValue"] = option.Text, ["DisplayText"] = option.Text });
            }
            return new JObject
            {
                ["Id"] = id,
                ["DataFieldId"] = id,
                ["FieldName"] = name,
                ["FieldLabel"] = label,
                ["FieldType"] = "Drop Down",
                ["IsMandatory"] = true,
                ["IsEditable"] = true,
                ["ReadOnly"] = false,
                ["Options"] = optionArray,
                ["Value"] = selectedId == null ? null : new JObject { ["Id"] = selectedId, ["Value"] = selectedText, ["DisplayValue"] = selectedText },
            };
        }

        private static string TextOf(JToken value)
        {
            if (value == null || value.Type == JTokenType.Null)
            {
                return "";
            }
            if (value is JObject dict)
            {
                return (string)(dict["ValueStr"] ?? dict["Value"] ?? dict["DisplayValue"]) ?? "";
            }
            return value.ToString();
        }

        /// <summary>
        /// The option a drop-down value names: by its Id, else by its text (the app posts {Id, Value}).
        /// </summary>
        private static T PickOption<T>(List<T> options, JToken value, Func<T, int> id, Func<T, string> text) where T : class
        {
            if (value is JObject dict)
            {
                int? chosenId = (int?)dict["Id"];
                T byId = chosenId == null ? null : options.FirstOrDefault(o => id(o) == chosenId);
                if (byId != null)
                {
                    return byId;
                }
                value = dict["Value"] ?? dict["DisplayValue"];
            }
            string chosenText = value?.Type == JTokenType.String ? (string)value : null;
            return options.FirstOrDefault(o => chosenText != null && text(o) == chosenText);
        }

        private class TimeZoneOption
        {
            public int Id { get; set; }
            public string TimeZoneId { get; set; }
            public string BaseUtcOffset { get; set; }
            public string DisplayValue { get; set; }
        }

        private class LanguageOption
        {
            public int Id { get; set; }
            public string Code { get; set; }
            public string DisplayValue { get; set; }
        }

        private static string LanguageName(string code)
        {
            try
            {
                return CultureInfo.GetCultureInfo(code).NativeName;
            }
            catch (CultureNotFoundException)
            {
                return code;
            }
        }

        private static List<TimeZoneOption> TimeZones(Store store)
        {
            string path = Path.Combine(store.DataDir, "timezones.json");
            return File.Exists(path) ? JsonConvert.DeserializeObject<List<TimeZoneOption>>(File.ReadAllText(path)) : new List<TimeZoneOption>();
        }

        /// <summary>
        /// The languages the server has strings for (data/languages/*.json), numbered in the order of their codes.
        /// </summary>
        private static List<LanguageOption> Languages(Store store)
        {
            string folder = Path.Combine(store.DataDir, "languages");
            if (!Directory.Exists(folder))
            {
                return new List<LanguageOption>();
            }
            return Directory.GetFiles(folder, "*.json")
                .Select(Path.GetFileNameWithoutExtension)
                .OrderBy(code => code, StringComparer.Ordinal)
                .Select((code, index) => new LanguageOption { Id = index + 1, Code = code, DisplayValue = LanguageName(code) })
                .ToList();
        }
    }
}
