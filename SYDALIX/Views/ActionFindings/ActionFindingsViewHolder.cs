/*
 * Binds one action-finding row in a RecyclerView: the constructor looks up the four TextViews and
 * forwards row taps to the supplied listener, SetFindings copies a cell view model into them, and
 * CustomizeViews then styles the status badge from that model. SetFindings must run before
 * CustomizeViews, because CustomizeViews switches on the model that SetFindings stores.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using AndroidX.RecyclerView.Widget;

using AndroidX.Core.Content;

using SYDALIX.ReusableListAdapter;
using Android.Graphics;
using AlteRix;
using Android.Text;

using SYDALIX.Views.Audit;
using FFImageLoading;


namespace SYDALIX.Views.ActionFindings
{
    class ActionFindingsViewHolder : RecyclerView.ViewHolder
    {
        TextView Title;
        TextView Preference;
        TextView DueDate;
        TextView Status;
        /// <summary>
        /// Latest bound model, kept so CustomizeViews can read its Status after SetFindings has
        /// copied the text fields.
        /// </summary>
        AllActionfindingsCellViewModal allActionfindingsCellViewModal;

        public ActionFindingsViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, int position) : base(itemView)
        {
            Title = itemView.FindViewById<TextView>(Resource.Id.Title);
            DueDate = itemView.FindViewById<TextView>(Resource.Id.dueDate);
            Preference = itemView.FindViewById<TextView>(Resource.Id.Preference);
            Status = itemView.FindViewById<TextView>(Resource.Id.Status);

            // AdapterPosition is read when the tap happens, not at construction, so the reported
            // position follows the holder as it is recycled or the list shifts.
            itemView.Click += (sender, e) => clickListener(new ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });

        }

        public void SetFindings(AllActionfindingsCellViewModal data)
        {
            allActionfindingsCellViewModal = data;
            Title.Text = data.Title;
            string due = data.DueDate;

            // Holders are reused for other rows, so both branches set Visibility explicitly; an
            // empty or null due date collapses the view entirely (Gone) instead of leaving a stale
            // date on screen.
            if (string.IsNullOrEmpty(due))
            {
                DueDate.Visibility = ViewStates.Gone;
            }
            else
            {
                DueDate.Visibility = ViewStates.Visible;
                DueDate.Text = due;

                // Overdue findings get the orange color resource; all others get the alert
                // resource.
                int dueDateTextColorId = data.IsOverDue ? Resource.Color.orange : Resource.Color.alert;

                // The resource id is resolved to an actual color through the view's context, then
                // wrapped in a single-color state list.
                DueDate.SetTextColor(ColorStateList.ValueOf(new Color(ContextCompat.GetColor(DueDate.Context, dueDateTextColorId))));
            }

            Preference.Text = data.Priority;

            // Unlike the due date, an empty status uses Invisible, which keeps the badge's space
            // in the layout so the row does not reflow.
            if (!string.IsNullOrEmpty(data.Status))
            {
                Status.Text = data.Status;
                Status.Visibility = ViewStates.Visible;
            }
            else
            {
                Status.Visibility = ViewStates.Invisible;
            }

            CustomizeViews();
        }

        private void CustomizeViews()
        {
            // These starting values are overwritten in every branch below; each branch sets the
            // drawable first, then tints it and the text.
            int backColor = Resource.Color.inExpectationLocalColor;
            int foreColor = Resource.Color.alert;

            var ctx = Status.Context;

            switch (allActionfindingsCellViewModal.Status)
            {
                // Open and in-progress statuses share the grey rounded background tinted with
                // alertlight.
                case (Constants.ActionFindingStatus.OPEN):
                case (Constants.ActionFindingStatus.INPROGRESS):
                    {
                        Status.SetBackgroundResource(Resource.Drawable.grey_radius_background);
                        backColor = Resource.Color.alertlight;
                        foreColor = Resource.Color.alert;

                        Status.BackgroundTintList = ColorStateList.ValueOf(new Android.Graphics.Color(ContextCompat.GetColor(ctx, backColor)));
                        Status.SetTextColor(ColorStateList.ValueOf(new Android.Graphics.Color(ContextCompat.GetColor(ctx, foreColor))));

                        break;
                    }
                // Deleted and complete statuses use the same grey background but tinted with
                // ImageDoneColor.
                case (Constants.ActionFindingStatus.DELETED):
                case (Constants.ActionFindingStatus.COMPLETE):
                    {
                        Status.SetBackgroundResource(Resource.Drawable.grey_radius_background);
                        backColor = Resource.Color.ImageDoneColor;
                        foreColor = Resource.Color.alert;

                        Status.BackgroundTintList = ColorStateList.ValueOf(new Android.Graphics.Color(ContextCompat.GetColor(ctx, backColor)));
                        Status.SetTextColor(ColorStateList.ValueOf(new Android.Graphics.Color(ContextCompat.GetColor(ctx, foreColor))));

                        break;
                    }
                // Any other status gets the white rounded background tinted alertlight; the text
                // color is alert in all three branches.
                default:
                    {
                        Status.SetBackgroundResource(Resource.Drawable.white_radius_background);
                        backColor = Resource.Color.alertlight;
                        foreColor = Resource.Color.alert;

                        Status.BackgroundTintList = ColorStateList.ValueOf(new Android.Graphics.Color(ContextCompat.GetColor(ctx, backColor)));
                        Status.SetTextColor(ColorStateList.ValueOf(new Android.Graphics.Color(ContextCompat.GetColor(ctx, foreColor))));

                        break;
                    }
            }
        }
    }
}
