/*
 * Holds the text view of one recent search row and forwards taps on the row to the click listener,
 * with AdapterPosition read at tap time; the position argument is not kept.
 */
using System;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Java.Lang;
using SYDALIX.ReusableListAdapter;

namespace SYDALIX.Views.TaskList
{
    internal class RecentSearchViewHolder : RecyclerView.ViewHolder
    {
        public TextView SearchText;
        public RecentSearchViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, int position) : base(itemView)
        {
            SearchText = itemView.FindViewById<TextView>(Resource.Id.RecentSearchTextView);
            itemView.Click += (sender, e) => clickListener(new ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
        }
    }
}
