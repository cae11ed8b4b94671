/*
 * Section row holder that passes its view, item, completion callback and positions to
 * BaseViewHolder and adds nothing of its own.
 */
using System;
using Android.Views;
using AlteRix;


namespace SYDALIX.Views.Audit
{
    internal class ChecklistItemViewLayout : BaseViewHolder
    {
        public ChecklistItemViewLayout(View view, AuditBaseItem item, Action<int, int> completion, int groupPosition, int childPosition) : base(view, item, completion, groupPosition, childPosition)
        {
        }

    }
}
