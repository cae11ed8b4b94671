/*
 * Shows the questions of one audit section in an expandable list, with a filter sheet and a
 * go-to-top button. newInstance packs the audit id, section position and title into the arguments.
 * OnViewCreated reads them back in getData, loads the stored audit and wraps Sections[position] in
 * an AuditInformationViewModel; initView then wires the views, and SetAdapters fills the list or
 * shows the no-data text. OnStart rebuilds the filter sheet, whose committed choice drives the
 * view model's filter and a list rebuild. Tapping a child opens UnifiedAuditCategoryActivity, and
 * scrolling toggles the go-to-top image.
 */
using Android.Content;
using Android.OS;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;
using AlteRix;
using System;
using System.Linq;
using SYDALIX.ReusableListAdapter;
using Android.App;
using System.Collections.Generic;
using AndroidX.Fragment.App;
using SYDALIX.Controller.BaseActivity;
using SYDALIX.Views.Audit;
using SYDALIX.UnifiedAudit.UnifiedAuditCategory;
using SYDALIX.UnifiedAudit.AuditListing;
using Android.Runtime;



namespace SYDALIX.Unified.AuditMaster.Fragments
{
    /// <summary>
    /// Implements AbsListView.IOnScrollListener so SetAdapters can register the fragment itself as
    /// the expandable list's scroll listener.
    /// </summary>
    public class QuestionsFragment : AndroidX.Fragment.App.Fragment, AbsListView.IOnScrollListener
    {
        RecyclerView recyclerView;
        View SearchBarView;
        BottomSheetFragment<AlteRix.FilterOption, SYDALIX.Views.Audit.FilterItemViewHolder> DialogFragment;
        FilterViewModel FilterViewModel;
        /// <summary>
        /// Static so the static GoToTopOff/GoToTopOn, which the nested scroll listener calls, can
        /// reach it; it is shared by all instances and holds whichever view initView or
        /// InitRecycleView assigned last.
        /// </summary>
        static ImageView goToTopIv;

        string id;
        string displayname;
        Int32 position;
        AuditInformationViewModel auditInformationViewModel;
        /// <summary>
        /// Current expand state for setAdapter; SelectedItem(object, ...) passes its inverse to
        /// flip it on each header tap.
        /// </summary>
        bool isExpanded = false;
        RelativeLayout filterRL;
        TextView allQuestion;
        TextView noDataFound;
        ImageView allQuetionFilter;
        /// <summary>
        /// Committed filter whose name and status code the view model uses; OnViewCreated replaces
        /// it with the all-category option carrying code 100.
        /// </summary>
        FilterOption _Filter = new FilterOption(StringExtensionClass.Localised(DisplayStrings.UnifiedAuditQuestion.AllCategory), -1, "", "");
        /// <summary>
        /// Pending option picked in the sheet; it only becomes _Filter in ApplySelectedFilterList.
        /// </summary>
        FilterOption _ApplyFilter = new FilterOption(StringExtensionClass.Localised(DisplayStrings.UnifiedAuditQuestion.AllCategory), -1, "", "");

