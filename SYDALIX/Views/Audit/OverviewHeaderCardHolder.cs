/*
 * Binds one sample model to a card cell in a RecyclerView. The first constructor finds the title,
 * icon and wrapping layout and forwards taps with the holder's current adapter position. SetCard
 * then fills in the text and image, dims or restores the layout by an enabled flag, sizes the cell
 * and sets accessibility descriptions built from the localised display name. The two SetCard
 * overloads run the same steps and differ only in parameter order, so callers can pass enabled
 * before or after the optional height.
 */
using Android.Widget;
using AlteRix;
using System;
namespace SYDALIX.Views.Audit
{

    class OverviewHeaderCardHolder : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder
    {
        TextView title;
        ImageView icon;

        LinearLayout linearLayout;
        public OverviewHeaderCardHolder(Android.Views.View itemView, Action<ReusableListAdapter.ListAdapterClickEventArgs> clickListener, int position) : base(itemView)
        {
            icon = itemView.FindViewById<ImageView>(Resource.Id.icon);
            title = itemView.FindViewById<TextView>(Resource.Id.title);
            linearLayout = itemView.FindViewById<LinearLayout>(Resource.Id.linearLayout);
            // AdapterPosition is read when the tap happens, not when the holder is built, so a
            // recycled holder reports the row it currently shows.
            itemView.Click += (sender, e) => clickListener(new ReusableListAdapter.ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
        }
        public void SetCard(AuditListSampleModel data, int itemWidth, int itemHeight = 0, bool enabled = true)
        {
            title.Text = data.DisplayName.Localised();
            icon.SetImageResource(data.IconId);
            // Disabling fades the layout to half opacity and turns off enabled, clickable and
            // focusable on that layout only; the item view's own click handler stays attached.
            if (!enabled)
            {
                linearLayout.Alpha = (float)0.5;
                linearLayout.Enabled = false;
                linearLayout.Clickable = false;
                linearLayout.Focusable = false;
            }
            else
            {
                linearLayout.Alpha = (float)1;
                linearLayout.Enabled = true;
                linearLayout.Clickable = true;
                linearLayout.Focusable = true;
            }

            // The existing LayoutParameters object is changed in place, so the item view must
            // already have layout parameters when this runs.
            ItemView.LayoutParameters.Width = itemWidth;
            // A height of zero means square: with itemWidth 200 and no height the cell is 200 by
            // 200, while any nonzero height is used as given.
            if (itemHeight == 0)
            {
                ItemView.LayoutParameters.Height = itemWidth;
            }
            else
            {
                ItemView.LayoutParameters.Height = itemHeight;
            }
            // Each description is prefix, localised name, suffix; a name that localises to Fire
            // gives lblFireTitle, imgFireImage and btnFireCell.
            title.ContentDescription = "lbl" + data.DisplayName.Localised() + "Title";
            icon.ContentDescription = "img" + data.DisplayName.Localised() + "Image";
            ItemView.ContentDescription = "btn" + data.DisplayName.Localised() + "Cell";
        }

        /// <summary>
        /// Same steps as the overload above; only the position of the enabled parameter differs.
        /// </summary>
        public void SetCard(AuditListSampleModel data, int itemWidth, bool enabled, int itemHeight = 0)
        {
            title.Text = data.DisplayName.Localised();
            icon.SetImageResource(data.IconId);
            if (!enabled)
            {
                linearLayout.Alpha = (float)0.5;
                linearLayout.Enabled = false;
                linearLayout.Clickable = false;
                linearLayout.Focusable = false;
            }
            else
            {
                linearLayout.Alpha = (float)1;
                linearLayout.Enabled = true;
                linearLayout.Clickable = true;
                linearLayout.Focusable = true;
            }

            ItemView.LayoutParameters.Width = itemWidth;
            if (itemHeight == 0)
            {
                ItemView.LayoutParameters.Height = itemWidth;
            }
            else
            {
                ItemView.LayoutParameters.Height = itemHeight;
            }
            title.ContentDescription = "lbl" + data.DisplayName.Localised() + "Title";
            icon.ContentDescription = "img" + data.DisplayName.Localised() + "Image";
            ItemView.ContentDescription = "btn" + data.DisplayName.Localised() + "Cell";
        }
        /// <summary>
        /// Wires both a click and a long-click forwarder, each carrying the adapter position at the
        /// time of the event; unlike the other constructor it looks up no child views.
        /// </summary>
        public OverviewHeaderCardHolder(Android.Views.View itemView, Action<ReusableListAdapter.ListAdapterClickEventArgs> clickListener, Action<ReusableListAdapter.ListAdapterClickEventArgs> longClickListener) : base(itemView)
        {
            itemView.Click += (sender, e) => clickListener(new ReusableListAdapter.ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
            itemView.LongClick += (sender, e) => longClickListener(new ReusableListAdapter.ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
        }
    }
}
