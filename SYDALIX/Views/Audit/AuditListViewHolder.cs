/*
 * Binds one row of a RecyclerView list to an AuditListCellViewModel or to a task. It fills the
 * title, date, location, status and category text, tints the status badge by the record's super
 * status, and picks the row icon from the download state, the overdue flag and the record type.
 * Tapping the icon of a record that is not yet downloaded hands the work to the DownloadAudit or
 * DownloadNORLANIAFinding delegate that the owning adapter sets. Their completion callback
 * refreshes the row only if the holder still shows the same record. SetAudit and
 * SetDownloadedAudit both store the view model that the click handlers read later, so one of them
 * must run before the icon can be tapped.
 */
using System;

using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Content;
using AlteRix;
using SYDALIX.Utility;
using AlteRix.Services;
using SYDALIX.ReusableListAdapter;
using AndroidX.RecyclerView.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.AppCompat.View.Menu;
using AndroidX.Core.Content;
using Android.Content.Res;
using PopupMenu = AndroidX.AppCompat.Widget.PopupMenu;

namespace SYDALIX.Views.Audit
{
    public class AuditListViewHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// The record bound most recently, replaced on every SetAudit or a downloaded
        /// SetDownloadedAudit. AuditIcon_Click dereferences it and the download callbacks compare
        /// it with the record captured at tap time. It stays null until the first of those binds.
        /// </summary>
        AuditListCellViewModel ViewModel;
        readonly ProgressBar CircularProgress;

        readonly View BottomBar;
        readonly View Line;
        /// <summary>
        /// Invoked directly when one of the four bottom-bar counters is tapped, so the owner must
        /// assign it before binding rows that show the bar. It receives which counter was tapped
        /// and the position from the latest bind.
        /// </summary>
        public Action<SYDALIX.ReusableListAdapter.BottomItem, int> BottomItemSelected;
        readonly ImageButton AuditIcon;

        readonly TextView Title, Location, DueDate, Status;
        #region BottomBar

        readonly TextView Media, Action, Attachment, Finding;
        #endregion

        readonly TextView category;
        readonly TextView AuditMS;
        readonly TextView peoples;
        /// <summary>
        /// Invoked without a null check to start a download for a non-NORLANIA record. Its
        /// arguments are the record's InternalID, a progress handler and a completion that receives
        /// the success flag.
        /// </summary>
        public Action<int, ProgressChangedHandler, Action<bool>> DownloadAudit;

        /// <summary>
        /// Same contract as DownloadAudit, but keyed by the record's InternalGUID string. Used when
        /// the bound record reports IsNORLANIAFindings.
        /// </summary>
        public Action<string, ProgressChangedHandler, Action<bool>> DownloadNORLANIAFinding;

        /// <summary>
        /// Raised from the checkbox handler with the record's InternalID, the new checked state and
        /// the holder's AdapterPosition at the moment of the change.
        /// </summary>
        public Action<int, bool, int> CheckBoxChanged;
        /// <summary>
        /// Receives the more icon as the anchor view and the current AdapterPosition; it is invoked
        /// null-safely, so leaving it unset just ignores taps.
        /// </summary>
        public  Action<View, int > MoreClick;

        /// <summary>
        /// Looked up only when SetDownloadedAudit binds a downloaded record, so it is null on
        /// holders that were only bound through SetAudit or SetTask.
        /// </summary>
        public CheckBox DownloadCheckBox;

        readonly LinearLayout MediaLayout, ActionsLayout, FindingsLayout, AttachmentLayout,SubLayoutOne,SubLayoutTwo;

        /// <summary>
        /// These four layouts are looked up again on each downloaded SetDownloadedAudit and stay
        /// null until then. They are rearranged there to show or hide the checkbox column.
        /// </summary>
        LinearLayout sublayout;
        LinearLayout AuditItemLayout;
        RelativeLayout CheckBoxLayout;
        RelativeLayout AuditIconLayout;
      
        ImageView more_icon;
        Context context;
        PopupMenu menu;
        MenuPopupHelper menuHelper;
        /// <summary>
        /// Position from the latest bind. The bottom-bar click lambdas read this field instead of
        /// capturing the bind parameter, so a handler registered once keeps reporting the row the
        /// holder currently shows after it is recycled.
        /// </summary>
        int bottomItemPosition;
        /// <summary>
        /// The handler last attached to DownloadCheckBox. It is kept so the next bind can detach it
        /// before setting Checked, which stops the programmatic change from reaching
        /// CheckBoxChanged and stops handlers from piling up on a recycled holder.
        /// </summary>
        EventHandler<CompoundButton.CheckedChangeEventArgs> checkedChangeHandler;