        /// <summary>
        /// Stores the arguments under "id", "position" and "title", which getData reads back after
        /// the fragment is recreated.
        /// </summary>
        public static QuestionsFragment newInstance(string id, Int32 position, string displayname)
        {
            QuestionsFragment fragment = new QuestionsFragment();
            var bundle = new Bundle();
            bundle.PutString("id", id);
            bundle.PutInt("position", position);
            bundle.PutString("title", displayname);
            fragment.Arguments = bundle;
            
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            
            return inflater.Inflate(Resource.Layout.auditquestioncatogaryfragment, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // Status 100 matches the filterState that getData sets, and this runs before OnStart,
            // so LoadFilters marks this option as checked.
            _Filter = new FilterOption(StringExtensionClass.Localised(DisplayStrings.UnifiedAuditQuestion.AllCategory), 100);
            // Must run before initView, because SetAdapters reads auditInformationViewModel.
            getData();
            initView(view);
            
        }


        private void getData()
        {
            id = Arguments.GetString("id");
            position = Arguments.GetInt("position");
            displayname = Arguments.GetString("title");

            UniFiedAuditCreateViewModel uniFiedAuditCreateViewModel = new UniFiedAuditCreateViewModel(id);
            UnifiedAuditCreateResponse unifiedAuditCreateResponse = uniFiedAuditCreateViewModel.GetObjectFromRealm(id);
            // position indexes the section list directly, so a value outside its range throws
            // here.
            UnifiedAuditSections auditDetailResponse = unifiedAuditCreateResponse.AuditModel.Sections[position];

            auditInformationViewModel = new AuditInformationViewModel(auditDetailResponse, new UpdateMobileDateTime(id));
            // Starts unfiltered with code 100, the same code _Filter holds after OnViewCreated.
            auditInformationViewModel.filterState = 100;
        }

        private void initView(View view)
        {
            allQuetionFilter = view.FindViewById<ImageView>(Resource.Id.allquestionFilter);
            allQuetionFilter.Click += FilterButton_Click;

            allQuestion = view.FindViewById<TextView>(Resource.Id.allquestion);
            noDataFound = view.FindViewById<TextView>(Resource.Id.NoDataTV);
            noDataFound.Text = StringExtensionClass.Localised(DisplayStrings.Common.NoData);
            SearchBarView = view.FindViewById(Resource.Id.searchbar);

            filterRL = view.FindViewById<RelativeLayout>(Resource.Id.filterRL);
            filterRL.Click += FilterButton_Click;

            EditText search = SearchBarView.FindViewById<EditText>(Resource.Id.Searchbartext);
            TextView cancle = SearchBarView.FindViewById<TextView>(Resource.Id.cancelsearchbtn);
            cancle.Click += CancelSearchbtn_Click;

            allQuestion.Text = StringExtensionClass.Localised(DisplayStrings.UnifiedAuditQuestion.AllCategory);

            goToTopIv = view.FindViewById<ImageView>(Resource.Id.gototopimgview);
            goToTopIv.Click += GoToTopClick;

            // The expandable list is the view that SetAdapters, GoToTopClick and OnScroll work
            // with.
            ExpandableListRecycler = view.FindViewById<ExpandableListView>(Resource.Id.list);
            SetAdapters();
        }

        private void SetAdapters()
        {
            // The list reflects the view model's current searchString and filter, so every rebuild
            // picks up the latest values.
            List<AuditDatafield> listData = auditInformationViewModel.getListData();

            // A null or empty list hides the list and shows the no-data text instead of an empty
            // adapter.
            if (listData != null && listData.Count > 0)
            {
                // The scroll listener is registered only when there is data to scroll.
                ExpandableListRecycler.SetOnScrollListener(this);

                // A new adapter is built on each call, replacing listAdapter, so search and filter
                // changes take effect by rebuilding.
                listAdapter = new ExpandableQuestionsListAdapter(ExpandableListRecycler,
                        Context, listData, ItemClickListner, SelectedItem);

                // setting list adapter  
                ExpandableListRecycler.SetAdapter(listAdapter);

                noDataFound.Visibility = ViewStates.Gone;
                ExpandableListRecycler.Visibility = ViewStates.Visible;
            }
            else
            {
                ExpandableListRecycler.Visibility = ViewStates.Gone;
                noDataFound.Visibility = ViewStates.Visible;
            }
        }

        void ItemClickListner(ListAdapterClickEventArgs args)
        {

        }

        /// <summary>
        /// Receives the visible group position but replaces it, because a filtered or searched list
        /// can show groups at other indices. For example, if the filter hides the first two
        /// categories, visible group 0 is original index 2. FindIndex gives -1 when no title
        /// matches.
        /// </summary>
        void SelectedItem(String title, int groupPosition, int childPosition)
        {
            var intent = new Intent(Context, typeof(UnifiedAuditCategoryActivity));
            intent.PutExtra("position", position);
            intent.PutExtra("categoryTitle", title);

            groupPosition = auditInformationViewModel.GetOriginalData().FindIndex((AuditDatafield x) => x.DisplayTitle.Equals(title));

            intent.PutExtra("categoryposition", groupPosition);
            intent.PutExtra("subposition", childPosition);
            intent.PutExtra("id", id);
            intent.PutExtra("title", displayname);
            StartActivity(intent);
        }
        /// <summary>
        /// Hides the search bar and shows the filter row again; the view model's searchString keeps
        /// its value.
        /// </summary>
        void CancelSearchbtn_Click(object sender, EventArgs e)
        {
            SearchBarView.Visibility = ViewStates.Gone;
            filterRL.Visibility = ViewStates.Visible;
        }

        public override void OnStart()
        {
            base.OnStart();
            // Runs on every start, so the filter view model and bottom sheet are rebuilt each time
            // the fragment becomes visible.
            LoadFilters();
        }

        /// <summary>
        /// Stores the text on the view model and rebuilds the list so getListData applies it.
        /// </summary>
        internal void SearchLoad(string text)
        {
            auditInformationViewModel.searchString = text;
            SetAdapters();
        }

        void LoadFilters()
        {
            // Builds a sort-type question filter from an empty option list; the options come from
            // DataSource.
            FilterViewModel = new FilterViewModel(FilterDataType.UnifiedQuestionFilter, FilterOperationType.Sort, new List<FilterOption>(), null);
            FilterViewModel.DialogTile = StringExtensionClass.Localised(DisplayStrings.Common.Filter);

            FilterViewModel.ApplyFilterDelegate = ApplySelectedFilterList;
            // First() throws if DataSource is empty; only its first section's options feed the
            // sheet.
            var _FilterList = FilterViewModel.DataSource.First().Filters;
            DialogFragment = new BottomSheetFragment<FilterOption, FilterItemViewHolder>(
                _FilterList,
                Resource.Layout.dialogfragmentview,
                StringExtensionClass.Localised(DisplayStrings.Common.Filter),
                StringExtensionClass.Localised(DisplayStrings.Common.Done),
                StringExtensionClass.Localised(DisplayStrings.Common.Cancel),
                orientation: 1);
            DialogFragment.ApplyChanges = ApplyFilter;
            DialogFragment.cancelChanges = cancelFilter;
            // Each row is bound from the filter cell model of section 0 at the holder's adapter
            // position, so its checked state follows the view model.
            DialogFragment.Adapter = new ListAdapter<FilterOption, FilterItemViewHolder>
                (
                    _FilterList,
                    (item, holder) => { holder.SetData(FilterViewModel.GetFilterCellModel(0, holder.AdapterPosition), false); },
                    Resource.Layout.filteritemview,
                    SelectedFilter
                );
            // Checks the committed filter so the sheet opens with the current choice marked.
            FilterViewModel.UpdateCheckedState(_Filter);

        }

        void ApplyFilter()
        {
            // ApplySelectedFilterList is registered as the filter view model's apply delegate, and
            // it is what commits the pending choice.
            FilterViewModel.ApplySelectedFilterSortList();
        }

        /// <summary>
        /// Restores the checked marks to the committed _Filter, dropping the sheet's pending check,
        /// and then redraws the rows.
        /// </summary>
        void cancelFilter()
        {
            FilterViewModel.UpdateCheckedState(0, _Filter);
            FilterViewModel.UpdateCheckedState(_Filter);
            DialogFragment.Adapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Promotes the pending option to _Filter, passes its name and status code to the view
        /// model and has it refilter. Then it rebuilds the list and shows the filter name in the
        /// header label.
        /// </summary>
        void ApplySelectedFilterList(FilterOperationType OperationType, List<FilterOption> selectedKeywords)
        {
            _Filter = _ApplyFilter;
            var filter = _Filter.Name;
            auditInformationViewModel.filter = filter;
            auditInformationViewModel.filterState = _Filter.StatusCode;

            auditInformationViewModel.getFilterData();

            SetAdapters();
            allQuestion.Text = filter;
            allQuetionFilter.SetImageResource(Resource.Drawable.filter);
        }
        /// <summary>
        /// Records the tapped option as pending and moves the check in section 0 to the tapped row;
        /// nothing is filtered until the sheet applies.
        /// </summary>
        void SelectedFilter(FilterOption option, ListAdapterClickEventArgs args)
        {
            _ApplyFilter = option;
            FilterViewModel.UpdateCheckedState(0, args.Position);

            DialogFragment.Adapter.NotifyDataSetChanged();
        }



        /// <summary>
        /// Sets up a RecyclerView with a vertical LinearLayoutManager. It attaches the nested
        /// scroll listener, which toggles the shared go-to-top image, and hooks up that image's
        /// click.
        /// </summary>
        private void InitRecycleView(View view)
        {
            recyclerView = view.FindViewById<RecyclerView>(Resource.Id.recycler_view);

            // To improve performance when the changes in content do not change the layout size of the RecyclerView
            recyclerView.HasFixedSize = true;

            // Plug in the linear layout manager:
            RecyclerView.LayoutManager layoutManager = new LinearLayoutManager(Context);
            recyclerView.SetLayoutManager(layoutManager);

            // Event for Recyclerview list on Scroll
            XamarinRecyclerViewOnScrollListener xamarinRecyclerViewOnScrollListener = new XamarinRecyclerViewOnScrollListener((LinearLayoutManager)layoutManager);

            recyclerView.AddOnScrollListener(xamarinRecyclerViewOnScrollListener);


            goToTopIv = view.FindViewById<ImageView>(Resource.Id.gototopimgview);


            goToTopIv.Click += GoToTopClick;

        }


        /// <summary>
        /// Shows the go-to-top image whenever the first completely visible item is not position 0,
        /// and hides it when it is. FindFirstCompletelyVisibleItemPosition returns -1 when no item
        /// is fully visible, which counts as not 0 and shows the image.
        /// </summary>
        public class XamarinRecyclerViewOnScrollListener : RecyclerView.OnScrollListener
        {
            public delegate void LoadMoreEventHandler(object sender, EventArgs e);
            private LinearLayoutManager LayoutManager;

            public XamarinRecyclerViewOnScrollListener(LinearLayoutManager layoutManager)
            {
                LayoutManager = layoutManager;
            }

            public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
            {
                base.OnScrolled(recyclerView, dx, dy);

                var visibleItemCount = recyclerView.ChildCount;
                var totalItemCount = recyclerView.GetAdapter().ItemCount;
                var pastVisiblesItems = LayoutManager.FindFirstVisibleItemPosition();

                if (LayoutManager.FindFirstCompletelyVisibleItemPosition() == 0)
                {
                    GoToTopOff();
                }
                if (LayoutManager.FindFirstCompletelyVisibleItemPosition() != 0)
                {
                    GoToTopOn();
                }
            }
        }

        /// <summary>
        /// DialogFragment is created in LoadFilters during OnStart, before the user can tap the
        /// filter controls.
        /// </summary>
        private void FilterButton_Click(object sender, EventArgs e)
        {
            DialogFragment.Show(FragmentManager, DialogFragment.Tag);

        }

        /// <summary>
        /// Builds a RecyclerView adapter whose rows bind with the given expand flag, and stores the
        /// flag in isExpanded so the next header tap can invert it.
        /// </summary>
        private void setAdapter(bool isExpand = false)
        {

            List<AuditDatafield> listData = auditInformationViewModel.getListData();

            if (listData != null && listData.Count > 0)
            {
                try
                {
                    isExpanded = isExpand;
                    ListAdapter<AuditDatafield, AuditQuestionCatogaryViewHolder> auditQuestionCatogaryAdapter =
                        new ListAdapter<AuditDatafield, AuditQuestionCatogaryViewHolder>(
                        listData,
                        (item, holder) => { holder.SetData(item, auditInformationViewModel, isExpand); },
                        Resource.Layout.auditquestioncatogaryholder,
                        SelectedItem
                        );

                    recyclerView.SetAdapter(auditQuestionCatogaryAdapter);
                }
                catch (System.Exception ex)
                {

                }
                noDataFound.Visibility = ViewStates.Gone;
                recyclerView.Visibility = ViewStates.Visible;
            }
            else
            {
                recyclerView.Visibility = ViewStates.Gone;
                noDataFound.Visibility = ViewStates.Visible;
            }
        }
        /// <summary>
        /// A non-null View marks a header tap, which rebuilds the list with the expand state
        /// flipped. Otherwise the sender is the tapped category, and this opens the category screen
        /// with the same extras as the other SelectedItem overload.
        /// </summary>
        internal void SelectedItem(object sender, ListAdapterClickEventArgs arg2)
        {
            if (arg2.View != null)
            {
                setAdapter(isExpanded == false);
            }
            else
            {
                AuditDatafield obj = sender as AuditDatafield;

                var intent = new Intent(Context, typeof(UnifiedAuditCategoryActivity));
                intent.PutExtra("position", position);

                // The index is looked up by title in the unfiltered data, so it stays correct when
                // the shown list is filtered or searched.
                int groupPosition = auditInformationViewModel.GetOriginalData().FindIndex((AuditDatafield x) => x.DisplayTitle.Equals(obj.DisplayTitle));

                intent.PutExtra("categoryposition", groupPosition);
                // The child index comes from the inner click event arguments, not from
                // arg2.Position.
                intent.PutExtra("subposition", arg2.ListAdapterClickEventArg.Position);
                intent.PutExtra("id", id);
                intent.PutExtra("title", displayname);
                StartActivity(intent);
            }
        }
        ExpandableListView ExpandableListRecycler;

        /// <summary>
        /// Static so the nested XamarinRecyclerViewOnScrollListener can call it without a fragment
        /// reference.
        /// </summary>
        private static void GoToTopOff()
        {
            goToTopIv.Visibility = ViewStates.Gone;
        }

        private static void GoToTopOn()
        {
            goToTopIv.Visibility = ViewStates.Visible;
        }

        private void GoToTopClick(object sender, EventArgs e)
        {
            GoToTopOff();
            // Hides the button first, then scrolls to item 0 with no offset over 200 ms; the
            // upward scroll keeps it hidden through OnScroll.
            ExpandableListRecycler.SmoothScrollToPositionFromTop(0, 0, 200);
        }

        /// <summary>
        /// Starts at 0 and holds the previous first visible index, so OnScroll can tell which way
        /// the list moved.
        /// </summary>
        protected int lastFirstVisibleItem;

        /// <summary>
        /// Lets a pinned-header list redraw its header for the new first item. It shows the button
        /// when the first visible index grows and hides it when the index shrinks; an unchanged
        /// index leaves it alone. For example, going from 2 to 5 shows it, then going to 4 hides
        /// it.
        /// </summary>
        public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
            if(view is PinnedHeaderExpandableList)
            {
                ((PinnedHeaderExpandableList)view).ConfigureHeaderView(firstVisibleItem);
            }


            if (lastFirstVisibleItem < firstVisibleItem)
            {
                goToTopIv.Visibility = ViewStates.Visible;
            }
            if (lastFirstVisibleItem > firstVisibleItem)
            {
                goToTopIv.Visibility = ViewStates.Gone;
            }
            lastFirstVisibleItem = firstVisibleItem;
        }



        /// <summary>
        /// Left empty; the interface requires it, and only the scroll position matters here.
        /// </summary>
        public void OnScrollStateChanged(AbsListView view, [GeneratedEnum] ScrollState scrollState)
        {
        }

        /// <summary>
        /// Replaced on each SetAdapters call that finds data.
        /// </summary>
        protected ExpandableQuestionsListAdapter listAdapter;

    }
}
