using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Preferences;
using AlteRix;
using Newtonsoft.Json;

namespace SYDALIX
{
    /// <summary>
    /// Alerts shown by every screen, a few string helpers, and the user defaults
    /// (the app's default shared preferences) that the login and home screens keep.
    /// </summary>
    public class CommonFunctionality
    {
        #region Variable declaration

        /// <summary>
        /// Uses a 24-hour clock with zero padding and no offset or fraction. It is always formatted
        /// with the invariant culture.
        /// </summary>
        private const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";

        private readonly Context context;

        #endregion

        #region Constructor

        /// <summary>
        /// The context may be null; the preferences then fall back to the application context.
        /// </summary>
        public CommonFunctionality(Context context)
        {
            this.context = context;
        }

        #endregion

        #region Alerts

        /// <summary>
        /// Shows an alert with a positive button and, when a negative action or title is given, a negative one.
        /// </summary>
        /// <param name="context">The screen that shows the alert.</param>
        /// <param name="title">The title; none when empty.</param>
        /// <param name="message">The message.</param>
        /// <param name="positiveAction">Runs when the positive button is tapped.</param>
        /// <param name="negativeAction">Runs when the negative button is tapped.</param>
        /// <param name="isCancelable">Whether back or a tap outside closes the alert.</param>
        /// <param name="positiveTitle">The positive button's title; "OK" when null.</param>
        /// <param name="negativeTitle">The negative button's title; "Cancel" when null.</param>
        public static void alertDialogShow(Context context, string title, string message, Action positiveAction = null, Action negativeAction = null, bool isCancelable = true, string positiveTitle = null, string negativeTitle = null)
        {
            var builder = new AlertDialog.Builder(context);
            if (!string.IsNullOrEmpty(title))
            {
                builder.SetTitle(title);
            }
            builder.SetMessage(message ?? string.Empty);
            builder.SetCancelable(isCancelable);
            // Tapping a button closes the alert and then runs the action. A missing action just
            // closes it.
            builder.SetPositiveButton(positiveTitle ?? DisplayStrings.Common.Ok.Localised(), (sender, args) =>
            {
                positiveAction?.Invoke();
            });
            // A negative title without an action still adds a button, and that button only closes
            // the alert.
            if (negativeAction != null || negativeTitle != null)
            {
                builder.SetNegativeButton(negativeTitle ?? DisplayStrings.Common.Cancel.Localised(), (sender, args) =>
                {
                    negativeAction?.Invoke();
                });
            }
            // Shown through Show, so callers on a background thread may use this when the context
            // is an activity.
            Show(context, builder);
        }

        /// <summary>
        /// Shows an alert with a single OK button.
        /// </summary>
        public static void alertDialogWithOkButtonShow(Context context, string title, string message, Action okAction = null)
        {
            var builder = new AlertDialog.Builder(context);
            if (!string.IsNullOrEmpty(title))
            {
                builder.SetTitle(title);
            }
            builder.SetMessage(message ?? string.Empty);
            // The alert cannot be cancelled, so it closes only through OK, and okAction runs
            // whenever the user closes it.
            builder.SetCancelable(false);
            builder.SetPositiveButton(DisplayStrings.Common.Ok.Localised(), (sender, args) =>
            {
                okAction?.Invoke();
            });
            Show(context, builder);
        }

        /// <summary>
        /// Shows an alert with two buttons and tells which one was tapped: true for the yes button.
        /// </summary>
        public static void alertDialogShowWithYesNo(Context context, string title, string message, string yesTitle, string noTitle, Action<bool> completion)
        {
            var builder = new AlertDialog.Builder(context);
            if (!string.IsNullOrEmpty(title))
            {
                builder.SetTitle(title);
            }
            builder.SetMessage(message ?? string.Empty);
            // The alert cannot be cancelled, so completion gets exactly one answer whenever the
            // user closes it.
            builder.SetCancelable(false);
            builder.SetPositiveButton(yesTitle ?? DisplayStrings.Common.Yes.Localised(), (sender, args) =>
            {
                completion?.Invoke(true);
            });
            builder.SetNegativeButton(noTitle ?? DisplayStrings.Common.No.Localised(), (sender, args) =>
            {
                completion?.Invoke(false);
            });
            Show(context, builder);
        }

        /// <summary>
        /// Shows an information alert with an OK button.
        /// </summary>
        public static void alertDialog(string title, Context context, string message)
        {
            alertDialogWithOkButtonShow(context, title, message);
        }

