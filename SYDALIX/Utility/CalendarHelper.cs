/*
 * Gives epoch-millisecond bounds 200 years before and 200 years after today, reusing one static
 * Java Calendar.
 */
using System;
using Java.Util;

namespace SYDALIX.Utility
{
    public class CalendarHelper
    {
        static Calendar calendar;
        public static long GetMinDate()
        {
            if (calendar == null)
            {
                calendar = Calendar.Instance;
            }
            // Java months are zero-based, hence Month - 1; the time of day stays whatever the
            // shared calendar already held.
            calendar.Set(DateTime.Now.Year - 200, DateTime.Now.Month - 1, DateTime.Now.Day);

            return calendar.Time.Time;
        }
        public static long GetMaxDate()
        {
            if (calendar == null)
            {
                calendar = Calendar.Instance;
            }
            calendar.Set(DateTime.Now.Year + 200, DateTime.Now.Month - 1, DateTime.Now.Day);

            return calendar.Time.Time;
        }

    }
}
