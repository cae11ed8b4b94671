/*
 * Binds one row of a RecyclerView list of downloaded records and sends the row's user actions back
 * to its owner. The constructor looks up each child view once and wires the row tap and the
 * overflow icon. SetDownloadedAudit runs on every bind: it fills the texts, status colours, icon
 * and bottom-bar counters, then rebuilds the row's horizontal layout. Taps on the checkbox, the
 * bottom-bar items and the menu go out through the public delegate fields, with AdapterPosition
 * read when the event fires. ViewModel is the only per-bind state the handlers read.
 */
using System;
using AndroidX.AppCompat.View.Menu;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using Android.Views;
using Android.Content;
using SYDALIX;
using AlteRix;
using AlteRix.Services;
using FFImageLoading;

namespace SYDALIX.Controller.DownloadActivity
{
    public class DownloadViewHolder : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder
    {

        /// <summary>
        /// Set by SetDownloadedAudit and read by the checkbox handler, which sends its InternalID,
        /// so the checkbox must not fire before the first downloaded bind.
        /// </summary>
        private AuditListCellViewModel ViewModel;
        private readonly ProgressBar CircularProgress;
        /// <summary>
        /// Media, Action, Finding and Attachment are looked up inside BottomBar and show the four
        /// counters; the others sit in the main row body.
        /// </summary>
        private readonly TextView Title, Location, DueDate, Status, Media, Action, Attachment, Finding,category, AuditMS, peoples;
        private readonly View BottomBar,Line;
        /// <summary>
        /// Assigned by the owner and invoked directly from the bottom-bar click handlers, so it
        /// must be set before any bottom-bar tap or a NullReferenceException follows.
        /// </summary>
        public Action<ReusableListAdapter.BottomItem, int> BottomItemSelected;
        private readonly ImageButton AuditIcon;
        public Action<int, ProgressChangedHandler, Action<bool>> DownloadAudit;
        public Action<string, ProgressChangedHandler, Action<bool>> DownloadNORLANIAFinding;
        /// <summary>
        /// Receives the bound record's InternalID, the new checked state and the adapter position;
        /// like the other delegates it is called without a null check.
        /// </summary>
        public Action<int, bool, int> CheckBoxChanged;
        public Action<View, int> MoreClick;
        /// <summary>
        /// Public so the owner can reach the checkbox; its CheckedChange handler is detached and
        /// reattached on every downloaded bind.
        /// </summary>
        public CheckBox DownloadCheckBox;
        private readonly LinearLayout MediaLayout, ActionsLayout, FindingsLayout, AttachmentLayout;
        /// <summary>
        /// These three layouts, with CheckBoxLayout and AuditIconLayout, are taken out of their
        /// parents and added back into AuditItemLayout on each downloaded bind.
        /// </summary>
        private LinearLayout sublayout, AuditItemLayout, SubLayoutTwo;
        private RelativeLayout CheckBoxLayout, AuditIconLayout;
        private ImageView more_icon;


