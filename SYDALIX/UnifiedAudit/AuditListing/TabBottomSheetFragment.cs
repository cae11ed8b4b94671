/*
 * Presents a bottom-sheet filter dialog with one tab per filter option. For the chosen option it
 * shows either a free-text search box or a checklist of flat-list options headed by a synthetic
 * "select all" row. SetupDialog inflates the layout, builds the tabs, loads the saved filter from
 * Realm and then selects the first tab. Later edits flow through SelectedFilterValueListner as
 * either the search string or the list of selected keys, tagged with tabPosition. Apply calls
 * ApplyChanges and closes the dialog. Cancel clears the selections, the search text and the saved
 * filter. The listeners and ApplyChanges are invoked without null checks, so the caller must
 * assign them before the user interacts.
 */
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Tabs;
using System;
using Xamarin.Essentials;
using System.Linq;
using Realms;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Views.Audit;
using AndroidX.RecyclerView.Widget;
using Android.App;
using Google.Android.Material.BottomSheet;
using AndroidX.ViewPager.Widget;
using AlteRix;

using Android.Views.InputMethods;
using Android.Text;

namespace SYDALIX.UnifiedAudit.AuditListing
{
    public class TabBottomSheetFragment<T, V> : BottomSheetDialogFragment, TabLayout.IOnTabSelectedListener where V : RecyclerView.ViewHolder
    {
        public readonly int _layoutId;
        public ListAdapter<FlatListOptionsModel, FilterItemViewHolder> Adapter;
        /// <summary>
        /// Elements are cast with "as FilterOption" throughout, so each must be a FilterOption; any
        /// other element yields null and the following member access throws.
        /// </summary>
        public readonly List<T> _Filters;
        public RecyclerView FilterRecycler;
        private TextView Apply, Title, CloseButton;
        public readonly string TitleText, ApplyText, CancelText;
        public Action ApplyChanges;
        public Action ApplyReset;
        public View viewOne, viewTwo;
        public TabLayout tabLayout;
        public Action<System.Object, System.Int32> TabClickedListener;
        public LinearLayout FilterStringLayout, FilterFlatListLayout;
        public ViewPager ViewPager;
        public FrameLayout frameContiner;
        public FilterViewModel FilterViewModel;
        public Action<System.Object, System.Int32> SelectedFilterValueListner;
        /// <summary>
        /// Index of the tab last reported by OnTabSelected; it tags every value sent to
        /// SelectedFilterValueListner and picks the saved filter in CheckSavedFilter.
        /// </summary>
        public int tabPosition = 0;
        public string searchText;
        public EditText searchEditText;
        /// <summary>
        /// Rows of the current flat-list tab: index 0 is always the synthetic "-" select-all row,
        /// followed by the filter's options.
        /// </summary>
        public List<FlatListOptionsModel> data = new List<FlatListOptionsModel>();
        public UnifiedAuditSavedFilter SaveFilters;
        public bool _filterApplied = false;
        /// <summary>
        /// Keys of the selected options, excluding "-"; SelectedFilter rebuilds it after every tap
        /// and passes this same list object to the listener.
        /// </summary>
        public List<System.String> keys = new List<System.String>();
        /// <summary>
        /// Only stores the arguments; the views do not exist until SetupDialog runs, so the button
        /// helpers must not be called before then.
        /// </summary>
        public TabBottomSheetFragment(List<T> data, bool filterApplied, int layoutId, string titleText, string applyText, string cancelText, FilterViewModel filterViewModel) : base()
        {
            _Filters = data;
            _filterApplied = filterApplied;
            _layoutId = layoutId;
            TitleText = titleText;
            ApplyText = applyText;
            CancelText = cancelText;
            FilterViewModel = filterViewModel;
        }

        public void EnableApply(bool canEnable)
        {
            Apply.Enabled = canEnable;
            // A disabled Apply is greyed out; an enabled one uses the primary colour.
            Apply.SetTextColor(canEnable ? Utility.Helper.GetColor(Context, Resource.Color.NewPrimaryColor) : Utility.Helper.GetColor(Context, Resource.Color.gray_muted));
        }

        public void EnableCancle(bool canEnable)
        {
            CloseButton.Enabled = canEnable;
            CloseButton.SetTextColor(canEnable ? Utility.Helper.GetColor(Context, Resource.Color.primary_red) : Utility.Helper.GetColor(Context, Resource.Color.gray_muted));
        }

