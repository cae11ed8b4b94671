/*
 * Adds string extension helpers for file-type and MIME checks, email validation, apostrophe
 * escaping, record-type icon names, status colours and TextView styling, a first-wins DistinctBy
 * and a cross-time-zone timestamp comparison. The comparison parses each timestamp and maps its
 * offset to a system time zone through GetTimeOffsetWithUTC and DisplayZoneAndOffSet. It then
 * converts one value into the other's zone and compares wall-clock times. Both status helpers
 * accept each status bare or with an "Entity.State.SuperStatus:" prefix.
 */
using Android.Content.Res;
using Android.Graphics;
using Android.Webkit;
using Android.Widget;
using AndroidX.Core.Content;
using SYDALIX.Utility;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
namespace SYDALIX
{
    public static class String_Extension
    {
        /// <summary>
        /// Only the final extension is compared, ignoring case. "clip.Mp4" and "a/b.mov" give true,
        /// while a null name, a name with no extension, or "clip.mp4.tmp" give false.
        /// </summary>
        public static bool IsVideo(this string fileName)
        {
            if (fileName != null)
            {
                //Map Video Extension
                var ext = Path.GetExtension(fileName);
                if (ext.Equals(".MOV", StringComparison.CurrentCultureIgnoreCase) ||
                    ext.Equals(".MP4", StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// The value goes through Path.GetExtension, so it must keep its leading dot. ".mp4" gives
        /// true, but "mp4" yields no extension and gives false.
        /// </summary>
        public static bool IsVideoFileExtension(this string extension)
        {
            return extension.IsVideo();
        }
        //getting mimetype of file
        public static string getMimeType(this string url)
        {
            // The result stays null when no extension is found or MimeTypeMap has no type
            // registered for it.
            string type = null;
            string extension = MimeTypeMap.GetFileExtensionFromUrl(url);
            if (extension != null)
            {
                type = MimeTypeMap.Singleton.GetMimeTypeFromExtension(extension);
            }

            return type;
        }
        public static bool IsValidEmail(this string email)
        {
            Regex regex = new Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,})+)$");
            Match match = regex.Match(email);
            return match.Success;
        }
        /// <summary>
        /// Every apostrophe becomes its URL-encoded form, so "O'Neil" becomes "O%27Neil". A null
        /// name throws inside Replace, and the catch returns it as null.
        /// </summary>
        public static string ValidUserName(this string userName)
        {
            try
            {
                string newUserName = userName.Replace("'", "%27");
                return newUserName;
            }catch(Exception)
            {
                return userName;
            }
            
        }
        /// <summary>
        /// Returns the (active, inactive) icon names, matching the type case-sensitively.
        /// "UnifiedAudit", null and any unknown type all give the audit pair set before the switch.
        /// </summary>
        public static Tuple<string, string> GetRecordIcons(this string recordType)
        {
            string active = "AuditDownloaded";
            string inactive = "AuditNotDownloaded";
            switch (recordType)
            {
                case "Action":
                    active = "ActionDownloaded";
                    inactive = "ActionNotDownloaded";
                    break;
                case "Finding":
                    active = "FindingDownloaded";
                    inactive = "FindingNotDownloaded";
                    break;
                case "NORLANIAFinding":
                    active = "icon_NORLANIAFinding_selected";
                    inactive = "icon_NORLANIAFinding_deselected";
                    break;
                case "UnifiedAudit":
                    active = "AuditDownloaded";
                    inactive = "AuditNotDownloaded";
                    break;
                default:
                    break;
            }
            return Tuple.Create(active, inactive);
        }
        /// <summary>
        /// Returns (fill, border, text) colours from CustomColor. Preliminary, "Prelimary", Live
        /// (including the "Entity.State.SuperState:Live" form), Decision and Finished give matching
        /// fill and border with GeneralBackgroundColor2 text. Terminated, Archived and any
        /// unmatched value, null included, give a GeneralBackgroundColor2 fill with
        /// GeneralSecondaryCTA border and text.
        /// </summary>
        public static Tuple<string,string,string> GetStatusColor(this string statusLive)
        {
            string statusFillColor = CustomColor.StatusTerminated;
            string statusBorderColor = CustomColor.StatusTerminated;
            string statusTextColor = CustomColor.GeneralBackgroundColor2;
            switch (statusLive)
            {
                case "Preliminary":
                case "Entity.State.SuperStatus:Preliminary":
                    statusFillColor = CustomColor.StatusPreliminary;
                    statusBorderColor = CustomColor.StatusPreliminary;
                    statusTextColor = CustomColor.GeneralBackgroundColor2;
                    break;
                case "Live":
                case "Entity.State.SuperStatus:Live":
                    statusFillColor = CustomColor.StatusLive;
                    statusBorderColor = CustomColor.StatusLive;
                    statusTextColor = CustomColor.GeneralBackgroundColor2;
                    break;
                case "Entity.State.SuperState:Live":
                    statusFillColor = CustomColor.StatusLive;
                    statusBorderColor = CustomColor.StatusLive;
                    statusTextColor = CustomColor.GeneralBackgroundColor2;
                    break;
                case "Decision":
                case "Entity.State.SuperStatus:Decision":
                    statusFillColor = CustomColor.StatusDecision;
                    statusBorderColor = CustomColor.StatusDecision;
                    statusTextColor = CustomColor.GeneralBackgroundColor2;
                    break;
                case "Finished":
                case "Entity.State.SuperStatus:Finished":
                    statusFillColor = CustomColor.StatusFinished;
                    statusBorderColor = CustomColor.StatusFinished;
                    statusTextColor = CustomColor.GeneralBackgroundColor2;
                    break;
                case "Terminated":
                case "Entity.State.SuperStatus:Terminated":
                    statusFillColor = CustomColor.GeneralBackgroundColor2;
                    statusBorderColor = CustomColor.GeneralSecondaryCTA;
                    statusTextColor = CustomColor.GeneralSecondaryCTA;
                    break;
                case "Archived":
                case "Entity.State.SuperStatus:Archived":
                    statusFillColor = CustomColor.GeneralBackgroundColor2;
                    statusBorderColor = CustomColor.GeneralSecondaryCTA;
                    statusTextColor = CustomColor.GeneralSecondaryCTA;
                    break;
                case "Prelimary":
                case "Entity.State.SuperStatus:Prelimary":
                    statusFillColor = CustomColor.StatusPreliminary;
                    statusBorderColor = CustomColor.StatusPreliminary;
                    statusTextColor = CustomColor.GeneralBackgroundColor2;
                    break;
                default:
                    statusFillColor = CustomColor.GeneralBackgroundColor2;
                    statusBorderColor = CustomColor.GeneralSecondaryCTA;
                    statusTextColor = CustomColor.GeneralSecondaryCTA;
                    break;
            }
            return Tuple.Create(statusFillColor,statusBorderColor,statusTextColor);
        }
        /// <summary>
        /// Styles the view for the same strings as GetStatusColor. Filled cases use the rounded
        /// drawable, a status-colour tint and white text, while Terminated, Archived and unmatched
        /// values use the unfilled drawable with red text.
        /// </summary>
        public static void ApplyStatusColor(this string superStatus, TextView Status)
        {
            // Whatever their names, these locals hold the background and text colour resources
            // that the matched case picks.
            int orangeColor = Resource.Color.orange_border;
            int whiteText = Resource.Color.white;
            // The tint is cleared first because the outline cases never set one. Without this, a
            // view restyled from a filled status would keep its old fill.
            Status.BackgroundTintList = null;
            switch (superStatus)
            {
                case "Preliminary":
                case "Entity.State.SuperStatus:Preliminary":
                    Status.SetBackgroundResource(Resource.Drawable.rounded_textview_design);
                    orangeColor = Resource.Color.orange;
                    whiteText = Resource.Color.white;
                    Status.BackgroundTintList = ColorStateList.ValueOf(new Color(ContextCompat.GetColor(Status.Context, orangeColor)));
                    Status.SetTextColor(ColorStateList.ValueOf(new Color(ContextCompat.GetColor(Status.Context, whiteText))));
                    break;
                case "Live":
                case "Entity.State.SuperStatus:Live":
                    Status.SetBackgroundResource(Resource.Drawable.rounded_textview_design);
                    orangeColor = Resource.Color.colorGreen;
                    whiteText = Resource.Color.white;
                    Status.BackgroundTintList = ColorStateList.ValueOf(new Color(ContextCompat.GetColor(Status.Context, orangeColor)));
                    Status.SetTextColor(ColorStateList.ValueOf(new Color(ContextCompat.GetColor(Status.Context, whiteText))));
                    break;
                case "Entity.State.SuperState:Live":
                    Status.SetBackgroundResource(Resource.Drawable.rounded_textview_design);
                    orangeColor = Resource.Color.colorGreen;
                    whiteText = Resource.Color.white;
                    Status.BackgroundTintList = ColorStateList.ValueOf(new Color(ContextCompat.GetColor(Status.Context, orangeColor)));
                    Status.SetTextColor(ColorStateList.ValueOf(new Color(ContextCompat.GetColor(Status.Context, whiteText))));
                    break;
                case "Decision":
                case "Entity.State.SuperStatus:Decision":
                    Status.SetBackgroundResource(Resource.Drawable.rounded_textview_design);
                    orangeColor = Resource.Color.colorYellow;
                    whiteText = Resource.Color.white;
                    Status.BackgroundTintList = ColorStateList.ValueOf(new Color(ContextCompat.GetColor(Status.Context, orangeColor)));
                    Status.SetTextColor(ColorStateList.ValueOf(new Color(ContextCompat.GetColor(Status.Context, whiteText))));
                    break;
                case "Finished":
                case "Entity.State.SuperStatus:Finished":
                    Status.SetBackgroundResource(Resource.Drawable.rounded_textview_design);
                    orangeColor = Resource.Color.LightGreenn;
                    whiteText = Resource.Color.white;
                    Status.BackgroundTintList = ColorStateList.ValueOf(new Color(ContextCompat.GetColor(Status.Context, orangeColor)));
                    Status.SetTextColor(ColorStateList.ValueOf(new Color(ContextCompat.GetColor(Status.Context, whiteText))));
                    break;
                case "Terminated":
                case "Entity.State.SuperStatus:Terminated":
                    Status.SetBackgroundResource(Resource.Drawable.rounded_textview_design_without_fill);
                    whiteText = Resource.Color.red;
                    Status.SetTextColor(ColorStateList.ValueOf(new Color(ContextCompat.GetColor(Status.Context, whiteText))));
                    break;
                case "Archived":
                case "Entity.State.SuperStatus:Archived":
                    Status.SetBackgroundResource(Resource.Drawable.rounded_textview_design_without_fill);
                    whiteText = Resource.Color.red;
                    Status.SetTextColor(ColorStateList.ValueOf(new Color(ContextCompat.GetColor(Status.Context, whiteText))));
                    break;
                case "Prelimary":
                case "Entity.State.SuperStatus:Prelimary":
                    Status.SetBackgroundResource(Resource.Drawable.rounded_textview_design);
                    orangeColor = Resource.Color.orange;
                    whiteText = Resource.Color.white;
                    Status.BackgroundTintList = ColorStateList.ValueOf(new Color(ContextCompat.GetColor(Status.Context, orangeColor)));
                    Status.SetTextColor(ColorStateList.ValueOf(new Color(ContextCompat.GetColor(Status.Context, whiteText))));
                    break;
                default:
                    Status.SetBackgroundResource(Resource.Drawable.rounded_textview_design_without_fill);
                    whiteText = Resource.Color.red;
                    Status.SetTextColor(ColorStateList.ValueOf(new Color(ContextCompat.GetColor(Status.Context, whiteText))));
                    break;
            }
        }
        /// <summary>
        /// Lazily yields the first element for each key in source order, using the HashSet default
        /// comparer and a fresh set on each enumeration. Keys 1, 2, 1, 3 yield the first, second
        /// and fourth elements.
        /// </summary>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            var knownKeys = new HashSet<TKey>();
            foreach (var element in source) if (knownKeys.Add(keySelector(element))) yield return element;
        }


