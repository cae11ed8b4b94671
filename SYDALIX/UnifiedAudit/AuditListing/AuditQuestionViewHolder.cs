/*
 * Shows one audit question row with a completion icon, and hides the row (height 0) when the
 * question's ShowQuestion is not true. Two of the SetData overloads recompute completion with
 * IsAnsweredForSubSection and pass an assignment of the result to the element's IsAnswered to
 * RealmManager.Update. The (pos, data) overload only displays the IsAnswered value already stored.
 * Tapping the row reports the stored group and child positions through SubItemClick.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Views;
using AlteRix;
using FFImageLoading;
using AndroidX.RecyclerView.Widget;
using Android.Runtime;
using System.Linq;
using static Android.Widget.TextView;

namespace SYDALIX.UnifiedAudit.AuditListing
{
    class AuditQuestionViewHolder : BaseViewHolder
    {
        /// <summary>
        /// Its height is switched between 0 and -2 (ViewGroup.LayoutParams.WrapContent) to hide or
        /// show the row.
        /// </summary>
        RelativeLayout QuestionHeaderLayout;
        private ImageView allAnsweredImg;
        private TextView question;
        private bool IsQuestionAnswered;
        private Element data;
        private AuditInformationViewModel auditInformationViewModel;
        /// <summary>
        /// Set by every SetData overload.
        /// </summary>
        private int groupPos;
        /// <summary>
        /// Set only by the (data, groupPos, childPos) overload. Otherwise it keeps 0 on a new
        /// holder, or whatever the row a recycled holder showed before had set.
        /// </summary>
        private int childPos;

        /// <summary>
        /// Invoked with (groupPos, childPos) on each row click without a null check, so it must be
        /// assigned before the row can be tapped.
        /// </summary>
        public Action<int, int> SubItemClick;

        public AuditQuestionViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, int position) : base(itemView, clickListener, position)
        {
            QuestionHeaderLayout = (RelativeLayout)itemView.FindViewById(Resource.Id.Childitem);
            allAnsweredImg = (ImageView)itemView.FindViewById(Resource.Id.AllAnsweredImg);
            question = (TextView)itemView.FindViewById(Resource.Id.Catogeryname);
            // Reads the fields at click time, so the positions reported are those from the latest
            // SetData.
            itemView.Click += (semder, e) => SubItemClick(groupPos, childPos);
        }

        /// <summary>
        /// Recomputes completion and passes an assignment of the result to data.IsAnswered to
        /// RealmManager.Update, so the display-only path in SetIsAllAnsweredImgs later reads the
        /// same value without recomputing.
        /// </summary>
        private void SetIsAllAnsweredImg()
        {
            if (data.ShowQuestion == true)
            {
                RealmManager.Update(() => data.IsAnswered = IsAnsweredForSubSection());
                allAnsweredImg.SetBackgroundResource(data.IsAnswered ? Resource.Drawable.Complete : Resource.Drawable.incomplete);
                QuestionHeaderLayout.LayoutParameters.Height = -2;
            }
            else
            {
                QuestionHeaderLayout.LayoutParameters.Height = 0;
            }
        }

        /// <summary>
        /// Does not set childPos; the view model is stored on the holder.
        /// </summary>
        internal void SetData(AuditInformationViewModel auditInformationViewModel, int pos, Element data)
        {
            this.data = data;
            this.groupPos = pos;
            this.auditInformationViewModel = auditInformationViewModel;
            question.Text = data.DisplayTitle;
            // Read before SetIsAllAnsweredImg recomputes IsAnswered, so this holds the value
            // stored before this bind.
            IsQuestionAnswered = data.IsAnswered;
            SetIsAllAnsweredImg();
        }

        internal void SetData(Element data, int groupPos, int childPos)
        {
            this.data = data;
            this.groupPos = groupPos;
            this.childPos = childPos;
            question.Text = data.DisplayTitle;
            IsQuestionAnswered = data.IsAnswered;
            SetIsAllAnsweredImg();
        }

        /// <summary>
        /// Same show-or-hide rule as SetIsAllAnsweredImg, but without recomputing, so the icon
        /// reflects whatever IsAnswered already holds.
        /// </summary>
        private void SetIsAllAnsweredImgs()
        {
            if (data.ShowQuestion == true)
            {
                allAnsweredImg.SetBackgroundResource(data.IsAnswered ? Resource.Drawable.Complete : Resource.Drawable.incomplete);
                QuestionHeaderLayout.LayoutParameters.Height = -2;
            }
            else
            {
                QuestionHeaderLayout.LayoutParameters.Height = 0;
            }
        }

        /// <summary>
        /// The cheap binding path: it takes the stored answer state as it is and does not set
        /// childPos.
        /// </summary>
        internal void SetData(int pos, Element data)
        {
            this.data = data;
            this.groupPos = pos;
            question.Text = data.DisplayTitle;
            IsQuestionAnswered = data.IsAnswered;
            SetIsAllAnsweredImgs();
        }

        /// <summary>
        /// The per-question form of the section check: a hidden question, or a QuestionType that
        /// matches no case, counts as answered. Otherwise the question must meet its type's rule.
        /// </summary>
        public bool IsAnsweredForSubSection()
        {
            bool isAllAnswred = true;
            try
            {
                var element = data;
                if (element.ShowQuestion == true)
                {
                    switch (element.QuestionType)
                    {
                        case "Free Text":
                            {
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
                                    // Only Value[0] is checked. For example, if its option
                                    // requires comments and Comments is "", the result is false.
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
                                    // For Multiple Choice, one chosen option needing comments is
                                    // enough to require a comment.
                                    if (element.Value.Any(v => element.Options.ToList().Find(x => x.InternalId == v.Id).CommentsRequired == true))
                                    {
                                        if (element.Comments == null || element.Comments == "")
                                        {
                                            return false;
                                        }
                                    }
                                    // For Multiple Choice, one chosen option needing attachments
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

                return isAllAnswred;
            }
            catch (Exception)
            {
                // When no option matches a selected value's id, Find returns null and the property
                // read throws; the question then counts as unanswered.
                return false;
            }
        }
    }

}
