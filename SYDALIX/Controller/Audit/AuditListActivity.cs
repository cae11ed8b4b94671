/*
 * Shows a paged list of audit records that the user can search, filter and sort. From the list the
 * user can download an audit, open it, reconcile local and remote copies, remove it, or start a
 * new audit. Initialize builds the static AuditListViewModel, which holds the record arrays, and
 * the scroll listener. LoadAuditList resets paging and refetches from page one; loadNextPage adds
 * later pages when the scroll listener asks. Both push FilteredRecordModelArray into the single
 * ListAdapter, which is created on the first successful load and refilled after that. Tapping a
 * downloaded row while online compares local and remote update dates, then may offer a bottom
 * sheet whose selected StatusCode chooses download, upload or open-local. OnCreate must call
 * Initialize before LoadAuditList, because the load uses the view model and scroll listener that
 * Initialize creates.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Speech;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.View.Menu;
using SYDALIX.Controller.BaseActivity;
using SYDALIX.Controller.Findings;
using SYDALIX.Controller.TaskList;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Utility;
using SYDALIX.Views.Audit;
using AlteRix;
using AlteRix.Services;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using static Android.Widget.CompoundButton;
using static Android.Widget.ExpandableListView;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Android.Runtime;

namespace SYDALIX.Controller.Audit
{
    [Android.App.ActivityAttribute(Label = "AuditListActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
           public class  AuditListActivity : AuditTaskViewActivity
    {

        /// <summary>
        /// Time of the last accepted bottom-bar action, in milliseconds since DateTime's epoch.
        /// BottomBar ignores a new action that arrives less than CLICK_TIME_INTERVAL ms after it.
        /// For example, with the last action at 1000 ms, an action at 1200 ms is dropped (200 &lt;
        /// 300) and one at 1350 ms is accepted.
        /// </summary>
        long mLastClickTime = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
        public  long CLICK_TIME_INTERVAL = 300;
        /// <summary>
        /// Record id that the open sync bottom sheet acts on. ShowOptionsWebUpdates and
        /// ShowOptionsMobileUpdates set it; the two apply handlers and
        /// UpdateNorlaniaEntropyReference read it. It is static, so every instance of this activity
        /// shares one value.
        /// </summary>
        private static int internalId;
        /// <summary>
        /// Options of the "Cards" filter section, taken from the filter tab view model during
        /// Initialize.
        /// </summary>
        public List<FlatListoptions> data = new List<FlatListoptions>();
        /// <summary>
        /// Single section that backs the sync bottom sheet. getres, DoneEnable and
        /// SelectedUpdateToWeb read and set IsSelected on its Filters, which are the same
        /// FilterOption objects the sheet's rows display.
        /// </summary>
        FiltersSectionList filtersSectionList1;
        /// <summary>
        /// Keeps the remove flow from stacking dialogs. It is set to true when a remove or
        /// cannot-delete dialog is shown, and cleared when that dialog's OK or cancel callback
        /// runs, after a successful delete, and on any connectivity change.
        /// </summary>
        protected bool PopVisible = false;
        RecordFilterTabViewModel viewModel;
        /// <summary>
        /// Row position whose overflow menu was opened last; menuSetup receives it when the menu
        /// item is clicked.
        /// </summary>
        private static int ItemPosition;
        AuditBottomSheetFilterFragment<FiltersSectionList, FilterItemViewHolder> filterDialogFragment;
        BottomSheetFragment<FilterOption, SortItemViewHolder> sortDialogFragment;
        /// <summary>
        /// Raises LoadMoreEvent as the list scrolls. LoadAuditList resets its current_page to 1 and
        /// previousTotal to 0 so that counting restarts with a fresh list.
        /// </summary>
        XamarinRecyclerViewOnScrollListener onScrollListener ;
        /// <summary>
        /// Footer spinner that is shown while loadNextPage fetches another page.
        /// </summary>
        private ProgressBar RecyclerprogressBar;
        BottomSheetFragment<FilterOption,ListAdapterViewHolder> DialogFragment1;
        FilterTabViewModel tabViewModel;
        private string displayTitle =  "";
        /// <summary>
        /// Holds list, paging, filter, search and download state. It is static and replaced on
        /// every Initialize, so the view holders and callbacks always reach the newest instance.
        /// </summary>
        public static AuditListViewModel auditListViewModel;
        private ListAdapter<RecordListModel, AuditListViewHolder> listAdapter;
        public ActionFindingsViewModel ViewModel;
        public AuditOverviewViewModel ViewModel1;
        public bool IsFromCards;
        /// <summary>
        /// True while a GetAuditList request started by LoadAuditList or loadNextPage is pending.
        /// The scroll handler does not request another page while it is set.
        /// </summary>
        public static bool IsLoading;
        public string CardType;
        /// <summary>
        /// Sheet that asks how to reconcile a downloaded audit with the server. showSyncBottomSheet
        /// creates a new one each time it is called.
        /// </summary>
        protected BottomSheetFragment<FilterOption, SortItemViewHolder> UpdatetoWebDialogFragment;

        /// <summary>
        /// Setup has to finish before the first load, because LoadAuditList uses the scroll
        /// listener and view model that Initialize creates. An exception from either call is caught
        /// and discarded, so the activity stays open even if the list never loads.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

                try
                {
                    Initialize();
                    LoadAuditList();
                     CrossConnectivity.Current.ConnectivityChanged += Current_ConnectivityChanged;
                }
                catch (Exception ex)
                {
                    ex.ToString();
                }
        }

        /// <summary>
        /// Removing the handler before adding it keeps exactly one subscription. OnCreate has
        /// already subscribed once, and OnStop unsubscribes whenever the screen leaves view.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            CrossConnectivity.Current.ConnectivityChanged -= Current_ConnectivityChanged;
            CrossConnectivity.Current.ConnectivityChanged += Current_ConnectivityChanged;
        }

        /// <summary>
        /// Detaches from connectivity events so they stop arriving once the activity is destroyed.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            CrossConnectivity.Current.ConnectivityChanged -= Current_ConnectivityChanged;
        }

        /// <summary>
        /// Connectivity events are not handled while the activity is stopped; OnResume attaches the
        /// handler again.
        /// </summary>
        protected override void OnStop()
        {
            base.OnStop();
            CrossConnectivity.Current.ConnectivityChanged -= Current_ConnectivityChanged;
        }

        /// <summary>
        /// Any open overflow menu is closed and PopVisible is cleared before the list is queried
        /// again. When the connection is lost, the view model reloads its first page with the
        /// filters currently applied and fetches the list. This path does not reset paging
        /// counters, the loading indicator or IsLoading. When the connection returns, a full
        /// LoadAuditList runs.
        /// </summary>
        private void Current_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            try
            {
                if (PopVisible)
                {
                    PopVisible = false;
                }
                if (menuHelper != null && menuHelper.IsShowing)
                {
                    menuHelper.Dismiss();
                }

                if (!e.IsConnected)
                {
                    auditListViewModel.ReloadFirstPageWithAppliedOptions();
                    auditListViewModel.GetAuditList((List<String> errorList, List<ErrorsModel> errorModel) =>
                    {
                        if (errorList == null)
                        {
                            // Typing in the search box was turned off in Initialize; it is turned
                            // back on only after a list has arrived.
                            SearchText.InputType = Android.Text.InputTypes.ClassText;
                            if (listAdapter == null)
                            {
                                // Each bind looks up the cell model by the holder's current
                                // adapter position. It then hands the holder the download,
                                // overflow-menu and bottom-bar callbacks before filling it.
                                listAdapter = new ListAdapter<RecordListModel, AuditListViewHolder>(auditListViewModel.FilteredRecordModelArray, (RecordListModel audit, AuditListViewHolder holder) =>
                                {
                                    AuditListCellViewModel cellModel = auditListViewModel.AuditListCellViewModel(holder.AdapterPosition);
                                    holder.DownloadAudit = this.DownloadAudit;
                                    holder.MoreClick += MoreImageClick;
                                    holder.BottomItemSelected = BottomBar;
                                    holder.SetAudit(cellModel, holder.AdapterPosition, true, "");
                                }, Resource.Layout.tasklistitemview, SelectedAudit, false);
                                ListRecycler.SetAdapter(listAdapter);
                            }
                            else
                            {
                                // Once the adapter exists it is emptied, refilled from the
                                // filtered array and redrawn completely, rather than created
                                // again.
                                listAdapter.removeAll();
                                listAdapter.replaceAll(auditListViewModel.FilteredRecordModelArray);
                                listAdapter.NotifyDataSetChanged();
                            }
                        }
                        else
                        {
                            // The errors from the list request are combined into a single alert
                            // with an empty title.
                            CommonFunctionality.alertDialogShow(this, "", CommonFunctionality.ExtractErrorMessage(errorList), null);
                        }
                    });
                }
                else
                {
                    LoadAuditList();
                }
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }


        /// <summary>
        /// Builds the screen state in a fixed order. It restores the sort icon, reads the intent
        /// extras, resets the card filters, and then creates the static list view model that later
        /// loads depend on. Views, search handlers and the paging scroll listener are wired after
        /// that.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            try
            {
                // The saved audit filter's Card is blanked inside a Realm write. Its first sort
                // entry sets the sort icon: "Asc" gives the ascending icon and any other value
                // gives the descending one. Any exception here is discarded.
                SavedFilter auditFilterSavedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditFilterTag));
                RealmManager.Update(() => 
                auditFilterSavedData.Card = "");

                if (auditFilterSavedData?.Sort?.Count > 0)
                {
                    SetFilterIcon(auditFilterSavedData.Sort[0].sorting == "Asc");
                }
            }
            catch
            {

            }
            // Blocks the calling UI thread for 100 ms before the intent extras are read.
            System.Threading.Thread.Sleep(100);

            // When a cardType extra is present, the filters are cleared, that card is saved as a
            // filter and the filter icon is shown as filled. Without the extra, the filters are
            // only cleared.
            CardType = Intent.GetStringExtra("cardType");
            if (!string.IsNullOrEmpty(CardType))
            {
                ClearFilters();
                SaveCards(CardType);
                FilterImage.SetImageResource(Resource.Drawable.filled);
            }
            else {
                ClearFilters();
            }
            displayTitle = Intent.GetStringExtra("displayName");
            // With a card, every checked Cards option is unchecked in Realm and removed from
            // SelectedOptions. Then the option whose Key equals CardType is added and checked, and
            // its key is stored as the section value. For example, with CardType "X", only the
            // option whose Key is "X" ends up checked.
            if (!string.IsNullOrEmpty(CardType))
            {
                viewModel = new RecordFilterTabViewModel(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditFilterTag), new List<string>() {
                "State",
                 "RecordType",
                 "OrganisationalScopeLocations",
                 "Title"
                }, SharedAppManager.Instance.GetDatabaseTag(Constants.AuditHeaderCardTag));
                int index = viewModel.DataSource.FindIndex(x => x.Type == "Cards");
                RecordFilterModel recordFilterModel = viewModel.DataSource[index];
                data = recordFilterModel.Options;

                if (recordFilterModel.Type == "Cards")
                {
                    foreach (FlatListoptions s in data)
                    {
                        if (s.IsChecked)
                        {
                            RunOnUiThread(() => RealmManager.Update(() => s.IsChecked = false));
                            RunOnUiThread(() => RealmManager.Update(() => recordFilterModel.value = ""));
                            viewModel.DataSource[index].SelectedOptions.Remove(s);
                        }
                    }
                    // Find returns null when no option has this Key.
                    FlatListoptions cardOption = data.Find(x => x.Key == CardType);

                    viewModel.DataSource[index].SelectedOptions.Add(cardOption);
                    RunOnUiThread(() => RealmManager.Update(() => cardOption.IsChecked = true));
                    RunOnUiThread(() => RealmManager.Update(() => recordFilterModel.value = cardOption.Key));
                }
            }
            else {
                viewModel = new RecordFilterTabViewModel(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditFilterTag), new List<string>() {
                "State",
                 "RecordType",
                 "OrganisationalScopeLocations",
                 "Title"
                }, SharedAppManager.Instance.GetDatabaseTag(Constants.AuditHeaderCardTag));

                int index = viewModel.DataSource.FindIndex(x => x.Type == "Cards");
                // If there is no Cards section, the empty-list message is shown. Otherwise every
                // Cards option is unchecked and removed from the selections, so no card starts
                // preselected.
                if (index < 0)
                {
                    ShouldShowEmptyListMessage(true);
                }
                else {
                    RecordFilterModel recordFilterModel = viewModel.DataSource[index];
                    data = recordFilterModel.Options;

                    if (recordFilterModel.Type == "Cards")
                    {
                        foreach (FlatListoptions s in data)
                        {
                            RunOnUiThread(() => RealmManager.Update(() => s.IsChecked = false));
                            RunOnUiThread(() => RealmManager.Update(() => recordFilterModel.value = ""));
                            viewModel.DataSource[index].SelectedOptions.Remove(s);
                        }
                    }
                }
            }

            // The view model reports back through these callbacks. Navigation arrives at
            // GoToRecordDetails, empty-state changes at ShouldShowEmptyListMessage, and load-more
            // requests at LoadMore, which performs a full reload.
            auditListViewModel = new AuditListViewModel()
            {
                GoToRecordDetailPage = GoToRecordDetails,
                ShouldShowEmptyListMessage = ShouldShowEmptyListMessage,
                CardType = CardType,
                RequestLoadMore = LoadMore
            };
             SearchText.Focusable = true;
            ViewModel1 = new AuditOverviewViewModel();

            TitleTextView.Text = displayTitle;

            if (FilterLayout != null)
            {
                FilterLayout.Click += Filter_Click;
            }
            if (SortLayout != null)
            {
                SortLayout.Click += SortButton_Click;
            }
            CancelSearch.Click += Cancelbtn_Click;
            // Typing is turned off until a successful load sets the input type to ClassText.
            SearchText.InputType = Android.Text.InputTypes.Null;
            SearchText.FocusChange += SearchText_FocusChange;
            SearchText.AfterTextChanged += SearchText_TextChanged;

            ListRecycler.HasFixedSize = true;

            // The add button starts at 20% opacity and disabled.
            addimg.Alpha = (float)0.2;
            addimg.Enabled = false;
            addimg.Click += Addimg_Click; ;

            RecyclerprogressBar = FindViewById<ProgressBar>(Resource.Id.LoadingBarInternal);

            onScrollListener = new XamarinRecyclerViewOnScrollListener(ListLayoutManager);
            // Another page is requested only when the view model reports unloaded pages and no
            // request is pending. The footer spinner shown here is hidden by loadNextPage when its
            // request returns.
            onScrollListener.LoadMoreEvent += delegate
            {
                if (!auditListViewModel.GetALLpagesLoadedOrNot() && !IsLoading)
                {
                    RecyclerprogressBar.Visibility = ViewStates.Visible;
                    loadNextPage();
                }
            };

            ListRecycler.AddOnScrollListener(onScrollListener);

            searchimg.Click += Searchimg_Click;
            try
            {
                LoadDefaultString();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets the localised search hint, cancel label and no-records text. Initialize discards
        /// any exception raised here.
        /// </summary>
        void LoadDefaultString()
        {
            SearchText.Hint = DisplayStrings.Search.Placeholder.Localised();
            CancelSearch.Text = DisplayStrings.Common.Cancel.Localised();
            NoResults.Text = DisplayStrings.Common.NoRecords.Localised();
        }

        /// <summary>
        /// Swaps the title bar and the sort/filter row for the search bar, but only once the
        /// filtered record array exists.
        /// </summary>
        private void Searchimg_Click(object sender, EventArgs e)
        {
            if (auditListViewModel.FilteredRecordModelArray != null)
            {
                SearchBarView.Visibility = ViewStates.Visible;
                TitleBarView.Visibility = ViewStates.Gone;
                SortFilter.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Called by the view model's RequestLoadMore. While the search bar is visible, both record
        /// arrays are cleared first; then the list is reloaded from page one.
        /// </summary>
        void LoadMore(bool obj)
        {

            if (SearchBarView.Visibility == ViewStates.Visible)
            {
                auditListViewModel.FilteredRecordModelArray.Clear();
                 auditListViewModel.RecordModelDisplayArray.Clear();
            }

            LoadAuditList();
        }

        /// <summary>
        /// Gaining focus shows the recent-search panel when it applies.
        /// </summary>
        private void SearchText_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            if (e.HasFocus)
            {
                ShowRecentSearch();
            }
        }

        /// <summary>
        /// Opens the sheet for choosing a type of new audit, but only once the filtered record
        /// array exists.
        /// </summary>
        private void Addimg_Click(object sender, EventArgs e)
        {
            if (auditListViewModel.FilteredRecordModelArray != null)
            {
                OpenOptions();
            }
        }

        /// <summary>
        /// The recent-search fragment is shown only when the search text is blank and at least one
        /// recent search exists. It is created once and then reused, and it is added to FrameLayout
        /// each time this condition holds. In every other case it is removed.
        /// </summary>
        private void ShowRecentSearch()
        {

            if (SearchText.Text.Trim().Length == 0 && auditListViewModel.RecentSearchViewModelObj.RowCount > 0)
            {
                if (RecentSearchFragment == null)
                {
                    RecentSearchFragment = TaskList.RecentSearchFragment.NewInstance(auditListViewModel.RecentSearchViewModelObj, ShowResultForRecentSearchTap);
                }
                SupportFragmentManager.BeginTransaction().Add(Resource.Id.FrameLayout, RecentSearchFragment).Commit();
            }
            else
            {
                RemoveSearchFragment();
            }
        }

        /// <summary>
        /// Tapping a sort row flips its order: "Desc" becomes "Asc", and any other value, such as
        /// "Asc" or "None", becomes "Desc". The tapped row is then marked checked in section 0 and
        /// the sheet is redrawn.
        /// </summary>
        private void SelectedFilter(FilterOption SectionList, ListAdapterClickEventArgs args)
        {
            if (SectionList.OrderType== "Desc")
            {
                SectionList.OrderType = "Asc";
            }
            else
            {
                SectionList.OrderType = "Desc" ;
            }

            filterViewModel.UpdateCheckedState(0, args.Position);
            sortDialogFragment.Adapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Handles a tap on a row. A non-blank search text is saved to recent searches first. Taps
        /// are ignored while that audit is downloading. A downloaded audit is opened directly when
        /// offline or when the list type is NORLANIAFindings or BSICAPs. Otherwise the remote
        /// update details are fetched and the result of CheckOptionsConditions decides between
        /// opening it and offering a sync sheet. An audit that has not been downloaded is
        /// downloaded first and opened if the download succeeds.
        /// </summary>
        private void SelectedAudit(object sender, ListAdapterClickEventArgs args)
        {
            if (SearchText.Text.Trim() != "")
            {
                  auditListViewModel.RecentSearchViewModelObj.SaveToRecentSearch(SearchText.Text);
            }

            // This local internalId hides the static field; the static field is set only when a
            // sync sheet opens.
            int internalId = auditListViewModel.RecordTapped(args.Position).Item1;
            AuditListCellViewModel audit = auditListViewModel.AuditListCellViewModel(args.Position);
            if (audit.IsAuditDownloadInProgress)
            {
                 return;
            }
            ShowLoading();

            if (audit.IsAuditDownloaded)
            {
                if (CrossConnectivity.Current.IsConnected && auditListViewModel.RecordListType != FilterTypes.NORLANIAFindings && auditListViewModel.RecordListType != FilterTypes.BSICAPs)
                {
                    auditListViewModel.GetRecordLastUpdateDetails(internalId.ToString(), null, (arg2, errorList, errorModel) =>
                    {
                        if (errorList == null)
                        {
                            // Zero opens the record directly. A negative value offers the
                            // local-changes sheet and a positive value offers the remote-changes
                            // sheet.
                            int Option = CheckOptionsConditions(internalId);
                            RunOnUiThread(() => HideLoading());
                            if (Option == 0)
                            {
                                auditListViewModel.NavigateToRecordDetailPage(internalId.ToString());
                            }
                            else if (Option < 0)
                            {
                                auditListViewModel.GetChooseActionViewModel();
                                auditListViewModel.UpdateChooseActiontitle(DisplayStrings.OfflineSync.LocalChooseOption.Localised());
                                ShowOptionsMobileUpdates(DisplayStrings.OfflineSync.LocalChooseOption.Localised(), internalId);

                            }
                            else if (Option > 0)
                            {
                                auditListViewModel.GetChooseActionViewModel();
                                auditListViewModel.UpdateChooseActiontitle(DisplayStrings.OfflineSync.RemoteChooseOption.Localised());
                                ShowOptionsWebUpdates(DisplayStrings.OfflineSync.RemoteChooseOption.Localised(), internalId);
                            }
                        }
                        else
                        {
                            RunOnUiThread(() => HideLoading());
                            // For a no-content error, closing the message removes the audit from
                            // the download list and reloads the list. A failure during removal is
                            // ignored, so the reload still happens.
                            if (errorModel != null && errorModel.IsNoContentError())
                            {
                                ShowResponseWithoutTitle(this, errorModel, true, () => { try { auditListViewModel.removeRecordFromDownoadList(internalId); } catch { } LoadAuditList(); });
                            }
                            else
                            {
                                ShowResponseWithoutTitle(this, errorList);
                            }
                        }
                    });
                }
                else
                {
                    RunOnUiThread(() => HideLoading());
                    auditListViewModel.NavigateToRecordDetailPage(internalId.ToString());
                }
            }
            else
            {
                // When the download fails, the record is not opened. DownloadAudit shows its own
                // error message in that case.
                DownloadAudit(internalId, null,(success) => 
            {
                    RunOnUiThread(() => HideLoading());
                    {
                        if (success)
                        {
                            auditListViewModel.NavigateToRecordDetailPage(internalId.ToString());
                        }
                    }
            });
            }
        }

        /// <summary>
        /// Compares the audit's mobile update time with the remote LastUpdatedDateTime and the
        /// LastDownloadedTime of the stored copy. SelectedAudit acts on the sign of the result. Any
        /// exception, such as a missing stored AuditDetailResponse, returns -1, which leads to the
        /// local-changes sheet. The method is virtual so that subclasses can change the rule.
        /// </summary>
        public virtual int CheckOptionsConditions(int internalId)
        {
            try
            {
                AuditDetailResponse auditDetail = RealmManager.GetObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(internalId));
                return auditDetail.AuditModel.MobileUpdatedDateTime.CompareModifiedRecordDateWithUpdateDate(auditDetail.AuditModel.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime, auditDetail.AuditModel.LastDownloadedTime);
            }
            catch (Exception ex)
            {
                ex.ToString();
                return -1;
            }
        }
        /// <summary>
        /// Creates a new radio-style FilterViewModel and a new sheet with Continue and Cancel
        /// buttons. The web flag chooses which apply handler receives Continue. Rows are bound with
        /// DoneEnable, and the sheet opens with Continue disabled until a row is selected.
        /// </summary>
        public void showSyncBottomSheet( List<FiltersSectionList> Filtersection ,string title, List<FilterOption> Filters, bool web = true)
        {
            filterViewModel2 = null;
            filterViewModel2 = new FilterViewModel(FilterDataType.None, FilterOperationType.Sort, new List<FilterOption>(), Filtersection, false);
            filterViewModel2.IsRadioButtonViewEnabled = true;
            filterViewModel2.DialogTile = title;
            filterViewModel2.ApplyFilterDelegate = ApplyStatusChange;
            UpdatetoWebDialogFragment = null;
            UpdatetoWebDialogFragment = new BottomSheetFragment<FilterOption, SortItemViewHolder>( Filters, Resource.Layout.SortBottomSheetItem, "",DisplayStrings.Common.NORLANIAContinue.Localised(),DisplayStrings.Common.Cancel.Localised(),1,true,title);

            if (web)
            {
                UpdatetoWebDialogFragment.ApplyChanges = ApplyUpdateToWebFilter;
            }
            else
            {
                UpdatetoWebDialogFragment.ApplyChanges = ApplyMobileUpdatesFilter;
            }

            // The rows show the Filters list. It holds the same FilterOption objects as the
            // section list, so a selection made on a row is visible to getres.
            UpdatetoWebDialogFragment.Adapter = new ListAdapter<FilterOption, SortItemViewHolder>(Filters, (item, holder) =>
            {
                holder.SetData(item, false, DoneEnable);

            }, Resource.Layout.sortitem, SelectedUpdateToWeb);

            UpdatetoWebDialogFragment.Show(SupportFragmentManager, UpdatetoWebDialogFragment.Tag);
            UpdatetoWebDialogFragment.EnableApply(false, Helper.GetColorString(this, Resource.Color.accent));
        }


        /// <summary>
        /// Enables Continue when any option in the sync section is selected and disables it
        /// otherwise. Any exception is discarded.
        /// </summary>
        private void DoneEnable(bool obj)
        {
            try {
                bool isSelected = false;

                foreach (FilterOption option in filtersSectionList1.Filters)
                {
                    if (option.IsSelected)
                    {
                        isSelected = true;
                        break;
                    }

                }
                if (isSelected)
                {
                    UpdatetoWebDialogFragment.EnableApply(true);
                }
                else {
                    UpdatetoWebDialogFragment.EnableApply(false);

                }
            }
            catch (Exception e)
            {
                e.ToString();
            }

        }

        /// <summary>
        /// Options for a remote copy that is newer. Download from remote has code 1, save to remote
        /// has code 2 and open local has code 3, displayed in that order. ApplyUpdateToWebFilter
        /// switches on these codes.
        /// </summary>
        void ShowOptionsWebUpdates(string title,int minternalId)
        {
            internalId = minternalId;
            FilterOption offlineversion = new FilterOption(DisplayStrings.OfflineSync.OpenLocal.Localised(), 3, "", "");

            FilterOption webVersion = new FilterOption(DisplayStrings.OfflineSync.DownloadFromRemote.Localised(), 1, "", "");

            FilterOption apply = new FilterOption(DisplayStrings.OfflineSync.SaveToRemote.Localised(), 2, "", "");

            // Two separate lists hold the same three options, one for the sheet's rows and one for
            // the section that getres reads.
            List<FilterOption>Array1 = new List<FilterOption>() { webVersion, apply, offlineversion };
          
            filtersSectionList1 = new FiltersSectionList() { Filters = new List<FilterOption>  { webVersion, apply, offlineversion}};
  
            List<FiltersSectionList> sections = new List< FiltersSectionList>() { filtersSectionList1};


            showSyncBottomSheet(sections, title, Array1);
        }


        /// <summary>
        /// Returns the StatusCode of the first selected sync option and enables Continue. It
        /// returns 0 when nothing is selected, and both apply handlers treat 0 as no action.
        /// </summary>
        int getres() {


            foreach (FilterOption option in filtersSectionList1.Filters)
            {
                if (option.IsSelected)
                {
                    UpdatetoWebDialogFragment.EnableApply(true);
                    return option.StatusCode;
                }
            }
            return 0;
        }

        /// <summary>
        /// Runs the choice made on the remote-changes sheet for the stored internalId. Code 3 opens
        /// the local copy. Code 1 downloads the audit again and opens it on success. Code 2 uploads
        /// through Update, but only after the mandatory-field check passes.
        /// </summary>
        void ApplyUpdateToWebFilter()
        {
            switch (getres())
            {
                case 3:
                    auditListViewModel.NavigateToRecordDetailPage(internalId.ToString());
                    break;
                case 1:
                    ShowLoading();
                    DownloadAudit(internalId, null, (success) =>
                    {
                        RunOnUiThread(() => HideLoading());
                        if (success)
                        {
                            auditListViewModel.NavigateToRecordDetailPage(internalId.ToString());
                        }
                    });
                    break;
                case 2:
                    // A non-null message means mandatory fields are missing. The upload is then
                    // skipped, and choosing OK in the message opens the record so the user can
                    // complete it.
                    String mandatoryCheckErrorMsg = GetAuditMandatoryValidation(internalId.ToString());
                    if (mandatoryCheckErrorMsg != null)
                    {
                        CommonFunctionality.alertDialogShowWithYesNo(this, DisplayStrings.Common.Error.Localised(), mandatoryCheckErrorMsg, DisplayStrings.Common.Ok.Localised(), DisplayStrings.Common.Cancel.Localised(), (res) =>
                        {
                            if (res)
                            {
                                auditListViewModel.NavigateToRecordDetailPage(internalId.ToString());

                            }
                        });
                    }
                    else
                    {
                        ShowLoading();
                        Update(internalId.ToString());
                    }
                    break;
                default:
                    break;
            }

           
        }

        /// <summary>
        /// Enforces single selection by comparing Name. Each option whose name matches the tapped
        /// one is selected and every other option is cleared. Continue is enabled and the sheet is
        /// redrawn.
        /// </summary>
        private void SelectedUpdateToWeb(FilterOption arg1, ListAdapterClickEventArgs arg2)
        {
            foreach (FilterOption option in filtersSectionList1.Filters)
            {
               
                if (option.Name == arg1.Name)
                {
                    option.IsSelected = true;
                    UpdatetoWebDialogFragment.EnableApply(true);

                }
                else
                {
                    option.IsSelected = false;

                }

            }
            UpdatetoWebDialogFragment.Adapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Empty; the sync sheet's choice is handled through the fragment's ApplyChanges instead.
        /// </summary>
        private void ApplyStatusChange(FilterOperationType operationType, List<FilterOption> filterKeywords)
        {
        }


        /// <summary>
        /// Options for local changes that are newer. Here code 1 means save to remote and code 2
        /// means download from remote, the reverse of the web sheet, and ApplyMobileUpdatesFilter
        /// follows that meaning. An existing section object is reused after its old list is
        /// cleared.
        /// </summary>
        void ShowOptionsMobileUpdates(string title,int minternalId)
        {
            internalId = minternalId;
            FilterOption offlineversion = new FilterOption(DisplayStrings.OfflineSync.OpenLocal.Localised(), 3, "", "");

            FilterOption webVersion = new FilterOption(DisplayStrings.OfflineSync.SaveToRemote.Localised(), 1, "", "");

            FilterOption apply = new FilterOption(DisplayStrings.OfflineSync.DownloadFromRemote.Localised(), 2, "", "");

            List<FilterOption>Array1 = new List<FilterOption>() { webVersion, apply, offlineversion };
            if (filtersSectionList1 == null)
            {
                filtersSectionList1 = new FiltersSectionList();
            }
            if (filtersSectionList1?.Filters != null)
            {
                filtersSectionList1.Filters.Clear();
            }
            filtersSectionList1.Filters = new List<FilterOption>  { webVersion, apply, offlineversion };
  
            List<FiltersSectionList> sections = new List< FiltersSectionList>() { filtersSectionList1};


            showSyncBottomSheet(sections, title, Array1, false);
        }

        /// <summary>
        /// Runs the choice made on the local-changes sheet. Code 3 opens the local copy and code 2
        /// downloads it again and opens it. Code 1 checks mandatory fields, then uploads saved
        /// attachments from the app's external files directory, and then uploads references and
        /// saves through UpdateNorlaniaEntropyReference.
        /// </summary>
        private void ApplyMobileUpdatesFilter()
        {
            switch (getres())
            {
                case 3:
                    auditListViewModel.NavigateToRecordDetailPage(internalId.ToString());
                    break;
                case 1:
                    String mandatoryCheckErrorMsg = GetAuditMandatoryValidation(internalId.ToString());
                    if (mandatoryCheckErrorMsg != null)
                    {
                        CommonFunctionality.alertDialogShowWithYesNo(this, DisplayStrings.Common.Error.Localised(), mandatoryCheckErrorMsg, DisplayStrings.Common.Ok.Localised(), DisplayStrings.Common.Cancel.Localised(), (res) =>
                        {
                            if (res)
                            {
                                auditListViewModel.NavigateToRecordDetailPage(internalId.ToString());

                            }
                        });
                    }
                    else
                    {
                        ShowLoading();
                        var inspectionData = RealmManager.GetObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(internalId));
                        var auditForm = new AuditDetailViewModel(inspectionData);
                        AuditReferenceModel.UploadSavedAttachmentsData(Android.App.Application.Context.GetExternalFilesDir(null).ToString(), internalId,
                            auditForm, (isSuccess, refrenceErrorMessage) =>
                            {
                                // If the attachment upload fails, its message is shown, but the
                                // reference upload and the save still continue.
                                if (!isSuccess)
                                {
                                    CommonFunctionality.alertDialogShow(this, null, refrenceErrorMessage, null);
                                }

                                UpdateNorlaniaEntropyReference();
                            }, null);
                       
                    }
                    break;
                case 2:
                    ShowLoading();
                    DownloadAudit(internalId, null, (success) =>
                    {
                        RunOnUiThread(() => HideLoading());
                        if (success)
                        {
                            auditListViewModel.NavigateToRecordDetailPage(internalId.ToString());
                        }
                    });
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Builds the associations view model for the row and passes it to
        /// AuditAssociationPageActivity as JSON in an intent extra, together with the row's title.
        /// </summary>
        public void ViewDetailsTapped(int index)
        {
            AuditAssociationsPageViewModel associationsPageViewModel = new AuditAssociationsPageViewModel(auditListViewModel.GetAuditHeaderList(index), DetailsType.Audit, 0);
            Intent intent = new Intent(this, typeof(AuditAssociationPageActivity));
            intent.PutExtra("AuditAssociationsPageViewModel", JsonConvert.SerializeObject(associationsPageViewModel).ToString());
            intent.PutExtra("Title", auditListViewModel.GetTitle(index));
            StartActivity(intent);
        }

        /// <summary>
        /// Uploads the saved reference data for the stored internalId. On failure it hides loading
        /// and shows the error. On success it saves the audit; if SavingAudit returns no errors the
        /// record opens, otherwise the errors are shown as a numbered list.
        /// </summary>
        public async void UpdateNorlaniaEntropyReference()
        {
            await LocalDataManager.UploadSavedReferenceDataAsync(internalId, (ActionFindingError actionFindingError) =>
            {
                if (!actionFindingError.isSuccess)
                {
                    HideLoading();
                    CommonFunctionality.alertDialog(actionFindingError.GetErrorTitle(), this, actionFindingError.GetDisplayError());
                }
                else
                {
                    AuditDetailViewModel.SavingAudit(internalId.ToString(), (List<ErrorsModel> errorlist) =>
                    {
                        RunOnUiThread(() => HideLoading());
                        if (errorlist == null)
                        {
                            auditListViewModel.NavigateToRecordDetailPage(internalId.ToString());
                        }
                        else
                        {
                            string messages = "";

                            // Numbers each error from 1 and joins the errors with newlines, with
                            // no trailing newline. For example, the errors "A" and "B" give "1.
                            // A\n2. B". An empty list gives an empty string, which shows the
                            // generic server-connection error instead.
                            for (int i = 0; i < errorlist.Count; i++)
                            {
                                messages = messages + (i+1).ToString() + ". " + errorlist[i].Message;
                                if(i < errorlist.Count - 1) { messages += "\n"; };
                            }

                            if (!string.IsNullOrEmpty(messages))
                            {
                                CommonFunctionality.alertDialogShow(this, "", messages, () => { }, null);
                            }
                            else
                            {
                                CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Error.Localised(), DisplayStrings.Common.ServerConnectionError.Localised(), null, null);
                            }
                        }
                    });
                }
            });
        }

        /// <summary>
        /// An id that cannot be parsed leaves mInternalId at 0, and the cannot-delete message is
        /// shown. Any other id asks for confirmation, then removes the audit and reloads the list.
        /// </summary>
        public void DeleteAudit(int row)
        {
            int mInternalId = 0;
            try
            {
                mInternalId = int.Parse(auditListViewModel.GetRecordID(row));
            }
            catch (Exception)
            {
            }
            if (mInternalId == 0)
            {
                CommonFunctionality.alertDialogShow(this, "", DisplayStrings.Audit.CannotDelete.Localised(), null, null);
            }
            else
            {
                CommonFunctionality.alertDialogShow(this, "", DisplayStrings.Audit.RemoveAudit.Localised(), () =>
                {
                    auditListViewModel.DeleteAudit(row);
                    LoadAuditList();
                }, null);
            }
        }
        /// <summary>
        /// The null-conditional call allows for a missing list view model when the user leaves the
        /// screen.
        /// </summary>
        public override void OnBackPressed()
        {
            auditListViewModel?.ClearSearchTitle();
            base.OnBackPressed();
        }

        /// <summary>
        /// Handles actions from the row's bottom bar, after dropping repeats within
        /// CLICK_TIME_INTERVAL ms. A left swipe opens details and a right swipe starts removal;
        /// both redraw the swiped row first. Findings and actions open their list screen only when
        /// the list is non-empty. Attachments open the reference list. Media opens the gallery in
        /// view-only mode.
        /// </summary>
        public void BottomBar(BottomItem item, int position)
        {
            long currentClickTime = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
            if ((currentClickTime - mLastClickTime) < CLICK_TIME_INTERVAL)
                return;
            mLastClickTime = currentClickTime;
            switch (item)
            {
                case BottomItem.SwipedLeft:
                    listAdapter.NotifyItemChanged(position);
                    ViewDetailsTapped(position);
                    break;
                case BottomItem.SwipedRight:
                    listAdapter.NotifyItemChanged(position);
                    DeleteAudit(position);
                    break;
                case BottomItem.FindingsReference:
                    // A null or empty findings list ends the action without opening anything.
                    List<AuditDetailActionFinding> findingslist = auditListViewModel.FindingsList(position);
                    if (findingslist == null)
                    {
                        return;
                    }
                    else if (findingslist != null && findingslist.Count == 0)
                    {
                        return;
                    }
                    else if (findingslist.Count > 0)
                    {
                        Intent intent = new Intent(this, typeof(ActionFindingsListActivity));
                        intent.PutExtra("ContentType", 1);
                        intent.PutExtra("Title", DisplayStrings.AllActionFindings.AllFindings.Localised());
                        AuditDetailModel audit = auditListViewModel.GetAuditDetailModel(position);
                        ActionFindingsListActivity.allActionFindingsViewModal = new AllActionFindingsViewModal(findingslist, audit,IsFrom.NorlaniaAudit);
                        StartActivity(intent);
                    }
                    break;
                case BottomItem.ActionReference:
                    List<AuditDetailActionFinding> actionslist = auditListViewModel.ActionsList(position);
                    if (actionslist == null)
                    {
                        return;
                    }
                    else if (actionslist != null && actionslist.Count == 0)
                    {
                        return;
                    }
                    else if (actionslist.Count > 0)
                    {
                        Intent intent = new Intent(this, typeof(ActionFindingsListActivity));
                        intent.PutExtra("ContentType", 0);
                        intent.PutExtra("Title", DisplayStrings.AllActionFindings.AllActions.Localised());
                        // Uses the stored AuditDetailResponse of the current user whose InternalId
                        // matches this row. If none matches, the audit passed on is null.
                        AuditDetailModel audit = RealmManager.GetList<AuditDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName).FirstOrDefault(o => o.AuditModel.InternalId == Java.Lang.Integer.ParseInt(auditListViewModel.GetRecordID(position)))?.AuditModel;
                        ActionFindingsListActivity.allActionFindingsViewModal = new AllActionFindingsViewModal(actionslist, audit,IsFrom.NorlaniaAudit);
                        StartActivity(intent);
                    }
                    break;
                case BottomItem.AttachmentReference:
                    OpenAttachment(position);
                    break;
                case BottomItem.MediaReference:
                    // A null attachment list ends the action. Otherwise the gallery opens with the
                    // list serialised to JSON, and any exception during that is discarded.
                    List<AuditDetailAttachments> attachments = auditListViewModel.MediaAttachmentList(position);
                    if (attachments == null)
                    {
                        return;
                    }
                    else if(attachments.Count <= 0 && attachments.Count != 0)
                    {
                        return;
                    }
                    else
                    {
                        try
                        {
                            GalleryViewModel galleryVM = new GalleryViewModel(int.Parse(auditListViewModel.GetRecordID(position)),0, 0, attachments, ScreenType.AuditScreen, GalleryMediaOpType.ViewOnly,false);
                            Intent galleryIntent = new Intent(this, typeof(GalleryGridLayout));
                            galleryIntent.PutExtra("GalleryViewModel", JsonConvert.SerializeObject(galleryVM));
                            StartActivity(galleryIntent);
                        }
                        catch (Exception ex)
                        {
                            ex.ToString();
                        }
                        return;
                    }
                default:
                    break;
            }

        }

        /// <summary>
        /// Builds a reference model from the row's attachments and InternalID and hands it over
        /// through the static ReferenceListActivity.ViewModel before that screen starts. If
        /// anything fails, the exception is discarded and nothing opens.
        /// </summary>
        void OpenAttachment(int position)
        {
            try
            {
                AuditListCellViewModel audit = auditListViewModel.AuditListCellViewModel(position);
                List<object> attachments = auditListViewModel.GetAttachments(position);
                AuditReferenceModel viewModel1 = new AuditReferenceModel(0,
                    attachments,
                    audit.InternalID,
                    0,
                    true,
                    () => { },
                    ViewModel);
                Intent browsingAttachmentIntent = new Intent(this, typeof(ReferenceListActivity));
                ReferenceListActivity.ViewModel = null;
                ReferenceListActivity.ViewModel = viewModel1;
                StartActivity(browsingAttachmentIntent);
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Restarts the list from page one. It resets the scroll listener and the view model's page
        /// counters, clears both record arrays and sets IsLoading before asking for the list, so
        /// the first request is for page 1. The callback clears IsLoading, turns search typing on,
        /// and then creates or refills the adapter. A failed request shows an alert instead.
        /// </summary>
        public void LoadAuditList()
        {
           try
            {
                RunOnUiThread(() => {
                 // Hiding before showing replaces any loading indicator that is already visible,
                 // rather than adding a second one.
                 HideLoading();
                 ShowLoading();
                IsLoading = true;

                onScrollListener.current_page = 1;
                onScrollListener.previousTotal = 0;
                auditListViewModel.CurrentPage = 1;
                auditListViewModel.NextPage = 1;
                auditListViewModel?.FilteredRecordModelArray?.Clear();
                auditListViewModel?.RecordModelDisplayArray?.Clear();
                ListRecycler.Visibility = ViewStates.Visible;
                NoResults.Visibility = ViewStates.Gone;
                auditListViewModel.GetAuditList((List<String> errorList, List<ErrorsModel> errorModel) =>
               {
                   HideLoading();
                   IsLoading = false;
                   if (errorList == null)
                   {
                       SearchText.InputType = Android.Text.InputTypes.ClassText;
                        if (listAdapter == null)
                       {
                           listAdapter = new ListAdapter<RecordListModel, AuditListViewHolder>(auditListViewModel.FilteredRecordModelArray, (RecordListModel audit, AuditListViewHolder holder) =>
                           {
                               AuditListCellViewModel cellModel = auditListViewModel.AuditListCellViewModel(holder.AdapterPosition);
                               holder.DownloadAudit = this.DownloadAudit;
                               holder.MoreClick += MoreImageClick;
                               holder.BottomItemSelected = BottomBar;
                               holder.SetAudit(cellModel, holder.AdapterPosition, true, "");
                           }, Resource.Layout.tasklistitemview, SelectedAudit, false);
                           ListRecycler.SetAdapter(listAdapter);
                       }
                       else
                       {
                           listAdapter.removeAll();
                           listAdapter.replaceAll(auditListViewModel.FilteredRecordModelArray);
                           listAdapter.NotifyDataSetChanged();
                       }
                   }
                   else
                   {
                       CommonFunctionality.alertDialogShow(this, "", CommonFunctionality.ExtractErrorMessage(errorList),null);
                   }
               });
            });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The menu has a single Remove item. Both the popup and its helper are dismissed before
        /// the remove flow runs for the row stored in ItemPosition.
        /// </summary>
        private void Popupmenu_MenuItemClick(object sender, AndroidX.AppCompat.Widget.PopupMenu.MenuItemClickEventArgs e)
        {
            menu.Dismiss();
            menuHelper.Dismiss();
            menuSetup(ItemPosition);
        }

        AndroidX.AppCompat.Widget.PopupMenu menu;
        MenuPopupHelper menuHelper;

        /// <summary>
        /// Does nothing while a menu is already open. Otherwise it stores the row position,
        /// inflates the overflow menu, retitles its first item to the localised "Remove", and shows
        /// it through MenuPopupHelper so the icon appears.
        /// </summary>
        private void MoreImageClick(View arg1, int pos)
        {
            if (menuHelper != null && menuHelper.IsShowing)
            {
                return;
            }

            ItemPosition = pos;
            menu = new AndroidX.AppCompat.Widget.PopupMenu(arg1.Context, arg1);
            menu.Inflate(Resource.Layout.Custom_overflow_memu_item);
            menu.MenuItemClick += Popupmenu_MenuItemClick;
            menu.Menu.GetItem(0).SetTitle(DisplayStrings.Common.Remove.Localised());

            menuHelper = new MenuPopupHelper(arg1.Context, (MenuBuilder)menu.Menu, arg1);
            menuHelper.SetForceShowIcon(true);
            menuHelper.Show();

        }

        /// <summary>
        /// Removal flow for a row. An id that is not an integer shows the cannot-delete alert once,
        /// with PopVisible as the guard. Otherwise a confirmation dialog opens and the id is read
        /// again when the user confirms. Id 0 shows cannot-delete. Any other id deletes the audit;
        /// online only that row is redrawn, offline the whole list is reloaded. Cancelling the
        /// dialog clears PopVisible.
        /// </summary>
        private void menuSetup(int pos)
        {
            string isinternalId = "";
            try
            {
                isinternalId = auditListViewModel.GetRecordID(pos);
            }
            catch (Exception)
            {
            }

            if (!int.TryParse(isinternalId, out _))
            {
                if (!PopVisible)
                {
                    PopVisible = true;
                    ShowDownloadAlert(DisplayStrings.Audit.CannotDelete.Localised(), this);
                }
                return;
            }
            if (!PopVisible)
            {
                PopVisible = true;
                CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Remove.Localised(), DisplayStrings.Audit.RemoveAudit.Localised(), () =>
                {
                    string internalId = "";
                    try
                    {
                        internalId = auditListViewModel.GetRecordID(pos);
                    }
                    catch (Exception)
                    {
                    }

                    if (int.TryParse(internalId, out _))
                    {
                        if (int.Parse(internalId) == 0)
                        {
                            if (PopVisible)
                            {
                                ShowDownloadAlert(DisplayStrings.Audit.CannotDelete.Localised(), this);
                                return;
                            }
                        }
                        else
                        {
                            PopVisible = false;
                            auditListViewModel.DeleteAudit(pos);
                            if (CrossConnectivity.Current.IsConnected)
                            {
                                listAdapter.NotifyItemChanged(pos);
                            }
                            else
                            {
                                LoadAuditList();
                                listAdapter.NotifyDataSetChanged();
                            }
                        }
                    }
                    else
                    {
                        if (PopVisible)
                        {
                            ShowDownloadAlert(DisplayStrings.Audit.CannotDelete.Localised(), this);
                            return;
                        }
                    }
                }, () => { PopVisible = false; }); 
            }
        }

       /// <summary>
       /// Fetches the next page without resetting any counters, so the view model continues from
       /// where it stopped. On success the adapter is refilled with the whole filtered array and
       /// redrawn on the UI thread. On error the spinner is hidden and the list stays as it was,
       /// with no message shown.
       /// </summary>
       void loadNextPage()
        {
            IsLoading = true;
            auditListViewModel.GetAuditList((List<String> errorList, List<ErrorsModel> errorModel) =>
            {
                IsLoading = false;
                RecyclerprogressBar.Visibility = ViewStates.Gone;

                if (errorList == null)
                {
                    listAdapter.replaceAll(auditListViewModel.FilteredRecordModelArray);
                    RunOnUiThread(() => {
                        listAdapter.NotifyDataSetChanged();
                    });

                }
            });
        }


        /// <summary>
        /// Returns the text from CheckIfMandatoryFieldsFilled for the stored audit, or null when no
        /// audit with this id is stored. Callers treat null as a pass and go ahead with the upload.
        /// </summary>
        string GetAuditMandatoryValidation(string RecordId)
        {
            AuditDetailResponse audit = auditListViewModel.GetAuditById(RecordId);
            if (audit != null)
                return audit.CheckIfMandatoryFieldsFilled();
            return null;
        }




        /// <summary>
        /// Fetches the full audit for offline use, reporting progress through progressChanged; the
        /// view holders receive this method as their download callback. On success the list is
        /// redrawn, so the row reflects the new state, before completion(true) is called. On
        /// failure, completion(false) runs first. A no-content error then shows a message that
        /// reloads the list when closed; any other error shows a titled error with an OK button.
        /// </summary>
        public void DownloadAudit(int auditId,ProgressChangedHandler progressChanged, Action<bool> completion)
        {
          
            auditListViewModel.GetAuditDetail(auditId.ToString(), progressChanged, (success, errorList, errorModel) =>
            {
                if (errorList == null)
                {
                    listAdapter.NotifyDataSetChanged();

                    completion(true);
                    return;
                }
                else
                {
                    completion(false);
                    if (errorModel != null && errorModel.IsNoContentError())
                    {
                        ShowResponseWithoutTitle(this, errorModel, true, () => LoadAuditList());
                    }
                    else
                    {
                        ShowResponseErrorWithTitleAndOkButton(this, errorList);
                    }
                }

            });
        }

        /// <summary>
        /// Target of the view model's NavigateToRecordDetailPage. It passes an AuditDetailViewModel
        /// through the static AuditDetailsActivity.ViewModel and starts that screen with request
        /// code 101, which OnActivityResult uses to reload. Any other type only hides loading.
        /// </summary>
        public virtual void GoToRecordDetails(object viewModel)
        {
            RunOnUiThread(() => HideLoading());

            if (viewModel is AuditDetailViewModel)
            {
                AuditDetailsActivity.ViewModel = null;
                AuditDetailsActivity.ViewModel = (AuditDetailViewModel)viewModel;
                Intent intent = new Intent(this, typeof(AuditDetailsActivity));
                StartActivityForResult(intent, 101);
            }
        }

        /// <summary>
        /// Switches between the list and the no-results text, and resets the title to the intent's
        /// display name each time.
        /// </summary>
        public void ShouldShowEmptyListMessage(bool flag)
        {
            TitleTextView.Text = displayTitle;
            if (flag)
            {
                ListRecycler.Visibility = ViewStates.Gone;
                NoResults.Visibility = ViewStates.Visible;
            }
            else
            {
                ListRecycler.Visibility = ViewStates.Visible;
                NoResults.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Filters by the trimmed text of the tapped recent search, redraws the list, and closes
        /// the recent-search panel.
        /// </summary>
        public void ShowResultForRecentSearchTap(string text)
        {
            auditListViewModel.FilterSearchResults(text.Trim(), listAdapter.NotifyDataSetChanged);
            RemoveSearchFragment();
        }

        /// <summary>
        /// Apply delegate of the sort sheet. For Filter, the icon shows as filled when the joined
        /// keyword string is non-empty and as unfilled when it is empty. The selection is stored
        /// and the matching contents are fetched, and the list is redrawn. For Sort, the first
        /// keyword's order sets the sort icon, so at least one keyword is required.
        /// </summary>
        public void ApplySelectedFilterList(FilterOperationType OperationType, List<FilterOption> selectedKeywords)
        {
            string mCards = auditListViewModel.ArrayToString(selectedKeywords);


            if (OperationType == FilterOperationType.Filter)
            {
               if (string.IsNullOrEmpty(mCards))
                {
                    FilterImage.SetImageResource(Resource.Drawable.unfilled);
                }
                else
                {
                    FilterImage.SetImageResource(Resource.Drawable.filled);
                }
            }
            auditListViewModel.UpdateSelectedFilterList(OperationType, selectedKeywords);
            auditListViewModel.GetFilterContents(selectedKeywords, OperationType, listAdapter.NotifyDataSetChanged);
            if (OperationType == FilterOperationType.Sort)
            {
                SetFilterIcon(selectedKeywords[0].OrderType == "Asc");
            }
        }

        /// <summary>
        /// Handles results from other screens. Any exception, such as missing result data, is
        /// caught and only redraws the list.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            try
            {
                switch (requestCode)
                {
                    case 10:
                        // Handles speech-recognition results. The first match is appended to the
                        // current search text, and the result is cut to
                        // MaxLimitOfCharactersForVoiceSearch characters. For example, "pump "
                        // followed by "room" becomes "pump room" if that fits the limit.
                        var matches = data.GetStringArrayListExtra(RecognizerIntent.ExtraResults);
                        if (matches.Count != 0)
                        {
                            var str = SearchText.Text + matches[0];

                            if (str.Length > EvmeriaConstants.MaxLimitOfCharactersForVoiceSearch)
                            {
                                str = str.Substring(0, EvmeriaConstants.MaxLimitOfCharactersForVoiceSearch);
                            }

                            SearchText.Text = str;
                        }
                        break;

                    // The details screen has returned. The list reloads only when the result is
                    // Ok, and it is redrawn in every case.
                    case 101:
                        try
                        {
                            if (resultCode == Result.Ok)
                            {
                                LoadAuditList();
                            }
                            listAdapter.NotifyDataSetChanged();
                        }
                        catch (Exception e)
                        {
                            e.ToString();
                            if(listAdapter != null)
                            {
                                listAdapter.NotifyDataSetChanged();
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                e.ToString();
                if (listAdapter != null)
                {
                    listAdapter.NotifyDataSetChanged();
                }
            }

        }

        /// <summary>
        /// Leaves search mode. The search bar is hidden before the text is cleared, so the
        /// text-change event caused by clearing runs no filter. Both cached search strings are
        /// reset so that the next text typed is not skipped as a repeat. The unfiltered results are
        /// restored, the scroll listener is added again, and the keyboard is hidden.
        /// </summary>
        void Cancelbtn_Click(object sender, EventArgs e)
        {
            ListRecycler.Visibility = ViewStates.Visible;
            NoResults.Visibility = ViewStates.Gone;
            SearchBarView.Visibility = ViewStates.Gone;
            TitleBarView.Visibility = ViewStates.Visible;
            SortFilter.Visibility = ViewStates.Visible;
            SearchText.Text = "";
            searchText = "";
            _searchText = "";
            RemoveSearchFragment();
            if (listAdapter != null)
            {
               
              auditListViewModel.ShowOriginalResultsOnCancelSearch(() => { });

              listAdapter.replaceAll(auditListViewModel.FilteredRecordModelArray);
              listAdapter.NotifyDataSetChanged();

              ListRecycler.AddOnScrollListener(onScrollListener);
            }
            onHideKeyBoard();
        }

        /// <summary>
        /// Hides the soft keyboard using the list's window token. Any failure is written to the
        /// console and otherwise ignored.
        /// </summary>
        void onHideKeyBoard()
        {
            try
            {
                InputMethodManager imm = this.GetSystemService(Context.InputMethodService) as InputMethodManager;
                imm.HideSoftInputFromWindow(ListRecycler.WindowToken, HideSoftInputFlags.NotAlways);
            }
            catch (Exception ex)
            {
                ex.ToString();
                Console.Write(ex);
            }
        }

        /// <summary>
        /// Skips text that equals the last text handled. For example, a change event that still
        /// reads "ab" after "ab" has been filtered is ignored. New text is filtered only while the
        /// search bar is visible.
        /// </summary>
        void SearchText_TextChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
        {
            searchText = e.Editable.ToString();
            if (_searchText == searchText)
            {
                return;
            }
            _searchText = searchText;
            if (SearchBarView.Visibility == ViewStates.Visible)
            {
                auditListViewModel.FilterSearchResults(searchText, () => { });
            }
        }
        /// <summary>
        /// Opens the location filter sheet, unless the filter or sort sheet is already showing.
        /// Location breadcrumbs are built from the cached organisation tree when there is one;
        /// otherwise the tree is requested and the sheet is built straight away. The
        /// hierarchicalList section gets the first breadcrumb view model, set to multi-select and
        /// preselected with the saved LocationType values. The sheet cannot be cancelled by
        /// touching outside it. Any exception is discarded and no sheet opens.
        /// </summary>
        private void Filter_Click(object sender, EventArgs e)
        {
            try
            {
                if (sortDialogFragment != null && sortDialogFragment.Dialog != null && sortDialogFragment.Dialog.IsShowing && !sortDialogFragment.IsRemoving)
                {
                    return;
                }

                if (filterDialogFragment != null && filterDialogFragment.Dialog != null && filterDialogFragment.Dialog.IsShowing && !filterDialogFragment.IsRemoving)
                {
                    return;
                }

                string displayName = DisplayStrings.Audit.Location.Localised();
                List<string> filterRef = new List<string> { "LocationType" };
                var result = new BreadCrumTabViewModel(displayName, filterRef, new List<BreadCrumModel>(), true, true, 0, "DataFieldOrganisationUnit");
                result.isTabBarDisabled = true;
                result.Title = result.DataSource[0]?.SectionTitle;
                var treeResponse = RealmManager.GetObject<GetTreeResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.GetTreeTag));
                if (treeResponse != null)
                {
                    result.ConstructDataSource(new List<string>() { "LocationType" }, treeResponse);
                    result.CrumViewModels[0] = result.CrumViewModels[0];
                }
                else {
                    ShowLoading();
                    result.GetTreePOSTAPI((errorList) =>
                    {
                        HideLoading();
                        if (errorList == null || errorList.Count <= 0)
                        {
                            if (result.CrumViewModels.Count > 0)
                                result.CrumViewModels[0] = result.CrumViewModels[0];
                        };
                    });
                }

                viewModel.locationFilterModel = viewModel.DataSource.Find(x=>x.Type == "hierarchicalList");
                viewModel.breadCrumTabViewModel = result.CrumViewModels.First();
                viewModel.breadCrumTabViewModel.isSingleSelection = false;
                viewModel.breadCrumTabViewModel.SelectedBreadCrumModels.AddRange(viewModel.GetOrganisationstructureValues("LocationType", viewModel.locationFilterModel.alias));


                viewModel.Title = DisplayStrings.Common.FilterBy.Localised();
                viewModel.ApplyFilterDelegate = OnApplyRecordFilter;

                filterDialogFragment = null;
                filterDialogFragment = new AuditBottomSheetFilterFragment<FiltersSectionList, FilterItemViewHolder>(viewModel.SectionDataSource, Resource.Layout.filter_sort_bottom_sheet_layout, DisplayStrings.Common.FilterBy.Localised(), DisplayStrings.Common.Done.Localised(), DisplayStrings.Common.ClearAll.Localised(), viewModel,this);
                filterDialogFragment.isClearAll = true;
                filterDialogFragment.TabClickedListener = TabClicked;
                filterDialogFragment.ApplyChanges = ApplyChanges;
                filterDialogFragment.SelectedFilterValueListner = SelectedFilterValueListner;
                filterDialogFragment.Cancelable = false;
                filterDialogFragment.Show(SupportFragmentManager, filterDialogFragment.Tag);
            }
            catch (Exception ex)
            {
                ex.ToString();
            }

        }

        /// <summary>
        /// Sets the filter icon according to whether any filter is applied, records whether all
        /// filters were cleared, and applies the filter to the list.
        /// </summary>
        private void ApplyChanges(bool isfilterapplied)
        {
            if (isfilterapplied)
            {
                FilterImage.SetImageResource(Resource.Drawable.filled);
            }
            else
            {
                FilterImage.SetImageResource(Resource.Drawable.unfilled);

            }
           
            auditListViewModel.IsClearedAllFilters = !(isfilterapplied);
            auditListViewModel.ApplyFilter();
        }

        /// <summary>
        /// The key must be a string, because the cast throws otherwise. The list is filtered by
        /// that key, then refilled from the filtered array and redrawn.
        /// </summary>
        void SelectedFilterValueListner(object keyfilter,int tabpos)
        {
            auditListViewModel.FilterSearchResults((string)keyfilter, listAdapter.NotifyDataSetChanged);
            listAdapter.replaceAll(auditListViewModel.FilteredRecordModelArray);
            listAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// A filter applied from the sheet fills the filter icon and marks the list as no longer
        /// coming from a card.
        /// </summary>
        private void OnApplyRecordFilter()
        {
            FilterImage.SetImageResource(Resource.Drawable.filled);
            auditListViewModel.IsFromCards = false;
        }

        /// <summary>
        /// Switches the filter sheet to the flat list for the tapped tab index.
        /// </summary>
        void TabClicked(object arg1, int arg2)
        {
            filterDialogFragment.SetFlatList(arg2);
        }

        /// <summary>
        /// Opens the sort sheet, unless a sheet is already showing. If a sort is saved, every other
        /// field is reset to "None" and that sort becomes the only selected keyword; otherwise the
        /// first field is preselected in ascending order. Each row binds to the cell model at its
        /// position, and a tap runs SelectedFilter. A missing saved filter throws here, the
        /// exception is discarded and no sheet opens.
        /// </summary>
        void SortButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (filterDialogFragment != null && filterDialogFragment.Dialog != null && filterDialogFragment.Dialog.IsShowing && !filterDialogFragment.IsRemoving)
                {
                    return;
                }

                if (sortDialogFragment != null && sortDialogFragment.Dialog != null && sortDialogFragment.Dialog.IsShowing && !sortDialogFragment.IsRemoving)
                {
                    return;
                }

                SavedFilter filterData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditFilterTag));
                FilterListModel appliedSort = filterData.Sort.Count > 0 ? filterData.Sort[0] : null;

                if (appliedSort != null)
                {
                    RefreshFilterResponse(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditFilterTag), appliedSort);
                }
                else
                {
                    ShowFirstSortOptionPreselected(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditFilterTag));
                }
                FilterViewModel filterViewModel1 = LoadBottomSheets(FilterDataType.Audit, FilterOperationType.Sort, DisplayStrings.Common.Sort.Localised(), auditListViewModel.SelectedSortKeywords);
                filterViewModel1.ApplyFilterDelegate = ApplySelectedFilterList;
                filterViewModel1.DialogTile = DisplayStrings.Common.SortBy.Localised();
                List<FilterOption> Array1 = filterViewModel1.DataSource.First().Filters;
                sortDialogFragment = new BottomSheetFragment<FilterOption, SortItemViewHolder>(Array1, Resource.Layout.SortBottomSheetItem, DisplayStrings.Common.SortBy.Localised(), DisplayStrings.Common.Done.Localised(), DisplayStrings.Common.Cancel.Localised(), 1, true, "");
                sortDialogFragment.ApplyChanges = ApplyFilter;

                sortDialogFragment.Cancelable = false;
                sortDialogFragment.removeIremDecoration();
                sortDialogFragment.SetVisibilityGoneOne();
                sortDialogFragment.Adapter = new ListAdapter<FilterOption, SortItemViewHolder>(Array1, (item, holder) =>
                {
                    holder.SetData(filterViewModel1.GetFilterCellModel(0, holder.AdapterPosition), false, filterViewModel1.GetSelectedFilters());
                },Resource.Layout.sortitem,SelectedFilter);

                sortDialogFragment.Show(SupportFragmentManager, sortDialogFragment.Tag);
            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        /// <summary>
        /// Sets the first field's sorting to "Asc" and makes it the only selected sort keyword,
        /// with status code -1; every other field is set to "None". For example, with fields A, B
        /// and C, A becomes "Asc" and B and C become "None".
        /// </summary>
        void ShowFirstSortOptionPreselected(string flag)
        {
            FilterListResponse list = RealmManager.GetObject<FilterListResponse>(flag);
            int i = 0;
            foreach (FilterListModel option in list.fields)
            {
                if (i == 0)
                {
                    RealmManager.Update(() => option.sorting = "Asc");
                    FilterOption updatedOption = new FilterOption(option.displayName, -1, option.alias, option.sorting);
                    auditListViewModel.SelectedSortKeywords.Clear();

                    auditListViewModel.SelectedSortKeywords.Add(updatedOption);
                }
                else
                {
                    RealmManager.Update(() => option.sorting = "None");
                }
                i = 1;
            }
        }

        /// <summary>
        /// Sets the sort image, not the filter image: ascending when the argument is true,
        /// descending when it is false.
        /// </summary>
        private void SetFilterIcon(bool ascending)
        {
            if (ascending)
            {
                SortImage.SetImageResource(Resource.Drawable.icon_ascending);
            }
            else
            {
                SortImage.SetImageResource(Resource.Drawable.icon_descending);

            }
        }


        /// <summary>
        /// Upload path for the remote-changes sheet. The saved references are uploaded first; only
        /// if that succeeds is the audit saved. Loading is hidden after each step. Errors from the
        /// save are shown as a numbered list, or as the generic server-connection error when the
        /// list is empty.
        /// </summary>
        private async void Update(string internalId)
        {
            await LocalDataManager.UploadSavedReferenceDataAsync(int.Parse(internalId), (ActionFindingError actionFindingError) =>
            {
                HideLoading();
                if (!actionFindingError.isSuccess)
                {
                    CommonFunctionality.alertDialog(actionFindingError.GetErrorTitle(), this, actionFindingError.GetDisplayError());
                }
                else
                {
                    ShowLoading();
                    AuditDetailViewModel.SavingAudit(internalId.ToString(), (List<ErrorsModel> errorlist) =>
                    {
                        HideLoading();
                        if (errorlist == null)
                        {
                            auditListViewModel.NavigateToRecordDetailPage(internalId.ToString());
                        }
                        else
                        {
                            string messages = "";

                            for (int i = 0; i < errorlist.Count; i++)
                            {
                                messages = messages + (i+1).ToString() + ". " + errorlist[i].Message;
                                if(i < errorlist.Count - 1) { messages += "\n"; };
                            }
                           
                            if (!string.IsNullOrEmpty(messages))
                            {
                                CommonFunctionality.alertDialogShow(this, "", messages, () => { }, null);
                            }
                            else
                            {
                                CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Error.Localised(), DisplayStrings.Common.ServerConnectionError.Localised(), null, null);
                            }
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Sets every field other than the applied one to "None", leaves the applied field's own
        /// sorting unchanged, and makes it the only selected sort keyword.
        /// </summary>
        private void RefreshFilterResponse(string flag, FilterListModel appliedSort)
        {
            FilterListResponse list = RealmManager.GetObject<FilterListResponse>(flag);
            foreach (FilterListModel option in list.fields)
            {
                if (option.alias != appliedSort.alias)
                {
                    RealmManager.Update(() => option.sorting = "None");
                }
            }
            FilterOption updatedOption = new FilterOption(appliedSort.displayName, -1, appliedSort.alias, appliedSort.sorting);
            auditListViewModel.SelectedSortKeywords.Clear();

            auditListViewModel.SelectedSortKeywords.Add(updatedOption);
        }
        public void ReloadTableView(int itemIndex, int section)
        {

        }

        /// <summary>
        /// Creating an audit needs a connection; offline only an alert is shown. Any previous type
        /// sheet is dismissed, and a new one lists audit types. Its single button is labelled
        /// Cancel and is wired to DismissOptions. Tapping a row runs SelectedOption2.
        /// </summary>
        void OpenOptions()
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                CommonFunctionality.alertDialogShow(this, null, DisplayStrings.Common.NoInternetConnection.Localised(), null, null);
                return;
            }

            if (DialogFragment1 != null)
            {
                DialogFragment1.Dismiss();
            }

            tabViewModel = null;
            tabViewModel = new FilterTabViewModel(FilterDataType.UpdatesList, FilterOperationType.Sort, null, true);
            tabViewModel.DialogTile = "Select Audit Type";
            tabViewModel.ApplyFilterDelegate = ApplySelectedFilterList1;
            List<FilterOption> Array1 = tabViewModel.DataSource.First().Filters;

            DialogFragment1 = new BottomSheetFragment<FilterOption, ListAdapterViewHolder>(Array1, Resource.Layout.SortBottomSheetItem, "Select Audit Type", DisplayStrings.Common.Cancel.Localised(),"", 1, true, "");
            DialogFragment1.ApplyChanges = DismissOptions;
            DialogFragment1.Adapter = new ListAdapter<FilterOption, ListAdapterViewHolder>(Array1, (item, holder) =>
            {
                holder.genericText.Text = item.Name;
            }, Resource.Layout.filteritem,SelectedOption2);
            DialogFragment1.Show(SupportFragmentManager, DialogFragment1.Tag);
        }

        /// <summary>
        /// The first keyword's StatusString is the template id, and an empty id does nothing.
        /// Online, the form is fetched, and a null response shows a general failure. Offline, the
        /// cached form is read under the AuditForms tag with the id appended directly, and a
        /// missing form shows nothing.
        /// </summary>
        void ApplySelectedFilterList1(FilterOperationType OperationType, List<FilterOption> selectedKeywords)
        {

            if (String.IsNullOrEmpty(selectedKeywords[0].StatusString))
            {
                return;
            }

            if (CrossConnectivity.Current.IsConnected)
            {
                ShowLoading();
                ViewModel1.GetAuditForm(selectedKeywords[0].StatusString,(auditresponse) =>
                {
                    HideLoading();
                    if (auditresponse != null)
                    {
                        ShowNewAuditController(selectedKeywords[0].StatusString, auditresponse);
                    }
                    else
                    {
                        CommonFunctionality.alertDialogShow(this, DisplayStrings.Login.Failure.Localised(), DisplayStrings.Common.GeneralError.Localised(), null, null);
                    }
                });
            }
            else
            {
                ShowLoading();
                AuditCreateResponse response = RealmManager.GetObject<AuditCreateResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditForms) + selectedKeywords[0].StatusString);
                if (response != null)
                {
                    ShowNewAuditController(selectedKeywords[0].StatusString, response);
                }
                HideLoading();
            }
        }

        /// <summary>
        /// Does nothing; the type sheet's only button just closes it.
        /// </summary>
        void DismissOptions()
        {
        }

        /// <summary>
        /// Hands the form, cast from response.Entity, and the template id to AuditCreateActivity
        /// through its static ViewModel, then starts that screen.
        /// </summary>
        void ShowNewAuditController(string templateId, AuditCreateResponse response)
        {
            Intent intent = new Intent(this, typeof(AuditCreateActivity));
            AuditCreateActivity.ViewModel = new AuditCreateViewModel((Form)response.Entity);
            AuditCreateActivity.ViewModel.RecordSubTypeKey = templateId;
            StartActivity(intent);
        }

        /// <summary>
        /// Closes the sheet, marks the tapped row in section 0, and asks the tab view model to
        /// apply the selection. Its ApplyFilterDelegate is ApplySelectedFilterList1.
        /// </summary>
        void SelectedOption2(FilterOption option, ListAdapterClickEventArgs args)
        {
            DialogFragment1.Dismiss();
            tabViewModel.filterModelArray.First().UpdateCheckedState(0,args.Position);
            tabViewModel.ApplySelectedFilterSortList();
        }

        /// <summary>
        /// Pressing OK clears PopVisible so that later remove attempts can show a dialog again.
        /// </summary>
        void ShowDownloadAlert(string msg, Context context)
        {
            CommonFunctionality.alertDialogWithOkButtonShow(context, "", msg, () =>
            {
                PopVisible = false;

            });
        }
    }
}
