/*
 * Lists TimeZoneModel entries for a ListView, one row per zone showing its BaseUtcOffset and
 * TimeZoneId, and reuses convertView rows when the list supplies them. A null list becomes empty,
 * so Count is 0, and item ids are simply positions.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using AlteRix;

namespace SYDALIX
{
    /// <summary>
    /// The time zones of the time zone list: the UTC offset and the zone's name on each row.
    /// </summary>
    public class TimeZoneAdapter : BaseAdapter<TimeZoneModel>
    {
        private readonly Activity context;
        private readonly List<TimeZoneModel> timeZones;

        public TimeZoneAdapter(Activity context, List<TimeZoneModel> timeZones)
        {
            this.context = context;
            this.timeZones = timeZones ?? new List<TimeZoneModel>();
        }

        public override TimeZoneModel this[int position]
        {
            get { return timeZones[position]; }
        }

        public override int Count
        {
            get { return timeZones.Count; }
        }

        /// <summary>
        /// Hides the base GetItem with new and returns the model itself, like the indexer; calls
        /// made through a BaseAdapter reference still reach the base method instead.
        /// </summary>
        public new TimeZoneModel GetItem(int position)
        {
            return timeZones[position];
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var view = convertView ?? LayoutInflater.From(context).Inflate(Resource.Layout.TimeZoneListItem, parent, false);
            var timeZone = timeZones[position];
            view.FindViewById<TextView>(Resource.Id.gmttimeTV).Text = timeZone.BaseUtcOffset;
            view.FindViewById<TextView>(Resource.Id.gmtTv).Text = timeZone.TimeZoneId;
            return view;
        }
    }
}
