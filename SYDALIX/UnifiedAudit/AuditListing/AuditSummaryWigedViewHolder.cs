/*
 * Binds one audit data field to a list row that can show a free-text question, an attachment
 * section, or both. The constructor looks up the views once and wires the text, mic, touch and
 * attach handlers. One of the two SetData overloads then stores the field and its positions and
 * chooses which sections are visible. Typed text is written straight back to the field through
 * RealmManager.Update. Mic, attach, delete and attachment taps are reported to the owner through
 * the public Action callbacks as (category position, sub position). Most callbacks are invoked
 * without a null check, so the owner must assign them before the matching view can be tapped.
 */
using System;
using System.Linq;
using AndroidX.RecyclerView.Widget;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AlteRix;
using SYDALIX.UnifiedAudit.UnifiedAuditCategory;
using ListAdapter = SYDALIX.ReusableListAdapter.ListAdapter<AlteRix.AuditDetailAttachments,
                                          SYDALIX.UnifiedAudit.UnifiedAuditCategory.AttachmentItemViewHolder>;
using View = Android.Views.View;
using Android.Content;

namespace SYDALIX.UnifiedAudit.AuditListing
{
    internal class AuditSummaryWigedViewHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// Each of these callbacks receives (catagoryPos, subPos) for the field currently bound to
        /// this holder.
        /// </summary>
        public Action<int, int> SubItemClick;
        public Action<int, int> MicClicked;
        public Action<int, int> TextChange;
        public Action<int, int> AttchButtonClick;
        public Action<int, int> DeleteButtonClick;

        /// <summary>
        /// Receives the tapped attachment item together with the bound field's category and sub
        /// positions.
        /// </summary>
        public Action<AuditDetailAttachments, int, int> AttchmentClick;

        private Action<bool> SetAllAnswered;
        private SummaryViewModel summaryViewModel;
        private int catagoryPos;
        /// <summary>
        /// Only the three-argument SetData sets this. The other overload keeps whatever value was
        /// already here, which is zero on a fresh holder.
        /// </summary>
        private int subPos;
        private IOnAttachmentClick attachmentListner;

        private RecyclerView attchmentRecyclerView;


        private AuditDatafield auditDatafield;


        private View attachmentLayout;
        private View main_content;

        // richtext

        private View richTextLayout;
        private TextView richTextlable;
        private TextView richTextRequired;

        //Attachment
        private TextView attachmentBtn;
        private TextView attachmentRequired;
        private TextView attachmenlable;

        private EditText richTextEdit;
        private ImageButton Mic;
        private int MainPos;
        UniFiedAuditCreateViewModel uniFiedAuditCreateViewModel;

        /// <summary>
        /// Both sub-layouts reuse the ids tv_questionname and tv_required. Each widget is therefore
        /// looked up inside its own sub-layout rather than on itemView, so each section gets its
        /// own label and required marker.
        /// </summary>
        public AuditSummaryWigedViewHolder(View itemView, int position)
            : base(itemView)
        {
            richTextLayout = itemView.FindViewById(Resource.Id.RichTextLayout);


            main_content = itemView.FindViewById(Resource.Id.main_content);
            attachmentLayout = itemView.FindViewById(Resource.Id.AttachmentLayout);

            attachmentBtn =
                (TextView)attachmentLayout.FindViewById(Resource.Id.btnAttachment);

            attachmentRequired =
                 (TextView)attachmentLayout.FindViewById(Resource.Id.tv_required);

            attachmenlable = (TextView)attachmentLayout.FindViewById(Resource.Id.tv_questionname);

            attchmentRecyclerView = (RecyclerView)attachmentLayout.FindViewById(Resource.Id.rv_attachment);

            richTextlable = (TextView)richTextLayout.FindViewById(Resource.Id.tv_questionname);

            richTextRequired = (TextView)richTextLayout.FindViewById(Resource.Id.tv_required);

            richTextEdit = (EditText)richTextLayout.FindViewById(Resource.Id.edt_answer);

            // These handlers are attached once here and persist across rebinds. They act on
            // whichever auditDatafield is bound at the time the event fires.
            richTextEdit.TextChanged += ValueTextChanged;

            richTextEdit.AfterTextChanged += AfterTextChanged;

            Mic = (ImageButton)richTextLayout.FindViewById(Resource.Id.MicButton);

            Mic.Visibility = ViewStates.Visible;

            Mic.Click += MicClick;

            // The attachment list gets its layout manager here, before ShowtAttachment sets an
            // adapter on it.
            InitquestionRecyclerView(itemView);

            main_content.Touch += Main_content_Touch;

             // setattachment also attaches AttachClic to this button. A tap therefore raises
             // AttchButtonClick and, when a listener was supplied, IOnAttachmentClick as well.
             attachmentBtn.Click += AttcahBtnClick;
        }

