/*
 * Binds one UnifiedRecordListModel to a list row: a due or overdue subtitle, a status icon, a
 * state badge, four text fields, and a spinner that replaces the row while the item is loading.
 * The constructor looks up the row's views once and wires three click handlers to the adapter's
 * callback. SetData runs on every bind and sets each view again, because rows are recycled. The
 * status icon is chosen in three passes, with later passes overriding earlier ones: first the due
 * or overdue state, then whether a local create response exists for the item's Id, then a switch
 * on DowunloadingStatus.
 */
using AndroidX.RecyclerView.Widget;

using SYDALIX.ReusableListAdapter;
using SYDALIX.Utility;
using AlteRix;

using System;

using Android.App;
using Android.Views;
using Android.Widget;

namespace SYDALIX.UnifiedAudit.AuditListing
{
    public class AuditListingItemViewHolder : RecyclerView.ViewHolder
    {
        Activity activity;

        /// <summary>
        /// Holds the item from the latest SetData call. The click lambdas read this field when a
        /// click happens, so they report the item currently bound to the row, not the one bound
        /// when the row was created.
        /// </summary>
        UnifiedRecordListModel unifiedRecordListModel;
        ImageView status_icon;
        ImageView more_icon;
        TextView title_tv;
        TextView sub_title_tv;
        TextView progress_tv;
        TextView sub_text_one;
        TextView sub_text_two;
        TextView sub_text_three;
        TextView sub_text_four;
        LinearLayout AuditItemLayout;
        LinearLayout sublayout;
        ProgressBar progress;
        RelativeLayout downlaod_rl;

        UniFiedAuditCreateViewModel uniFiedAuditCreateViewModel;
        UnifiedAuditCreateResponse unifiedAuditCreateResponse;

