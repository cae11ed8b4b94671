/*
 * Shows one audit section header in an expandable list, and can also host a nested list of that
 * section's questions. A section with no element whose ShowQuestion is true gets a header height
 * of 0, so it takes no space. Otherwise the header wraps its content and shows a complete or
 * incomplete icon. Tapping the title flips isExpanded and reports the new state and the group
 * position through SectionTapped. SetData binds through the view model and fills the nested list,
 * while CreateAuditSectionHeader binds only the header and judges completion with this holder's
 * own IsAnsweredForSection.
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
    class AuditQuestionCatogaryViewHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// Title area; its Click is the tap target that toggles the section.
        /// </summary>
        private View catogaryTitleView;
        private ImageView allAnsweredImg;
        private ImageView dropDownToggleBtn;
        private TextView catogeryName;
        private RecyclerView questionRecycler;
        private bool isExpanded;
        private bool IsQuestionAnswered;
        private Action<ListAdapterClickEventArgs> clickListener;
        private AuditInformationViewModel auditInformationViewModel;
        private AuditDatafield data;
        /// <summary>
        /// Its height is switched between 0 (hidden) and -2, which is
        /// ViewGroup.LayoutParams.WrapContent (shown).
        /// </summary>
        LinearLayout QuestionHeaderLayout;
        /// <summary>
        /// Index of this section in the view model's GetOriginalData, found by matching
        /// DisplayTitle against the title text; FindIndex gives -1 when no title matches. It is
        /// passed on to the child question holders.
        /// </summary>
        private int Pos;
        /// <summary>
        /// Set only by CreateAuditSectionHeader; it is the value reported through SectionTapped.
        /// </summary>
        private int groupPosition;



        /// <summary>
        /// Called with (new expanded state, groupPosition) on each title tap; it is invoked without
        /// a null check, so the owner must assign it before the first tap.
        /// </summary>
        public Action<bool, int> SectionTapped;

        public AuditQuestionCatogaryViewHolder(View itemView, int position) : base(itemView)
        {
            QuestionHeaderLayout = (LinearLayout)itemView.FindViewById(Resource.Id.Childitem);
            allAnsweredImg = (ImageView)itemView.FindViewById(Resource.Id.AllAnsweredImg);
            catogaryTitleView = itemView.FindViewById(Resource.Id.SectionItem);
            catogeryName = (TextView)itemView.FindViewById(Resource.Id.Catogeryname);
            dropDownToggleBtn = (ImageView)itemView.FindViewById(Resource.Id.dropDownToggleBtn);
            questionRecycler = (RecyclerView)itemView.FindViewById(Resource.Id.SubChildRecycler);
            InitquestionRecyclerView(itemView);
            ToggleQuestionExpantion();
            // Only the title area is subscribed, so taps elsewhere in the row do not toggle.
            catogaryTitleView.Click += Toggle_Click;
        }

        private void InitquestionRecyclerView(View itemView)
        {
            questionRecycler.HasFixedSize = true;
            questionRecycler.SetLayoutManager(new AndroidX.RecyclerView.Widget.LinearLayoutManager(itemView.Context));
        }

        /// <summary>
        /// Both branches look up Pos and pass an assignment of IsQuestionAnswered from the view
        /// model's IsAnsweredForSection(Pos) to RealmManager.Update. Only the branch with at least
        /// one visible question shows the header and sets the icon.
        /// </summary>
        private void SetIsAllAnsweredImg()
        {
            if (data.Elements.ToList().Any(x => x.ShowQuestion == true))
            {
                Pos = auditInformationViewModel.GetOriginalData().ToList().FindIndex(x => x.DisplayTitle.Equals(catogeryName.Text));
                RealmManager.Update(() => IsQuestionAnswered = auditInformationViewModel.IsAnsweredForSection(Pos));
                QuestionHeaderLayout.LayoutParameters.Height = -2;
                allAnsweredImg.SetBackgroundResource(IsQuestionAnswered ? Resource.Drawable.Complete : Resource.Drawable.incomplete);
            }
            else
            {
                Pos = auditInformationViewModel.GetOriginalData().ToList().FindIndex(x => x.DisplayTitle.Equals(catogeryName.Text));
                RealmManager.Update(() => IsQuestionAnswered = auditInformationViewModel.IsAnsweredForSection(Pos));
                // Height 0 collapses the header of a section whose questions are all hidden.
                QuestionHeaderLayout.LayoutParameters.Height = 0;
            }
        }


        /// <summary>
        /// The local flag is flipped before the callback, so the owner receives the state after the
        /// tap.
        /// </summary>
        private void Toggle_Click(object sender, EventArgs e)
        {
            isExpanded = !isExpanded;
            ToggleQuestionExpantion();
            SectionTapped(isExpanded, groupPosition);
        }

        /// <summary>
        /// Same body as Toggle_Click.
        /// </summary>
        private void EntireTogleView(object sender, System.EventArgs e)
        {
            isExpanded = !isExpanded;
            ToggleQuestionExpantion();
            SectionTapped(isExpanded, groupPosition);
        }


        private void ToggleQuestionExpantion()
        {
        }
        public void SetContext(Activity activity)
        {
        }

        /// <summary>
        /// Stores data and the view model before building the adapter, because the adapter's bind
        /// lambda reads auditInformationViewModel and Pos from this holder. It reads them when a
        /// row is bound, not when the adapter is built.
        /// </summary>
        internal void SetData(AuditDatafield data, AuditInformationViewModel auditInformationViewModel, bool isExpand)
        {
            this.data = data;
            isExpanded = isExpand;
            this.auditInformationViewModel = auditInformationViewModel;
            ToggleQuestionExpantion();
            catogeryName.Text = data.DisplayTitle;
            // The nested list is built from dammyElements, while the visibility checks in
            // SetIsAllAnsweredImg look at Elements.
            SetQuestionRecyclerAdaptor(data.dammyElements.ToList());
            // SetIsAllAnsweredImg on the next line assigns IsQuestionAnswered again, this time
            // from IsAnsweredForSection(Pos).
            IsQuestionAnswered = auditInformationViewModel.IsAllAnswered(base.AdapterPosition);
            SetIsAllAnsweredImg();
        }

        /// <summary>
        /// Header-only binding used with a group position: it touches neither the view model nor
        /// the nested list. Completion comes from this holder's own IsAnsweredForSection, run over
        /// data.Elements.
        /// </summary>
        public void CreateAuditSectionHeader(AuditDatafield data, int position)
        {
            this.data = data;
            groupPosition = position;
            catogeryName.Text = data.DisplayTitle;

            if (this.data.Elements.ToList().Any(x => x.ShowQuestion == true))
            {
                
                // The icon on the next lines depends on this result.
                RealmManager.Update(() => IsQuestionAnswered = IsAnsweredForSection());
                QuestionHeaderLayout.LayoutParameters.Height = -2;
                allAnsweredImg.SetBackgroundResource(IsQuestionAnswered ? Resource.Drawable.Complete : Resource.Drawable.incomplete);
            }
            else
            {
                QuestionHeaderLayout.LayoutParameters.Height = 0;
            }

        }


        /// <summary>
        /// Only elements whose ShowQuestion is exactly true get rows; null and false are both
        /// dropped. For example, 5 elements of which 2 are visible gives 2 rows.
        /// </summary>
        private void SetQuestionRecyclerAdaptor(List<Element> elements)
        {
            var adapter = new ListAdapter<Element, AuditQuestionViewHolder>(elements.FindAll(x => x.ShowQuestion == true),
              (item, holder) =>
              {
                  holder.SetData(auditInformationViewModel, Pos, item);
              },
               Resource.Layout.auditQuestionItem, SelectedItem
              );
            questionRecycler.SetAdapter(adapter);
        }

        /// <summary>
        /// Repackages a child click so the receiver gets the clicked element as Sender, this
        /// header's adapter position as Position, and the child's own event args nested inside.
        /// </summary>
        internal void SelectedItem(AlteRix.Element element, ListAdapterClickEventArgs arg2)
        {
            clickListener(new ListAdapterClickEventArgs() { Sender = element, Position = base.AdapterPosition, ListAdapterClickEventArg = arg2 });
        }


        /// <summary>
        /// Starts from true and returns false at the first visible element that fails its type's
        /// rule. Elements that are hidden, or whose QuestionType matches no case, never fail, so an
        /// empty or fully hidden section counts as answered.
        /// </summary>
        public bool IsAnsweredForSection()
        {
            bool isAllAnswred = true;
            try
            {
                foreach (var element in data.Elements)
                {
                    if (element.ShowQuestion == true)
                    {
                        switch (element.QuestionType)
                        {
                            case "Free Text":
                                {
                                    // Free Text is answered only by a non-empty comment.
                                    if (element.Comments == null || element.Comments == "")
                                    {
                                        return false;
                                    }
                                    break;
                                }
                            case "Single Response":
                                {
                                    if (element.Value == null || element.Value.Count == 0)
                                    {
                                        return false;
                                    }
                                    else
                                    {
                                        // Only the first selected value's option is checked for
                                        // Single Response. Find returns null when no option has
                                        // that id, and the property read then throws into the
                                        // catch.
                                        if (element.Options.ToList().Find(x => x.InternalId == element.Value[0].Id).CommentsRequired == true)
                                        {
                                            if (element.Comments == null || element.Comments == "")
                                            {
                                                return false;
                                            }
                                        }
                                        if (element.Options.ToList().Find(x => x.InternalId == element.Value[0].Id).AttachmentsRequired == true && (element.Attachments == null || element.Attachments.Count == 0))
                                        {
                                            return false;
                                        }

                                    }
                                    break;
                                }
                            case "Multiple Choice":
                                {
                                    if (element.Value == null || element.Value.Count == 0)
                                    {
                                        return false;
                                    }
                                    else
                                    {
                                        // For Multiple Choice, a single chosen option needing
                                        // comments is enough to require a comment. For example,
                                        // with values {A, B} where only B's option requires
                                        // comments, an empty comment fails the section.
                                        if (element.Value.Any(v => element.Options.ToList().Find(x => x.InternalId == v.Id).CommentsRequired == true))
                                        {
                                            if (element.Comments == null || element.Comments == "")
                                            {
                                                return false;
                                            }
                                        }
                                        // Likewise, a single chosen option needing attachments
                                        // requires at least one attachment.
                                        if (element.Value.Any(v => element.Options.ToList().Find(x => x.InternalId == v.Id).AttachmentsRequired == true))
                                        {
                                            if (element.Attachments == null || element.Attachments.Count == 0)
                                            {
                                                return false;
                                            }
                                        }

                                    }
                                    break;
                                }
                        }
                    }



                }

                return isAllAnswred;
            }
            catch (Exception)
            {

                // Any exception, such as a selected value with no matching option, makes the
                // section count as not answered.
                return false;
            }

        }
    }

}
