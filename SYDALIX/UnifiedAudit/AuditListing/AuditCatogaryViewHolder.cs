/*
 * Shows one audit category row with a completion icon and a collapsible nested list of its child
 * data fields. The constructor finds the views, gives the nested list a vertical layout manager,
 * starts it collapsed and hooks the arrow button to toggle it. SetData fills the label, gives the
 * nested list a new adapter built from the field's Datafields, and sets the icon from the field's
 * IsAllAnswered result. The arrow icon and the nested list's visibility are both driven from the
 * single isExpanded flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Views;
using AlteRix;
using FFImageLoading;
using AndroidX.RecyclerView.Widget;


namespace SYDALIX.UnifiedAudit.AuditListing
{
    class AuditCatogaryViewHolder : RecyclerView.ViewHolder
    {


        private ImageView allAnsweredImg;
        private ImageView dropDownToggleBtn;
        private TextView catogeryName;
        private RecyclerView questionRecycler;
        /// <summary>
        /// Starts false, so every new row is collapsed; SetData never resets it, so a recycled
        /// holder keeps the expanded state of the row it showed before.
        /// </summary>
        private bool isExpanded;
        /// <summary>
        /// Stays false until SetData runs, so the constructor's call to SetIsAllAnsweredImg always
        /// shows the incomplete icon first.
        /// </summary>
        private bool IsQuestionAnswered;
        public AuditCatogaryViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, int position) : base(itemView)
        {
            allAnsweredImg = (ImageView)itemView.FindViewById(Resource.Id.AllAnsweredImg);
            catogeryName = (TextView)itemView.FindViewById(Resource.Id.Catogeryname);
            dropDownToggleBtn = (ImageView)itemView.FindViewById(Resource.Id.dropDownToggleBtn);
            questionRecycler = (RecyclerView)itemView.FindViewById(Resource.Id.SubChildRecycler);
            // The layout manager is set here, before any adapter, because SetData only replaces
            // the adapter.
            InitquestionRecyclerView(itemView);
            ToggleQuestionExpantion();
            dropDownToggleBtn.Click += Toggle_Click;
            SetIsAllAnsweredImg();
        }

        private void InitquestionRecyclerView(View itemView)
        {
            // Tells RecyclerView that its own size is not affected by changes to the adapter's
            // contents, so it can skip some re-measuring.
            questionRecycler.HasFixedSize = true;
            questionRecycler.SetLayoutManager(new AndroidX.RecyclerView.Widget.LinearLayoutManager(itemView.Context));
        }

        private void SetIsAllAnsweredImg()
        {
            allAnsweredImg.SetBackgroundResource(IsQuestionAnswered ? Resource.Drawable.Complete : Resource.Drawable.incomplete);

        }

        private void Toggle_Click(object sender, EventArgs e)
        {
            isExpanded = !isExpanded;
            ToggleQuestionExpantion();
        }

        /// <summary>
        /// Gone rather than Invisible, so a collapsed list takes no space in the row.
        /// </summary>
        private void ToggleQuestionExpantion()
        {
            dropDownToggleBtn.SetImageResource(isExpanded ? Resource.Drawable.DropDown : Resource.Drawable.DropRight);
            questionRecycler.Visibility = isExpanded ? ViewStates.Visible : ViewStates.Gone;
        }
        public void SetContext(Activity activity)
        {
        }

        internal void SetData(AuditDatafield data)
        {
            catogeryName.Text = data.FieldLabel;
            // ToList gives the adapter its own list; each call builds a new adapter and replaces
            // the old one.
            SetRecyclerAdaptor(data.Datafields.ToList());
            IsQuestionAnswered = data.IsAllAnswered();
            SetIsAllAnsweredImg();
        }

        private void SetRecyclerAdaptor(List<AuditDatafield> elements)
        {
            // Each child row is an AuditWigedViewHolder inflated from auditQuestionWidget and
            // bound by its own SetData; child clicks go to SelectedItem.
            var adapter = new ListAdapter<AuditDatafield, AuditWigedViewHolder>(elements,
              (item, holder) => holder.SetData(item),
               Resource.Layout.auditQuestionWidget, SelectedItem
              );
            questionRecycler.SetAdapter(adapter);
        }

        internal void SelectedItem(object sender, ListAdapterClickEventArgs arg2)
        {

        }

    }
}
