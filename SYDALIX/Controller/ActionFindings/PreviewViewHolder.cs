/*
 * Binds one detail field of an action finding to a reusable list cell and reconfigures its widgets
 * to match that field's type string. SetDataFields stores the field model and its cell view model,
 * then SetData resets every widget property that any branch may change, because a recycled holder
 * still carries the previous field's state. SetData then switches on the field type to choose the
 * input mode, icon, hint and displayed value. SetMandatoryData runs last to set the header label,
 * either with a red asterisk or with read-only styling. Taps and attachment actions go to the
 * Action callbacks the owner assigns, which are given the holder's adapter position.
 */
using System;
using Android.Widget;
using Android.Views;
using SYDALIX.ReusableListAdapter;
using AlteRix;
using SYDALIX.Views;
using Android.Content;
using Android.Text;
using Android.Content.Res;
using SYDALIX.Utility;
using System.Linq;
using Android.Graphics;
using SYDALIX.Views.Incident;
using AndroidX.Core.Content;
using AndroidX.Core.Text;
using Android.Util;
using Android.Views.InputMethods;
using Android.Runtime;
using System.Collections.Generic;

namespace SYDALIX.Controller.ActionFindings
{
    internal class PreviewViewHolder : BaseViewHolder
    {
        /// <summary>
        /// Pixel value of 10 dp for the current display, filled in by CalculatePaddingInDp from the
        /// constructor.
        /// </summary>
        private int padding;

        /// <summary>
        /// Last editable flag passed to SetData; Choose_Click reads it to ignore taps on read-only
        /// cells.
        /// </summary>
        private bool edit = true;
        public DetailFieldsModel dataFields;
        protected ImageButton Icon, ClearDate;
        public EditText Answer;
        CheckBox TickBox;
        LinearLayout MultiText,peopleLayout;
        ImageButton RemoveItem;
        /// <summary>
        /// Original background tint of the people layout, saved at construction so SetData can
        /// restore it after the read-only styling in SetMandatoryData has replaced it.
        /// </summary>
        private ColorStateList peopleLayoutTint;
        public Button ShowMultiOptionView,choosefiles;
        AndroidX.RecyclerView.Widget.RecyclerView capRecyclerview;
        TextView HeaderText, CountLabel, ItemText;
        public RelativeLayout Layout;
        public RelativeLayout MultiTextLayout, Layout3;
        private SYDALIX.ReusableListAdapter.ListAdapter<DataFieldCAPAttachmentListItem, PeopleInvolvedViewHolder> SupportingAttachmentAdapter;

