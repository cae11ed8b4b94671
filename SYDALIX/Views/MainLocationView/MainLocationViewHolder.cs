using System;
using AlteRix;
using AlteRix.Models;
using Android.Views;
using Android.Widget;
using SYDALIX.ReusableListAdapter;

namespace SYDALIX.Views.MainLocationView
{
    /// <summary>
    /// One step of the path through the location tree ("All > Site > Building"); a tap goes back to that level.
    /// The last step, the level shown, is marked and has no separator after it.
    /// </summary>
    public class MainLocationViewHolder : BaseViewHolder
    {
        #region Variable declaration

        readonly TextView Title;
        readonly ImageView Separator;

        #endregion

        public MainLocationViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, int position) : base(itemView, clickListener, position)
        {
            Title = itemView.FindViewById<TextView>(Resource.Id.crumbTitle);
            Separator = itemView.FindViewById<ImageView>(Resource.Id.crumbArrow);
            Title.ContentDescription = "lblBreadCrumb";
        }

        public void SetData(BreadCrumModel model, bool isLast)
        {
            // The breadcrumb title is used when set; otherwise the node's name is shown.
            Show(string.IsNullOrEmpty(model.BreadCrumTitle) ? model.Name : model.BreadCrumTitle, isLast);
        }

        public void SetData(LocationsDetailAPI location, bool isLast)
        {
            Show(location.Name, isLast);
        }

        void Show(string title, bool isLast)
        {
            Title.Text = title;
            // The selected state marks the last step, the level shown, so the layout can style it
            // differently.
            Title.Selected = isLast;
            // No separator follows the last step.
            Separator.Visibility = isLast ? ViewStates.Gone : ViewStates.Visible;
        }
    }
}
