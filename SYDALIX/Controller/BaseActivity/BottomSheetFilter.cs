/*
 * Bottom-sheet dialog that lets the user tick filter values, with one tab per filter section and a
 * recycler listing the rows of the current tab. SetupDialog inflates the given layout, adds the
 * tabs, and shows tab 0. SetFlatList rebuilds the adapter for a tab and sets a tri-state "select
 * all" box from the rows' checked states. Row taps, the select-all box and Clear All all change
 * selection through FilterViewModel, which stores the state by tab and row index. Selecting a tab
 * only forwards it to TabClickedListener; the list changes only when SetTabSelected or SetFlatList
 * is called. Apply and Clear All both invoke the caller's ApplyChanges.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager.Widget;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Utility;
using SYDALIX.Views.Audit;
using AlteRix;
using Google.Android.Material.BottomSheet;
using Google.Android.Material.Tabs;

namespace SYDALIX.Controller.BaseActivity
{
    internal class BottomSheetFilter<T, V> : BottomSheetDialogFragment, TabLayout.IOnTabSelectedListener where V : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder
    {
        public List<FiltersSectionList> data = new List<FiltersSectionList>();
        public List<string> keys = new List<string>();
        /// <summary>
        /// Tab whose rows the recycler currently shows, set by SetFlatList and used by the row and
        /// select-all handlers; it can differ from tabPosition, which tracks the last tab the user
        /// tapped.
        /// </summary>
        private int TabPos;
        /// <summary>
        /// When true, Clear All resets the list in place and keeps the sheet open instead of
        /// dismissing it.
        /// </summary>
        public bool isClearAll;
        public CheckBoxTriStates checkBoxTriStates;
        public readonly int _layoutId;
        public ListAdapter<FiltersSectionList, FilterItemViewHolder> Adapter;
        public readonly List<T> _Filters;
        public RecyclerView FilterRecycler;
        TextView Apply;
        TextView Title;
        TextView CloseButton;
        public readonly string TitleText;
        public readonly string ApplyText;
        public readonly string CancelText;
        /// <summary>
        /// Called by both Apply and Clear All without a null check, so it must be assigned before
        /// the sheet is shown.
        /// </summary>
        public Action ApplyChanges;
        public Action ApplyReset;
        public View viewOne;
        public View viewTwo;
        public TabLayout tabLayout;

        /// <summary>
        /// Invoked without a null check on every tab selection, so it must be set before the user
        /// can tap a tab.
        /// </summary>
        public Action<object, int> TabClickedListener;
        public LinearLayout FilterStringLayout;
        public LinearLayout FilterFlatListLayout;
        public ViewPager ViewPager;
        public FilterViewModel FilterViewModel;
        public Action<object, int> SelectedFilterValueListner;
        /// <summary>
        /// Last tab tapped, recorded in OnTabSelected and sent with the search text.
        /// </summary>
        public int tabPosition;
        public string searchText;
        public EditText searchEditText;
        public UnifiedAuditSavedFilter SaveFilters;

        public BottomSheetFilter(List<T> filters, int layoutId, string titleText, string applyText, string cancelText, FilterViewModel filterViewModel)
        {
            _Filters = filters;
            _layoutId = layoutId;
            TitleText = titleText;
            ApplyText = applyText;
            CancelText = cancelText;
            FilterViewModel = filterViewModel;

        }
        public void EnableApply(bool canEnable)
        {
            // Apply only exists after SetupDialog has inflated the layout, so this must not be
            // called earlier.
            Apply.Enabled = canEnable;
            Apply.SetTextColor(canEnable ? Helper.GetColor(this.Context, Resource.Color.colorPrimary) : Helper.GetColor(this.Context, Resource.Color.disable_color));
        }

        public override void SetupDialog(Dialog dialog, int style)
        {
            base.SetupDialog(dialog, style);

            var view = View.Inflate(this.Context, _layoutId, null);
            dialog.SetContentView(view);
            Title = view.FindViewById<TextView>(Resource.Id.Filter);
            Apply = view.FindViewById<TextView>(Resource.Id.Apply);
            CloseButton = view.FindViewById<TextView>(Resource.Id.CloseButton);
            FilterStringLayout = view.FindViewById<LinearLayout>(Resource.Id.FilterStringLayout);
            FilterFlatListLayout = view.FindViewById<LinearLayout>(Resource.Id.FilterFlatListLayout);
            FilterRecycler = view.FindViewById<RecyclerView>(Resource.Id.FilterRecycler);
            checkBoxTriStates = view.FindViewById<CheckBoxTriStates>(Resource.Id.checkBoxTriState);
            checkBoxTriStates.Visibility = ViewStates.Visible;
            checkBoxTriStates.CheckedChange += CheckBoxTriStates_CheckedChange;
            viewOne = (View)view.FindViewById<View>(Resource.Id.viewOne);
            viewTwo = (View)view.FindViewById<View>(Resource.Id.viewTwo);
            tabLayout = (TabLayout)view.FindViewById<TabLayout>(Resource.Id.tabLayout1);
            searchEditText = view.FindViewById<EditText>(Resource.Id.searchEditText);
            viewTwo.Visibility = ViewStates.Visible;
            tabLayout.Visibility = ViewStates.Visible;
            // With an empty filter list no tabs are added and the flat-list layout is not made
            // visible here.
            if (_Filters.Count > 0)
            {
                AddTabs(_Filters);
            }
            // Registered after the tabs are added, so the TabLayout's automatic selection of the
            // first added tab does not reach TabClickedListener.
            tabLayout.AddOnTabSelectedListener(this);

            Title.SetTypeface(Title.Typeface, Android.Graphics.TypefaceStyle.Bold);
            Apply.SetTypeface(Apply.Typeface, Android.Graphics.TypefaceStyle.Bold);
            CloseButton.SetTypeface(CloseButton.Typeface, Android.Graphics.TypefaceStyle.Bold);

            Apply.Click += Apply_Click;
            CloseButton.Click += CloseButton_Click;
            // Builds the row list for the first tab, because the tab-selected callback does not do
            // it.
            SetTabSelected(0);
        }
        void CheckBoxTriStates_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // State 1 means every row is checked, 0 means none is checked, and -1 means a mix,
            // matching the values set in SetFlatList and SelectedFilter.
            int index = checkBoxTriStates.getState();
            if (index == 0)
            {
                // From none checked, sets SelectionState to SelectChecked and calls
                // UpdateCheckedState for every row of the current tab.
                checkBoxTriStates.setState(1);
                FilterViewModel.SelectionState = SelectDataType.SelectChecked;
                int pos = 0;
                foreach (var item in FilterViewModel.DataSource)
                {
                    FilterViewModel.UpdateCheckedState(TabPos, pos);
                    pos++;
                }
                Adapter.NotifyDataSetChanged();
            }
            else if (index == 1)
            {
                // From all checked, sets SelectionState to SelectUnChecked and calls
                // UpdateCheckedState for every row.
                checkBoxTriStates.setState(0);
                FilterViewModel.SelectionState = SelectDataType.SelectUnChecked;
                int pos = 0;
                foreach (var item in FilterViewModel.DataSource)
                {
                    FilterViewModel.UpdateCheckedState(TabPos, pos);
                    pos++;
                }
                Adapter.NotifyDataSetChanged();
            }
            else
            {
                // From a mix, only rows that are not yet checked are passed to UpdateCheckedState,
                // so rows already checked are left alone and the box shows all checked.
                checkBoxTriStates.setState(1);
                FilterViewModel.SelectionState = SelectDataType.SelectChecked;
                int pos = 0;
                foreach (var obj in FilterViewModel.DataSource)
                {
                    var v = FilterViewModel.GetFilterCellModel(TabPos, pos);
                    if (!v.IsChecked)
                        FilterViewModel.UpdateCheckedState(TabPos, pos);
                    pos++;
                }
                Adapter.NotifyDataSetChanged();
            }
            RefreshClearAllButton();
        }

        private void AddTabs(List<T> _Filters)
        {
            foreach (T obj in _Filters)
            {
                // Uses an as-cast, so an item that is not a FiltersSectionList gives null and the
                // next line throws.
                var item = obj as FiltersSectionList;
                var linearLayoutContainer = tabLayout.NewTab().SetText(item.SectionTitle);
                tabLayout.AddTab(linearLayoutContainer);
            }
            FilterFlatListLayout.Visibility = ViewStates.Visible;
        }

        public void SetTabSelected(int pos)
        {
            // Any exception from building the list is swallowed, and the layout visibility lines
            // after it are skipped.
            try
            {
                SetFlatList(pos);
                FilterStringLayout.Visibility = ViewStates.Gone;
                FilterFlatListLayout.Visibility = ViewStates.Visible;
            }
            catch (Exception Ex) { }
        }
        private void SetEditTextChange(int pos)
        {
            searchEditText.TextChanged += SearchTextChageLister;
        }
        public void SearchTextChageLister(object sender, EventArgs e)
        {
            // Empty text is not forwarded to the listener, though the Clear All button state is
            // still refreshed.
            if (!(searchEditText.Text == ""))
            {
                searchText = searchEditText.Text;
                // Sends the tab last tapped, not TabPos, with the text.
                SelectedFilterValue(searchText, tabPosition);
            }
            RefreshClearAllButton();


        }
        public void SetFlatList(int pos)
        {
            TabPos = pos;
            // A new layout manager and adapter are created on each call, so switching tabs
            // rebuilds the list from scratch.
            RecyclerView.LayoutManager linearLayoutManager = new LinearLayoutManager(this.Context);
            FilterRecycler.SetLayoutManager(linearLayoutManager);
            bool checkedExists = false;
            bool unCheckedext = false;
            int i = 0;
            // DataSource is iterated only to count rows; each row's state is read by tab and row
            // index. For example, three rows with two checked set both flags and give state -1.
            foreach (var obj in FilterViewModel.DataSource)
            {
                var v = FilterViewModel.GetFilterCellModel(pos, i);
                i++;
                if (v.IsChecked)
                {
                    checkedExists = true;
                }
                else
                {
                    unCheckedext = true;
                }
            }
            // An empty DataSource leaves both flags false and falls through to -1, the mixed
            // state.
            if (checkedExists == true && unCheckedext == false)
            {
                checkBoxTriStates.setState(1);
            }else if(checkedExists == false && unCheckedext == true)
            {
                checkBoxTriStates.setState(0);
            }
            else
            {
                checkBoxTriStates.setState(-1);
            }
            Adapter = new ListAdapter<FiltersSectionList, FilterItemViewHolder>(FilterViewModel.DataSource,
                (item, holder) =>
                {
                    // Each row binds from the holder's adapter position on the tab captured when
                    // the adapter was built.
                    var filterCell = FilterViewModel.GetFilterCellModel(pos, holder.AdapterPosition);
                    holder.SetData(filterCell, true);
                },
                Resource.Layout.SelectionItem,
                SelectedFilter);
            FilterRecycler.SetAdapter(Adapter);
        }
        private void SelectedFilter(FiltersSectionList arg1, ListAdapterClickEventArgs arg2)
        {
            // Changes the tapped row through the view model, then recomputes the select-all state
            // the same way as SetFlatList.
            FilterViewModel.UpdateCheckedState(TabPos, arg2.Position);
            Adapter.NotifyDataSetChanged();
            bool checkedExists = false;
            bool unCheckedext = false;
            int i = 0;
            foreach (var obj in FilterViewModel.DataSource)
            {
                var v = FilterViewModel.GetFilterCellModel(TabPos, i);
                i++;
                if (v.IsChecked)
                {
                    checkedExists = true;
                }
                else
                {
                    unCheckedext = true;
                }
            }
            if (checkedExists == true && unCheckedext == false)
            {
                checkBoxTriStates.setState(1);
            }
            else if (checkedExists == false && unCheckedext == true)
            {
                checkBoxTriStates.setState(0);
            }
            else
            {
                checkBoxTriStates.setState(-1);
            }
            RefreshClearAllButton();
        }
        private void SelectedFilter(FlatListOptionsModel SectionList, ListAdapterClickEventArgs args)
        {
        }
        private void SelectedFilterValue(object sender, int pos)
        {
            // Invoked without a null check, so the listener must be set before the user types in
            // the search box.
            SelectedFilterValueListner(sender, pos);
        }
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // Texts are set here because the views are inflated earlier, in SetupDialog.
            Title.Text = TitleText;
            Apply.Text = ApplyText;
            CloseButton.Text = CancelText;
            RefreshClearAllButton();
        }

        void Apply_Click(object sender, EventArgs e)
        {
            ApplyChanges();
            this.Dismiss();
        }
        void CloseButton_Click(object sender, EventArgs e)
        {
            // Clear All empties every selection and calls ApplyChanges at once, then either stays
            // open when isClearAll is set or dismisses the sheet.
            FilterViewModel.ClearAllSelections();
            ApplyChanges();
            if (isClearAll)
            {
                // Unchecks the select-all box and redraws the rows, since the selections have just
                // been cleared.
                checkBoxTriStates.setState(0);
                Adapter.NotifyDataSetChanged();
                RefreshClearAllButton();
                return;
            }
            this.Dismiss();
        }
        public void OnTabReselected(TabLayout.Tab tab)
        {


        }

        public void OnTabSelected(TabLayout.Tab tab)
        {
            // Stores the position for search callbacks before handing the tab to the caller.
            tabPosition = tab.Position;
            TabClickedListener(tab, tab.Position);
        }

        public void OnTabUnselected(TabLayout.Tab tab)
        {

        }
        void RefreshClearAllButton()
        {
            // Clear All is enabled exactly when the view model reports the apply button as
            // enabled, so it tracks whether any selection exists.
            if (FilterViewModel.IsApplyButtonEnabled())
            {
                ClearAllEnabled();
                return;

            }
            ClearAllDisabled();
        }
        void ClearAllEnabled()
        {
            CloseButton.Alpha = (float)1.0;
            CloseButton.Clickable = true;
        }
        void ClearAllDisabled()
        {
            // Dimmed to 40% opacity and made unclickable, so Clear All cannot be tapped while
            // there is nothing to clear.
            CloseButton.Alpha = (float)0.40;
            CloseButton.Clickable = false;
        }


    }
}
