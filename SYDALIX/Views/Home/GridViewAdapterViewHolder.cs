/*
 * Builds one tile of the home menu grid, all inside the constructor. It sizes the tile to a third
 * of the usable screen width, finds the tile's icon, title and badge views, and picks the icon
 * from a fixed drawable table by the item's numeric IconId. It then uses the item's ElementKey to
 * set ContentDescription labels and the count badge. The two audit keys show auditCount, the task
 * key shows taskCount, and every other key hides the badge.
 */
using System;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using SYDALIX.ReusableListAdapter;
using AlteRix.Models.Home;
using Java.Lang;

namespace SYDALIX.Views.Home
{
    internal class GridViewAdapterViewHolder : Java.Lang.Object
    {
        public readonly ImageView icon;
        public readonly TextView Title;
        public readonly TextView Badge;
        public readonly RelativeLayout BadgeLayout;
        /// <summary>
        /// The table is indexed by IconId minus 8, so its ten entries cover IconId values 8 through
        /// 17 in this exact order; reordering entries changes which icon each menu item gets.
        /// </summary>
        int[] imageIds = new int[] {Resource.Drawable.ic_supplier_audit,
                                    Resource.Drawable.tasks,
                                    Resource.Drawable.ic_auditing,
                                    Resource.Drawable.ic_management_review,
                                    Resource.Drawable.risk,Resource.Drawable.ic_documents,
                                    Resource.Drawable.incidents,
                                    Resource.Drawable.training,
                                    Resource.Drawable.ic_management_review,
                                    Resource.Drawable.assets
                                   };
        public GridViewAdapterViewHolder(View view, HomePageMenuModel homeMenuItem, Action<ListAdapterClickEventArgs> clickListener, int position,  int auditCount, int taskCount,bool canMultiSelect = false)
        {
            
            // Full display metrics come from the window manager because the tile width is derived
            // from the physical screen width, not from the parent view.
            var displayMetrics = new DisplayMetrics();
            view.Context.GetSystemService(Android.Content.Context.WindowService).JavaCast<IWindowManager>().DefaultDisplay.GetMetrics(displayMetrics);

            // 36 dp are converted to pixels for the current density; at density 3.0 this is 108
            // px.
            var paddingForView = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, (float)36, view.Context.Resources.DisplayMetrics);
            // Three tiles per row: a 1080 px screen with 108 px of padding gives (1080 - 108) / 3
            // = 324 px per tile, and integer division drops any remainder.
            var itemViewWidth = (displayMetrics.WidthPixels - paddingForView) / 3;

            // The width is written into the existing LayoutParameters, so the view must already
            // carry layout params from being inflated against a parent.
            view.LayoutParameters.Width = itemViewWidth;

            Badge = view.FindViewById<TextView>(Resource.Id.tvAuditCount);
            icon = view.FindViewById<ImageView>(Resource.Id.img_tab);
            Title = view.FindViewById<TextView>(Resource.Id.tab_title);
            BadgeLayout = view.FindViewById<RelativeLayout>(Resource.Id.rlcountbadge);

            // IconId is a numeric string: "8" selects index 0 and "17" selects index 9. A
            // non-numeric string makes ParseInt throw, and a number outside 8–17 indexes outside
            // the array.
            icon.SetImageResource(imageIds[Integer.ParseInt(homeMenuItem.IconId) - 8]);


            // Each recognised key sets fixed ContentDescription labels on the title and icon;
            // unrecognised keys keep whatever the layout defines.
            switch (homeMenuItem.ElementKey)
            {
                case "Supplier_Audit":
                    Title.ContentDescription = "lblSupplier_Audit";
                    icon.ContentDescription = "imgSupplier_Audit";
                    // The badge shows only for a positive count; zero or a negative count sets the
                    // whole badge container to Gone, so it takes no layout space.
                    if (auditCount > 0)
                    {
                        BadgeLayout.Visibility = ViewStates.Visible;
                        Badge.Text = auditCount.ToString();
                    }
                    else
                    {
                        BadgeLayout.Visibility = ViewStates.Gone;
                    }
                    break;
                case "Mobile:Auditing":
                    Title.ContentDescription = "lblAuditing";
                    icon.ContentDescription = "imgAuditing";
                    // Uses the same auditCount as Supplier_Audit, so both tiles show the same
                    // number when both are present.
                    if (auditCount > 0)
                    {
                        BadgeLayout.Visibility = ViewStates.Visible;
                        Badge.Text = auditCount.ToString();
                    }
                    else
                    {
                        BadgeLayout.Visibility = ViewStates.Gone;
                    }
                    break;
                case "Mobile:Task":
                    Title.ContentDescription = "lblTask";
                    icon.ContentDescription = "imgTask";
                    // Only this key shows taskCount.
                    if (taskCount > 0)
                    {
                        BadgeLayout.Visibility = ViewStates.Visible;
                        Badge.Text = taskCount.ToString();
                    }
                    else
                    {
                        BadgeLayout.Visibility = ViewStates.Gone;
                    }
                    break;
                case "Mobile:AllFindings":
                    Title.ContentDescription = "lblAllFindings";
                    icon.ContentDescription = "imgAllFindings";
                    // Keys without a count hide the badge explicitly, so the layout's default
                    // visibility never decides it.
                    BadgeLayout.Visibility = ViewStates.Gone;
                    break;
                case "Mobile:AllActions":
                    BadgeLayout.Visibility = ViewStates.Gone;
                    Title.ContentDescription = "lblAllActions";
                    icon.ContentDescription = "imgAllActions";
                    break;
                case "Mobile:Documents":
                    BadgeLayout.Visibility = ViewStates.Gone;
                    Title.ContentDescription = "lblDocuments";
                    icon.ContentDescription = "imgDocuments";
                    break;
                case "Mobile:Risk":
                    BadgeLayout.Visibility = ViewStates.Gone;
                    Title.ContentDescription = "lblRisk";
                    icon.ContentDescription = "imgRisk";
                    break;
                case "Mobile:Incidents":
                    BadgeLayout.Visibility = ViewStates.Gone;
                    Title.ContentDescription = "lblIncidents";
                    icon.ContentDescription = "imgIncidents";
                    break;
                case "Mobile:Training":
                    BadgeLayout.Visibility = ViewStates.Gone;
                    Title.ContentDescription = "lblTraining";
                    icon.ContentDescription = "imgTraining";
                    break;
                case "Mobile:Assets":
                    BadgeLayout.Visibility = ViewStates.Gone;
                    Title.ContentDescription = "lblAssets";
                    icon.ContentDescription = "imgAssets";
                    break;
                case "Mobile:ManagementReview":
                    BadgeLayout.Visibility = ViewStates.Gone;
                    Title.ContentDescription = "lblManagementReview";
                    icon.ContentDescription = "imgManagementReview";
                    break;
                default:
                    // Unknown keys still hide the badge but set no ContentDescription.
                    BadgeLayout.Visibility = ViewStates.Gone;

                    break;
            }
            if (homeMenuItem != null)
            {
                // The visible title comes from DisplayName.
                Title.Text = homeMenuItem.DisplayName;
            }
        }

    }

}
