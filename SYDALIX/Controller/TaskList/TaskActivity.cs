/*
 * Drives the task list screen. Tasks are loaded through TaskListViewModel into a RecyclerView
 * adapter, and the user can search, sort and filter them or open a task's audit details. Typing
 * re-filters the view model, and an empty, focused search box shows a RecentSearchFragment whose
 * taps feed back into the filter. The sort and filter bottom sheets send their choices to
 * ApplySelectedFilterList, which asks the view model for new contents. Opening a task uses stored
 * audit details or downloads them first, and returning from the details screen reloads the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using SYDALIX.Controller.BaseActivity;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Views.Alert;
using SYDALIX.Views.Audit;
using AlteRix;
using Newtonsoft.Json;
using static Android.Views.View;
using AndroidX.RecyclerView.Widget;
using AndroidX.Fragment.App;

namespace SYDALIX.Controller.TaskList
{
    [Activity(Label = "TaskActivity",ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class TaskActivity : AuditTaskViewActivity
    {
        TaskListViewModel ViewModel;
        /// <summary>
        /// This field is static, so the last loaded list is shared by every TaskActivity instance
        /// and outlives the activity. LoadTaskData replaces it on each load.
        /// </summary>
        public static List<TaskListDetailsModel> TaskListDetails = new List<TaskListDetailsModel>();
        ListAdapter<TaskListDetailsModel, AuditListViewHolder> TaskAdapter;
        /// <summary>
        /// The sheets are kept in fields so the row-click and tab handlers can refresh the open
        /// sheet's adapter.
        /// </summary>
        BottomSheetFilter<FiltersSectionList, FilterItemViewHolder> filterDialogFragment;
        BottomSheetFragment<FilterOption, SortItemViewHolder> sortDialogFragment;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Initialize();
            LoadTaskData();

        }

        /// <summary>
        /// OnCreate calls this before LoadTaskData, so the search, sort, filter and cancel controls
        /// are wired before any data arrives.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            TitleTextView.Text = DisplayStrings.Home.task.Localised();
            FilterLayout.Click += Filter_Click;
            SortLayout.Click += SortButton_Click;
            CancelSearch.Click += Cancelbtn_Click;
            SearchText.FocusChange += SearchText_FocusChange;
            SearchText.TextChanged += SearchText_TextChanged;
            SearchText.SetOnEditorActionListener(new SearchAction(this));
            searchimg.Click += Searchimg_Click;
        }

        /// <summary>
        /// Only gaining focus has an effect, and it may show the recent searches panel. Losing
        /// focus leaves the panel as it is.
        /// </summary>
        private void SearchText_FocusChange(object sender, FocusChangeEventArgs e)
        {
            if (e.HasFocus)
            {
                ShowRecentSearch();
            }
        }

        /// <summary>
        /// Restores the normal title bar and list. SearchBarView is hidden before the text is
        /// cleared, so the TextChanged event raised by clearing the text skips re-filtering. The
        /// view model then restores its unsearched results, and the adapter takes
        /// FilteredListArray.
        /// </summary>
        private void Cancelbtn_Click(object sender, EventArgs e)
        {
            ListRecycler.Visibility = ViewStates.Visible;
            NoResults.Visibility = ViewStates.Gone;
            SearchBarView.Visibility = ViewStates.Gone;
            TitleBarView.Visibility = ViewStates.Visible;
            SortFilter.Visibility = ViewStates.Visible;
            SearchText.Text = "";
            RemoveSearchFragment();
            ViewModel.ShowOriginalResultsOnCancelSearch(TaskAdapter.NotifyDataSetChanged);
            TaskAdapter.replaceAll(ViewModel.FilteredListArray);
            HideKeyBoard();
        }

        /// <summary>
        /// Failures from the input method service are written to the console and ignored.
        /// </summary>
        public void HideKeyBoard()
        {
            try
            {
                InputMethodManager imm = (InputMethodManager)this.GetSystemService(Activity.InputMethodService);
                imm.HideSoftInputFromWindow(ListRecycler.WindowToken, HideSoftInputFlags.NotAlways);
            }
            catch(Exception e)
             {
                Console.Write(e);
             }
        }

        /// <summary>
        /// The search bar replaces the title bar and the sort/filter bar only when
        /// ViewModel.responseModel is not null. Otherwise the tap does nothing.
        /// </summary>
        void Searchimg_Click(object sender, EventArgs e)
        {
            if (ViewModel.responseModel != null )
            {
                SearchBarView.Visibility = ViewStates.Visible;
                TitleBarView.Visibility = ViewStates.Gone;
                SortFilter.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// The panel appears only when the query is blank or whitespace-only and at least one
        /// search is stored. Any typed text removes it. The fragment is created once and reused,
        /// and Replace keeps at most one fragment in searchFrameLayout.
        /// </summary>
        private void ShowRecentSearch()
        {
            if (SearchText.Text.Trim().Length == 0 && ViewModel.RecentSearchViewModelObj.RowCount > 0){
            try{
                if(RecentSearchFragment==null){
                RecentSearchFragment = Controller.TaskList.RecentSearchFragment.NewInstance(ViewModel.RecentSearchViewModelObj, ShowResultForRecentSearchTap);
                }
                SupportFragmentManager.BeginTransaction().Replace(Resource.Id.searchFrameLayout, RecentSearchFragment).Commit();
            }catch(Exception){}
            }
            else{
               RemoveSearchFragment();
            }
        }

        /// <summary>
        /// Runs on each text change while the search bar is shown. It filters by the raw text,
        /// copies the filtered list into the adapter and switches between the list and the
        /// no-results view based on RowCount. It then re-checks the recent searches panel, so the
        /// panel goes away once text is typed.
        /// </summary>
        void SearchText_TextChanged(object sender, global::Android.Text.TextChangedEventArgs e)
        {
            if (SearchBarView.Visibility == ViewStates.Visible)
            {
                ViewModel.FilterSearchResults(SearchText.Text,TaskAdapter.NotifyDataSetChanged);
                TaskAdapter.replaceAll(ViewModel.FilteredListArray.ToList<TaskListDetailsModel>());
                TaskAdapter.NotifyDataSetChanged();
                if (ViewModel.RowCount == 0)
                {
                    ListRecycler.Visibility = ViewStates.Gone;
                    NoResults.Visibility = ViewStates.Visible;
                }
                else
                {
                    ListRecycler.Visibility = ViewStates.Visible;
                    NoResults.Visibility = ViewStates.Gone;
                }
                ShowRecentSearch();
            }
        }

        void SortButton_Click(object sender, EventArgs e)
        {
            DialogFragment = null;
            var sortOptions = LoadBottomSheets(FilterDataType.Tasks, FilterOperationType.SORT, DisplayStrings.Common.Sort.Localised(), ViewModel.SelectedSortKeywords);
            filterViewModel.ApplyFilterDelegate = ApplySelectedFilterList;
            var Options = sortOptions.DataSource.First().Filters;
            // If no sort has been chosen yet, the first option of the first section is marked
            // checked and stored as the selection, so the sheet opens with a default. This relies
            // on the sort data having at least one section and one option.
            if (ViewModel.SelectedSortKeywords.Count == 0)
            {
                filterViewModel.UpdateCheckedState(0, 0);
                var SelectedOptions = new List<FilterOption>();
                SelectedOptions.Add(Options[0]);
                ViewModel.SelectedSortKeywords = SelectedOptions;
            }
            sortDialogFragment = new BottomSheetFragment<FilterOption, SortItemViewHolder>(Options, SYDALIX.Resource.Layout.SortCell, DisplayStrings.Common.SortBy.Localised(), DisplayStrings.Common.Done.Localised(), "Cancel", 1, true, "");
            sortDialogFragment.ApplyChanges = ApplyFilter;
            // Each row is bound from the filter cell model at section 0 and the row's
            // AdapterPosition. Its checked state therefore comes from filterViewModel rather than
            // from the item itself.
            sortDialogFragment.Adapter = new ListAdapter<FilterOption, SortItemViewHolder>(Options, (item, holder) => {
                holder.SetData(sortOptions.GetFilterCellModel(0, holder.AdapterPosition), false);
            }, SYDALIX.Resource.Layout.FiltersListCell, SelectedFilter);
            sortDialogFragment.Show(SupportFragmentManager, sortDialogFragment.Tag);
        }

        /// <summary>
        /// Marks the tapped row as checked in section 0 of the filter view model, then redraws the
        /// sheet so the change shows.
        /// </summary>
        private void SelectedFilter(FilterOption option, ListAdapterClickEventArgs args)
        {
            filterViewModel.UpdateCheckedState(0, args.Position);
            sortDialogFragment.Adapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// A tap on a filter row only redraws the open sheet's list.
        /// </summary>
        private void SelectedFilter(FiltersSectionList Section, ListAdapterClickEventArgs args)
        {
            filterDialogFragment.Adapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Builds a new filter sheet from the current filter keywords on each tap. Done goes to
        /// ApplyFilter, Clear All goes to ApplyResetClick and tab taps go to TabClicked.
        /// ApplyFilterDelegate routes the final choice to ApplySelectedFilterList.
        /// </summary>
        void Filter_Click(object sender, EventArgs e)
        {
            filterDialogFragment = null;
            var filterOptions = LoadBottomSheets(FilterDataType.Tasks, FilterOperationType.FILTER, DisplayStrings.Common.Filter.Localised(), ViewModel.SelectedFilterKeywords);
            filterViewModel.ApplyFilterDelegate = ApplySelectedFilterList;
            filterDialogFragment = new BottomSheetFilter<FiltersSectionList, FilterItemViewHolder>(filterOptions.DataSource, SYDALIX.Resource.Layout.FilterLayout, DisplayStrings.Common.FilterBy.Localised(), DisplayStrings.Common.Done.Localised(), DisplayStrings.Common.ClearAll.Localised(),filterViewModel);
            filterDialogFragment.isClearAll = true;
            filterDialogFragment.ApplyChanges = ApplyFilter;
            filterDialogFragment.ApplyReset = ApplyResetClick;
            filterDialogFragment.TabClickedListener = TabClicked;
            filterDialogFragment.Show(SupportFragmentManager, filterDialogFragment.Tag);
        }

        /// <summary>
        /// The second argument is the index of the tapped tab, and it selects the section shown as
        /// a flat list.
        /// </summary>
        private void TabClicked(object arg1, int arg2)
        {
            filterDialogFragment.SetFlatList(arg2);
        }

        /// <summary>
        /// Offers two actions for a task whose audit details are already stored. Result ONE
        /// rebuilds the details from the stored AuditDetailResponse and opens them. Result TWO asks
        /// for confirmation before downloading a new copy.
        /// </summary>
        void ShowOptions(TaskListCellViewModel cellViewModel, bool isInDraftOrScheduled, int rowPosition)
        {
            this.changeAlertTwo(DisplayStrings.Common.ChooseAction.Localised(), DisplayStrings.Common.Cancel.Localised(), DisplayStrings.Audit.FetchFromServer.Localised(), DisplayStrings.Audit.OpenLocal.Localised(), (res) => {
                switch (res)
                {
                    case (int)Common.UIAlertReturn.ONE:
                        var auditDetailResponse = RealmManager.GetObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(cellViewModel.RecordInternalId));
                        if(auditDetailResponse != null)
                        {
                            AuditDetailViewModel viewModel = new AuditDetailViewModel(auditDetailResponse);
                            OpenAuditDetails(viewModel);
                        }
                        break;
                    case (int)Common.UIAlertReturn.TWO:
                        this.alertDialogShow(DisplayStrings.Audit.FetchFromServer.Localised(), DisplayStrings.Audit.FetchFromServerDef.Localised(), () => { DownloadAudit(cellViewModel.RecordInternalId, isInDraftOrScheduled,rowPosition); });
                        break;
                }
            });
        }

        /// <summary>
        /// A non-blank query is saved to recent searches first, even if the task then cannot be
        /// opened.
        /// </summary>
        void SelectedItem(TaskListDetailsModel DetailModel, ListAdapterClickEventArgs args)
        {
            if (SearchText.Text.Trim() != "")
            {
                ViewModel.RecentSearchViewModelObj.SaveToRecentSearch(SearchText.Text);
            }
            int rowPosition = args.Position;
            if (!ViewModel.IsTaskReadable(rowPosition))
            {
                this.alertDialogShow("", DisplayStrings.Task.MobileAppNotSupportedAlert.Localised(), null, null, true, null, null);
                return;
            }

            var isInDraftOrScheduled = ViewModel.IsInDraftOrScheduledState(rowPosition);
            var cellViewModel = ViewModel.TaskListCellViewModel(rowPosition);

            // Stored details are looked up by the database tag of the task's internal id. If none
            // are stored, the user is asked to download them; otherwise the user chooses between
            // the local and the server copy.
            var auditDetailResponse = RealmManager.GetObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(cellViewModel.RecordInternalId));
            if (auditDetailResponse == null)
            {
                this.alertDialogShow("", DisplayStrings.Task.DownloadPermission.Localised(), () => { DownloadAudit(cellViewModel.RecordInternalId, isInDraftOrScheduled, rowPosition); });
                return;
            }
            ShowOptions(cellViewModel, isInDraftOrScheduled, rowPosition);
        }

        /// <summary>
        /// Each call creates a new view model for the current customer license, including the
        /// reload after returning from the audit details.
        /// </summary>
        void LoadTaskData()
        {
            ShowLoading();

            ViewModel = new TaskListViewModel(SharedAppManager.Instance.CustomerLicenseId);
            this.ViewModel.GetTaskListFromApi((errorList, errorModel) =>
            {
                this.HideLoading();
                TaskListDetails = ViewModel.FilteredListArray.ToList<TaskListDetailsModel>();
                if (TaskListDetails.Count == 0)
                {
                    ListRecycler.Visibility = ViewStates.Gone;
                    NoResults.Visibility = ViewStates.Visible;
                }
                else
                {
                    ListRecycler.Visibility = ViewStates.Visible;
                    NoResults.Visibility = ViewStates.Gone;
                }
                TaskAdapter = new ListAdapter<TaskListDetailsModel, AuditListViewHolder>(TaskListDetails, (TaskList, holder) =>
                {
                    holder.SetTask(ViewModel);
                }, SYDALIX.Resource.Layout.TaskListViewCell, SelectedItem);
                this.ListRecycler.SetAdapter(TaskAdapter);
                if (errorList != null)
                {
                    string messsage = "";
                    // Errors are numbered from 1 and joined with newlines, so the errors "Timeout"
                    // and "Denied" appear as "1. Timeout" and "2. Denied" on separate lines of one
                    // alert.
                    for (int i = 0; i < errorList.Count; i++)
                    {
                        messsage = messsage + (i+1) + ". " + errorList[i];
                        if (i < errorList.Count - 1)
                        {
                            messsage = messsage + "\n";
                        }
                    }
                    this.alertDialogShow("",messsage, null, null, true, null, null);
                }

                // If the view model reports filter keywords after loading, the filter icon is
                // shown as active.
                if (ViewModel?.SelectedFilterKeywords.Count > 0)
                {
                    FilterImage.SetImageResource(Resource.Drawable.FilterActive);
                }
            });
            // When the device reports a connection, the loading indicator is shown again while the
            // access token for the current user and license is checked.
            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                ShowLoading();
                SharedAppManager.Instance.IsValidAccessToken(SharedAppManager.Instance.UserName, SharedAppManager.Instance.CustomerLicenseId);
            }
        }
        /// <summary>
        /// On success, the row is redrawn and the newly stored details are read back from the local
        /// database and opened. On failure, a no-content error is shown from the error model, and
        /// any other error is shown from the error list.
        /// </summary>
        private void DownloadAudit(int internalId, bool isInDraftOrScheduled, int rowPosition)
        {
            ShowLoading();
            ViewModel.GetAuditDetail(internalId, isInDraftOrScheduled, null, (errorList, errorModel) =>
            {
                HideLoading();
                if (errorList == null)
                {
                    TaskAdapter.NotifyItemChanged(rowPosition);
                    var auditDetailResponse = RealmManager.GetObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(internalId));
                    if (auditDetailResponse != null)
                    {
                        AuditDetailViewModel viewModel = new AuditDetailViewModel(auditDetailResponse);
                        OpenAuditDetails(viewModel);
                    }
                }
                else
                {
                    if (errorModel != null && errorModel.IsNoContentError())
                    {
                        ShowResponseWithoutTitle(this, errorModel, true, null);
                    }else{
                    ShowResponseWithoutTitle(this, errorList, false, null);
                    }
                }
            });
        }

        /// <summary>
        /// The view model is handed to AuditDetailsActivity through a static property rather than
        /// the intent. Request code 101 makes OnActivityResult reload the task list on return.
        /// </summary>
        public void OpenAuditDetails(AuditDetailViewModel viewModel)
        {
            Controller.Audit.AuditDetailsActivity.ViewModel = null;
            Controller.Audit.AuditDetailsActivity.ViewModel = viewModel;
            var intent = new Intent(this, typeof(Controller.Audit.AuditDetailsActivity));
            StartActivityForResult(intent, 101);
        }


        /// <summary>
        /// Puts the tapped term in the search box and filters by its trimmed text, then removes the
        /// panel. Setting the text also raises TextChanged, which filters again while the search
        /// bar is visible.
        /// </summary>
        public void ShowResultForRecentSearchTap(string text){
            SearchText.Text = text;
            ViewModel.FilterSearchResults(SearchText.Text.Trim(), TaskAdapter.NotifyDataSetChanged);
            RemoveSearchFragment();
        }

        /// <summary>
        /// The filter icon shows as active only when ArrayToString returns a non-empty string for
        /// the keywords, and any sort choice marks the sort icon as active. The selection is stored
        /// before GetFilterContents runs. Its callback replaces the adapter's list and switches
        /// between the list and the no-results view.
        /// </summary>
        protected void ApplySelectedFilterList(FilterOperationType OperationType, List<FilterOption> selectedKeywords)
        {
            var selectedFilters = ViewModel.ArrayToString(selectedKeywords);
            if (OperationType == FilterOperationType.FILTER)
            {
                if (string.IsNullOrEmpty(selectedFilters))
                {
                    FilterImage.SetImageResource(Resource.Drawable.FilterIcon);
                }
                else
                {
                    FilterImage.SetImageResource(Resource.Drawable.FilterActive);
                }
            }
            else
            {
                SortImage.SetImageResource(Resource.Drawable.SortActive);
            }

            ViewModel.UpdateSelectedFilterList(OperationType, selectedKeywords);

            ViewModel.GetFilterContents(selectedKeywords, OperationType, () =>
            {
                TaskAdapter.removeAll();
                var filteredItems = ViewModel.FilteredListArray;
                TaskAdapter._list = filteredItems.ToList();
                if (filteredItems.Count == 0)
                {
                    ListRecycler.Visibility = ViewStates.Gone;
                    NoResults.Visibility = ViewStates.Visible;
                }
                else
                {
                    ListRecycler.Visibility = ViewStates.Visible;
                    NoResults.Visibility = ViewStates.Gone;
                }
                TaskAdapter.NotifyDataSetChanged();
            });

        }

        /// <summary>
        /// Request 10 re-filters by the current non-blank search text and closes the recent
        /// searches panel. Request 101, from OpenAuditDetails, reloads all tasks. Any exception
        /// here is caught and ignored.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [Android.Runtime.GeneratedEnum] Result resultCode, Intent data)
        {
            try
            {
                switch (requestCode)
                {
                    case 10:
                        base.OnActivityResult(requestCode,resultCode,data);
                        var SearchedText = SearchText.Text.Trim();
                        if (SearchedText.Length > 0){
                        ViewModel.FilterSearchResults(SearchedText,TaskAdapter.NotifyDataSetChanged);
                        RemoveSearchFragment();
                        }
                        break;
                    case 101:
                        LoadTaskData();
                        break;
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Handles the keyboard's action key for the search box. The Search action hides the
        /// keyboard, taking the window token from the activity's currently focused view.
        /// </summary>
        public class SearchAction : Java.Lang.Object, global::Android.Widget.TextView.IOnEditorActionListener
        {
            TaskActivity taskActivity;


            public SearchAction(TaskActivity taskActivity)
            {
                this.taskActivity = taskActivity;
            }

            public void DisposeObject(){
                this.Dispose();
            }

            /// <summary>
            /// Returning true marks the action as handled, so the system does not apply its default
            /// behaviour.
            /// </summary>
            public bool OnEditorAction(TextView v, [global::Android.Runtime.GeneratedEnum] ImeAction actionId, KeyEvent e)
            {

                if (actionId == ImeAction.Search)
                {
                    try
                    {
                        InputMethodManager imm = (InputMethodManager)taskActivity.GetSystemService(Activity.InputMethodService);
                        imm.HideSoftInputFromWindow(taskActivity.CurrentFocus.WindowToken, HideSoftInputFlags.NotAlways);
                    }catch(Exception){}
                    return true;
                }
                return true;
            }
        }
    }
}