        /// <summary>
        /// The view lookups come before SetTabs and the button helpers because they dereference
        /// these fields. SaveFilters is loaded before SetTabSelected(0), which reads it.
        /// </summary>
        public override void SetupDialog(Dialog dialog, int style)
        {
            base.SetupDialog(dialog, style);
            View contentView = View.Inflate(this.Context, _layoutId, null);
            dialog.SetContentView(contentView);

            Title = contentView.FindViewById<TextView>(Resource.Id.filterText);
            Apply = contentView.FindViewById<TextView>(Resource.Id.btnApply);
            CloseButton = contentView.FindViewById<TextView>(Resource.Id.btnCancel);
            FilterStringLayout = contentView.FindViewById<LinearLayout>(Resource.Id.filterStringLayout);
            FilterFlatListLayout = contentView.FindViewById<LinearLayout>(Resource.Id.filterFlatListLayout);
            FilterRecycler = contentView.FindViewById<RecyclerView>(Resource.Id.filter_Flatrecycler);
            tabLayout = contentView.FindViewById<TabLayout>(Resource.Id.tabs);
            searchEditText = contentView.FindViewById<EditText>(Resource.Id.searchEditText);
            SetTabs(_Filters);
            // The listener is attached after the tabs are added, so TabLayout's automatic
            // selection of the first added tab does not call OnTabSelected.
            tabLayout.AddOnTabSelectedListener(this);
            Apply.Click += Apply_Click;
            CloseButton.Click += CloseButton_Click;
            // SetTabSelected and CheckSavedFilter read SaveFilters.Filter without checking
            // SaveFilters itself, so this lookup has to return an object.
            SaveFilters = RealmManager.GetObject<UnifiedAuditSavedFilter>(SharedAppManager.Instance.GetUnifiedDatabaseTag(Constants.UnifiedAuditFilterTag.ToString()));
            EnableCancle(_filterApplied);//has to be enable from first activity if the list has filter applied
            SetTabSelected(0);
        }

