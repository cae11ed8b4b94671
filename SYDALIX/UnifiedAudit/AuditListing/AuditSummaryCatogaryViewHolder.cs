/*
 * Displays one audit category as a RecyclerView row, with its label, a complete or incomplete icon
 * and a nested list of its question fields that can be expanded or collapsed. The constructor
 * finds the child views, gives the nested list a linear layout and applies the collapsed state,
 * then wires the title click. The longer SetData overload fills the nested list through a
 * ListAdapter, and each bound question row is given SetAllAnswered so it can report answer changes
 * back. Each answered-state update writes IsAnswered onto the category record through
 * RealmManager.Update and then recomputes the icon from the category's mandatory fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Views;
using AlteRix;
using FFImageLoading;
using static Android.Views.ViewGroup;
using AndroidX.RecyclerView.Widget;

namespace SYDALIX.UnifiedAudit.AuditListing
{
    class AuditSummaryCatogaryViewHolder : RecyclerView.ViewHolder
    {
        private View catogaryTitleView;
        private ImageView allAnsweredImg;
        private ImageView dropDownToggleBtn;
        private TextView catogeryName;
        private RecyclerView questionRecycler;
        private AuditDatafield auditDatafield;

        /// <summary>
        /// Receives the new expanded state and the group position stored by SetData(data, pos) each
        /// time the title is tapped.
        /// </summary>
        public Action<bool, int> SectionTapped;

        private bool isExpanded;
        private bool IsQuestionAnswered;
        private Action attachmentAction;
        private SummaryViewModel summaryViewModel;
        private Action<ListAdapterClickEventArgs> clickListener;
        private UniFiedAuditCreateViewModel uniFiedAuditCreateViewModel;
        private int groupPos;

        public AuditSummaryCatogaryViewHolder(View itemView, int position) : base(itemView)
        {
            allAnsweredImg = (ImageView)itemView.FindViewById(Resource.Id.AllAnsweredImg);
            catogeryName = (TextView)itemView.FindViewById(Resource.Id.Catogeryname);
            dropDownToggleBtn = (ImageView)itemView.FindViewById(Resource.Id.dropDownToggleBtn);
            questionRecycler = (RecyclerView)itemView.FindViewById(Resource.Id.SubChildRecycler);
            InitquestionRecyclerView(itemView);
            // isExpanded is still false at this point, so a new row starts collapsed with the
            // right-pointing arrow and the question list gone.
            ToggleQuestionExpantion();
            catogaryTitleView = itemView.FindViewById(Resource.Id.SectionItem);
            catogaryTitleView.Click += Toggle_Click;
        }


        private void InitquestionRecyclerView(View itemView)
        {
            questionRecycler.HasFixedSize = true;
            questionRecycler.SetLayoutManager(new AndroidX.RecyclerView.Widget.LinearLayoutManager(itemView.Context));
        }

        private void EntireTogleView(object sender, System.EventArgs e)
        {
            isExpanded = !isExpanded;
            ToggleQuestionExpantion();
        }

        private void SetIsAllAnsweredImg()
        {
            // The stored flag comes from the caller or from IsAllFiledEntered, while the icon is
            // recomputed separately from the mandatory fields by IsAllAnsweredSummarySection.
            if (auditDatafield != null) RealmManager.Update(() => auditDatafield.IsAnswered = IsQuestionAnswered);
            allAnsweredImg.SetBackgroundResource(IsAllAnsweredSummarySection() ? Resource.Drawable.Complete : Resource.Drawable.incomplete);

        }

        /// <summary>
        /// Handed to every nested question row, so a row that changes an answer refreshes this
        /// category's stored flag and icon.
        /// </summary>
        public void SetAllAnswered(bool isAnswered)
        {
            IsQuestionAnswered = isAnswered;
            SetIsAllAnsweredImg();
        }

        private void Toggle_Click(object sender, EventArgs e)
        {
            isExpanded = !isExpanded;
            ToggleQuestionExpantion();
            // Reports the new state together with the group position, so tapping a collapsed group
            // at position 3 calls SectionTapped(true, 3).
            SectionTapped(isExpanded, groupPos);
        }

        private void ToggleQuestionExpantion()
        {
            dropDownToggleBtn.SetImageResource(isExpanded ? Resource.Drawable.DropDown : Resource.Drawable.DropRight);
            questionRecycler.Visibility = isExpanded ? ViewStates.Visible : ViewStates.Gone;
        }
        public void SetContext(Activity activity)
        {
        }

        internal void SetData(AuditDatafield data, UniFiedAuditCreateViewModel uniFiedAuditCreateViewModel, SummaryViewModel summaryViewModel,
            IOnAttachmentClick attachmentListner, bool isExpand)
        {
            this.auditDatafield = data;
            // The caller's isExpand replaces whatever state the holder had, so a recycled holder
            // shows the state of its new item instead of the previous one.
            isExpanded = isExpand;
            ToggleQuestionExpantion();
            this.uniFiedAuditCreateViewModel = uniFiedAuditCreateViewModel;
            this.summaryViewModel = summaryViewModel;
            catogeryName.Text = data.FieldLabel;
            // The category's child elements are copied into a List for the nested adapter.
            SetRecyclerAdaptor(data.summarydammyElements.ToList(), attachmentListner);
            IsQuestionAnswered = data.IsAllFiledEntered();
            SetIsAllAnsweredImg();
        }


        /// <summary>
        /// Sets only the label, the group position used by SectionTapped, and the answered state,
        /// leaving the nested list and the expanded state unchanged.
        /// </summary>
        internal void SetData(AuditDatafield data, int pos)
        {
            this.auditDatafield = data;
            groupPos = pos;
            catogeryName.Text = data.FieldLabel;
            IsQuestionAnswered = data.IsAllFiledEntered();
            SetIsAllAnsweredImg();
        }

        private void SetRecyclerAdaptor(List<AuditDatafield> elements, IOnAttachmentClick attachmentListner)
        {
            var adapter = new ListAdapter<AuditDatafield, AuditSummaryWigedViewHolder>(elements,
              (item, holder) =>
              {
                  // Every question row receives this holder's AdapterPosition, which is the
                  // category's position and not the question's own.
                  holder.SetPos(base.AdapterPosition);
                  holder.SetData(item, uniFiedAuditCreateViewModel, summaryViewModel,
                  attachmentListner, base.AdapterPosition, this.SetAllAnswered);
              },
               Resource.Layout.auditSummaryField, SelectedItem
              );
            questionRecycler.SetAdapter(adapter);
        }

        internal void SelectedItem(object sender, ListAdapterClickEventArgs arg2)
        {
            // Position is the category's adapter position and SubPosition is the question's
            // position, so the third question in the second category gives Position 1 and
            // SubPosition 2.
            clickListener?.Invoke(new ListAdapterClickEventArgs() { SubPosition = arg2.Position, Sender = arg2.Sender, View = arg2.View, Position = base.AdapterPosition, ListAdapterClickEventArg = arg2 });
        }
        internal void SetAttachmentAction( Action ApplyChanges)
        {
            attachmentAction = ApplyChanges;
        }

        /// <summary>
        /// Returns false at the first mandatory field that has no Value, or at a Free Text or
        /// DataFieldString field whose ValueStr is empty. Optional fields are never checked, so a
        /// category that is empty or has only optional fields yields true. Any exception, such as a
        /// null Datafields collection, yields false.
        /// </summary>
        public bool IsAllAnsweredSummarySection()
        {
            bool isAllAnswred = true;
            try
            {

                foreach (var auditDatafield in this.auditDatafield.Datafields)
                {
                    if (auditDatafield.IsMandatory)
                    {
                        if (auditDatafield.Value == null)
                        {
                            return false;
                        }
                        if (auditDatafield.FieldType == "Free Text" && auditDatafield.Value.ValueStr == "")
                        {
                            return false;
                        }
                        if (auditDatafield.FieldType == "DataFieldString" && auditDatafield.Value.ValueStr == "")
                        {
                            return false;
                        }

                        isAllAnswred = true;
                    }
                }
                return isAllAnswred;
            }
            catch (Exception)
            {

                return false;
            }
        }
    }
}
