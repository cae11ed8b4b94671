/*
 * Row holder for a time-zone list that finds its time and zone text views and reports taps with
 * the row's AdapterPosition read at click time.
 */
using System;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using SYDALIX.ReusableListAdapter;
using AlteRix;

namespace SYDALIX.Views.DisplayTimeZone
{
    public class DisplayTimeZoneViewHolder : RecyclerView.ViewHolder
    {
        TextView timeTV;
        TextView timeZoneTV;
        Activity activity;
        public DisplayTimeZoneViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, int position) : base(itemView)
        {
            timeTV = (TextView)itemView.FindViewById(Resource.Id.gmttimeTV);
            timeZoneTV = (TextView)itemView.FindViewById(Resource.Id.gmtTv);
            itemView.Click += (sender, e) => clickListener(new ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });

        }
        /// <summary>
        /// Stores the activity for the row; SetData leaves both text views unchanged.
        /// </summary>
        public void SetContext(Activity activity)
        {

            this.activity = activity;
        }
        public void SetData()
        {
        }

    }
}
