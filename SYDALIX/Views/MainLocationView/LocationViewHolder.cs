using System;
using System.Linq;
using AlteRix;
using AlteRix.Models;
using Android.Views;
using Android.Widget;
using SYDALIX.ReusableListAdapter;

namespace SYDALIX.Views.MainLocationView
{
    /// <summary>
    /// One location (or category) of a level of the location tree: its name, a tick for the chosen ones,
    /// and an arrow that opens the level below. A tap on the row or the tick chooses it; a tap on the arrow
    /// goes to the arrow handler given with the data.
    /// </summary>
    public class LocationViewHolder : BaseViewHolder
    {
        #region Variable declaration

        readonly TextView Name;
        readonly CheckBox Selected;
        readonly ImageButton Arrow;
        Action<ListAdapterClickEventArgs> arrowTapped;

        #endregion

        public LocationViewHolder(View itemView, Action<ListAdapterClickEventArgs> clickListener, int position) : base(itemView, clickListener, position)
        {
            Name = itemView.FindViewById<TextView>(Resource.Id.locationName);
            Selected = itemView.FindViewById<CheckBox>(Resource.Id.locationCheckBox);
            Arrow = itemView.FindViewById<ImageButton>(Resource.Id.locationArrow);

            Name.ContentDescription = "lblLocation";
            Selected.ContentDescription = "chkLocation";
            Arrow.ContentDescription = "btnSubLocations";

            // The tick reports to the same click listener the holder was created with.
            Selected.Click += (sender, e) => clickListener(new ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
            // Reads the handler when the tap happens, so it uses the one from the latest bind. A
            // tap before any bind is ignored.
            Arrow.Click += (sender, e) => arrowTapped?.Invoke(new ListAdapterClickEventArgs { View = itemView, Position = AdapterPosition });
        }

        /// <summary>
        /// Shows a node of the tree.
        /// </summary>
        /// <param name="model">The node.</param>
        /// <param name="isSingleSelection">Whether one node only may be chosen (the tick then shows the chosen one only).</param>
        /// <param name="isEditable">Whether the choice may be changed.</param>
        /// <param name="arrowAction">Runs when the arrow to the level below is tapped.</param>
        /// <param name="forceEnabled">Lets the node be chosen even when it is not selectable.</param>
        public void SetCrumData(BreadCrumModel model, bool isSingleSelection, bool isEditable, Action<ListAdapterClickEventArgs> arrowAction, bool forceEnabled = false)
        {
            arrowTapped = arrowAction;
            Name.Text = model.Name;
            Selected.Checked = model.IsSelected;
            // The tick can be changed only when editing is allowed and the node is selectable or
            // forced.
            Selected.Enabled = isEditable && (model.IsSelectable || forceEnabled);
            // The tick shows when editable or already chosen. Under single selection it also needs
            // the node to be chosen, selectable or forced. Invisible rather than Gone keeps its
            // space in the row.
            Selected.Visibility = (isEditable || model.IsSelected) && (!isSingleSelection || model.IsSelected || model.IsSelectable || forceEnabled)
                ? ViewStates.Visible : ViewStates.Invisible;
            Arrow.Visibility = model.IsRightArrowEnabled ? ViewStates.Visible : ViewStates.Gone;
        }

        /// <summary>
        /// Shows a location of the incident's location list.
        /// </summary>
        /// <param name="location">The location.</param>
        /// <param name="arrowAction">Runs when the arrow to its sub-locations is tapped.</param>
        public void SetData(LocationsDetailAPI location, Action<ListAdapterClickEventArgs> arrowAction)
        {
            arrowTapped = arrowAction;
            Name.Text = location.Name;
            Selected.Checked = location.isSelected;
            // In this list every location can always be chosen.
            Selected.Enabled = true;
            Selected.Visibility = ViewStates.Visible;
            // The arrow shows when the location reports children or already holds loaded
            // sub-locations.
            bool hasChildren = location.ChildrenExist || (location.SubLocations != null && location.SubLocations.Any());
            Arrow.Visibility = hasChildren ? ViewStates.Visible : ViewStates.Gone;
        }
    }
}
