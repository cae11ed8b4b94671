// Stand-in for the MSA server: the ways it answers (JSON in the shapes of the app's models, ResponseModel errors),
// reads what it is sent (forms, JSON, JSON sent as a JSON string) and checks the bearer token.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SYDALIX.Server
{
    public static class Api
    {
        public static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            DateParseHandling = DateParseHandling.None,
        };

        public const string Ok = "OK";

        #region Answers

        public static IResult Json(JToken body, int status = 200)
        {
            return Results.Content(body.ToString(Formatting.None), "application/json", Encoding.UTF8, status);
        }

        /// <summary>
        /// A successful answer: the body with ResultType "OK", its message and an empty Errors list, as the app's
        /// ResponseModel reads it (the app takes an empty Errors list as success).
        /// </summary>
        public static IResult Success(JObject body, string message)
        {
            body["ResultType"] = Ok;
            body["Message"] = message;
            body["Errors"] = new JArray();
            return Json(body);
        }

        /// <summary>
        /// An answer the app reads as a failure: a ResponseModel with the message in its Errors list. The app's
        /// ServiceRequest reads the body of a 400 as it is, and that of a 403, 404 or 500 as a ResponseModel.
        /// </summary>
        public static IResult Failure(int status, string resultType, string message)
        {
            var body = new JObject
            {
                ["ResultType"] = resultType,
                ["Message"] = message,
                ["Errors"] = new JArray { new JObject { ["Code"] = resultType, ["Message"] = message } },
            };
            return Json(body, status);
        }

        public static IResult Invalid(string message)
        {
            return Failure(400, "ValidationError", message);
        }

        public static IResult NotFound(string message)
        {
            return Failure(404, "ApplicationError", message);
        }

        public static IResult Unauthorized()
        {
            return Json(new JObject { ["Message"] = "Authorization has been denied for this request." }, 401);
        }

        #endregion

        #region Reading requests

        public static string Query(HttpContext context, string name)
        {
            foreach (var pair in context.Request.Query)
            {
                if (string.Equals(pair.Key, name, StringComparison.OrdinalIgnoreCase))
                {
                    return pair.Value.ToString();
                }
            }
            return null;
        }

        public static string Header(HttpContext context, string name)
        {
            string value = context.Request.Headers[name].ToString();
            return string.IsNullOrEmpty(value) ? null : value;
        }

        /// <summary>
        /// The JSON object posted. The app posts most bodies as camel-cased JSON, and some (push registration,
        /// profile) as a JSON string that holds the JSON of the object: both come back as the object.
        /// </summary>
        public static async Task<JObject> ReadJson(HttpContext context)
        {
            return await ReadJsonToken(context) as JObject ?? new JObject();
        }

        /// <summary>
        /// The JSON posted, object or array (a list of fields), a JSON string that holds JSON read as that JSON; null when none.
        /// </summary>
        public static async Task<JToken> ReadJsonToken(HttpContext context)
        {
            string text;
            using (var reader = new StreamReader(context.Request.Body, Encoding.UTF8))
            {
                text = await reader.ReadToEndAsync();
            }
            JToken token = ParseOrNull(text);
            if (token != null && token.Type == JTokenType.String)
            {
                token = ParseOrNull((string)token);
            }
            return token;
        }

        public static async Task<Dictionary<string, string>> ReadForm(HttpContext context)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (!context.Request.HasFormContentType)
            {
                return result;
            }
            var form = await context.Request.ReadFormAsync();
            foreach (var pair in form)
            {
                result[pair.Key] = pair.Value.ToString();
            }
            return result;
        }

        /// <summary>
        /// A field of a posted object, whatever the case of its name.
        /// </summary>
        public static string Field(JObject body, string name)
        {
            JToken value = body.GetValue(name, StringComparison.OrdinalIgnoreCase);
            if (value == null || value.Type == JTokenType.Null)
            {
                return null;
            }
            return value.ToString();
        }

        private static JToken ParseOrNull(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            try
            {
                using (var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
                {
                    return JToken.ReadFrom(reader);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        #endregion

        /// <summary>
        /// A route handler typed as Delegate, so that minimal APIs write the IResult it returns (a lambda taking only
        /// HttpContext would otherwise be taken as a RequestDelegate and its result dropped).
        /// </summary>
        public static Delegate Handler(Func<HttpContext, Task<IResult>> handler)
        {
            return handler;
        }

        #region Bearer token

        /// <summary>
        /// The session of the request's "Authorization: Bearer &lt;token&gt;" header, or null.
        /// When the request names a user (?username= or ?userName=), it must be the session's user.
        /// </summary>
        public static Session Authorise(HttpContext context, Store store)
        {
            string header = Header(context, "Authorization");
            if (header == null || !header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            Session session = store.FindSession(header.Substring("Bearer ".Length).Trim());
            if (session == null)
            {
                return null;
            }
            string named = Query(context, "username");
            if (!string.IsNullOrEmpty(named) && !string.Equals(named.Trim(), session.UserName, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return session;
        }

        /// <summary>
        /// Runs the handler with the request's session, or answers 401 (the app then logs the user out).
        /// </summary>
        public static async Task<IResult> WithSession(HttpContext context, Store store, Func<Session, Task<IResult>> handler)
        {
            Session session = Authorise(context, store);
            if (session == null)
            {
                return Unauthorized();
            }
            return await handler(session);
        }

        public static Task<IResult> WithSession(HttpContext context, Store store, Func<Session, IResult> handler)
        {
            return WithSession(context, store, session => Task.FromResult(handler(session)));
        }

        #endregion

        #region Helpers

        public static bool TryVersion(string text, out Version version)
        {
            version = null;
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }
            string trimmed = text.Trim();
            if (!trimmed.Contains('.'))
            {
                trimmed += ".0";
            }
            return Version.TryParse(trimmed, out version);
        }

        /// <summary>
        /// The same rule as the app's RegisterUserViewModel.ValidatePassword: 8 characters or more, letters and digits.
        /// </summary>
        public static bool IsStrongPassword(string password)
        {
            return password != null && password.Length >= 8 && password.Any(char.IsLetter) && password.Any(char.IsDigit);
        }

        #endregion
    }
}