        /// <summary>
        /// Called by DeleteItem with the attachment, the inner list's click args and this cell's
        /// adapter position; it must be assigned before any attachment can be deleted, as it is
        /// invoked without a null check.
        /// </summary>
        public Action<DataFieldCAPAttachmentListItem, ListAdapterClickEventArgs,int> DeleteListener;
        /// <summary>
        /// Optional callback for taps on an attachment row; ItemTapped skips it when unset.
        /// </summary>
        public Action<DataFieldCAPAttachmentListItem,int> ItemViewListener;
        /// <summary>
        /// Receives the cell's own taps (icon, choose files) with this holder's adapter position.
        /// </summary>
        public Action<ListAdapterClickEventArgs> Listener;
        public Action<ListAdapterClickEventArgs> Listener2;
        public ActionFindingDetailTVCellViewModel _CellViewModel;
        public Action<BottomItem, int> ItemSelected;
        Context context;
        public AndroidX.RecyclerView.Widget.RecyclerView RecyclerView;
        public LinearLayout AnswerLayout;
        private AndroidX.RecyclerView.Widget.LinearLayoutManager ListLayoutManager;
        /// <summary>
        /// Looks up every widget once; ItemText, RemoveItem and peopleLayout are searched inside
        /// MultiText rather than the whole item view, so they belong to the selected-value chip.
        /// </summary>
        public PreviewViewHolder (View itemView,Action<ListAdapterClickEventArgs> clickListener,int position ) : base(itemView,clickListener, position)
        {
            //item is the view passed

            AnswerLayout = itemView.FindViewById<LinearLayout>(Resource.Id.tableViewCell_answerLayout);
            TickBox = itemView.FindViewById<CheckBox>(Resource.Id.checkbox);
            Layout = itemView.FindViewById<RelativeLayout>(Resource.Id.tableViewCell_layout);
            Layout3 = itemView.FindViewById<RelativeLayout>(Resource.Id.tableViewCell_layout3);
            MultiTextLayout = itemView.FindViewById<RelativeLayout>(Resource.Id.multiTextLayout);
            HeaderText = itemView.FindViewById<TextView>(Resource.Id.tableViewCell_headerLabel);
            MultiText = itemView.FindViewById<LinearLayout>(Resource.Id.multitextitem);
            ItemText = MultiText.FindViewById<TextView>(Resource.Id.multiTextItemLabel);
            TickBox = itemView.FindViewById<CheckBox>(Resource.Id.checkbox);
            ShowMultiOptionView = itemView.FindViewById<Button>(Resource.Id.showmulti);
            choosefiles = itemView.FindViewById<Button>(Resource.Id.choosefiles);
            capRecyclerview = itemView.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.caprecycler);
            RemoveItem = MultiText.FindViewById<ImageButton>(Resource.Id.removeEN);
            peopleLayout = MultiText.FindViewById<LinearLayout>(Resource.Id.peopleLayout);
            peopleLayoutTint = peopleLayout.BackgroundTintList;
            CountLabel = itemView.FindViewById<TextView>(Resource.Id.listActionFindCountLabel);
            Answer = itemView.FindViewById<EditText>(Resource.Id.tableViewCell_answer);
            ClearDate = itemView.FindViewById<ImageButton>(Resource.Id.ClearDate);
            Icon = itemView.FindViewById<ImageButton>(Resource.Id.tableViewCell_img);
            RecyclerView = itemView.FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.recyclerView);
            HeaderText.Text = DisplayStrings.Audit.Answer.Localised();
            // Icon taps are forwarded to Listener through Answer_Click, so the owner decides what
            // opens (picker, calendar, selection list) for each field type.
            Icon.Click += Answer_Click;
            TickBox.Click += TickBox_Click;
            // Removing the handler before adding it ensures ClearDate_Click is subscribed exactly
            // once.
            ClearDate.Click -= ClearDate_Click;
            ClearDate.Click += ClearDate_Click;
            RemoveItem.Click += RemoveItem_Click;
            ShowMultiOptionView.Clickable = false;
            choosefiles.Click += Choose_Click;
            Listener = clickListener;
            context = itemView.Context;
            AnswerLayout.Click += OnHideKeyBoard;
            CalculatePaddingInDp();
            // Done is the default keyboard action; the long-text branch of SetData changes it so
            // Return inserts a new line.
            Answer.ImeOptions = ImeAction.Done;
        }

        /// <summary>
        /// Extension point for subclasses; the base cell does nothing when the clear-date button is
        /// tapped.
        /// </summary>
        protected virtual void ClearDate_Click(object sender, EventArgs e) { }

        /// <summary>
        /// Hides the soft keyboard when the answer area is tapped; any exception is only written to
        /// the console, so a tap can never crash the list.
        /// </summary>
        public void OnHideKeyBoard(object sender, EventArgs e)
        {
            try
            {
                InputMethodManager inputManager = (InputMethodManager)context.GetSystemService(Context.InputMethodService);
                inputManager.HideSoftInputFromWindow(this.ItemView.WindowToken, HideSoftInputFlags.NotAlways);
            }
            catch (Exception ex)
            {
                System.Console.Write(ex);
            }
        }

        /// <summary>
        /// Extension point for removing the selected-value chip; empty in the base cell.
        /// </summary>
        protected virtual void RemoveItem_Click(object sender, System.EventArgs e)
        {
            
        }

        void Answer_Click(object sender, EventArgs e)
        {
            // AdapterPosition is read at tap time rather than from the constructor, so the
            // position stays correct after the holder is recycled or items move.
            Listener(new ListAdapterClickEventArgs { View = ItemView, Position = AdapterPosition });
        }

        void Choose_Click(object sender, EventArgs e)
        {
            // Non-editable cells swallow the choose-files tap instead of forwarding it.
            if (!edit)
                return;
            Listener(new ListAdapterClickEventArgs { View = ItemView, Position = AdapterPosition });
        }
        protected void TickBox_Click(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Extension point for the long-text icon, which SetData wires up only for long-string and
        /// HTML fields.
        /// </summary>
        protected virtual void Icon_Click(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Converts 10 dp to pixels using the default display's metrics; with a density of 2.0 the
        /// result is 20 px.
        /// </summary>
        public void CalculatePaddingInDp()
        {
            
            //Base on setting padding for different devices
            DisplayMetrics displayMetrics = new DisplayMetrics();
            // GetSystemService returns a Java object, so it is cast to IWindowManager before the
            // display metrics are read.
            ItemView.Context.GetSystemService("window").JavaCast<IWindowManager>().DefaultDisplay.GetMetrics(displayMetrics);
            this.padding = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 10, displayMetrics);
        }

        /// <summary>
        /// Entry point for binding. The "-" hint is only a fallback, because most branches of
        /// SetData overwrite it.
        /// </summary>
        public void SetDataFields(DetailFieldsModel Fields, ActionFindingDetailTVCellViewModel CellViewModel,bool editable = true)
        {
            dataFields = Fields;
            _CellViewModel = CellViewModel;
            Answer.Hint = "-";
            SetData(editable);
        }

        /// <summary>
        /// Every property set before the switch is a reset. Branches below hide, disable or restyle
        /// widgets, so without this block a recycled holder would keep the look of whatever field
        /// it showed last.
        /// </summary>
        void SetData(bool editable = true)
        {
            edit = editable;
            Answer.Visibility = ViewStates.Visible;
            Answer.Enabled = true;
            Answer.Clickable = true;
            ItemView.Clickable = true;
            ItemView.Enabled = true;
            ItemView.Alpha = 1f;
            RemoveItem.Visibility = ViewStates.Visible;
            // Restores the tint saved in the constructor, undoing the grey tint that the read-only
            // path of SetMandatoryData applies.
            peopleLayout.BackgroundTintList = peopleLayoutTint;
            // Cleared here; SetMandatoryData always sets the final label at the end of binding.
            HeaderText.Text = "";
            Answer.Focusable = true;
            Answer.SetCursorVisible(true);
            Answer.SetSingleLine(true);
            Answer.SetPadding(10, 0, 10, 0);
            choosefiles.Visibility = ViewStates.Gone;
            Icon.Visibility = ViewStates.Visible;
            TickBox.Visibility = ViewStates.Gone;
            Layout.Visibility = ViewStates.Visible;
            Answer.Gravity = GravityFlags.CenterVertical;
            Layout3.Visibility = ViewStates.Gone;
            DisplayMetrics displayMetrics = new DisplayMetrics();

            // Re-applied on every bind because the default branch removes the background.
            Layout.SetBackgroundResource(Resource.Drawable.cell_layout);
            ItemView.Context.GetSystemService("window").JavaCast<IWindowManager>().DefaultDisplay.GetMetrics(displayMetrics);
            // Standard cell height of 40 dp; at a density of 3.0 this is 120 px. The long-text
            // branch enlarges it to 100 dp.
            Layout.LayoutParameters.Height = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 40, displayMetrics);
            ShowMultiOptionView.Visibility = ViewStates.Visible;
            // Detached before the switch so rebinding never stacks duplicate handlers; only the
            // typed-text branches reattach it, after their programmatic text has been set.
            Answer.AfterTextChanged -= Answer_AfterTextChanged;
            MultiTextLayout.Visibility = ViewStates.Gone;
            Icon.ContentDescription = "";
            // The field type string selects the layout. Any unlisted type falls through to the
            // plain read-only display in the default branch.
            switch (dataFields.FieldType)
            {
                // Attachment fields swap the single-line answer row for the file chooser and a
                // vertical list of attachments.
                case "DataFieldCAPAttachment":
                    Layout3.Visibility = ViewStates.Visible;
                    choosefiles.Visibility = ViewStates.Visible;

                    capRecyclerview.Visibility = ViewStates.Visible;
                    Layout.Visibility = ViewStates.Gone;
                    Icon.Visibility = ViewStates.Gone;

                    // A null Value gives a null list here instead of throwing.
                    var dataFieldCAPAttachmentList = dataFields.Value?.CAPAttachmentList.ToList();
                   
                    SupportingAttachmentAdapter = new ListAdapter<DataFieldCAPAttachmentListItem, PeopleInvolvedViewHolder>(dataFieldCAPAttachmentList,
                                  (DataFieldCAPAttachmentListItem name, PeopleInvolvedViewHolder holder) =>
                                  {
                                      // On read-only fields each attachment row hides its Image
                                      // view; each row's tap is routed to ItemTapped and it shows
                                      // the attachment description.
                                      if (!dataFields.IsEditable || !editable)
                                      {
                                          holder.Image.Visibility = ViewStates.Gone;
                                      }
                                      holder.setData(name);
                                      holder.itemViewClick += ItemTapped;
                                      holder.Name.Text = name.Description;
                                  }, Resource.Layout.list_people_involved_viewholder, DeleteItem,false);
                    // A new layout manager and adapter are created on each bind, so the list
                    // always reflects the current field's attachments.
                    ListLayoutManager = new AndroidX.RecyclerView.Widget.LinearLayoutManager(RecyclerView.Context, AndroidX.RecyclerView.Widget.LinearLayoutManager.Vertical, false);
                    RecyclerView.SetLayoutManager(ListLayoutManager);
                    RecyclerView.SetAdapter(SupportingAttachmentAdapter);
                    RecyclerView.Visibility = ViewStates.Visible;

                    break;
                case "DataFieldDisplayState":
                case "DataFieldSequence":
                case "DataFieldString":
                case "DataFieldBoolean":
                case "DataFieldEmail":
                case "DataFieldDecimal":
                case "DataFieldInteger":
                case "ID":
                case "DataFieldTitle":
                case "DataFieldUnitOfMeasure":
                    // Plain typed fields hide the icon and the selection button, so the answer box
                    // is the only input.
                    Answer.InputType = InputTypes.ClassText;
                    Icon.Visibility = ViewStates.Gone;
                    ShowMultiOptionView.Visibility = ViewStates.Gone;
                    // Decimal and unit-of-measure fields get a numeric keyboard that allows a
                    // decimal point and a "0.00" hint; all others get a text keyboard.
                    if (dataFields.FieldType == "DataFieldDecimal" || dataFields.FieldType == "DataFieldUnitOfMeasure")
                    {
                        Answer.Hint = "0.00";
                        Answer.InputType = InputTypes.ClassNumber | InputTypes.NumberFlagDecimal;
                    }
                    else
                    {
                        Answer.InputType = InputTypes.ClassText;
                        Answer.Hint = DisplayStrings.Common.TypeHere.Localised();
                    }
                    Answer.Text = _CellViewModel.GetDisplayStringFromValue();
                    Answer.ContentDescription = "lbl" + DatafieldName.Title;
                    // Confidential values are masked after the real text is set. The change
                    // handler is attached only afterwards, so neither assignment reaches
                    // Answer_AfterTextChanged.
                    if (_CellViewModel.IsFieldConfidentail)
                    {
                        Answer.Text = "*****";
                    }
                    Answer.AfterTextChanged += Answer_AfterTextChanged;
                    // A value of -1 is MATCH_PARENT, so the answer box fills the cell in both
                    // directions.
                    Answer.LayoutParameters.Width = -1;
                    Answer.LayoutParameters.Height = -1;
                    break;
                case "Cause":
                case "DataFieldCategory":
                case "DataFieldOrganisationUnit":
                case "Private Group":
                case "DataFieldManagementSystemCategory":
                    // Selection fields take no typing: the input type is Null, and values are
                    // chosen through the icon, which forwards to Listener.
                    Answer.Text = "";
                    Answer.ClearComposingText();
                    Answer.InputType = InputTypes.Null;
                    ShowMultiOptionView.Visibility = ViewStates.Visible;
                    Answer.Hint = DisplayStrings.Common.Select.Localised();
                    // The display string is split on commas, and empty or single-space pieces are
                    // dropped. For example "A,,B" becomes ["A","B"], but "A, B" keeps " B" with
                    // its leading space.
                    List<string> valueList = _CellViewModel.GetDisplayStringFromValue().Split(',').ToList();
                    valueList = valueList.FindAll(item => item != "" && item != " ");
                    if (valueList.Count > 0)
                    {
                        // Only the last value is shown in the chip, and the others are summarised
                        // as a count: three values show the third with "+2". With one value the
                        // count label is hidden.
                        ItemText.Text = valueList.Last();
                        MultiTextLayout.Visibility = ViewStates.Visible;
                        CountLabel.Text = "+" + (valueList.Count - 1).ToString();
                        MultiTextLayout.ContentDescription = "lbl" + ItemText.Text;
                        CountLabel.Visibility = valueList.Count > 1 ? ViewStates.Visible : ViewStates.Gone;
                    }
                    else
                    {
                        MultiTextLayout.Visibility = ViewStates.Gone;
                        CountLabel.Visibility = ViewStates.Gone;
                        Answer.Hint = DisplayStrings.Common.Select.Localised();
                        Answer.Visibility = ViewStates.Visible;
                    }
                    Icon.SetImageResource(Resource.Drawable.add_plus_circle_icon);
                    Icon.ContentDescription = "btn" + DatafieldName.ManagementSystemCategories;
                    Answer.ContentDescription = "lbl" + DatafieldName.ManagementSystemCategories;

                    break;
                case "DataFieldDateTime":
                case "DataFieldDuration":
                    // Date and duration fields block the keyboard; the calendar icon drives the
                    // value change through Listener.
                    Answer.InputType = InputTypes.Null;
                    Answer.Hint = DisplayStrings.Common.Choose.Localised();
                    Icon.SetImageResource(Resource.Drawable.ic_calendar);
                    Answer.Text = _CellViewModel.GetDisplayStringFromValue();
                    if (!dataFields.IsEditable || !editable)
                    {
                        ShowMultiOptionView.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        ShowMultiOptionView.Visibility = ViewStates.Visible;
                    }
                    // The clear button appears only for optional fields that the view model marks
                    // editable and that already hold a value.
                    if (!_CellViewModel.IsMandatory && _CellViewModel.IsEditable && !(Answer.Text.Equals("")))
                    {
                        ClearDate.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        ClearDate.Visibility = ViewStates.Gone;
                    }
                    // A confidential date is masked only when the cell is read-only, and then the
                    // whole cell is disabled and dimmed to 40% opacity. Editable confidential
                    // dates show their real value.
                    if (_CellViewModel.IsFieldConfidentail)
                    {
                        if (!dataFields.IsEditable || !editable)
                        {
                            Answer.Text = "*****";
                            ClearDate.Visibility = ViewStates.Gone;
                            Icon.Visibility = ViewStates.Gone;
                            ItemView.Clickable = false;
                            ItemView.Enabled = false;
                            Answer.Clickable = false;
                            Answer.Enabled = false;
                            ItemView.Alpha = 0.4f;
                        }
                    }
                    // Building the accessibility descriptions is wrapped so a failure there cannot
                    // abort the rest of the bind.
                    try{
                        Icon.ContentDescription = "btn" + dataFields.FieldLabel;
                        Answer.ContentDescription = "lbl" + dataFields.FieldLabel;
                    }
                    catch(Exception){}
                    break;

                case "DataFieldLongString":
                case "DataFieldHtml":
                    // Long text and HTML become a multi-line box with top-aligned text, five
                    // visible lines growing to ten, and a 100 dp cell.
                    Answer.SetSingleLine(false);

                    Answer.SetPadding(10, 10, 10, 10);
                    Answer.Gravity = GravityFlags.Top;

                    //Hide multiple choice view in this case
                    ShowMultiOptionView.Visibility = ViewStates.Gone;

                    //Setting up multi-line display for long text or html text

                    //Setting height of the cell as 100dp
                    Layout.LayoutParameters.Height = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 100, displayMetrics);
                    //The Return on keyboard will create new line
                    Answer.ImeOptions = ImeAction.Unspecified;

                    //Setting of the multi-lines
                    Answer.SetLines(5);
                    Answer.SetMaxLines(10);
                    Answer.VerticalScrollBarEnabled = true;
                    Answer.OverScrollMode = OverScrollMode.Always;
                    Answer.ScrollBarStyle = ScrollbarStyles.InsideInset;
                    // Lets the text box scroll its own content instead of the surrounding list
                    // taking the drag.
                    Answer.SetOnTouchListener(new MyOnTouchListener());
                    Answer.LayoutParameters.Width = -1;
                    Answer.LayoutParameters.Height = -1;
                    Icon.SetImageResource(Resource.Drawable.drop_down_icon);
                    Icon.Click += Icon_Click;
                    Answer.Hint = DisplayStrings.Common.TypeHere.Localised();
                    var htmlString = _CellViewModel.GetDisplayStringFromValue().Length == 0 ? "" : _CellViewModel.GetDisplayStringFromValue();
                    // The value is parsed as HTML; when parsing gives a result, the formatted text
                    // is shown, otherwise the raw string is set.
                    if (HtmlCompat.FromHtml(htmlString, 63) != null)
                    {
                        Answer.SetText(HtmlCompat.FromHtml(htmlString, 0), TextView.BufferType.Normal);
                    }
                    else
                    {
                        Answer.Text = htmlString;
                    }
                    Answer.InputType = InputTypes.ClassText | InputTypes.TextFlagMultiLine;
                    if (_CellViewModel.IsFieldConfidentail)
                    {
                        Answer.Text = "*****";
                    }
                    // Reattached only after the text and any mask are set, so the handler sees
                    // user edits only.
                    Answer.AfterTextChanged += Answer_AfterTextChanged;
                    try
                    {
                        Icon.ContentDescription = "btn" + dataFields.FieldLabel;
                        Answer.ContentDescription = "lbl" + dataFields.FieldLabel;
                        HeaderText.ContentDescription = "lbl" + dataFields.FieldLabel;
                    }
                    catch (Exception) { }
                    // The drop-down icon is shown only when both the field and this bind allow
                    // editing.
                    if (!dataFields.IsEditable || !editable)
                    {
                        
                        Icon.Visibility = ViewStates.Gone;
                        
                    }
                    else
                    {
                        
                        Icon.Visibility = ViewStates.Visible;
                        
                    }


                    break;
                // Pick lists block typing and show the value chosen elsewhere; the add icon and
                // selection button appear only when editable.
                case "DataFieldPickList":
                    Answer.Text = "";
                    Answer.Hint = DisplayStrings.Common.Choose.Localised();
                    Answer.Text = _CellViewModel.GetDisplayStringFromValue();
                    Answer.InputType = InputTypes.Null;

                    if (!dataFields.IsEditable || !editable)
                    {
                        ShowMultiOptionView.Visibility = ViewStates.Gone;
                        Icon.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        ShowMultiOptionView.Visibility = ViewStates.Visible;
                        Icon.Visibility = ViewStates.Visible;
                        Icon.SetImageResource(Resource.Drawable.grey_add_icon);
                    }
                    try
                    {
                        Icon.ContentDescription = "btn" + dataFields.FieldLabel;
                        Answer.ContentDescription = "lbl" + dataFields.FieldLabel;
                    }
                    catch (Exception) { }
                    if (_CellViewModel.IsFieldConfidentail)
                    {
                        Answer.Text = "*****";
                    }
                    break;
                // Unknown types show the display value as static text, with no background, icon or
                // input.
                default:
                    Layout.SetBackgroundResource(0);
                    Icon.Visibility = ViewStates.Gone;
                    Answer.InputType = InputTypes.Null;
                    MultiTextLayout.Visibility = ViewStates.Gone;

                    ShowMultiOptionView.Visibility = ViewStates.Gone;
                    Answer.Hint = "";
                    Answer.Text = _CellViewModel.GetDisplayStringFromValue();
                    break;
            }
            // Runs after the switch so its label and read-only styling override anything the
            // branches set.
            SetMandatoryData(dataFields, _CellViewModel, editable);
            // Scope description never shows an icon, whatever its type branch chose.
            if (dataFields.FieldType == DatafieldName.ScopeDescription)
            {
                Icon.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Passes the tapped attachment and its row position on to the owner.
        /// </summary>
        private void ItemTapped(DataFieldCAPAttachmentListItem DataFieldCAPAttachmentListItem, int position)
        {
            ItemViewListener?.Invoke( DataFieldCAPAttachmentListItem,  position);
        }

        /// <summary>
        /// The owner gets both the inner row position (args.Position) and this cell's position in
        /// the outer list. The inner row is then refreshed in place.
        /// </summary>
        public void DeleteItem(DataFieldCAPAttachmentListItem DataFieldCAPAttachmentListItem, ListAdapterClickEventArgs args)
        {
            DeleteListener(DataFieldCAPAttachmentListItem,args, AdapterPosition);
            SupportingAttachmentAdapter.NotifyItemChanged(args.Position);
        }

        void Choosefiles_Click(object sender, EventArgs e)
        {

        }

        protected virtual void Answer_AfterTextChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
        {

        }

        /// <summary>
        /// Mandatory editable fields get their label plus a red "*" and return early, so none of
        /// the read-only styling below applies to them. For the label "Title", the text is "Title*"
        /// and the span colours index 5 to 6, which covers just the asterisk.
        /// </summary>
        private void SetMandatoryData(DetailFieldsModel fields, ActionFindingDetailTVCellViewModel CellViewModel,bool editable = true)
        {
            if (fields.IsMandatory && fields.IsEditable && editable)
            {
                var spannable = new Android.Text.SpannableString(fields.FieldLabel + "*");
                spannable.SetSpan(new Android.Text.Style.ForegroundColorSpan(Helper.GetColor(ItemView.Context, Resource.Color.WarningRed)),
                                  fields.FieldLabel.Length, fields.FieldLabel.Length + 1,
                                  0);
                HeaderText.SetText(spannable, TextView.BufferType.Spannable);
                return;
            }
            // A field that is read-only, or non-editable in either the model or this bind, greys
            // the chip, hides its remove button and stops the answer box from taking keystrokes or
            // focus.
            if (!fields.IsEditable || fields.ReadOnly || !editable)
            {
                Answer.Hint = "";
                ShowMultiOptionView.Visibility = ViewStates.Gone;
                Answer.Hint = "";
                var color = Resource.Color.backgroundGrey;
                
                try
                {
                    ItemText.Typeface = Helper.SetNotoSansRegular();
                }
                catch (Exception) { }
                ItemText.SetTextColor(global::Android.Content.Res.ColorStateList.ValueOf(new Color(ContextCompat.GetColor(context, Resource.Color.textgrey))));
                peopleLayout.BackgroundTintList = global::Android.Content.Res.ColorStateList.ValueOf(new global::Android.Graphics.Color(ContextCompat.GetColor(context, color)));
                RemoveItem.Visibility = ViewStates.Gone;
                ShowMultiOptionView.Visibility = ViewStates.Gone;
                Answer.KeyListener = null;
                Answer.Focusable = false;
                Answer.SetCursorVisible(false);
            }
            // Non-mandatory or read-only fields show the plain label without an asterisk.
            HeaderText.Text = fields.FieldLabel;
            Answer.ContentDescription = "lbl" + fields.FieldLabel;
        }

        /// <summary>
        /// Attached to multi-line answers so drags scroll the text rather than the surrounding
        /// list.
        /// </summary>
        public class MyOnTouchListener : Java.Lang.Object, View.IOnTouchListener
		{
			public bool OnTouch(View v, MotionEvent e)
			{
				// Asks the parent chain not to intercept this gesture. Returning false leaves the
				// event to the text box's own handling, so cursor placement and scrolling still
				// work.
				v.Parent.RequestDisallowInterceptTouchEvent(true);
				return false;
			}
		}
    }
}
