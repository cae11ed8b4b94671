using System;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using AlteRix;
using SYDALIX.ReusableListAdapter;

namespace SYDALIX.Views.Incident
{
    /// <summary>
    /// One name in a horizontal list of people or attachments, with a remove icon.
    /// The remove icon reports to the list's click listener; a tap on the item reports through itemViewClick.
    /// </summary>
    public class PeopleInvolvedViewHolder : RecyclerView.ViewHolder
    {
        #region Variable declaration

        public readonly TextView Name;
        public readonly ImageView Image;

        private DataFieldCAPAttachmentListItem attachment;
        private Action<DataFieldCAPAttachmentListItem, int> itemViewClickHandler;

        #endregion

        public PeopleInvolvedViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, int position) : base(itemView)
        {
            Name = itemView.FindViewById<TextView>(Resource.Id.tvPeopleName);
            Image = itemView.FindViewById<ImageView>(Resource.Id.imgPeopleRemove);
            Image.ContentDescription = "btnRemove";

            // With no listener given, a tap on the remove icon is ignored.
            Image.Click += (sender, e) => clickListener?.Invoke(new ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
            // Reads the attachment when the tap happens, so it reports the item from the latest
            // setData, or null before the first one.
            itemView.Click += (sender, e) => itemViewClickHandler?.Invoke(attachment, AdapterPosition);
        }

        /// <summary>
        /// Raised when the item itself is tapped, with the attachment it shows and its position.
        /// A handler added again on rebinding is kept once.
        /// </summary>
        public event Action<DataFieldCAPAttachmentListItem, int> itemViewClick
        {
            add
            {
                // Removing before adding keeps the same handler once even when it is added again
                // on every bind. Different handlers still accumulate.
                itemViewClickHandler -= value;
                itemViewClickHandler += value;
            }
            remove
            {
                itemViewClickHandler -= value;
            }
        }

        public void setData(DataFieldCAPAttachmentListItem item)
        {
            // A null item clears both the stored attachment and the shown name.
            attachment = item;
            Name.Text = item?.Description;
        }
    }
}