         void AttcahBtnClick(object sender, EventArgs args)
        {
             AttchButtonClick.Invoke(catagoryPos, subPos);
        }

        private void MicClick(object sender, EventArgs args)
        {
            MicClicked.Invoke(catagoryPos, subPos);
            
            
        }




        public void SetPos(int pos)
        {
            MainPos = pos;
        }


        /// <summary>
        /// Hides the soft keyboard for the row's window whenever the main content is touched.
        /// </summary>
        private void Main_content_Touch(object sender, View.TouchEventArgs e)
        {
            ((InputMethodManager)main_content.Context.GetSystemService(Context.InputMethodService)).HideSoftInputFromWindow(main_content.WindowToken, 0);
        }

        /// <summary>
        /// TextChange fires only when a handler is set and the string form of the event args
        /// differs from the edit box's current text.
        /// </summary>
        protected void AfterTextChanged(object sender, AfterTextChangedEventArgs e)
        {
          
            if(TextChange != null && !e.ToString().Equals(((TextView)richTextEdit).Text))
            {
                TextChange.Invoke(catagoryPos,subPos);
            }
        }

        /// <summary>
        /// Writes the edit box's text into the bound field, but only for the DataFieldString and
        /// Free Text field types. IsAnswered becomes true when the trimmed text is non-empty or the
        /// field is optional. For example, "   " in a mandatory field gives false, while "" in an
        /// optional field gives true.
        /// </summary>
        protected void ValueTextChanged(object sender, TextChangedEventArgs e)
        {
            // The constructor attaches this handler before any field is bound, so events that
            // arrive before SetData are ignored.
            if (auditDatafield == null)
            {
                return;
            }

            if (auditDatafield.FieldType == "DataFieldString" || auditDatafield.FieldType == "Free Text")
            {
                if (auditDatafield.Value == null)
                {
                    // When the field has no value yet, a new value object is created from the
                    // current text. Each change is committed in its own RealmManager.Update call.
                    var auditValues = new AuditDatafieldValues(((TextView)richTextEdit).Text);
                    RealmManager.Update(() =>
                    {
                        auditDatafield.Value = auditValues;
                    });

                    RealmManager.Update(() =>
                    {
                        auditDatafield.IsAnswered = ((TextView)richTextEdit).Text.Trim().Length > 0 || !auditDatafield.IsMandatory;
                    });
                }
                // Setting the text during binding also raises this handler. Comparing against
                // ValueStr keeps a rebind from rewriting an unchanged value.
                if(!((TextView)richTextEdit).Text.Equals(auditDatafield.Value.ValueStr))
                {
                    RealmManager.Update(() =>
                    {
                        auditDatafield.Value.ValueStr = ((TextView)richTextEdit).Text;
                    });

                    RealmManager.Update(() =>
                    {
                        auditDatafield.IsAnswered = ((TextView)richTextEdit).Text.Trim().Length > 0 || !auditDatafield.IsMandatory;
                    });
                }

               
               
            }
        }

        /// <summary>
        /// Stores the view models, the attachment listener, the SetAllAnswered callback and the
        /// category position. subPos is left untouched. Only Free Text fields show the text
        /// section, and the attachment section is refreshed in every case.
        /// </summary>
        internal void SetData(AuditDatafield data,UniFiedAuditCreateViewModel uniFiedAuditCreateViewModel,SummaryViewModel summaryViewModel,IOnAttachmentClick attachmentListner, int catogaryPos,Action<bool> SetAllAnswered)
        {
            this.SetAllAnswered = SetAllAnswered;
            this.uniFiedAuditCreateViewModel = uniFiedAuditCreateViewModel;
            this.summaryViewModel = summaryViewModel;
            this.catagoryPos = catogaryPos;
            this.attachmentListner = attachmentListner;

            auditDatafield = data;

            if (auditDatafield.FieldType == "Free Text")
            {
                SetRichTextLayoutData();
            }
            else
            {
                richTextLayout.Visibility = ViewStates.Gone;
            }
            setattachment();
            
            
        }

        /// <summary>
        /// This overload supplies no attachment listener, so AttachClic does nothing unless an
        /// earlier bind on this holder set one.
        /// </summary>
        internal void SetData(AuditDatafield data, int catogaryPos,int subPos)
        {

            this.catagoryPos = catogaryPos;
            this.subPos = subPos;
            auditDatafield = data;

            if (auditDatafield.FieldType == "Free Text")
            {
                SetRichTextLayoutData();
            }
            else
            {
                richTextLayout.Visibility = ViewStates.Gone;
            }
            setattachment();
        }


