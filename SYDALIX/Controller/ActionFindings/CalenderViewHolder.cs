/*
 * Binds one answer row of an action or finding detail form. SetDataFields stores the field
 * definition and its cell view model; SetData then resets the widgets and reshapes the row by the
 * field type string; SetMandatoryData finishes with the header label, the answer text and the
 * read-only look. Because a holder is reused for different rows, each bind restores defaults and
 * unsubscribes the text and touch handlers first, so only the handlers for the current type stay
 * attached. Taps on the count label or the options button, and a finger-up on a pick-list answer,
 * report the row's position through Listener. The empty virtual handlers are hooks for subclasses.
 */
using System;
using System.Linq;
using Android.App;
using Android.Widget;
using SYDALIX.ReusableListAdapter;
using AlteRix;
using AndroidX.RecyclerView.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Text;
using Android.Graphics;
using Android.Views;
using static SYDALIX.Utility.Helper;
using Android.Content.PM;
using Android.Content;
using System.Collections.Generic;
using AndroidX.AppCompat.App;
using Plugin.Connectivity;
using Android.Util;
using Android.Runtime;
using Android.Views.InputMethods;

namespace SYDALIX.Controller.ActionFindings
{
    public class CalenderViewHolder : SYDALIX.Views.BaseViewHolder
    {
        /// <summary>
        /// Ten density-independent pixels converted to screen pixels once, in the constructor.
        /// </summary>
        int padding;
        /// <summary>
        /// Field definition of the bound row. It is null until the first SetDataFields call, and
        /// SetData and SetMandatoryData both read it.
        /// </summary>
        public AuditDatafield dataFields;
        protected ImageButton Icon;
        public EditText Answer;
        /// <summary>
        /// Second input that Answer_Click tries to focus after a tap on the count label or the
        /// options button.
        /// </summary>
        public EditText Answer2;
        CheckBox TickBox;
        /// <summary>
        /// Chip row for multi-value fields. ItemText, RemoveItem and peopleLayout are looked up
        /// inside it, not in the whole item view.
        /// </summary>
        LinearLayout MultiText;
        LinearLayout peopleLayout;
        ImageButton RemoveItem;
        public Button ShowMultiOptionView;
        TextView HeaderText;
        TextView CountLabel;
        TextView ItemText;
        public RelativeLayout Layout;
        /// <summary>
        /// Shown only when a multi-value selection field has at least one value; each bind hides it
        /// first.
        /// </summary>
        public RelativeLayout MultiTextLayout;
        /// <summary>
        /// Callback from the constructor. Each call passes the adapter position read at event time,
        /// not the position given at construction.
        /// </summary>
        public Action<ListAdapterClickEventArgs> Listener;
        public ActionFindingDetailTVCellViewModel _CellViewModel;
        public Action<BottomItem, int> ItemSelected;
        public ListAdapter<string, SYDALIX.Views.Incident.PeopleInvolvedViewHolder> CollectionAdapter;
        /// <summary>
        /// Item view context, captured at the end of the constructor and used by SetMandatoryData
        /// to resolve colours.
        /// </summary>
        Context context;
        public CalenderViewHolder(Android.Views.View itemView, Action<ListAdapterClickEventArgs> clickListener, int position) : base(itemView, clickListener, position)
        {
            TickBox = itemView.FindViewById<CheckBox>(Resource.Id.chkMark);
            Layout = itemView.FindViewById<RelativeLayout>(Resource.Id.answerView);
            MultiTextLayout = itemView.FindViewById<RelativeLayout>(Resource.Id.multiTextLayout);
            HeaderText = itemView.FindViewById<TextView>(Resource.Id.tvQuestion);
            MultiText = itemView.FindViewById<LinearLayout>(Resource.Id.show);
            ItemText = MultiText.FindViewById<TextView>(Resource.Id.text);
            TickBox = itemView.FindViewById<CheckBox>(Resource.Id.chkMark);
            ShowMultiOptionView = itemView.FindViewById<Button>(Resource.Id.show_multi_options);
            RemoveItem = MultiText.FindViewById<ImageButton>(Resource.Id.im_remove);
            peopleLayout = MultiText.FindViewById<LinearLayout>(Resource.Id.background);
            CountLabel = itemView.FindViewById<TextView>(Resource.Id.tvGoTo);
            Answer = itemView.FindViewById<EditText>(Resource.Id.etAnswer);
            Answer2 = itemView.FindViewById<EditText>(Resource.Id.etAnswer2);
            Icon = itemView.FindViewById<ImageButton>(Resource.Id.btnIcon);
            // Default header text. Every bind clears it and then SetMandatoryData puts the field
            // label in.
            HeaderText.Text = StringExtensionClass.Localised(DisplayStrings.Audit.Answer);
            Icon.Click += Icon_Click;
            TickBox.Click += TickBox_Click;
            // CountLabel and ShowMultiOptionView share Answer_Click, so both raise the same row
            // callback.
            CountLabel.Click += Answer_Click;
            RemoveItem.Click += RemoveItem_Click;
            ShowMultiOptionView.Click += Answer_Click;
            Listener = clickListener;
            CalculatePaddingInDp();
            context = itemView.Context;
        }