        /// <summary>
        /// Shows a message without a title; the action runs when OK is tapped.
        /// </summary>
        public static void alertDialogWithoutTitle(Context context, string message, Action okAction)
        {
            alertDialogWithOkButtonShow(context, null, message, okAction);
        }

        /// <summary>
        /// Shows a list of choices; the handler gets the index of the chosen one in its arguments' Which.
        /// </summary>
        public static void ShowAlertListDialog(Context context, string[] items, string title, Action<object, DialogClickEventArgs> itemSelected)
        {
            var builder = new AlertDialog.Builder(context);
            if (!string.IsNullOrEmpty(title))
            {
                builder.SetTitle(title);
            }
            // Choosing an item closes the list. Which is the index into items.
            builder.SetItems(items, (sender, args) =>
            {
                itemSelected?.Invoke(sender, args);
            });
            // Cancel only closes the list; the handler is not called.
            builder.SetNegativeButton(DisplayStrings.Common.Cancel.Localised(), (sender, args) => { });
            Show(context, builder);
        }

        /// <summary>
        /// Tells that the password expires (or has expired) and offers to change it; when it may be skipped,
        /// a second button continues without changing it.
        /// </summary>
        public static void ShowExpiryChangePasswordAlert(Context context, string title, string message, Action changePasswordAction, bool canSkip, Action skipAction)
        {
            var builder = new AlertDialog.Builder(context);
            if (!string.IsNullOrEmpty(title))
            {
                builder.SetTitle(title);
            }
            builder.SetMessage(message ?? string.Empty);
            // The alert cannot be cancelled. Without canSkip, OK is the only way out, so
            // changePasswordAction always runs.
            builder.SetCancelable(false);
            builder.SetPositiveButton(DisplayStrings.Common.Ok.Localised(), (sender, args) =>
            {
                changePasswordAction?.Invoke();
            });
            if (canSkip)
            {
                builder.SetNegativeButton(DisplayStrings.Common.Cancel.Localised(), (sender, args) =>
                {
                    skipAction?.Invoke();
                });
            }
            Show(context, builder);
        }

        /// <summary>
        /// From an activity, the dialog is posted to the UI thread. Any other context shows it
        /// directly, so the caller must already be on the UI thread.
        /// </summary>
        private static void Show(Context context, AlertDialog.Builder builder)
        {
            if (context is Activity activity)
            {
                activity.RunOnUiThread(() => builder.Create().Show());
            }
            else
            {
                builder.Create().Show();
            }
        }

        #endregion

        #region String helpers

        /// <summary>
        /// Joins the errors of a request into one message, one error a line.
        /// </summary>
        public static string ExtractErrorMessage(IEnumerable<string> errorList)
        {
            if (errorList == null)
            {
                return string.Empty;
            }
            // A null list gives an empty text, and blank entries are dropped. For example, {"a", "
            // ", "b"} gives "a\nb".
            return string.Join("\n", errorList.Where(error => !string.IsNullOrWhiteSpace(error)));
        }