        private void SetTabs(List<T> filters)
        {
            if (filters.Count > 0)
            {
                AddTabs(_Filters);
            }
        }
        /// <summary>
        /// Every branch of the second loop breaks, so only the first filter's type decides which
        /// panel starts visible; a type that is neither string nor flat list leaves both panels as
        /// inflated.
        /// </summary>
        private void AddTabs(List<T> _Filters)
        {
            foreach (T filter in _Filters)
            {
                var filterOption = filter as FilterOption;
                TabLayout.Tab tab = tabLayout.NewTab().SetText(filterOption.Name);
                tabLayout.AddTab(tab);
            }

            foreach (T filter in _Filters)
            {
                var filterOption = filter as FilterOption;
                if (filterOption.Filter.type == FilterTypes.FilterTypeString)
                {
                    FilterStringLayout.Visibility = ViewStates.Visible;
                    break;
                }
                else if (filterOption.Filter.type == FilterTypes.FilterTypeFlatList)
                {
                    FilterFlatListLayout.Visibility = ViewStates.Visible;
                    break;
                }
                else
                {
                    break;
                }
            }
        }
        /// <summary>
        /// Switches the visible panel to match the filter at pos. For a string filter it restores
        /// the first applied value saved under the same Alias as the filter's StatusString; for a
        /// flat list it hides the keyboard and rebuilds the checklist.
        /// </summary>
        public void SetTabSelected(int pos)
        {
            try
            {
                var fil = _Filters[pos] as FilterOption;
                if (fil.Filter.type == FilterTypes.FilterTypeString)
                {
                    FilterStringLayout.Visibility = ViewStates.Visible;
                    FilterFlatListLayout.Visibility = ViewStates.Gone;
                    // When the saved filter list is null, the search box keeps whatever text it
                    // already has.
                    if (SaveFilters.Filter != null)
                    {
                        var savedFilter = SaveFilters.Filter.ToList().Find(item => item.Alias == fil.StatusString);
                        if (savedFilter != null && savedFilter.Filter.appliedFilter?.Count > 0)
                            searchEditText.Text = savedFilter.Filter.appliedFilter[0].value;
                        else
                        {
                            searchEditText.Text = "";
                            searchEditText.Hint = DisplayStrings.Common.TypeHere.Localised();
                        }
                    }
                    SetEditTextChange(pos);

                }
                else if (fil.Filter.type == FilterTypes.FilterTypeFlatList)
                {
                    OnHideKeyBoard();
                    SetFlatList(pos);
                    FilterStringLayout.Visibility = ViewStates.Gone;
                    FilterFlatListLayout.Visibility = ViewStates.Visible;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public void OnHideKeyBoard()
        {
            try
            {
                InputMethodManager imm = ((InputMethodManager)Context.GetSystemService(Android.Content.Context.InputMethodService));
                // Errors such as no focused view (null CurrentFocus) are written to the console
                // instead of propagating.
                imm.HideSoftInputFromWindow(Dialog.Window.CurrentFocus.WindowToken, 0);
            }
            catch (System.Exception ex)
            {
                System.Console.Write(ex);
            }
        }
        private void SetEditTextChange(int pos)
        {
            searchEditText.TextChanged += SearchTextChageLister;

        }
        /// <summary>
        /// Both branches forward the text, so clearing the box sends "" rather than null to the
        /// listener.
        /// </summary>
        public void SearchTextChageLister(object sender, System.EventArgs e)
        {
            if (!String.IsNullOrEmpty(searchEditText.Text))
            {
                searchText = searchEditText.Text;

                SelectedFilterValue(searchText, tabPosition);
            }
            else
            {
                searchText = "";
                SelectedFilterValue(searchText, tabPosition);
            }
        }

        /// <summary>
        /// Rebuilds data for the tab at pos, marks the options that match the saved filter, sets
        /// the header to checked only if every option is checked, and then attaches a fresh
        /// adapter.
        /// </summary>
        public void SetFlatList(int pos)
        {
            var fil = _Filters[pos] as FilterOption;
            RecyclerView.LayoutManager layoutManager = new LinearLayoutManager(Context);
            FilterRecycler.SetLayoutManager(layoutManager);
            data.Clear();
            var newItem = new FlatListOptionsModel();
            newItem.key = "-";
            newItem.value = DisplayStrings.Common.SelectAll.Localised();
            data.Add(newItem);
            data.AddRange(fil.Filter.flatListOptions);
            CheckSavedFilter();
            // The header's state is derived after CheckSavedFilter so it reflects the restored
            // selections; changes to the model objects are made inside RealmManager.Update, as
            // everywhere in this class.
            RealmManager.Update(() => { newItem.selected = IsAllSelected(); });
            // ToList gives the adapter its own list holding the same item objects, so selection
            // flags changed through data show in the adapter, but adding or removing rows in data
            // does not.
            Adapter = new ListAdapter<FlatListOptionsModel, FilterItemViewHolder>(data.ToList(), (item, holder) =>
            {
                if (item.selected)
                {
                    EnableCancle(true);
                }
                holder.SetFilterData(item);
            }, Resource.Layout.filter_flat_row, SelectedFilter);
            FilterRecycler.SetAdapter(Adapter);
        }
        /// <summary>
        /// Skips the "-" row and returns true only if at least one option exists and all are
        /// selected; it stops at the first unselected one. For example, [-, a✓, b✗] gives false,
        /// and a list with only the header gives false.
        /// </summary>
        private bool IsAllSelected()
        {
            bool selectedAll = false;
            foreach (var item in data)
            {
                if (item.key != "-")
                {
                    if (item.selected)
                    {
                        selectedAll = true;
                    }
                    else
                    {
                        selectedAll = false;
                        break;
                    }
                }
            }
            return selectedAll;
        }

        /// <summary>
        /// Only the first appliedFilter entry's arrValue is consulted. For example, saved keys [x]
        /// with options x and y mark x selected and y unselected. Without a matching saved filter
        /// or applied values, the flags are left unchanged.
        /// </summary>
        private void CheckSavedFilter()
        {
            var fil = _Filters[tabPosition] as FilterOption;
            var savedFilter = SaveFilters.Filter?.ToList().Find(f => f.Alias == fil.StatusString);
            foreach (var item in data)
            {
                if (savedFilter != null && savedFilter.Filter.appliedFilter != null && savedFilter.Filter.appliedFilter.Count > 0 && item.key != "-")
                {
                    if (savedFilter.Filter.appliedFilter[0].arrValue.ToList().Contains(item.key))
                    {
                        RealmManager.Update(() => item.selected = true);
                    }
                    else
                    {
                        RealmManager.Update(() => item.selected = false);
                    }
                }
            }
        }
        /// <summary>
        /// Tapping row 0 sets every row, header included, to the opposite of the header's state;
        /// tapping any other row toggles just that row. The header is then re-derived, Cancel is
        /// enabled only while some row is selected, and keys is rebuilt from data before being sent
        /// out.
        /// </summary>
        private void SelectedFilter(FlatListOptionsModel SectionList, ListAdapterClickEventArgs args)
        {
            if (args.Position == 0)
            {
                if (data[args.Position].selected)
                {
                    foreach (var item in data)
                    {
                        RealmManager.Update(() => item.selected = false);
                        keys.Clear();
                    }
                }
                else
                {
                    keys.Clear();
                    foreach (var item in data)
                    {
                        RealmManager.Update(() => item.selected = true);
                        keys.Add(item.key);
                    }
                    keys.RemoveAt(0);
                }
                Adapter.NotifyDataSetChanged();
            }
            else
            {
                FlatListOptionsModel filterValue = data[args.Position];
                if (filterValue.selected)
                {
                    RealmManager.Update(() => filterValue.selected = false);
                    keys.Remove(filterValue.key);
                }
                else
                {
                    RealmManager.Update(() => filterValue.selected = true);
                    keys.Add(filterValue.key);
                }
                Adapter.NotifyItemChanged(args.Position);
            }

            // Example: with [-, a✓, b✗], tapping b selects it, IsAllSelected becomes true, the
            // header turns on and keys becomes [a, b].
            if (IsAllSelected())
            {
                RealmManager.Update(() => data[0].selected = true);

            }
            else
            {
                RealmManager.Update(() => data[0].selected = false);
            }
            Adapter.NotifyDataSetChanged();
            if (Adapter._list.Any(x => x.selected))
            {
                EnableCancle(true);
            }
            else
            {
                EnableCancle(false);
            }


            // Rebuilding from data makes keys exact whatever the branch edits above did, and drops
            // the "-" key.
            keys.Clear();
            keys.AddRange(data.Where(x => x.selected && x.key != "-").Select(x => x.key));
            SelectedFilterValue(keys, tabPosition);
        }
        /// <summary>
        /// The sender is either a string from the search box or the keys list from the checklist,
        /// so the listener has to tell them apart by type.
        /// </summary>
        private void SelectedFilterValue(Object sender, int pos)
        {
            SelectedFilterValueListner(sender, pos);
        }
        /// <summary>
        /// Relies on SetupDialog having already found Title, Apply and CloseButton.
        /// </summary>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            Title.Text = TitleText;
            Apply.Text = ApplyText;
            CloseButton.Text = CancelText;
        }
        /// <summary>
        /// Applying is left entirely to ApplyChanges; the fragment only closes itself afterwards.
        /// </summary>
        private void Apply_Click(object sender, System.EventArgs e)
        {
            ApplyChanges();
            Dismiss();
        }
        /// <summary>
        /// Clearing the search box raises TextChanged if a handler was attached, which reports ""
        /// to the listener. The checklist deselection itself is not reported, and the dialog stays
        /// open.
        /// </summary>
        private void CloseButton_Click(object sender, System.EventArgs e)
        {
            searchEditText.Text = "";
            foreach (var item in data)
            {
                RealmManager.Update(() => item.selected = false);
                if (keys != null && keys.Count > 0)
                {
                    keys.Clear();
                }
                Adapter.NotifyDataSetChanged();
            }
            // The saved filter is re-read into a local variable, and its Filter list is emptied
            // inside RealmManager.Update.
            var SaveFilters = RealmManager.GetObject<UnifiedAuditSavedFilter>(SharedAppManager.Instance.GetUnifiedDatabaseTag(Constants.UnifiedAuditFilterTag.ToString()));
            if (SaveFilters.Filter != null && SaveFilters.Filter.Count > 0)
            {
                RealmManager.Update(() => SaveFilters.Filter.Clear());
            }
            EnableCancle(false);
        }

        public void OnTabReselected(TabLayout.Tab tab)
        {
        }

        /// <summary>
        /// Only records the position and notifies TabClickedListener; swapping the visible panel
        /// happens through SetTabSelected, which this method does not call.
        /// </summary>
        public void OnTabSelected(TabLayout.Tab tab)
        {
            tabPosition = tab.Position;
            TabClickedListener(tab, tab.Position);
        }

        public void OnTabUnselected(TabLayout.Tab tab)
        {
        }
    }
}