        protected virtual void RemoveItem_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Raises Listener with the current AdapterPosition, which stays correct after rows move,
        /// then tries to focus Answer2. Any exception from the focus request is swallowed so the
        /// click has already been reported.
        /// </summary>
        void Answer_Click(object sender, EventArgs e)
        {
            Listener(new ListAdapterClickEventArgs { View = ItemView, Position = AdapterPosition });
            try
            {
                Answer2.RequestFocus();
            }
            catch (Exception)
            {}
        }

        protected void TickBox_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Empty hook for subclasses. The icon picture changes with the field type, but its click
        /// does nothing here.
        /// </summary>
        protected virtual void Icon_Click(object sender, EventArgs e)
        {
         
        }


        /// <summary>
        /// ApplyDimension multiplies by the display density. At density 2.0, 10 dp gives 20 px; at
        /// 2.75 it gives 27.5, which the int cast truncates to 27.
        /// </summary>
        public void CalculatePaddingInDp()
        {
            DisplayMetrics metrics = new DisplayMetrics();
            IWindowManager manager = ItemView.Context.GetSystemService(Android.Content.Context.WindowService).JavaCast<IWindowManager>();
            manager.DefaultDisplay.GetMetrics(metrics);
            padding = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 10, metrics);
        }

        /// <summary>
        /// Entry point for binding. Both arguments are stored before SetData runs, because every
        /// later step reads dataFields and _CellViewModel. The "-" hint is replaced by most field
        /// types.
        /// </summary>
        public void SetDataFields(AuditDatafield Fields, ActionFindingDetailTVCellViewModel CellViewModel, bool editable = true, bool iscreatefom = false)
        {
            dataFields = Fields;
            _CellViewModel = CellViewModel;
            Answer.Hint = "-";
            SetData(editable, iscreatefom);
        }