        /// <summary>
        /// Runs once per holder, not once per bind, so only lookups and listeners that never depend
        /// on the bound data belong here.
        /// </summary>
        public DownloadViewHolder(View itemView, Action<ReusableListAdapter.ListAdapterClickEventArgs> clickListener, int position) : base(itemView)
        {
            DueDate = itemView.FindViewById<TextView>(Resource.Id.texvw_duedate);
            Title = itemView.FindViewById<TextView>(Resource.Id.texvw_title);
            Location = itemView.FindViewById<TextView>(Resource.Id.texvw_location);
            Status = itemView.FindViewById<TextView>(Resource.Id.texvw_status);
            AuditIcon = itemView.FindViewById<ImageButton>(Resource.Id.img_btn_audit_icon);
            CircularProgress = itemView.FindViewById<ProgressBar>(Resource.Id.progress_circular_download);
            BottomBar = itemView.FindViewById<View>(Resource.Id.view_bottombar);
            // The bar itself takes no clicks; taps land on its four child layouts, which get
            // listeners in SetDownloadedAudit.
            BottomBar.Clickable = false;
            Line = itemView.FindViewById<View>(Resource.Id.view1);
            category = itemView.FindViewById<TextView>(Resource.Id.categoryType);
            AuditMS = itemView.FindViewById<TextView>(Resource.Id.audit_ms_ID_static_lbl);
            peoples = itemView.FindViewById<TextView>(Resource.Id.peoplesinvolved);
            // Looked up under BottomBar rather than itemView, so these ids resolve only inside the
            // bar's subtree.
            Media = BottomBar.FindViewById<TextView>(Resource.Id.texvw_media);
            Action = BottomBar.FindViewById<TextView>(Resource.Id.texvw_action);
            Finding = BottomBar.FindViewById<TextView>(Resource.Id.texvw_finding);
            Attachment = BottomBar.FindViewById<TextView>(Resource.Id.texvw_attachment);
            MediaLayout = BottomBar.FindViewById<LinearLayout>(Resource.Id.lay_media);
            ActionsLayout = BottomBar.FindViewById<LinearLayout>(Resource.Id.lay_action);
            FindingsLayout = BottomBar.FindViewById<LinearLayout>(Resource.Id.lay_finding);
            AttachmentLayout = BottomBar.FindViewById<LinearLayout>(Resource.Id.lay_attachment);
            AuditItemLayout = (LinearLayout)ItemView.FindViewById(Resource.Id.layout_audititem);
            SubLayoutTwo = itemView.FindViewById<LinearLayout>(Resource.Id.auditListCell_sublayout2);
            more_icon = (ImageView)ItemView.FindViewById(Resource.Id.audit_ico);
            // Wired once here; the handler reads AdapterPosition at tap time, so recycling the
            // holder needs no rewiring.
            more_icon.Click += MoreImageClick;
            sublayout = (LinearLayout)ItemView.FindViewById(Resource.Id.layout);
            AuditIconLayout = (RelativeLayout)ItemView.FindViewById(Resource.Id.layout_auditIcon);
            CheckBoxLayout = (RelativeLayout)ItemView.FindViewById(Resource.Id.layout_check);
            DownloadCheckBox = (CheckBox) ItemView.FindViewById(Resource.Id.checkBoxDownload);

            itemView.Click += (sender, e) =>
            {
                // AdapterPosition is read when the tap happens, so a row that moved after creation
                // still reports its current position.
                clickListener(new ReusableListAdapter.ListAdapterClickEventArgs{View = itemView, Position = AdapterPosition});
            };
        }

        public void MoreImageClick(object sender, EventArgs args)
        {
            // Anchors the popup to the overflow icon and passes the current position along.
            PopupMenuShow(more_icon, AdapterPosition);
        }

        void PopupMenuShow(View view, int pos)
        {
            // A new popup is built on every tap, which attaches a fresh MenuItemClick handler each
            // time instead of piling handlers onto one shared menu.
            AndroidX.AppCompat.Widget.PopupMenu popupMenu = new AndroidX.AppCompat.Widget.PopupMenu(view.Context, view);
            popupMenu.Inflate(Resource.Menu.idownload_menu);
            popupMenu.MenuItemClick += Popupmenu_MenuItemClick;
            // Needs the inflated menu to have at least one item; only the first item's title is
            // replaced, here with the localised Remove text.
            popupMenu.Menu.GetItem(0).SetTitle(DisplayStrings.Common.Remove.Localised());
            // The helper wraps the same menu object as popupMenu; the cast depends on AppCompat's
            // popup menu being backed by a MenuBuilder.
            AndroidX.AppCompat.View.Menu.MenuPopupHelper menuHelper = new AndroidX.AppCompat.View.Menu.MenuPopupHelper(view.Context, (AndroidX.AppCompat.View.Menu.MenuBuilder)popupMenu.Menu, view);
        
            menuHelper.SetForceShowIcon(true);
            // The helper, with icons forced on, is what puts the menu on screen; popupMenu itself
            // only supplies the items and the click handler.
            menuHelper.Show();
        }

        private void Popupmenu_MenuItemClick(object sender, AndroidX.AppCompat.Widget.PopupMenu.MenuItemClickEventArgs e)
        {
            // Any chosen item leads to the same MoreClick call, since e.Item is not inspected; the
            // receiver gets the icon view and the current position.
            MoreClick((View)more_icon,AdapterPosition);
        }

        private void DownloadCheckBox_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Runs only on user changes, because SetDownloadedAudit detaches this handler while it
            // sets Checked itself.
            CheckBoxChanged(ViewModel.InternalID, e.IsChecked, AdapterPosition);
        }

