/*
 * Builds the time zone choices for a picker: the system's zones sorted by base UTC offset, then by
 * ordinal display name, each turned into a model that pairs a "UTC±offset" label with the zone id.
 * Every access to TimeZoneModels or the offset lookup rebuilds the whole list.
 */
using System.Collections.Generic;
using System.Linq;

namespace AlteRix
{
    public class TimeZoneViewModel
    {
        public TimeZoneViewModel()
        {
        }

        public static List<TimeZoneModel> TimeZoneModels
        {
            get
            {
                var models = GetTimeZoneModels();
                return models;
            }
        }

        public static List<TimeZoneModel> GetTimeZoneModels()
        {
            var timeZoneModels = new List<TimeZoneModel>();
            var timeZones = new List<System.TimeZoneInfo>(System.TimeZoneInfo.GetSystemTimeZones());
            timeZones.Sort((left, right) =>
            {
                int comparison = left.BaseUtcOffset.CompareTo(right.BaseUtcOffset);
                return comparison == 0 ? string.CompareOrdinal(left.DisplayName, right.DisplayName) : comparison;
            });
            foreach (System.TimeZoneInfo zone in timeZones)
            {
                // TimeSpan text looks like "05:30:00" or "-03:00:00", which gives labels such as
                // "UTC+05:30:00" and "UTC-03:00:00"; a zero offset becomes "UTC+00:00:00".
                var offset = zone.BaseUtcOffset.ToString();
                if (offset.Contains("-"))
                {
                    offset = "UTC" + offset;
                }
                else
                {
                    offset = "UTC+" + offset;
                }
                var zoneModel = new TimeZoneModel { BaseUtcOffset = offset, TimeZoneId = zone.Id };
                // Keeps only the first model per zone id.
                var isKeyExist = timeZoneModels.Any(item => item.TimeZoneId == zoneModel.TimeZoneId);
                if (!isKeyExist)
                {
                    timeZoneModels.Add(zoneModel);
                }
            }
            return timeZoneModels.ToList();
        }
        public static TimeZoneModel GetTimeZoneModelByOffset(string offset)
        {
            // Compares against the full label, so among zones sharing an offset the earliest in
            // sort order is returned; returns null when nothing matches.
            return TimeZoneModels.Find(x => x.BaseUtcOffset == offset);
        }
    }
}
