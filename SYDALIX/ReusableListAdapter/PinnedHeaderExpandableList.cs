using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace SYDALIX.ReusableListAdapter
{
    /// <summary>
    /// An expandable list that keeps the header of the group at the top of the list in view while its
    /// children scroll under it. The adapter fills the header (ExpandableGenericListAdapter.ConfigurePinnedHeader).
    /// </summary>
    public class PinnedHeaderExpandableList : ExpandableListView
    {
        #region Variable declaration

        private View pinnedHeaderView;
        /// <summary>
        /// -1 means no group has been pinned yet. It is reset when the view changes, so the next
        /// call fills the new view.
        /// </summary>
        private int pinnedGroupPosition = -1;

        #endregion

        public PinnedHeaderExpandableList(Context context) : base(context)
        {
        }

        public PinnedHeaderExpandableList(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public PinnedHeaderExpandableList(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected PinnedHeaderExpandableList(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// The view that shows the pinned group's header.
        /// </summary>
        public View PinnedHeaderView
        {
            get { return pinnedHeaderView; }
        }

        /// <summary>
        /// Sets the view that shows the header of the group at the top.
        /// </summary>
        public void SetPinnedHeaderView(View view)
        {
            pinnedHeaderView = view;
            pinnedGroupPosition = -1;
        }

        /// <summary>
        /// Fills the pinned header for the group of the first visible row; it shows while that group is expanded
        /// and the group's own header has scrolled away.
        /// </summary>
        public void ConfigureHeaderView(int firstVisibleItem)
        {
            if (pinnedHeaderView == null)
            {
                return;
            }
            FindGroupAndChild(firstVisibleItem, out int groupPosition, out int childPosition);
            if (groupPosition < 0)
            {
                pinnedHeaderView.Visibility = ViewStates.Gone;
                return;
            }

            // Shown only when the top row is a child of an expanded group. When a group's own row
            // is at the top, the pinned header is hidden.
            bool showHeader = IsGroupExpanded(groupPosition) && childPosition >= 0;
            if (ExpandableListAdapter is ExpandableGenericListAdapter adapter)
            {
                // Refills only when the group or the needed visibility changes, so scrolling
                // within one group does not refill it. The adapter gets 255 when the header should
                // show and 0 when not.
                if (groupPosition != pinnedGroupPosition || showHeader != (pinnedHeaderView.Visibility == ViewStates.Visible))
                {
                    adapter.ConfigurePinnedHeader(pinnedHeaderView, groupPosition, showHeader ? 255 : 0);
                }
            }
            else
            {
                // With any other adapter only the visibility switches, and the header's contents
                // are never filled.
                pinnedHeaderView.Visibility = showHeader ? ViewStates.Visible : ViewStates.Gone;
            }
            pinnedGroupPosition = groupPosition;
        }

        /// <summary>
        /// The group and child (-1 for the group's own row) shown at a row of the list.
        /// </summary>
        private void FindGroupAndChild(int flatPosition, out int groupPosition, out int childPosition)
        {
            groupPosition = -1;
            childPosition = -1;
            var adapter = ExpandableListAdapter;
            if (adapter == null || flatPosition < 0)
            {
                return;
            }
            // Walks the groups in order. Each takes one row for its header plus, when expanded,
            // one row per child. With group 0 expanded with 2 children, then group 1: row 0 is
            // group 0, rows 1–2 are its children 0–1, and row 3 is group 1. A row past the end
            // leaves both at -1.
            int remaining = flatPosition;
            for (int group = 0; group < adapter.GroupCount; group++)
            {
                if (remaining == 0)
                {
                    groupPosition = group;
                    return;
                }
                remaining--;
                if (IsGroupExpanded(group))
                {
                    int children = adapter.GetChildrenCount(group);
                    if (remaining < children)
                    {
                        groupPosition = group;
                        childPosition = remaining;
                        return;
                    }
                    remaining -= children;
                }
            }
        }
    }
}
