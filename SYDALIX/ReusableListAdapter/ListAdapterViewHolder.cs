/*
 * Holder whose close icon reports a tap, with the item view and current adapter position, through
 * the click delegate given at construction; a second constructor instead reports taps and long
 * presses on the whole row.
 */
using Android.Provider;
using Android.Views;
using Android.Widget;
using SYDALIX.Views;
using System;

namespace SYDALIX.ReusableListAdapter
{
    /// <summary>
    /// Basic recycle holder for common lists
    /// </summary>
    public class ListAdapterViewHolder : BaseViewHolder
    {

        public Action<ListAdapterClickEventArgs> completion;
        public readonly ImageView Close;
        public readonly TextView genericText;



        public ListAdapterViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener,int position) : base(itemView, clickListener, position)
        {
            completion = clickListener;
            Close = itemView.FindViewById<ImageView>(Resource.Id.Close);
            genericText = itemView.FindViewById<TextView>(Resource.Id.genericText);

            Close.Click += Close_Click;
        }

        private void Close_Click(object sender, EventArgs e)
        {
            // AdapterPosition is read at tap time, so it reflects moves made since binding.
            completion(new ListAdapterClickEventArgs { View = ItemView, Position = AdapterPosition });
        }

        /// <summary>
        /// Empty or missing colors fall back to primaryColor text on white; values have to be
        /// strings Color.ParseColor accepts, such as #RRGGBB.
        /// </summary>
        public void SetViewColor(string textColor = "", string backgroundColor = "")
        {
            if (string.IsNullOrEmpty(textColor))
            {
                textColor = Utility.Helper.GetColorString(ItemView.Context, Resource.Color.primaryColor);
            }
            if (string.IsNullOrEmpty(backgroundColor))
            {
                backgroundColor = Utility.Helper.GetColorString(ItemView.Context, Resource.Color.white);
            }

            genericText.SetTextColor(Android.Graphics.Color.ParseColor(textColor));
            ItemView.SetBackgroundColor(Android.Graphics.Color.ParseColor(backgroundColor));
        }



        /// <summary>
        /// Passes 0 as position to the base and never looks up Close, which stays null when built
        /// this way.
        /// </summary>
        public ListAdapterViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, Action<ListAdapterClickEventArgs> longClickListener) : base(itemView, clickListener, 0)
        {
            genericText = itemView.FindViewById<TextView>(Resource.Id.genericText);
            itemView.Click += (sender, e) => clickListener(new ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition});
            itemView.LongClick += (sender, e) => longClickListener(new ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
        }

    }
}