        /// <summary>
        /// Restores the shared defaults first because the holder may have shown a different field
        /// type before. The switch then changes only what its type needs.
        /// </summary>
        void SetData(bool editable = true, bool iscreatefom = false)
        {
            Answer.ImeOptions = ImeAction.Done;
            HeaderText.Text = "";
            Answer.SetSingleLine(true);
            Answer.SetPadding(10, 0, 10, 0);
            Icon.Visibility = ViewStates.Visible;
            TickBox.Visibility = ViewStates.Gone;
            Layout.Visibility = ViewStates.Visible;
            Answer.Gravity = GravityFlags.CenterVertical;
            DisplayMetrics metrics = new DisplayMetrics();
            Layout.SetBackgroundResource(Resource.Drawable.description_border_version2);
            IWindowManager manager = ItemView.Context.GetSystemService(Android.Content.Context.WindowService).JavaCast<IWindowManager>();
            manager.DefaultDisplay.GetMetrics(metrics);
            // Converts 40 dp with the current metrics, so at density 3.0 the answer box is 120 px
            // tall. Long text fields and rich text change this height later.
            Layout.LayoutParameters.Height = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 40, metrics);
            ShowMultiOptionView.Visibility = ViewStates.Visible;
            // Removing both handlers before any case adds one back keeps at most one subscription
            // each across rebinds.
            Answer.AfterTextChanged -= Answer_AfterTextChanged;
            Answer.Touch -= Answer_Touch;
            Answer.Visibility = ViewStates.Visible;
            MultiTextLayout.Visibility = ViewStates.Gone;
            Icon.ContentDescription = "btn" + dataFields.FieldLabel;
            switch (dataFields.FieldType)
            {
                // Typed fields: the icon and options button are hidden. Decimal and
                // unit-of-measure fields get a decimal-number keyboard and a 0.00 hint; the others
                // get a text keyboard.
                case "DataFieldSequence":
                case "DataFieldDecimal":
                case "DataFieldTitle":
                case "DataFieldUnitOfMeasure":
                    Answer.InputType = Android.Text.InputTypes.ClassText;
                    Icon.Visibility = ViewStates.Gone;
                    ShowMultiOptionView.Visibility = ViewStates.Gone;
                    if (dataFields.FieldType == "DataFieldDecimal" || dataFields.FieldType == "DataFieldUnitOfMeasure")
                    {
                        Answer.Hint = "0.00";
                        Answer.InputType = Android.Text.InputTypes.NumberFlagDecimal | Android.Text.InputTypes.ClassNumber;
                    }
                    else
                    {
                        Answer.InputType = Android.Text.InputTypes.ClassText;
                        Answer.Hint = StringExtensionClass.Localised(DisplayStrings.Common.TypeHere);
                        Answer.ContentDescription = "lbl" + dataFields.FieldLabel;
                    }
                    // Confidential values are masked with five asterisks. SetMandatoryData masks
                    // again after the switch, so the stored value is not shown.
                    if (_CellViewModel.IsFieldConfidentail)
                    {
                        Answer.Text = "*****";
                    }
                    // Only typed field types attach the after-change hook, so a subclass can react
                    // to edits.
                    Answer.AfterTextChanged += Answer_AfterTextChanged;
                    Answer.LayoutParameters.Width = LinearLayout.LayoutParams.MatchParent;
                    Answer.LayoutParameters.Height = LinearLayout.LayoutParams.MatchParent;
                    break;

                // Date and duration fields show the formatted display value, and a null input type
                // keeps the soft keyboard away. A value is chosen through the options button
                // instead.
                case "DataFieldDateTime":
                case "DataFieldDuration":
                    Answer.InputType = Android.Text.InputTypes.Null;
                    Answer.Hint = StringExtensionClass.Localised(DisplayStrings.Common.Choose);
                    ShowMultiOptionView.Visibility = ViewStates.Visible;
                    Answer.Text = _CellViewModel.GetDisplayStringFromValue();
                    Icon.SetImageResource(Resource.Drawable.b_cal_icon);
                    try
                    {
                        Icon.ContentDescription = "btn" + dataFields.FieldLabel;
                        Answer.ContentDescription = "lbl" + dataFields.FieldLabel;
                    }
                    catch (Exception)
                    { }
                    if (_CellViewModel.IsFieldConfidentail)
                    {
                        Answer.Text = "*****";
                    }
                    break;

                // Selection fields: the answer box is emptied, composing text is dropped and
                // typing is blocked before the box is filled from the display value.
                case "DataFieldCause":
                case "DataFieldCategory":
                case "DataFieldOrganisationUnit":
                case "DataFieldPrivateOrganisationUnit":
                case "DataFieldManagementSystemCategory":
                    Answer.Text = "";
                    Answer.ClearComposingText();
                    Answer.InputType = Android.Text.InputTypes.Null;
                    Answer.Hint = StringExtensionClass.Localised(DisplayStrings.Common.Choose);
                    ShowMultiOptionView.Visibility = ViewStates.Visible;
                    // This hint replaces the Choose hint set two lines earlier.
                    Answer.Hint = StringExtensionClass.Localised(DisplayStrings.Common.Select);
                    // Organisational scope location fields show the whole display string in the
                    // answer box instead of chips.
                    if (dataFields.FieldName == DatafieldName.OrganisationalScopeLocations ||
                        dataFields.FieldName == DatafieldName.OrganisationalScopeLocationsInternal ||
                        dataFields.FieldName == DatafieldName.OrganisationalScopeLocationsInternal)
                    {

                        Answer.Text = _CellViewModel.GetDisplayStringFromValue().Length == 0 ? "" : _CellViewModel.GetDisplayStringFromValue();
                        Icon.SetImageResource(Resource.Drawable.b_right_arrow);
                        Answer.ContentDescription = "lbl" + dataFields.FieldLabel;
                    }
                    else
                    {
                        // Other selection fields show the last value as a chip plus a count of the
                        // rest. For the display value "A, B,C" the split gives "A", " B" and "C",
                        // and all three stay; the chip shows "C" and the label shows "+2". Only
                        // entries that are empty or a single space are dropped.
                        List<string> strArray = _CellViewModel.GetDisplayStringFromValue().Split(',').ToList();
                        strArray = strArray.FindAll(item => item != "" && item != " ");
                        if (strArray.Count > 0)
                        {
                            ItemText.Text = strArray.Last();
                            MultiTextLayout.Visibility = ViewStates.Visible;
                            CountLabel.Text = "+" + (strArray.Count - 1).ToString();
                            MultiTextLayout.ContentDescription = "lbl" + ItemText.Text;
                            // With one value the label would read "+0", so it is hidden. With no
                            // values the answer box stays visible to show the hint.
                            CountLabel.Visibility = strArray.Count > 1 ? ViewStates.Visible : ViewStates.Gone;
                            Answer.Visibility = ViewStates.Gone;
                        }
                        else
                        {
                            Answer.Visibility = ViewStates.Visible;
                        }

                        Icon.SetImageResource(Resource.Drawable.b_right_arrow);
                        Answer.ContentDescription = "lbl" + dataFields.FieldLabel;
                    }
                    break;
                // Pick lists are chosen, not typed. The input type is null, and a finger-up on the
                // answer reports the row through Answer_Touch. The down-arrow icon appears only
                // when the row is editable.
                case "DataFieldPickList":
                    Answer.Text = "";
                    Answer.Hint = StringExtensionClass.Localised(DisplayStrings.Common.Choose);
                    ShowMultiOptionView.Visibility = ViewStates.Visible;
                    Answer.Text = _CellViewModel.GetDisplayStringFromValue();
                    Answer.InputType = Android.Text.InputTypes.Null;
                    Answer.Hint = StringExtensionClass.Localised(DisplayStrings.Common.Select);
                    Answer.LayoutParameters.Width = LinearLayout.LayoutParams.MatchParent;
                    Answer.LayoutParameters.Height = LinearLayout.LayoutParams.MatchParent;
                    Answer.Touch += Answer_Touch;
                    if (editable)
                    {
                        Icon.SetImageResource(Resource.Drawable.b_down_arrow);
                    }
                    else
                    {
                        Icon.Visibility = ViewStates.Gone;
                    }
                    if (_CellViewModel.IsFieldConfidentail)
                    {
                        Answer.Text = "*****";
                    }
                    try
                    {
                        Icon.ContentDescription = "btn" + dataFields.FieldLabel;
                        Answer.ContentDescription = "lbl" + dataFields.FieldLabel;
                    }
                    catch (Exception)
                    {}
  
                    break;
                // Long text and HTML fields are 100 dp tall and show five to ten lines. They use a
                // multi-line text keyboard whose action is no longer Done.
                case "DataFieldLongString":
                case "DataFieldHtml":
                    Answer.SetSingleLine(false);
                    Answer.SetPadding(10, 10, 10, 10);
                    Answer.Gravity = GravityFlags.Top;
                    ShowMultiOptionView.Visibility = ViewStates.Gone;
                    Layout.LayoutParameters.Height = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 100, metrics);
                    Answer.ImeOptions = ImeAction.Unspecified;
                    Answer.SetLines(5);
                    Answer.SetMaxLines(10);
                    Answer.VerticalScrollBarEnabled = true;
                    Icon.SetImageResource(Resource.Drawable.b_description_icon);
                    Answer.ContentDescription = "lbl" + dataFields.FieldLabel;
                    Answer.Hint = StringExtensionClass.Localised(DisplayStrings.Common.TypeHere);
                    // The stored value is parsed as HTML in legacy mode when the compact-mode
                    // parse is not null, so markup shows as formatted text. Otherwise the raw
                    // string is used.
                    string s = _CellViewModel.GetDisplayStringFromValue().Length == 0 ? "" : _CellViewModel.GetDisplayStringFromValue();
                    if (AndroidX.Core.Text.HtmlCompat.FromHtml(s, HtmlCompat.FromHtmlModeCompact) != null)
                    {
                        Answer.SetText(AndroidX.Core.Text.HtmlCompat.FromHtml(s, HtmlCompat.FromHtmlModeLegacy), TextView.BufferType.Normal);
                    }
                    else
                    {
                        Answer.Text = s;
                    }
                    Answer.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextFlagMultiLine;
                    if (_CellViewModel.IsFieldConfidentail)
                    {
                        Answer.Text = "*****";
                    }
                    Answer.AfterTextChanged += Answer_AfterTextChanged;
                    Answer.LayoutParameters.Width = LinearLayout.LayoutParams.MatchParent;
                    Answer.LayoutParameters.Height = LinearLayout.LayoutParams.MatchParent;
                    break;
                // Unknown field types are display only: no icon, no chips, no options button and
                // no keyboard.
                default:
                    Icon.Visibility = ViewStates.Gone;
                    Answer.InputType = Android.Text.InputTypes.Null;
                    MultiTextLayout.Visibility = ViewStates.Gone;
                    ShowMultiOptionView.Visibility = ViewStates.Gone;
                    Answer.Hint = "";
                    break;
            }

            // Runs after the switch, so its header, text and read-only rules override anything set
            // per type.
            SetMandatoryData(dataFields, _CellViewModel, editable);
            if (dataFields.FieldType == DatafieldName.ScopeDescription)
            {
                Icon.Visibility = ViewStates.Gone;
            }
            // Rich text always wraps its content with at least five lines; IsEditable only decides
            // whether the box takes input and clicks. Because this runs after the switch, the
            // single-line setting chosen here is the one that stays.
            if (_CellViewModel.IsRichText())
            {
                if (_CellViewModel.IsEditable)
                {
                    Answer.Enabled = true;
                    Answer.Clickable = true;
                    Layout.LayoutParameters.Height = ViewGroup.LayoutParams.WrapContent;
                    Answer.SetMinLines(5);
                }
                else
                {
                    Answer.Enabled = false;
                    Answer.Clickable = false;
                    Layout.LayoutParameters.Height = ViewGroup.LayoutParams.WrapContent;
                    Answer.SetMinLines(5);
                }
                Answer.SetSingleLine(false);
            }
            else
            {
                Answer.SetSingleLine(true);
            }
            // On a create form the Sequence field starts blank with no hint, overriding the text
            // SetMandatoryData just wrote.
            if (dataFields.FieldName.Equals("Sequence") & iscreatefom)
            {
                Answer.Text = "";
                Answer.Hint = "";
            }
        }

        /// <summary>
        /// Empty hook for subclasses, attached only for the typed field types in SetData.
        /// </summary>
        protected virtual void Answer_AfterTextChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
        {
         
        }

        /// <summary>
        /// Reports the row only on finger-up, so one tap causes one Listener call rather than one
        /// per touch event.
        /// </summary>
        private void Answer_Touch(object sender, Android.Views.View.TouchEventArgs e)
        {
            if (e.Event.Action == MotionEventActions.Up)
                Listener(new ListAdapterClickEventArgs { View = ItemView, Position = AdapterPosition });
        }

        /// <summary>
        /// Sets the header and the final answer text. The label gets an asterisk in the mandatory
        /// colour only when the field is mandatory, the field is editable and the row is editable.
        /// For the label "Cause" the span covers characters 5 to 6, exactly the added asterisk.
        /// </summary>
        void SetMandatoryData(AuditDatafield fields, ActionFindingDetailTVCellViewModel CellViewModel, bool editable = true)
        {
            if (fields.IsMandatory && fields.IsEditable && editable)
            {
                Android.Text.SpannableString MandatoryData = new Android.Text.SpannableString(fields.FieldLabel + "*");
                MandatoryData.SetSpan(new Android.Text.Style.ForegroundColorSpan(Utility.Helper.GetColor(ItemView.Context, Resource.Color.mandatory_color)), fields.FieldLabel.Length, fields.FieldLabel.Length + 1, 0);
                HeaderText.SetText(MandatoryData, TextView.BufferType.Spannable);
            }
            else
            {
                // Fields that the definition marks as not editable or read-only lose their input
                // controls even when the row itself is editable.
                if (!fields.IsEditable || fields.ReadOnly)
                {
                    Icon.Visibility = ViewStates.Gone;
                    Answer.InputType = Android.Text.InputTypes.Null;
                    MultiTextLayout.Visibility = ViewStates.Gone;
                    ShowMultiOptionView.Visibility = ViewStates.Gone;
                }
                HeaderText.Text = fields.FieldLabel;
            }
            // Overwrites the text set by the switch. It is masked when confidential; otherwise it
            // is the display value, parsed as HTML the same way as for long text.
            if (_CellViewModel.IsFieldConfidentail)
            {
                if (Answer.Text != "*****")
                    Answer.Text = "*****";
            }
            else
            {
                var  s = _CellViewModel.GetDisplayStringFromValue().Length == 0 ? "" : _CellViewModel.GetDisplayStringFromValue();
                if (AndroidX.Core.Text.HtmlCompat.FromHtml(s, HtmlCompat.FromHtmlModeCompact) != null)
                {
                    Answer.SetText(AndroidX.Core.Text.HtmlCompat.FromHtml(s, HtmlCompat.FromHtmlModeLegacy), TextView.BufferType.Normal);
                }
                else
                {
                    Answer.Text = s;
                }
            }
            // A non-editable row greys the chip text and tints the chip with the list background
            // colour. It also hides the remove and options buttons and blocks typing.
            if (!editable)
            {
                Answer.Hint = "";
                int color = Resource.Color.list_background;
                //background color
                try
                {
                    ItemText.Typeface = Utility.Helper.SetNotoSansRegular();
                }
                catch (Exception)
                {
                    {}
                }
                ItemText.SetTextColor(Android.Content.Res.ColorStateList.ValueOf(new Color(ContextCompat.GetColor(context, Resource.Color.gray_color))));
                peopleLayout.BackgroundTintList = Android.Content.Res.ColorStateList.ValueOf(new Color(ContextCompat.GetColor(context, color)));
                RemoveItem.Visibility = ViewStates.Gone;
                Answer.InputType = Android.Text.InputTypes.Null;
                ShowMultiOptionView.Visibility = ViewStates.Gone;
            }
        }
    }
}
