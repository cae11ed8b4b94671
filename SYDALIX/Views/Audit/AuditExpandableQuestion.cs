/*
 * Shows the subsections of one audit section in an expandable list and relays taps from that list
 * to its owner, tagged with this row's own group and child positions. SetSubSections must run
 * before any tap: it stores the positions, asks the detail view model for the subsection data,
 * attaches a new ExpandableListAdapter and wires the adapter's callbacks to this object's
 * forwarding methods.
 */
using System;
using AlteRix;
using Android.Views;
using Android.OS;
using Android.Widget;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Views.Incident;
using Android.Content;
using Android.Util;
using Android.Runtime;

namespace SYDALIX.Views.Audit
{
    class AuditExpandableQuestion : Java.Lang.Object
    {
        int _childPosition;
        int _groupPosition;

        public static string Key = "AuditExpandableQuestion";

        ExpandableListAdapter listAdapter;

        public Action<int, int, int> SubItemTapped;
        public Action<AuditElement> InfoTapped;
        public Action<BottomItem, int, int, int> BottomItemSelected;
        readonly ExpandableHeightListView ExpandableListRecycler;

        public AuditExpandableQuestion(View view, AuditSectionHeaderCellViewModel CellViewModel, int section, Action<int, int, int> completion, int childPosition, AuditDetailViewModel ViewModel = null)
        {
            // Only the list view is looked up here; the data is bound later in SetSubSections.
            ExpandableListRecycler = view.FindViewById<ExpandableHeightListView>(Resource.Id.listView);
        }
        public void SetSubSections(AuditSectionHeaderCellViewModel CellViewModel, int section, Action<int, int, int> completion, int childPosition, AuditDetailViewModel ViewModel = null)
        {
            _groupPosition = section;
            _childPosition = childPosition;
            CellViewModel.SectionNumber = section;
            // ViewModel defaults to null but is dereferenced here, so callers must pass it.
            var newData = ViewModel.SubSectionHeader(CellViewModel);
            // Both branches create a fresh adapter for the new data; only the first call also sets
            // IsExpanded on the list view.
            if (listAdapter == null)
            {
                listAdapter = new ExpandableListAdapter(ExpandableListRecycler, ExpandableListRecycler.Context, newData, completion, ViewModel);
                ExpandableListRecycler.IsExpanded = true;
                ExpandableListRecycler.SetAdapter(listAdapter);
            }
            else
            {
                listAdapter = new ExpandableListAdapter(ExpandableListRecycler, ExpandableListRecycler.Context, newData, completion, ViewModel);
                ExpandableListRecycler.SetAdapter(listAdapter);
            }
            // Removing before adding keeps at most one subscription of SelectionAction on this
            // adapter.
            listAdapter.SubItemTapped -= SelectionAction;
            listAdapter.SubItemTapped += SelectionAction;
            // This copies the current InfoTapped delegate, so the owner must set InfoTapped before
            // calling SetSubSections; a later assignment only takes effect on the next call.
            listAdapter.InfoTapped = InfoTapped;
            listAdapter.BottomItemSelected = SelectedBottomItem;
        }
        void SelectionAction(int section, int row, int subGroupChild)
        {
            // The adapter's section and row are replaced by the stored positions: with group 3 and
            // child 1 stored, a tap reported as (0, 2, 5) reaches the owner as (3, 1, 5).
            SubItemTapped(_groupPosition, _childPosition, subGroupChild);
        }
        void SelectedBottomItem(BottomItem item, int section, int row, int subGroupChild)
        {
            // Same remapping as SelectionAction, with the bottom item passed through unchanged.
            BottomItemSelected(item, _groupPosition, _childPosition, subGroupChild);
        }
    }
}
