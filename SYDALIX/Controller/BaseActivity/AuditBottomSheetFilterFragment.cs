/*
 * Runs a bottom-sheet dialog with one tab per filter section, where each section is edited
 * according to the Type string of its FilterViewModel.DataSource entry: "String" is free text,
 * "flatList" is a multi-select checklist with a tri-state select-all box, "Cards" allows a single
 * choice, and "hierarchicalList" is a location tree browsed through breadcrumbs and search.
 * SetupDialog must run first because it binds every view the other methods use, and
 * OnActivityCreated then fills in the button texts. The tab shown is tracked in tabPosition, which
 * indexes DataSource in every handler. Text typed in String tabs waits in a per-tab map until
 * Apply_Click, which commits it, works out whether any filter is active, saves the filter, reports
 * the result through ApplyChanges and dismisses the sheet. The clear-all button resets every
 * section, saves and re-runs FilterViewModel.ApplyFilterDelegate, but leaves the sheet open.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Utility;
using SYDALIX.Views.Audit;
using SYDALIX.Views.MainLocationView;
using AlteRix;
using Google.Android.Material.BottomSheet;
using Google.Android.Material.Tabs;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using static Android.Widget.CompoundButton;
using static Google.Android.Material.Tabs.TabLayout;

namespace SYDALIX.Controller.BaseActivity
{
    /// <summary>
    /// Each element of T is cast to FiltersSectionList when tabs are built, and the fragment
    /// listens to its own TabLayout through IOnTabSelectedListener.
    /// </summary>
    class AuditBottomSheetFilterFragment<T, V> : BottomSheetDialogFragment, IOnTabSelectedListener where V : RecyclerView.ViewHolder
    {
        /// <summary>
        /// When true, CloseButton_Click also resets the select-all box, empties the text box and
        /// discards all pending text in map.
        /// </summary>
        public bool isClearAll;
        public CheckBoxTriStates checkBoxTriStates;
        /// <summary>
        /// Records whether any filter counts as active, and is passed to ApplyChanges by
        /// Apply_Click.
        /// </summary>
        private bool apppliedfilter;
        /// <summary>
        /// Holds pending text for each String tab, keyed by tab position. SearchTextChageLister
        /// writes it, SetFlatList uses it to restore text when the user returns to a tab,
        /// Apply_Click commits it, and IsAllTextFieldsCleared checks it.
        /// </summary>
        private Dictionary<int, string> map = new Dictionary<int, string>();
        /// <summary>
        /// This layout is inflated in SetupDialog and must contain every view id looked up there.
        /// </summary>
        public readonly int _layoutId;
        /// <summary>
        /// Rebuilt on each call to SetFlatList for a list-type tab. It stays null until such a tab
        /// has been shown, which is why CloseButton_Click checks it before use.
        /// </summary>
        public ListAdapter<FlatListoptions, FilterItemViewHolder> Adapter;
        /// <summary>
        /// Holds one entry per tab. Its count also bounds the index loops over
        /// FilterViewModel.DataSource in Apply_Click and CloseButton_Click.
        /// </summary>
        public readonly List<T> _Filters;
        public RecyclerView FilterRecycler;
        TextView Apply;
        TextView Title;
        TextView CloseButton;
        public readonly String TitleText;
        public readonly String ApplyText;
        public readonly String CancelText;
        /// <summary>
        /// Receives the final value of apppliedfilter when Apply is pressed.
        /// </summary>
        public Action<bool> ApplyChanges;
        public Action ApplyReset;
        public View viewOne, viewTwo;
        public TabLayout tabLayout;
        /// <summary>
        /// Receives the tab and its position whenever the user selects a tab.
        /// </summary>
        public Action<object, int> TabClickedListener;
        /// <summary>
        /// Scratch reference to the options list of whichever section a handler is working on;
        /// several methods reassign it.
        /// </summary>
        public List<FlatListoptions> data = new List<FlatListoptions>();
        /// <summary>
        /// Keys of the options whose check state this sheet has changed, added and removed
        /// alongside the IsChecked updates.
        /// </summary>
        public List<string> keys = new List<string>();
        public LinearLayout FilterStringLayout, FilterFlatListLayout;
        public AndroidX.ViewPager.Widget.ViewPager ViewPager;
        public FrameLayout frameContiner;
        public RecordFilterTabViewModel FilterViewModel;
        public Action<object, int> SelectedFilterValueListner;
        /// <summary>
        /// Index of the section currently shown. SetFlatList and OnTabSelected set it, and every
        /// selection handler reads it.
        /// </summary>
        public int tabPosition;
        public string searchText = "";
        public EditText searchEditText;
        public UnifiedAuditSavedFilter SaveFilters;
        public LinearLayout LocationFrame;
        public View contentView;

        EditText SearchBox;
        ImageButton CancelSearch;
        public BaseCrumViewModel ViewModel;
        public List<BreadCrumModel> ListViewModel;
        public bool isSingleSelection = true;
        /// <summary>
        /// The three adapters for the hierarchical tab show the children list, the search results
        /// and the horizontal breadcrumb trail. Each is created once and afterwards only notified
        /// of changes, except that SetFlatList resets VerticalAdapter.
        /// </summary>
        private ListAdapter<BreadCrumModel, LocationViewHolder> VerticalAdapter;
        private ListAdapter<BreadCrumModel, BreadCrumSearchHolder> SearchAdapter;
        private ListAdapter<BreadCrumModel, MainLocationViewHolder> HorizontalAdapter;
        RecyclerView VerticalRecycler, HorizontalRecycler, SearchRecycler;
        /// <summary>
        /// This is the context passed to the constructor, used for the layout managers of the
        /// hierarchical lists, while the other code uses the fragment's own Context.
        /// </summary>
        private Context _context;

        /// <summary>
        /// Only stores the arguments here; no views exist until SetupDialog inflates the layout.
        /// </summary>
        public AuditBottomSheetFilterFragment(List<T> datafilter, int layoutId, String titleText, String applyText, String cancelText, RecordFilterTabViewModel filterViewModel, Context context)
        {
            _Filters = datafilter;
            _layoutId = layoutId;
            TitleText = titleText;
            ApplyText = applyText;
            CancelText = cancelText;
            FilterViewModel = filterViewModel;
            _context = context;
        }

        /// <summary>
        /// Needs Apply to be bound, so it must only be called after SetupDialog.
        /// </summary>
        public void EnableApply(bool canEnable)
        {
            Apply.Enabled = canEnable;
            Apply.SetTextColor(canEnable ? Helper.GetColor(Context, Resource.Color.blue) : Helper.GetColor(Context, Resource.Color.grayBlur));
        }

        /// <summary>
        /// Inflates the layout, binds the views, builds the tabs and draws tab 0. The tab listener
        /// is registered after AddTabs, so TabLayout's automatic selection of the first added tab
        /// does not reach OnTabSelected, and SetTabSelected(0) draws that tab directly instead.
        /// </summary>
        public override void SetupDialog(Dialog dialog, int style)
        {
            base.SetupDialog(dialog, style);
            contentView = View.Inflate(Context, _layoutId, null);
            dialog.SetContentView(contentView);
            dialog.SetCancelable(true);
            dialog.SetCanceledOnTouchOutside(true);
            Title = contentView.FindViewById<TextView>(Resource.Id.title);
            Apply = contentView.FindViewById<TextView>(Resource.Id.applyButton);
            CloseButton = contentView.FindViewById<TextView>(Resource.Id.closeButton);
            FilterStringLayout = contentView.FindViewById<LinearLayout>(Resource.Id.filterStringLayout);
            FilterFlatListLayout = contentView.FindViewById<LinearLayout>(Resource.Id.filterFlatListLayout);
            FilterRecycler = contentView.FindViewById<RecyclerView>(Resource.Id.filter_recyclerView);
            checkBoxTriStates = contentView.FindViewById<CheckBoxTriStates>(Resource.Id.selectAll);
            checkBoxTriStates.Text = DisplayStrings.Common.SelectAll.Localised();

            // Tapping select-all changes the checked state, which runs the bulk select or clear
            // logic for the current tab.
            checkBoxTriStates.CheckedChange += CheckBoxTriStates_CheckedChange;


            viewOne = contentView.FindViewById<View>(Resource.Id.viewOne);
            viewTwo = contentView.FindViewById<View>(Resource.Id.viewTwo);
            tabLayout = contentView.FindViewById<TabLayout>(Resource.Id.tabs);
            searchEditText = contentView.FindViewById<EditText>(Resource.Id.searchEditText);
            LocationFrame = contentView.FindViewById<LinearLayout>(Resource.Id.locationFrame);
            View SearchLayout = contentView.FindViewById<View>(Resource.Id.searchlayout);
            SearchBox = SearchLayout.FindViewById<EditText>(Resource.Id.editText);
            SearchBox.Hint = DisplayStrings.Search.Placeholder.Localised();
            SearchRecycler = contentView.FindViewById<RecyclerView>(Resource.Id.searchRecyclerView);
            HorizontalRecycler = contentView.FindViewById<RecyclerView>(Resource.Id.horizontalCrumb);
            VerticalRecycler = contentView.FindViewById<RecyclerView>(Resource.Id.trendsrecyclerView);
            CancelSearch = SearchLayout.FindViewById<ImageButton>(Resource.Id.cancelSearch);
            viewTwo.Visibility = ViewStates.Visible;
            tabLayout.Visibility = ViewStates.Visible;
            // With no filters, no tabs are added; SetTabSelected(0) still runs afterwards and its
            // exception is swallowed.
            if (_Filters.Count > 0)
            {
                AddTabs(_Filters);
            }
            tabLayout.AddOnTabSelectedListener(this);
            Title.SetTypeface(Title.Typeface, TypefaceStyle.Bold);
            Apply.SetTypeface(Apply.Typeface, TypefaceStyle.Bold);
            CloseButton.SetTypeface(CloseButton.Typeface, TypefaceStyle.Bold);
            Apply.Click += Apply_Click;

            CloseButton.Click += CloseButton_Click;
            // Loads the saved unified audit filter from Realm, using the database tag derived from
            // Constants.UnifiedAuditFilterTag.
            SaveFilters = RealmManager.GetObject<UnifiedAuditSavedFilter>(SharedAppManager.Instance.GetUnifiedDatabaseTag(Constants.UnifiedAuditFilterTag.ToString()));
            // Draws the content of the first section, so the sheet opens on tab 0.
            SetTabSelected(0);
        }

        /// <summary>
        /// Handles select-all for the current flatList tab. State 1 means all options are checked,
        /// 0 means none and -1 means mixed, as set by SetFlatList and SelectedFilter. From 0 or -1
        /// every option is checked and re-added to SelectedOptions; from 1 every option is
        /// unchecked and SelectedOptions stays empty. For example, with three options of which one
        /// is checked (state -1), a tap leaves all three checked, three entries in SelectedOptions
        /// and state 1.
        /// </summary>
        private void CheckBoxTriStates_CheckedChange(object sender, CheckedChangeEventArgs e)
        {
            // SelectedOptions is cleared first so the adding branches rebuild it from scratch
            // instead of adding the same option twice.
            FilterViewModel.DataSource[tabPosition].SelectedOptions.Clear();
            int state = checkBoxTriStates.getState();
            if (state == 0)
            {
                checkBoxTriStates.setState(1);
                apppliedfilter = true;
                int i = 0;
                data = FilterViewModel.DataSource[tabPosition].Options;
                foreach (var dat in data)
                {
                    FlatListoptions flatlist = data[i];
                    flatlist.IsChecked = true;
                    FilterViewModel.DataSource[tabPosition].SelectedOptions.Add(flatlist);
                    // The checked flag is also written through RealmManager.Update so the stored
                    // option keeps the new state.
                    RealmManager.Update(delegate
                    {
                        flatlist.IsChecked = true;
                    });
                    keys.Add(flatlist.Key);
                    i++;
                }
            }
            else if (state == 1)
            {
                checkBoxTriStates.setState(0);
                apppliedfilter = false;
                int i = 0;
                data = FilterViewModel.DataSource[tabPosition].Options;
                foreach (var dat in data)
                {
                    FlatListoptions flatlist = data[i];
                    flatlist.IsChecked = true;
                    RealmManager.Update(delegate
                    {
                        flatlist.IsChecked = false;
                    });
                    keys.Add(flatlist.Key);
                    i++;
                }
            }
            else
            {
                checkBoxTriStates.setState(1);
                apppliedfilter = true;
              int i = 0;
                data = FilterViewModel.DataSource[tabPosition].Options;
                foreach (var dat in data)
                {
                    FlatListoptions flatlist = data[i];
                    flatlist.IsChecked = true;
                    FilterViewModel.DataSource[tabPosition].SelectedOptions.Add(flatlist);
                    RealmManager.Update(delegate
                    {
                        flatlist.IsChecked = true;
                    });
                    keys.Add(flatlist.Key);
                    i++;
                }
            }
            // The list is redrawn so every row shows its new check state, and the clear-all button
            // is re-evaluated.
            Adapter.NotifyDataSetChanged();
            RefreshClearAllButton();
        }

        /// <summary>
        /// Adds one tab per section using SectionTitle. While offline, the section whose title
        /// equals the localised FilterQuick string gets no tab.
        /// </summary>
        public void AddTabs(List<T> _Filters)
        {
            foreach (var filter in _Filters)
            {
                FiltersSectionList filtersSectionList = filter as FiltersSectionList;
                if (CrossConnectivity.Current.IsConnected)
                {
                    var tab = tabLayout.NewTab().SetText(filtersSectionList.SectionTitle);
                    tabLayout.AddTab(tab);
                }
                else
                {
                    if (!filtersSectionList.SectionTitle.Equals(DisplayStrings.Common.FilterQuick.Localised()))
                    {
                        var tab = tabLayout.NewTab().SetText(filtersSectionList.SectionTitle);
                        tabLayout.AddTab(tab);
                    }
                }
            }
            // The checklist container is shown once the tabs are built, before any tab content has
            // been drawn.
            FilterFlatListLayout.Visibility = ViewStates.Visible;
        }
        /// <summary>
        /// Any exception from SetFlatList, such as a position with no matching DataSource entry, is
        /// swallowed, so the sheet still opens.
        /// </summary>
        public void SetTabSelected(int pos)
        {
            try
            {
                SetFlatList(pos);
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Subscribes SearchTextChageLister to the String tab's text box; the pos argument is not
        /// read.
        /// </summary>
        private void SetEditTextChange(int pos)
        {

            searchEditText.TextChanged += SearchTextChageLister;
        }

        /// <summary>
        /// Copies the current text into map under tabPosition. Nothing reaches Realm until
        /// Apply_Click.
        /// </summary>
        public void SearchTextChageLister(object sender, EventArgs e)
        {
            searchText = searchEditText.Text;
            if (map.ContainsKey(tabPosition))
            {
                //Replacing existing value
                map[tabPosition] = searchText;
            }
            else
            {
                //Adding new value
                map.Add(tabPosition, searchText);
            }
            RefreshClearAllButton();
        }

        /// <summary>
        /// Shows the editor that matches the Type of DataSource[pos] and makes pos the current tab.
        /// "String" and "hierarchicalList" each have their own branch. Every other type, including
        /// "flatList" and the "Cards" type handled in SelectedFilter, ends in the shared list
        /// setup, and only "flatList" also sets the select-all state.
        /// </summary>
        public void SetFlatList(int pos)
        {
            tabPosition = pos;
            string type = FilterViewModel.DataSource[pos].Type;

            // The select-all box exists only for flatList sections.
            checkBoxTriStates.Visibility = type == "flatList" ? ViewStates.Visible : ViewStates.Gone;
            if (type == "String")
            {
                LocationFrame.Visibility = ViewStates.Gone;
                FilterStringLayout.Visibility = ViewStates.Visible;
                FilterFlatListLayout.Visibility = ViewStates.Gone;
                RecordFilterModel recordFilterModel = FilterViewModel.DataSource[tabPosition];
                string value = recordFilterModel.value;
                searchEditText.Hint = $"{DisplayStrings.Common.TypeHere.Localised()} {recordFilterModel.DisplayName}";
                // Pending text in map wins over the stored value, so edits not yet applied survive
                // switching tabs. For example, if the stored value is "abc" and the user typed
                // "abcd" and left the tab, coming back shows "abcd".
                if (map.ContainsKey(tabPosition))
                {
                    //Replacing existing value
                    searchEditText.Text = map[tabPosition];
                }
                else
                {
                    if (!String.IsNullOrEmpty(value))
                    {
                        // If the text listener was subscribed on an earlier visit, setting Text
                        // here fires it and records the stored value in map under tabPosition.
                        searchEditText.Text = value;
                        searchText = value;
                    }
                    else
                    {
                        searchEditText.Text = "";
                    }
                }
                SetEditTextChange(pos);
            }
            else if (type == "hierarchicalList")
            {
                FilterStringLayout.Visibility = ViewStates.Gone;
                FilterFlatListLayout.Visibility = ViewStates.Gone;
                try
                {
                    // The search box and its cancel icon are wired only once a hierarchical tab is
                    // shown.
                    SearchBox.TextChanged += SearchBox_TextChanged;
                    CancelSearch.Click += ClearIcon_Click;
                    LocationFrame.Visibility = ViewStates.Visible;

                    // Clearing VerticalAdapter makes LoadVerticalList build a new adapter over the
                    // current AllBreadCrumModels instead of only notifying the old one.
                    VerticalAdapter = null;
                    // Opens the tree at the current selection, then draws the breadcrumb trail.
                    LoadBreadCrumData();
                    LoadHorizontalList();
                }
                catch (Exception ex)
                {
                }
            }

            else
            {
                // Works out the select-all state from the options. All checked gives 1, none
                // checked gives 0, and a mix gives -1. An empty list sets neither flag and so also
                // gives -1. For example, three options with checked flags true, false, true give
                // -1.
                if (type == "flatList")
                {
                    LocationFrame.Visibility = ViewStates.Gone;
                    FilterStringLayout.Visibility = ViewStates.Gone;
                    FilterFlatListLayout.Visibility = ViewStates.Visible;
                    bool containsCheckedItem = false;
                    bool containsUnCheckedItem = false;
                    int i = 0;
                    data = FilterViewModel.DataSource[tabPosition].Options;
                    foreach (var dat in data)
                    {
                        FlatListoptions flatlist = data[i];
                        i++;
                        if (flatlist.IsChecked)
                        {
                            containsCheckedItem = true;
                        }
                        else
                        {
                            containsUnCheckedItem = true;
                        }

                        
                    }
                    if (containsCheckedItem && !containsUnCheckedItem)
                    {
                        checkBoxTriStates.setState(1);
                    }
                    else if (!containsCheckedItem && containsUnCheckedItem)
                    {
                        checkBoxTriStates.setState(0);
                    }
                    else
                    {
                        checkBoxTriStates.setState(-1);
                    }
                }
                LocationFrame.Visibility = ViewStates.Gone;
                FilterStringLayout.Visibility = ViewStates.Gone;
                FilterFlatListLayout.Visibility = ViewStates.Visible;
                RecyclerView.LayoutManager layoutManager;
                layoutManager = new LinearLayoutManager(Context);
                FilterRecycler.SetLayoutManager(layoutManager);
                // The bind callback reads DataSource[pos] again and indexes it by
                // holder.AdapterPosition rather than using the item argument. Row taps go to
                // SelectedFilter.
                Adapter = new ListAdapter<FlatListoptions, FilterItemViewHolder>(FilterViewModel.DataSource[pos].Options,
                    (item, holder) =>
                    {
                        var theData = FilterViewModel.DataSource[pos].Options;
                        holder.SetData(theData[holder.AdapterPosition], true, type);
                    }, Resource.Layout.filter_item, SelectedFilter);
                FilterRecycler.SetAdapter(Adapter);
            }


        }
        /// <summary>
        /// Clearing the text fires SearchBox_TextChanged with empty text, which hides the search
        /// results, and then the keyboard is dismissed.
        /// </summary>
        private void ClearIcon_Click(object sender, EventArgs e)
        {
            SearchBox.Text = "";
            CancelSearch.Visibility = ViewStates.Invisible;

            HideKeyBoard(SearchBox);
        }
        /// <summary>
        /// Searches on any non-empty text. The length check comes before Trim, so text made only of
        /// spaces sends an empty query to GetBreadCrumModels. Empty text hides the result list and
        /// the cancel icon.
        /// </summary>
        private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (SearchBox.Text.Length >= 1)
            {
                CancelSearch.Visibility = ViewStates.Visible;
                var query = SearchBox.Text.Trim();
                FilterViewModel.breadCrumTabViewModel.GetBreadCrumModels(query);
                LoadSearchList();
            }
            else
            {
                SearchRecycler.Visibility = ViewStates.Gone;
                CancelSearch.Visibility = ViewStates.Gone;
                SearchBox.ClearComposingText();
            }
        }
        /// <summary>
        /// Opens the tree at the first selected model in single-selection mode, or at the last one
        /// otherwise. With no selection the index is out of range (0 or -1), and the catch reloads
        /// the tree from a null model.
        /// </summary>
        void LoadBreadCrumData()
        {
            try
            {
                var index = FilterViewModel.breadCrumTabViewModel.isSingleSelection ? 0 : FilterViewModel.breadCrumTabViewModel.SelectedBreadCrumModels.Count - 1;
                var breadCrumModel = FilterViewModel.breadCrumTabViewModel.SelectedBreadCrumModels[index];
                ReloadBreadCrumVerticalList(breadCrumModel, false);
            }
            catch (Exception ex)
            {
                ReloadBreadCrumVerticalList(null, false);
            }

        }

        /// <summary>
        /// The order matters. The view model first rebuilds the vertical and breadcrumb models for
        /// breadCrumModel, reapplies the current selections, and only then is the vertical list
        /// rebound. The breadcrumb collection is updated afterwards, with LoadHorizontalList passed
        /// as the callback that redraws the trail. Any exception leaves the lists as they were.
        /// </summary>
        public void ReloadBreadCrumVerticalList(BreadCrumModel breadCrumModel, bool isNotSameLevel)
        {
            try
            {
                FilterViewModel.breadCrumTabViewModel.GetBreadCrumTableViewModels(breadCrumModel, isNotSameLevel);
                FilterViewModel.breadCrumTabViewModel.GetBreadCrumCollectionViewModels(breadCrumModel, isNotSameLevel);
                FilterViewModel.breadCrumTabViewModel.UpdateBreadCrumModelSelection(FilterViewModel.breadCrumTabViewModel.SelectedBreadCrumModels);
                LoadVerticalList();
                FilterViewModel.breadCrumTabViewModel.UpdateBreadCrumCollection(breadCrumModel, isNotSameLevel, LoadHorizontalList);
                RefreshClearAllButton();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// A new layout manager is set on every call. The adapter is created on the first search
        /// and only notified afterwards, and the result list is made visible each time.
        /// </summary>
        private void LoadSearchList()
        {
            LinearLayoutManager layoutManager;
            layoutManager = new LinearLayoutManager(_context);
            SearchRecycler.SetLayoutManager(layoutManager);
            SearchRecycler.Visibility = ViewStates.Visible;
            if (SearchAdapter == null)
            {
                SearchAdapter = new ListAdapter<BreadCrumModel, BreadCrumSearchHolder>(FilterViewModel.breadCrumTabViewModel.BreadCrumSearchModels,
                    (model, holder) =>
                    {
                        holder.SetCrumData(model, true);
                    }, Resource.Layout.breadcrumb_search_item, SelectSearch);
                SearchRecycler.SetAdapter(SearchAdapter);
            }
            else
            {
                SearchAdapter.NotifyDataSetChanged();
            }
        }
        /// <summary>
        /// The bind flags only the last breadcrumb. For example, with three crumbs, the holder at
        /// position 2 receives true and positions 0 and 1 receive false.
        /// </summary>
        private void LoadHorizontalList()
        {
            LinearLayoutManager layoutManager;
            layoutManager = new LinearLayoutManager(_context, LinearLayoutManager.Horizontal, false); ;
            HorizontalRecycler.SetLayoutManager(layoutManager);
            if (HorizontalAdapter == null)
            {
                HorizontalAdapter = new ListAdapter<BreadCrumModel, MainLocationViewHolder>(FilterViewModel.breadCrumTabViewModel.BreadCrumCollectionModels,
                    (model, holder) =>
                    {
                        holder.SetData(model, FilterViewModel.breadCrumTabViewModel.BreadCrumCollectionModels.Count - 1 == holder.AdapterPosition);
                    }, Resource.Layout.breadcrumbs_savedlayout, SelectFilter);
                HorizontalRecycler.SetAdapter(HorizontalAdapter);
            }
            else
            {
                HorizontalAdapter.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// The bind marks a model as selected in Realm when its Id is in
        /// locationFilterModel.arrValues, so saved location choices show as selected once their
        /// rows are drawn.
        /// </summary>
        public void LoadVerticalList()
        {
            try
            {
                VerticalRecycler.HasFixedSize = false;

                LinearLayoutManager layoutManager;
                layoutManager = new LinearLayoutManager(_context);
                VerticalRecycler.SetLayoutManager(layoutManager);
                if (VerticalAdapter == null)
                {
                    VerticalAdapter = new ListAdapter<BreadCrumModel, LocationViewHolder>(FilterViewModel.breadCrumTabViewModel.AllBreadCrumModels,
                         (model, holder) =>
                         {
                             // The null checks let the list draw before any location filter model
                             // or value list exists.
                             if (FilterViewModel.locationFilterModel != null && FilterViewModel.locationFilterModel.arrValues != null && FilterViewModel.locationFilterModel.arrValues.Contains(model.Id.ToString()))
                             {
                                 RealmManager.Update(delegate
                                 {
                                     model.IsSelected = true;
                                 });
                             }
                             holder.SetCrumData(model, false, FilterViewModel.breadCrumTabViewModel.isEditable, SelectInternalLocation);
                         }, Resource.Layout.breadcrumbs_item, SelectItem);
                    VerticalRecycler.SetAdapter(VerticalAdapter);
                }
                else
                {
                    VerticalAdapter.NotifyDataSetChanged();
                }
                VerticalRecycler.AddOnItemTouchListener(new RecyclerviewItemTouchListener(VerticalRecycler));
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The inner tap target on a row opens that row's model as the new level, with
        /// isNotSameLevel true.
        /// </summary>
        private void SelectInternalLocation(ListAdapterClickEventArgs args)
        {
            try
            {
                ReloadBreadCrumVerticalList(FilterViewModel.breadCrumTabViewModel.AllBreadCrumModels[args.Position], true);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Tapping the row body only toggles selection; it does not navigate.
        /// </summary>
        private void SelectItem(BreadCrumModel model, ListAdapterClickEventArgs args)
        {
            UpdateSelection(model);
        }
        /// <summary>
        /// Toggles one location in the filter. When the model is not selected, an option is added
        /// whose Key and Value are both the model's Id as a string, with the In operation, and the
        /// Id is appended to arrValues. When it is selected, both entries are removed.
        /// AddToSelectedModels then reports back: null means only the vertical list and the clear
        /// button are refreshed, and a model means the tree reloads around that model.
        /// </summary>
        private void UpdateSelection(BreadCrumModel model)
        {
            try
            {
                if (!model.IsSelected)
                {
                    FilterViewModel.locationFilterModel.SelectedOptions.Add(new FlatListoptions { Value = model.Id.ToString(), Key = model.Id.ToString(), IsChecked = true, OperationType = FilterOperationType.In });
                    FilterViewModel.locationFilterModel.arrValues.Add(model.Id.ToString());
                }
                else
                {
                    var removedItem = FilterViewModel.locationFilterModel.SelectedOptions.Find(x => x.Key == model.Id.ToString());
                    if (removedItem != null)
                        FilterViewModel.locationFilterModel.SelectedOptions.Remove(removedItem);
                    FilterViewModel.locationFilterModel.arrValues.Remove(model.Id.ToString());
                }
                FilterViewModel.breadCrumTabViewModel.AddToSelectedModels(model, false, x =>
                {
                    if (x == null)
                    {
                        LoadVerticalList();
                        RefreshClearAllButton();
                    }
                    else
                    {
                        ReloadBreadCrumVerticalList(x, false);
                    }
                });
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Choosing a search result only ever adds a selection and never removes one. The tree then
        /// moves to the result's parent, or to the first breadcrumb when there is no parent. When
        /// neither exists the search list stays open.
        /// </summary>
        private void SelectSearch(BreadCrumModel model, ListAdapterClickEventArgs args)
        {
            if (model != null)
            {
                if (!model.IsSelected)
                {
                    UpdateSelection(model);
                }
            }

            var crumModel = FilterViewModel.breadCrumTabViewModel.GetParentBreadCrumModel(model);
            if (crumModel == null && FilterViewModel.breadCrumTabViewModel.BreadCrumCollectionModels.Count > 0)
            {
                crumModel = FilterViewModel.breadCrumTabViewModel.BreadCrumCollectionModels[0];
            }
            if (crumModel != null)
            {
                CancelSearch.Visibility = ViewStates.Gone;
                ReloadBreadCrumVerticalList(crumModel, true);
                SearchRecycler.Visibility = ViewStates.Gone;
                // Clearing the box fires SearchBox_TextChanged, which hides the cancel icon and
                // the result list again.
                SearchBox.Text = "";
            }
        }

        /// <summary>
        /// Tapping a breadcrumb reloads the tree at that level.
        /// </summary>
        private void SelectFilter(BreadCrumModel model, ListAdapterClickEventArgs args)
        {
            if (model != null)
            {
                ReloadBreadCrumVerticalList(model, true);
                SearchBox.ClearComposingText();
            }
        }

        /// <summary>
        /// Handles a row tap on a list-type tab. apppliedfilter starts as false, and each branch
        /// raises it. In flatList the tapped option is toggled. In Cards the choice is single:
        /// every checked option is unchecked and the section value is emptied, then the tapped
        /// option is checked and its Key becomes the value. For example, with A checked, tapping B
        /// leaves only B checked and sets the value to B's key. Tapping the already checked card
        /// leaves it checked.
        /// </summary>
        void SelectedFilter(FlatListoptions d, ListAdapterClickEventArgs args)
        {
            RecordFilterModel recordFilterModel = FilterViewModel.DataSource[tabPosition];
            data = recordFilterModel.Options;
            apppliedfilter = false;
            String type = recordFilterModel.Type;
            if (type == "flatList")
            {
                FlatListoptions flatlist = data[args.Position];
                
                if (flatlist.IsChecked)
                {
                    FilterViewModel.DataSource[tabPosition].SelectedOptions.Remove(flatlist);
                    RealmManager.Update(delegate
                    {
                        flatlist.IsChecked = false;
                    });
                    keys.Remove(flatlist.Key);
                }
                else
                {
                    FilterViewModel.DataSource[tabPosition].SelectedOptions.Add(flatlist);

                    RealmManager.Update(delegate
                    {
                        flatlist.IsChecked = true;
                    });
                    keys.Add(flatlist.Key);
                    apppliedfilter = true;
                }
            }
            if (type == "Cards")
            {
                foreach (FlatListoptions s in data)
                {
                    if (s.IsChecked)
                    {
                        RealmManager.Update(delegate
                        {
                            s.IsChecked = false;
                        });
                        RealmManager.Update(delegate
                        {
                            recordFilterModel.value = "";
                        });
                        keys.Remove(s.Key);
                        FilterViewModel.DataSource[tabPosition].SelectedOptions.Remove(s);
                    }
                }
                FlatListoptions flatlist = data[args.Position];
                FilterViewModel.DataSource[tabPosition].SelectedOptions.Add(flatlist);
                RealmManager.Update(delegate
                {
                    flatlist.IsChecked = true;
                });
                RealmManager.Update(delegate
                {
                    recordFilterModel.value = flatlist.Key;
                });
                keys.Add(flatlist.Key);
                apppliedfilter = true;
            }
            // A String section copies the box text straight into its stored value.
            if (type == "String")
            {
                RealmManager.Update(delegate
                {
                    recordFilterModel.value = searchEditText.Text;
                });
            }
            // The select-all box is visible only on a flatList tab, so only there is its state
            // recomputed, using the same rules as SetFlatList. A mixed or fully checked list
            // counts as active.
            if (checkBoxTriStates.Visibility == ViewStates.Visible)
            {
                bool containsCheckedItem = false;
                bool containsUnCheckedItem = false;
                int i = 0;
                foreach (var dat in data)
                {
                    FlatListoptions flatlist = data[i];
                    i++;
                    if (flatlist.IsChecked)
                    {
                        containsCheckedItem = true;
                    }
                    else
                    {
                        containsUnCheckedItem = true;
                    }
                }
                if (containsCheckedItem && !containsUnCheckedItem)
                {
                    checkBoxTriStates.setState(1);
                    apppliedfilter = true;
                }
                else if (!containsCheckedItem && containsUnCheckedItem)
                {
                    checkBoxTriStates.setState(0);
                    apppliedfilter = false;
                }
                else
                {
                    checkBoxTriStates.setState(-1);
                    apppliedfilter = true;
                }
            }

            Adapter.NotifyDataSetChanged();
            RefreshClearAllButton();
        }

        /// <summary>
        /// The texts are set here, after SetupDialog has bound the views, and the clear-all button
        /// starts in the state the current filters imply.
        /// </summary>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            Title.Text = TitleText;
            Apply.Text = ApplyText;
            CloseButton.Text = CancelText;
            RefreshClearAllButton();
        }

        /// <summary>
        /// Commits and evaluates every section by index. In a String section, non-empty pending
        /// text is written to the stored value and marks the filter active, empty pending text
        /// clears the stored value, and a section with no map entry keeps its stored value
        /// unchanged. In flatList and Cards sections, any checked option marks the filter active.
        /// In the hierarchical section, any location Id does. apppliedfilter is only ever raised in
        /// this loop, so its value from earlier handlers carries into the result.
        /// </summary>
        void Apply_Click(object sender, EventArgs e)
        {
            for (var i = 0; i < _Filters.Count; i++)
            {
                string filterType = FilterViewModel.DataSource[i].Type;
                if (filterType == "String")
                {
                    RecordFilterModel recordFilterModel = FilterViewModel.DataSource[i];
                    if (map.ContainsKey(i) && !String.IsNullOrEmpty(map[i]))
                    {
                        RealmManager.Update(delegate
                        {
                            recordFilterModel.value = map[i];
                        });
                        apppliedfilter = true;
                    }
                    else if (map.ContainsKey(i) && String.IsNullOrEmpty(map[i]))
                    {
                        RealmManager.Update(delegate
                        {
                            recordFilterModel.value = "";
                        });
                    }
                }
                if (filterType == "flatList")
                {
                    var listValues = FilterViewModel.DataSource[i].Options;
                    for (int j = 0; j < listValues.Count; j++)
                    {
                        if (listValues[j].IsChecked)
                        {
                            apppliedfilter = true;
                            break;
                        }
                    }
                }
                if (filterType == "Cards")
                {
                    var listValues = FilterViewModel.DataSource[i].Options;
                    for (int j = 0; j < listValues.Count; j++)
                    {
                        if (listValues[j].IsChecked)
                        {
                            apppliedfilter = true;
                            break;
                        }
                    }
                }
                if (filterType == "hierarchicalList")
                {
                    var recordFilterModel = FilterViewModel.locationFilterModel;
                    if (recordFilterModel.arrValues != null && recordFilterModel.arrValues.Count > 0)
                        apppliedfilter = true;

                }

            }

            // The filter is saved before ApplyChanges runs, so the caller sees the stored state,
            // and only then is the sheet dismissed.
            FilterViewModel.SaveOptionsToSavedFilter();
            ApplyChanges.Invoke(apppliedfilter);
            Dismiss();
        }

        /// <summary>
        /// Resets every section and applies the empty filter at once, without closing the sheet. In
        /// flatList sections every option is unchecked and removed from SelectedOptions. In String
        /// sections the stored value is emptied, while map keeps its text unless isClearAll is set.
        /// In the hierarchical section the location Ids and options are cleared, along with the
        /// selected flags of any built adapters. In all other types, such as Cards, each checked
        /// option is unchecked and the section value is emptied.
        /// </summary>
        void CloseButton_Click(object sender, EventArgs e)
        {
            for (var i = 0; i < _Filters.Count; i++)
            {

                string filterType = FilterViewModel.DataSource[i].Type;
                if (filterType == "flatList")
                {
                    data = FilterViewModel.DataSource[i].Options;
                    foreach (var d in data)
                    {
                        FilterViewModel.DataSource[i].SelectedOptions.Remove(d);
                        RealmManager.Update(delegate
                        {
                            d.IsChecked = false;
                        });
                        keys.Remove(d.Key);
                    }
                }
                else if (filterType == "String")
                {
                    RecordFilterModel recordFilterModel = FilterViewModel.DataSource[i];
                    RealmManager.Update(delegate
                    {
                        recordFilterModel.value = "";
                    });
                }
                else if (filterType == "hierarchicalList")
                {
                    try
                    {
                        FilterViewModel.locationFilterModel.arrValues.Clear();
                        FilterViewModel.locationFilterModel.SelectedOptions.Clear();
                        FilterViewModel.breadCrumTabViewModel.UpdateBreadCrumModelUnSelection();
                        if (VerticalAdapter != null)
                        {
                            // The rows already held by the adapters are unselected in Realm so
                            // that the redraw shows no selection.
                            RealmManager.Update(delegate{ VerticalAdapter._list.ForEach(x => x.IsSelected = false); }); 
                            VerticalAdapter.NotifyDataSetChanged();
                        }
                        if (HorizontalAdapter != null)
                        {
                            RealmManager.Update(delegate { HorizontalAdapter._list.ForEach(x => x.IsSelected = false); ; });
                            HorizontalAdapter.NotifyDataSetChanged();
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }
                else
                {
                    foreach (var d in FilterViewModel.DataSource[i].Options)
                    {
                        if (d.IsChecked)
                        {
                            RealmManager.Update(delegate
                            {
                                d.IsChecked = false;
                            });
                            RealmManager.Update(delegate
                            {
                                FilterViewModel.DataSource[i].value = "";
                            });
                            keys.Remove(d.Key);
                            FilterViewModel.DataSource[i].SelectedOptions.Remove(d);
                        }
                    }
                }
            }
            // Saves the now empty filter and runs the view model's apply delegate.
            FilterViewModel.SaveOptionsToSavedFilter();
            FilterViewModel.ApplyFilterDelegate.Invoke();
            if (isClearAll)
            {
                checkBoxTriStates.setState(0);
                searchEditText.Text = "";
                map.Clear();
                if (Adapter != null)
                {
                    Adapter.NotifyDataSetChanged();
                }
            }
            if (Adapter != null)
            {
                Adapter.NotifyDataSetChanged();
            }
            apppliedfilter = false;
            // After a reset there is nothing left to clear, so the button is disabled directly
            // rather than re-evaluated.
            ClearAllDisabled();
        }
        private void ClearAllEnabled()
        {
            CloseButton.Alpha = 1.0f;
            CloseButton.Clickable = true;
        }
        /// <summary>
        /// Clear all stays enabled while the view model reports an active filter, while any
        /// location Id is selected, or while any String tab has pending text. For example, with
        /// nothing checked but map holding {0: "x"}, the button stays enabled. If
        /// locationFilterModel or its arrValues is null, the null-conditional comparison is false
        /// and that condition is skipped.
        /// </summary>
        private void RefreshClearAllButton()
        {
            if (FilterViewModel.IsClearAllButtonEnabled || FilterViewModel.locationFilterModel?.arrValues?.Count > 0 || !IsAllTextFieldsCleared())
            {
                ClearAllEnabled();
            }
            else
            {
                ClearAllDisabled();
            }
        }

        /// <summary>
        /// Returns true when every pending text in map is null or empty, including when map is
        /// empty.
        /// </summary>
        private bool IsAllTextFieldsCleared()
        {
            foreach (var item in map)
            {
                if (!string.IsNullOrEmpty(item.Value))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Dims the button and stops it from taking taps; ClearAllEnabled restores both.
        /// </summary>
        private void ClearAllDisabled()
        {
            CloseButton.Alpha = 0.4f;
            CloseButton.Clickable = false;

        }

        public void OnTabReselected(TabLayout.Tab tab)
        {

        }

        /// <summary>
        /// Records the new position and forwards the tab to TabClickedListener. This method does
        /// not redraw the content itself, which is done by SetTabSelected or SetFlatList.
        /// </summary>
        public void OnTabSelected(TabLayout.Tab tab)
        {
            HideKeyBoard(tab.View);
            tabPosition = tab.Position;
            TabClickedListener.Invoke(tab, tab.Position);
        }

        /// <summary>
        /// Hides the soft keyboard using the window token of the given view. Any exception, such as
        /// from a view that is not attached, is written to the console and otherwise ignored.
        /// </summary>
        public void HideKeyBoard(View view)
        {
            try
            {
                InputMethodManager imm = (InputMethodManager)view.Context.GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(view.WindowToken, HideSoftInputFlags.NotAlways);
            }
            catch (Exception e)
            {
                Console.Write(e);
            }
        }

        public void OnTabUnselected(TabLayout.Tab tab)
        {

        }
    }
}
