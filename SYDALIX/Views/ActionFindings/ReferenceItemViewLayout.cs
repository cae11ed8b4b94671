/*
 * Shows one reference attachment row, either an uploaded file or a web link, with an overflow menu
 * whose single action asks to remove it. SetData fills the row from an attachment and decides
 * whether the menu button shows. Choosing the menu item raises ItemInteracted with the current
 * position and the attachment. Only the constructor that takes a click listener looks up the child
 * views, and SetData and the menu rely on them.
 */
using System;
using Android.OS;
using Android.Widget;
using SYDALIX.ReusableListAdapter;
using AlteRix;
using Android.Views;
using Android.Text;
using Android.Text.Util;
using AndroidX.AppCompat.Widget;
using AndroidX.AppCompat.View.Menu;
using AndroidX.Core.Text;

namespace SYDALIX.Views.ActionFindings
{
    public class ReferenceItemViewLayout : BaseViewHolder
    {
        #region officialviewlayout
        /// <summary>
        /// Set by the owner directly or through the second SetData overload; it receives SwipedLeft
        /// when the remove menu item is chosen.
        /// </summary>
        public Action<BottomItem, ListAdapterClickEventArgs> ItemInteracted;
        private readonly ImageView Icon;
        public ImageView more_icon;

        /// <summary>
        /// Item title textview
        /// </summary>
        private readonly TextView ItemTitle;
        private TextView FileName;
        private TextView FileUrl;
        private TextView FileExtension;
        /// <summary>
        /// The attachment last bound by SetData; it supplies the file extension label and is sent
        /// as Sender with the remove request.
        /// </summary>
        public AuditDetailAttachments Attachments;
        #endregion

        public ReferenceItemViewLayout(View view, AuditBaseItem item, Action<int, int> completion, int groupPosition, int childPosition) : base(view, item, completion, groupPosition, childPosition)
        {

        }
        /// <summary>
        /// Binds the row's child views, shows the menu button and wires its click; SetData may hide
        /// the button again.
        /// </summary>
        public ReferenceItemViewLayout(View itemView, Action<ListAdapterClickEventArgs> clickListener, int position) : base(itemView, clickListener, position)
        {
            Icon = itemView.FindViewById<ImageView>(Resource.Id.imgRefIcon);
            FileUrl = (TextView)itemView.FindViewById<TextView>(Resource.Id.txtFileUrl);
            ItemTitle = itemView.FindViewById<TextView>(Resource.Id.txtDescription);
            FileName = itemView.FindViewById<TextView>(Resource.Id.txtFileName);
            FileExtension = itemView.FindViewById<TextView>(Resource.Id.txtFileExt);
            more_icon = base.ItemView.FindViewById<ImageView>(Resource.Id.btnMore);
            more_icon.Visibility = ViewStates.Visible;
            more_icon.Click += MoreImageClick;
        }

        void MoreImageClick(object sender, EventArgs e)
        {
            PopupMenuShow(more_icon, base.AdapterPosition);
        }

        /// <summary>
        /// The menu is shown through MenuPopupHelper with forced icons rather than PopupMenu.Show,
        /// so the item icons appear; the first item's title is replaced with the localized Remove
        /// text.
        /// </summary>
        void PopupMenuShow(ImageView view, int adapterPosition)
        {
            AndroidX.AppCompat.Widget.PopupMenu popupmenu = new AndroidX.AppCompat.Widget.PopupMenu(view.Context, view);
            popupmenu.Inflate(Resource.Menu.addnew_more_menu);
            popupmenu.MenuItemClick += Popupmenu_MenuItemClick;
            popupmenu.Menu.GetItem(0).SetTitle(DisplayStrings.Common.Remove.Localised());
            MenuPopupHelper menuHelper = new MenuPopupHelper(view.Context, (MenuBuilder)popupmenu.Menu, view);
            menuHelper.SetForceShowIcon(true);
            view.ContentDescription = "btnRemove";
            menuHelper.Show();
        }

