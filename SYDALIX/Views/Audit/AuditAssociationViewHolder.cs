/*
 * Binds one audit association answer row in a recycled list, turning a data field and its cell
 * view model into header text, an answer editor and icons chosen by the field type string.
 * SetDataFields is the entry point on each bind: it resets shared view state, configures the row
 * in a switch over the type, then calls SetMandatoryData for the header and the clear-date button.
 * Typed edits come back through Answer_AfterTextChanged, which writes only HTML, cost and title
 * values to _ViewModel and then calls ChangedField. Taps on the icon, count label, remove button
 * and clear-date button go out through Listener, CellSelected or a confirmation dialog, and all of
 * these handlers rely on SetDataFields having stored dataFields and _ViewModel first.
 */
using Android.Views;
using Android.Widget;
using System;
using Android.Text;
using Android.Graphics;
using Android.Runtime;
using Android.Content.Res;
using AlteRix;
using Android.Text.Style;
using System.Linq;
using SYDALIX.Utility;
using System.Collections.Generic;
using Realms;
using Android.Views.InputMethods;
using Android.Content;
using Android.Util;
using Intent = Android.Content.Intent;
using AndroidX.Core.Content;
using AndroidX.Core.Text;

namespace SYDALIX.Views.Audit
{
    public class AuditAssociationViewHolder : AuditAnswerLayout
    {
        /// <summary>
        /// Field definition from the latest SetDataFields call; the text and click handlers read
        /// its FieldType and FieldName to decide what to do.
        /// </summary>
        AuditDatafield dataFields;
        /// <summary>
        /// Supplies per-position cell view models and the update methods; it is stored by
        /// SetDataFields, so the handlers that use it need a bind to have run first.
        /// </summary>
        AuditAssociationViewModel _ViewModel;
        /// <summary>
        /// Receives plain row taps with the item view and adapter position; it is assigned from the
        /// constructor's clickListener.
        /// </summary>
        public Action<ReusableListAdapter.ListAdapterClickEventArgs> Listener;
        /// <summary>
        /// Carries row actions that need extra data, such as the speech-to-text icon or the index
        /// of the item to remove; RemoveItem_Click and Icon_Click invoke it directly.
        /// </summary>
        public Action<ReusableListAdapter.BottomItem, int, object> CellSelected;
        /// <summary>
        /// Context of the item view, kept for the colour lookups in SetMandatoryData and in the
        /// read-only people-field styling.
        /// </summary>
        Context context;
        /// <summary>
        /// Handlers are wired once per holder here, not on each bind, so recycling a holder does
        /// not add extra click subscriptions.
        /// </summary>
        public AuditAssociationViewHolder(View itemView, Action<ReusableListAdapter.ListAdapterClickEventArgs> clickListener, int position) : base(itemView, clickListener, position)
        {
            this.Listener = clickListener;
            HeaderText.Text = StringExtensionClass.Localised(DisplayStrings.Audit.Answer);
            // The icon and the count label share one handler, so tapping either one reports a
            // plain row tap to Listener.
            Icon.Click += new EventHandler(Answer_Click);
            ((View)CountLabel).Click += new EventHandler(Answer_Click);
            ((View)RemoveItem).Click += new EventHandler(RemoveItem_Click);
            ((View)ShowMultiOptionView).Clickable = false;
            this.context = itemView.Context;
            // Removing before adding keeps exactly one ClearDate subscription even if this runs
            // again on the same button.
            ClearDate.Click -= ClearDate_Clicks;
            ClearDate.Click += ClearDate_Clicks;
        }

        /// <summary>
        /// Clears a date answer only after the user confirms in a dialog; the row text is cleared
        /// in the callback passed to the view model, not straight away.
        /// </summary>
        public void ClearDate_Clicks(object sender, EventArgs e)
        {
            // The sender gives the dialog its context, so the method does nothing when the sender
            // is not an ImageButton.
            if (sender is ImageButton)
            {
                CommonFunctionality.alertDialogShow(
                    ((ImageButton)sender).Context,
                    StringExtensionClass.Localised(DisplayStrings.Common.Warning),
                    StringExtensionClass.Localised(DisplayStrings.Common.DateClearConfirmationMsg), () =>
                    {
                        // An empty string is passed as the new date value; the callback then
                        // empties the answer, hides the clear button and reports the empty text
                        // through ChangedField.
                        _ViewModel.UpdateValuesForDateField(AdapterPosition, "", () =>
                        {
                            Answer.Text = "";
                            ClearDate.Visibility = ViewStates.Gone;
                            ChangedField(Answer.Text, AdapterPosition);
                        });
                    },
                    null,
                    true);
            }
        }

