/*
 * Binds one sub-category row of the audit summary. The row's nested RecyclerView gets a
 * ListAdapter whose cells are AuditSummaryWigedViewHolder instances. Each cell is filled with one
 * AuditDatafield plus the pos and subpos passed in.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using SYDALIX;
using SYDALIX.ReusableListAdapter;
using SYDALIX.UnifiedAudit;
using SYDALIX.Views;
using AlteRix;

namespace SYDALIX.UnifiedAudit.AuditListing
{
	public class AuditSummarySubCategoryViewHolder : RecyclerView.ViewHolder
	{
		private RecyclerView QuestionRecycler;
		public Action<int,int> SubItemClick;
		int pos;

		public AuditSummarySubCategoryViewHolder(View itemView,int pos) : base(itemView)
		{
			this.pos = pos;
			QuestionRecycler = (RecyclerView)itemView.FindViewById(Resource.Id.rv);
		}

		public void SetRecyclerAdaptor(List<AuditDatafield> elements, int pos, int subpos)
		{
			var adapter = new ListAdapter<AuditDatafield, AuditSummaryWigedViewHolder>(elements,
				(item, holder) =>
				{
					// Every question cell receives the same pos and subpos given to
					// SetRecyclerAdaptor, not its own index in elements, so all cells in this row
					// share those two indices.
					holder.SetData(item,pos,subpos);
				},
				Resource.Layout.widget_audit_subcategory_question_cell, 
				SelectedItem, false);
			QuestionRecycler.SetAdapter(adapter);
		}

		internal void SelectedItem(object sender, ListAdapterClickEventArgs arg2)
		{
		}
	}
}