        /// <summary>
        /// Every menu item leads here without a check of which one was chosen. The position is read
        /// at click time, so a row that moved after the menu opened reports its new position. If
        /// ItemInteracted is unassigned, the exception is swallowed and the click does nothing.
        /// </summary>
        private void Popupmenu_MenuItemClick(object sender, AndroidX.AppCompat.Widget.PopupMenu.MenuItemClickEventArgs e)
        {
            try
            {
                ListAdapterClickEventArgs ItemClickedArgs = new ListAdapterClickEventArgs();
                ItemClickedArgs.View = null;
                ItemClickedArgs.Position = base.AdapterPosition;
                ItemClickedArgs.Sender = Attachments;
                ItemInteracted(BottomItem.SwipedLeft, ItemClickedArgs);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The menu button shows only when grideditable is true.
        /// </summary>
        public void SetData(AuditDetailAttachments attachment, bool isFile = false, string status = "", bool grideditable = false)
        {

            // Attachments must be set before GetFileExtensionText runs, because it reads the file
            // name from this field.
            Attachments = attachment;
            ItemTitle.Text = attachment.Title;
            FileExtension.Visibility = ViewStates.Gone;
            if (isFile)
            {
                FileName.Text = attachment.FileName;
                // For files, the second line shows the size text from Detail, or stays blank when
                // Detail is null.
                FileUrl.Text = (attachment.Detail != null) ? attachment.Detail.FileSize : "";
                Icon.SetImageResource(Resource.Drawable.attachmaent_icon_black);
                this.FileExtension.Text = GetFileExtensionText();
                FileExtension.Visibility = ViewStates.Visible;
            }
            else
            {
                if (attachment.Url != null)
                {
                    FileUrl.LinksClickable = true;
                    FileUrl.AutoLinkMask = MatchOptions.WebUrls;
                    // The URL is wrapped in an anchor tag and rendered as HTML, so the TextView
                    // shows it as a clickable link.
                    string extraced = $"<a href='{attachment.Url}'> {attachment.Url} </a>";
                    FileUrl.SetText(HtmlCompat.FromHtml(extraced, HtmlCompat.FromHtmlModeLegacy), TextView.BufferType.Normal);
                }
                else
                    FileUrl.Text = "";
                Icon.SetImageResource(Resource.Drawable.weblink);
            }
            if (!grideditable)
            {
                more_icon.Visibility = ViewStates.Gone;
            }
            else
            {
                more_icon.Visibility = ViewStates.Visible;
            }
        }
        /// <summary>
        /// Same binding as the first overload, but the caller sets the menu visibility directly and
        /// may replace ItemInteracted; passing null keeps the handler already set.
        /// </summary>
        public void SetData(AuditDetailAttachments attachment, bool isFile = false, bool MoreVisible = false, Action<BottomItem, ListAdapterClickEventArgs> mItemInteracted = null)
        {
            if (mItemInteracted != null)
            {
                ItemInteracted = mItemInteracted;
            }
            Attachments = attachment;
            ItemTitle.Text = attachment.Title;
            FileExtension.Visibility = ViewStates.Gone;
            if (isFile)
            {
                FileName.Text = attachment.FileName;
                FileUrl.Text = (attachment.Detail != null) ? attachment.Detail.FileSize : "";
                Icon.SetImageResource(Resource.Drawable.attachmaent_icon_black);
                this.FileExtension.Text = GetFileExtensionText();
                FileExtension.Visibility = ViewStates.Visible;
            }
            else
            {
                if (attachment.Url != null)
                {
                    FileUrl.LinksClickable = true;
                    FileUrl.AutoLinkMask = MatchOptions.WebUrls;
                    string extraced = $"<a href='{attachment.Url}'> {attachment.Url} </a>";
                    FileUrl.SetText(HtmlCompat.FromHtml(extraced, HtmlCompat.FromHtmlModeLegacy), TextView.BufferType.Normal);
                }
                else
                    FileUrl.Text = "";
                Icon.SetImageResource(Resource.Drawable.weblink);
            }

            if (MoreVisible)
            {
                more_icon.Visibility = ViewStates.Visible;
            }
            else
            {
                more_icon.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Returns the extension in upper case without the dot, so "scan.final.pdf" gives "PDF". A
        /// name with no extension, a null name or any exception gives an empty string.
        /// </summary>
        private string GetFileExtensionText()
        { 
            string ext = "";
            try
            {
                if (Attachments.FileName != null)
                    ext = System.IO.Path.GetExtension(Attachments.FileName).Replace(".", string.Empty).ToUpper();
            }
            catch (Exception)
            {
            }

            return ext;
        }
    }
}
