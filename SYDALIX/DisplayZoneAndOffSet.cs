/*
 * Builds a list of the device's time zones for the user to pick from and hands the choice back to
 * the calling activity. OnCreate sorts the system zones by base UTC offset and then by display
 * name, formats each offset as a prefixed signed string, drops repeated zone ids and binds the
 * result to a ListView. Typing in the search box rebuilds the adapter over a filtered copy, and
 * tapping a row returns its offset text and zone id as the activity result. The static
 * GetTimeZoneModels repeats the same sort and de-duplication with a literal "UTC" prefix, and this
 * is what the offset lookup searches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Text;
using Android.Views;
using Android.Content.PM;
using SYDALIX.ReusableListAdapter;
using AlteRix;
using Android.Content;
using Android.Graphics;

namespace SYDALIX
{
    [Activity(Label = "DisplayZoneAndOffSet", Theme = "@style/AppTheme.Launcher", ScreenOrientation = ScreenOrientation.Portrait)]
    public class DisplayZoneAndOffSet : Activity
    {
        ListView timezonelist;
        TextView timezonetv;
        TextView backgroundimg;
        RelativeLayout displayZonebackbutton;
        EditText location_list;
        /// <summary>
        /// Replaced on every search keystroke, so it always holds the list currently on screen and
        /// row positions index into that list.
        /// </summary>
        TimeZoneAdapter _adapter;
        /// <summary>
        /// One "offset - id" string per entry kept in timeZones, added in the same order.
        /// </summary>
        public List<string> utctime = new List<string>();
        List<TimeZoneModel> timeZones = new List<TimeZoneModel>();
        UIStyles uIStyles = new UIStyles();
        public TimeZoneModel[] times;
        /// <summary>
        /// Rebuilds the whole zone list from the system on every read; it is not cached.
        /// </summary>
        public static List<TimeZoneModel> TimeZoneModels
        {
            get { return GetTimeZoneModels(); }
        }
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            List<TimeZoneInfo> zonesFromFramework = new List<TimeZoneInfo>(TimeZoneInfo.GetSystemTimeZones());
            // Orders by offset first, and uses an ordinal name comparison only to break ties, so
            // zones with equal offsets keep a stable order.
            zonesFromFramework.Sort(delegate (TimeZoneInfo left, TimeZoneInfo right)
            {
                int baseUtcOffsetResult = left.BaseUtcOffset.CompareTo(right.BaseUtcOffset);
                if (baseUtcOffsetResult != 0)
                    return baseUtcOffsetResult;

                return String.CompareOrdinal(left.DisplayName, right.DisplayName);
            });

            foreach (TimeZoneInfo zoneFramework in zonesFromFramework)
            {
                // TimeSpan.ToString gives "hh:mm:ss" with a leading "-" only when the offset is
                // negative; for example 5h30m gives "05:30:00" and -5h gives "-05:00:00".
                var utcoffset = zoneFramework.BaseUtcOffset.ToString();

                String tzid = TimeZoneInfo.FindSystemTimeZoneById(zoneFramework.Id.ToString()).Id;

                // A "+" is inserted only for non-negative offsets, zero included, so every entry
                // carries an explicit sign after the UTC text.
                if (utcoffset.Contains("-")) { utcoffset = TimeZoneInfo.Utc.ToString() + utcoffset; }
                else { utcoffset = TimeZoneInfo.Utc.ToString() + "+" + utcoffset; }

                TimeZoneModel zoneFrameworkModel = new TimeZoneModel() { BaseUtcOffset = utcoffset, TimeZoneId = tzid };

                // Keeps only the first model seen for each zone id, and because the list is
                // already sorted the kept one is the earliest in offset order.
                if (!timeZones.Any(item => item.TimeZoneId == zoneFrameworkModel.TimeZoneId))
                {
                    timeZones.Add(zoneFrameworkModel);
                    var combo = zoneFrameworkModel.BaseUtcOffset + " - " + zoneFrameworkModel.TimeZoneId;
                    utctime.Add(combo);

                }
            }
            // Array snapshot of the list as it stands after loading; later filtering never changes
            // it.
            times = timeZones.ToArray();

            SetContentView(Resource.Layout.DisplayZoneTimeOffset);

            backgroundimg = FindViewById<TextView>(Resource.Id.backgroundimg);
            location_list = FindViewById<EditText>(Resource.Id.txtclid);
            timezonetv = FindViewById<TextView>(Resource.Id.timezonetv);
            timezonelist = FindViewById<ListView>(Resource.Id.timezonelist);
            displayZonebackbutton = (RelativeLayout)FindViewById(Resource.Id.displayZonebackbutton);
            displayZonebackbutton.Click += displayZoneBackButtonClick;
            _adapter = new TimeZoneAdapter(this, timeZones);
            timezonelist.Adapter = _adapter;
            location_list.TextChanged += TimeZoneSearchOnTextChanged;
            timezonelist.ItemClick += timezonelistclick;

            try
            {
                AddDefaultStrings();
            }
            catch (Exception e)
            {

            }
        }
        public static List<TimeZoneModel> GetTimeZoneModels()
        {
            List<TimeZoneModel> timeZones = new List<TimeZoneModel>();
            List<TimeZoneInfo> zonesFromFramework = new List<TimeZoneInfo>(TimeZoneInfo.GetSystemTimeZones());
            zonesFromFramework.Sort(delegate (TimeZoneInfo left, TimeZoneInfo right)
            {
                int baseUtcOffsetResult = left.BaseUtcOffset.CompareTo(right.BaseUtcOffset);
                if (baseUtcOffsetResult != 0)
                    return baseUtcOffsetResult;

                return String.CompareOrdinal(left.DisplayName, right.DisplayName);
            });

            foreach (TimeZoneInfo zoneFramework in zonesFromFramework)
            {
                var utcoffset = zoneFramework.BaseUtcOffset.ToString();
                // Unlike OnCreate this prefix is the literal "UTC", so a lookup string must be
                // written in this form, such as "UTC+05:30:00".
                if (utcoffset.Contains("-")) { utcoffset = "UTC" + utcoffset; }
                else { utcoffset = "UTC+" + utcoffset; }

                TimeZoneModel zoneFrameworkModel = new TimeZoneModel() { BaseUtcOffset = utcoffset, TimeZoneId = zoneFramework.Id };

                if (!timeZones.Any(item => item.TimeZoneId == zoneFrameworkModel.TimeZoneId))
                {
                    timeZones.Add(zoneFrameworkModel);

                }
            }
            // Returns a new list, so callers can change it without touching the local one.
            return timeZones.ToList();
        }
        public static TimeZoneModel GetTimeZoneModelByOffset(String offset)
        {
            // Needs an exact string match; when several zones share the offset the first in sorted
            // order wins, and null comes back when none match.
            return TimeZoneModels.Find(x => x.BaseUtcOffset == offset);
        }
        public void displayZoneBackButtonClick(object sender, EventArgs e)
        {
            OnDestroy();
            OnBackPressed();
        }
        public void timezonelistclick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The position refers to the adapter now shown, so after a search it picks from the
            // filtered rows and not from the full list.
            TimeZoneModel myTimeZone = _adapter.GetItem(e.Position);
            Intent returnIntent = new Intent();
            returnIntent.PutExtra("baseUtcOffset", myTimeZone.BaseUtcOffset.ToString());
            returnIntent.PutExtra("selectedID", myTimeZone.TimeZoneId.ToString());
            SetResult(Result.Ok, returnIntent);
            Finish();
        }
        public void TimeZoneSearchOnTextChanged(object sender, TextChangedEventArgs e)
        {

            // Matches case-insensitively on either the offset text or the zone id; typing "+05"
            // keeps every entry whose offset string contains "+05".
            var filteredTimes = timeZones.Where(p => p.BaseUtcOffset.ToLower().Contains(location_list.Text.ToLower()) || p.TimeZoneId.ToLower().Contains(location_list.Text.ToLower())).ToList();
            // The no-results label is shown only when nothing matches and hidden otherwise.
            if (filteredTimes == null || !filteredTimes.Any())
            {
                timezonetv.Visibility = ViewStates.Visible;
            }
            else
            {
                timezonetv.Visibility = ViewStates.Gone;
            }
            // An empty search restores the full list.
            if (location_list.Text.Equals(""))
            {
                _adapter = new TimeZoneAdapter(this, timeZones);
            }
            else
            {
                _adapter = new TimeZoneAdapter(this, filteredTimes);
            }

            timezonelist.Adapter = _adapter;
            _adapter.NotifyDataSetChanged();

        }
        public void AddDefaultStrings()
        {
            uIStyles.AddLangStringsToLabel("MobileApp:Time:Zone", backgroundimg, true, "");
            uIStyles.AddLangStringsToLabel("MobileApp:Common:NoSearchResults", timezonetv, true, "");
            uIStyles.AddLangStringsToText("Mobile:Search", location_list);
        }
    }
}
