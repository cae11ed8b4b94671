/*
 * Binds one row of an action finding preview list to its field and writes edits back to a
 * PreviewViewModel. SetDataFields stores the view model and picks the row's cell view model, and
 * the click and text-change handlers read that view model, so SetDataFields must run before any of
 * them. Rows address the model as section 0, with the adapter position as the row. Actions this
 * holder does not complete itself, such as long text editing or item removal, are raised through
 * CellSelected or the click listener for the owning list to handle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Text;
using AlteRix;
using SYDALIX.ReusableListAdapter;

namespace SYDALIX.Views.ActionFindings
{
    //ViewHolder
    class PreviewDetailViewHolder : SYDALIX.Controller.ActionFindings.PreviewViewHolder
    {
        private PreviewViewModel _ViewModel;
        /// <summary>
        /// Receives the requested action, the adapter position and one extra argument: the icon
        /// view for text editing, or a count for item removal.
        /// </summary>
        public Action<BottomItem, int, object> CellSelected;

        public PreviewDetailViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, int position) : base(itemView, clickListener, position)
        {
        }

        /// <summary>
        /// Only image buttons trigger this. After the user confirms the warning, the date value is
        /// cleared through the cell view model. The text, the clear button and the form's modified
        /// flag are updated only once that update completes.
        /// </summary>
        protected override void ClearDate_Click(object sender, EventArgs e)
        {
            if (sender is ImageButton)
            {
                ImageButton senderButton = (ImageButton)sender;
                CommonFunctionality.alertDialogShow(senderButton.Context, DisplayStrings.Common.Warning.Localised(), DisplayStrings.Common.DateClearConfirmationMsg.Localised(),
                    () =>
                    {
                        CIndexPath _indexPath = new CIndexPath(this.groupPosition, this.childPosition);
                        var first = new CIndexPath(0, base.AdapterPosition);
                        _CellViewModel.UpdateValuesForDateField(first, null, () =>
                            {

                                Answer.Text = "";
                                ClearDate.Visibility = ViewStates.Gone;
                                _ViewModel.IsFormModified = true;

                            });


                    },
                    null, true);
            }
        }

        protected override void Icon_Click(object sender, EventArgs e)
        {
            if (dataFields == null)
            {
                return;
            }
            var type = dataFields.FieldType;
            switch (type)
            {
                case "DataFieldLongString":
                case "DataFieldHtml":
                    {
                        //AfterTextChanged unsubscription only done for HTML and LongString type, because the icon click for these types opens another input
                        Answer.AfterTextChanged -= Answer_AfterTextChanged;
                        // The icon view is passed along with the position, and CellSelected must
                        // be assigned before this runs.
                        CellSelected.Invoke(BottomItem.STT, base.AdapterPosition, Icon);
                        break;
                    }
                default:
                    {
                        // Other field types pass the click to the list's click listener, with the
                        // whole row view.
                        Listener.Invoke(new ListAdapterClickEventArgs { View = ItemView, Position = base.AdapterPosition });
                        break;
                    }
            }
        }

        /// <summary>
        /// Writes the edited text back to the view model for text and decimal fields; other field
        /// types get only the base handling.
        /// </summary>
        protected override void Answer_AfterTextChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
        {
            base.Answer_AfterTextChanged(sender, e);
            if (dataFields == null)
            {
                return;
            }
            var first = new CIndexPath(0, base.AdapterPosition);
            if (dataFields.FieldType == "DataFieldHtml" || dataFields.FieldType == "DataFieldLongString")
            {

                var text = _ViewModel.GetCellViewModel(first).GetDisplayStringFromValue();
                // Stored values are HTML, so they are rendered to plain text before the
                // comparison. When the text already matches, nothing is written, so setting the
                // field from the model does not count as an edit.
                if (HtmlCompat.FromHtml(text, HtmlCompat.FromHtmlModeLegacy).ToString().Equals(Answer.Text))
                {
                    return;
                }
                _ViewModel.UpdateSelectedStringField(first, Answer.Text);

            }
            else if (dataFields.FieldType == "DataFieldDecimal")
            {
                // The raw text is passed on unparsed, including an empty or partial number.
                _ViewModel.UpdateSelectedFloatField(first, Answer.Text);
            }
            else if (dataFields.FieldType == "DataFieldTitle" || dataFields.FieldType == "DataFieldString" || dataFields.FieldType == "DataFieldHtml" || dataFields.FieldType == "DataFieldLongString")
            {
                // Title and string fields compare against the stored display string directly,
                // without HTML rendering.
                if (_ViewModel.GetCellViewModel(first).GetDisplayStringFromValue().Equals(Answer.Text))
                {
                    return;
                }
                _ViewModel.UpdateSelectedStringField(first, Answer.Text);
            }
        }

        protected override void RemoveItem_Click(object sender, EventArgs e)
        {
            ActionFindingDetailTVCellViewModel viewMo = new ActionFindingDetailTVCellViewModel((DataField)dataFields, false);
            // For example, the display string "a, b, " splits into "a", " b" and " "; the blank
            // entry is dropped, leaving two values, so 1 is passed with the RemoveItem action.
            List<string> values = viewMo.GetDisplayStringFromValue().Split(',').ToList();
            values = values.FindAll(item => { return item != "" && item != " "; });
            CellSelected.Invoke(BottomItem.RemoveItem, base.AdapterPosition, (values.Count - 1));
        }

        public void SetDataFields(DetailFieldsModel Fields, PreviewViewModel ViewModel, bool editable = true)
        {
            _ViewModel = ViewModel;

            // A view model that disables user interaction makes the multi-option view visible.
            if (!ViewModel.IsUserInteractionEnabled())
            {
                ShowMultiOptionView.Visibility = ViewStates.Visible;
            }

            ActionFindingDetailTVCellViewModel val = null;
            switch (Fields.FieldType)
            {
                case "DataFieldTitle":
                case "DataFieldString":
                case "DataFieldHtml":
                case "DataFieldSequence":
                case "DataFieldCAPAttachment":
                    val = ViewModel.GetCellViewModel(new CIndexPath(0, base.AdapterPosition));
                    break;
                case "DataFieldDateTime":
                    val = ViewModel.GetCellViewModel(new CIndexPath(0, base.AdapterPosition));
                    break;
                case "ID":
                    val = ViewModel.GetUnitTitleValuesModel(base.AdapterPosition);
                    break;
                case "DataFieldDisplayState":
                case "Display State":
                    val = ViewModel.GetCellViewModel(new CIndexPath(0, base.AdapterPosition));
                    break;
                case "DataFieldUnitOfMeasure":
                    Answer.Hint = "0.00";
                    val = ViewModel.GetCellViewModel(new CIndexPath(0, base.AdapterPosition));
                    break;
                case "Cause":
                case "DataFieldCategory":
                case "DataFieldOrganisationUnit":
                case "Private Group":
                case "DataFieldManagementSystemCategory":
                    val = ViewModel.GetCellViewModel(new CIndexPath(0, base.AdapterPosition));
                    break;
                case "DataFieldPickList":
                    val = ViewModel.GetCellViewModel(new CIndexPath(0, base.AdapterPosition));
                    break;
                // ID and any field type not listed use the unit-title model; every other listed
                // type reads the cell model at (0, position).
                default:
                    val = ViewModel.GetUnitTitleValuesModel(base.AdapterPosition);
                    break;
            }
            SetDataFields(Fields, val, editable);
        }



    }
}
