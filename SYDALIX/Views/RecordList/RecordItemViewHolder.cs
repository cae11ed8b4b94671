/*
 * Minimal row holder for record lists: only the constructor taking a single click listener wires a
 * handler, and it forwards taps on the whole row.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using System;
using AlteRix;
using SYDALIX.ReusableListAdapter;

namespace SYDALIX.Views.RecordList
{
    public class RecordItemViewHolder : RecyclerView.ViewHolder
    {
        public RecordItemViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, int position) : base(itemView)
        {
            // AdapterPosition is read when the tap happens, so the reported index stays current
            // after rows move; the position argument is not used.
            itemView.Click += (sender, e) => clickListener(new ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
        }

        public RecordItemViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, Action<ListAdapterClickEventArgs> longClickListener) : base(itemView)
        {
        }

    }
}
