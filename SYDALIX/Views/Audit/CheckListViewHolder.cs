/*
 * Row holder for a checklist entry that can be downloaded, selected and removed. SetChecklist
 * binds an AuditCheckListCellViewModel and uses the downloaded flag to decide whether the action
 * icon shows the download image or the navigation image. Tapping the icon starts a download
 * through the DownloadCheckList delegate, which reports progress to the circular bar and a success
 * flag on completion. The overflow icon opens a popup menu whose item clicks go out through
 * MoreClick. The owner must assign both delegates before the user taps, and the in-progress state
 * lives on the view model, so it survives holder reuse.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using AndroidX.AppCompat.Widget;
using AndroidX.AppCompat.View.Menu;

using AlteRix;
using AlteRix.Services;

using PopupMenu = AndroidX.AppCompat.Widget.PopupMenu;

namespace SYDALIX.Views.Audit
{
    public class CheckListViewHolder : BaseViewHolder
    {
        public System.Action<View, int> MoreClick;
        public TextView Title;
        public TextView CheckId;
        public CheckBox CheckListCheckBox;
        public LinearLayout linearLayout1;
        public ImageView more_icon;
        public ImageButton AuditIcon;
        ProgressBar CircularProgress;

        public AuditCheckListCellViewModel ViewModel;
        public Action<int, ProgressChangedHandler, Action<bool>> DownloadCheckList;

        /// <summary>
        /// This constructor only passes its arguments to the base class; the child views and
        /// handlers are set up only by the click-listener constructor.
        /// </summary>
        public CheckListViewHolder(View view, AuditBaseItem item, Action<int, int> completion, int groupPosition, int childPosition) :
            base(view, item, completion, groupPosition, childPosition)
        {
        }
        public CheckListViewHolder(View itemView, Action<ReusableListAdapter.ListAdapterClickEventArgs> clickListener, int position) : base(itemView, clickListener, position)
        {
            GetResource(itemView);

            // The position is read when the row is tapped, so it follows recycling.
            itemView.Click += (sender, e) => clickListener(new ReusableListAdapter.ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
        }
        protected void GetResource(View itemView)
        {
            Title = itemView.FindViewById<TextView>(Resource.Id.CatName);
            CheckId = itemView.FindViewById<TextView>(Resource.Id.CheckId);
            CheckListCheckBox = itemView.FindViewById<CheckBox>(Resource.Id.CheckListCheckBox);
            linearLayout1 = itemView.FindViewById<LinearLayout>(Resource.Id.linearLayout1);
            more_icon = itemView.FindViewById<ImageView>(Resource.Id.more_icon);
            more_icon.Click += MoreImageClick;
            AuditIcon = itemView.FindViewById<ImageButton>(Resource.Id.AuditIcon);
            AuditIcon.Click += AuditIcon_Click;
            CircularProgress = itemView.FindViewById<ProgressBar>(Resource.Id.CircularProgress);
            // The icon starts with the download image; SetChecklist switches it once the list is
            // known to be downloaded.
            AuditIcon.SetImageResource(Resource.Drawable.download);
            AuditIcon.Click += AuditIcon_Click;
        }

        void MoreImageClick(object sender, EventArgs e)
        {
            PopupMenuShow(more_icon, AdapterPosition);
        }

        private void PopupMenuShow(View view, int pos)
        {
            // The menu is rebuilt on every tap and shown through MenuPopupHelper with forced
            // icons, which a plain PopupMenu does not display; the first item's title is replaced
            // with the localised Remove string.
            var popupMenu = new PopupMenu(view.Context, view);

            popupMenu.Inflate(Resource.Menu.folderpopup_menu);

            popupMenu.MenuItemClick += Popupmenu_MenuItemClick;

            popupMenu.Menu.GetItem(0).SetTitle(DisplayStrings.Common.Remove.Localised());
            var menuPopupHelper = new MenuPopupHelper(view.Context, (MenuBuilder)popupMenu.Menu, view);
            menuPopupHelper.SetForceShowIcon(true);
            menuPopupHelper.Show();
        }

        void Popupmenu_MenuItemClick(object sender, PopupMenu.MenuItemClickEventArgs e)
        {
            // Any menu item reports the overflow icon and the current position; which item was
            // chosen is not passed on.
            MoreClick.Invoke(more_icon, AdapterPosition);
        }

        void AuditIcon_Click(object sender, EventArgs e)
        {
            // Taps are ignored while this checklist is downloading or once it has been downloaded,
            // so a second download cannot start.
            if (ViewModel.IsAuditDownloadInProgress || ViewModel.IsAuditDownloaded) return;

            AuditIcon.Visibility = ViewStates.Gone;

            ViewModel.SetDownloadInProgressStatus(true);

            // Progress arrives as a fraction and is scaled to the bar's 0–100 range: 0.42 becomes
            // 42, and a missing value resets the bar to 0.
            DownloadCheckList(ViewModel.InternalID,
                              (totalFileSize, totalBytesDownloaded, progressPercentage) => { CircularProgress.Progress = progressPercentage.HasValue ? (int)(progressPercentage.Value * 100) : 0; },
                              (bool success) =>
                              {
                                  // On failure the icon comes back still showing the download
                                  // image, so the user can try again.
                                  if (success) EnableData();

                                  ViewModel.SetDownloadInProgressStatus(false);

                                  AuditIcon.Visibility = ViewStates.Visible;
                              });
        }

        void EnableData()
        {
            AuditIcon.Visibility = ViewStates.Visible;
            AuditIcon.SetImageResource(Resource.Drawable.RightNavigationItem);
        }

        public void SetChecklist(AuditCheckListCellViewModel data, int position, bool CheckBoxVisible, bool isdownloaded, bool isChecked = false, bool enableDelete = false)
        {
            // Holders are recycled, so the icon is hidden whenever the bound model reports a
            // download in progress, matching what the click handler does.
            ViewModel = data;

            AuditIcon.Visibility = data.IsAuditDownloadInProgress ? ViewStates.Gone : ViewStates.Visible;

            Title.Text = data.Title;
            CheckId.Text = data.SubTitle;
            CheckListCheckBox.Checked = false;
            CheckListCheckBox.Visibility = ViewStates.Gone;

            // The checkbox appears only for downloaded lists in selection mode, and it always
            // starts unchecked.
            if (isdownloaded & CheckBoxVisible)
            {
                CheckListCheckBox.Visibility = ViewStates.Visible;
            }
            else
            {
                CheckListCheckBox.Visibility = ViewStates.Gone;
            }

            // The overflow menu is offered only when deletion is enabled and selection mode is
            // off.
            if (enableDelete && !CheckBoxVisible)
            {
                more_icon.Visibility = ViewStates.Visible;
            }
            else
            {
                more_icon.Visibility = ViewStates.Gone;
            }

            // Downloaded lists show the navigation image and skip the reset to the download image
            // below.
            if (isdownloaded)
            {
                EnableData();
                return;
            }

            AuditIcon.SetImageResource(Resource.Drawable.download);
        }

    }
}