        /// <summary>
        /// Compares lastUpdatedDateTime with this timestamp in one time zone and returns the sign
        /// from DateTime.Compare, which is negative when the last update is earlier. If it is
        /// earlier and lastDownloadedTime is given, the result becomes -1 when the last update
        /// matches the download time and 1 otherwise. Any exception, such as a null or unparsable
        /// value or an unknown zone id, gives -1.
        /// </summary>
        public static int CompareModifiedRecordDateWithUpdateDate(this string mobileUpdatedDateTime, string lastUpdatedDateTime, string lastDownloadedTime)
        {
            try
            {
                // A trailing "00:00" or " 00:00" becomes "+00:00", so "...12:30:45.5 00:00" turns
                // into "...12:30:45.5+00:00". The lookbehind needs ":dd" just before it, so a bare
                // "10:00:00" is left unchanged.
                if (lastUpdatedDateTime.Contains("00:00") && !lastUpdatedDateTime.Contains("+00:00"))
                {
                    lastUpdatedDateTime = Regex.Replace(lastUpdatedDateTime, @"(?<=:\d{2}(\.\d+)?)\s?00:00$", "+00:00");
                }

                if (mobileUpdatedDateTime.Contains("00:00") && !mobileUpdatedDateTime.Contains("+00:00"))
                {
                    mobileUpdatedDateTime = Regex.Replace(mobileUpdatedDateTime, @"(?<=:\d{2}(\.\d+)?)\s?00:00$", "+00:00");
                }
                // Parsing uses the invariant culture, so the device locale does not matter. A
                // string without an offset takes the local offset.
                DateTimeOffset date = DateTimeOffset.Parse(lastUpdatedDateTime, CultureInfo.InvariantCulture);
                DateTimeOffset secondDate = DateTimeOffset.Parse(mobileUpdatedDateTime, CultureInfo.InvariantCulture);
                // The offset becomes a label such as "UTC+05:30:00" or "UTC-05:00:00", which
                // DisplayZoneAndOffSet maps to a system zone id.
                TimeZoneInfo TimeZoneFirst
                               = TimeZoneInfo.FindSystemTimeZoneById(DisplayZoneAndOffSet.GetTimeZoneModelByOffset(date.Offset.ToString().GetTimeOffsetWithUTC()).TimeZoneId);
                TimeZoneInfo TimeZoneSecond
                               = TimeZoneInfo.FindSystemTimeZoneById(DisplayZoneAndOffSet.GetTimeZoneModelByOffset(secondDate.Offset.ToString().GetTimeOffsetWithUTC()).TimeZoneId);

                // The instant is re-expressed at the zone's offset for that moment, including
                // daylight saving. ConvertTime then moves its wall clock from the second zone into
                // the first.
                var secondOffset = TimeZoneSecond.GetUtcOffset(secondDate);
                DateTimeOffset secondDateInUTC = secondDate.ToOffset(secondOffset);
                DateTime secondDateInFirstTimeZone = TimeZoneInfo.ConvertTime(secondDateInUTC.DateTime, TimeZoneSecond, TimeZoneFirst);

                var firstOffset = TimeZoneFirst.GetUtcOffset(date);
                DateTimeOffset firstDateInUTC = date.ToOffset(firstOffset);
                // Both wall clocks are now in the first zone. A first value of 10:00 against a
                // second that converts to 10:05 gives a negative result.
                int CompareResults = DateTime.Compare(firstDateInUTC.DateTime, secondDateInFirstTimeZone);
                if (CompareResults < 0 && !string.IsNullOrEmpty(lastDownloadedTime))
                {

                    if (lastDownloadedTime.Contains("00:00") && !lastDownloadedTime.Contains("+00:00"))
                    {
                        lastDownloadedTime = Regex.Replace(lastDownloadedTime, @"(?<=:\d{2}(\.\d+)?)\s?00:00$", "+00:00");
                    }
                    DateTimeOffset date1 = DateTimeOffset.Parse(lastUpdatedDateTime, CultureInfo.InvariantCulture);
                    DateTimeOffset secondDate1 = DateTimeOffset.Parse(lastDownloadedTime, CultureInfo.InvariantCulture);

                    TimeZoneInfo TimeZoneFirst1
                                 = TimeZoneInfo.FindSystemTimeZoneById(DisplayZoneAndOffSet.GetTimeZoneModelByOffset(date1.Offset.ToString().GetTimeOffsetWithUTC()).TimeZoneId);
                    TimeZoneInfo TimeZoneSecond1
                                   = TimeZoneInfo.FindSystemTimeZoneById(DisplayZoneAndOffSet.GetTimeZoneModelByOffset(secondDate1.Offset.ToString().GetTimeOffsetWithUTC()).TimeZoneId);

                    // The direction is reversed here: the last update moves into the download's
                    // zone and is compared with the download's own wall clock. Only an exact match
                    // returns -1.
                    DateTime secondDateInFirstTimeZone1 = TimeZoneInfo.ConvertTime(date1.DateTime, TimeZoneFirst1, TimeZoneSecond1);

                    int compare1 = DateTime.Compare(secondDate1.DateTime, secondDateInFirstTimeZone1);
                    if (compare1 == 0)
                    {
                        return -1;
                    }
                    return 1;
                }
                return CompareResults;
            }
            catch (Exception)
            {
            }

            return -1;
        }

        /// <summary>
        /// Adds a "UTC" prefix, plus a "+" when no minus sign is present. "05:30:00" becomes
        /// "UTC+05:30:00", "-03:00:00" becomes "UTC-03:00:00" and "00:00:00" becomes
        /// "UTC+00:00:00".
        /// </summary>
        public static string GetTimeOffsetWithUTC(this string timeOffset)
        {
            var timeOffsetWIthUTC = timeOffset;
            if (timeOffsetWIthUTC.Contains("-"))
            {

                timeOffsetWIthUTC = "UTC" + timeOffsetWIthUTC;
            }
            else
            {
                timeOffsetWIthUTC = "UTC+" + timeOffsetWIthUTC;
            }

            return timeOffsetWIthUTC;
        }
    }
}
