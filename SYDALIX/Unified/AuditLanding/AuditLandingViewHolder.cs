/*
 * Binds one audit section row in a RecyclerView list: the section's display name, a status icon
 * and, for the questions section only, an answered/total count. The adapter creates the holder
 * with a click callback and then calls SetData on each bind. SetData asks the passed view model
 * about completion using the holder's current AdapterPosition, so the view model's per-position
 * data must line up with the list order. Each icon also gets a ContentDescription built from the
 * section ID and its state, such as "imgQuestionsCompleted".
 */
using Android.App;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using SYDALIX.Controller.BaseActivity;
using SYDALIX.ReusableListAdapter;
using SYDALIX.UnifiedAudit.AuditListing;
using SYDALIX.Utility;
using AlteRix;
using System;
using AndroidX.RecyclerView.Widget;

namespace SYDALIX.Unified.AuditLanding
{
    /// <summary>
    /// Holds references to the row's views, looked up once per holder rather than on every bind,
    /// plus the section and activity last handed to it.
    /// </summary>
    public class AuditLandingViewHolder : RecyclerView.ViewHolder
    {
        Activity activity;
        TextView auditTitle;
        TextView questionCountTv;
        RelativeLayout moreRl;
        ImageView processIcon,moreIcon;
        UnifiedAuditSections unifiedAuditSections;
        /// <summary>
        /// The click handler reads AdapterPosition when the tap happens, not when the holder is
        /// built, so the reported position follows the row if items move.
        /// </summary>
        public AuditLandingViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, int position) : base(itemView)
        {
            auditTitle = itemView.FindViewById<TextView>(Resource.Id.auditTitle);
            questionCountTv = itemView.FindViewById<TextView>(Resource.Id.questionCountTv);
            moreRl = itemView.FindViewById<RelativeLayout>(Resource.Id.moreRl);
            processIcon = itemView.FindViewById<ImageView>(Resource.Id.processIcon);
            moreIcon = itemView.FindViewById<ImageView>(Resource.Id.moreIcon);
            itemView.Click += (sender, e) => clickListener(new ListAdapterClickEventArgs { View = itemView, Position = base.AdapterPosition });
        }

