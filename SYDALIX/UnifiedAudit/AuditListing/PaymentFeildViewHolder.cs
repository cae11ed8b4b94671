/*
 * Shows a single Field as a name and value pair in a list row. The constructor looks up the title
 * and value TextViews once. SetData copies the field's Name into the title and its Value into the
 * value view on each bind, replacing whatever a recycled row showed before.
 */
using System;
using Android.Views;
using Android.Widget;
using AlteRix;
using static SYDALIX.Utility.Helper;
using AndroidX.RecyclerView.Widget;

namespace SYDALIX.UnifiedAudit.AuditListing
{
    internal class PaymentFeildViewHolder : RecyclerView.ViewHolder
    {


        private TextView auditTitle;
        private TextView auditvalue;

        Field itemData;

        public PaymentFeildViewHolder(View itemView, Action<SYDALIX.ReusableListAdapter.ListAdapterClickEventArgs> clickListener, int position) : base(itemView)
        {
            auditTitle = (TextView)itemView.FindViewById(Resource.Id.Title);
            auditvalue = (TextView)itemView.FindViewById(Resource.Id.Value);

        }

        internal void SetData(Field unifiedAuditSections)
        {
            itemData = unifiedAuditSections;

            auditTitle.Text = unifiedAuditSections.Name;

            auditvalue.Text = unifiedAuditSections.Value;



        }
    }

}