        private void InitquestionRecyclerView(View itemView)
        {
            attchmentRecyclerView.HasFixedSize = true;
            RecyclerView.LayoutManager layoutManager =
                new LinearLayoutManager(itemView.Context);
            attchmentRecyclerView.SetLayoutManager(layoutManager);
        }

        /// <summary>
        /// When the field has attachments, the button reads "Change" and a new adapter is built
        /// from a snapshot list of them on every bind. Each attachment row's delete event is routed
        /// to DeleteBtnClick. With no attachments, the button reads "Attach" and the list is
        /// hidden.
        /// </summary>
        void ShowtAttachment(bool IsRequired)
        {
            attachmenlable.Text = DisplayStrings.Attachments.Title.Localised();

            // If there are existing attachments
            if (auditDatafield.Attachments != null && auditDatafield.Attachments.Count > 0)
            {


                attachmentBtn.Text = DisplayStrings.UnifiedAudit.Change.Localised();

                ListAdapter adapter =
                    new ListAdapter(
                                    auditDatafield.Attachments.ToList(),
                                    (item, holder) => {
                                        holder.DeleteAttachemnt += DeleteBtnClick;
                                        holder.SetData(item, null);
                                    },
                                    Resource.Layout.inflate_AttachmentLayout,
                                    SelectedAttchement,
                                    false
                                    );


                attchmentRecyclerView.SetAdapter(adapter);

                attchmentRecyclerView.Visibility = ViewStates.Visible;
            }
            else
            {
                attachmentBtn.Text = DisplayStrings.Attachments.Attach.Localised();
                attchmentRecyclerView.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// The attachment's row index is not passed on. The owner receives only the field's
        /// category and sub positions.
        /// </summary>
        void DeleteBtnClick(int pos)
        {
            DeleteButtonClick.Invoke(catagoryPos,subPos);

        }


        private void SelectedAttchement(object sender, SYDALIX.ReusableListAdapter.ListAdapterClickEventArgs Args)
        {
            // The adapter passes the tapped attachment item as the sender.
            var u = (AuditDetailAttachments)sender;

            AttchmentClick.Invoke(u, catagoryPos, subPos);

        }

        /// <summary>
        /// Visibility of the whole section follows ShowAttachments, and the required marker follows
        /// AttachmentsRequired.
        /// </summary>
        void setattachment()
        {
            attachmentLayout.Visibility = auditDatafield.ShowAttachments ? ViewStates.Visible : ViewStates.Gone;
            attachmentRequired.Visibility = auditDatafield.AttachmentsRequired ? ViewStates.Visible : ViewStates.Gone;

            // Removing the handler before adding it keeps exactly one AttachClic subscription when
            // the same holder is rebound many times.
            attachmentBtn.Click -= AttachClic;
            attachmentBtn.Click += AttachClic;

            ShowtAttachment(auditDatafield.ShowAttachments);
        }

        void AttachClic(object sender, EventArgs e)
        {
            if (attachmentListner != null)
            {
                // Passes the holder's current AdapterPosition in place of subPos.
                attachmentListner.OnAttachmentClick(auditDatafield,AdapterPosition,catagoryPos);
            }
        }

       

        /// <summary>
        /// The required marker shows only for mandatory fields.
        /// </summary>
        private void SetRichTextLayoutData()
        {
            richTextLayout.Visibility = ViewStates.Visible;

            richTextRequired.Visibility = auditDatafield.IsMandatory ? ViewStates.Visible : ViewStates.Gone;

            richTextlable.Text = auditDatafield.FieldLabel;

            // A null value clears the box so a recycled holder does not keep the previous field's
            // text.
            if(auditDatafield.Value == null)
            {
                richTextEdit.Text = "";
            }
            else
            {
                richTextEdit.Text = auditDatafield.Value.ValueStr;
            }


            // Only the field names Phone1 and OtherPhone get phone input; every other field gets
            // plain text input.
            if (auditDatafield.FieldName == "Phone1" || auditDatafield.FieldName == "OtherPhone")
            {
                richTextEdit.SetRawInputType(Android.Text.InputTypes.ClassPhone);
            }
            else
            {
                richTextEdit.SetRawInputType(Android.Text.InputTypes.ClassText);
            }
            richTextEdit.Hint = auditDatafield.PlaceHolder;
            // An empty filter array removes a length limit left by a previous bind. For example, a
            // limit of 50 stops the field accepting a 51st character.
            if (auditDatafield.MaximumCharLimit.HasValue)
                richTextEdit.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(auditDatafield.MaximumCharLimit.Value) });
            else
                richTextEdit.SetFilters(new IInputFilter[0]);
            



        }


    }
}
