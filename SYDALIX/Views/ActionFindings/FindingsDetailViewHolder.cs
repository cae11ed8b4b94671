/*
 * Extends the calendar row holder to edit one field on the action-finding detail screen.
 * SetDataFields picks a cell view model from ActionFindingsViewModel by field type and
 * AdapterPosition, then hands it to the base binding. Text edits flow back through
 * Answer_AfterTextChanged, which flags the form as modified and writes the new text into the view
 * model at the same position. Icon taps and remove taps are reported out through CellSelected or
 * the base Listener. SetActivity must be called before the keyboard can be hidden, and
 * SetDataFields before any edit, since both handlers use the fields those calls set.
 */
using System;
using System.Linq;

using Android.Content;
using Android.Views;
using Android.Widget;

using AndroidX.RecyclerView.Widget;
using AndroidX.Core.Text;

using AlteRix;
using SYDALIX.ReusableListAdapter;
using Android.Views.InputMethods;
using Android.App;
using Android.Text;
using AndroidX.Core.Content;
using Android.Content.Res;
using Android.Graphics;
using SYDALIX.Controller;
using SYDALIX.Views.Audit;
using SYDALIX.Controller.Findings;

using FFImageLoading;

namespace SYDALIX.Views.ActionFindings
{
    class FindingsDetailViewHolder : Controller.ActionFindings.CalenderViewHolder
    {
        ActionFindingsViewModel _ViewModel;
        Activity activity;
        /// <summary>
        /// Raised for actions the hosting screen handles; the third argument is a payload that
        /// depends on the action: the icon view for STT, an entry count for RemoveItem.
        /// </summary>
        public Action<BottomItem, int, object> CellSelected;
        LinearLayout AnswerLayout;

        public FindingsDetailViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, int position) : base(itemView, clickListener, position)
        {
            AnswerLayout = itemView.FindViewById<LinearLayout>(Resource.Id.detralayout);
            // Tapping anywhere on the detail layout dismisses the soft keyboard.
            AnswerLayout.Click += OnHideKeyBoard;
        }
        public void OnHideKeyBoard(object sender, EventArgs e)
        {
            // This throws if SetActivity was not called or nothing has focus; the exception is
            // only written to the console, so a tap never crashes the screen.
            try
            {
                InputMethodManager imm = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(activity.CurrentFocus.WindowToken, HideSoftInputFlags.NotAlways);
            }
            catch (Exception ex)
            {
                System.Console.Write(ex);
            }
        }
        protected override void Icon_Click(object sender, EventArgs e)
        {

            // Long-string and HTML fields go to the host as an STT action; the text-change handler
            // is detached first, so later changes to Answer no longer run this holder's handler.
            if (dataFields.FieldType == Constants.AuditDataFieldType.DataFieldlongString ||
                dataFields.FieldType == Constants.AuditDataFieldType.DataFieldHtml)
            {
                Answer.AfterTextChanged -= Answer_AfterTextChanged;
                CellSelected(BottomItem.STT, AdapterPosition, Icon);
            }
            else
            {
                // All other field types report an ordinary row click to the base listener.
                Listener(new ListAdapterClickEventArgs { View = ItemView, Position = AdapterPosition });
            }

            try
            {
                // Moves focus to the second answer view; any failure is ignored.
                Answer2.RequestFocus();
            }
            catch (Exception) { }

        }
        protected override void Answer_AfterTextChanged(object sender, AfterTextChangedEventArgs e)
        {
            // Base handling always runs first; nothing more happens until a field has been bound.
            base.Answer_AfterTextChanged(sender, e);
            if (dataFields is null) return;

            // Branches are tested in order, so an HTML-typed field takes this branch whatever its
            // name; fields that match none of the three branches get only the base handling.
            if (dataFields.FieldType == Constants.AuditDataFieldType.DataFieldHtml)
            {
                if (dataFields.Value != null)
                {
                    // The stored value is HTML, so it is rendered to plain text before being
                    // compared with what the user sees; any difference marks the form modified.
                    if (HtmlCompat.FromHtml(dataFields.Value.ValueStr, HtmlCompat.FromHtmlModeLegacy).ToString() != Answer.Text)
                    {
                        _ViewModel.IsFormModified = true;
                    }
                }
                // The text is written back on every change, whether or not it differed from the
                // stored value.
                _ViewModel.UpdateSelectedStringField(AdapterPosition, Answer.Text);
            }
            else if (dataFields.FieldName == DatafieldName.Cost)
            {
                if (dataFields.Value != null)
                {
                    // The comparison is textual: a stored 12.5 becomes "12.5", so typing "12.50"
                    // still counts as a modification even though the number is equal.
                    if ((dataFields.Value.ValueFloat.ToString() ?? "") != Answer.Text)
                    {
                        _ViewModel.IsFormModified = true;
                    }
                }
                _ViewModel.UpdateSelectedFloatField(AdapterPosition, Answer.Text);
            }
            else if (dataFields.FieldName == DatafieldName.Title)
            {
                if (dataFields.Value != null)
                {
                    if (HtmlCompat.FromHtml(dataFields.Value.ValueStr, HtmlCompat.FromHtmlModeLegacy).ToString() != Answer.Text)
                    {
                        _ViewModel.IsFormModified = true;
                    }
                }
                _ViewModel.UpdateSelectedStringField(AdapterPosition, Answer.Text);
            }
        }
        protected override void RemoveItem_Click(object sender, EventArgs e)
        {
            // Counts the comma-separated entries in the displayed value, dropping entries that are
            // empty or a single space. For "A, B, " the split gives "A", " B" and " "; the last is
            // dropped, two remain and 1 is sent. An empty display string sends -1.
            var dataValue = new ActionFindingDetailTVCellViewModel((DataField)dataFields).GetDisplayStringFromValue();
            var countDataValues = dataValue.Split(',').ToList<string>();
            countDataValues = countDataValues.FindAll(item =>
            {
                return item != "" && item != " ";
            });
            CellSelected(BottomItem.RemoveItem, AdapterPosition, countDataValues.Count - 1);
        }

