// Stand-in for Android (Mono.Android): Java.Util (Calendar, Date, Locale, UUID, TimeZone).
using System;
using System.Globalization;

namespace Java.Util
{
    public class Date : Java.Lang.Object
    {
        public Date()
        {
            Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        public Date(long milliseconds)
        {
            Time = milliseconds;
        }

        public long Time { get; set; }

        public DateTime ToDateTime()
        {
            return DateTimeOffset.FromUnixTimeMilliseconds(Time).LocalDateTime;
        }

        public override string ToString()
        {
            // Java's Date.toString also prints the time zone between the time and the year; this
            // stub leaves it out.
            return ToDateTime().ToString("ddd MMM dd HH:mm:ss yyyy", CultureInfo.InvariantCulture);
        }
    }

    public enum CalendarField
    {
        Era = 0,
        Year = 1,
        Month = 2,
        WeekOfYear = 3,
        WeekOfMonth = 4,
        Date = 5,
        DayOfMonth = 5,
        DayOfYear = 6,
        DayOfWeek = 7,
        AmPm = 9,
        Hour = 10,
        HourOfDay = 11,
        Minute = 12,
        Second = 13,
        Millisecond = 14
    }

    /// <summary>A Gregorian calendar over a local DateTime (months 0-based, as Java's).</summary>
    public class Calendar : Java.Lang.Object
    {
        public const int Year = 1;
        public const int Month = 2;
        public const int Date = 5;
        public const int DayOfMonth = 5;
        public const int DayOfYear = 6;
        public const int DayOfWeek = 7;
        public const int Hour = 10;
        public const int HourOfDay = 11;
        public const int Minute = 12;
        public const int Second = 13;
        public const int Millisecond = 14;

        private DateTime current;

        protected Calendar()
        {
            current = DateTime.Now;
        }

        public static Calendar Instance
        {
            get { return new Calendar(); }
        }

        public static Calendar GetInstance(TimeZone zone)
        {
            // The zone is ignored and the calendar uses local time; the Locale overload likewise
            // ignores its argument.
            return new Calendar();
        }

        public static Calendar GetInstance(Locale locale)
        {
            return new Calendar();
        }

        public Date Time
        {
            get { return new Date(new DateTimeOffset(current).ToUnixTimeMilliseconds()); }
            set { current = value == null ? DateTime.Now : value.ToDateTime(); }
        }

        public int Get(int field)
        {
            return Get((CalendarField)field);
        }

        public int Get(CalendarField field)
        {
            switch (field)
            {
                case CalendarField.Year:
                    return current.Year;
                case CalendarField.Month:
                    return current.Month - 1;
                case CalendarField.DayOfMonth:
                    return current.Day;
                case CalendarField.DayOfYear:
                    return current.DayOfYear;
                case CalendarField.DayOfWeek:
                    return (int)current.DayOfWeek + 1;
                case CalendarField.Hour:
                    return current.Hour % 12;
                case CalendarField.HourOfDay:
                    return current.Hour;
                case CalendarField.Minute:
                    return current.Minute;
                case CalendarField.Second:
                    return current.Second;
                case CalendarField.Millisecond:
                    return current.Millisecond;
                default:
                    // Fields with no case, such as Era, AmPm and the week fields, read 0 here,
                    // where Java computes them.
                    return 0;
            }
        }

        public void Set(int field, int v)
        {
            Set((CalendarField)field, v);
        }

        public void Set(CalendarField field, int v)
        {
            // Fields with no case, including Hour, DayOfYear and DayOfWeek, are ignored, where
            // Java sets them.
            switch (field)
            {
                case CalendarField.Year:
                    // The day is clamped, so Feb 29 moved to a non-leap year becomes Feb 28;
                    // Java's lenient calendar rolls it to Mar 1.
                    current = new DateTime(v, current.Month, Math.Min(current.Day, DateTime.DaysInMonth(v, current.Month)), current.Hour, current.Minute, current.Second, current.Millisecond);
                    break;
                case CalendarField.Month:
                    current = current.AddMonths(v - (current.Month - 1));
                    break;
                case CalendarField.DayOfMonth:
                    current = current.AddDays(v - current.Day);
                    break;
                case CalendarField.HourOfDay:
                    current = current.AddHours(v - current.Hour);
                    break;
                case CalendarField.Minute:
                    current = current.AddMinutes(v - current.Minute);
                    break;
                case CalendarField.Second:
                    current = current.AddSeconds(v - current.Second);
                    break;
                case CalendarField.Millisecond:
                    current = current.AddMilliseconds(v - current.Millisecond);
                    break;
            }
        }

        public void Set(int year, int month, int date)
        {
            current = new DateTime(year, 1, 1, current.Hour, current.Minute, current.Second).AddMonths(month).AddDays(date - 1);
        }

        public void Set(int year, int month, int date, int hourOfDay, int minute)
        {
            // Seconds and milliseconds become zero here, while Java's five-argument set leaves
            // them unchanged.
            current = new DateTime(year, 1, 1).AddMonths(month).AddDays(date - 1).AddHours(hourOfDay).AddMinutes(minute);
        }

        public void Add(int field, int amount)
        {
            Add((CalendarField)field, amount);
        }

        public void Add(CalendarField field, int amount)
        {
            switch (field)
            {
                case CalendarField.Year:
                    current = current.AddYears(amount);
                    break;
                case CalendarField.Month:
                    current = current.AddMonths(amount);
                    break;
                case CalendarField.DayOfMonth:
                case CalendarField.DayOfYear:
                case CalendarField.DayOfWeek:
                    current = current.AddDays(amount);
                    break;
                case CalendarField.Hour:
                case CalendarField.HourOfDay:
                    current = current.AddHours(amount);
                    break;
                case CalendarField.Minute:
                    current = current.AddMinutes(amount);
                    break;
                case CalendarField.Second:
                    current = current.AddSeconds(amount);
                    break;
            }
        }
    }

    public class TimeZone : Java.Lang.Object
    {
        public static TimeZone Default
        {
            get { return new TimeZone(); }
        }

        public string ID
        {
            // Gives the .NET local zone id, which on Windows is not an IANA name like Java's.
            get { return TimeZoneInfo.Local.Id; }
        }
    }

    public sealed class Locale : Java.Lang.Object, Java.IO.ISerializable
    {
        private readonly CultureInfo culture;

        public Locale(string language)
        {
            culture = CultureInfo.GetCultureInfo(language);
        }

        public Locale(string language, string country)
        {
            culture = CultureInfo.GetCultureInfo(language + "-" + country);
        }

        private Locale(CultureInfo culture)
        {
            this.culture = culture;
        }

        public static Locale Default
        {
            get { return new Locale(CultureInfo.CurrentCulture.Name.Length == 0 ? CultureInfo.GetCultureInfo("en-US") : CultureInfo.CurrentCulture); }
        }

        public static readonly Locale English = new Locale(CultureInfo.GetCultureInfo("en"));

        public string Language
        {
            get { return culture.TwoLetterISOLanguageName; }
        }

        public string Country
        {
            get
            {
                int dash = culture.Name.IndexOf('-');
                return dash < 0 ? string.Empty : culture.Name.Substring(dash + 1);
            }
        }

        public string DisplayName
        {
            get { return culture.EnglishName; }
        }

        public override string ToString()
        {
            return culture.Name.Replace('-', '_');
        }
    }
}
