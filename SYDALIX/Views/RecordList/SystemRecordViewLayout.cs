/*
 * Binds a record card either from an AuditSystemReferences entry or from a
 * CorrectiveActionPlanModel. For audit references, SetData fills the title, people, categories,
 * locations, status and due date from the entry's Detail. For items whose type is "Action" it then
 * overrides those fields with values from the current user's locally stored
 * ActionShortFormResponse. The overflow icon opens a popup menu whose first item is titled Remove,
 * and choosing an item raises MoreClick with the bound AuditReference. GetLocation,
 * GetRecordPeople and GetRecordCategories read the AuditReference field, so it has to be assigned
 * before they run.
 */
using System;
using System.Linq;

using Android.Views;
using Android.Widget;
using SYDALIX.ReusableListAdapter;
using AndroidX.AppCompat.Widget;
using AlteRix;
using SYDALIX.Utility;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Content.Res;

namespace SYDALIX.Views.RecordList
{
    public class SystemRecordViewLayout : BaseViewHolder
    {
        /// <summary>
        /// Raised when any popup menu item is chosen, with the overflow icon, the current adapter
        /// position and args whose Sender is AuditReference.
        /// </summary>
        public Action<View, int, ListAdapterClickEventArgs> MoreClick;
        public ImageView more_icon;
        /// <summary>
        /// Set by the audit-reference SetData; read by the popup handler and by the location,
        /// people and category helpers.
        /// </summary>
        public AuditSystemReferences AuditReference;
        public CorrectiveActionPlanModel AuditReference2;
        readonly ImageButton AuditIcon;
        readonly View StatusView;
        readonly TextView Title, Location, DueDate, Status, SubmittedDate, ReviewedDate, AuditType, RecordType, AuditBy;
        readonly LinearLayout AuditTypeLayout;
        readonly ProgressBar circularProgressbar;

        public SystemRecordViewLayout(View itemView, Action<ListAdapterClickEventArgs> clickListener, int position) : base(itemView, clickListener, position)
        {
            AuditBy = itemView.FindViewById<TextView>(Resource.Id.recordpeoples);
            DueDate = itemView.FindViewById<TextView>(Resource.Id.recordduedate);
            Title = itemView.FindViewById<TextView>(Resource.Id.recordtitle);
            Location = itemView.FindViewById<TextView>(Resource.Id.recordLocations);
            Status = itemView.FindViewById<TextView>(Resource.Id.status_text);
            StatusView = itemView.FindViewById<View>(Resource.Id.top_view);
            AuditType = itemView.FindViewById<TextView>(Resource.Id.recordcategories);
            RecordType = itemView.FindViewById<TextView>(Resource.Id.recordtype);
            // The progress bar and the icon button sit inside the audit_icon sub-view, so they are
            // looked up from it rather than from the row.
            var recordImage = itemView.FindViewById<View>(Resource.Id.audit_icon);
            circularProgressbar = recordImage.FindViewById<ProgressBar>(Resource.Id.circularProgressbar);
            AuditIcon = recordImage.FindViewById<ImageButton>(Resource.Id.audit_listicon);
            more_icon = base.ItemView.FindViewById<ImageView>(Resource.Id.trailing_view);
            // Subscribed once here, not in SetData, so a recycled holder does not stack handlers
            // on the icon.
            more_icon.Click += MoreImageClick;
            AuditTypeLayout = itemView.FindViewById<LinearLayout>(Resource.Id.recordcategories_layout);

            SubmittedDate = itemView.FindViewById<TextView>(Resource.Id.recordsubmitteddate);
            ReviewedDate = itemView.FindViewById<TextView>(Resource.Id.recordrevieweddate);
        }

        private void MoreImageClick(object sender, EventArgs e)
        {
            // Uses the holder's position at tap time, not the one given at construction.
            PopupMenuShow(more_icon, AdapterPosition);
        }

