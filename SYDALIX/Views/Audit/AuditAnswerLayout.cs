/*
 * Binds one row of an audit form to a fixed set of Android widgets and turns taps and edits into
 * callbacks. InstantiateView looks the widgets up once. SetData resets them to an editable default
 * and reshapes them by the field's FieldType string, while SetReference and SetFileReference set
 * up a simpler row keyed only by its index. The handlers read the stored positions, fieldItem and
 * fieldValueCell, so they act on the row bound last. Picker taps go to the completion callback;
 * edits, removals and the full-screen editor go to ItemSelected with a BottomItem kind and a
 * payload.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AlteRix;
using Color = Android.Graphics.Color;
using Point = System.Drawing.Point;

namespace SYDALIX.Views.Audit
{
    /// <summary>
    /// A recycled holder: the same widget instances are bound to different rows over time, so every
    /// binding method first resets the state a previous row may have left behind.
    /// </summary>
    public class AuditAnswerLayout : BaseViewHolder
    {
        protected ImageButton Icon;
        protected ImageButton Icon2;

        /// <summary>
        /// Shown only for optional, editable date or duration fields that hold a value; tapping it
        /// asks for confirmation and then clears the stored date.
        /// </summary>
        protected ImageButton ClearDate;
        public EditText Answer;
        public EditText Answer2;
        protected CheckBox TickBox;
        protected LinearLayout MultiText;
        protected ImageButton RemoveItem;
        /// <summary>
        /// Stored by SetReference and SetFileReference and called from Answer_TextChanged, but only
        /// for row 0, with whether the answer is non-empty.
        /// </summary>
        protected Action<bool> EnableDone;
        protected Button ShowMultiOptionView;
        protected Button ShowMultiOptionView2;
        protected TextView HeaderText;
        protected TextView CountLabel;
        protected TextView ItemText;
        public RelativeLayout Layout;
        public RelativeLayout Layout2;
        public RelativeLayout MultiTextLayout;
        /// <summary>
        /// Receives the kind of action, the group and child positions and a payload: the Icon view
        /// for STT, the index of the last entry for RemoveItem, and the answer text for
        /// ItemTextChanged. It is called without a null check, so it must be assigned before those
        /// actions can fire.
        /// </summary>
        public Action<ReusableListAdapter.BottomItem, int, int, Object> ItemSelected;
        protected AuditDataFieldItem fieldItem;
        public LinearLayout AnswerLayout;
        public LinearLayout peopleLayout;
        /// <summary>
        /// Receives every change of the answer text with the current childPosition; it is optional
        /// because Answer_TextChanged calls it with a null check.
        /// </summary>
        public Action<string, int> ChangedField;
        /// <summary>
        /// Kept so onHideKeyBoard can reach the input method service after binding; the view's
        /// Context must be an Activity, since the cast in InstantiateView throws otherwise.
        /// </summary>
        private Activity context1;
        private View view1;
        /// <summary>
        /// Rebuilt from the bound field in each SetData call and used later to compare edits
        /// against the stored value; it stays null on a holder that has never run SetData.
        /// </summary>
        private ActionFindingDetailTVCellViewModel fieldValueCell;
        /// <summary>
        /// Assigned from outside the holder and only read when a date-clear confirmation is
        /// accepted, so it must be set before a clear can complete.
        /// </summary>
        public AuditCreateViewModel AuditCreateViewModel;
        /// <summary>
        /// Looks up every widget once per holder. ItemText, RemoveItem and peopleLayout are
        /// searched inside MultiText rather than the whole row, and MultiTextLayout and MultiText
        /// are both fetched by the MultilineText id, so hiding one and disabling the other act on
        /// the same view.
        /// </summary>
        protected void InstantiateView(View view)
        {
            view1 = view;
            context1 = (Activity)(view.Context);
            AnswerLayout = view.FindViewById<LinearLayout>(Resource.Id.AnswerLayout);
            TickBox = view.FindViewById<CheckBox>(Resource.Id.checkbox);
            Layout = view.FindViewById<RelativeLayout>(Resource.Id.answerLayout);
            Layout2 = view.FindViewById<RelativeLayout>(Resource.Id.answerLayout2);
            AnswerLayout.Clickable = true;
            AnswerLayout.Focusable = true;
            AnswerLayout.Click += onHideKeyBoard;
            MultiTextLayout = view.FindViewById<RelativeLayout>(Resource.Id.MultilineText);
            HeaderText = view.FindViewById<TextView>(Resource.Id.headerText);
            MultiText = view.FindViewById<LinearLayout>(Resource.Id.MultilineText);
            ItemText = MultiText.FindViewById<TextView>(Resource.Id.itemText);
            ShowMultiOptionView = view.FindViewById<Button>(Resource.Id.viewShowIcon);
            ShowMultiOptionView2 = view.FindViewById<Button>(Resource.Id.viewShowIcon2);
            RemoveItem = MultiText.FindViewById<ImageButton>(Resource.Id.removeItem);
            peopleLayout = MultiText.FindViewById<LinearLayout>(Resource.Id.peopleLayout);
            CountLabel = view.FindViewById<TextView>(Resource.Id.moreLess);
            Answer = view.FindViewById<EditText>(Resource.Id.answer);
            Answer2 = view.FindViewById<EditText>(Resource.Id.answer2);
            ClearDate = view.FindViewById<ImageButton>(Resource.Id.ResetDate);
            Icon = view.FindViewById<ImageButton>(Resource.Id.icon);
            Icon2 = view.FindViewById<ImageButton>(Resource.Id.icon2);
            Icon2.Clickable = true;

        }
        /// <summary>
        /// Hides the soft keyboard for the window this row is attached to.
        /// HideSoftInputFlags.NotAlways lets Android keep a keyboard the user opened explicitly;
        /// any exception is written to the console and swallowed so a tap on the row never crashes
        /// the list.
        /// </summary>
        public void onHideKeyBoard(object sender, EventArgs e)
        {
            try
            {
                InputMethodManager inputMethodManager = (InputMethodManager)context1.GetSystemService(Context.InputMethodService);
                inputMethodManager.HideSoftInputFromWindow(view1.WindowToken, HideSoftInputFlags.NotAlways);
            }
            catch (System.Exception ex)
            {
                System.Console.Write(ex);
            }
        }
        /// <summary>
        /// Resolves this row's data field from the section's SectionDisplayDatasource at
        /// childPosition; item must be an AuditCreateSectionItem, because the as cast otherwise
        /// yields null and the indexer access throws. It then wires all tap handlers once for the
        /// holder's lifetime.
        /// </summary>
        public AuditAnswerLayout(View view, AuditBaseItem item, Action<int, int> completion, int groupPosition, int childPosition) : base(view, item, completion, groupPosition, childPosition)
        {
            fieldItem = (item as AuditCreateSectionItem).SectionDisplayDatasource[childPosition] as AuditDataFieldItem;
            InstantiateView(view);
            HeaderText.Text = DisplayStrings.Audit.Answer.Localised();
            Icon.Click += Icon_Click;
            Icon2.Click += Icon_Click;
            TickBox.Click += TickBox_Click;
            // The "+n" count label and both show-options buttons share Answer_Click, so each opens
            // the same selector through the completion callback.
            CountLabel.Click += Answer_Click;
            RemoveItem.Click += RemoveItem_Click;
            ShowMultiOptionView.Click += Answer_Click;
            ShowMultiOptionView2.Click += Answer_Click;
            // Removing before adding keeps this holder's ClearDate_Click attached to the button at
            // most once.
            ClearDate.Click -= ClearDate_Click;
            ClearDate.Click += ClearDate_Click;
            AnswerLayout.Clickable = true;
            AnswerLayout.Focusable = true;
            AnswerLayout.Click += onHideKeyBoard;
        }

        /// <summary>
        /// Reacts only when the sender is an ImageButton. After the user confirms, it sends a null
        /// value for the date at this row's index path, and only in the view model's completion
        /// does it empty the text and hide the clear button. The positions are read when the
        /// confirmation is accepted, so a holder rebound while the dialog is open clears its new
        /// row.
        /// </summary>
        public void ClearDate_Click(object sender, EventArgs e)
        {
            if (sender is ImageButton)
            {
                CommonFunctionality.alertDialogShow(((ImageButton)sender).Context, DisplayStrings.Common.Warning.Localised(), DisplayStrings.Common.DateClearConfirmationMsg.Localised(), () =>
                {
                    CIndexPath path = new CIndexPath(groupPosition, childPosition);
                    AuditCreateViewModel.UpdateValuesForDateField(path, null, () =>
                    {
                        Answer.Text = "";
                        ClearDate.Visibility = ViewStates.Gone;
                    });
                });
            }
        }
        /// <summary>
        /// Sets up the widgets only: no click handlers are attached and fieldItem stays null, so
        /// rows built this way are configured through SetReference or SetFileReference and report
        /// edits through ChangedField and EnableDone.
        /// </summary>
        public AuditAnswerLayout(View itemView, Action<ReusableListAdapter.ListAdapterClickEventArgs> clickListener, int position) : base(itemView, clickListener, position)
        {
            InstantiateView(itemView);
        }
        /// <summary>
        /// Configures a two-kind row: index 0 is a required title of up to 100 characters, and any
        /// other index is a URL entry. The done callback is invoked straight away with whether text
        /// is already present; for example, reused text "Site visit" gives true, an empty box gives
        /// false. Later edits reach it through Answer_TextChanged.
        /// </summary>
        public void SetReference(FilterOption option, int row, Action<bool> enableDone)
        {
            if (Answer.Text.Length > 0)
            {
                enableDone.Invoke(true);
            }
            else
            {
                enableDone.Invoke(false);
            }
            childPosition = row;
            EnableDone = enableDone;
            try
            {
                // Any exception from replacing the layout parameters is ignored so the rest of the
                // row setup still runs.
                Answer.LayoutParameters = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            }
            catch (Exception e)
            {

            }
            Answer.SetSingleLine(true);
            // Unsubscribing before subscribing keeps a single Answer_TextChanged per holder, so
            // rebinding does not fire ChangedField several times per keystroke.
            Answer.TextChanged -= Answer_TextChanged;
            Answer.TextChanged += Answer_TextChanged;
            Icon.Visibility = ViewStates.Gone;
            ShowMultiOptionView.Visibility = ViewStates.Gone;
            Answer.Hint = DisplayStrings.Common.TypeHere.Localised();
            if (row == 0)
            {
                // SetFilters replaces any filters already on the box with the single 100-character
                // limit.
                Answer.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(100) });
                // The header is the localised title plus " *": with a title of length 5, red
                // covers characters 0–5 and light azure covers 5–7, the space and the asterisk.
                SpannableString ss3 = new SpannableString($"{DisplayStrings.Audit.Title.Localised()} *");
                ss3.SetSpan(new ForegroundColorSpan(Utility.Helper.GetColor(ItemView.Context, Resource.Color.red)), 0, DisplayStrings.Audit.Title.Localised().Length, 0);
                ss3.SetSpan(new ForegroundColorSpan(Utility.Helper.GetColor(ItemView.Context, Resource.Color.light_azure)), DisplayStrings.Audit.Title.Localised().Length, DisplayStrings.Audit.Title.Localised().Length + 2, 0);
              
                HeaderText.SetText(ss3, TextView.BufferType.Spannable);
            }
            else
            {
                HeaderText.Text = $"URL";
                Answer.Hint = "https://www.example.com";
            }
            try
            {
                Answer.ContentDescription = "lbl" + DisplayStrings.Audit.Title.Localised();
                Icon.ContentDescription = "btnURL";
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Fills the row from a FilterOption: OrderType becomes the header and Name the answer. The
        /// done callback is forced to false first, and Answer_TextChanged turns it on again only
        /// when row 0 gets text.
        /// </summary>
        public void SetFileReference(FilterOption option, int row, Action<bool> enableDone)
        {
            enableDone.Invoke(false);
            childPosition = row;
            EnableDone = enableDone;
            Answer.SetSingleLine(true);
            Answer.TextChanged -= Answer_TextChanged;
            Answer.TextChanged += Answer_TextChanged;
            Icon.Visibility = ViewStates.Gone;
            ShowMultiOptionView.Visibility = ViewStates.Gone;
            Answer.Hint = DisplayStrings.Common.TypeHere.Localised();
            string headerText = option.OrderType;
            Answer.Text = option.Name;
            if (row == 0)
            {
                // The colour split uses the localised title's length, not headerText's: a title
                // length of 5 colours characters 0–5 red and 5–7 light azure of headerText.
                SpannableString ss3 = new SpannableString(headerText);
                ss3.SetSpan(new ForegroundColorSpan(Utility.Helper.GetColor(ItemView.Context, Resource.Color.red)), 0, DisplayStrings.Audit.Title.Localised().Length, 0);
                ss3.SetSpan(new ForegroundColorSpan(Utility.Helper.GetColor(ItemView.Context, Resource.Color.light_azure)), DisplayStrings.Audit.Title.Localised().Length, DisplayStrings.Audit.Title.Localised().Length + 2, 0);
                HeaderText.SetText(ss3, TextView.BufferType.Spannable);
              
            }
            else
            {
                // Removing the background and setting input type 0, InputTypes.Null, makes the
                // other rows read as displayed file names rather than entry boxes.
                Layout.SetBackgroundResource(0);
                Answer.InputType = 0;
                HeaderText.Text = headerText;
            }
            // Uses null-conditional access because fieldValueCell is only built by SetData;
            // without it the descriptions become just "lbl" and "btn".
            Answer.ContentDescription = "lbl" + fieldValueCell?.FieldTitle;
            Icon.ContentDescription = "btn" + fieldValueCell?.FieldTitle;
        }

        /// <summary>
        /// Forwards each text change to ChangedField. For row 0 it also toggles the done action, so
        /// deleting the last character of a title disables it and typing one character enables it
        /// again.
        /// </summary>
        void Answer_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            ChangedField?.Invoke(Answer.Text, childPosition);
            if (childPosition == 0 && EnableDone != null)
            {
                EnableDone?.Invoke(Answer.Text.Length > 0);
            }
        }

        /// <summary>
        /// Binds a form field. It first restores every widget to an editable default, then sets the
        /// header, applies read-only limits, reshapes the widgets by FieldType and falls back to a
        /// plain text row when the type is null. The whole body is in a catch-all, so a failure
        /// part way leaves the row partly configured with no error raised.
        /// </summary>
        public void SetData(AuditBaseItem item, ActionFindingDetailTVCellViewModel actionFindingDetailTVCellViewModel, int groupPosition, int childPosition)
        {
            try
            {
                // The reset block below undoes anything a previous row, for instance a read-only
                // or Boolean one, may have disabled or hidden on these recycled widgets.
                Layout2.Visibility = ViewStates.Gone;
                HeaderText.Text = "";
                HeaderText.Visibility = ViewStates.Visible;
                Answer.SetSingleLine(true);
                Answer.SetPadding(20, 0, 20, 0);
                Answer.Clickable = true;
                Answer.Focusable = true;


                Answer2.Focusable = true;

                Answer.LongClickable = true;
                Answer.Focusable = true;
                Answer.FocusableInTouchMode = true;

                AnswerLayout.Clickable = false;
                Answer.Gravity = GravityFlags.CenterVertical;

                Icon.Clickable = true;
                Icon.Focusable = true;

                Layout.Clickable = true;
                Layout2.Clickable = true;
                MultiText.Focusable = true;
                MultiText.Clickable = true;

                ShowMultiOptionView.Clickable = true;

                TickBox.Clickable = true;
                TickBox.Focusable = true;
                TickBox.Enabled = true;


                RemoveItem.Visibility = ViewStates.Visible;
                peopleLayout.SetBackgroundResource(Resource.Drawable.rounded_grayish_box_requiredSchedule);
                ItemText.SetTextColor(Utility.Helper.GetColor(ItemView.Context, Resource.Color.dark_charcoal));


                CountLabel.Clickable = true;
                CountLabel.Focusable = true;


                // The positions are stored for the later tap and text handlers, which report them
                // to completion and ItemSelected.
                this.groupPosition = groupPosition;
                this.childPosition = childPosition;
                TickBox.Visibility = ViewStates.Gone;
                Layout.Visibility = ViewStates.Visible;
                DisplayMetrics displayMetrics = new DisplayMetrics();
                Layout.SetBackgroundResource(Resource.Drawable.transparent_rounded_box_gray_border);
                ItemView.Context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>().DefaultDisplay.GetMetrics(displayMetrics);
                // Converts 40 dp to pixels for this display: at a density of 2.0 the row becomes
                // 80 px tall. Long-text fields later raise it to 100 dp.
                Layout.LayoutParameters.Height = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 40, displayMetrics);


                ShowMultiOptionView.Visibility = ViewStates.Gone;
                // Detaches Answer_AfterTextChanged from both TextChanged and AfterTextChanged
                // because the type branches below attach it to one or the other; without this a
                // rebound holder would report each edit more than once.
                Answer.TextChanged -= Answer_AfterTextChanged;
                Answer.AfterTextChanged -= Answer_AfterTextChanged;
                MultiTextLayout.Visibility = ViewStates.Gone;
                // Re-resolved on every bind because the holder may now show a different row than
                // the one its constructor saw.
                fieldItem = (item as AuditCreateSectionItem).SectionDisplayDatasource[childPosition] as AuditDataFieldItem;
                fieldValueCell = new ActionFindingDetailTVCellViewModel(fieldItem.Field);
                Icon.ContentDescription = "btn" + fieldValueCell.FieldTitle;
                ClearDate.Visibility = ViewStates.Gone;
                if (fieldValueCell.FieldTitle != null)
                {
                    if (fieldValueCell.IsMandatory && fieldValueCell.IsEditable)
                    {
                        // Mandatory, editable fields get a red title followed by a light azure "
                        // *": for "Site" the text is "Site *", red over 0–4 and azure over 4–6.
                        SpannableString ss3 = new SpannableString($"{fieldValueCell.FieldTitle} *");
                        ss3.SetSpan(new ForegroundColorSpan(Utility.Helper.GetColor(ItemView.Context, Resource.Color.red)), 0, fieldValueCell.FieldTitle.Length, 0);
                        ss3.SetSpan(new ForegroundColorSpan(Utility.Helper.GetColor(ItemView.Context, Resource.Color.light_azure)), fieldValueCell.FieldTitle.Length, fieldValueCell.FieldTitle.Length + 2, 0);
                        HeaderText.SetText(ss3, TextView.BufferType.Spannable);
                    }
                    else
                    {
                        HeaderText.Text = fieldValueCell.FieldTitle;
                    }
                    HeaderText.ContentDescription = "lbl" + fieldValueCell.FieldTitle;
                }
                Icon.Visibility = ViewStates.Visible;
                // Read-only fields lose typing, focus and removal controls and get grey chips with
                // white text. CountLabel stays clickable so the "+n" list can still be opened, and
                // the stored value is shown as the answer.
                if (fieldItem.Field.ReadOnly)
                {
                    ShowMultiOptionView.Clickable = true;
                    Layout.Clickable = false;
                    Layout2.Clickable = false;
                    AnswerLayout.Clickable = false;
                    Answer.InputType = 0;
                    Answer.Clickable = false;
                    Answer.Focusable = false;
                    Answer.LongClickable = false;
                    Answer.Focusable = false;
                    Answer.FocusableInTouchMode = false;

                    Icon.Clickable = false;
                    Icon.Focusable = false;

                    MultiText.Focusable = false;
                    MultiText.Clickable = false;

                    CountLabel.Clickable = true;
                    CountLabel.Focusable = false;
                    RemoveItem.Visibility = ViewStates.Gone;

                    TickBox.Enabled = false;
                    TickBox.Focusable = false;
                    CountLabel.SetBackgroundResource(Resource.Drawable.rounded_lightgray_box_requiredSchedule);
                    CountLabel.SetTextColor(Utility.Helper.GetColor(ItemView.Context, Resource.Color.white));
                    peopleLayout.SetBackgroundResource(Resource.Drawable.rounded_lightgray_box_requiredSchedule);
                    ItemText.SetTextColor(Utility.Helper.GetColor(ItemView.Context, Resource.Color.white));
                    Answer.Text = fieldValueCell.GetDisplayStringFromValue().Length == 0 ? "" : fieldValueCell.GetDisplayStringFromValue();
                }
                // Dispatches on the field type string. A type matching no case keeps the editable
                // defaults set above, and a null type is handled after the switch.
                switch (fieldItem.Field.FieldType)
                {
                    // A pick list shows the chosen value but cannot be typed into: no key
                    // listener, no focus and no cursor. Choosing happens through
                    // ShowMultiOptionView, which goes to completion.
                    case "DataFieldPickList":
                        ClearDate.Visibility = ViewStates.Gone;
                        Answer.Text = "";
                        ShowMultiOptionView.Visibility = ViewStates.Visible;
                        Answer.Text = fieldValueCell.GetDisplayStringFromValue();
                        Answer.KeyListener = null;
                        Answer.Focusable = false;
                        Answer.SetCursorVisible(false);
                        Answer.Hint = DisplayStrings.Common.Select.Localised();
                        Icon.SetImageResource(Resource.Drawable.rounded_down_arrow);
                        Answer.LayoutParameters.Width = ViewGroup.LayoutParams.MatchParent;
                        Answer.LayoutParameters.Height = ViewGroup.LayoutParams.MatchParent;
                        // The confidential flag here is read from the passed-in view model, not
                        // from fieldValueCell, and only masks what is displayed.
                        if (actionFindingDetailTVCellViewModel.IsFieldConfidentail)
                        {
                            Answer.Text = "*****";
                        }
                        try
                        {
                            Icon.ContentDescription = "btn" + fieldValueCell.FieldTitle;
                            Answer.ContentDescription = "lbl" + fieldValueCell.FieldTitle;
                        }
                        catch (Exception e)
                        {

                        }
                        break;
                    // Long and HTML text get a 100 dp multi-line box whose touch listener lets it
                    // scroll inside the list. The full-screen Icon routes to the STT action in
                    // Icon_Click.
                    case "DataFieldLongString":
                    case "DataFieldHtml":
                        Answer.SetSingleLine(false);
                        Answer.SetPadding(10, 10, 10, 10);
                        Answer.Gravity = GravityFlags.Top;

                        ShowMultiOptionView.Visibility = ViewStates.Gone;
                        Layout.LayoutParameters.Height = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 100, displayMetrics);
                        Answer.ImeOptions = ImeAction.Unspecified;
                        Answer.VerticalScrollBarEnabled = true;
                        Answer.OverScrollMode = OverScrollMode.Always;
                        Answer.ScrollBarStyle = ScrollbarStyles.InsideInset;
                        Answer.SetOnTouchListener(new MyOnTouchListener());
                        Answer.LayoutParameters.Width = ViewGroup.LayoutParams.MatchParent;
                        Answer.LayoutParameters.Height = ViewGroup.LayoutParams.MatchParent;
                        Icon.SetImageResource(Resource.Drawable.fullscreen);
                        Answer.Hint = DisplayStrings.Common.TypeHere.Localised();

                        var answerText = fieldValueCell.GetDisplayStringFromValue().Length == 0 ? "" : fieldValueCell.GetDisplayStringFromValue();
                        // The value is parsed as HTML: if the compact-mode parse yields a result,
                        // the legacy-mode parse is displayed, otherwise the raw string.
                        if (AndroidX.Core.Text.HtmlCompat.FromHtml(answerText, AndroidX.Core.Text.HtmlCompat.FromHtmlModeCompact) != null)
                        {
                            Answer.SetText(AndroidX.Core.Text.HtmlCompat.FromHtml(answerText, AndroidX.Core.Text.HtmlCompat.FromHtmlModeLegacy), TextView.BufferType.Normal);
                        }
                        else
                            Answer.Text = answerText;
                        Answer.InputType = InputTypes.TextFlagMultiLine | InputTypes.ClassText;
                        Layout.Visibility = ViewStates.Visible;
                        Layout.SetBackgroundResource(Resource.Drawable.transparent_rounded_box_gray_border);
                        Icon.Visibility = ViewStates.Visible;
                        if (fieldValueCell.IsFieldConfidentail)
                        {
                            Answer.Text = "*****";
                        }
                        // Attached only after the stored value has been written, so filling the
                        // box during binding raises no ItemTextChanged; from now on every
                        // keystroke does.
                        Answer.TextChanged += Answer_AfterTextChanged;
                        break;
                    // A unit-of-measure field pairs a decimal amount in Answer with a unit chosen
                    // in Answer2. Answer2 is not typeable, and its picker buttons lead to
                    // completion.
                    case "DataFieldUnitOfMeasure":
                        Icon.Visibility = ViewStates.Gone;
                        ShowMultiOptionView.Visibility = ViewStates.Gone;
                        Answer.Text = fieldValueCell.GetDisplayStringFromValue().Length == 0 ? "" : fieldValueCell.GetDisplayStringFromValue();
                        // In this branch the type is DataFieldUnitOfMeasure, so the hint resolves
                        // to "0.00" and the decimal number input type is chosen.
                        Answer.Hint = fieldItem.Field.FieldType == "DataFieldUnitOfMeasure" ? "0.00" : DisplayStrings.Common.TypeHere.Localised();
                        if (fieldItem.Field.FieldType == "DataFieldDecimal" || fieldItem.Field.FieldType == "DataFieldUnitOfMeasure")
                        {
                            Answer.InputType = InputTypes.ClassNumber | InputTypes.NumberFlagDecimal;
                        }
                        else
                        {
                            Answer.InputType = InputTypes.ClassText;
                        }
                        Answer.TextChanged += Answer_AfterTextChanged;
                        Layout2.Visibility = ViewStates.Visible;
                        Icon2.Visibility = ViewStates.Visible;
                        Answer2.Text = "";
                        ShowMultiOptionView2.Visibility = ViewStates.Visible;
                        Answer2.Text = fieldValueCell.GetUOMUnitValue();
                        Answer2.InputType = InputTypes.Null;
                        Answer2.Hint = DisplayStrings.Common.Choose.Localised();
                        Answer2.KeyListener = null;
                        Answer2.Focusable = false;
                        Answer2.SetCursorVisible(false);
                        Icon2.SetImageResource(Resource.Drawable.rounded_down_arrow);
                        if (actionFindingDetailTVCellViewModel.IsFieldConfidentail)
                        {
                            Answer2.Text = "*****";
                        }
                        break;
                    // Plain single-value entry. Only DataFieldDecimal gets the decimal number
                    // keyboard; integer, e-mail and title fields use ordinary text input.
                    case "DataFieldInteger":
                    case "DataFieldEmail":
                    case "DataFieldDecimal":
                    case "DataFieldTitle":

                        Icon.Visibility = ViewStates.Gone;
                        ShowMultiOptionView.Visibility = ViewStates.Gone;
                        Answer.Text = fieldValueCell.GetDisplayStringFromValue().Length == 0 ? "" : fieldValueCell.GetDisplayStringFromValue();
                        Answer.Hint = fieldItem.Field.FieldType == "DataFieldUnitOfMeasure" ? "0.00" : DisplayStrings.Common.TypeHere.Localised();
                        if (fieldItem.Field.FieldType == "DataFieldDecimal")
                        {
                            Answer.InputType = InputTypes.ClassNumber | InputTypes.NumberFlagDecimal;
                        }
                        else
                        {
                            Answer.InputType = InputTypes.ClassText;
                        }
                        if (actionFindingDetailTVCellViewModel.IsFieldConfidentail)
                        {
                            Answer.Text = "*****";
                        }
                        // Hooked to AfterTextChanged rather than TextChanged, after the stored
                        // value has been set.
                        Answer.AfterTextChanged += Answer_AfterTextChanged;
                        Answer.LayoutParameters.Width = ViewGroup.LayoutParams.MatchParent;
                        Answer.LayoutParameters.Height = ViewGroup.LayoutParams.MatchParent;
                        break;
                    // A Boolean is shown as a checkbox that carries the header's text, including
                    // any " *" mark, so the header itself is hidden. A tap goes to completion
                    // through TickBox_Click.
                    case "DataFieldBoolean":
                        HeaderText.Visibility = ViewStates.Gone;
                        TickBox.Text = HeaderText.Text;
                        TickBox.Selected = fieldValueCell.GetDisplayBoolFromValue();
                        TickBox.Checked = fieldValueCell.GetDisplayBoolFromValue();
                        Layout.Visibility = ViewStates.Gone;
                        TickBox.Visibility = ViewStates.Visible;
                        MultiTextLayout.Visibility = ViewStates.Gone;
                        TickBox.ContentDescription = "chkb" + HeaderText.Text;
                        if (fieldItem.Field.ReadOnly)
                        {
                            TickBox.Clickable = false;
                            TickBox.Focusable = false;
                            TickBox.Enabled = false;
                        }
                        if (actionFindingDetailTVCellViewModel.IsFieldConfidentail)
                        {
                            TickBox.Text = "*****";
                        }
                        break;
                    // Dates and durations are chosen, not typed. The clear button appears only for
                    // an optional, editable field with a value, and the info Icon leads to
                    // completion.
                    case "DataFieldDuration":
                    case "DataFieldDateTime":
                        Answer.Text = "";


                        Answer.Hint = DisplayStrings.Common.Choose.Localised();
                        Answer.Text = fieldValueCell.GetDisplayStringFromValue().Length == 0 ? "" : fieldValueCell.GetDisplayStringFromValue();
                        Answer.KeyListener = null;
                        Answer.Focusable = false;
                        Answer.SetCursorVisible(false);


                        ShowMultiOptionView.Visibility = ViewStates.Gone;
                        if (fieldItem.Field.ReadOnly)
                        {
                            ShowMultiOptionView.Visibility = ViewStates.Gone;
                        }
                        if (!fieldValueCell.IsMandatory && fieldValueCell.IsEditable && (!Answer.Text.Equals("")))
                        {
                            ClearDate.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            ClearDate.Visibility = ViewStates.Gone;
                        }
                        Icon.SetImageResource(Resource.Drawable.info);
                        if (actionFindingDetailTVCellViewModel.IsFieldConfidentail)
                        {
                            Answer.Text = "*****";
                        }
                        try
                        {
                            Icon.ContentDescription = "btn" + fieldValueCell.FieldTitle;
                            Answer.ContentDescription = "lbl" + fieldValueCell.FieldTitle;
                        }
                        catch (Exception e)
                        {

                        }
                        break;
                    // Multi-value selections. One named field shows its whole display string; the
                    // others show the last value as a chip and the number of remaining values as
                    // "+n".
                    case "DataFieldCause":
                    case "DataFieldCategory":
                    case "DataFieldOrganisationUnit":
                    case "Private Group":
                    case "DataFieldManagementSystemCategory":
                    case "DataFieldPrivateOrganisationUnit":
                        ClearDate.Visibility = ViewStates.Gone;
                        Answer.Text = "";
                        Answer.ClearComposingText();
                        Answer.KeyListener = null;
                        Answer.Focusable = false;
                        Answer.SetCursorVisible(false);
                        ShowMultiOptionView.Visibility = ViewStates.Gone;
                        Answer.Hint = DisplayStrings.Common.Select.Localised();
                        if (fieldItem.Field.Name == DatafieldName.OrganisationalScopeLocationsInternal || fieldItem.Field.Name == DatafieldName.OrganisationalScopeLocationsInternal)
                        {

                            Answer.Text = fieldValueCell.GetDisplayStringFromValue().Length == 0 ? "" : fieldValueCell.GetDisplayStringFromValue();
                            Icon.SetImageResource(Resource.Drawable.leader);
                            if (actionFindingDetailTVCellViewModel.IsFieldConfidentail)
                            {
                                Answer.Visibility = ViewStates.Gone;
                            }
                            else
                            {
                                Answer.Visibility = ViewStates.Visible;
                            }

                        }
                        else
                        {
                            // Splits on commas and drops entries that are exactly "" or " ": "A,
                            // B,,C" becomes "A", " B" and "C", so the chip shows "C" and the label
                            // "+2".
                            var displayVals = fieldValueCell.GetDisplayStringFromValue().Split(',').ToList();
                            displayVals = displayVals.FindAll(o => o != "" && o != " ");
                            if (displayVals.Count > 0)
                            {
                                ItemText.Text = displayVals.Last();
                                MultiTextLayout.Visibility = ViewStates.Visible;
                                CountLabel.Text = "+" + (displayVals.Count - 1).ToString();
                                MultiTextLayout.ContentDescription = "lbl" + ItemText.Text;
                                CountLabel.Visibility = displayVals.Count > 1 ? ViewStates.Visible : ViewStates.Gone;
                            }
                            else
                            {
                                MultiTextLayout.Visibility = ViewStates.Gone;
                                CountLabel.Visibility = ViewStates.Gone;
                                Answer.Hint = DisplayStrings.Common.Select.Localised();
                                Answer.Visibility = ViewStates.Visible;
                            }

                            Icon.SetImageResource(Resource.Drawable.leader);
                        }
                        // A confidential selection shows a masked chip with no remove button and
                        // no count.
                        if (actionFindingDetailTVCellViewModel.IsFieldConfidentail)
                        {
                            ItemText.Text = "*****";
                            MultiTextLayout.Visibility = ViewStates.Visible;
                            RemoveItem.Visibility = ViewStates.Gone;
                            CountLabel.Visibility = ViewStates.Gone;
                            peopleLayout.SetBackgroundResource(Resource.Drawable.rounded_grayish_box_requiredSchedule);
                            ItemText.SetTextColor(Utility.Helper.GetColor(ItemView.Context, Resource.Color.dark_charcoal));
                        }
                        break;
                    case "DataFieldString":
                        Answer.SetSingleLine(true);
                        Answer.SetMaxLines(1);
                        ShowMultiOptionView.Visibility = ViewStates.Gone;
                        Layout.LayoutParameters.Height = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 40, displayMetrics);
                        Answer.ImeOptions = ImeAction.Unspecified;
                        // Only the field named "AreaProcess" gets the touch listener that keeps
                        // scrolling inside the box.
                        if (fieldItem.Field.Name.Equals("AreaProcess"))
                        {
                            Answer.SetOnTouchListener(new MyOnTouchListener());

                        }

                        Icon.Visibility = ViewStates.Gone;
                        Answer.Hint = DisplayStrings.Common.TypeHere.Localised();
                        var textval = fieldValueCell.GetDisplayStringFromValue().Length == 0 ? "" : fieldValueCell.GetDisplayStringFromValue();
                        Answer.Text = textval;
                        Answer.InputType = InputTypes.TextFlagMultiLine | InputTypes.ClassText;
                        Layout.Visibility = ViewStates.Visible;
                        Layout.SetBackgroundResource(Resource.Drawable.transparent_rounded_box_gray_border);
                        if (actionFindingDetailTVCellViewModel.IsFieldConfidentail)
                        {
                            Answer.Text = "*****";
                        }
                        Answer.TextChanged += Answer_AfterTextChanged;
                        break;
                    // Display states are shown as plain, borderless, non-editable text with no
                    // icon.
                    case "Display State":
                    case "DataFieldDisplayState":
                        Icon.Visibility = ViewStates.Gone;
                        Answer.KeyListener = null;
                        Answer.Focusable = false;
                        Answer.SetCursorVisible(false);
                        ShowMultiOptionView.Visibility = ViewStates.Gone;
                        Answer.Text = fieldValueCell.GetDisplayStringFromValue().Length == 0 ? "" : fieldValueCell.GetDisplayStringFromValue();
                        Layout.SetBackgroundResource(0);

                        if (actionFindingDetailTVCellViewModel.IsFieldConfidentail)
                        {
                            Answer.Text = "*****";
                        }
                        break;
                }
                // A field with no type falls back to a single-line text entry that reports edits
                // through TextChanged.
                if (fieldItem.Field.FieldType == null)
                {
                    Answer.SetSingleLine(true);
                    Icon.Visibility = ViewStates.Gone;
                    Answer.Hint = DisplayStrings.Common.TypeHere.Localised();
                    ShowMultiOptionView.Visibility = ViewStates.Gone;
                    Answer.Text = fieldValueCell.GetDisplayStringFromValue().Length == 0 ? "" : fieldValueCell.GetDisplayStringFromValue();
                    Answer.TextChanged += Answer_AfterTextChanged;
                }
                Answer.ContentDescription = "lbl" + fieldValueCell.FieldTitle;
            }
            catch
            {

            }
        }
        /// <summary>
        /// Long and HTML text fields open the STT action with the Icon as payload.
        /// Answer_AfterTextChanged is detached first, so text placed in the box meanwhile raises no
        /// ItemTextChanged until the next SetData attaches it again. Every other type goes to
        /// completion.
        /// </summary>
        private void Icon_Click(object sender, EventArgs e)
        {
            switch (fieldItem.Field.FieldType)
            {
                case "DataFieldLongString":
                case "DataFieldHtml":
                    Answer.TextChanged -= Answer_AfterTextChanged;
                    ItemSelected.Invoke(ReusableListAdapter.BottomItem.STT, groupPosition, childPosition, Icon);
                    break;
                default:
                    completion.Invoke(groupPosition,childPosition);
                    break;
            }
        }
        /// <summary>
        /// Reports only the row's positions; the checkbox's new state is not read here.
        /// </summary>
        void TickBox_Click(object sender, EventArgs e)
        {
            completion.Invoke(groupPosition, childPosition);
        }
        void Answer_Click(object sender, EventArgs e)
        {          
            completion.Invoke(groupPosition, childPosition);
        }

        /// <summary>
        /// Rebuilds the field's view model to read the current value and counts its non-empty
        /// comma-separated entries. It passes count − 1, the index of the last entry, which is the
        /// one shown in the chip: with three entries the index is 2.
        /// </summary>
        void RemoveItem_Click(object sender, EventArgs e)
        {
            var cellTitleString = new ActionFindingDetailTVCellViewModel(fieldItem.Field);
            var allVals = cellTitleString.GetDisplayStringFromValue().Split(',').ToList();
            allVals = allVals.FindAll(item => item != "" && item != " ");

            ItemSelected.Invoke(ReusableListAdapter.BottomItem.RemoveItem, groupPosition, childPosition, allVals.Count - 1);
        }
        void Answer_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
        }

        //To avoid duplicate call of method
        void Answer_AfterTextChanged(object sender, EventArgs e)
        {
            // An edit is reported only when it differs from the stored value, so binding a row,
            // which sets the same text, produces no ItemTextChanged. For HTML fields the typed
            // plain text is first converted to HTML so both sides of the comparison are in the
            // same form.
            if (this.fieldItem.Field.FieldType == "DataFieldHtml")
            {
                string convertedText = StringExtensionClass.ConvertPlainTextToHtml(Answer.Text);
                if (convertedText.ToString() == fieldValueCell.GetDisplayStringFromValue())
                {
                    return;
                }
            }
            else
            {
                if (Answer.Text.ToString() == fieldValueCell.GetDisplayStringFromValue())
                {
                    return;
                }
            }
            ItemSelected.Invoke(ReusableListAdapter.BottomItem.ItemTextChanged, groupPosition, childPosition, Answer.Text);
        }

        /// <summary>
        /// Asks the parent views not to take over the touch gesture, so a scrollable text box can
        /// scroll inside a scrolling list. The request passes up through the ancestors, and
        /// returning false leaves the EditText's own touch handling in place.
        /// </summary>
        public class MyOnTouchListener : Java.Lang.Object, View.IOnTouchListener
        {
          public  bool   OnTouch(View v, MotionEvent e)
                {
                  v.Parent.RequestDisallowInterceptTouchEvent(true);
                return false;
                }
        }
    }
}
