/*
 * Declares a BaseViewHolder subtype that adds nothing of its own. Construction passes the item
 * view, click listener and position straight to the base class.
 */
using System;
using Android.Views;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Views;
using SYDALIX.Utility;
using FFImageLoading;

namespace SYDALIX.UnifiedAudit.AuditMaster.ViewHolders
{
	public class BusinessProfileBottomSheetViewHolder : BaseViewHolder
	{

		public BusinessProfileBottomSheetViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, int position) : base(itemView, clickListener, position)
		{

		}
	}
}