        /// <summary>
        /// Formats a date and time as the server's date fields hold them.
        /// </summary>
        public static string FormatDateTime(DateTime dateTime)
        {
            return dateTime.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Turns a date and time typed on the screen (date, a space, then the time) into the server's format.
        /// </summary>
        public static string FormatDateTimeToEntropy(string dateTime)
        {
            if (string.IsNullOrWhiteSpace(dateTime))
            {
                return string.Empty;
            }
            // The device culture is tried first, then the invariant culture. Text that parses
            // under neither is returned trimmed and unchanged rather than rejected.
            if (DateTime.TryParse(dateTime, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out DateTime parsed)
                || DateTime.TryParse(dateTime, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out parsed))
            {
                return FormatDateTime(parsed);
            }
            return dateTime.Trim();
        }

        /// <summary>
        /// Whether the text is an absolute http or https address.
        /// </summary>
        public static bool IsURLValid(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return false;
            }
            var text = url.Trim();
            // Text without a scheme is checked as http. Any other scheme fails, and so does a host
            // without a dot, such as "localhost".
            if (!text.Contains("://"))
            {
                text = "http://" + text;
            }
            return Uri.TryCreate(text, UriKind.Absolute, out Uri uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                && uri.Host.Contains(".");
        }

        #endregion

        #region User defaults

        private ISharedPreferences Preferences
        {
            get { return PreferenceManager.GetDefaultSharedPreferences(context ?? Application.Context); }
        }

        /// <summary>
        /// Keeps a flag; saved in the background.
        /// </summary>
        public void AddBooltoUserDefaults(string key, bool value)
        {
            var editor = Preferences.Edit();
            editor.PutBoolean(key, value);
            // Apply writes in the background. AddBooltoUserDefaults1 differs only in using Commit,
            // which writes before returning.
            editor.Apply();
        }

        /// <summary>
        /// Keeps a flag; saved before returning.
        /// </summary>
        public void AddBooltoUserDefaults1(string key, bool value)
        {
            var editor = Preferences.Edit();
            editor.PutBoolean(key, value);
            editor.Commit();
        }

        public bool GetBoolfromUserDefaults(string key)
        {
            // A missing key reads as false.
            return Preferences.GetBoolean(key, false);
        }

        /// <summary>
        /// Keeps a text under a key (the value comes first).
        /// </summary>
        public void AddStringToUserDefaults(string value, string key)
        {
            // The value comes before the key, unlike the getters.
            var editor = Preferences.Edit();
            editor.PutString(key, value);
            editor.Commit();
        }

        /// <summary>
        /// The text kept under the key, or an empty text.
        /// </summary>
        public string GetStringFromUserDefaults(string key)
        {
            return Preferences.GetString(key, string.Empty);
        }

        /// <summary>
        /// The text kept under the key, or null when there is none.
        /// </summary>
        public string GetStringFromSharedPreference(string key)
        {
            // An empty stored text is treated as absent.
            var value = Preferences.GetString(key, null);
            return string.IsNullOrEmpty(value) ? null : value;
        }

        /// <summary>
        /// Forgets the session of the last user: the token and the remembered password.
        /// </summary>
        public void ClearTemporaryUserData()
        {
            // The user name and the other preferences are kept, so only the session and the
            // remembered password are forgotten.
            var editor = Preferences.Edit();
            editor.Remove("AccessToken");
            editor.Remove("AccessTokenResponseModel");
            editor.Remove("Password");
            editor.PutBoolean("isLoggedIn", false);
            editor.Commit();
        }

        /// <summary>
        /// Whether a user turned on fingerprint login.
        /// </summary>
        public bool IsFingerPrintLoginEnabled()
        {
            var users = UserWithTouchEnabled();
            // UserWithTouchEnabled never returns null and gives an empty list on failure, so a
            // failure reads as not enabled.
            return users != null && users.Any(user => user.IsTouchEnabled);
        }

        /// <summary>
        /// Whether the kept access token belongs to this user and licence and has not expired.
        /// </summary>
        public bool IsValidAccessToken(string userName, string customerLicenseId)
        {
            // A missing, unparsable or tokenless entry is invalid. The user name is compared
            // ignoring case, the licence exactly, and either check is skipped when one side is
            // empty.
            var tokenResponse = GetStringFromSharedPreference("AccessTokenResponseModel");
            if (tokenResponse == null)
            {
                return false;
            }
            try
            {
                var token = JsonConvert.DeserializeObject<AccessTokenResponseModel>(tokenResponse);
                if (token == null || string.IsNullOrEmpty(token.access_token))
                {
                    return false;
                }
                if (!string.IsNullOrEmpty(userName) && !string.IsNullOrEmpty(token.username)
                    && !string.Equals(token.username, userName, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
                if (!string.IsNullOrEmpty(customerLicenseId) && !string.IsNullOrEmpty(token.customerLicenseId)
                    && token.customerLicenseId != customerLicenseId)
                {
                    return false;
                }
                // An expiry without an offset is read as UTC, and one with an offset is converted
                // to UTC. An unparsable expiry leaves the token valid.
                if (DateTime.TryParse(token.expires, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out DateTime expires))
                {
                    return expires > DateTime.UtcNow;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The users that turned on fingerprint login on this device.
        /// </summary>
        public List<TouchId> UserWithTouchEnabled()
        {
            try
            {
                // A missing table or any query error gives an empty list. Rows with a null user
                // name or licence are never returned.
                var sQLiteHelper = SQLiteHelper.getObject;
                if (sQLiteHelper.TableExists<TouchId>("TouchId"))
                {
                    return sQLiteHelper.QueryDatabase<TouchId>("Select * from TouchId where IsTouchEnabled = 1 and UserName is not null and CustomerLicenseId is not null");
                }
            }
            catch (Exception)
            {
            }
            return new List<TouchId>();
        }

        #endregion
    }
}