        /// <summary>
        /// Sets the header label and clear-date visibility, then copies the decoded display value
        /// into the answer; SetDataFields passes its showTickbox value as editable.
        /// </summary>
        void SetMandatoryData(AuditDatafield fields, ActionFindingDetailTVCellViewModel CellViewModel, bool editable = true)
        {
            // A mandatory field gets a red-starred header only while both the field and the row
            // are editable; otherwise the plain label is shown.
            if (fields.IsMandatory && fields.IsEditable && editable)
            {
                SpannableString HeaderString = new SpannableString(fields.FieldLabel + "*");
                // The span covers only the appended star: for a label "Cost" of length 4,
                // characters 4 to 5 are coloured, which is just the "*".
                HeaderString.SetSpan(new ForegroundColorSpan(Helper.GetColor(context, Resource.Color.defaultColor500)), fields.FieldLabel.Length, fields.FieldLabel.Length + 1, SpanTypes.ExclusiveExclusive);
                HeaderText.SetText(HeaderString, TextView.BufferType.Spannable);
            }
            else
            {
                // The clear-date button appears only for editable DateTime fields that already
                // show text; this reads the Answer text set by SetDataFields, before the
                // reassignment at the end of this method.
                if (fields.FieldType == "DataFieldDateTime" && fields.IsEditable && editable && !Answer.Text.Equals(""))
                {
                    ClearDate.Visibility = ViewStates.Visible;
                }
                else
                {
                    ClearDate.Visibility = ViewStates.Gone;
                }
                HeaderText.Text = fields.FieldLabel;
            }
            Answer.SetPadding(10, 0, 10, 0);
            // Confidential fields are skipped here so the "*****" mask set in SetDataFields stays;
            // any other field gets its HTML value as plain text.
            if (!CellViewModel.IsFieldConfidentail)
                Answer.Text = HtmlCompat.FromHtml(CellViewModel.GetDisplayStringFromValue(), HtmlCompat.FromHtmlModeLegacy).ToString();
        }
        /// <summary>
        /// Reconfigures a recycled row for one field: it resets shared view state, sets up the
        /// type-specific controls, then applies header and mandatory styling. Any exception is
        /// swallowed, so a failure leaves the row partly configured.
        /// </summary>
        public void SetDataFields(AuditDatafield Fields, AuditAssociationViewModel CellViewModel)
        {
            try
            {
                // Acts as the row-editability flag: wherever it is false, the switch cases set
                // InputType to Null and hide ShowMultiOptionView so the answer can't be edited or
                // picked.
                var showTickbox = CellViewModel.GetTableViewSelection();
                Answer.Focusable = true;
                Answer.LongClickable = true;
                Answer.Focusable = true;
                Answer.FocusableInTouchMode = true;
                dataFields = Fields;

                // The following assignments reset state that a previous bind of this holder may
                // have changed, before the switch applies the settings for this field type.
                HeaderText.Text = "";
                Answer.SetSingleLine(true);
                _ViewModel = CellViewModel;
                Answer.SetPadding(10, 0, 10, 0);
                Answer.Gravity = GravityFlags.CenterVertical;
                TickBox.Visibility = ViewStates.Gone;
                Layout.Visibility = ViewStates.Visible;
                DisplayMetrics metrics = new DisplayMetrics();

                Layout.SetBackgroundResource(Resource.Drawable.AnswerBackground);
                // Screen metrics are needed to turn dp sizes into pixels; for example, 40 dp at
                // density 2.0 becomes 80 pixels.
                ItemView.Context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>().DefaultDisplay.GetMetrics(metrics);
                Layout.LayoutParameters.Height = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 40, metrics);
                ShowMultiOptionView.Visibility = ViewStates.Gone;
                // Detaching first stops the handler from piling up across rebinds, since most
                // cases attach it again; without this, one edit would run the update once per past
                // bind.
                Answer.AfterTextChanged -= Answer_AfterTextChanged;
                MultiTextLayout.Visibility = ViewStates.Gone;
                Icon.ContentDescription = "";
                // The cell view model is looked up by AdapterPosition, so it matches the row's
                // current position rather than the Fields argument.
                ActionFindingDetailTVCellViewModel cellViewModel = _ViewModel.GetCellViewModel(AdapterPosition);
                // The label content description is built from the field title, giving for example
                // "lblCost" for a title "Cost".
                HeaderText.ContentDescription = "lbl" + cellViewModel.FieldTitle;
                Icon.Visibility = ViewStates.Visible;
                switch (Fields.FieldType)
                {
                    // Free-text operation field: the speech icon is configured but hidden, and
                    // non-editable fields also lose focus, clicks and long clicks.
                    case "DataFieldOperation":
                        Answer.Hint = StringExtensionClass.Localised(DisplayStrings.Common.TypeHere);
                        Answer.Text = cellViewModel.GetDisplayStringFromValue().Length == 0 ? "" : cellViewModel.GetDisplayStringFromValue();
                        Layout.LayoutParameters.Height = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 40, metrics);
                        Answer.ImeOptions = ImeAction.Unspecified;
                        Icon.SetImageResource(Resource.Drawable.ic_speechtotext);
                        Icon.ContentDescription = "btnSpeech To Text" + cellViewModel.FieldTitle;
                        Answer.AfterTextChanged += Answer_AfterTextChanged;
                        Icon.Visibility = ViewStates.Gone;
                        Layout.Visibility = ViewStates.Visible;
                        Layout.SetBackgroundResource(Resource.Drawable.AnswerBackground);
                        if (!Fields.IsEditable)
                        {
                            Answer.Clickable = false;
                            Answer.Focusable = false;
                            Answer.LongClickable = false;
                            Answer.Focusable = false;
                            Answer.FocusableInTouchMode = false;
                        }
                        if (!showTickbox)
                        {
                            Answer.InputType = InputTypes.Null;
                            ShowMultiOptionView.Visibility = ViewStates.Gone;
                        }
                        break;
                    // Display-only state field: text input is off and the icon is hidden; the
                    // background is cleared first and then set to the answer background at the end
                    // of the case.
                    case "DataFieldDisplayState":
                        Layout.SetBackgroundResource(0);
                        Icon.Visibility = ViewStates.Gone;
                        Answer.InputType = InputTypes.Null;
                        ShowMultiOptionView.Visibility = ViewStates.Gone;
                        Answer.Hint = StringExtensionClass.Localised(DisplayStrings.Common.TypeHere);
                        Answer.Text = cellViewModel.GetDisplayStringFromValue().Length == 0 ? "" : cellViewModel.GetDisplayStringFromValue();
                        Layout.LayoutParameters.Height = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 40, metrics);
                        Answer.ImeOptions = ImeAction.Unspecified;
                        Icon.SetImageResource(Resource.Drawable.ic_speechtotext);
                        Icon.ContentDescription = "btnSpeech To Text" + cellViewModel.FieldTitle;
                        Answer.AfterTextChanged += Answer_AfterTextChanged;
                        Icon.Visibility = ViewStates.Gone;
                        Layout.Visibility = ViewStates.Visible;
                        Layout.SetBackgroundResource(Resource.Drawable.AnswerBackground);
                        if (!showTickbox)
                        {
                            Answer.InputType = InputTypes.Null;
                            ShowMultiOptionView.Visibility = ViewStates.Gone;
                        }
                        break;
                    // Editable parent links show plain decoded text with the icon visible;
                    // read-only ones keep the decoded HTML spans by passing the ISpanned straight
                    // to SetText.
                    case "DataFieldParentLink":
                        Layout.Visibility = ViewStates.Visible;
                        Layout.SetBackgroundResource(Resource.Drawable.AnswerBackground);
                        Layout.LayoutParameters.Height = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 40, metrics);
                        ShowMultiOptionView.Visibility = ViewStates.Gone;
                        if (Fields.IsEditable)
                        {
                            Icon.Visibility = ViewStates.Visible;
                            Answer.SetPadding(10, 0, 10, 0);
                            Answer.Text = HtmlCompat.FromHtml(cellViewModel.GetDisplayStringFromValue(), HtmlCompat.FromHtmlModeLegacy).ToString();
                        }
                        else
                        {
                            Icon.Visibility = ViewStates.Gone;
                            Answer.InputType = InputTypes.Null;
                            MultiTextLayout.Visibility = ViewStates.Gone;
                            ShowMultiOptionView.Visibility = ViewStates.Gone;
                            Answer.SetText(HtmlCompat.FromHtml(cellViewModel.GetDisplayStringFromValue(), HtmlCompat.FromHtmlModeLegacy), TextView.BufferType.Normal);
                        }
                        if (!showTickbox)
                        {
                            Answer.InputType = InputTypes.Null;
                            ShowMultiOptionView.Visibility = ViewStates.Gone;
                        }
                        break;

