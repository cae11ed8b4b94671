using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace AlteRix
{
    public static class StringExtensionClass
    {

        public static string GetMimeType(this string url)
        {
            return global::SYDALIX.String_Extension.getMimeType(url);
        }

        /// <summary>
        /// Parses with the invariant culture, then prints the day without a leading zero, the
        /// current culture's abbreviated month and a four-digit year. Null or unparseable input
        /// returns null.
        /// </summary>
        public static string FormattedDate(this string str)
        {
            try
            {
                var date = DateTime.Parse(str, CultureInfo.InvariantCulture);
                var finalDate = date.ToString("d MMM yyyy");
                return finalDate;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// UseFor: Email Template-open
        /// Current use: Used for service request detail model, date fields.
        /// </summary>
        /// <param name="str">Date</param>
        /// <returns>date in YYYY/MM/DD format</returns>
        public static string DDMMYYFormattedDate(this string str)
        {
            try
            {
                var date = DateTime.Parse(str, CultureInfo.InvariantCulture);
                var finalDate = date.ToString("yyyy/MM/dd");
                // In a custom format, '/' is the current culture's date separator, so cultures
                // that use '-' would print dashes. This puts the slashes back.
                finalDate = finalDate.Replace("-", "/");
                return finalDate;
            }
            catch
            {
                return null;
            }
        }
        

        /// <summary>
        /// UseFor: Email Template-open
        /// Current use: Used for service request detail model, date fields.
        /// </summary>
        /// <param name="str">Date</param>
        /// <returns>date in YYYY-MM-DD format</returns>
        public static string YYMMDDFormattedDate(this string str)
        {
            try
            {
                var date = DateTime.Parse(str, CultureInfo.InvariantCulture);
                var finalDate = date.ToString("yyyy-MM-dd");
                return finalDate;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// True when the date is at or before the current local time. A date-only string means
        /// midnight, so it is overdue from the start of that day. Unparseable input returns false.
        /// </summary>
        public static bool IsOverdue(this string str)
        {
            
            try
            {
                var date = DateTime.Parse(str, CultureInfo.InvariantCulture);
                var value =DateTime.Compare(date, DateTime.Now);
                if (value < 0 || value == 0) {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// UseFor: Email Template-open
        /// Current use: Used for service request detail model, date fields.
        /// </summary>
        /// <param name="str">Date</param>
        /// <returns>date in MM/DD/YYYY format</returns>
        public static string MMDDYYFormattedDate(this string str)
        {
            try
            {
                var date = DateTime.Parse(str, CultureInfo.InvariantCulture);
                // No separator fix here, so '/' prints as the current culture's date separator.
                var finalDate = date.ToString("MM/dd/yyyy");
                return finalDate;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// UseFor: Email Template-open
        /// Current use: Used for service request detail model, date fields.
        /// </summary>
        /// <param name="str">Date</param>
        /// <returns>date in YYYY-MM-DD HH:mm format</returns>
        public static string YYYYMMDDTimeFormattedDate(this string str)
        {
            try
            {
                var date = DateTime.Parse(str, CultureInfo.InvariantCulture);
                var finalDate = date.ToString("yyyy-MM-dd HH:mm");
                return finalDate;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Formats a date together with its UTC offset.
        /// </summary>
        /// <param name="date1">Date</param>
        /// <returns>date in YYYY-MM-DDTHH:mm:ss zzz format</returns>
        public static string ConvertLocalTimeToUTCD(this DateTime date1)
        {
            try
            {
                // No conversion happens. zzz adds the offset, for example "+05:30". Local and
                // unspecified values use the machine's offset.
                var date2 = date1.ToString("yyyy-MM-ddTHH:mm:ss zzz");
                return date2;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Lookup order: the current language strings, then the defaults, then the key itself as
        /// the fallback.
        /// </summary>
        public static string Localised(this string str)
        {
            return SharedAppManager.Instance?.LangStrings?.ContainsKey(str) == true ? SharedAppManager.Instance?.LangStrings?[str] : DefaultLanguageStrings.LangStrings?.ContainsKey(str) == true ? DefaultLanguageStrings.LangStrings?[str]: str;
        }

        /// <summary>
        /// Removes the html tags.
        /// </summary>
        /// <returns>The html tags.</returns>
        /// <param name="text">Text.</param>
        public static string RemoveHtmlTags(this string text)
        {
            // Removes everything from a '<' to the next '>', so "x < y > z" becomes "x  z".
            // Entities are not decoded.
            Regex re = new Regex("<[^>]*>");
            text = re.Replace(text, "");
            return text;
        }

        /// <summary>
        /// Used before Http requests
        /// </summary>
        /// <returns></returns>
        public static string ValidUserName(this string userName)
        {
            try
            {
                // Only apostrophes are encoded. Null input throws inside the try and comes back as
                // null.
                var name = userName.Replace("'", "%27");
                return name;
            }
            catch (Exception)
            {
                return userName;
            }
        }

        /// <summary>
        /// Converts plain text to HTML by appending a <p> tag to start of the lines.
        /// </summary>
        /// <returns>HTML Text</returns>
        /// <param name="str">Plain Text</param>
        public static string ConvertPlainTextToHtml(this string str)
        {
            var name = "";
            // Splits only on Environment.NewLine, and blank lines are dropped. Spaces become
            // &nbsp;, so runs of spaces survive, but '<' and '&' are not escaped.
            var arr = str.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var item in arr)
            {
                name += "<p>";
                name += item.Replace(" ", "&nbsp;");
                name += "</p>";
            }

            return name;
        }

        /// <summary>
        /// Used for Updated by field 
        /// </summary>
        /// <returns></returns>
        public static string ToStringCount(this string source)
        {
            // "A,B,C" gives "A +2", a single value is returned as is, and null or empty gives "".
            if (!string.IsNullOrEmpty(source))
            {
                var splitArr = source.Split(',');
                if (splitArr.Length > 1)
                {
                    return $"{splitArr[0]} +{(splitArr.Length - 1).ToString()}";
                }

                return splitArr[0];
            }

            return "";
        }

        public static string CutStart(this string s, string what)
        {
            // Removes the prefix once. Both arguments must not be null.
            if (s.StartsWith(what)) return s.Substring(what.Length);
            
            return s;
        }

        public static string GetDynamicUrl(this string s)
        {
            var shortDynamicurl = "";
            try
            {
                // Removes every "{MSA}/" occurrence. Null input ends up as "".
                shortDynamicurl = s.Replace("{MSA}/", "");
            }
            catch (Exception)
            {
            }

            return shortDynamicurl;
        }

        public static string GetImageUrl(this string url)
        {
            // The extra parameters start with '&', so the dynamic URL must already carry a query
            // string. The user name is appended without encoding.
            return SharedAppManager.Instance.GetMSABaseURL()
                   + GetDynamicUrl(url)
                   + $"&username={SharedAppManager.Instance.UserName}&Platform=Mobile";
        }

        /// <summary>
        /// Returns the text after the first start and before the next end, so "a[b]c" with "[" and
        /// "]" gives "b". A missing start or end returns "". An empty end returns everything after
        /// start.
        /// </summary>
        public static string betweenStrings(this string text, string start, string end)
        {
            int i1 = text.IndexOf(start);
            if (i1 < 0) return "";
            int p1 = i1 + start.Length;
            int p2 = text.IndexOf(end, p1);
            if (p2 < 0) return "";
            if (end == "") return (text.Substring(p1));
            else return text.Substring(p1, p2 - p1);
        }
    }
}
