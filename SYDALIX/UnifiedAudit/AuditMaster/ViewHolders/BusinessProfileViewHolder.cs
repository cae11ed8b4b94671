/*
 * Binds one business-profile audit question to a reused list row. It shows only the input section
 * that fits the field's FieldType: an option list, a certification or outsourcing list with
 * attachments, a consolidated percentage, a date, a number or free text. When the question is
 * hidden, it collapses the row to zero height. The owner calls SetContext with the activity, then
 * SetData with the view model on each bind; SetData reads the field at AdapterPosition and drives
 * the Set* helpers. Text edits flow back to the view model through TextChanged handlers, while
 * option and attachment taps update Realm objects and are forwarded to the constructor's click
 * listener.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using AndroidX.RecyclerView.Widget;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using SYDALIX;
using SYDALIX.ReusableListAdapter;
using SYDALIX.UnifiedAudit.UnifiedAuditCategory;
using SYDALIX.Utility;
using SYDALIX.Views.Audit;
using AlteRix;
using Realms;
using System;
using System.Collections.Generic;
using System.Linq;
using Java.Util;
using static Android.Widget.AdapterView;

namespace SYDALIX.UnifiedAudit.AuditMaster.ViewHolders
{
    /// <summary>
    /// The holder is reused for different rows, so SetData sets visibility for each section a field
    /// type uses on every bind, and the hidden branches switch off the sections that type can show.
    /// </summary>
    public class BusinessProfileViewHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// Host activity passed to SetContext; DateClick shows its picker through this activity's
        /// FragmentManager, and OnHideKeyBoard reads the input service and focused window from it.
        /// </summary>
        private Activity activity;
        private View singleResponseView, dateLayout, noteLayout, numericLayout, addAttachLayout, freeTextLayout, companyDetailsAttachment, consolidateLayout, viewOne;
        private TextView label_tv, attach_tv, add_button_tv, consolidteTitle, noteTitleTV;
        private AuditDatafield item;
        private RecyclerView singleResponseRecycler;
        private RecyclerView.LayoutManager recyclerviewManager;
        private EditText edit_tv, consolidateNumericEdit, date_edit_tv, numerc_edit_tv;
        private Action<ListAdapterClickEventArgs> clickListener;
        /// <summary>
        /// View model the bound field came from; every value typed into a text box is written
        /// through it, addressed by this row's AdapterPosition.
        /// </summary>
        private BusinessProfileViewModel BusinessProfileViewModel;
        /// <summary>
        /// Field bound by the last SetData call. Each TextChanged handler returns early while it is
        /// null, so text set before the first bind is not written anywhere.
        /// </summary>
        private AuditDatafield auditDatafield;
        private RecyclerView attchmentRecyclerView;
        private ImageView dateIcon;
        DateTime _selectedDate;
        /// <summary>
        /// Dialog fragment that opens a date picker preset to today and hands the chosen date to
        /// the callback given to its constructor.
        /// </summary>
        public class DatePickerFragment : DialogFragment, DatePickerDialog.IOnDateSetListener
        {
            public static readonly string TAG = "X:" + typeof(DatePickerFragment).Name.ToUpper();
            Action<DateTime> _dateSelectedHandler = delegate { };

            public DatePickerFragment(Action<DateTime> onDateSelected)
            {
                _dateSelectedHandler = onDateSelected;
            }

            /// <summary>
            /// Android's DatePickerDialog counts months from 0, so today's month is lowered by one:
            /// in March DateTime.Month is 3 and the picker receives 2.
            /// </summary>
            public override Dialog OnCreateDialog(Bundle savedInstanceState)
            {
                DateTime currently = DateTime.Now;
                DatePickerDialog dialog = new DatePickerDialog(Activity,
                                                               this,
                                                               currently.Year,
                                                               currently.Month - 1,
                                                               currently.Day);
                return dialog;
            }

            /// <summary>
            /// Reverses the zero-based month from the picker: monthOfYear 0 becomes DateTime month
            /// 1, and 11 becomes 12.
            /// </summary>
            public void OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth)
            {
                DateTime selectedDate = new DateTime(year, monthOfYear + 1, dayOfMonth);
                _dateSelectedHandler(selectedDate);
            }
        }
       

        /// <summary>
        /// Looks up every section's views once and attaches their handlers for the holder's whole
        /// life. Each handler checks the bound field's type before writing, so edits are stored
        /// only for the section that matches the row's current question.
        /// </summary>
        public BusinessProfileViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, int position) : base(itemView)
        {
            freeTextLayout = itemView.FindViewById(Resource.Id.free_text_layout);
            singleResponseView = itemView.FindViewById(Resource.Id.single_response_layout);
            dateLayout = itemView.FindViewById(Resource.Id.date_layout);
            numericLayout = itemView.FindViewById(Resource.Id.numeric_layout);
            addAttachLayout = itemView.FindViewById(Resource.Id.layout_attach);
            companyDetailsAttachment = itemView.FindViewById(Resource.Id.company_details_attachment_layout);
            consolidateLayout = itemView.FindViewById(Resource.Id.consolidateLayout);
            noteLayout = itemView.FindViewById(Resource.Id.noteLayout);
            viewOne = itemView.FindViewById(Resource.Id.viewOne);
            noteTitleTV = noteLayout.FindViewById<TextView>(Resource.Id.note_tv);
            label_tv = singleResponseView.FindViewById<TextView>(Resource.Id.labeL_tv);
            attach_tv = addAttachLayout.FindViewById<TextView>(Resource.Id.attach_temporary);
            add_button_tv = addAttachLayout.FindViewById<TextView>(Resource.Id.add_more_button);
            singleResponseRecycler = (RecyclerView)singleResponseView.FindViewById(Resource.Id.single_response_recycler);
            edit_tv = singleResponseView.FindViewById<EditText>(Resource.Id.free_text);
            // edit_tv is looked up inside singleResponseView, while freeTextLayout is the view
            // that SetEditVisibity shows or hides.
            edit_tv.TextChanged += FreeTextChanged;
            date_edit_tv = dateLayout.FindViewById<EditText>(Resource.Id.date_edit_text);
            date_edit_tv.TextChanged += DateChanged;
            dateIcon = dateLayout.FindViewById<ImageView>(Resource.Id.date_icon);
            dateIcon.Click += DateClick;
            numerc_edit_tv = numericLayout.FindViewById<EditText>(Resource.Id.numeric_edit_text);
            numerc_edit_tv.TextChanged += NumericTextChange;

            consolidteTitle = consolidateLayout.FindViewById<TextView>(Resource.Id.consolidte_title);
            // This box shares its resource id with the numeric box but is found under
            // consolidateLayout, so the two are separate views with separate handlers.
            consolidateNumericEdit = consolidateLayout.FindViewById<EditText>(Resource.Id.numeric_edit_text);
            consolidateNumericEdit.TextChanged += ConsolidateValueChange;
            attchmentRecyclerView = (RecyclerView)addAttachLayout.FindViewById(Resource.Id.recycler_attach);
            InitRecyclerView(itemView);
            this.clickListener = clickListener;
            singleResponseView.Click += OnHideKeyBoard;
            // The add button reports an EditAction of ShowQuestion for this row. AdapterPosition
            // is read at click time, so the report follows the row's current place in the list.
            add_button_tv.Click += (sender, e) => 
            {
                clickListener(new ListAdapterClickEventArgs
                {
                    View = add_button_tv,
                    Position = AdapterPosition,
                    action = new EditAction { action = AttachmentType.ShowQuestion }
                });
            };
        }
        /// <summary>
        /// Lays out the attachment list vertically. HasFixedSize tells RecyclerView that adapter
        /// changes do not alter the list view's own size.
        /// </summary>
        void InitRecyclerView(View itemView)
        {
            attchmentRecyclerView.HasFixedSize = true;
            RecyclerView.LayoutManager linearLayoutCertificate = new LinearLayoutManager(itemView.Context);
            attchmentRecyclerView.SetLayoutManager(linearLayoutCertificate);

        }
        /// <summary>
        /// Hides the soft keyboard when the option section is tapped. Any exception is caught and
        /// ignored, for example when no view has focus or activity has not been set.
        /// </summary>
        public void OnHideKeyBoard(object sender, EventArgs e)
        {
            try
            {
                InputMethodManager inputManager = (InputMethodManager)activity.GetSystemService(Android.Content.Context.InputMethodService);
                inputManager.HideSoftInputFromWindow(activity.CurrentFocus.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.NotAlways);
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// The picked date is written into date_edit_tv as yyyy/MM/dd. That text change fires
        /// DateChanged, which stores the string in the view model. The picker needs SetContext to
        /// have run first.
        /// </summary>
        void DateClick(object seder, EventArgs args)
        {

            DatePickerFragment frag = new DatePickerFragment(delegate (DateTime time)
            {
                var dateFormatter = "yyyy/MM/dd";
                string formatedDateTime = time.ToString(dateFormatter);
                date_edit_tv.Text = formatedDateTime;
            });
            frag.Show(activity.FragmentManager, DatePickerFragment.TAG);
        }
        /// <summary>
        /// Stores the numeric box as an int: non-empty text goes through int.Parse and empty text
        /// is stored as 0. For example, "2019" writes 2019 and "" writes 0. Text that int.Parse
        /// rejects, such as a value beyond int range, throws; the catch drops that edit and the
        /// stored value is left as it was.
        /// </summary>
        protected void NumericTextChange(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (auditDatafield == null) return;
                if (auditDatafield.FieldType == "Numeric")
                {
                    if (numerc_edit_tv.Text != null && numerc_edit_tv.Text != "")
                    {
                        // For YearEstablished, a four-character length filter is set again on
                        // every change, so later typing stops at four digits, e.g. 1998.
                        if (auditDatafield.FieldName.Equals("YearEstablished"))
                        {
                            numerc_edit_tv.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(4) });
                            BusinessProfileViewModel.UpateNumericValue(AdapterPosition, int.Parse(numerc_edit_tv.Text));
                        }
                        else
                        {
                            BusinessProfileViewModel.UpateNumericValue(AdapterPosition, int.Parse(numerc_edit_tv.Text));
                        }
                        
                    }
                    if (numerc_edit_tv.Text == "")
                    {
                        BusinessProfileViewModel.UpateNumericValue(AdapterPosition, 0);


                    }

                }
            }
            catch (Exception ex)
            {


            }
        }
        /// <summary>
        /// Passes the box text unchanged to UpdateValuesForDateField with an empty completion
        /// callback. SetDateValue detaches this handler before clearing the box, so clearing writes
        /// nothing.
        /// </summary>
        protected void DateChanged(object sender, TextChangedEventArgs e)
        {
            if (auditDatafield == null) return;
            if (auditDatafield.FieldType == "DataFieldDateTime")
            {
                BusinessProfileViewModel.UpdateValuesForDateField(AdapterPosition, date_edit_tv.Text, () => { });
            }
        }
        /// <summary>
        /// Writes the whole current text on every change, not only the characters that changed.
        /// </summary>
        protected void FreeTextChanged(object sender, TextChangedEventArgs e)
        {
            if (auditDatafield == null) return;
            if (auditDatafield.FieldType == "Free Text")
            {
                BusinessProfileViewModel.UpdateDescriptionValue(AdapterPosition, edit_tv.Text);
            }
        }
        /// <summary>
        /// Passes the raw text to the view model. The InputFilterMinMax that SetConsolidate sets on
        /// the box bounds what can be typed.
        /// </summary>
        protected void ConsolidateValueChange(object sender, TextChangedEventArgs e)
        {
            if (auditDatafield == null) return;
            if (auditDatafield.FieldType == "Consolidated")
            {

                BusinessProfileViewModel.UpdateValuesForConsolidate(AdapterPosition, consolidateNumericEdit.Text);
            }
        }

        /// <summary>
        /// Call this before binding: singleResponseRecycler needs this layout manager to lay out
        /// the option list that SetList attaches, and the date picker and keyboard code both use
        /// the stored activity.
        /// </summary>
        public void SetContext(Activity activity)
        {
            this.activity = activity;
            recyclerviewManager = new LinearLayoutManager(activity);
            singleResponseRecycler.SetLayoutManager(recyclerviewManager);
        }
        /// <summary>
        /// Stores the view model, fetches the field at AdapterPosition, then configures sections by
        /// FieldType. A field type not named in the switch changes no views, so the row keeps
        /// whatever the previous bind showed.
        /// </summary>
        public void SetData(BusinessProfileViewModel businessProfileViewModel)
        {
            BusinessProfileViewModel = businessProfileViewModel;
            auditDatafield = businessProfileViewModel.GetAuditDatafield(AdapterPosition);
            switch (auditDatafield.FieldType)
            {
                case "Single Response":
                    // A visible single-response question shows its label, its option list
                    // (SetReadOnly builds it through SetList) and its attachment section; the
                    // date, numeric, free-text, consolidated and note sections are hidden.
                    if (auditDatafield.ShowQuestion)
                    {
                        SetAttachMent(true);
                        SetLable(auditDatafield.IsMandatory, (bool)auditDatafield.ReadOnly);
                        SetReadOnly((bool)auditDatafield.ReadOnly);
                        SetEditVisibity(false);
                        SetDateVisibity(false);
                        SetNumericVisibility(false);
                        SetListVisibility(true);
                        SetConsolidate(false);
                        SetNoteLayout(false);
                        SetViews(true);
                        SetLableVisible(true);
                        ItemView.LayoutParameters.Height = ViewGroup.LayoutParams.WrapContent;
                    }
                    else
                    {
                        SetViews(false);                        
                        SetLableVisible(false);
                        SetListVisibility(false);
                        SetNoteLayout(false);
                        // Height 0 keeps the hidden question in the adapter but gives it no space
                        // on screen. The visible branches set WrapContent, which restores the
                        // height when this holder is reused for a shown question.
                        ItemView.LayoutParameters.Height = 0;
                    }
                    break;
                case "Certification":
                    if (auditDatafield.ShowQuestion)
                    {
                        SetAttachMent(true);
                        SetLable(auditDatafield.IsMandatory, (bool)auditDatafield.ReadOnly);
                        SetReadOnly((bool)auditDatafield.ReadOnly);
                        SetEditVisibity(false);
                        SetDateVisibity(false);
                        SetNumericVisibility(false);
                        SetListVisibility(true);
                        SetConsolidate(false);
                        // The bypass note appears only when certifications are selected, an
                        // action-required option exists, and that option is either default or the
                        // stored answer. It then shows if any selected certification has
                        // CanBypassAudit. Example: with certifications A (false) and B (true) and
                        // the action-required option selected, the note is shown.
                        if (auditDatafield.SelectedCertifications != null && auditDatafield.SelectedCertifications.Count > 0)
                        {
                            // Find returns the first option with ActionRequired, or null when none
                            // has it.
                            AuditOptions auditOptions = auditDatafield.Options.ToList().Find(x => x.ActionRequired);
                            if (auditOptions != null && (auditOptions.IsDefault || ((AuditDatafieldValues)auditDatafield.Value).ValueInt == auditOptions.Id))
                            {
                                SetNoteLayout(auditDatafield.SelectedCertifications.Any(x => x.CanBypassAudit));
                            }
                            else {
                                SetNoteLayout(false);
                            }
                        }
                        else
                        {
                            SetNoteLayout(false);
                        }
                        SetViews(true);
                        SetLableVisible(true);
                        ItemView.LayoutParameters.Height = ViewGroup.LayoutParams.WrapContent;
                    }
                    else
                    {
                        SetViews(false);                        
                        SetLableVisible(false);
                        SetListVisibility(false);
                        SetAttachMent(false);
                        SetNoteLayout(false);
                        ItemView.LayoutParameters.Height = 0;
                    }
                    break;
                // A consolidated question shows its option list but no attachments.
                // SetConsolidate(true) reveals the percentage box only when the selected option
                // requires action.
                case "Consolidated":
                    if (auditDatafield.ShowQuestion)
                    {
                        SetAttachMent(false);
                        SetLable(((AuditDatafield)auditDatafield).IsMandatory, (bool)((AuditDatafield)auditDatafield).ReadOnly);
                        SetReadOnly((bool)((AuditDatafield)auditDatafield).ReadOnly);
                        SetEditVisibity(false);
                        SetDateVisibity(false);
                        SetNumericVisibility(false);
                        SetListVisibility(true);
                        SetConsolidate(true);
                        SetNoteLayout(false);
                        SetViews(true);
                        SetLableVisible(true);
                        ItemView.LayoutParameters.Height = ViewGroup.LayoutParams.WrapContent;
                    }
                    else
                    {
                        SetViews(false);                        
                        SetLableVisible(false);
                        SetListVisibility(false);
                        SetConsolidate(false);
                        SetNoteLayout(false);
                        ItemView.LayoutParameters.Height = 0;
                    }
                    break;
                // An outsourcing question is laid out like a certification question but never
                // shows the bypass note. Its attachment list may hold selected external companies.
                case "OutsourceServices":
                    if (auditDatafield.ShowQuestion)
                    {
                        SetAttachMent(true);
                        SetLable(((AuditDatafield)auditDatafield).IsMandatory, (bool)((AuditDatafield)auditDatafield).ReadOnly);
                        SetReadOnly((bool)((AuditDatafield)auditDatafield).ReadOnly);
                        SetEditVisibity(false);
                        SetDateVisibity(false);
                        SetNumericVisibility(false);
                        SetListVisibility(true);
                        SetConsolidate(false);
                        SetNoteLayout(false);
                        SetViews(true);
                        SetLableVisible(true);
                        ItemView.LayoutParameters.Height = ViewGroup.LayoutParams.WrapContent;
                    }
                    else
                    {
                        SetViews(false);                        
                        SetLableVisible(false);
                        SetListVisibility(false);
                        SetAttachMent(false);
                        SetNoteLayout(false);
                        ItemView.LayoutParameters.Height = 0;
                    }
                    break;
                // SetDateValue fills the box before it is made visible. Focusability comes from
                // SetReadOnly.
                case "DataFieldDateTime":
                    if (auditDatafield.ShowQuestion)
                    {
                        SetAttachMent(false);
                        SetLable(((AuditDatafield)auditDatafield).IsMandatory, (bool)((AuditDatafield)auditDatafield).ReadOnly);
                        SetReadOnly((bool)((AuditDatafield)auditDatafield).ReadOnly);
                        SetEditVisibity(false);
                        SetNumericVisibility(false);
                        SetListVisibility(false);
                        SetConsolidate(false);
                        SetNoteLayout(false);
                        SetViews(true);
                        SetLableVisible(true);
                        SetDateValue();
                        SetDateVisibity(true);
                        ItemView.LayoutParameters.Height = ViewGroup.LayoutParams.WrapContent;
                    }
                    else
                    {
                        SetViews(false);                        
                        SetLableVisible(false);
                        SetDateVisibity(false);
                        SetNoteLayout(false);
                        ItemView.LayoutParameters.Height = 0;
                    }
                    break;
                // SetNumericValue fills the box from the stored integer before the numeric section
                // is shown.
                case "Numeric":
                    if (auditDatafield.ShowQuestion)
                    {
                        SetAttachMent(false);
                        SetLable(auditDatafield.IsMandatory, (bool)auditDatafield.ReadOnly);
                        SetReadOnly((bool)auditDatafield.ReadOnly);
                        SetEditVisibity(false);
                        SetListVisibility(false);
                        SetDateVisibity(false);
                        SetNumericValue();
                        SetNumericVisibility(true);
                        SetConsolidate(false);
                        SetNoteLayout(false);
                        SetViews(true);
                        SetLableVisible(true);
                        ItemView.LayoutParameters.Height = ViewGroup.LayoutParams.WrapContent;
                    }
                    else
                    {
                        SetViews(false);                        
                        SetLableVisible(false);
                        SetNumericVisibility(false);
                        SetNoteLayout(false);
                        ItemView.LayoutParameters.Height = 0;
                    }
                    break;
                // SetFreeTextValue fills the text, the hint and any length limit before the
                // free-text section is shown.
                case "Free Text":
                    if (auditDatafield.ShowQuestion)
                    {
                        SetAttachMent(false);
                        SetLable(((AuditDatafield)auditDatafield).IsMandatory, (bool)((AuditDatafield)auditDatafield).ReadOnly);
                        SetReadOnly((bool)((AuditDatafield)auditDatafield).ReadOnly);
                        SetListVisibility(false);
                        SetDateVisibity(false);
                        SetNumericVisibility(false);
                        SetFreeTextValue();
                        SetEditVisibity(true);
                        SetConsolidate(false);
                        SetNoteLayout(false);
                        SetViews(true);
                        SetLableVisible(true);
                        ItemView.LayoutParameters.Height = ViewGroup.LayoutParams.WrapContent;

                    }
                    else
                    {
                        SetViews(false);
                        
                        SetLableVisible(false);
                        SetEditVisibity(false);
                        SetNoteLayout(false);
                        ItemView.LayoutParameters.Height = 0;
                    }
                    break;
            }
        }
        public void SetViews(bool IsVisible)
        {
            viewOne.Visibility = IsVisible ? ViewStates.Visible : ViewStates.Gone;
        }
        public void SetLableVisible(bool IsVisible)
        {
            label_tv.Visibility = IsVisible ? ViewStates.Visible : ViewStates.Gone;
        }
        /// <summary>
        /// The note text is reloaded from the localised strings on every call, whether the note is
        /// shown or hidden.
        /// </summary>
        public void SetNoteLayout(bool IsVisible)
        {
            noteTitleTV.Text = DisplayStrings.Audit.BypassCertificateNote.Localised();
            noteLayout.Visibility = IsVisible ? ViewStates.Visible : ViewStates.Gone;
        }
        /// <summary>
        /// A stored ValueStr is parsed with DateTime.Parse and shown as yyyy/MM/dd. Setting the
        /// text fires DateChanged, so the reformatted string is written back. When there is no
        /// value, the handler is detached while the box is cleared, so no empty date is stored.
        /// </summary>
        public void SetDateValue()
        {
            if (auditDatafield != null && auditDatafield.Value != null)
            {
                var dateFormatter = "yyyy/MM/dd";
                date_edit_tv.Hint = auditDatafield.PlaceHolder;
                if (!string.IsNullOrEmpty(((AuditDatafieldValues)auditDatafield.Value).ValueStr))
                    date_edit_tv.Text = DateTime.Parse(((AuditDatafieldValues)auditDatafield.Value).ValueStr).ToString(dateFormatter);
                else
                {
                    date_edit_tv.TextChanged -= DateChanged;
                    date_edit_tv.Text = "";
                    date_edit_tv.TextChanged += DateChanged;
                }
            }
            else
            {
                date_edit_tv.TextChanged -= DateChanged;
                date_edit_tv.Text = "";
                date_edit_tv.TextChanged += DateChanged;
            }
        }
        /// <summary>
        /// Setting the text fires NumericTextChange, which writes the same integer back to the view
        /// model. When Value is null the text is left untouched.
        /// </summary>
        public void SetNumericValue()
        {
            numerc_edit_tv.Hint = auditDatafield.PlaceHolder;
            if (auditDatafield != null && auditDatafield.Value != null)
            {
                numerc_edit_tv.Text = ((AuditDatafieldValues)(auditDatafield?.Value)).ValueInt.ToString();
            }
        }
        /// <summary>
        /// The MaximumCharLimit filter is applied only when a value exists and a limit is set.
        /// Setting the text fires FreeTextChanged, which writes the same string back.
        /// </summary>
        public void SetFreeTextValue()
        {
            if (auditDatafield != null)
            {
                edit_tv.Hint = auditDatafield.PlaceHolder;
                if (auditDatafield.Value != null)
                {
                    edit_tv.Text = ((AuditDatafieldValues)(auditDatafield?.Value)).ValueStr;
                    if (auditDatafield.MaximumCharLimit != null)
                    {
                        edit_tv.SetFilters(new IInputFilter[] { new InputFilterLengthFilter((int)auditDatafield.MaximumCharLimit) });
                    }
                }
                else
                {
                    edit_tv.Text = "";
                }
            }
        }
        /// <summary>
        /// Shows the percentage box only when the stored answer's option has ActionRequired. It
        /// fills the title, hint and text from ConsolidatedForm and SelectedPercentageOfTime;
        /// setting that text fires ConsolidateValueChange.
        /// </summary>
        public void SetConsolidate(bool IsVisible)
        {
            if (IsVisible)
            {
                if (auditDatafield.Value != null && auditDatafield.Options.Any(x => x.Id == ((AuditDatafieldValues)auditDatafield.Value).ValueInt && x.ActionRequired))
                {
                    consolidateLayout.Visibility = ViewStates.Visible;
                    if (auditDatafield.IsMandatory)
                    {
                        consolidteTitle.Text = auditDatafield.ConsolidatedForm.Field.DisplayName;
                        // A mandatory title gets " *" with the star coloured by a span over its
                        // last character. For example, "Hours" becomes "Hours *", length 7, and
                        // the span covers index 6 to 7.
                        consolidteTitle.Text = consolidteTitle.Text + " " + "*";

                        var mystring = consolidteTitle.Text;
                        var mySpannableString = new SpannableString(mystring);
                        var foregroundColorSpan = new ForegroundColorSpan(Android.Graphics.Color.ParseColor("#FF2B1F"));
                        mySpannableString.SetSpan(foregroundColorSpan, mystring.Length - 1, mystring.Length, SpanTypes.ExclusiveExclusive);
                        consolidteTitle.SetText(mySpannableString, TextView.BufferType.Spannable);
                    }
                    else
                    {
                        consolidteTitle.Text = auditDatafield.ConsolidatedForm.Field.DisplayName;
                    }
                    consolidateNumericEdit.Hint = auditDatafield.ConsolidatedForm.Field.PlaceHolder;
                    consolidateNumericEdit.Text = auditDatafield.SelectedPercentageOfTime;
                    // Input is bounded by an InputFilterMinMax built from the form field's Range,
                    // and the raw input type is set to the number class. The new filter array
                    // replaces any earlier filters on the box.
                    consolidateNumericEdit.SetFilters(new IInputFilter[] { new InputFilterMinMax(auditDatafield.ConsolidatedForm.Field.Range) });
                    consolidateNumericEdit.SetRawInputType(Android.Text.InputTypes.ClassNumber);
                }
                else
                {
                    consolidateLayout.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                consolidateLayout.Visibility = ViewStates.Gone;
            }
        }
        /// <summary>
        /// The first grid action supplies the attachment description and button text. When grid
        /// actions exist, this method leaves addAttachLayout's own visibility alone;
        /// setActicityVisibility shows or hides it when an option reports whether it requires
        /// action.
        /// </summary>
        public void SetAttachMent(bool IsVisible)
        {
            if (IsVisible)
            {
                if (auditDatafield.GridActions != null && auditDatafield.GridActions.Count > 0)
                {
                    attach_tv.Text = auditDatafield.GridActions[0].DisplayDescription;
                    add_button_tv.Text = auditDatafield.GridActions[0].DisplayName;
                    ShowtAttachment(true);
                }
                else
                {
                    addAttachLayout.Visibility = ViewStates.Gone;
                    attchmentRecyclerView.Visibility = ViewStates.Gone;
                }
            }
            else
            {
                attchmentRecyclerView.Visibility = ViewStates.Gone;
                addAttachLayout.Visibility = ViewStates.Gone;
            }
        }
        /// <summary>
        /// Fills the attachment list from the first non-empty source, checked in this order:
        /// attachments, then selected certifications, then selected external companies. Every row
        /// gets the field's RowActions, and each source's tap callback routes through
        /// setActionClickLisner. If all three are empty, the list is hidden.
        /// </summary>
        void ShowtAttachment(bool IsRequired)
        {
            IList<Actions> gridActions = (IList<Actions>)auditDatafield.RowActions;
            if (auditDatafield.Attachments != null && auditDatafield.Attachments.Count > 0)
            {
                ListAdapter<AuditDetailAttachments, AttachmentItemViewHolder> adapter = new ListAdapter<AuditDetailAttachments, AttachmentItemViewHolder>(auditDatafield.Attachments.ToList(), (item, holder) =>
                {
                    holder.SetData(item, gridActions);
                },
                   Resource.Layout.attachment_item, SelectedAttchement);
                attchmentRecyclerView.SetAdapter(adapter);
                attchmentRecyclerView.Visibility = ViewStates.Visible;
            }
            else if (auditDatafield.SelectedCertifications != null && auditDatafield.SelectedCertifications.Count > 0)
            {
                ListAdapter<CertificateOptions, AttachmentItemViewHolder> adapter = new ListAdapter<CertificateOptions, AttachmentItemViewHolder>(auditDatafield.SelectedCertifications.ToList(), (item, holder) =>
                {
                    holder.SetData(item, gridActions);
                },
                   Resource.Layout.attachment_item, SelectedcertificateAttchement);
                attchmentRecyclerView.SetAdapter(adapter);
                attchmentRecyclerView.Visibility = ViewStates.Visible;
            }
            else if (auditDatafield.SelectedExternalCompanies != null && auditDatafield.SelectedExternalCompanies.Count > 0)
            {
                ListAdapter<ExternalCompanies, AttachmentItemViewHolder> adapter = new ListAdapter<ExternalCompanies, AttachmentItemViewHolder>(auditDatafield.SelectedExternalCompanies.ToList(), (item, holder) =>
                {
                    holder.SetData(item, gridActions);
                },
                   Resource.Layout.attachment_item, SelectedCompanyAttchement);
                attchmentRecyclerView.SetAdapter(adapter);
                attchmentRecyclerView.Visibility = ViewStates.Visible;
            }
            else
            {
                attchmentRecyclerView.Visibility = ViewStates.Gone;
            }
        }
        private void SelectedcertificateAttchement(CertificateOptions arg1, ListAdapterClickEventArgs arg2)
        {
            setActionClickLisner(arg1, arg2);
        }

        /// <summary>
        /// Forwards taps from the attachment list to the owner. The exact type of the tapped view
        /// picks the route, so a subclass of either type is not forwarded. For a LinearLayout row
        /// tap, the inner position moves to SubPosition, Sender becomes the tapped item, and
        /// Position becomes this row. For an ImageView, the SubPosition set by the inner holder is
        /// kept and only Position is replaced. Any other view type is not forwarded.
        /// </summary>
        private void setActionClickLisner(object sender, ListAdapterClickEventArgs arg2)
        {
            if (arg2.View.GetType() == typeof(LinearLayout))
            {
                arg2.Sender = sender;
                arg2.View = arg2.View;
                arg2.SubPosition = arg2.Position;
                arg2.Position = AdapterPosition;
                clickListener(arg2);
            }
            else if (arg2.View.GetType() == typeof(ImageView))
            {
                arg2.View = arg2.View;
                arg2.SubPosition = arg2.SubPosition;
                arg2.Position = AdapterPosition;
                clickListener(arg2);
            }
        }

        private void SelectedCompanyAttchement(ExternalCompanies arg1, ListAdapterClickEventArgs arg2)
        {
            setActionClickLisner(arg1, arg2);
        }

        private void SelectedAttchement(AuditDetailAttachments arg1, ListAdapterClickEventArgs arg2)
        {
            setActionClickLisner(arg1, arg2);

        }

        /// <summary>
        /// These four helpers each toggle one section between Visible and Gone. They do not touch
        /// its contents.
        /// </summary>
        void SetListVisibility(bool IsVisible)
        {
            singleResponseRecycler.Visibility = IsVisible ? ViewStates.Visible : ViewStates.Gone;
        }
        void SetEditVisibity(bool IsVisible)
        {
            freeTextLayout.Visibility = IsVisible ? ViewStates.Visible : ViewStates.Gone;
        }
        void SetDateVisibity(bool IsVisible)
        {
            dateLayout.Visibility = IsVisible ? ViewStates.Visible : ViewStates.Gone;
        }
        void SetNumericVisibility(bool IsVisible)
        {
            numericLayout.Visibility = IsVisible ? ViewStates.Visible : ViewStates.Gone;
        }
        /// <summary>
        /// For list-type questions, builds the option list with the read-only flag passed through
        /// to each option row. For date, numeric and free-text questions, read-only makes the box
        /// not focusable and sets a bordered background. Switching back to editable restores only
        /// focusability, not the background.
        /// </summary>
        void SetReadOnly(bool IsReadOnly)
        {
            switch (auditDatafield.FieldType)
            {
                case "Single Response":
                    SetList(auditDatafield.FieldLabel, auditDatafield, auditDatafield.Options, IsReadOnly);
                    break;
                case "Certification":
                    SetList(auditDatafield.FieldLabel, auditDatafield, auditDatafield.Options, IsReadOnly);
                    break;
                case "Consolidated":
                    SetList(auditDatafield.FieldLabel, auditDatafield, auditDatafield.Options, IsReadOnly);
                    break;
                case "OutsourceServices":
                    SetList(auditDatafield.FieldLabel, auditDatafield, auditDatafield.Options, IsReadOnly);
                    break;
                case "DataFieldDateTime":
                    if (!IsReadOnly)
                    {
                        date_edit_tv.SetFocusable(ViewFocusability.Focusable);
                    }
                    else
                    {
                        date_edit_tv.SetBackgroundResource(Resource.Drawable.white_border_right_corder);
                        date_edit_tv.SetFocusable(ViewFocusability.NotFocusable);
                    }
                    break;
                case "Numeric":
                    if (!IsReadOnly)
                    {
                        numerc_edit_tv.SetFocusable(ViewFocusability.Focusable);
                    }
                    else
                    {
                        numerc_edit_tv.SetBackgroundResource(Resource.Drawable.white_border_right_corder);
                        numerc_edit_tv.SetFocusable(ViewFocusability.NotFocusable);
                    }
                    break;
                case "Free Text":
                    if (!IsReadOnly)
                    {
                        edit_tv.SetFocusable(ViewFocusability.Focusable);
                    }
                    else
                    {
                        edit_tv.SetFocusable(ViewFocusability.NotFocusable);
                        edit_tv.SetBackgroundResource(Resource.Drawable.white_border_right_corner);
                    }

                    break;
            }
        }
        /// <summary>
        /// Builds the option adapter. While each row is bound, the option whose Id equals the
        /// stored ValueInt is marked checked and default through RealmManager.Update. Each row also
        /// gets setActicityVisibility to report whether it requires action, and taps go to
        /// SelectedResponse.
        /// </summary>
        void SetList(string FieldLabel, AuditDatafield auditDatafield, IList<AuditOptions> dataList, bool IsReadOnly)
        {
            ListAdapter<AuditOptions, FilterItemViewHolder> adapter = new ListAdapter<AuditOptions, FilterItemViewHolder>(dataList.ToList(), (item, holder) =>
            {
                if (auditDatafield.Value != null && ((AuditDatafieldValues)auditDatafield.Value).ValueInt == item.Id)
                {
                    RealmManager.Update(() =>
                    {
                        item.IsChecked = true;
                        item.IsDefault = true;
                    });
                }
                holder.SetData(FieldLabel, item, false, setActicityVisibility, IsReadOnly);
            },
             Resource.Layout.item_filter_detail, SelectedResponse);
            singleResponseRecycler.SetAdapter(adapter);

        }
        /// <summary>
        /// Shows the add-attachment section only when the reported option requires action,
        /// attach_tv holds non-blank text from the first grid action, and the question is
        /// Certification or OutsourceServices. If the option does not require action, the section
        /// is hidden. If it requires action but attach_tv is blank, the section's visibility is
        /// left unchanged.
        /// </summary>
        void setActicityVisibility(bool ActionRequired)
        {
            if (ActionRequired)
            {
                if (attach_tv.Text.Trim().Length > 0)
                {
                    if (auditDatafield.FieldType == "Certification" || auditDatafield.FieldType == "OutsourceServices")
                    {
                        addAttachLayout.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        addAttachLayout.Visibility = ViewStates.Gone;
                    }
                }
            }
            else
            {
                addAttachLayout.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Only an editable mandatory field gets the coloured " *" suffix, built as in
        /// SetConsolidate. Read-only or optional fields show the plain FieldLabel.
        /// </summary>
        void SetLable(bool Mandatory, bool ReadOnly)
        {
            if (!ReadOnly)
            {
                if (Mandatory)
                {
                    label_tv.Text = auditDatafield.FieldLabel;
                    label_tv.Text = label_tv.Text + " " + "*";

                    var mystring = label_tv.Text;
                    var mySpannableString = new SpannableString(mystring);
                    var foregroundColorSpan = new ForegroundColorSpan(Android.Graphics.Color.ParseColor("#FF2B1F"));
                    mySpannableString.SetSpan(foregroundColorSpan, mystring.Length - 1, mystring.Length, SpanTypes.ExclusiveExclusive);
                    label_tv.SetText(mySpannableString, TextView.BufferType.Spannable);
                }
                else
                {
                    label_tv.Text = auditDatafield.FieldLabel;
                }
            }
            else
            {
                label_tv.Text = auditDatafield.FieldLabel;
            }
        }
        /// <summary>
        /// Handles an option tap. It first marks the tapped option checked, then stores its Id as
        /// the answer, creating an AuditDatafieldValues when none exists. Finally it tells the
        /// owner, with this row's position and the inner tap arguments nested inside.
        /// </summary>
        private void SelectedResponse(AuditOptions SelectedOption, ListAdapterClickEventArgs Args)
        {
            Updatedata(Args.Position);
            if (auditDatafield.Value == null)
            {
                AuditDatafieldValues auditValues = new AuditDatafieldValues(SelectedOption.Id);
                RealmManager.Update(() =>
                    {
                        auditDatafield.Value = auditValues;
                    });
            }
            else
            {
                RealmManager.Update(() =>
                {
                    ((AuditDatafieldValues)auditDatafield.Value).ValueInt = SelectedOption.Id;
                });
            }
            clickListener(new ListAdapterClickEventArgs { Sender = SelectedOption, Position = AdapterPosition, ListAdapterClickEventArg = Args });
        }

        /// <summary>
        /// Marks the field answered and makes the option at pos the only checked and default one,
        /// with one RealmManager.Update call per option. Example: with three options and pos 1,
        /// option 1 is set true and options 0 and 2 are set false. A pos outside the range leaves
        /// every option unchecked.
        /// </summary>
        void Updatedata(int pos)
        {
            foreach (var items in auditDatafield.Options.ToList().Select((value, i) => new { i, value }))
            {
                RealmManager.Update(() =>
                {
                    if (items.i == pos)
                    {
                        auditDatafield.IsAnswered = true;
                        items.value.IsChecked = true;
                        items.value.IsDefault = true;
                    }
                    else
                    {
                        auditDatafield.IsAnswered = true;
                        items.value.IsChecked = false;
                        items.value.IsDefault = false;
                    }
                });
            }
        }
    }
}
