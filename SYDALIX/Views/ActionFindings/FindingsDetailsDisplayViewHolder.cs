/*
 * Shows one action-finding detail field as a label plus an EditText that holds the text returned
 * by the field's ToString(). Only the three-argument constructor wires row taps to the listener;
 * the single-argument one just looks up the two views.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SYDALIX.ReusableListAdapter;
using AndroidX.RecyclerView.Widget;
using AlteRix;
using SYDALIX.Utility;

namespace SYDALIX.Views.ActionFindings
{
    [Activity(Label = "FindingsDetailsDisplayViewHolder")]
    public class FindingsDetailsDisplayViewHolder : RecyclerView.ViewHolder
    {
        private TextView Label;
        private EditText DisplayText;
        private ActionFindingDetailTVCellViewModel actionFindingDetailTVCellView;


        public FindingsDetailsDisplayViewHolder(View itemView) : base(itemView)
        {

            Label = itemView.FindViewById<TextView>(Resource.Id.Label);
            DisplayText = itemView.FindViewById<EditText>(Resource.Id.DisplayText);
        }

        public FindingsDetailsDisplayViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, int position) :
            base(itemView)
        {
            Label = itemView.FindViewById<TextView>(Resource.Id.Label);
            DisplayText = itemView.FindViewById<EditText>(Resource.Id.DisplayText);
            // The position is read at tap time, so it stays correct after the holder is recycled.
            itemView.Click += (sender, e) => clickListener(new ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
        }

        public void SetFindingsDetails(ActionFindingDetailTVCellViewModel data)
        {
            actionFindingDetailTVCellView = data;
            Label.Text = data.FieldTitle;

            var textValue = data.Datafield.ToString();
            DisplayText.Text = textValue;
        }
    }
}