                    // Pick lists take no keyboard input (InputType Null); the value is chosen
                    // through the dropdown view, and a confidential value is shown as "*****".
                    case "DataFieldPickList":
                        Answer.Text = "";
                        Answer.InputType = InputTypes.Null;
                        ShowMultiOptionView.Visibility = ViewStates.Visible;
                        Answer.Text = cellViewModel.GetDisplayStringFromValue();
                        Answer.Hint = StringExtensionClass.Localised(DisplayStrings.Common.Select);
                        Icon.SetImageResource(Resource.Drawable.dropdown_icon);
                        if (cellViewModel.IsFieldConfidentail)
                        {
                            Answer.Text = "*****";
                        }

                        // When the row is selectable the case ends here with the dropdown visible;
                        // otherwise it falls through to hide the dropdown and the icon.
                        if (showTickbox)
                        {
                            Icon.SetImageResource(Resource.Drawable.dropdown_icon);
                            break;
                        }
                        Answer.InputType = InputTypes.Null;
                        ShowMultiOptionView.Visibility = ViewStates.Gone;
                        Icon.Visibility = ViewStates.Gone;
                        break;

                    // HTML fields are the only multi-line editors: text is top-aligned, scrollable
                    // and entered as multi-line text.
                    case "DataFieldHtml":
                        Answer.SetSingleLine(false);
                        Answer.SetPadding(10, 0, 10, 0);
                        Answer.Gravity = GravityFlags.Top;
                        ShowMultiOptionView.Visibility = ViewStates.Gone;
                        Answer.ImeOptions = ImeAction.Unspecified;
                        Answer.VerticalScrollBarEnabled = true;
                        Icon.SetImageResource(Resource.Drawable.ic_speechtotext);
                        Icon.ContentDescription = "btnSpeech To Text" + cellViewModel.FieldTitle;
                        Answer.Hint = StringExtensionClass.Localised(DisplayStrings.Common.TypeHere);
                        Answer.Text = cellViewModel.GetDisplayStringFromValue().Length == 0 ? "" : cellViewModel.GetDisplayStringFromValue();
                        Answer.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextFlagMultiLine;
                        Answer.AfterTextChanged += Answer_AfterTextChanged;
                        Layout.Visibility = ViewStates.Visible;
                        Layout.SetBackgroundResource(Resource.Drawable.AnswerBackground);
                        // Setting the spanned value runs the text handler attached just above;
                        // that handler returns early when the decoded stored value equals the new
                        // text, so this assignment does not write back to the view model.
                        ISpanned htmlUpdated = HtmlCompat.FromHtml(cellViewModel.GetDisplayStringFromValue(), HtmlCompat.FromHtmlModeLegacy);
                        if (htmlUpdated != null)
                        {
                            ShowMultiOptionView.Visibility = ViewStates.Gone;
                            Answer.SetText(htmlUpdated, TextView.BufferType.Normal);
                        }
                        // Editable and selectable HTML rows get a fixed 100 dp box with five lines
                        // and the speech icon; other HTML rows are disabled and wrap their content
                        // with at least 100 dp of height.
                        if (cellViewModel.IsEditable && showTickbox)
                        {
                            Answer.Enabled = true;
                            Answer.Clickable = true;
                            Icon.Visibility = ViewStates.Visible;
                            Answer.SetLines(5);
                            Layout.LayoutParameters.Height = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 100, metrics);
                        }
                        else
                        {
                            Icon.Visibility = ViewStates.Gone;
                            Answer.Enabled = false;
                            Answer.Clickable = false;
                            Layout.LayoutParameters.Height = ViewGroup.LayoutParams.WrapContent;
                            Answer.SetMinimumHeight((int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 100, metrics));
                        }
                        Answer.LayoutParameters.Width = ViewGroup.LayoutParams.MatchParent;
                        Answer.LayoutParameters.Height = ViewGroup.LayoutParams.MatchParent;
                        break;
                    // Plain single-line fields; only DataFieldDecimal gets a numeric keyboard with
                    // a decimal point, and the others take class text input.
                    case "DataFieldTitle":
                    case "DataFieldDecimal":
                    case "DataFieldUnitOfMeasure":
                        Icon.Visibility = ViewStates.Gone;
                        ShowMultiOptionView.Visibility = ViewStates.Gone;
                        Answer.Text = cellViewModel.GetDisplayStringFromValue().Length == 0 ? "" : cellViewModel.GetDisplayStringFromValue();
                        Answer.Hint = StringExtensionClass.Localised(DisplayStrings.Common.TypeHere);
                        if (Fields.FieldType == "DataFieldDecimal")
                        {
                            Answer.InputType = Android.Text.InputTypes.NumberFlagDecimal | InputTypes.ClassNumber;

                        }
                        else
                        {
                            Answer.InputType = InputTypes.ClassText;
                        }
                        Layout.LayoutParameters.Height = ViewGroup.LayoutParams.WrapContent;
                        if (cellViewModel.IsFieldConfidentail)
                        {
                            Answer.Text = "*****";
                        }
                        Answer.AfterTextChanged += Answer_AfterTextChanged;
                        if (!showTickbox)
                        {
                            Answer.InputType = InputTypes.Null;
                            ShowMultiOptionView.Visibility = ViewStates.Gone;
                        }
                        Answer.LayoutParameters.Width = ViewGroup.LayoutParams.MatchParent;
                        Answer.LayoutParameters.Height = ViewGroup.LayoutParams.MatchParent;
                        break;
                    // Date-time values are picked, not typed, so input is off and the date icon
                    // and picker view are shown while the row is selectable.
                    case "DataFieldDateTime":
                        Answer.Text = "";
                        Answer.Text = cellViewModel.GetDisplayStringFromValue().Length == 0 ? "" : cellViewModel.GetDisplayStringFromValue();
                        Answer.Hint = StringExtensionClass.Localised(DisplayStrings.Common.Choose);
                        Answer.InputType = InputTypes.Null;
                        ShowMultiOptionView.Visibility = ViewStates.Visible;
                        Icon.SetImageResource(Resource.Drawable.DateIcon);
                        if (cellViewModel.IsFieldConfidentail)
                        {
                            Answer.Text = "*****";
                        }

                        if (showTickbox)
                        {
                            break;
                        }
                        Answer.InputType = InputTypes.Null;
                        ShowMultiOptionView.Visibility = ViewStates.Gone;
                        break;

                    // Durations use the same picker-only setup and date icon as the date-time
                    // case.
                    case "DataFieldDuration":
                        Answer.Text = "";
                        Answer.Hint = StringExtensionClass.Localised(DisplayStrings.Common.Choose);
                        Answer.Text = cellViewModel.GetDisplayStringFromValue().Length == 0 ? "" : cellViewModel.GetDisplayStringFromValue();
                        Answer.InputType = InputTypes.Null;
                        ShowMultiOptionView.Visibility = ViewStates.Visible;
                        Icon.SetImageResource(Resource.Drawable.DateIcon);
                        if (cellViewModel.IsFieldConfidentail)
                        {
                            Answer.Text = "*****";
                        }
                        if (showTickbox)
                        {
                            break;
                        }
                        Answer.InputType = InputTypes.Null;
                        ShowMultiOptionView.Visibility = ViewStates.Gone;
                        break;
                    // Multi-select reference fields show a chip with the last selected item and a
                    // "+N" count of the rest, instead of the answer text.
                    case "DataFieldCause":
                    case "DataFieldCategory":
                    case "DataFieldOrganisationUnit":
                    case "DataFieldPrivateOrganisationUnit":
                    case "DataFieldManagementSystemCategory":
                        Answer.Text = "";
                        Answer.ClearComposingText();
                        Answer.InputType = InputTypes.Null;
                        ShowMultiOptionView.Visibility = ViewStates.Visible;
                        Answer.Hint = StringExtensionClass.Localised(DisplayStrings.Common.Select);

                        // Organisational scope location fields show the people icon with an empty
                        // answer instead of the chip.
                        if (dataFields.FieldName == DatafieldName.OrganisationalScopeLocations || dataFields.FieldName == DatafieldName.OrganisationalScopeLocationsInternal || dataFields.FieldName == DatafieldName.OrganisationalScopeLocationsInternal)
                        {
                            Answer.Text = cellViewModel.GetDisplayStringFromValue().Length == 0 ? "" : cellViewModel.GetDisplayStringFromValue();
                            Icon.SetImageResource(Resource.Drawable.people_selected);
                            Answer.Text = "";
                        }
                        else
                        {
                            // The display value is split on commas, and entries that are empty or
                            // a single space are dropped. For example "A,,B,C" gives A, B and C,
                            // so ItemText shows "C" and CountLabel reads "+2".
                            var splittedItems = cellViewModel.GetDisplayStringFromValue().Split(',');
                            List<string> items = splittedItems.ToList();
                            items = items.FindAll(item => item != "" && item != " ");
                            if (items.Count > 0)
                            {
                                Answer.Visibility = ViewStates.Gone;
                                ItemText.Text = items.Last();
                                MultiTextLayout.Visibility = ViewStates.Visible;
                                CountLabel.Text = "+" + (items.Count - 1).ToString();
                                MultiTextLayout.ContentDescription = "lbl" + ItemText.Text;
                                // With a single item the "+0" label is hidden, so only the item
                                // chip shows.
                                CountLabel.Visibility = items.Count > 1 ? ViewStates.Visible : ViewStates.Gone;


                            }
                            else
                            {
                                Answer.Visibility = ViewStates.Visible;
                                MultiTextLayout.Visibility = ViewStates.Gone;
                                CountLabel.Visibility = ViewStates.Gone;
                                Answer.Hint = StringExtensionClass.Localised(DisplayStrings.Common.Select);
                                Answer.Visibility = ViewStates.Visible;
                            }

                            Icon.SetImageResource(Resource.Drawable.people_selected);
                        }
                        // Read-only reference fields turn off input, focus and the remove button,
                        // and use the accent colours; the count label stays clickable so the full
                        // list can still be opened.
                        if (!Fields.IsEditable)
                        {
                            ShowMultiOptionView.Clickable = true;
                            Layout.Clickable = false;
                            Layout2.Clickable = false;
                            AnswerLayout.Clickable = false;
                            Answer.InputType = InputTypes.Null;
                            Answer.Clickable = false;
                            Answer.Focusable = false;
                            Answer.LongClickable = false;
                            Answer.Focusable = false;
                            Answer.FocusableInTouchMode = false;
                            MultiText.Focusable = false;
                            MultiText.Clickable = false;
                            CountLabel.Focusable = false;
                            CountLabel.Clickable = true;
                            RemoveItem.Visibility = ViewStates.Gone;
                            TickBox.Enabled = false;
                            TickBox.Focusable = false;
                            CountLabel.SetTextColor(Helper.GetColor(ItemView.Context, Resource.Color.AccentMaterialLight));
                            peopleLayout.SetBackgroundResource(Resource.Drawable.List_view_background_MoreColor);
                            ItemText.SetTextColor(Helper.GetColor(ItemView.Context, Resource.Color.AccentMaterialLight));
                            Answer.Text = cellViewModel.GetDisplayStringFromValue().Length == 0 ? "" : cellViewModel.GetDisplayStringFromValue();
                        }

                        // When the row is not selectable the chip switches to grey text on a
                        // tinted background with no remove button; a failure to set the typeface
                        // is ignored so the rest of this styling still runs.
                        if (!showTickbox)
                        {
                            Answer.Hint = "";
                            var color = Resource.Color.defaultColor500;
                            try
                            {
                                ItemText.Typeface = Helper.SetNotoSansRegular();
                            }
                            catch (Exception)
                            {
                            }
                            ItemText.SetTextColor(ColorStateList.ValueOf(new Color(ContextCompat.GetColor(context, Resource.Color.TextColourGray))));
                            peopleLayout.BackgroundTintList = ColorStateList.ValueOf(new Color(ContextCompat.GetColor(context, color)));
                            RemoveItem.Visibility = ViewStates.Gone;
                            Answer.InputType = InputTypes.Null;
                            ShowMultiOptionView.Visibility = ViewStates.Gone;
                        }
                        break;

                    // Editable strings show plain decoded text with the icon; read-only ones keep
                    // HTML spans. A confidential value is masked after either branch.
                    case "DataFieldString":
                        Layout.Visibility = ViewStates.Visible;
                        Layout.SetBackgroundResource(Resource.Drawable.AnswerBackground);
                        Layout.LayoutParameters.Height = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 40, metrics);
                        ShowMultiOptionView.Visibility = ViewStates.Gone;
                        if (Fields.IsEditable)
                        {
                            Icon.Visibility = ViewStates.Visible;
                            Answer.SetPadding(10, 0, 10, 0);
                            Answer.Text = HtmlCompat.FromHtml(cellViewModel.GetDisplayStringFromValue(), HtmlCompat.FromHtmlModeLegacy).ToString();
                        }
                        else
                        {
                            Icon.Visibility = ViewStates.Gone;
                            Answer.InputType = InputTypes.Null;
                            MultiTextLayout.Visibility = ViewStates.Gone;
                            ShowMultiOptionView.Visibility = ViewStates.Gone;
                            Answer.SetText(HtmlCompat.FromHtml(cellViewModel.GetDisplayStringFromValue(), HtmlCompat.FromHtmlModeLegacy), TextView.BufferType.Normal);
                        }

                        if (cellViewModel.IsFieldConfidentail)
                        {
                            Answer.Text = "*****";
                        }
                        Answer.AfterTextChanged += Answer_AfterTextChanged;
                        if (!showTickbox)
                        {
                            Answer.InputType = InputTypes.Null;
                            ShowMultiOptionView.Visibility = ViewStates.Gone;
                        }
                        Answer.LayoutParameters.Width = ViewGroup.LayoutParams.MatchParent;
                        Answer.LayoutParameters.Height = ViewGroup.LayoutParams.MatchParent;

                        break;
                    // Sequence fields use the same layout as strings but have no confidential
                    // masking.
                    case "DataFieldSequence":
                        Layout.Visibility = ViewStates.Visible;
                        Layout.SetBackgroundResource(Resource.Drawable.AnswerBackground);
                        Layout.LayoutParameters.Height = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 40, metrics);
                        ShowMultiOptionView.Visibility = ViewStates.Gone;
                        if (Fields.IsEditable)
                        {
                            Icon.Visibility = ViewStates.Visible;
                            Answer.SetPadding(10, 0, 10, 0);
                            Answer.Text = HtmlCompat.FromHtml(cellViewModel.GetDisplayStringFromValue(), HtmlCompat.FromHtmlModeLegacy).ToString();
                        }
                        else
                        {
                            Icon.Visibility = ViewStates.Gone;
                            Answer.InputType = InputTypes.Null;
                            MultiTextLayout.Visibility = ViewStates.Gone;
                            ShowMultiOptionView.Visibility = ViewStates.Gone;
                            Answer.SetText(HtmlCompat.FromHtml(cellViewModel.GetDisplayStringFromValue(), HtmlCompat.FromHtmlModeLegacy), TextView.BufferType.Normal);
                        }

                        Answer.AfterTextChanged += Answer_AfterTextChanged;

                        if (showTickbox)
                        {
                            break;
                        }
                        Answer.InputType = InputTypes.Null;
                        ShowMultiOptionView.Visibility = ViewStates.Gone;
                        break;
                    // Unknown field types fall back to a read-only answer with no icon, picker or
                    // chip, and no text handler.
                    default:
                        Layout.SetBackgroundResource(0);
                        Icon.Visibility = ViewStates.Gone;
                        Answer.InputType = InputTypes.Null;
                        MultiTextLayout.Visibility = ViewStates.Gone;
                        ShowMultiOptionView.Visibility = ViewStates.Gone;
                        if (!showTickbox)
                        {
                            Answer.InputType = InputTypes.Null;
                            ShowMultiOptionView.Visibility = ViewStates.Gone;
                        }
                        break;
                }
                // This check runs after the switch, so the icon is hidden for ScopeDescription
                // whatever the case above did.
                if (dataFields.FieldType == DatafieldName.ScopeDescription)
                {
                    Icon.Visibility = ViewStates.Gone;
                }

                // The header must be set before the next line, because the content description is
                // built from HeaderText.
                SetMandatoryData(Fields, cellViewModel, showTickbox);

                // A starred mandatory header carries into the description: "Cost*" gives
                // "txtCost*TextContent".
                Answer.ContentDescription = "txt" + HeaderText.Text + "TextContent";
            }
            catch
            {

            }
        }
        /// <summary>
        /// Writes an edit back only for HTML-type fields, the Cost field and the Title field; every
        /// other field returns without updating and without calling ChangedField.
        /// </summary>
        protected void Answer_AfterTextChanged(object sender, AfterTextChangedEventArgs e)
        {
            ActionFindingDetailTVCellViewModel cellViewModel = _ViewModel.GetCellViewModel(AdapterPosition);
            // The field type is checked before the names, so an HTML-type field always takes the
            // string update path, whatever its name.
            if(dataFields.FieldType == "DataFieldHtml")
            {
                // An unchanged value returns early; this keeps programmatic text assignments
                // during binding, such as the HTML SetText, from being saved as edits.
                if (HtmlCompat.FromHtml(cellViewModel.GetDisplayStringFromValue(), HtmlCompat.FromHtmlModeLegacy).ToString() == Answer.Text)
                {
                    return;
                }
                _ViewModel.UpdateSelectedStringField(AdapterPosition, Answer.Text);
            }
            else if (dataFields.FieldName == DatafieldName.Cost)
            {
                if (HtmlCompat.FromHtml(cellViewModel.GetDisplayStringFromValue(), HtmlCompat.FromHtmlModeLegacy).ToString() == Answer.Text)
                {
                    return;
                }
                // Cost text is handed to the float update as the raw string; any parsing is left
                // to the view model.
                _ViewModel.UpdateSelectedFloatField(AdapterPosition, Answer.Text);
            }
            else if (dataFields.FieldName == DatafieldName.Title)
            {
                if (HtmlCompat.FromHtml(cellViewModel.GetDisplayStringFromValue(), HtmlCompat.FromHtmlModeLegacy).ToString() == Answer.Text)
                {
                    return;
                }
                _ViewModel.UpdateSelectedStringField(AdapterPosition, Answer.Text);

            }
            else
            {
                return;
            }
            // Runs only after one of the three updates above has gone through.
            ChangedField(Answer.Text, AdapterPosition);
        }

        /// <summary>
        /// Speech-to-text is offered for long string and HTML fields; every other field type
        /// reports a plain row tap to Listener.
        /// </summary>
        [Obsolete]
        private void Icon_Click(object sender, EventArgs e)
        {
            var fieldType = dataFields.FieldType;
            if (fieldType == "DataFieldLongString" || fieldType == "DataFieldHtml")
            {
                // The text handler is detached before the speech action starts, so text changes
                // are not saved by it until the next SetDataFields attaches it again.
                Answer.AfterTextChanged -= Answer_AfterTextChanged;
                CellSelected(ReusableListAdapter.BottomItem.STT, AdapterPosition, Icon);
            }
            else
            {
                Listener(new ReusableListAdapter.ListAdapterClickEventArgs { View = ItemView, Position = AdapterPosition });
            }
        }
        /// <summary>
        /// Builds a separate cell view model from dataFields and counts its non-empty comma entries
        /// the same way SetDataFields does, so the index points at the item shown in the chip.
        /// </summary>
        private void RemoveItem_Click(object sender, EventArgs e)
        {
            ActionFindingDetailTVCellViewModel button = new ActionFindingDetailTVCellViewModel(dataFields, false);
            var splittedItems = button.GetDisplayStringFromValue().Split(',');
            List<string> items = splittedItems.ToList();
            items = items.FindAll(item => item != "" && item != " ");
            // The last index is passed as the item to remove: three stored items give index 2, and
            // an empty list gives -1.
            CellSelected(ReusableListAdapter.BottomItem.RemoveItem, AdapterPosition, items.Count - 1);
        }

        /// <summary>
        /// Plain taps on the icon or the count label go to Listener with the item view and current
        /// adapter position.
        /// </summary>
        private void Answer_Click(object sender, EventArgs e)
        {
            Listener(new ReusableListAdapter.ListAdapterClickEventArgs { View = ItemView, Position = AdapterPosition });
        }
    }
}
