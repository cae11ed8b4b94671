/*
 * Shows a yes/no data field of an audit section as a single check box. It reuses the filter row's
 * controls and hides the radio button.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AlteRix;
using SYDALIX.ReusableListAdapter;
using Newtonsoft.Json;

namespace SYDALIX.Views.Audit
{
    public class ChoiceViewLayout : FilterItemViewHolder
    {
        readonly AuditCreateSectionItem sectionItem;
        AuditDataFieldItem fieldItem;

        public ChoiceViewLayout(View view, AuditBaseItem item, Action<int, int> completion, int groupPosition, int childPosition) : base(view, item, completion, groupPosition, childPosition)
        {
            this.sectionItem = item as AuditCreateSectionItem;
            // childPosition must index SectionDisplayDatasource, and that entry must be an
            // AuditDataFieldItem, for SetData to have a field to show.
            this.fieldItem = this.sectionItem.SectionDisplayDatasource[childPosition] as AuditDataFieldItem;
        }

        public void SetData()
        {
            // The field is wrapped in a detail view model, which decides both whether the box is
            // editable and whether it is checked.
            ActionFindingDetailTVCellViewModel cellViewModel = new ActionFindingDetailTVCellViewModel(this.fieldItem.Field, false);
            this.RadioButton.Visibility = ViewStates.Gone;
            this.CheckBox.Enabled = cellViewModel.IsEditable;
            var displayValue = cellViewModel.GetDisplayBoolFromValue();
            this.CheckBox.Checked = displayValue;
        }
    }
}