        /// <summary>
        /// The casts assume the row layout defines every one of these ids with the matching widget
        /// type. A missing id gives null, and the Click subscriptions below would then throw.
        /// </summary>
        public AuditListingItemViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, int position) : base(itemView)
        {
            AuditItemLayout = (LinearLayout)itemView.FindViewById(Resource.Id.audititemlayout);
            sublayout = (LinearLayout)itemView.FindViewById(Resource.Id.sublayout);
            status_icon = (ImageView)itemView.FindViewById(Resource.Id.status_icon);
            more_icon = (ImageView)itemView.FindViewById(Resource.Id.more_icon);
            title_tv = (TextView)itemView.FindViewById(Resource.Id.title_tv);
            sub_title_tv = (TextView)itemView.FindViewById(Resource.Id.sub_title_tv);
            progress_tv = (TextView)itemView.FindViewById(Resource.Id.progress_tv);
            sub_text_one = (TextView)itemView.FindViewById(Resource.Id.sub_text_one);
            sub_text_two = (TextView)itemView.FindViewById(Resource.Id.sub_text_two);
            sub_text_three = (TextView)itemView.FindViewById(Resource.Id.sub_text_three);
            sub_text_four = (TextView)itemView.FindViewById(Resource.Id.sub_text_four);
            downlaod_rl = (RelativeLayout)itemView.FindViewById(Resource.Id.downlaod_rl);
            progress = (ProgressBar)itemView.FindViewById(Resource.Id.progress);

            // AdapterPosition is read at click time, so it reflects the row's current place in the
            // adapter. A tap on the sublayout reports the whole itemView as the View.
            sublayout.Click += (sender, e) => clickListener(new ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition, Sender = unifiedRecordListModel });
            status_icon.Click += (sender, e) => clickListener(new ListAdapterClickEventArgs { View = status_icon, Position = AdapterPosition, Sender = unifiedRecordListModel });
            // The more icon passes the string "more" as Sender instead of the model, so the
            // listener can tell this tap apart from the other two by Sender.
            more_icon.Click += (sender, e) => clickListener(new ListAdapterClickEventArgs { View = more_icon, Position = AdapterPosition, Sender = "more" });
        }

        public void SetContext(Activity activity)
        {
            this.activity = activity;
        }

        internal void SetData(UnifiedRecordListModel item)
        {
            unifiedRecordListModel = item;

            // Default icon and subtitle. An overdue item gets the overdue icon, the OverDue text
            // and the overdue colour. Any other item gets the due-in icon, the Due text and the
            // in-progress colour.
            if (item.IsOverDue)
            {
                status_icon.ContentDescription = "img" + item.IsOverDue;
                status_icon.SetImageResource(Resource.Drawable.SYDALIXListOverdue);
                sub_title_tv.Text = DisplayStrings.Audit.OverDue.Localised() + " " + getDate(item.DueDate);
                sub_title_tv.SetTextColor(Helper.GetColor(ItemView.Context, Resource.Color.overduerecartitle));
                status_icon.Visibility = ViewStates.Visible;
            }
            else
            {
                status_icon.ContentDescription = "img" + item.IsOverDue;
                status_icon.SetImageResource(Resource.Drawable.SYDALIXListviewdueinicon);
                sub_title_tv.Text = DisplayStrings.Audit.Due.Localised() + " " + getDate(item.DueDate);
                sub_title_tv.SetTextColor(Helper.GetColor(ItemView.Context, Resource.Color.inprogessdue));
                status_icon.Visibility = ViewStates.Visible;
            }

            // Looks up a stored create response for this item's Id. A non-null result is treated
            // as the audit being present, and the item's DowunloadingStatus is overwritten to
            // match.
            uniFiedAuditCreateViewModel = new UniFiedAuditCreateViewModel(item.Id);
            unifiedAuditCreateResponse = uniFiedAuditCreateViewModel.GetObject(item.Id);

            if (unifiedAuditCreateResponse is not null)
            {
                status_icon.Visibility = ViewStates.Visible;

                // The status change is made inside RealmManager.Update. The switch below then
                // reads "DueDowunloded" or "Dowunloded" for any item that has a stored response,
                // so its InProgress and NotDownloaded cases can't be reached for that item.
                if (item.IsOverDue)
                {
                    RealmManager.Update(() =>
                    {
                        item.DowunloadingStatus = "DueDowunloded";

                    });

                    status_icon.ContentDescription = "img" + item.DowunloadingStatus;
                    status_icon.SetImageResource(Resource.Drawable.SYDALIXListDownloadedOverdye);
                }
                else
                {
                    RealmManager.Update(() =>
                    {
                        item.DowunloadingStatus = "Dowunloded";

                    });

                    status_icon.ContentDescription = "img" + item.DowunloadingStatus;
                    status_icon.SetImageResource(Resource.Drawable.SYDALIXListDownloadedIcon);
                }
            }

            // Final pass on the status. For example, an overdue item with a stored response
            // becomes "DueDowunloded", and this case shows the downloaded-overdue icon and hides
            // downlaod_rl. A status not listed here keeps the earlier pass's icon and leaves
            // downlaod_rl as the recycled row last set it.
            switch (item.DowunloadingStatus)
            {
                case "NotDownloaded":
                    if (item.IsOverDue)
                    {
                        status_icon.ContentDescription = "imgOverDueNotDownloaded";
                        status_icon.SetImageResource(Resource.Drawable.SYDALIXListOverdue);
                        sub_title_tv.Text = DisplayStrings.Audit.OverDue.Localised() + " " + getDate(item.DueDate);
                        sub_title_tv.SetTextColor(Helper.GetColor(ItemView.Context, Resource.Color.overduerecartitle));
                        status_icon.Visibility = ViewStates.Visible;
                        downlaod_rl.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        status_icon.ContentDescription = "imgNotDownloaded";
                        downlaod_rl.Visibility = ViewStates.Gone;
                        status_icon.Visibility = ViewStates.Visible;
                        status_icon.SetImageResource(Resource.Drawable.SYDALIXListviewdueinicon);
                    }

                    break;
                // While the status is InProgress, the status icon is removed from the layout and
                // downlaod_rl takes its place.
                case "InProgress":
                    status_icon.Visibility = ViewStates.Gone;
                    downlaod_rl.ContentDescription = "imgInProgress";
                    downlaod_rl.Visibility = ViewStates.Visible;

                    break;
                case "Dowunloded":
                    downlaod_rl.Visibility = ViewStates.Gone;
                    status_icon.Visibility = ViewStates.Visible;
                    status_icon.SetImageResource(Resource.Drawable.SYDALIXListDownloadedIcon);
                    status_icon.ContentDescription = "imgDowunloded";

                    break;
                case "DueDowunloded":
                    downlaod_rl.Visibility = ViewStates.Gone;
                    status_icon.Visibility = ViewStates.Visible;
                    status_icon.SetImageResource(Resource.Drawable.SYDALIXListDownloadedOverdye);
                    status_icon.ContentDescription = "imgDueDowunloded";

                    break;
                default:
                    break;
            }


            title_tv.Text = item.Title;
            progress_tv.Text = item.State;

            // The background picks the badge colour for the state text. A SuperStatus not listed
            // here keeps whatever background the recycled row had.
            switch (item.SuperStatus)
            {
                case "Live":
                    progress_tv.SetBackgroundResource(Resource.Drawable.SYDALIXLiveAudit);
                    break;
                case "Prelimary":
                    progress_tv.SetBackgroundResource(Resource.Drawable.SYDALIXNotStarted);
                    break;
                case "Decision":
                    progress_tv.SetBackgroundResource(Resource.Drawable.SYDALIXDecisionPending);
                    break;
                case "Finished":
                    progress_tv.SetBackgroundResource(Resource.Drawable.SYDALIXFinished);
                    break;
                case "Terminated":
                    progress_tv.SetBackgroundResource(Resource.Drawable.SYDALIXTemporarilyTerminated);
                    break;
                case "Archived":
                    progress_tv.SetBackgroundResource(Resource.Drawable.SYDALIXArchived);
                    break;
            }

            sub_text_one.Text = item.Field1;
            sub_text_two.Text = item.Field2;
            sub_text_three.Text = item.Field3;
            sub_text_four.Text = item.Field4;

            // While the item is loading, the row content is hidden and only the spinner shows. The
            // data set above stays in place for when loading ends.
            if (item.IsLoading)
            {
                AuditItemLayout.Visibility = ViewStates.Gone;
                progress.Visibility = ViewStates.Visible;
            }
            else
            {
                progress.Visibility = ViewStates.Gone;
                AuditItemLayout.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// DateTime.Parse uses the current culture, and the "/" in the format is the culture's date
        /// separator. Null or unparseable input throws inside the try, so the caller gets the fixed
        /// placeholder instead of an exception.
        /// </summary>
        private string getDate(string ourDate)
        {
            string dateOnly = "";

            try
            {
                DateTime dateTime = System.DateTime.Parse(ourDate);
                dateOnly = dateTime.ToString("yyyy/MM/dd");
            }
            catch (Exception)
            {
                dateOnly = "0000/00/00";
            }

            return dateOnly;
        }
    }
}