        public void SetActivity(Activity activity)
        {
            this.activity = activity;
        }

        public void SetDataFields(AuditDatafield Fields, ActionFindingsViewModel ViewModel, ActionFindingsOpType opType = ActionFindingsOpType.Editable)
        {
            _ViewModel = ViewModel;

            // The multi-option view is switched on here only when interaction is disabled and the
            // form is not editable.
            if (!ViewModel.IsUserInteractionEnabled() && opType != ActionFindingsOpType.Editable)
            {
                ShowMultiOptionView.Visibility = ViewStates.Visible;
            }

            ActionFindingDetailTVCellViewModel viewModel = null;
            // Each field type reads its cell model from a different ViewModel getter, all indexed
            // by the current AdapterPosition, so the holder must already be at a position when
            // this runs.
            switch (Fields.FieldType)
            {
                case Constants.AuditDataFieldType.DataFieldSequence:
                case Constants.AuditDataFieldType.DataFieldTitle:
                    viewModel = ViewModel.GetUnitTitleValuesModel(AdapterPosition);
                    break;
                case Constants.AuditDataFieldType.DataFieldDisplayState:
                    viewModel = ViewModel.GetDetailCellViewModelForDisplayState(AdapterPosition);
                    break;
                case Constants.AuditDataFieldType.DataFieldUnitOfMeasure:
                    {
                        // Unit-of-measure fields use the float getter, and the input shows a 0.00
                        // hint.
                        Answer.Hint = "0.00";
                        viewModel = ViewModel.GetFloatValuesModel(AdapterPosition);
                        break;
                    }
                case Constants.AuditDataFieldType.DataFieldCause:
                case Constants.AuditDataFieldType.DataFieldCategory:
                case Constants.AuditDataFieldType.DataFieldOrganisationUnit:
                case Constants.AuditDataFieldType.DataFieldPrivateOrganisationUnit:
                case Constants.AuditDataFieldType.DataFieldManagementSystemCategory:
                    {
                        viewModel = ViewModel.GetArrayValues(AdapterPosition);
                        break;
                    }
                case Constants.AuditDataFieldType.DataFieldPickList:
                    viewModel = ViewModel.GetPickListValues(AdapterPosition);
                    break;
                default:
                    viewModel = ViewModel.GetDetailCellViewModel(AdapterPosition);
                    break;
            }
            // The base overload receives the chosen model, a flag that is true only when
            // interaction is enabled and the form is not editable, and whether the form is being
            // created.
            SetDataFields(Fields, viewModel, ViewModel.IsUserInteractionEnabled() && opType != ActionFindingsOpType.Editable, ViewModel.IsCreateForm());
        }
    }
}
