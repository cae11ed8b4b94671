/*
 * Bundles what the sort bottom sheet's apply handler needs: the filter view model, the host
 * activity, the sort dialog and the section list. The constructor sets each read-only field once;
 * nothing else happens here.
 */
using Android.App;
using AlteRix;
using SYDALIX.Views.Audit;

namespace SYDALIX.Controller.BaseActivity
{
    /// <summary>
    /// Listens to the apply button of a sort bottom sheet
    /// </summary>
    public class DialogApplyActionListener_SortFindings
    {
        public readonly FilterViewModel FilterViewModel;
        public readonly Activity Activity;
        public readonly BottomSheetFragment<FilterOption, SortItemViewHolder> Dialog;
        public readonly FiltersSectionList FiltersSectionList;

        public DialogApplyActionListener_SortFindings(FilterViewModel filterViewModel, Activity activity, BottomSheetFragment<FilterOption, SortItemViewHolder> dialog, FiltersSectionList filtersSectionList)
        {
            FilterViewModel = filterViewModel;
            Activity = activity;
            Dialog = dialog;
            FiltersSectionList = filtersSectionList;
        }
    }
}