        public void SetContext(Activity activity)
        {
            this.activity = activity;
        }
        /// <summary>
        /// Chooses icons by SectionID. AuditDetails always gets a tick and Payment always gets the
        /// completed icon, without asking the view model. BusinessProfile, Questions, Summary and
        /// LocationInformation get the completed icon or NoIcon from the matching view-model check.
        /// Any other ID only gets the down arrow.
        /// </summary>
        public void SetData(UniFiedAuditCreateViewModel uniFiedAuditCreateViewModel,UnifiedAuditSections unifiedAuditSections)
        {
            this.unifiedAuditSections = unifiedAuditSections;
            auditTitle.Text = unifiedAuditSections.DisplayName;

            switch (unifiedAuditSections.SectionID)
            {
                case "AuditDetails":
                    processIcon.SetImageResource(Resource.Drawable.tick);
                    processIcon.ContentDescription = "img" + unifiedAuditSections.SectionID + "Info";
                    moreIcon.SetImageResource(Resource.Drawable.downIc);
                    moreIcon.ContentDescription = "img" + unifiedAuditSections.SectionID + "More";
                    break;
                case "Payment":
                    processIcon.SetImageResource(Resource.Drawable.incompleteSingleIcon);
                    processIcon.ContentDescription = "img" + unifiedAuditSections.SectionID + "Completed";
                    moreIcon.SetImageResource(Resource.Drawable.downIc);
                    moreIcon.ContentDescription = "img" + unifiedAuditSections.SectionID + "More";
                    break;
                default:
                    // Only these four IDs reach a completion check; an unmatched ID skips straight
                    // to the down-arrow setup after this switch.
                    switch (unifiedAuditSections.SectionID)
                    {
                        
                        case "BusinessProfile":
                            if (uniFiedAuditCreateViewModel.IsAllQuestionsAnsweredBusinessProfile(AdapterPosition))
                            {
                                processIcon.SetImageResource(Resource.Drawable.incompleteSingleIcon);
                                processIcon.ContentDescription = "img" + unifiedAuditSections.SectionID + "Completed";
                            }
                            else
                            {
                                processIcon.SetImageResource(Resource.Drawable.NoIcon);
                                processIcon.ContentDescription = "img" + unifiedAuditSections.SectionID + "NotCompleted";
                            }
                            // Invisible hides the count but keeps its space, so the row layout
                            // does not shift between sections.
                            questionCountTv.Visibility = ViewStates.Invisible;
                            break;
                        case "Questions":
                            // A section counts as complete only if IsAllQuestionsAnswered is true
                            // and the answered count equals the total. For example, 8 of 8 gives
                            // the completed icon, while 7 of 8 gives NoIcon even when the first
                            // check passes.
                            if (uniFiedAuditCreateViewModel.IsAllQuestionsAnswered(AdapterPosition))
                            {
                                if(uniFiedAuditCreateViewModel.GetTotalQuestionAnsweredCount(AdapterPosition) !=uniFiedAuditCreateViewModel.GetTotalQuestionCount(AdapterPosition))
                                {
                                    processIcon.SetImageResource(Resource.Drawable.NoIcon);
                                    processIcon.ContentDescription = "img" + unifiedAuditSections.SectionID + "NotCompleted";
                                }
                                else
                                {
                                    processIcon.SetImageResource(Resource.Drawable.incompleteSingleIcon);
                                    processIcon.ContentDescription = "img" + unifiedAuditSections.SectionID + "Completed";
                                }
                               
                            }
                            else
                            {
                                processIcon.SetImageResource(Resource.Drawable.NoIcon);
                                processIcon.ContentDescription = "img" + unifiedAuditSections.SectionID + "NotCompleted";
                            }

                            // Colours the two halves of the count differently. With 5 answered out
                            // of 8 the string is "5/8" and the slash is at index 1, so textGreen
                            // covers "5" (0 to 1) and greenColor covers "/8" (1 to 3).
                            // ExclusiveExclusive keeps text inserted at either edge out of the
                            // spans.
                            string fullString = uniFiedAuditCreateViewModel.GetTotalQuestionAnsweredCount(AdapterPosition) + "/" + uniFiedAuditCreateViewModel.GetTotalQuestionCount(AdapterPosition);
                            var spantext = new SpannableString(fullString);
                            var colorStyleOne = new ForegroundColorSpan(Helper.GetColor(ItemView.Context, Resource.Color.textGreen));
                            var colorStyleTwo = new ForegroundColorSpan(Helper.GetColor(ItemView.Context, Resource.Color.greenColor));
                            spantext.SetSpan(colorStyleOne, 0, fullString.IndexOf('/'), SpanTypes.ExclusiveExclusive);
                            spantext.SetSpan(colorStyleTwo, fullString.IndexOf('/'), fullString.Length, SpanTypes.ExclusiveExclusive);
                            questionCountTv.TextFormatted = spantext;
                            questionCountTv.Visibility = ViewStates.Visible;
                            break;
                        case "Summary":
                            if (uniFiedAuditCreateViewModel.IsAllAnsweredForSummary(AdapterPosition))
                            {
                                processIcon.SetImageResource(Resource.Drawable.incompleteSingleIcon);
                                processIcon.ContentDescription = "img" + unifiedAuditSections.SectionID + "Completed";
                            }
                            else
                            {
                                processIcon.SetImageResource(Resource.Drawable.NoIcon);
                                processIcon.ContentDescription = "img" + unifiedAuditSections.SectionID + "NotCompleted";
                            }
                            questionCountTv.Visibility = ViewStates.Invisible;
                            break;
                        case "LocationInformation":
                            if (uniFiedAuditCreateViewModel.IsAllAnsweredLocationInformation(AdapterPosition))
                            {
                                processIcon.SetImageResource(Resource.Drawable.incompleteSingleIcon);
                                processIcon.ContentDescription = "img" + unifiedAuditSections.SectionID + "Completed";
                            }
                            else
                            {
                                processIcon.SetImageResource(Resource.Drawable.NoIcon);
                                processIcon.ContentDescription = "img" + unifiedAuditSections.SectionID + "NotCompleted";
                            }
                            questionCountTv.Visibility = ViewStates.Invisible;
                            break;
                    }
                    // Runs after the inner switch for every default-path section, including
                    // unmatched IDs, so these rows also end up with the down arrow.
                    moreIcon.SetImageResource(Resource.Drawable.downIc);
                    moreIcon.ContentDescription = "img" + unifiedAuditSections.SectionID + "More";
                    break;
            }
        }
    }
}