        private void PopupMenuShow(ImageView view, int adapterPosition)
        {

            // A new menu is built on every tap, and its first item's title is replaced with the
            // localised Remove text.
            var popupMenu = new AndroidX.AppCompat.Widget.PopupMenu(view.Context, view);
            popupMenu.Inflate(Resource.Menu.card_option_menu);
            popupMenu.MenuItemClick += Popupmenu_MenuItemClick;

            popupMenu.Menu.GetItem(0).SetTitle(DisplayStrings.Common.Remove.Localised());


            // The menu is displayed through MenuPopupHelper so that SetForceShowIcon can be
            // applied; the cast requires the popup's Menu to be a MenuBuilder.
            AndroidX.AppCompat.View.Menu.MenuPopupHelper helper = new AndroidX.AppCompat.View.Menu.MenuPopupHelper(view.Context, (AndroidX.AppCompat.View.Menu.MenuBuilder)popupMenu.Menu, view);
            view.ContentDescription = "btn" + popupMenu.Menu.GetItem(0).TitleFormatted;
            helper.SetForceShowIcon(true);
            helper.Show();
            return;
        }

        private void Popupmenu_MenuItemClick(object sender, AndroidX.AppCompat.Widget.PopupMenu.MenuItemClickEventArgs e)
        {
            // Every menu item leads to the same MoreClick call, whichever one was chosen; any
            // exception from the handler, including an unassigned MoreClick, is swallowed.
            try
            {
                MoreClick(more_icon, AdapterPosition, new ListAdapterClickEventArgs() { Sender = AuditReference });
            }
            catch (Exception) { }

        }
        /// <summary>
        /// Picks the card icon from ImageClassName. When that is empty but Detail carries one, the
        /// Detail value is copied onto the reference inside RealmManager.Update before matching.
        /// Person and People both map to the people icon, and an unmatched or still-empty name
        /// falls back to the findings icon.
        /// </summary>
        public int GetRecordImage(AuditSystemReferences auditReference)
        {
            if (string.IsNullOrEmpty(auditReference.ImageClassName))
            {
                if (!string.IsNullOrEmpty(auditReference.Detail?.ImageClassName))
                {
                    RealmManager.Update(() =>
                    {
                        auditReference.ImageClassName = auditReference.Detail?.ImageClassName;
                    });

                }

            }
            if (auditReference.ImageClassName == HeaderCardImages.ImgClassOrganisation)
            {
                return Resource.Drawable.icn_organization_active_1_3x;
            }
            else if (auditReference.ImageClassName == HeaderCardImages.ImgClassPerson)
            {
                return Resource.Drawable.icn_people_active_1_3x;
            }
            else if (auditReference.ImageClassName == HeaderCardImages.Overdue)
            {
                return Resource.Drawable.icn_overdue_active_1_3x;
            }
            else if (auditReference.ImageClassName == HeaderCardImages.People)
            {
                return Resource.Drawable.icn_people_active_1_3x;
            }
            else if (auditReference.ImageClassName == HeaderCardImages.Audits)
            {
                return Resource.Drawable.icn_audit_active_1_3x;
            }
            else if (auditReference.ImageClassName == HeaderCardImages.MyAuditsToDo)
            {
                return Resource.Drawable.icn_assigned_active_1_3x;
            }
            else if (auditReference.ImageClassName == HeaderCardImages.Actions)
            {
                return Resource.Drawable.icn_action_active_1_3x;
            }
            else
            {
                return Resource.Drawable.icn_findings_active_1_3x;
            }
        }

        public int GetRecordImageid(string imagename)
        {
            try
            {
                // Looks up a static field of that name on Resource.Drawable by reflection. An
                // unknown name makes GetField return null so GetValue throws, and a null name
                // throws too, so both cases end in the findings icon.
                return (int)typeof(Resource.Drawable).GetField(imagename).GetValue(null);
            }
            catch (Exception)
            {
                return Resource.Drawable.icn_findings_active_1_3x;
            }
        }