        /// <summary>
        /// Finds every child view once and wires the icon, more-icon and whole-row clicks; the bind
        /// methods only change content and visibility. The position argument is not read here, and
        /// the row click reports AdapterPosition instead.
        /// </summary>
        public AuditListViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, int position) : base(itemView)
        {
            DueDate = itemView.FindViewById<TextView>(Resource.Id.txt_audit_date);
            Title = itemView.FindViewById<TextView>(Resource.Id.txt_audit_title);
            Location = itemView.FindViewById<TextView>(Resource.Id.txt_audit_loc);
            Status = itemView.FindViewById<TextView>(Resource.Id.txt_audit_status);
            AuditIcon = itemView.FindViewById<ImageButton>(Resource.Id.imgButtonAuditList);
            CircularProgress = itemView.FindViewById<ProgressBar>(Resource.Id.progress_circular);


            BottomBar = itemView.FindViewById<View>(Resource.Id.view_box_bottom);
            // The bar itself takes no clicks; only its four child layouts get handlers, added in
            // the bind methods.
            BottomBar.Clickable = false;
           
            Line = itemView.FindViewById<View>(Resource.Id.view_line);
            
           more_icon = (ImageView)ItemView.FindViewById(Resource.Id.group_popup);
            more_icon.ContentDescription = "btnOptionsMenu";
            // This subscription is also the one that SetDownloadedAudit removes and re-adds, so a
            // downloaded bind still leaves a single MoreImageClick handler.
            more_icon.Click += MoreImageClick;

            category = itemView.FindViewById<TextView>(Resource.Id.audit_category);
            AuditMS = itemView.FindViewById<TextView>(Resource.Id.audit_msCategories);
            peoples = itemView.FindViewById<TextView>(Resource.Id.audit_peoplesInvolved);
            SubLayoutOne = itemView.FindViewById<LinearLayout>(Resource.Id.sublayout_horizontal);
            SubLayoutTwo = itemView.FindViewById<LinearLayout>(Resource.Id.sublayout_horizontal2);

            #region BottomBar
            // The four counters and their tappable containers are searched inside BottomBar, not
            // the whole row.
            Media = BottomBar.FindViewById<TextView>(Resource.Id.txt_item1);
            Action = BottomBar.FindViewById<TextView>(Resource.Id.txt_item2);
            Finding = BottomBar.FindViewById<TextView>(Resource.Id.txt_item3);
            Attachment = BottomBar.FindViewById<TextView>(Resource.Id.txt_item4);
            MediaLayout = BottomBar.FindViewById<LinearLayout>(Resource.Id.ll_images);
            ActionsLayout = BottomBar.FindViewById<LinearLayout>(Resource.Id.ll_actions);
            FindingsLayout = BottomBar.FindViewById<LinearLayout>(Resource.Id.ll_findings);
            AttachmentLayout = BottomBar.FindViewById<LinearLayout>(Resource.Id.ll_attachments);

            #endregion

            AuditIcon.Click += AuditIcon_Click;

            // AdapterPosition is read when the tap happens, not when the holder is created, so a
            // recycled holder reports the row it shows now.
            itemView.Click += (sender, e) => {
                clickListener(new ListAdapterClickEventArgs {
                View = itemView,
                Position = AdapterPosition
                });
            };

            // Kept for the ContextCompat colour lookups in the bind methods.
            context = itemView.Context;

        }

        /// <summary>
        /// Starts a download for the bound record. Taps are ignored while one is running or after
        /// it has finished. The icon is hidden and the in-progress flag is set before the delegate
        /// is called, so a second tap returns early. vm pins the record tapped, because
        /// RecyclerView may rebind this holder to another record before the completion runs.
        /// </summary>
        void AuditIcon_Click(object sender, EventArgs e)
        {
            if (ViewModel.IsAuditDownloadInProgress || ViewModel.IsAuditDownloaded)
                return;
            
            AuditIcon.Visibility = ViewStates.Gone;
            ViewModel.SetDownloadInProgressStatus(true);
            var vm = ViewModel;
            // The flag chooses both the delegate and the key: the int InternalID for audits, the
            // string InternalGUID for NORLANIA findings.
            if (!ViewModel.IsNORLANIAFindings)
            {
                DownloadAudit(ViewModel.InternalID, (totalFileSize, totalBytesDownloaded, progressPercentage) =>
                {
                }, (success) =>
                {
                    // Example: tap row A, scroll until the holder shows row B, then A's download
                    // succeeds. The GUIDs differ, so B's views are left alone while A's
                    // in-progress flag is still cleared on vm.
                    if(success && ViewModel?.InternalGUID == vm.InternalGUID)
                    {
                        EnableData();
                    }
                    // Cleared on the captured record whatever the outcome, so a failed download
                    // can be retried with a new tap.
                    vm.SetDownloadInProgressStatus(false);
                    if (ViewModel?.InternalGUID == vm.InternalGUID)
                        AuditIcon.Visibility = ViewStates.Visible;
                });
            }
            else
            {
                // Same completion logic as the audit branch: refresh and re-show the icon only if
                // the holder still shows the tapped record.
                DownloadNORLANIAFinding(ViewModel.InternalGUID, (totalFileSize, totalBytesDownloaded, progressPercentage) =>
                {
                }, (success) =>
                {
                    if (success && ViewModel?.InternalGUID == vm.InternalGUID)
                    {
                        EnableData();
                    }
                    vm.SetDownloadInProgressStatus(false);
                    if (ViewModel?.InternalGUID == vm.InternalGUID)
                        AuditIcon.Visibility = ViewStates.Visible;
                });
            }
        }

        /// <summary>
        /// Adjusts the row for the bound record's status after its data is available. Planned shows
        /// the bottom bar and an audit icon. None, Scheduled, InProgress and Completed change
        /// nothing. Any other status hides the icon, and no later call in this class makes it
        /// visible again until the next bind or download completion.
        /// </summary>
        void EnableData()
        {
            switch (ViewModel.EStatus)
            {
                case AuditStatus.Planned:
                    {

                        BottomBar.Visibility = ViewStates.Visible;

                        // Both bind methods set the icon again after calling this method, so this
                        // image only lasts when EnableData runs from a download completion.
                        AuditIcon.SetImageResource(ViewModel.IsOverdue ? Resource.Drawable.ic_list_overdue : Resource.Drawable.ic_list_audit);
                    }
                    break;
                case AuditStatus.None:
                case AuditStatus.Scheduled:
                case AuditStatus.InProgress:
                case AuditStatus.Completed:
                    break;
                default:
                    AuditIcon.Visibility = ViewStates.Gone;
                    break;

            }
        }

        /// <summary>
        /// Binds a record from scratch. First it resets the bottom bar, SubLayoutTwo and the
        /// Findings and Actions counters to their default visibility, so a recycled holder does not
        /// keep the previous row's hidden sections. Then it fills the text by RecordType, colours
        /// the due date and status badge, and picks the icon and bottom bar from the download
        /// state.
        /// </summary>
        public void SetAudit(AuditListCellViewModel data, int position, bool bottombar = true, string RecordType = "")
        {
            BottomBar.Visibility = ViewStates.Gone;
            ViewModel = data;
            AuditIcon.Visibility = data.IsAuditDownloadInProgress ? ViewStates.Gone : ViewStates.Visible;
            SubLayoutTwo.Visibility = ViewStates.Visible;
            FindingsLayout.Visibility = ViewStates.Visible;
            ActionsLayout.Visibility = ViewStates.Visible;
            bottomItemPosition = position;
            // Each layout gets its click handler only on the first bind; later binds see
            // HasOnClickListeners and skip it, relying on bottomItemPosition for the current row.
            if (!MediaLayout.HasOnClickListeners)
                MediaLayout.Click += (sender, e) => BottomItemSelected(BottomItem.MediaReference, bottomItemPosition);


            if (!ActionsLayout.HasOnClickListeners)
                ActionsLayout.Click += (sender, e) => BottomItemSelected(BottomItem.ActionReference, bottomItemPosition);
            if (!FindingsLayout.HasOnClickListeners)
                FindingsLayout.Click += (sender, e) => BottomItemSelected(BottomItem.FindingsReference, bottomItemPosition);
            if (!AttachmentLayout.HasOnClickListeners)
                AttachmentLayout.Click += (sender, e) => BottomItemSelected(BottomItem.AttachmentReference, bottomItemPosition);


            // The Findings, NORLANIA Findings and Action cases hide the second line when both the
            // MS categories and the people involved are empty. NORLANIA Findings takes its date
            // from GetNORLANIAFindingDueDate. Any other RecordType, including the empty default,
            // always keeps the second line visible.
            switch (RecordType)
            {
               
                case "Findings":


                    Title.Text = data.GetTitle();
                    DueDate.Text = data.DueDate;
                    Status.Text = data.Status;
                    Location.Text = data.Location;
                    category.Text = data.GetRecordType;
                    AuditMS.Text = data.GetMSCategories;
                    peoples.Text = data.GetPeopleInvolved;
                    if(string.IsNullOrEmpty(data.GetMSCategories) && string.IsNullOrEmpty(data.GetPeopleInvolved))
                     SubLayoutTwo.Visibility = ViewStates.Gone;
                    break;

                case "NORLANIA Findings":


                    Title.Text = data.GetTitle();
                    DueDate.Text = data.GetNORLANIAFindingDueDate();
                    Status.Text = data.Status;
                    Location.Text = data.Location;
                    category.Text = data.GetRecordType;
                    AuditMS.Text = data.GetMSCategories;
                    peoples.Text = data.GetPeopleInvolved;
                    if (string.IsNullOrEmpty(data.GetMSCategories) && string.IsNullOrEmpty(data.GetPeopleInvolved))
                        SubLayoutTwo.Visibility = ViewStates.Gone;
                    break;

                case "Action":


                    Title.Text = data.GetTitle();
                    DueDate.Text = data.DueDate;
                    Status.Text = data.Status;
                    Location.Text = data.Location;
                    category.Text = data.GetRecordType;
                    AuditMS.Text = data.GetMSCategories;
                    peoples.Text = data.GetPeopleInvolved;
                    if (string.IsNullOrEmpty(data.GetMSCategories) && string.IsNullOrEmpty(data.GetPeopleInvolved))
                        SubLayoutTwo.Visibility = ViewStates.Gone;
                    break;

                default:

                    Title.Text = data.GetTitle();
                    DueDate.Text = data.DueDate;
                    Status.Text = data.Status;
                    Location.Text = data.Location;
                    category.Text = data.GetRecordType;
                    AuditMS.Text = data.GetMSCategories;
                    peoples.Text = data.GetPeopleInvolved;
                    break;
            }

            // Overdue due dates are shown in red_20 and all others in textprimary; the Action
            // bottom-bar branch below sets the same colours again through ContextCompat.
            if (data.IsOverdue)
            {
                DueDate.SetTextColor(Helper.GetColor(ItemView.Context, Resource.Color.red_20));
            }
            else
            {
                DueDate.SetTextColor(Helper.GetColor(ItemView.Context, Resource.Color.textprimary));

            }

            var colorCode = Resource.Color.lighttextprimary;

            var statusColor = Resource.Color.white;

            // Cleared first because the bordered cases below set no tint. Without this, a recycled
            // row would keep the previous row's badge colour over a white border.
            Status.BackgroundTintList = null;
            // Each status is matched both as a bare word and with the "Entity.State.SuperStatus:"
            // prefix. Preliminary, Live, Decision and Finished get a rounded badge tinted
            // green_30, red_20, blue_20 and grey_10 with white text. Terminated, Archived and any
            // unknown value get a white bordered badge with light text.
            switch (data.SuperStatus)
            {
                case "Preliminary":
                case "Entity.State.SuperStatus:Preliminary":
                    Status.SetBackgroundResource(Resource.Drawable.button_rounded);
                    colorCode = Resource.Color.green_30; ;
                    statusColor = Resource.Color.white;
                    Status.BackgroundTintList = ColorStateList.ValueOf(new Android.Graphics.Color(ContextCompat.GetColor(context, colorCode)));
                    Status.SetTextColor(ColorStateList.ValueOf(new Android.Graphics.Color(ContextCompat.GetColor(context, statusColor))));

                    break;
                case "Live":
                case "Entity.State.SuperStatus:Live":
                    Status.SetBackgroundResource(Resource.Drawable.button_rounded);
                    colorCode = Resource.Color.red_20;
                    statusColor = Resource.Color.white;
                    Status.BackgroundTintList = ColorStateList.ValueOf(new Android.Graphics.Color(ContextCompat.GetColor(context, colorCode)));
                    Status.SetTextColor(ColorStateList.ValueOf(new Android.Graphics.Color(ContextCompat.GetColor(context, statusColor))));

                    break;
                case "Entity.State.SuperState:Live":
                    Status.SetBackgroundResource(Resource.Drawable.button_rounded);
                    colorCode = Resource.Color.red_20;
                    statusColor = Resource.Color.white;
                    Status.BackgroundTintList = ColorStateList.ValueOf(new Android.Graphics.Color(ContextCompat.GetColor(context, colorCode)));
                    Status.SetTextColor(ColorStateList.ValueOf(new Android.Graphics.Color(ContextCompat.GetColor(context, statusColor))));

                    break;
                case "Decision":
                case "Entity.State.SuperStatus:Decision":
                    Status.SetBackgroundResource(Resource.Drawable.button_rounded);
                    colorCode = Resource.Color.blue_20;
                    statusColor = Resource.Color.white;
                    Status.BackgroundTintList = ColorStateList.ValueOf(new Android.Graphics.Color(ContextCompat.GetColor(context, colorCode)));
                    Status.SetTextColor(ColorStateList.ValueOf(new Android.Graphics.Color(ContextCompat.GetColor(context, statusColor))));

                    break;


                case "Finished":
                case "Entity.State.SuperStatus:Finished":
                    Status.SetBackgroundResource(Resource.Drawable.button_rounded);
                    colorCode = Resource.Color.grey_10; ;
                    statusColor = Resource.Color.white;
                    Status.BackgroundTintList = ColorStateList.ValueOf(new Android.Graphics.Color(ContextCompat.GetColor(context, colorCode)));
                    Status.SetTextColor(ColorStateList.ValueOf(new Android.Graphics.Color(ContextCompat.GetColor(context, statusColor))));

                    break;
                case "Terminated":
                case "Entity.State.SuperStatus:Terminated":
                    Status.SetBackgroundResource(Resource.Drawable.border_whitebg);
                    colorCode = Resource.Color.white;
                    statusColor = Resource.Color.lighttextprimary;
                    Status.SetTextColor(ColorStateList.ValueOf(new Android.Graphics.Color(ContextCompat.GetColor(context, statusColor))));
                    break;
                case "Archived":
                case "Entity.State.SuperStatus:Archived":
                    Status.SetBackgroundResource(Resource.Drawable.border_whitebg);
                    colorCode = Resource.Color.white;
                    statusColor = Resource.Color.lighttextprimary;
                    Status.SetTextColor(ColorStateList.ValueOf(new Android.Graphics.Color(ContextCompat.GetColor(context, statusColor))));

                    break;

                case "Prelimary":
                case "Entity.State.SuperStatus:Prelimary":
                    Status.SetBackgroundResource(Resource.Drawable.button_rounded);
                    colorCode = Resource.Color.green_30; ;
                    statusColor = Resource.Color.white;
                    Status.BackgroundTintList = ColorStateList.ValueOf(new Android.Graphics.Color(ContextCompat.GetColor(context, colorCode)));
                    Status.SetTextColor(ColorStateList.ValueOf(new Android.Graphics.Color(ContextCompat.GetColor(context, statusColor))));
                    break;
                default:
                    Status.SetBackgroundResource(Resource.Drawable.border_whitebg);
                    colorCode = Resource.Color.white;
                    statusColor = Resource.Color.lighttextprimary;
                    Status.SetTextColor(ColorStateList.ValueOf(new Android.Graphics.Color(ContextCompat.GetColor(context, statusColor))));
                    break;
            }
            // NORLANIA findings run a second table that overwrites the badge from the first
            // switch. For example, "Overdue" ends as a rounded belizeHole badge with white text,
            // and "Completing" ends as an orange tint on the bordered background.
            if (ViewModel.IsNORLANIAFindings)
            {
                switch (data.SuperStatus)
                {
                    case "Completing":

                        Status.SetBackgroundResource(Resource.Drawable.border_whitebg);
                        colorCode = Resource.Color.orange;
                        statusColor = Resource.Color.white;
                        Status.BackgroundTintList = ColorStateList.ValueOf(new Android.Graphics.Color(ContextCompat.GetColor(context, colorCode)));
                        Status.SetTextColor(ColorStateList.ValueOf(new Android.Graphics.Color(ContextCompat.GetColor(context, statusColor))));
                        break;
                    case "In decision":
                        Status.SetBackgroundResource(Resource.Drawable.border_whitebg);
                        colorCode = Resource.Color.blue_20;
                        statusColor = Resource.Color.white;
                        Status.BackgroundTintList = ColorStateList.ValueOf(new Android.Graphics.Color(ContextCompat.GetColor(context, colorCode)));
                        Status.SetTextColor(ColorStateList.ValueOf(new Android.Graphics.Color(ContextCompat.GetColor(context, statusColor))));

                        break;
                    case "Overdue":
                        Status.SetBackgroundResource(Resource.Drawable.button_rounded);
                        colorCode = Resource.Color.belizeHole;
                        statusColor = Resource.Color.white;
                        Status.BackgroundTintList = ColorStateList.ValueOf(new Android.Graphics.Color(ContextCompat.GetColor(context, colorCode)));
                        Status.SetTextColor(ColorStateList.ValueOf(new Android.Graphics.Color(ContextCompat.GetColor(context, statusColor))));
                        break;
                    case "Finished":
                        Status.SetBackgroundResource(Resource.Drawable.button_rounded);
                        colorCode = Resource.Color.grey_10;
                        statusColor = Resource.Color.white;
                        Status.BackgroundTintList = ColorStateList.ValueOf(new Android.Graphics.Color(ContextCompat.GetColor(context, colorCode)));
                        Status.SetTextColor(ColorStateList.ValueOf(new Android.Graphics.Color(ContextCompat.GetColor(context, statusColor))));
                        break;
                    default:
                        Status.SetBackgroundResource(Resource.Drawable.border_whitebg);
                        colorCode = Resource.Color.white;
                        statusColor = Resource.Color.lighttextprimary;
                        Status.SetTextColor(ColorStateList.ValueOf(new Android.Graphics.Color(ContextCompat.GetColor(context, statusColor))));

                        break;
                }
            }

            // Downloaded records show their four counts and an opened icon. The bottombar argument
            // then decides whether the counters are visible, which overrides whatever EnableData
            // did to the bar just before.
            if (data.IsAuditDownloaded)
            {
                EnableData();
                Media.Text = data.CameraCount.ToString();
                Action.Text = data.ActionCount.ToString();
                Finding.Text = data.FindingsCount.ToString();
                Attachment.Text = data.AttachmentCount.ToString();
                // Default opened icon; the RecordType branches below may replace it.
                if (data.IsOverdue)
                {
                    AuditIcon.SetImageResource(Resource.Drawable.ic_list_opened_overdue);

                }
                else
                {
                    AuditIcon.SetImageResource(Resource.Drawable.ic_click_audit_list);
                }
                if (bottombar)
                {
                    BottomBar.Visibility = ViewStates.Visible;
                    // With the bar on, an Action row hides both the Findings and Actions counters
                    // and keeps only Media and Attachment. A Findings row hides only the Findings
                    // counter.
                    if (RecordType.Equals("Action"))
                    {
                        FindingsLayout.Visibility = ViewStates.Gone;
                        ActionsLayout.Visibility = ViewStates.Gone;

                        if (data.IsOverdue)
                        {
                            AuditIcon.SetImageResource(Resource.Drawable.ic_list_opened_overdue);
                            DueDate.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.red_20)));
                        }
                        else
                        {
                            AuditIcon.SetImageResource(Resource.Drawable.ic_list_opened);
                            DueDate.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.textprimary)));
                        }

                    }
                    
                    else if (RecordType.Equals("Findings"))
                    {
                        FindingsLayout.Visibility = ViewStates.Gone;
                        // Only non-overdue Findings rows change icon here; overdue ones keep
                        // ic_list_opened_overdue from above.
                        if (!data.IsOverdue)
                        {
                            AuditIcon.SetImageResource(Resource.Drawable.ic_list_opened_overdue_norlania);
                        }
                    }
                    else if (RecordType.Equals("NORLANIA Findings") && !data.IsOverdue)
                    {
                        AuditIcon.SetImageResource(Resource.Drawable.ic_list_opened_norlania);
                    }
                }
                else
                {
                    // With the bar off, only non-overdue NORLANIA Findings and Findings rows get
                    // their own opened icon; the rest keep the default from above.
                    BottomBar.Visibility = ViewStates.Gone;
        
                    if (RecordType.Equals("NORLANIA Findings"))
                    {
                        if (!data.IsOverdue)
                        {
                            AuditIcon.SetImageResource(Resource.Drawable.ic_list_opened_norlania);
                        }

                    }
                    else if (RecordType.Equals("Findings"))
                    {
                        if (!data.IsOverdue)
                        {
                            AuditIcon.SetImageResource(Resource.Drawable.ic_list_opened_finding);
                        }
                    }
                }
            }

            else
            {
                // Not yet downloaded: the overdue icon wins over every record type, so an overdue
                // Action row shows ic_list_download_overdue, not the action icon.
                if (data.IsOverdue)
                {
                    AuditIcon.SetImageResource(Resource.Drawable.ic_list_download_overdue);
                }
                else if (RecordType.Equals("NORLANIA Findings"))
                {
                    AuditIcon.SetImageResource(Resource.Drawable.ic_list_download_norlania);
                }
                else if (RecordType.Equals("Findings"))
                {
                    AuditIcon.SetImageResource(Resource.Drawable.ic_list_download_finding);
                }
                else if (RecordType.Equals("Action"))
                {
                    AuditIcon.SetImageResource(Resource.Drawable.ic_list_download_action);
                }
                else
                    AuditIcon.SetImageResource(Resource.Drawable.ic_list_download);
            }
        }

        /// <summary>
        /// Binds a task row from the list view model at this holder's AdapterPosition. The
        /// parameter shadows the ViewModel field, so the stored audit record is not changed. The
        /// date and location views are reused to show the record title and record subtype.
        /// </summary>
        internal void SetTask(TaskListViewModel ViewModel)
        {
            // Turning off the icon's click keeps AuditIcon_Click, and its reads of the ViewModel
            // field, from running on a task row.
            AuditIcon.Clickable = false;
            BottomBar.Visibility = ViewStates.Gone;
            var readable = ViewModel.IsTaskReadable(AdapterPosition);
            var taskViewModel = ViewModel.TaskListCellViewModel(AdapterPosition);
            Title.Text = taskViewModel.TaskTitle;
            DueDate.Text = taskViewModel.RecordTitle;
            DueDate.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(context, Resource.Color.textprimary)));
            Status.Text = taskViewModel.RecordState;
            AuditIcon.SetImageResource(Resource.Drawable.ic_list_task);
            Location.Text = taskViewModel.RecordSubType;

            // Tasks the list reports as not readable are dimmed to 40% opacity on the three text
            // lines; the status and icon keep full opacity.
            var alpha = readable ? 1.0f : 0.4f;
            Title.Alpha = alpha;
            DueDate.Alpha = alpha;
            Location.Alpha = alpha;
        }

       /// <summary>
       /// Passes the more icon as the anchor plus the current AdapterPosition, so the owner can
       /// place a menu next to the icon of the right row.
       /// </summary>
       public void MoreImageClick(object sender, EventArgs args)
        {

            MoreClick?.Invoke(more_icon, AdapterPosition);
        }
       
        void PopupMenuShow(View view, int pos)
        {
            menu = new PopupMenu(view.Context, view);
            menu.Inflate(Resource.Menu.menu_with_icon);

            menu.MenuItemClick += Popupmenu_MenuItemClick;

            menu.Menu.GetItem(0).SetTitle(DisplayStrings.Common.Remove.Localised());

            menuHelper = new MenuPopupHelper(context, (MenuBuilder)menu.Menu, view);
            menuHelper.SetForceShowIcon(true);
            menuHelper.Show();
        }

        void Popupmenu_MenuItemClick(object sender, PopupMenu.MenuItemClickEventArgs e)
        {
            MoreClick?.Invoke(more_icon, AdapterPosition);
        }

        /// <summary>
        /// Binds a row in the downloaded-records list, with an optional selection checkbox. It does
        /// nothing when the record is not downloaded, so the holder then keeps its previous
        /// content. The layout views are looked up again on every call, and the weights are
        /// recomputed so the row splits its width between the checkbox, the icon and the text.
        /// </summary>
        public void SetDownloadedAudit(AuditListCellViewModel data, bool isCheckBoxVisible, int position, bool selectAll = false, bool bottombar = true, string RecordType = "")
        {

            
            {
                if (data.IsAuditDownloaded)
                {
                    AuditItemLayout = (LinearLayout)ItemView.FindViewById(Resource.Id.audit_item_layout);
                    more_icon = (ImageView)ItemView.FindViewById(Resource.Id.group_popup);
                    // Removing before adding keeps exactly one MoreImageClick subscription, even
                    // though the constructor has already added one and this runs on every bind.
                    more_icon.Click -= MoreImageClick;
                    more_icon.Click += MoreImageClick;
                    sublayout = (LinearLayout)ItemView.FindViewById(Resource.Id.container);
                    AuditIconLayout = (RelativeLayout)ItemView.FindViewById(Resource.Id.imgButtonAuditList_layout);
                    CheckBoxLayout = (RelativeLayout)ItemView.FindViewById(Resource.Id.chkboxAudit_layout);
                    DownloadCheckBox = (CheckBox)ItemView.FindViewById(Resource.Id.chkboxAudit);
                    // Detached before Checked is set below, so setting Checked to match selectAll
                    // does not report a change for this or the previous record.
                    if (checkedChangeHandler != null)
                        DownloadCheckBox.CheckedChange -= checkedChangeHandler;


                    if (selectAll)
                    {

                        DownloadCheckBox.Checked = true;

                    }
                    else
                    {
                        DownloadCheckBox.Checked = false;
                    }




                    // The handler captures this bind's data, so it reports the record shown now.
                    // It reads AdapterPosition when the box changes.
                    checkedChangeHandler = (sender, e) => {
                        if (e.IsChecked)
                        {
                            CheckBoxChanged(data.InternalID, true, AdapterPosition);
                        }
                        else
                        {
                            CheckBoxChanged(data.InternalID, false, AdapterPosition);
                        }
                    };
                    DownloadCheckBox.CheckedChange += checkedChangeHandler;


                    // Stored so the icon tap and download callbacks work on the record this row
                    // now shows.
                    ViewModel = data;
                    AuditIcon.Visibility = data.IsAuditDownloadInProgress ? ViewStates.Gone : ViewStates.Visible;
                   
                    bottomItemPosition = position;
                    // Same one-time registration as in SetAudit; the lambdas read
                    // bottomItemPosition, which was just updated.
                    if (!MediaLayout.HasOnClickListeners)
                        MediaLayout.Click += (sender, e) => BottomItemSelected(BottomItem.MediaReference, bottomItemPosition);
                    if (!ActionsLayout.HasOnClickListeners)
                        ActionsLayout.Click += (sender, e) => BottomItemSelected(BottomItem.ActionReference, bottomItemPosition);
                    if (!FindingsLayout.HasOnClickListeners)
                        FindingsLayout.Click += (sender, e) => BottomItemSelected(BottomItem.FindingsReference, bottomItemPosition);
                    if (!AttachmentLayout.HasOnClickListeners)
                        AttachmentLayout.Click += (sender, e) => BottomItemSelected(BottomItem.AttachmentReference, bottomItemPosition);


                    DueDate.Text = data.DueDate;
                    Title.Text = data.GetTitle();
                    Location.Text = data.Location;
                    Status.Text = data.Status;
                    category.Text = data.GetRecordType;
                    AuditMS.Text = data.GetMSCategories;
                    peoples.Text = data.GetPeopleInvolved;

                    if (data.IsOverdue)
                    {
                        DueDate.SetTextColor(Helper.GetColor(ItemView.Context, Resource.Color.red_20));
                    }
                    else
                    {
                        DueDate.SetTextColor(Helper.GetColor(ItemView.Context, Resource.Color.textprimary));

                    }
                    // In this list an Action row hides only the Findings counter and a Findings
                    // row hides only the Actions counter. The other counters keep the visibility
                    // left by earlier binds.
                    if (bottombar)
                    {
                        BottomBar.Visibility = ViewStates.Visible;
                        if (RecordType.Equals("Action"))
                            FindingsLayout.Visibility = ViewStates.Gone;

                        else if (RecordType.Equals("Findings"))
                            ActionsLayout.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        BottomBar.Visibility = ViewStates.Gone;
                    }

                    // Runs after the bar visibility is chosen, so a Planned record shows the bar
                    // even when bottombar is false. The icon set just below replaces the one
                    // EnableData picks.
                    EnableData();
                    Media.Text = data.CameraCount.ToString();
                    Action.Text = data.ActionCount.ToString();
                    Finding.Text = data.FindingsCount.ToString();
                    Attachment.Text = data.AttachmentCount.ToString();
                    if (data.IsOverdue)
                    {
                        AuditIcon.SetImageResource(Resource.Drawable.ic_list_audit_overdue);

                    }                    
                    else
                    {
                        AuditIcon.SetImageResource(Resource.Drawable.ic_list_audit);
                    }
                    // The child weights add up to the 1.0 WeightSum in both cases: 0.1 + 0.12 +
                    // 0.78 with the checkbox, and 0.0 + 0.12 + 0.88 without it. Each child has
                    // width 0 and WrapContent height, so the space is shared by weight.
                    if (isCheckBoxVisible)
                    {

                        CheckBoxLayout.Visibility = ViewStates.Visible;

                        var layoutParameter1 = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent);
                        layoutParameter1.Weight = 0.1f;
                        CheckBoxLayout.LayoutParameters = layoutParameter1;

                        var layoutParameter = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent);
                        layoutParameter.Weight = 0.12f;
                        AuditIconLayout.LayoutParameters = layoutParameter;

                        var layoutParameter2 = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent);
                        layoutParameter2.Weight = 0.78f;
                        sublayout.LayoutParameters = layoutParameter2;

                        AuditItemLayout.WeightSum = 1.0f;
                        // Each child is added only when it has no parent, because adding a view
                        // that already has a parent throws; normally all three are already in the
                        // layout.
                        if (CheckBoxLayout.Parent == null)
                            AuditItemLayout.AddView(CheckBoxLayout);
                        if (AuditIconLayout.Parent == null)
                            AuditItemLayout.AddView(AuditIconLayout);
                        if (sublayout.Parent == null)
                            AuditItemLayout.AddView(sublayout);


                    }
                    else
                    {
                        // Hidden with weight 0, the checkbox column takes no space and the text
                        // column grows from 0.78 to 0.88.
                        CheckBoxLayout.Visibility = ViewStates.Gone;

                        var layoutParameter3 = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent);
                        layoutParameter3.Weight = 0.0f;
                        CheckBoxLayout.LayoutParameters = layoutParameter3;

                        var layoutParameter = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent);
                        layoutParameter.Weight = 0.12f;
                        AuditIconLayout.LayoutParameters = layoutParameter;

                        var layoutParameter2 = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.WrapContent);
                        layoutParameter2.Weight = 0.88f;
                        sublayout.LayoutParameters = layoutParameter2;

                        AuditItemLayout.WeightSum = 1.0f;
                        if (CheckBoxLayout.Parent == null)
                            AuditItemLayout.AddView(CheckBoxLayout);
                        if (AuditIconLayout.Parent == null)
                            AuditItemLayout.AddView(AuditIconLayout);
                        if (sublayout.Parent == null)
                            AuditItemLayout.AddView(sublayout);
                    }

                    // Padding is given in pixels, not dp, so its size on screen depends on the
                    // device's density.
                    AuditItemLayout.SetPadding(10, 10, 10, 10);
                }

            }
        }



        public AuditListViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, Action<ListAdapterClickEventArgs> longClickListener) : base(itemView)
        {
        }
    }
}
