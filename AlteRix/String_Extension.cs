using System;
using System.Globalization;

namespace AlteRix
{
    /// <summary>
    /// Extension helpers that normalise server and mobile date strings before comparing them, and
    /// that map node type names to NodeType.
    /// </summary>
    public static class String_Extension
    {
        /// <summary>
        /// This is to used to check if mobile updated date is later than the server updated date.
        /// </summary>
        /// <param name="localDownloadedDateTime">localDownloadedDateTime</param>
        /// <param name="lastUpdatedDateTime">lastUpdatedDateTime</param>
        /// <returns>Result</returns>
        public static int CompareModifiedRecordDateWithUpdateDate(this string localDownloadedDateTime, string lastUpdatedDateTime)
        {
            // The result is positive when lastUpdatedDateTime is later than
            // localDownloadedDateTime, zero when equal and negative when earlier. Any failure,
            // including a null argument, also gives -1, so it reads the same as "not later".
            try
            {
                // Only a trailing "00:00" with no sign in front is changed. A time such as
                // "10:00:00" also contains "00:00", but AddMissingUtcSign leaves it alone because
                // ':' comes before it.
                if (lastUpdatedDateTime.Contains("00:00") && !lastUpdatedDateTime.Contains("+00:00"))
                {
                    lastUpdatedDateTime = AddMissingUtcSign(lastUpdatedDateTime);
                }
                if (localDownloadedDateTime.Contains("00:00") && !localDownloadedDateTime.Contains("+00:00"))
                {
                    localDownloadedDateTime = AddMissingUtcSign(localDownloadedDateTime);
                }
                // A string with no offset is parsed as local time by DateTimeOffset.Parse.
                var localDate = DateTimeOffset.Parse(localDownloadedDateTime, CultureInfo.InvariantCulture);
                var updatedLocalDate = DateTimeOffset.Parse(lastUpdatedDateTime, CultureInfo.InvariantCulture);
                // Comparing UtcDateTime compares instants, so "10:00+08:00" and "02:00+00:00" are
                // equal.
                var result = DateTime.Compare(updatedLocalDate.UtcDateTime, localDate.UtcDateTime);
                return result;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// This is to used to check if mobile updated date is later than the server updated date with special case handling.
        /// The issue is data is not updating in second time of syncing and that has been resolved by handeling the date offset cases.
        /// Follow the test cases in the main test document.
        /// </summary>
        /// <param name="mobileUpdatedDateTime">mobileLastUpdatedDateTime</param>
        /// <param name="lastUpdatedDateTime">serverLastUpdatedDateTime</param>
        /// <param name="lastDownloadedTime">mobileLastDownloadedTime</param>
        /// <returns>Result</returns>
        public static int CompareModifiedRecordDateWithUpdateDate(this string mobileUpdatedDateTime, string lastUpdatedDateTime, string lastDownloadedTime)
        {
            // Both wall clocks are compared in the zone found for the server offset. A negative
            // first result can still be turned into 1 by lastDownloadedTime.
            try
            {
                if (lastUpdatedDateTime.Contains("00:00") && !lastUpdatedDateTime.Contains("+00:00"))
                {
                    lastUpdatedDateTime = AddMissingUtcSign(lastUpdatedDateTime);
                }
                if (mobileUpdatedDateTime.Contains("00:00") && !mobileUpdatedDateTime.Contains("+00:00"))
                {
                    mobileUpdatedDateTime = AddMissingUtcSign(mobileUpdatedDateTime);
                }
                var updatedLocalDate = DateTimeOffset.Parse(lastUpdatedDateTime, CultureInfo.InvariantCulture);
                var localDate = DateTimeOffset.Parse(mobileUpdatedDateTime, CultureInfo.InvariantCulture);
                // TimeSpan.ToString gives "08:00:00" or "-05:00:00", so the key passed on is
                // "UTC+08:00:00" or "UTC-05:00:00". An id FindSystemTimeZoneById cannot find
                // throws and ends in -1.
                var lastTimeZone = TimeZoneInfo.FindSystemTimeZoneById(TimeZoneViewModel.GetTimeZoneModelByOffset(updatedLocalDate.Offset.ToString().GetTimeOffsetWithUTC()).TimeZoneId);
                var currentTimeZone = TimeZoneInfo.FindSystemTimeZoneById(TimeZoneViewModel.GetTimeZoneModelByOffset(localDate.Offset.ToString().GetTimeOffsetWithUTC()).TimeZoneId);

                // This re-expresses the mobile date in its zone's offset for that instant. The
                // wall clock is then moved into the server zone so the two can be compared
                // directly.
                var offset = currentTimeZone.GetUtcOffset(localDate);
                var dateWithOffset = localDate.ToOffset(offset);
                var convertedFromCurrentTimeZone = TimeZoneInfo.ConvertTime(dateWithOffset.DateTime, currentTimeZone, lastTimeZone);

                var oldOffset = lastTimeZone.GetUtcOffset(updatedLocalDate);
                var lastDateWithOffset = updatedLocalDate.ToOffset(oldOffset);
                var result = DateTime.Compare(lastDateWithOffset.DateTime, convertedFromCurrentTimeZone);
                // The server date is earlier than the mobile edit. If it exactly equals the last
                // download, the server has not changed since then, so -1 is returned. Any other
                // value returns 1.
                if (result < 0 && !string.IsNullOrEmpty(lastDownloadedTime))
                {
                    if (lastDownloadedTime.Contains("00:00") && !lastDownloadedTime.Contains("+00:00"))
                    {
                        lastDownloadedTime = AddMissingUtcSign(lastDownloadedTime);
                    }
                    // lastUpdatedDateTime already carries the sign added above.
                    var updatedServerDate = DateTimeOffset.Parse(lastUpdatedDateTime, CultureInfo.InvariantCulture);
                    var lastDownloadedDate = DateTimeOffset.Parse(lastDownloadedTime, CultureInfo.InvariantCulture);
                    var serverTimeZone = TimeZoneInfo.FindSystemTimeZoneById(TimeZoneViewModel.GetTimeZoneModelByOffset(updatedServerDate.Offset.ToString().GetTimeOffsetWithUTC()).TimeZoneId);
                    var LastDownloadedTimeZone = TimeZoneInfo.FindSystemTimeZoneById(TimeZoneViewModel.GetTimeZoneModelByOffset(lastDownloadedDate.Offset.ToString().GetTimeOffsetWithUTC()).TimeZoneId);
                    var convertedFromCurrentServerOffset = TimeZoneInfo.ConvertTime(updatedServerDate.DateTime, serverTimeZone, LastDownloadedTimeZone);
                    // The comparison needs an exact match down to the tick, and it is made in the
                    // download zone.
                    var datesResult = DateTime.Compare(lastDownloadedDate.DateTime, convertedFromCurrentServerOffset);
                    if (datesResult == 0)
                    {
                        return -1;
                    }
                    return 1;
                }
                return result;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// The timeoffset is may be '+08:00', '+05:00', '-05:00','-06:00', this is the format from the server.
        /// in xamarin shortTimeZone.GetUtcOffset() standard time zone handled to
        /// E.g: this method to be convert '+08:00' to SelectedTimeOffset 'UTC+08:00', '-05:00' to 'UTC-05:00'
        /// The issue is data is not updating in second time of syncing and that has been resolved by handeling the date offset cases.
        /// Follow the test cases in the main test document.
        /// </summary>
        /// <param name="timeOffset">timeOffset</param>
        /// <returns>SelectedTimeOffset</returns>
        public static string GetTimeOffsetWithUTC(this string timeOffset)
        {
            // Any '-' anywhere suppresses the added '+'. "08:00" becomes "UTC+08:00" and "-05:00"
            // becomes "UTC-05:00". An empty string gives "UTC+", and null throws.
            var tempTime = timeOffset;
            if (tempTime.Contains("-"))
            {
                tempTime = "UTC" + tempTime;
            }
            else
            {
                tempTime = "UTC+" + tempTime;
            }
            return tempTime;
        }

        /// <summary>
        /// Inserts '+' before a trailing unsigned "00:00". "2021-05-01T10:30:00 00:00" (length 25,
        /// index 20) becomes "2021-05-01T10:30:00 +00:00". Other offsets are never changed.
        /// </summary>
        private static string AddMissingUtcSign(string dateTime)
        {
            var index = dateTime.Length - 5;
            if (index > 0 && dateTime.EndsWith("00:00", StringComparison.Ordinal) && dateTime[index - 1] != ':' && dateTime[index - 1] != '+' && dateTime[index - 1] != '-')
            {
                return dateTime.Insert(index, "+");
            }
            return dateTime;
        }

        /// <summary>
        /// Matching is exact and case-sensitive. Null, empty or unknown names all map to
        /// ProcessType.
        /// </summary>
        public static NodeType GetNodeTypeEnum(this string nodeType)
        {
            switch (nodeType)
            {
                case "OrganisationType":
                    return NodeType.OrganisationType;
                case "LocationType":
                    return NodeType.LocationType;
                case "Categories":
                    return NodeType.Categories;
                case "Causes":
                    return NodeType.Causes;
                case "PersonType":
                    return NodeType.PersonType;
                default:
                    return NodeType.ProcessType;
            }
        }
    }
}