        public void SetData(AuditSystemReferences auditReference, bool isSelected, bool morevisible = false, bool isActionDownloaded = false)
        {
            // When hidden, the overflow icon is Gone rather than Invisible, so it takes no space.
            if (morevisible)
            {
                more_icon.Visibility = ViewStates.Visible;
            }
            else
            {
                more_icon.Visibility = ViewStates.Gone;
            }


            // Must be set before the helper calls below, which read this field.
            this.AuditReference = auditReference;

            string recordCategories = GetRecordCategories();
            if (!string.IsNullOrEmpty(recordCategories))
            {
                AuditType.Visibility = ViewStates.Visible;
                AuditType.Text = recordCategories;
            }
            else
            {
                // Invisible, not Gone, so the category slot keeps its space when there is no text.
                AuditType.Visibility = ViewStates.Invisible;
            }
            AuditBy.Text = GetRecordPeople();
            // The icon is made neither clickable nor focusable, so it does not take touches or
            // focus away from the row.
            AuditIcon.Clickable = false;
            AuditIcon.Focusable = false;
            AuditIcon.FocusableInTouchMode = false;

            int imageResource = GetRecordImage(auditReference);
            // A selected row shows the selection drawable instead of the type icon; GetRecordImage
            // still runs and may persist the copied image class.
            this.AuditIcon.SetImageResource(isSelected ? Resource.Drawable.selected_item : imageResource);

            // Without Detail the card shows only the title and PrefixNumber, the latter in the due
            // date slot in grey-black; status, record type and location are hidden.
            if (auditReference.Detail == null)
            {
                this.Title.Text = AuditReference.Title;
                StatusView.Visibility = ViewStates.Gone;
                DueDate.Text = AuditReference.PrefixNumber;
                DueDate.SetTextColor(Helper.GetColor(ItemView.Context, Resource.Color.greyBlack));
                RecordType.Visibility = ViewStates.Gone;
                Location.Visibility = ViewStates.Gone;

            }
            else
            {
                // An exception anywhere in here leaves the remaining fields as they were and skips
                // to the icon steps below.
                try
                {
                    RecordType.Visibility = ViewStates.Visible;
                    Location.Visibility = ViewStates.Visible;
                    StatusView.Visibility = ViewStates.Visible;
                    this.Title.Text = auditReference.Detail.Title;
                    RecordType.Text = auditReference.Detail.Type;
                    // When DDMMYYFormattedDate returns null the raw DueDate string is shown
                    // instead; Action items get a "Due " prefix in both cases.
                    if (auditReference.Detail.DueDate.DDMMYYFormattedDate() != null)
                    {
                        DueDate.Text = auditReference.Detail?.Type == "Action" ? $"Due {auditReference.Detail.DueDate.DDMMYYFormattedDate()}" : auditReference.Detail.DueDate.DDMMYYFormattedDate();
                    }
                    else
                    {
                        DueDate.Text = auditReference.Detail?.Type == "Action" ? $"Due {auditReference.Detail.DueDate}" : auditReference.Detail.DueDate;
                    }

                    // An empty or null due date blanks the text set just above.
                    if (string.IsNullOrEmpty(auditReference?.Detail?.DueDate))
                    {
                        DueDate.Text = "";
                    }
                    Status.Text = auditReference.Detail.Status;
                    auditReference?.Detail?.SuperStatus?.ApplyStatusColor(Status);

                    // Zero locations give an empty string; otherwise GetLocation joins them.
                    Location.Text = auditReference.Detail.Locations.Count > 0 ? GetLocation() : "";

                    // for actions
                    try
                    {
                        // Looks up the current user's stored action whose Entity.InternalId equals
                        // the Detail Id as text. FirstOrDefault gives null when none matches, and
                        // a stored entry with a null Entity throws into the inner catch.
                        ActionShortFormResponse actionShortFormResponse = RealmManager.GetList<ActionShortFormResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName).Where(o => o.Entity.InternalId == auditReference?.Detail?.Id.ToString()).FirstOrDefault();

                        /// always trust state  displayname from actionentity
                        if (actionShortFormResponse?.Entity != null)
                        {
                            if (actionShortFormResponse?.Entity?.State != null)
                            {
                                // Only Action items take the entity state's display name and
                                // status colour in place of the Detail status.
                                if (auditReference.Detail?.Type == "Action")
                                {
                                    Status.Text = actionShortFormResponse?.Entity?.State?.DisplayName;
                                    actionShortFormResponse?.Entity?.State?.SuperStatus?.ApplyStatusColor(Status);
                                }
                            }
                        }


                        if (actionShortFormResponse?.Entity != null)
                        {
                            if (auditReference.Detail?.Type == "Action")
                            {
                                // GetFindingsActionValue returns an empty string for a missing
                                // value and null only after an exception. The ?? fallback
                                // therefore keeps the old text just in that case, while an empty
                                // entity field blanks the text.
                                this.Title.Text = GetFindingsActionValue(DatafieldName.Title, actionShortFormResponse) ?? Title.Text;
                                this.Location.Text = GetFindingsActionValue(DatafieldName.OrganisationalScopeLocations, actionShortFormResponse) ?? Location.Text;
                                this.AuditBy.Text = GetFindingsActionValue(DatafieldName.Owner, actionShortFormResponse) ?? AuditBy.Text;
                                this.RecordType.Text = auditReference.Detail?.Type ?? RecordType.Text;
                                this.AuditType.Text = GetFindingsActionValue(DatafieldName.ManagementSystemCategories, actionShortFormResponse) ?? AuditType.Text;
                                // Inside this branch the type is Action, so a formatted entity due
                                // date always gets the "Due " prefix; when DDMMYYFormattedDate
                                // returns null the due date is cleared.
                                if (GetFindingsActionValue(DatafieldName.DueDate, actionShortFormResponse).DDMMYYFormattedDate() != null)
                                {
                                    DueDate.Text = auditReference.Detail?.Type == "Action" ? $"Due {GetFindingsActionValue(DatafieldName.DueDate, actionShortFormResponse).DDMMYYFormattedDate()}" : GetFindingsActionValue(DatafieldName.DueDate, actionShortFormResponse).DDMMYYFormattedDate();
                                }
                                else
                                {
                                    DueDate.Text = "";
                                }
                            }
                        }


                    }
                    catch (Exception)
                    {

                    }
                }
                catch (Exception) { }

                // Runs for every card with Detail, even after an exception above: the progress bar
                // is hidden and the icon is fixed to 90 by 90.
                circularProgressbar.Visibility = ViewStates.Gone;
                if (isActionDownloaded)
                {
                    // The download icon replaces whichever icon was set earlier, including the
                    // selection drawable.
                    AuditIcon.SetImageResource(Resource.Drawable.download_icon);
                }
                // LayoutParams sizes are in pixels, so this is 90 pixels regardless of screen
                // density.
                AuditIcon.LayoutParameters.Height = 90;
                AuditIcon.LayoutParameters.Width = 90;
            }