        /// <summary>
        /// isCheckBoxVisible picks between the selection layout and the icon layout, selectAll sets
        /// the initial check, bottombar shows or hides the counters bar, and RecordType trims which
        /// counters appear.
        /// </summary>
        public void SetDownloadedAudit(AuditListCellViewModel data, bool isCheckBoxVisible,int position,bool selectAll = false,bool bottombar=true,string RecordType="")
        {
            // When the record is not downloaded, nothing in the row changes, so a recycled holder
            // keeps whatever the previous bind put there.
            if (data.IsAuditDownloaded)
            {
                // Detached first so setting Checked below doesn't report a change the user never
                // made to CheckBoxChanged.
                DownloadCheckBox.CheckedChange -= DownloadCheckBox_CheckedChange;
                if (selectAll)
                {
                    DownloadCheckBox.Checked = true;
                }
                else
                { 
                    DownloadCheckBox.Checked = false;
                }
                // Detaching and then attaching leaves exactly one subscription, however many times
                // this holder is rebound.
                DownloadCheckBox.CheckedChange += DownloadCheckBox_CheckedChange;
                
                ViewModel = data;
                // The edit or audit icon is hidden while a download of this record is in progress.
                AuditIcon.Visibility = data.IsAuditDownloadInProgress? ViewStates.Gone: ViewStates.Visible;
                // Each bottom-bar layout gets its listener only once across rebinds; the lambdas
                // read AdapterPosition when tapped, so they stay correct after recycling.
                if (!(MediaLayout.HasOnClickListeners))
                    MediaLayout.Click += (sender, e) => BottomItemSelected(ReusableListAdapter.BottomItem.MediaReference, AdapterPosition);

                if (!(ActionsLayout.HasOnClickListeners))
                    ActionsLayout.Click += (sender, e) => BottomItemSelected(ReusableListAdapter.BottomItem.ActionReference, AdapterPosition);
                
                if (!(FindingsLayout.HasOnClickListeners))
                    FindingsLayout.Click += (sender, e) => BottomItemSelected(ReusableListAdapter.BottomItem.FindingsReference, AdapterPosition);
                
                if (!(AttachmentLayout.HasOnClickListeners))
                    AttachmentLayout.Click += (sender, e) => BottomItemSelected(ReusableListAdapter.BottomItem.AttachmentReference, AdapterPosition);
                
                DueDate.Text = data.DueDate;
                Title.Text = data.GetTitle();
                Location.Text = data.Location;
                Status.Text = data.Status;

                // In selection mode the icon column is hidden, and its width weight is also set to
                // zero further down.
                if (isCheckBoxVisible)
                {
                    AuditIconLayout.Visibility = ViewStates.Gone;
                }
                else
                {
                    AuditIconLayout.Visibility = ViewStates.Visible;
                }

                // Defaults that the NORLANIA branch below replaces before it uses them.
                int statusBackgroundColor = Resource.Color.StatusChoosen;
                int statusTextColor = Resource.Color.StatusRead;
                data?.SuperStatus.ApplyStatusColor(Status);
               
                // For NORLANIA findings the status badge is restyled from SuperStatus after
                // ApplyStatusColor, so these settings take precedence. Example: "Overdue" gets the
                // solid badge drawable tinted StatusFailed, while "Completing" gets the outlined
                // drawable tinted Approve.
                if (ViewModel.IsNORLANIAFindings)
                {
                    switch (data.SuperStatus)
                    {
                        case "Completing":
                            Status.SetBackgroundResource(Resource.Drawable.status_back);
                            statusBackgroundColor = Resource.Color.Approve;
                            statusTextColor = Resource.Color.StatusRead;
                            Status.BackgroundTintList = ColorStateList.ValueOf(new Color(ContextCompat.GetColor(Status.Context, statusBackgroundColor)));
                            Status.SetTextColor(ColorStateList.ValueOf(new Color(ContextCompat.GetColor(Status.Context, statusTextColor))));
                            break;
                        case "In decision":
                            Status.SetBackgroundResource(Resource.Drawable.status_back);
                            statusBackgroundColor = Resource.Color.StatusPending;
                            statusTextColor = Resource.Color.StatusRead;
                            Status.BackgroundTintList = ColorStateList.ValueOf(new Color(ContextCompat.GetColor(Status.Context, statusBackgroundColor)));
                            Status.SetTextColor(ColorStateList.ValueOf(new Color(ContextCompat.GetColor(Status.Context, statusTextColor))));
                            break;
                        case "Overdue":
                            Status.SetBackgroundResource(Resource.Drawable.status_back_solid);
                            statusBackgroundColor = Resource.Color.StatusFailed;
                            statusTextColor = Resource.Color.StatusRead;
                            Status.BackgroundTintList = ColorStateList.ValueOf(new Color(ContextCompat.GetColor(Status.Context, statusBackgroundColor)));
                            Status.SetTextColor(ColorStateList.ValueOf(new Color(ContextCompat.GetColor(Status.Context, statusTextColor))));
                            break;
                        case "Finished":
                            Status.SetBackgroundResource(Resource.Drawable.status_back_solid);
                            statusBackgroundColor = Resource.Color.StatusPassed;
                            statusTextColor = Resource.Color.StatusRead;
                            Status.BackgroundTintList = ColorStateList.ValueOf(new Color(ContextCompat.GetColor(Status.Context, statusBackgroundColor)));
                            Status.SetTextColor(ColorStateList.ValueOf(new Color(ContextCompat.GetColor(Status.Context, statusTextColor))));
                            break;
                        // An unrecognised status gets the outlined drawable and white text, and no
                        // new tint is set here.
                        default:
                            Status.SetBackgroundResource(Resource.Drawable.status_back);
                            statusBackgroundColor = Resource.Color.StatusRead;
                            statusTextColor = Resource.Color.White;
                            Status.SetTextColor(ColorStateList.ValueOf(new Color(ContextCompat.GetColor(Status.Context, statusTextColor))));
                            break;
                    }

                }
                category.Text = data.GetRecordType;
                AuditMS.Text = data.GetMSCategories;
                peoples.Text = data.GetPeopleInvolved;

                // Overdue records get the StatusFailedNew colour on the due date; the else branch
                // restores the normal colour, which a recycled row needs.
                if (data.IsOverdue)
                    DueDate.SetTextColor(Utility.Helper.GetColor(ItemView.Context, Resource.Color.StatusFailedNew));
                else
                    DueDate.SetTextColor(Utility.Helper.GetColor(ItemView.Context, Resource.Color.StatusRead));
                // Reset to visible on every bind because earlier binds of this recycled holder may
                // have set them to Gone.
                FindingsLayout.Visibility = ViewStates.Visible;
                ActionsLayout.Visibility = ViewStates.Visible;
                SubLayoutTwo.Visibility = ViewStates.Visible;
                if (bottombar)
                {
                    BottomBar.Visibility = ViewStates.Visible;
                    // Exact, case-sensitive matches: "Action" hides the findings counter and
                    // "Findings" hides the actions counter, while the default empty string hides
                    // neither.
                    if (RecordType.Equals("Action"))
                    {
                        FindingsLayout.Visibility = ViewStates.Gone;
                    }else if (RecordType.Equals("Findings"))
                    {
                        ActionsLayout.Visibility = ViewStates.Gone;
                    }
                }
                else
                {
                    BottomBar.Visibility = ViewStates.Gone;
                }

                Media.Text = data.CameraCount.ToString();
                Action.Text = data.ActionCount.ToString();
                Finding.Text = data.FindingsCount.ToString();
                Attachment.Text = data.AttachmentCount.ToString();
                // Checked after the RecordType trimming, so the internal type wins: an action row
                // hides both the findings and actions counters, whatever RecordType said.
                if (data.RecordInternalType == "Action" || data.RecordInternalType == "Actions")
                {
                    AuditIcon.SetImageResource(Resource.Drawable.edit_action);
                    FindingsLayout.Visibility = ViewStates.Gone;
                    ActionsLayout.Visibility = ViewStates.Gone;
                    // The second text line is dropped only when both the management-system
                    // categories and the people list are null or empty.
                    if (string.IsNullOrEmpty(data.GetMSCategories) && string.IsNullOrEmpty(data.GetPeopleInvolved))
                    {
                        SubLayoutTwo.Visibility = ViewStates.Gone;
                    }
                }
                else if (data.RecordInternalType == "Finding" || data.RecordInternalType == "Findings")
                {
                    // A finding row keeps its actions counter but hides the findings counter.
                    AuditIcon.SetImageResource(Resource.Drawable.edit_finding);
                    FindingsLayout.Visibility = ViewStates.Gone;
                    if (string.IsNullOrEmpty(data.GetMSCategories) && string.IsNullOrEmpty(data.GetPeopleInvolved))
                    {
                        SubLayoutTwo.Visibility = ViewStates.Gone;
                    }
                }
                else if (data.RecordInternalType == "NORLANIAFinding" || data.RecordInternalType == "NORLANIAFindings")
                {
                    AuditIcon.SetImageResource(Resource.Drawable.edit_finding);
                    // Hides the whole bottom bar even when bottombar was true, because this runs
                    // after the bottombar check.
                    BottomBar.Visibility = ViewStates.Gone;

                }
                else
                {
                   // Any other internal type is drawn as a plain audit.
                   AuditIcon.SetImageResource(Resource.Drawable.audit_icon);
                }
                // Runs last, so the overdue icon replaces whichever type icon was set above.
                if (data.IsOverdue)
                {
                    AuditIcon.SetImageResource(Resource.Drawable.overdue_icon);
                }
                (CheckBoxLayout.Parent as ViewGroup)?.RemoveView(CheckBoxLayout);
                (AuditIconLayout.Parent as ViewGroup)?.RemoveView(AuditIconLayout);
                (sublayout.Parent as ViewGroup)?.RemoveView(sublayout);
                
                // The three views have just been detached from their parents, because AddView
                // throws for a child that already has a parent. Re-adding them puts them back into
                // AuditItemLayout in a fixed order: checkbox, icon, then text.
                if (isCheckBoxVisible)
                {
                    // A width of 0 lets the weight alone set each column's share of
                    // AuditItemLayout's width.
                    LinearLayout.LayoutParams param = new LinearLayout.LayoutParams(0,
                        LinearLayout.LayoutParams.WrapContent);

                    // With the checkbox shown the weights are 0.12, 0 and 0.82, which adds up to
                    // 0.94 of WeightSum 1 and leaves 0.06 of the width unassigned.
                    param.Weight = 0.12f;
                    param.Gravity = GravityFlags.Center;
                    CheckBoxLayout.LayoutParameters = param;

                    LinearLayout.LayoutParams param1 = new LinearLayout.LayoutParams(0,
                        LinearLayout.LayoutParams.WrapContent);

                    // A zero weight with zero width collapses the icon column, on top of it
                    // already being Gone.
                    param1.Weight = 0f;
                    AuditIconLayout.LayoutParameters = param1;
                    

                    LinearLayout.LayoutParams param2 = new LinearLayout.LayoutParams(0,
                        LinearLayout.LayoutParams.WrapContent);
                    param2.Weight = 0.82f; 
                    sublayout.LayoutParameters = param2;

                    // WeightSum 1 makes each weight a fraction of the row width instead of a share
                    // of the weights' total.
                    AuditItemLayout.WeightSum = 1;
                    AuditItemLayout.AddView(CheckBoxLayout);
                    AuditItemLayout.AddView(AuditIconLayout);
                    AuditItemLayout.AddView(sublayout);

                }
                else
                {
                    
               

                    LinearLayout.LayoutParams param = new LinearLayout.LayoutParams(0,
                        LinearLayout.LayoutParams.WrapContent);

                    // In icon mode the two front columns swap weights: the checkbox column
                    // collapses to 0 and the icon column takes 0.12.
                    param.Weight = 0f;
                    param.Gravity = GravityFlags.Center;
                    CheckBoxLayout.LayoutParameters = param;

                    LinearLayout.LayoutParams param1 = new LinearLayout.LayoutParams(0,
                        LinearLayout.LayoutParams.WrapContent);
                    param1.Weight = 0.12f;
                    AuditIconLayout.LayoutParameters = param1;
                    

                    LinearLayout.LayoutParams param2 = new LinearLayout.LayoutParams(0,
                        LinearLayout.LayoutParams.WrapContent);
                    // The text column keeps 0.82 in both modes, so it keeps the same width when
                    // selection mode is switched on or off.
                    param2.Weight = 0.82f; 
                    sublayout.LayoutParameters = param2;

                    AuditItemLayout.WeightSum = 1;
                    AuditItemLayout.AddView(CheckBoxLayout);
                    AuditItemLayout.AddView(AuditIconLayout);
                    AuditItemLayout.AddView(sublayout);
                }
            }
        }
    }
}
