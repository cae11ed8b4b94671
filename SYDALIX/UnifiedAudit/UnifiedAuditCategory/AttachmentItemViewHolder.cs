/*
 * Binds one list row to one of three kinds of item: an audit attachment, a certificate option or
 * an external company. It shows only the matching sub-layout and fills its text views. SetData
 * first hides all three panels, then picks one by the item's runtime type, fills it, and stores
 * the item's URL where it has one. Last, it rebuilds a horizontal nested list of action buttons
 * from the supplied actions. Each panel's more icon opens a popup menu, and the chosen item is
 * reported with the row's adapter position. Most choices go through the shared click callback with
 * a string tag; the attachment delete goes through the DeleteAttachemnt delegate.
 * EditCertificateViewHolder backs the nested list and turns an action's identifier into an
 * attachment operation when tapped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Utility;
using SYDALIX.Views;
using AlteRix;
using Java.Net;
using PopupMenu = AndroidX.AppCompat.Widget.PopupMenu;

namespace SYDALIX.UnifiedAudit.UnifiedAuditCategory
{
    /// <summary>
    /// The constructor looks up the views of all three panels once, and each later SetData call
    /// only switches their visibility and contents. The holder keeps state from its last binding:
    /// the bound item and the url.
    /// </summary>
    public class AttachmentItemViewHolder : BaseViewHolder
    {
        /// <summary>
        /// Adapter callback shared by the row tap, the company and business menu choices, and the
        /// taps forwarded from the nested action list.
        /// </summary>
        Action<ListAdapterClickEventArgs> clickListener;

        ImageView icon;

        ImageView Businessicon;

        ImageView more_icon;

        ImageView business_more_icon;

        ImageView company_more_icon;

        TextView titleTv;

        TextView bottomTitleTv;

        TextView sizeTv;

        TextView BusinessfileTypeTv;

        TextView Businesserrormgs;


        TextView BusinesssizeTv;

        TextView BusinessfileName;

        TextView BusinesscatogryTitle;

        TextView Businessstatus;

        TextView BusinesscustomerID;

        TextView fileTypeTv;

        TextView companyName;

        TextView contactname;

        TextView email;

        TextView percentage;

        AuditDetailAttachments attachment;

        View companyDetails;

        View certificateDetails;

        CertificateOptions attachmentCertificateOptions;

        ExternalCompanies attachmentExternalCompanies;

        RecyclerView gridrecycleview;

        View llMain;

        View BusinessAttachItem;

        /// <summary>
        /// Set by SetData for attachments and certificate options only. A company binding leaves it
        /// unchanged, so it keeps whatever value this holder's previous binding left.
        /// </summary>
        private string url;

        /// <summary>
        /// Called with the row's AdapterPosition when Delete is picked on the attachment panel. The
        /// null-conditional call makes this a no-op when nothing is assigned.
        /// </summary>
        public Action<int> DeleteAttachemnt;

        private AndroidDownloader downloader = new AndroidDownloader();


        /// <summary>
        /// Each menu is kept in a field so its item-click handler can dismiss it. Every tap on a
        /// more icon replaces the field with a freshly built menu.
        /// </summary>
        PopupMenu business_menu;
        PopupMenu companyMenu;
        PopupMenu attachMenu;
        public AttachmentItemViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, int position) : base(itemView, clickListener, position)
        {
            this.clickListener = clickListener;

            icon = (ImageView)itemView.FindViewById(Resource.Id.icon);
            titleTv = (TextView)itemView.FindViewById(Resource.Id.titleTv);
            bottomTitleTv = (TextView)itemView.FindViewById(Resource.Id.bottom_titleT);
            sizeTv = (TextView)itemView.FindViewById(Resource.Id.sizeTv);
            fileTypeTv = (TextView)itemView.FindViewById(Resource.Id.fileTypeTv);

            more_icon = (ImageView)itemView.FindViewById(Resource.Id.more_icon);
            more_icon.Click += MoreClick;

            // This view is the panel made visible for AuditDetailAttachments items.
            certificateDetails = (View)itemView.FindViewById(Resource.Id.llMainAttachItem);

            BusinessAttachItem = (View)itemView.FindViewById(Resource.Id.llMainAttachmentItems);

            // Lookups are made within BusinessAttachItem, not itemView. This scopes ids shared
            // with the attachment panel (icon, fileTypeTv, sizeTv, more_icon) to this panel's
            // copies.
            Businessicon = (ImageView)BusinessAttachItem.FindViewById(Resource.Id.icon);
            BusinessfileTypeTv = (TextView)this.BusinessAttachItem.FindViewById(Resource.Id.fileTypeTv);
            BusinesscatogryTitle = (TextView)this.BusinessAttachItem.FindViewById(Resource.Id.categoryTitle);
            BusinesscustomerID = (TextView)this.BusinessAttachItem.FindViewById(Resource.Id.customerID);
            Businessstatus = (TextView)this.BusinessAttachItem.FindViewById(Resource.Id.status);
            BusinessfileName = (TextView)BusinessAttachItem.FindViewById(Resource.Id.fileName);
            BusinesssizeTv = (TextView)BusinessAttachItem.FindViewById(Resource.Id.sizeTv);
            Businesserrormgs = (TextView)this.BusinessAttachItem.FindViewById(Resource.Id.errormgs);

            business_more_icon = (ImageView)BusinessAttachItem.FindViewById(Resource.Id.more_icon);
            business_more_icon.Click += BusinessProfileMoreClick;

            companyDetails = (View)itemView.FindViewById(Resource.Id.llMainCompanyItem);

            companyName = (TextView)companyDetails.FindViewById(Resource.Id.companyName);
            contactname = (TextView)companyDetails.FindViewById(Resource.Id.contactname);
            email = (TextView)companyDetails.FindViewById(Resource.Id.email);
            percentage = (TextView)companyDetails.FindViewById(Resource.Id.percentage);

            company_more_icon = (ImageView)companyDetails.FindViewById(Resource.Id.more_icon);
            company_more_icon.Click += CompanyMoreClick;

            llMain = (View)itemView.FindViewById(Resource.Id.llMain);
            llMain.Click += (sender, e) =>
            {

                // A row tap sends the current url as Sender with Position set to -1, not the
                // adapter position.
                clickListener(new ListAdapterClickEventArgs { Sender = url, Position = -1 });

            };

            gridrecycleview = (RecyclerView)itemView.FindViewById(Resource.Id.recyclerviewLL);
            // Must run after gridrecycleview is assigned, since it configures that view.
            InitquestionRecyclerView(itemView);
        }
        private void CompanyMoreClick(object sender, EventArgs args)
        {
            // Item ids 1 (edit) and 2 (delete) are the values CompanyPopupmenuMenuItemClick
            // switches on.
            companyMenu = new PopupMenu(company_more_icon.Context, company_more_icon);
            companyMenu.Menu.Add(0, 1, 1, StringExtensionClass.Localised(DisplayStrings.Actions.MobileAppEdit));
            companyMenu.Menu.Add(0, 2, 2, StringExtensionClass.Localised(DisplayStrings.Actions.MobileAppDelete));

            companyMenu.Show();

            // Subscribing after Show still catches the choice, because the user makes it later.
            companyMenu.MenuItemClick += CompanyPopupmenuMenuItemClick;

        }

        private void CompanyPopupmenuMenuItemClick(object sender, PopupMenu.MenuItemClickEventArgs e)
        {
            switch (e.Item.ItemId)
            {
                case 1:
                    {
                        companyMenu.Dismiss();
                        {
                            // The "companyEdit" and "companyDelete" tags keep these events apart
                            // from the business panel's "edit" and "delete". SubPosition carries
                            // the row position.
                            clickListener(new ListAdapterClickEventArgs { View = company_more_icon, SubPosition = AdapterPosition, Sender = "companyEdit" });
                        }
                    }
                    break;
                case 2:
                    {
                        companyMenu.Dismiss();

                        {
                            clickListener(new ListAdapterClickEventArgs { View = company_more_icon, SubPosition = AdapterPosition, Sender = "companyDelete" });
                        }
                    }
                    break;

            }
        }

        private void MoreClick(object sender, EventArgs args)
        {
            attachMenu = new PopupMenu(more_icon.Context, more_icon);
            // Only one entry exists here, id 1, which PopupmenuMenuItemClick checks.
            attachMenu.Menu.Add(0, 1, 1, StringExtensionClass.Localised(DisplayStrings.Actions.MobileAppDelete));
            attachMenu.Show();
            attachMenu.MenuItemClick += PopupmenuMenuItemClick;
        }
        private void PopupmenuMenuItemClick(object sender, PopupMenu.MenuItemClickEventArgs e)
        {
            if (e.Item.ItemId == 1)
            {
                attachMenu.Dismiss();
                // Unlike the other two menus, delete goes to the DeleteAttachemnt delegate rather
                // than to clickListener.
                DeleteAttachemnt?.Invoke(AdapterPosition);
            }
        }

        void BusinessProfileMoreClick(object sender, EventArgs args)
        {
            business_menu = new PopupMenu(business_more_icon.Context, business_more_icon);
            business_menu.Menu.Add(0, 1, 1, StringExtensionClass.Localised(DisplayStrings.Actions.MobileAppEdit));
            business_menu.Menu.Add(0, 2, 2, StringExtensionClass.Localised(DisplayStrings.Actions.MobileAppDelete));

            business_menu.Show();

            business_menu.MenuItemClick += Popupmenu_MenuItemClick;

        }

        private void Popupmenu_MenuItemClick(object sender, PopupMenu.MenuItemClickEventArgs e)
        {

            switch (e.Item.ItemId)
            {
                case 1:
                    {
                        business_menu.Dismiss();
                        {
                            // Business-panel tags are "edit" and "delete", with the row's
                            // AdapterPosition in SubPosition.
                            clickListener(new ListAdapterClickEventArgs { View = business_more_icon, SubPosition = AdapterPosition, Sender = "edit" });
                        }
                    }
                    break;
                case 2:
                    {
                        business_menu.Dismiss();

                        {
                            clickListener(new ListAdapterClickEventArgs { View = business_more_icon, SubPosition = AdapterPosition, Sender = "delete" });
                        }
                    }
                    break;

            }
        }
        private void InitquestionRecyclerView(View itemView)
        {
            gridrecycleview.HasFixedSize = true;

            // The horizontal, non-reversed layout makes the actions scroll sideways as a single
            // strip.
            RecyclerView.LayoutManager layoutManager = new LinearLayoutManager(itemView.Context, LinearLayoutManager.Horizontal,false);

            gridrecycleview.SetLayoutManager(layoutManager);
        }

        public void SetGridRecycleView(IList<Actions> gridActions)
        {
            // A null gridActions becomes an empty list, so a new adapter is still set and any
            // buttons from a previous binding are cleared. ToList hands the adapter its own list.
            var adapter = new ListAdapter<Actions, EditCertificateViewHolder>(
              (gridActions ?? new List<Actions>()).ToList(),
              (item, holder) =>
              {
                  holder.SetData(item);
              },
              Resource.Layout.GridItemEditCertificate,
              SelectedGridAction);
            gridrecycleview.SetAdapter(adapter);
        }
        private void SelectedGridAction(Actions arg1, ListAdapterClickEventArgs arg2)
        {
            // The value arriving here describes a button in the inner list. Its Position is
            // overwritten with the outer row's AdapterPosition, and the same action object is then
            // forwarded in fresh args that carry only the action.
            arg2.action.Position = AdapterPosition;
            clickListener(new ListAdapterClickEventArgs { action = arg2.action });
        }
        public void SetData(object attachment, IList<Actions> gridActions = null)
        {
            // All panels are hidden first, so a reused holder never shows the previous item's
            // panel. An object of none of the three types, including null, ends with every panel
            // hidden, though the action strip is still rebuilt.
            companyDetails.Visibility = ViewStates.Gone;
            BusinessAttachItem.Visibility = ViewStates.Gone;
            certificateDetails.Visibility = ViewStates.Gone;

            if (attachment is AuditDetailAttachments)
            {
                this.attachment = (AuditDetailAttachments)attachment;

                if (this.attachment != null)
                {
                    certificateDetails.Visibility = ViewStates.Visible;

                    // GetFileType calls ToLower, so FileType must not be null. It expects a
                    // dot-prefixed extension such as ".pdf".
                    fileTypeTv.Text = GetFileType(this.attachment.FileType);



                    titleTv.Text = this.attachment.Title;

                    bottomTitleTv.Text = this.attachment.FileName;

                    sizeTv.Text = this.attachment.Size;

                    url = this.attachment.Url;
                }
            }
            else if (attachment is CertificateOptions)
            {
                attachmentCertificateOptions = (CertificateOptions)attachment;

                if (attachmentCertificateOptions != null)
                {
                    BusinessAttachItem.Visibility = ViewStates.Visible;
                    var fileName = attachmentCertificateOptions.CertificateFileName;

                    // The extension is cut from the last dot to the end. For "report.final.PDF"
                    // the dot is at 12 and the length is 16, so Substring(12, 4) gives ".PDF" and
                    // then "PDF". A name with no dot, or a null name, gets an empty label.
                    if (fileName != null && fileName.LastIndexOf('.') >= 0)
                    {

                        var indexOfDot = fileName.LastIndexOf('.');

                        var index = fileName.Length - 1;

                        var format = fileName.Substring(indexOfDot, index - indexOfDot + 1);

                        BusinessfileTypeTv.Text = fileName == null ? "" : GetFileType(format);
                    }
                    else
                    {
                        BusinessfileTypeTv.Text = "";
                    }

                    BusinesscatogryTitle.Text = attachmentCertificateOptions.CertificateName;



                    BusinesscustomerID.Text = attachmentCertificateOptions.CertificateNumber;


                    this.BusinessfileName.Text = attachmentCertificateOptions.CertificateFileName;


                    BusinesssizeTv.Text = attachmentCertificateOptions.Size;


                    Businessstatus.Text = attachmentCertificateOptions.Status;


                    // Both sides are lowered, so "REJECTED" or "rejected" gets the accent
                    // background and any other status gets the primary one. Status must not be
                    // null. Businesserrormgs is hidden in either branch.
                    if (attachmentCertificateOptions.Status.ToLower() == "Rejected".ToLower())
                    {
                        Businessstatus.SetBackgroundResource(Resource.Drawable.round_edge_button_accent);


                        Businesserrormgs.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        Businessstatus.SetBackgroundResource(Resource.Drawable.round_edge_button_primary);

                        Businesserrormgs.Visibility = ViewStates.Gone;
                    }

                    url = attachmentCertificateOptions.Url;
                }


            }
            else if (attachment is ExternalCompanies)
            {
                attachmentExternalCompanies = (ExternalCompanies)attachment;

                if (attachmentExternalCompanies != null)
                {
                    setCompanyDetails();
                }

            }


            // Runs for every binding, whatever the item type, so the action strip always matches
            // the latest gridActions.
            SetGridRecycleView(gridActions);
        }

        /// <summary>
        /// Reads Fields by fixed position: 0 is the company name, 1 the contact name, 2 the email
        /// and 3 the percentage, taken from ValueInt. A null Fields hides the panel and returns.
        /// Otherwise at least four entries are needed, and only entry 0 is allowed a null Value.
        /// </summary>
        private void setCompanyDetails()
        {
            if (attachmentExternalCompanies.Fields == null)
            {
                companyDetails.Visibility = ViewStates.Gone;
                return;
            }
            companyName.Text = attachmentExternalCompanies.Fields[0].Value == null ? "" : attachmentExternalCompanies.Fields[0].Value.ValueStr;

            contactname.Text = attachmentExternalCompanies.Fields[1].Value.ValueStr == null ? "" : attachmentExternalCompanies.Fields[1].Value.ValueStr;

            email.Text = attachmentExternalCompanies.Fields[2].Value.ValueStr == null ? "" : attachmentExternalCompanies.Fields[2].Value.ValueStr;

            percentage.Text = attachmentExternalCompanies.Fields[3].Value.ValueInt.ToString() == null ? "" : attachmentExternalCompanies.Fields[3].Value.ValueInt.ToString();
            companyDetails.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Maps a dot-prefixed extension, ignoring case, to an upper-case label for 14 known types;
        /// ".Docx" gives "DOCX". Anything else returns an empty string, including an extension
        /// without its dot such as "pdf", or ".gz".
        /// </summary>
        private string GetFileType(string fileType)
        {
            string retString = "";

            switch (fileType.ToLower())
            {
                case ".pdf":
                    {
                        retString = "PDF";
                    }
                    break;
                case ".png":
                    {
                        retString = "PNG";
                    }
                    break;
                case ".jpg":
                    {
                        retString = "JPG";
                    }
                    break;
                case ".jpeg":
                    {
                        retString = "JPEG";
                    }
                    break;
                case ".doc":
                    {
                        retString = "DOC";
                    }
                    break;
                case ".docx":
                    {
                        retString = "DOCX";
                    }
                    break;
                case ".xls":
                    {
                        retString = "XLS";
                    }
                    break;
                case ".xlsx":
                    {
                        retString = "XLSX";
                    }
                    break;
                case ".gif":
                    {
                        retString = "GIF";
                    }
                    break;
                case ".zip":
                    {
                        retString = "ZIP";
                    }
                    break;
                case ".txt":
                    {
                        retString = "TXT";
                    }
                    break;
                case ".bmp":
                    {
                        retString = "BMP";
                    }
                    break;
                case ".ppt":
                    {
                        retString = "PPT";
                    }
                    break;
                case ".pptx":
                    {
                        retString = "PPTX";
                    }
                    break;

            }

            return retString;

        }
    }

    /// <summary>
    /// Holder for one button in the nested action strip. It shows the action's display name and
    /// reports a mapped attachment operation when tapped.
    /// </summary>
    internal class EditCertificateViewHolder : BaseViewHolder
    {
        TextView contactname;

        View mainll;
        /// <summary>
        /// Set by SetData; a tap before any SetData call would find it null inside getAction.
        /// </summary>
        public Actions ActionsItem { get; private set; }
        public EditCertificateViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, int position) : base(itemView, clickListener, position)
        {
            contactname = (TextView)itemView.FindViewById(Resource.Id.tvContactName);

            mainll = (View)itemView.FindViewById(Resource.Id.contactll);
            mainll.Click += (sender, e) =>
            {
                // Each tap wraps the mapped operation in a new EditAction and passes it to the
                // click callback this holder was given.
                clickListener(new ListAdapterClickEventArgs { action = new EditAction { action = getAction() } });
            };
        }

        /// <summary>
        /// Matches are exact and case-sensitive. "EditItem" maps to edit and "DeleteItem" to
        /// delete; any other identifier, null included, falls through to download.
        /// </summary>
        AlteRix.AttachmentType getAction()
        {
            if (ActionsItem.Identifier == "EditItem")
            {
                return AlteRix.AttachmentType.EditAttchment;
            }
            else if (ActionsItem.Identifier == "DeleteItem")
            {
                return AlteRix.AttachmentType.DeleteAttachment;
            }

            return AlteRix.AttachmentType.DownloadAttachment;
        }

        internal void SetData(Actions item)
        {
            ActionsItem = item;
            // Only the display name is shown; the identifier is kept in ActionsItem for getAction.
            contactname.Text = item.DisplayName;
        }
    }
}