            // Checked after the action overrides, so an owner value from the stored action decides
            // whether the people line is shown.
            if (!string.IsNullOrEmpty(AuditBy.Text))
            {
                AuditBy.Visibility = ViewStates.Visible;
            }
            else
            {
                AuditBy.Visibility = ViewStates.Invisible;
            }
        }

        /// <summary>
        /// Returns the entity field passed through ToStringCount when it is non-empty, an empty
        /// string when the field or entity is missing, and null only when the lookup throws.
        /// </summary>
        private string GetFindingsActionValue(string fieldName, ActionShortFormResponse actionShortFormResponse)
        {
            try
            {
                string value = actionShortFormResponse?.Entity?.GetFieldValue(fieldName);
                if (!string.IsNullOrEmpty(value))
                {
                    return value.ToStringCount();
                }
                return "";
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Binds a corrective action plan card with a fixed CAP icon unless selected. The type
        /// comes from SuperType, and the due, submitted and reviewed dates get "Due ", "Submitted "
        /// and "Reviewed " prefixes. The location is hidden and the status is drawn in dark blue.
        /// </summary>
        public void SetData(CorrectiveActionPlanModel auditReference, bool isSelected, bool morevisible = false)
        {
            if (morevisible)
            {
                more_icon.Visibility = ViewStates.Visible;
            }
            else
            {
                more_icon.Visibility = ViewStates.Gone;
            }

            this.AuditReference2 = auditReference;
            AuditType.Text = GetRecordCategories();
            AuditBy.Text = GetRecordPeople();
            this.AuditIcon.SetImageResource(isSelected ? Resource.Drawable.selected_item : Resource.Drawable.icn_cap_active_1_3x_1);
            try
            {
                this.Title.Text = auditReference.Title;
                this.RecordType.Text = auditReference.SuperType;

                DueDate.Text = !string.IsNullOrEmpty(auditReference.CapDueDate) ? "Due " + auditReference.CapDueDate : "";
                Status.Text = auditReference.Status;
                // The submitted and reviewed lines are shown only when their strings are
                // non-empty, and are Gone otherwise.
                if (!string.IsNullOrEmpty(auditReference.Submited))
                {
                    SubmittedDate.Text = "Submitted " + auditReference.Submited;
                    SubmittedDate.Visibility = ViewStates.Visible;
                }
                else
                {
                    SubmittedDate.Visibility = ViewStates.Gone;
                }
                if (!string.IsNullOrEmpty(auditReference.Reviewed))
                {
                    ReviewedDate.Text = "Reviewed " + auditReference.Reviewed;
                    ReviewedDate.Visibility = ViewStates.Visible;
                }
                else
                {
                    ReviewedDate.Visibility = ViewStates.Gone;
                }
                Location.Visibility = ViewStates.Gone;
                // The status pill is a GradientDrawable with corner radius 70, whose fill and
                // 1-pixel stroke are both RGB(235, 250, 251), set as StatusView's background.
                GradientDrawable gradientDrawable = new GradientDrawable();
                gradientDrawable.SetCornerRadius(70);
                gradientDrawable.SetStroke(1, Color.Rgb(235, 250, 251));
                gradientDrawable.SetColor(Color.Rgb(235, 250, 251));
                Status.SetTextColor(Status.Context.GetColorStateList(Resource.Color.dark_blue));
                StatusView.Background = gradientDrawable;
                // The whole category row is hidden only when both the people and category texts
                // are empty.
                if (string.IsNullOrEmpty(AuditBy.Text) && string.IsNullOrEmpty(AuditType.Text))
                {
                    AuditTypeLayout.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// One location is returned as is; several are joined with " ," before each one after the
        /// first, so ["A", "B", "C"] becomes "A ,B ,C". No locations, or a null Detail caught
        /// below, gives an empty string.
        /// </summary>
        public string GetLocation()
        {
            try
            {
                if (AuditReference.Detail.Locations.Count == 1)
                {
                    return $"{AuditReference.Detail.Locations[0]}";
                }
                else
                {
                    if (AuditReference.Detail.Locations.Count > 1)
                    {
                        string location = "";
                        int type = 0;
                        foreach (string loc in AuditReference.Detail.Locations)
                        {
                            // type is 0 only on the first pass, so no separator precedes the first
                            // location; after that it is 2 and every later location gets " ,".
                            switch (type)
                            {
                                case 0:

                                    break;

                                default:
                                    location += " ,";
                                    break;
                            }
                            location += loc;
                            type = 2;
                        }
                        return location;
                    }
                }
            }
            catch (Exception) { }
            return "";
        }

        public string GetRecordPeople()
        {
            try
            {
                // One person is returned as is; several give the first plus the count of the rest,
                // so ["a", "b", "c"] becomes "a + 2". None, or a missing Detail, gives an empty
                // string.
                if (AuditReference.Detail.Peoples.Count == 1)
                {
                    return AuditReference.Detail.Peoples[0];
                }
                else
                {
                    if (AuditReference.Detail.Peoples.Count > 1)
                    {
                        int count = AuditReference.Detail.Peoples.Count;
                        return $"{AuditReference.Detail.Peoples[0]}" + " + " + (count - 1);
                    }

                }
            }
            catch (Exception) { }
            return "";
        }

        public string GetRecordCategories()
        {
            try
            {
                // Same shape as the people text: ["a", "b"] becomes "a + 1", one entry is returned
                // alone, and none gives an empty string.
                if (AuditReference.Detail.ManagementSystems.Count == 1)
                {
                    return AuditReference.Detail.ManagementSystems[0];
                }
                else
                {
                    if (AuditReference.Detail.ManagementSystems.Count > 1)
                    {
                        int count = AuditReference.Detail.ManagementSystems.Count;
                        return $"{AuditReference.Detail.ManagementSystems[0]}" + " + " + (count - 1);
                    }

                }
            }
            catch (Exception) { }
            return "";
        }

    }

}
