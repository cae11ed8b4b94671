// Stand-in for the MSA server: login (POST /loginuser, an OAuth-style password grant as the app posts it) and the account
// endpoints (forgot password, register, change password).
using System;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace SYDALIX.Server
{
    public static class AccountEndpoints
    {
        public const string InvalidCredentials = "The username, password or customer licence ID is incorrect.";

        public static void Map(WebApplication app, Store store)
        {
            // Login: the app's base URL with "msa/" taken out, form data grant_type, username, password, customerlicenseid.
            app.MapPost("/loginuser", Api.Handler(async context =>
            {
                var form = await Api.ReadForm(context);
                form.TryGetValue("grant_type", out string grantType);
                if (string.Equals(grantType, "refresh_token", StringComparison.OrdinalIgnoreCase))
                {
                    form.TryGetValue("refresh_token", out string refreshToken);
                    return Refresh(store, refreshToken);
                }
                if (!string.Equals(grantType, "password", StringComparison.OrdinalIgnoreCase))
                {
                    return TokenError("unsupported_grant_type", "The grant type '" + grantType + "' is not supported.");
                }

                form.TryGetValue("username", out string userName);
                form.TryGetValue("password", out string password);
                if (!form.TryGetValue("customerlicenseid", out string licenceId) || string.IsNullOrWhiteSpace(licenceId))
                {
                    licenceId = Api.Header(context, "CustomerLicenseId");
                }
                if (string.IsNullOrWhiteSpace(userName) || string.IsNullOrEmpty(password) || string.IsNullOrWhiteSpace(licenceId))
                {
                    return TokenError("invalid_request", "The username, password and customer licence ID are required.");
                }

                LicenceRecord licence = store.FindLicence(licenceId);
                UserRecord user = store.FindUser(userName, licenceId);
                if (licence == null || user == null || user.Password != password)
                {
                    return TokenError("invalid_grant", InvalidCredentials);
                }
                if (!string.Equals(user.Status, "Active", StringComparison.OrdinalIgnoreCase))
                {
                    return TokenError("invalid_grant", "The user account '" + user.UserName + "' is not active. Please contact your administrator.");
                }

                Session session = store.OpenSession(user, licence);
                return Api.Json(LoginAnswer(session, user, licence));
            }));

            app.MapPost("/msa/forgotpassword", Api.Handler(async context =>
            {
                JObject body = await Api.ReadJson(context);
                string userName = Api.Field(body, "UserName");
                string licenceId = Api.Field(body, "CustomerLicenseId") ?? Api.Header(context, "CustomerLicenseId");
                if (string.IsNullOrWhiteSpace(userName) || string.IsNullOrWhiteSpace(licenceId))
                {
                    return Api.Invalid("The username and customer licence ID are required.");
                }
                UserRecord user = store.FindUser(userName, licenceId);
                if (user == null || store.FindLicence(licenceId) == null)
                {
                    return Api.Invalid("There is no user '" + userName.Trim() + "' in customer licence " + licenceId.Trim() + ".");
                }
                if (!string.Equals(user.Status, "Active", StringComparison.OrdinalIgnoreCase))
                {
                    return Api.Invalid("The user account '" + user.UserName + "' is not active. Please contact your administrator.");
                }
                store.GetTenant(user.CustomerLicenseId).PasswordResetRequests.Add(new JObject
                {
                    ["UserName"] = user.UserName,
                    ["Email"] = user.Email,
                    ["RequestedUtc"] = DateTime.UtcNow.ToString("o"),
                });
                return Api.Success(new JObject(), "Instructions to reset the password have been sent to " + MaskEmail(user.Email) + ".");
            }));

            app.MapPost("/msa/registeruser", Api.Handler(async context =>
            {
                JObject body = await Api.ReadJson(context);
                string userName = Api.Field(body, "UserName")?.Trim();
                string password = Api.Field(body, "NewPassword");
                string confirmation = Api.Field(body, "NewPasswordConfirmation");
                string timezoneOffset = Api.Field(body, "TimezoneOffset");
                string licenceId = (Api.Field(body, "CustomerLicenseId") ?? Api.Header(context, "CustomerLicenseId"))?.Trim();
                if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password) || string.IsNullOrEmpty(confirmation)
                    || string.IsNullOrEmpty(licenceId))
                {
                    return Api.Invalid("The username, password, its confirmation and the customer licence ID are required.");
                }
                LicenceRecord licence = store.FindLicence(licenceId);
                if (licence == null)
                {
                    return Api.Invalid("There is no customer licence " + licenceId + ".");
                }
                if (!licence.AllowRegistration)
                {
                    return Api.Invalid("Customer licence " + licenceId + " does not take new registrations. Please contact your administrator.");
                }
                if (store.FindUser(userName, licenceId) != null)
                {
                    return Api.Invalid("The username '" + userName + "' is already taken.");
                }
                if (password != confirmation)
                {
                    return Api.Invalid("The password and its confirmation do not match.");
                }
                if (!Api.IsStrongPassword(password))
                {
                    return Api.Invalid("The password must have at least 8 characters, with letters and digits.");
                }

                var user = new UserRecord
                {
                    UserName = userName,
                    Password = password,
                    CustomerLicenseId = licence.CustomerLicenseId,
                    FirstName = userName,
                    LastName = "",
                    Email = "",
                    Status = "Active",
                    LicenceLevel = "Basic",
                    DefaultLanguage = Store.FallbackLanguage,
                    TimezoneOffset = string.IsNullOrEmpty(timezoneOffset) ? "+00:00" : timezoneOffset,
                    PasswordChangedOn = DateTime.UtcNow.ToString("yyyy-MM-dd"),
                };
                user.CurrentProfileId = licence.CustomerLicenseId + "-" + (store.Users.Count + 1);
                user.Profiles.Add(new ProfileRecord { Id = user.CurrentProfileId, Name = "User", Member = licence.CompanyName });
                store.AddUser(user);

                var answer = new JObject { ["BasedAt"] = BasedAt(store, licence) };
                return Api.Success(answer, "The user '" + userName + "' is registered. You can now log in.");
            }));

            app.MapPost("/msa/changepassword", Api.Handler(context => Api.WithSession(context, store, async session =>
            {
                JObject body = await Api.ReadJson(context);
                string current = Api.Field(body, "CurrentPassword");
                string password = Api.Field(body, "NewPassword");
                string confirmation = Api.Field(body, "NewPasswordConfirmation");
                UserRecord user = store.FindUser(session.UserName, session.CustomerLicenseId);
                if (string.IsNullOrEmpty(current) || string.IsNullOrEmpty(password) || string.IsNullOrEmpty(confirmation))
                {
                    return Api.Invalid("The current password, the new password and its confirmation are required.");
                }
                if (user == null || user.Password != current)
                {
                    return Api.Invalid("The current password is incorrect.");
                }
                if (password != confirmation)
                {
                    return Api.Invalid("The new password and its confirmation do not match.");
                }
                if (password == current)
                {
                    return Api.Invalid("The new password must differ from the current one.");
                }
                if (!Api.IsStrongPassword(password))
                {
                    return Api.Invalid("The password must have at least 8 characters, with letters and digits.");
                }
                user.Password = password;
                user.PasswordChangedOn = DateTime.UtcNow.ToString("yyyy-MM-dd");
                var answer = new JObject { ["BasedAt"] = BasedAt(store, store.FindLicence(user.CustomerLicenseId)) };
                return Api.Success(answer, "Your password has been changed.");
            })));
        }

        /// <summary>
        /// The token answer, in the shape of the app's LoginResponseModel (AccessTokenResponseModel and the user's details).
        /// </summary>
        public static JObject LoginAnswer(Session session, UserRecord user, LicenceRecord licence)
        {
            string expiryStatus = ExpiryStatus(user, licence, out string expiryMessage);
            return new JObject
            {
                ["access_token"] = session.AccessToken,
                ["token_type"] = "bearer",
                ["expires_in"] = (int)(session.ExpiresUtc - session.IssuedUtc).TotalSeconds,
                ["refresh_token"] = session.RefreshToken,
                ["username"] = user.UserName,
                [".issued"] = session.IssuedUtc.ToString("R", CultureInfo.InvariantCulture),
                [".expires"] = session.ExpiresUtc.ToString("R", CultureInfo.InvariantCulture),
                ["customerLicenseId"] = user.CustomerLicenseId,
                ["currentProfileId"] = user.CurrentProfileId,
                ["UserName"] = user.UserName,
                ["Status"] = user.Status,
                ["LicenceLevel"] = user.LicenceLevel,
                ["DefaultLanguage"] = user.DefaultLanguage,
                ["TimezoneOffset"] = user.TimezoneOffset,
                ["EntropyVersion"] = licence.ServerVersion,
                ["EntropyInstanceName"] = licence.InstanceName,
                ["Version"] = licence.ServerVersion,
                ["InstanceName"] = licence.InstanceName,
                ["CurrentProfileId"] = user.CurrentProfileId,
                ["FirstName"] = user.FirstName,
                ["LastName"] = user.LastName,
                ["Email"] = user.Email,
                ["ExpiryStatus"] = expiryStatus,
                ["ExpiryTitle"] = expiryStatus == "Active" ? "" : "Password expiry",
                ["ExpiryMessage"] = expiryMessage,
            };
        }

        /// <summary>
        /// "Active", "ToBeExpired" (14 days or fewer left) or "IsExpired", from the licence's password lifetime.
        /// </summary>
        private static string ExpiryStatus(UserRecord user, LicenceRecord licence, out string message)
        {
            message = "";
            if (licence.PasswordExpiryDays <= 0
                || !DateTime.TryParse(user.PasswordChangedOn, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out DateTime changed))
            {
                return "Active";
            }
            int daysLeft = (int)Math.Floor((changed.AddDays(licence.PasswordExpiryDays) - DateTime.UtcNow).TotalDays);
            if (daysLeft < 0)
            {
                message = "Your password has expired. Please change it.";
                return "IsExpired";
            }
            if (daysLeft <= 14)
            {
                message = "Your password expires in " + daysLeft + " days. Change it now?";
                return "ToBeExpired";
            }
            return "Active";
        }

        private static IResult Refresh(Store store, string refreshToken)
        {
            Session old = string.IsNullOrEmpty(refreshToken) ? null : store.FindSessionByRefreshToken(refreshToken);
            UserRecord user = old == null ? null : store.FindUser(old.UserName, old.CustomerLicenseId);
            LicenceRecord licence = old == null ? null : store.FindLicence(old.CustomerLicenseId);
            if (user == null || licence == null || !string.Equals(user.Status, "Active", StringComparison.OrdinalIgnoreCase))
            {
                return TokenError("invalid_grant", "The refresh token is invalid.");
            }
            store.CloseSession(old);
            return Api.Json(LoginAnswer(store.OpenSession(user, licence), user, licence));
        }

        /// <summary>
        /// A refused token request: 400 with error and error_description, which the app's Login shows.
        /// </summary>
        private static IResult TokenError(string error, string description)
        {
            return Api.Json(new JObject { ["error"] = error, ["error_description"] = description }, 400);
        }

        private static JObject BasedAt(Store store, LicenceRecord licence)
        {
            JToken root = store.GetTenant(licence.CustomerLicenseId).Tree.FirstOrDefault();
            return new JObject
            {
                ["id"] = root?["id"] ?? 0,
                ["type"] = root?["nodeType"] ?? "OrganisationType",
                ["name"] = root?["name"] ?? licence.CompanyName,
            };
        }

        private static string MaskEmail(string email)
        {
            int at = email?.IndexOf('@') ?? -1;
            if (at < 1)
            {
                return "your e-mail address";
            }
            return email.Substring(0, 1) + new string('*', Math.Max(at - 1, 1)) + email.Substring(at);
        }
    }
}
