/*
 * Shows a scrollable, paged list of one of three record kinds and lets the user filter, sort,
 * search, create, delete and sync those records. The kind comes from the "Title" intent extra:
 * "Mobile:AllActions", "Mobile:AllFindings", or anything else for GUID-keyed findings. Initialize
 * resets that kind's saved filter, pins the card option and wires the UI. LoadAuditList then
 * fetches the first page through the static auditListViewModel and builds an adapter whose row
 * holders send taps to SelectedAudit, BottomBar and MoreImageClick. When a downloaded record is
 * tapped while online, CheckOptionsConditions compares local and server timestamps, and the result
 * either opens the record directly or shows a sync bottom sheet. The StatusCode of the option
 * chosen in that sheet drives the Apply*Filter handlers. The fields internalId, internaGUId,
 * bsiinternalId, TappedAuditId and filtersSectionList1 carry the tapped record from the tap to
 * those later sheet and network callbacks.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using SYDALIX.Controller.Audit;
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
using static AlteRix.AuditListViewModel;

namespace SYDALIX.Controller.ActionFindings
{
    /// <summary>
    /// Locked to portrait. The implemented interfaces let network and popup view models call back
    /// into this activity (HideLoadingIndicator, ShowErrorResponse, SaveFindingsDetail,
    /// ShowActionView and others), so those calls can arrive after a tap handler has already
    /// returned.
    /// </summary>
    [Activity(Label = "ActionsListActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ActionsListActivity : AuditTaskViewActivity, FindingsActionChooseModel, FindingsSaveInterface, PreviewViewModelPopUpDelegate
    {
        /// <summary>
        /// Key of the record last tapped or synced, as a string: the integer internal id for
        /// actions and findings, or the GUID for GUID-keyed findings. The navigation calls in the
        /// short-form and sync callbacks open whatever this holds, so it must be set before those
        /// flows start.
        /// </summary>
        public string TappedAuditId;
        /// <summary>
        /// Set to true when the choose-option sheet is presented through
        /// PresentChooseOptionViewController. While it is true, the completion in
        /// SaveFindingsActionsOnly does not navigate to the record.
        /// </summary>
        private bool IsVisibleSyncPopup;
        /// <summary>
        /// The single section behind the sync sheet that is currently open. getres, DoneEnable and
        /// SelectedUpdateToWeb read and write the IsSelected flags on these FilterOption objects.
        /// Those objects are the same ones handed to the sheet's adapter, so a radio tap and the
        /// later Continue both see one selection.
        /// </summary>
        private FiltersSectionList filtersSectionList1;
        private const string NORLANIAFindingsRecordType = "NORLANIA Findings";
        /// <summary>
        /// Guard used by menuSetup so that only one delete or cannot-delete dialog is shown at a
        /// time. It is cleared by the dialog callbacks, by ShowDownloadAlert's OK button and by any
        /// connectivity change.
        /// </summary>
        private bool PopVisible;
        private string recordtype;
        /// <summary>
        /// Last connectivity state this screen acted on. OnResume compares it with the live state
        /// to replay changes that happened while the handler was detached in OnStop.
        /// </summary>
        private bool isconnected = true;
        /// <summary>
        /// Raw "Title" extra. "Mobile:AllActions" and "Mobile:AllFindings" select those lists and
        /// any other value selects GUID-keyed findings. Equals is called on it throughout, so it
        /// must be non-null before Initialize's branches, LoadAuditList, RefreshRedDot or
        /// OnBackPressed run.
        /// </summary>
        private string ActionOrFindings;
        private RecordFilterTabViewModel viewModel;
        private AuditBottomSheetFilterFragment<FiltersSectionList, FilterItemViewHolder> filterDialogFragment;
        private BottomSheetFragment<FilterOption, SortItemViewHolder> sortDialogFragment;
        private XamarinRecyclerViewOnScrollListener onScrollListener;
        private ProgressBar RecyclerprogressBar;
        /// <summary>
        /// Time of the last accepted bottom-bar tap, in milliseconds: DateTime ticks are 100 ns, so
        /// Ticks / 10000 gives ms. It starts at construction time, so a bottom-bar tap within
        /// CLICK_TIME_INTERVAL of creation is ignored.
        /// </summary>
        private long mLastClickTime = DateTime.Now.Ticks / 10000;
        /// <summary>
        /// Debounce window in milliseconds for BottomBar. With taps at 1000, 1200 and 1350 ms, the
        /// second is dropped (200 &lt; 300) and the third is accepted (350 ≥ 300 measured from the
        /// last accepted tap).
        /// </summary>
        public long CLICK_TIME_INTERVAL = 300;
        private BottomSheetFragment<FilterOption, ListAdapterViewHolder> DialogFragment1;
        public string CardType = "";

        private FilterTabViewModel tabViewModel;
        /// <summary>
        /// Static, so every instance of this activity shares one list view model. Initialize
        /// replaces it on each creation, and static consumers see the newest screen's model.
        /// </summary>
        public static ActionFindingsListViewModel auditListViewModel;

        /// <summary>
        /// Recreated on every first-page load (LoadAuditList or the offline reload). Later pages
        /// only call replaceAll on it, so it must already exist before scroll paging, search cancel
        /// or filter callbacks touch it.
        /// </summary>
        private ListAdapter<RecordListModel, AuditListViewHolder> listAdapter;

        public ActionFindingsViewModel ViewModel;
        public AuditOverviewViewModel ViewModel1;
        /// <summary>
        /// Used for its OverViewLayoutType, which tells ApplySelectedFilterList1 whether to fetch
        /// an action or a finding create form, and for those form fetches.
        /// </summary>
        public ActionFindingsOverViewModel ViewModel2;
        /// <summary>
        /// Integer id of the action or finding being synced. CheckOptionsConditions,
        /// GetRecordViewModel, CallSaveRecord and the Apply*Filter handlers all read this field, so
        /// SelectedAudit or ShowOptions* must set it first.
        /// </summary>
        private int internalId;
        /// <summary>
        /// Row index whose overflow menu is open. Popupmenu_MenuItemClick passes it to menuSetup
        /// once the Remove item is chosen.
        /// </summary>
        private int ItemPosition;
        /// <summary>
        /// GUID of the GUID-keyed finding tapped while online. The download branches of the sync
        /// handlers use it when RecordListType is GUID-keyed findings.
        /// </summary>
        private string internaGUId = "";
        /// <summary>
        /// Key handed to ShowOptions. ApplyMobileUpdatesFilterforNorlaniaFinding downloads or opens
        /// this record.
        /// </summary>
        private string bsiinternalId = "";
        /// <summary>
        /// "displayName" extra, written into the title bar each time a list is loaded.
        /// </summary>
        private string displayTitle = "";

        /// <summary>
        /// The sync-choice bottom sheet. It is rebuilt every time it is shown, and its ApplyChanges
        /// handler is replaced to match the kind of sheet.
        /// </summary>
        protected BottomSheetFragment<FilterOption, SortItemViewHolder> UpdatetoWebDialogFragment;

        /// <summary>
        /// Options of the last "Cards" filter model handled in Initialize, kept after the card
        /// option has been pinned.
        /// </summary>
        public List<FlatListoptions> data = new List<FlatListoptions>();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Initialize has to run before LoadAuditList, because loading reads ActionOrFindings,
            // ViewModel2, displayTitle and auditListViewModel, which Initialize sets. The
            // connectivity handler is attached last, so a change cannot trigger a reload before
            // the first load has started.
            base.OnCreate(savedInstanceState);

            try
            {
                this.Initialize();
                this.LoadAuditList();
                CrossConnectivity.Current.ConnectivityChanged += Current_ConnectivityChanged;
            }
            catch (Exception)
            {
            }
        }

        protected override void OnDestroy()
        {
            // Detaching with a new delegate built from the same instance method works because .NET
            // delegate equality compares target and method.
            base.OnDestroy();
            CrossConnectivity.Current.ConnectivityChanged -= new ConnectivityChangedEventHandler(this.Current_ConnectivityChanged);
        }

        protected override void OnResume()
        {
            // Removing the handler before adding it leaves exactly one subscription, whether or
            // not OnCreate or an earlier resume already attached one.
            base.OnResume();
            CrossConnectivity.Current.ConnectivityChanged -= new ConnectivityChangedEventHandler(this.Current_ConnectivityChanged);
            CrossConnectivity.Current.ConnectivityChanged += new ConnectivityChangedEventHandler(this.Current_ConnectivityChanged);
            // Replays any connectivity change missed while stopped. For example, if the device
            // went offline in the background, IsConnected is false while isconnected is still
            // true, so the handler runs with IsConnected false and switches to the offline reload.
            if (CrossConnectivity.Current.IsConnected && !isconnected)
            {
                ConnectivityChangedEventArgs args = new ConnectivityChangedEventArgs();
                args.IsConnected = true;
                Current_ConnectivityChanged(null, args);
            }
            else if (!CrossConnectivity.Current.IsConnected && isconnected)
            {
                ConnectivityChangedEventArgs args = new ConnectivityChangedEventArgs();
                args.IsConnected = false;
                Current_ConnectivityChanged(null, args);
            }

        }

        protected override void OnStop()
        {
            base.OnStop();
            // Detached while the screen is not visible, so connectivity events cannot reload a
            // hidden list. OnResume reattaches the handler and catches up.
            CrossConnectivity.Current.ConnectivityChanged -= new ConnectivityChangedEventHandler(this.Current_ConnectivityChanged);
        }

        public override Android.Views.View OnCreateView(string name, Android.Content.Context context, Android.Util.IAttributeSet attrs)
        {
            return base.OnCreateView(name, context, attrs);
        }


        /// <summary>
        /// Called by the plugin event, or directly from OnResume with a null sender. Offline, it
        /// reloads the first page with the applied options and refetches the current kind's list,
        /// without resetting the paging counters or showing the full loading state. Online, it
        /// defers to LoadAuditList, which does the full reset.
        /// </summary>
        private void Current_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {

            try
            {

                // Cleared so that menuSetup is not left blocked by a dialog flag set before the
                // connectivity change.
                if (PopVisible)
                {

                    PopVisible = false;
                }
                // Any open row menu is dismissed because the list under it is about to be rebuilt.
                if (menuHelper != null && menuHelper.IsShowing)
                {
                    menuHelper.Dismiss();
                }
                if (!e.IsConnected)
                {
                    isconnected = false;
                    // Marks the state as offline first, so a later OnResume compares against it,
                    // then asks the view model to reload page one with the current filter and sort
                    // options before the kind-specific fetch below.
                    auditListViewModel.ReloadFirstPageWithAppliedOptions();

                    if (ActionOrFindings.Equals("Mobile:AllActions"))
                    {
                        TitleTextView.Text = displayTitle;
                        ViewModel2.OverViewLayoutType = OverviewTypes.Actions;
                        // The callback gets a null errorList on success, and only then is the
                        // adapter rebuilt. On failure, the errors are joined by
                        // ExtractErrorMessage into one alert.
                        auditListViewModel.GetActionsList((List<string> errorList) =>
                        {
                            HideLoading();
                            IsLoading = false;
                            if (errorList == null)
                            {

                                // Search typing is enabled only once data has arrived; Initialize
                                // sets InputType to Null.
                                SearchText.InputType = Android.Text.InputTypes.ClassText;

                                // The binder looks up each row's cell view model by
                                // holder.AdapterPosition, not by the bound item, so the view
                                // model's cell list must stay in step with
                                // FilteredRecordModelArray.
                                listAdapter = new ListAdapter<RecordListModel, AuditListViewHolder>(auditListViewModel.FilteredRecordModelArray, (audit, holder) =>
                                {

                                    var cellViewModel = auditListViewModel.AuditListCellViewModel(holder.AdapterPosition);
                                    holder.DownloadAudit = DownloadAudit;
                                    holder.MoreClick += MoreImageClick;
                                    holder.BottomItemSelected = BottomBar;
                                    holder.SetAudit(cellViewModel as AuditListCellViewModel, holder.AdapterPosition, true, "Action");

                                }, Resource.Layout.RecordListItem, this.SelectedAudit);

                                ListRecycler.SetAdapter(listAdapter);

                            }
                            else
                            {
                                CommonFunctionality.alertDialogShow(this, "", CommonFunctionality.ExtractErrorMessage(errorList), null, null, true, null, null);
                            }

                        });


                    }
                    else
                    {
                        // Both finding kinds use the Findings overview type, so the create-record
                        // chooser fetches finding forms for either of them.
                        ViewModel2.OverViewLayoutType = OverviewTypes.Findings;
                        if (ActionOrFindings.Equals("Mobile:AllFindings"))
                        {
                            TitleTextView.Text = displayTitle;
                            auditListViewModel.GetFindingsList((List<string> errorList) =>
                            {
                                HideLoading();
                                IsLoading = false;
                                if (errorList == null)
                                {

                                    SearchText.InputType = Android.Text.InputTypes.ClassText;

                                    listAdapter = new ListAdapter<RecordListModel, AuditListViewHolder>(auditListViewModel.FilteredRecordModelArray, (audit, holder) =>
                                    {

                                        var cellViewModel = auditListViewModel.AuditListCellViewModel(holder.AdapterPosition);
                                        holder.DownloadAudit = DownloadAudit;
                                        holder.BottomItemSelected = BottomBar;
                                        holder.MoreClick += MoreImageClick;

                                        holder.SetAudit(cellViewModel as AuditListCellViewModel, holder.AdapterPosition, true, "Findings");

                                    }, Resource.Layout.RecordListItem, this.SelectedAudit);

                                    ListRecycler.SetAdapter(listAdapter);
                                }
                                else
                                {
                                    CommonFunctionality.alertDialogShow(this, "", CommonFunctionality.ExtractErrorMessage(errorList), null, null, true, null, null);
                                }
                            });
                        }
                        else
                        {
                            TitleTextView.Text = displayTitle;
                            // RecordListType is set again before the fetch, so the view model
                            // queries the GUID-keyed findings endpoint, whatever an earlier step
                            // left there.
                            auditListViewModel.RecordListType = FilterTypes.NORLANIAFindings;
                            auditListViewModel.GetNORLANIAFindingsList((List<string> errorList) =>
                            {
                                HideLoading();
                                IsLoading = false;
                                if (errorList == null)
                                {
                                    SearchText.InputType = InputTypes.ClassText;

                                    listAdapter = new ListAdapter<RecordListModel, AuditListViewHolder>(auditListViewModel.FilteredRecordModelArray, (audit, holder) =>
                                    {

                                        var cellViewModel = auditListViewModel.AuditListCellViewModel(holder.AdapterPosition);
                                        // GUID-keyed rows get the string-keyed download delegate
                                        // instead of DownloadAudit, because these records are
                                        // identified by InternalGUID rather than an integer id.
                                        // They also pass false and the record-type constant to
                                        // SetAudit.
                                        holder.DownloadNORLANIAFinding = DownloadNORLANIAFinding;
                                        holder.MoreClick += MoreImageClick;
                                        holder.BottomItemSelected = BottomBar;
                                        holder.SetAudit(cellViewModel as AuditListCellViewModel, holder.AdapterPosition, false, NORLANIAFindingsRecordType);

                                    }, Resource.Layout.RecordListItem, this.SelectedAudit);


                                    ListRecycler.SetAdapter(listAdapter);
                                }
                                else
                                {
                                    CommonFunctionality.alertDialogShow(this, "", CommonFunctionality.ExtractErrorMessage(errorList), null, null, true, null, null);
                                }
                            });
                        }
                    }



                }
                else
                {

                    // Going back online does the full reset through LoadAuditList: page counters
                    // go back to 1, the arrays are cleared, and a fresh fetch is made.
                    isconnected = true;
                    this.LoadAuditList();
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Reads the intent extras and builds a new list view model with its callbacks. It clears
        /// and re-seeds the saved filter of the current kind with the card option, refreshes the
        /// filter and sort icons, and wires search, filter, sort, add and scroll-paging events. It
        /// must run before LoadAuditList.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // The add button starts visible. The GUID-keyed branch below hides it again, so only
            // actions and findings can be created from here.
            addimg.Visibility = ViewStates.Visible;
            displayTitle = this.Intent.GetStringExtra("displayName");
            ActionOrFindings = this.Intent.GetStringExtra("Title");
            CardType = this.Intent.GetStringExtra("cardType");


            // These callbacks let the view model drive the activity: record navigation
            // (GoToRecordDetails), toggling the empty-list message, and LoadMore.
            auditListViewModel = new ActionFindingsListViewModel();
            auditListViewModel.GoToRecordDetailPage = GoToRecordDetails;
            auditListViewModel.ShouldShowEmptyListMessage = ShouldShowEmptyListMessage;
            auditListViewModel.CardType = CardType;
            auditListViewModel.RequestLoadMore = LoadMore;
            auditListViewModel.RecordListType = recordtype;
            // Each of the three branches follows the same steps with its own tags. It clears the
            // saved filter, sets both record-type fields, and builds the filter tab view model
            // from the filter tag, field keys and header-card tag. It then pins the card option
            // and saves.
            if (this.ActionOrFindings.Equals("Mobile:AllActions"))
            {
                // Clearing the stored filter means every entry to the screen starts with no
                // filters carried over from an earlier visit. Only the card option is re-applied
                // below.
                SavedFilter filtersavedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.ActionFilterTag));
                if (filtersavedData != null)
                {
                    filtersavedData.ClearFilters();
                }
                // Blocks the calling thread for 100 ms between clearing the stored filter and
                // building the filter view model that reads the same store.
                System.Threading.Thread.Sleep(100);

                auditListViewModel.RecordListType = FilterTypes.Actions;
                recordtype = FilterTypes.Actions;
                viewModel = new RecordFilterTabViewModel(SharedAppManager.Instance.GetDatabaseTag(Constants.ActionFilterTag), new List<string> { "State", "RecordType", "OrganisationalScopeLocations", "Title" },
                                                                        SharedAppManager.Instance.GetDatabaseTag(Constants.ActionHeaderCardTag));

                // Inside the "Cards" filter model, its value is set to CardType and every checked
                // option is unchecked and dropped from SelectedOptions. Then the option whose Key
                // equals CardType is checked and added. For example, with options A (checked) and
                // B and CardType "B", A ends unchecked and B ends checked. If no Key matches, no
                // card stays selected.
                foreach (RecordFilterModel filtermodel in viewModel.DataSource)
                {
                    if (filtermodel.Type == "Cards")
                    {

                        RealmManager.Update(() => { filtermodel.value = CardType; });
                        data = filtermodel.Options;
                        foreach (FlatListoptions s in data)
                        {
                            if (s.IsChecked == true)
                            {
                                RunOnUiThread(() => { RealmManager.Update(() => { s.IsChecked = false; }); });
                                filtermodel.SelectedOptions.Remove(s);
                            }
                        }
                        FlatListoptions d = data.Find(x => x.Key == CardType);
                        if (d != null)
                        {
                            filtermodel.SelectedOptions.Add(d);
                            RunOnUiThread(() => { RealmManager.Update(() => { d.IsChecked = true; }); });
                        }
                    }
                }
                // Writes the adjusted selections back into the saved filter, which RefreshRedDot
                // and the list fetch then read.
                viewModel.SaveOptionsToSavedFilter();


            }
            else if (this.ActionOrFindings.Equals("Mobile:AllFindings"))
            {
                SavedFilter filtersavedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.FindingFilterTag));
                if (filtersavedData != null)
                {
                    filtersavedData.ClearFilters();
                }
                System.Threading.Thread.Sleep(100);

                auditListViewModel.RecordListType = FilterTypes.Findings;
                recordtype = FilterTypes.Findings;
                viewModel = new RecordFilterTabViewModel(SharedAppManager.Instance.GetDatabaseTag(Constants.FindingFilterTag), new List<string> { "State", "RecordType", "OrganisationalScopeLocations", "Title" },
                                                                        SharedAppManager.Instance.GetDatabaseTag(Constants.FindingsHeaderCardTag));



                foreach (RecordFilterModel filtermodel in viewModel.DataSource)
                {
                    if (filtermodel.Type == "Cards")
                    {

                        RealmManager.Update(() => { filtermodel.value = CardType; });
                        data = filtermodel.Options;
                        foreach (FlatListoptions s in data)
                        {
                            if (s.IsChecked == true)
                            {
                                RunOnUiThread(() => { RealmManager.Update(() => { s.IsChecked = false; }); });
                                filtermodel.SelectedOptions.Remove(s);
                            }
                        }
                        FlatListoptions d = data.Find(x => x.Key == CardType);
                        if (d != null)
                        {
                            filtermodel.SelectedOptions.Add(d);
                            RunOnUiThread(() => { RealmManager.Update(() => { d.IsChecked = true; }); });
                        }
                    }
                }
                viewModel.SaveOptionsToSavedFilter();
            }
            else
            {
                SavedFilter filtersavedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.NORLANIAFindingFilterTag));
                if (filtersavedData != null)
                {
                    filtersavedData.ClearFilters();
                }
                System.Threading.Thread.Sleep(100);

                auditListViewModel.RecordListType = FilterTypes.NORLANIAFindings;
                recordtype = FilterTypes.NORLANIAFindings;
                addimg.Visibility = ViewStates.Gone;
                viewModel = new RecordFilterTabViewModel(SharedAppManager.Instance.GetDatabaseTag(Constants.NORLANIAFindingFilterTag), new List<string> { "CapStatus", "RecordType", "OrganisationalScopeLocations", "InternalGUID" },
                                                                        SharedAppManager.Instance.GetDatabaseTag(Constants.NORLANIAFindingsHeaderCardTag));


                foreach (RecordFilterModel filtermodel in viewModel.DataSource)
                {
                    if (filtermodel.Type == "Cards")
                    {

                        RealmManager.Update(() => { filtermodel.value = CardType; });
                        data = filtermodel.Options;
                        foreach (FlatListoptions s in data)
                        {
                            if (s.IsChecked == true)
                            {
                                RunOnUiThread(() => { RealmManager.Update(() => { s.IsChecked = false; }); });
                                filtermodel.SelectedOptions.Remove(s);
                            }
                        }
                        FlatListoptions d = data.Find(x => x.Key == CardType);
                        if (d != null)
                        {
                            filtermodel.SelectedOptions.Add(d);
                            RunOnUiThread(() => { RealmManager.Update(() => { d.IsChecked = true; }); });
                        }
                    }
                }

                viewModel.SaveOptionsToSavedFilter();
            }

            // Runs after SaveOptionsToSavedFilter, so the filter icon turns red when a card was
            // pinned.
            RefreshRedDot();

            SearchText.Focusable = true;

            ViewModel1 = new AuditOverviewViewModel();
            ViewModel2 = new ActionFindingsOverViewModel();

            if (FilterLayout != null)
            {
                FilterLayout.Click += Filter_Click;
            }
            if (SortLayout != null)
            {
                SortLayout.Click += SortButton_Click;
            }
            CancelSearch.Click += Cancelbtn_Click;
            // Typing is blocked until the first successful load switches InputType to ClassText.
            SearchText.InputType = Android.Text.InputTypes.Null;
            SearchText.FocusChange += SearchText_FocusChange;
            SearchText.AfterTextChanged += SearchText_TextChanged;

            ListRecycler.HasFixedSize = true;

            addimg.Click += Addimg_Click;

            RecyclerprogressBar = (ProgressBar)FindViewById(Resource.Id.ProgressBarAuditList);

            // Paging fires only when the view model reports more pages and no load is in flight.
            // IsLoading is static and is set by both LoadAuditList and loadNextPage. The progress
            // bar shown here is hidden in loadNextPage's callbacks.
            onScrollListener = new XamarinRecyclerViewOnScrollListener(ListLayoutManager);
            onScrollListener.LoadMoreEvent += (object sender, EventArgs e) => {
                if (!(auditListViewModel.GetALLpagesLoadedOrNot()) && !(IsLoading))
                {
                    RecyclerprogressBar.Visibility = ViewStates.Visible;
                    this.loadNextPage();
                }

            };
            ListRecycler.AddOnScrollListener(onScrollListener);


            searchimg.Click += Searchimg_Click;


            SearchText.Hint = DisplayStrings.Search.Placeholder.Localised();
            CancelSearch.Text = DisplayStrings.Common.Cancel.Localised();
            this.NoResults.Text = DisplayStrings.Common.NoRecords.Localised();
        }

        /// <summary>
        /// Stores CardType on the saved filter found under the tag from GetFilterTag, inside a
        /// Realm write. The parameter hides the field of the same name. Nothing happens when no
        /// saved filter exists.
        /// </summary>
        public override void SaveCards(string CardType)
        {
            SavedFilter auditFilter = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(auditListViewModel.GetFilterTag()));
            if (auditFilter != null)
            {
                RealmManager.Update(() =>
                {
                    auditFilter.Card = CardType;
                });

            }
        }

        /// <summary>
        /// Clears the saved filter found under the current list's filter tag. Nothing happens when
        /// none is stored.
        /// </summary>
        public override void ClearFilters()
        {

            SavedFilter filtersavedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(auditListViewModel.GetFilterTag()));
            if (filtersavedData != null)
                filtersavedData.ClearFilters();
        }


        /// <summary>
        /// Sets the filter icon red when the kind's saved filter has any Filter entry or a
        /// non-empty Card. For actions and findings, the sort icon shows Asc or Dsc only when the
        /// first sort entry has a direction and its alias is not "LastUpdatedDate". The actions and
        /// findings branches dereference the saved filter without a null check, so it must exist
        /// for those tags.
        /// </summary>
        public void RefreshRedDot()
        {
            if (ActionOrFindings.Equals("Mobile:AllActions"))
            {
                var filter = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.ActionFilterTag));
                // Direction and alias come from the first sort entry. filterorder is null and
                // orderby is empty when no sort is saved, which sends the code to the neutral
                // icon.
                var filterorder = filter.Sort.Count > 0 ? filter.Sort[0].sorting : null;
                var orderby = filter.Sort.Count > 0 ? filter.Sort[0].alias : "";
                recordtype = FilterTypes.Actions;

                SavedFilter filtersavedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.ActionFilterTag));
                if (filtersavedData.Filter.Count > 0 || !string.IsNullOrEmpty(filtersavedData.Card))
                {
                    FilterImage.SetImageResource(Resource.Drawable.Icon_filter_red);
                }
                else
                {
                    FilterImage.SetImageResource(Resource.Drawable.Icon_Filter_Selected);
                }
                // With Sort[0] = {alias "Title", sorting "Asc"}, the Asc icon is shown. With
                // {alias "LastUpdatedDate", sorting "Desc"}, the neutral selected icon is shown.
                // Any non-"Asc" direction shows Dsc.
                if (filtersavedData.Sort.Count > 0 && !string.IsNullOrEmpty(filterorder) && !orderby.Equals("LastUpdatedDate"))
                {
                    if (filtersavedData.Sort[0].sorting == "Asc")
                    {
                        SortImage.SetImageResource(Resource.Drawable.Icon_Sort_Asc);
                    }
                    else
                    {
                        SortImage.SetImageResource(Resource.Drawable.Icon_Sort_Dsc);
                    }
                }
                else
                {
                    SortImage.SetImageResource(Resource.Drawable.Icon_Sort_Selected);
                }
            }
            else if (ActionOrFindings.Equals("Mobile:AllFindings"))
            {
                recordtype = FilterTypes.Findings;

                var filter = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.FindingFilterTag));
                var filterorder = filter.Sort.Count > 0 ? filter.Sort[0].sorting : null;
                var orderby = filter.Sort.Count > 0 ? filter.Sort[0].alias : "";


                SavedFilter filtersavedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.FindingFilterTag));
                if (filtersavedData.Filter.Count > 0 || !string.IsNullOrEmpty(filtersavedData.Card))
                {
                    FilterImage.SetImageResource(Resource.Drawable.Icon_filter_red);
                }
                else
                {
                    FilterImage.SetImageResource(Resource.Drawable.Icon_Filter_Selected);
                }
                if (filtersavedData.Sort.Count > 0 && !string.IsNullOrEmpty(filterorder) && !orderby.Equals("LastUpdatedDate"))
                {
                    if (filtersavedData.Sort[0].sorting == "Asc")
                    {
                        SortImage.SetImageResource(Resource.Drawable.Icon_Sort_Asc);
                    }
                    else
                    {
                        SortImage.SetImageResource(Resource.Drawable.Icon_Sort_Dsc);
                    }
                }
            }
            else
            {

                recordtype = FilterTypes.NORLANIAFindings;

                SavedFilter filtersavedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.NORLANIAFindingFilterTag));
                // Null-conditional form: a missing saved filter or list makes the lifted
                // comparison false, so a missing record gives the plain icon instead of throwing.
                if (filtersavedData?.Filter?.Count > 0 || !string.IsNullOrEmpty(filtersavedData?.Card))
                {
                    FilterImage.SetImageResource(Resource.Drawable.Icon_filter_red);
                }
                else
                {
                    FilterImage.SetImageResource(Resource.Drawable.Icon_Filter_Selected);
                }
                // Unlike the other kinds, there is no alias check here, so any saved sort entry
                // shows a direction icon.
                if (filtersavedData?.Sort?.Count > 0)
                {
                    if (filtersavedData.Sort[0].sorting == "Asc")
                    {
                        SortImage.SetImageResource(Resource.Drawable.Icon_Sort_Asc);
                    }
                    else
                    {
                        SortImage.SetImageResource(Resource.Drawable.Icon_Sort_Dsc);
                    }
                }

            }
        }

        /// <summary>
        /// Switches from the title bar to the search bar, and hides the sort/filter strip, only
        /// once the list array exists.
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
        /// Callback from the view model. When the search bar is open, both arrays are emptied
        /// first, so the reload below does not mix old search rows with the fresh first page. The
        /// bool argument is not read.
        /// </summary>
        void LoadMore(bool obj)
        {
            if (SearchBarView.Visibility == ViewStates.Visible)
            {
                auditListViewModel.FilteredRecordModelArray.Clear();
                auditListViewModel.RecordModelDisplayArray.Clear();
            }
            this.LoadAuditList();
        }

        private void SearchText_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
        }

        private void Addimg_Click(object sender, EventArgs e)
        {
            // Opens the record-type chooser for creating a record, once a list has loaded.
            if (auditListViewModel.FilteredRecordModelArray != null)
            {
                OpenOptions();
            }
        }

        /// <summary>
        /// Shows the recent-search fragment over statusContainer only when the search box is blank
        /// and there is at least one stored search. Otherwise the fragment is removed. The fragment
        /// instance is created once and reused.
        /// </summary>
        private void ShowRecentSearch()
        {
            if (SearchText.Text.Trim().Length == 0 && auditListViewModel.RecentSearchViewModelObj.RowCount > 0)
            {
                if (RecentSearchFragment == null)
                {
                    RecentSearchFragment = SYDALIX.Controller.TaskList.RecentSearchFragment.NewInstance(auditListViewModel.RecentSearchViewModelObj, ShowResultForRecentSearchTap);
                }

                this.SupportFragmentManager.BeginTransaction().Add(Resource.Id.statusContainer, RecentSearchFragment).Commit();
            }
            else
            {
                RemoveSearchFragment();
            }
        }

        /// <summary>
        /// Row tap in the sort sheet. "Desc" becomes "Asc", and any other value, including "Asc" or
        /// "None", becomes "Desc". It then marks that row checked in section 0 of filterViewModel
        /// and redraws the sheet.
        /// </summary>
        private void SelectedFilter(FilterOption SectionList, ListAdapterClickEventArgs args)
        {
            if (SectionList.OrderType == "Desc")
                SectionList.OrderType = "Asc";
            else
                SectionList.OrderType = "Desc";
            this.filterViewModel.UpdateCheckedState(0, args.Position);

            this.sortDialogFragment.Adapter.NotifyDataSetChanged();
        }
        /// <summary>
        /// The detail view model is passed through the static AuditDetailsActivity.ViewModel.
        /// Request code 101 makes OnActivityResult reload the list when the screen returns Ok.
        /// </summary>
        private void GoToAuditDetails(AuditDetailViewModel viewModel)
        {
            RunOnUiThread(() => { HideLoading(); });
            AuditDetailsActivity.ViewModel = null;
            AuditDetailsActivity.ViewModel = viewModel;
            var intent = new Intent(this, typeof(AuditDetailsActivity));
            this.StartActivityForResult(intent, 101);
        }
        /// <summary>
        /// Sync sheet for a GUID-keyed finding: "Download from remote" has StatusCode 1 and "Open
        /// local" has StatusCode 2. The last two arguments route Continue to
        /// ApplyMobileUpdatesFilterforNorlaniaFinding, which reads bsiinternalId.
        /// </summary>
        private void ShowOptions(string title, string minternalId)
        {
            bsiinternalId = minternalId;
            FilterOption localFinding = new FilterOption(DisplayStrings.OfflineSync.OpenLocal.Localised(), 2, "", "");
            FilterOption remoteFinding = new FilterOption(DisplayStrings.OfflineSync.DownloadFromRemote.Localised(), 1, "", "");
            List<FilterOption> Filters = new List<FilterOption>() { remoteFinding, localFinding };
            filtersSectionList1 = new FiltersSectionList();
            filtersSectionList1.Filters = new List<FilterOption>() { remoteFinding, localFinding };
            List<FiltersSectionList> Filtersection = new List<FiltersSectionList>();
            Filtersection.Add(filtersSectionList1);

            showSyncBottomSheet(Filtersection, title, Filters, true, true);


        }
        /// <summary>
        /// Main row-tap handler. A downloaded record opened while online is checked against the
        /// server before opening, a downloaded record opened offline opens from local storage, and
        /// a record that is not downloaded is downloaded and then opened. A non-blank search is
        /// saved to recent searches first.
        /// </summary>
        private void SelectedAudit(object sender, ListAdapterClickEventArgs args)
        {
            if (SearchText.Text.Trim() != "")
            {
                auditListViewModel.RecentSearchViewModelObj.SaveToRecentSearch(SearchText.Text);
            }
            var cellViewModel = auditListViewModel.AuditListCellViewModel(args.Position);
            // Taps are ignored while the row's download is running, so a second download cannot
            // start.
            if (cellViewModel.IsAuditDownloadInProgress)
            {
                return;
            }
            if (cellViewModel.IsAuditDownloaded)
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    // GUID-keyed findings skip the timestamp check. The user is asked directly
                    // whether to download again or open the local copy.
                    if (auditListViewModel.IsNORLANIAFindings())
                    {
                        internaGUId = auditListViewModel.RecordTapped(args.Position).Item3;
                        ShowOptions(DisplayStrings.OfflineSync.RemoteChooseOption.Localised(), internaGUId);
                        TappedAuditId = internaGUId;
                        return;

                    }
                    RunOnUiThread(() => { ShowLoading(); });
                    // Item1 of RecordTapped is the integer id. Stored in both internalId and
                    // TappedAuditId because the sync handlers and navigation callbacks read those
                    // fields later.
                    internalId = auditListViewModel.RecordTapped(args.Position).Item1;
                    TappedAuditId = internalId.ToString() ?? "";
                    auditListViewModel.GetRecordLastUpdateDetails(internalId.ToString(), null, (success, errorList, errorModel) =>
                    {
                        RunOnUiThread(() => { HideLoading(); });
                        if (errorList == null)
                        {
                            // The result sign picks the path. Zero opens the record, and findings
                            // are saved first through SaveFindingsActionsOnly, which navigates
                            // when done. Negative offers the local-change options and positive
                            // offers the remote-change options, except that findings are saved
                            // with SaveFindingForm in both cases. CheckOptionsConditions returns
                            // -1 on any lookup failure, which lands in the local-change branch.
                            var result = CheckOptionsConditions();

                            if (result == 0)
                            {
                                if (auditListViewModel.RecordListType == FilterTypes.Findings)
                                {
                                    SaveFindingsActionsOnly(internalId.ToString());


                                }
                                else
                                {
                                    auditListViewModel.NavigateToRecordDetailPage(internalId.ToString(), false);
                                }
                                return;
                            }
                            else if (result < 0)
                            {
                                if (auditListViewModel.RecordListType == FilterTypes.Findings)
                                {
                                    SaveFindingForm(TappedAuditId);
                                    return;
                                }

                                auditListViewModel.GetChooseActionViewModel();
                                auditListViewModel.UpdateChooseActiontitle(DisplayStrings.OfflineSync.LocalChooseOption.Localised());
                                ShowOptionsMobileUpdates(DisplayStrings.OfflineSync.LocalChooseOption.Localised(), internalId, false);
                                return;
                            }
                            else if (result > 0)
                            {
                                if (auditListViewModel.RecordListType == FilterTypes.Findings)
                                {
                                    SaveFindingForm(TappedAuditId);
                                    return;
                                }
                                auditListViewModel.GetChooseActionViewModel();
                                ((AuditListViewModel)auditListViewModel).UpdateChooseActiontitle(DisplayStrings.OfflineSync.RemoteChooseOption.Localised());
                                ShowOptionsWebUpdates(DisplayStrings.OfflineSync.RemoteChooseOption.Localised(), internalId, false);
                                return;
                            }
                        }
                        else
                        {
                            // A no-content error shows the response. On dismiss, the findings
                            // saved filter's Card is cleared, the record is dropped from the
                            // download list, and the list reloads.
                            if (errorModel != null && errorModel.IsNoContentError())
                            {
                                BaseActivity.BaseActivity.ShowResponseWithoutTitle(this, errorModel, true, () =>
                                {
                                    SavedFilter findingFilterSavedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.FindingFilterTag));
                                    if (findingFilterSavedData != null)
                                    {
                                        RealmManager.Update(() =>
                                        {
                                            findingFilterSavedData.Card = "";
                                        });

                                    }
                                    auditListViewModel.removeRecordFromDownoadList(internalId);
                                    LoadAuditList();
                                });
                            }
                            else
                            {
                                BaseActivity.BaseActivity.ShowResponseWithoutTitle(this, errorList, false);
                            }
                        }
                    });
                }
                else
                {
                    // Offline with a downloaded copy: GUID-keyed findings open by the row's
                    // InternalGUID, and the other kinds open by internal id through
                    // offlineRecordTapped.
                    if (auditListViewModel.IsNORLANIAFindings())
                    {
                        try
                        {
                            RecordListModel audiy = auditListViewModel.FilteredRecordModelArray[args.Position];
                            ShowDetailController(audiy.InternalGUID);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else
                    {
                        this.offlineRecordTapped(args.Position);
                    }
                }
            }
            else
            {
                if (auditListViewModel.IsNORLANIAFindings())
                {
                    RunOnUiThread(() => { ShowLoading(); });
                    // This local hides the internaGUId field, so the field keeps its earlier
                    // value. The download and navigation use the row's Item3 GUID.
                    var internaGUId = auditListViewModel.RecordTapped(args.Position).Item3;
                    this.DownloadNORLANIAFinding(internaGUId, null, (bool success) =>
                    {
                        this.RunOnUiThread(() => { HideLoading(); });
                        if (success)
                        {
                            auditListViewModel.NavigateToRecordDetailPage(internaGUId.ToString(), false);
                        }
                    });

                }
                else
                {
                    RunOnUiThread(() =>
                    {
                        ShowLoading();
                    });
                    // This local hides the internalId field. Only the row's id flows into
                    // DownloadAudit and the navigation.
                    var internalId = auditListViewModel.RecordTapped(args.Position).Item1;
                    this.DownloadAudit(internalId, null, (bool success) =>
                    {
                        this.RunOnUiThread(() => { HideLoading(); });
                        if (success)
                        {
                            auditListViewModel.NavigateToRecordDetailPage(internalId.ToString(), false);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Returns the missing-mandatory-field message for the stored finding, or null when all are
        /// filled or no finding is found. The sync handlers treat any non-null result as a reason
        /// to stop and offer to open the record.
        /// </summary>
        public string GetFindingMandatoryValidation(string RecordId)
        {
            var model = auditListViewModel.GetFindingById(RecordId);
            return CheckMandatoryFilled(model);

        }

        public string GetActionMandatoryValidation(string RecordId)
        {
            var model = auditListViewModel.GetActionById(RecordId);
            return CheckMandatoryFilled(model);
        }

        private string CheckMandatoryFilled(Form model)
        {
            if (model != null)
            {
                return AuditCreateViewModel.CheckIfMandatoryFieldsFilled(model);
            }
            return null;
        }

        /// <summary>
        /// Same comparison as CheckOptionsConditions, but for an audit detail stored under the
        /// internalId tag. Any exception, such as no stored detail, yields -1.
        /// </summary>
        public virtual int CheckOptionsConditions2()
        {
            try
            {
                AuditDetailResponse detailResponse = RealmManager.GetObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(this.internalId));


                int result = detailResponse.AuditModel.MobileUpdatedDateTime.CompareModifiedRecordDateWithUpdateDate(
                                    detailResponse.AuditModel.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime, detailResponse.AuditModel.LastDownloadedTime);

                return result;
            }
            catch (Exception)
            {

            }
            return -1;
        }

        /// <summary>
        /// Loads the stored detail for this.internalId and compares its MobileUpdatedDateTime with
        /// the server's LastUpdatedDateTime and the LastDownloadedTime. For GUID-keyed kinds, null
        /// is passed as the download time. Any exception, or a record type that matches no branch,
        /// returns -1.
        /// </summary>
        public int CheckOptionsConditions()
        {
            if (auditListViewModel.RecordTypeTitle() == FilterTypes.Findings)
            {
                try
                {
                    FindingsDetailResponse detailResponse = RealmManager.GetObject<FindingsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(this.internalId));
                    int result = detailResponse.Entity.MobileUpdatedDateTime.CompareModifiedRecordDateWithUpdateDate(
                                     detailResponse.Entity.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime, detailResponse.Entity.LastDownloadedTime);

                    return result;
                }
                catch (Exception)
                {
                    return -1;
                }
            }
            else if (auditListViewModel.RecordTypeTitle() == FilterTypes.Actions)
            {
                try
                {
                    ActionsDetailResponse detailResponse = RealmManager.GetObject<ActionsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(this.internalId));
                    int result = detailResponse.Entity.MobileUpdatedDateTime.CompareModifiedRecordDateWithUpdateDate(
                                     detailResponse.Entity.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime, detailResponse.Entity.LastDownloadedTime);

                    return result;
                }
                catch (Exception)
                {
                    return -1;
                }
            }
            else if (auditListViewModel.RecordTypeTitle() == FilterTypes.NORLANIAFindings || auditListViewModel.RecordTypeTitle() == FilterTypes.BSICAPs)
            {
                try
                {
                    NORLANIAFindingsDetailResponse detailResponse = RealmManager.GetObject<NORLANIAFindingsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(this.internalId));
                    int result = detailResponse.Entity.MobileUpdatedDateTime.CompareModifiedRecordDateWithUpdateDate(
                                     detailResponse.Entity.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime, null);

                    return result;
                }
                catch (Exception)
                {
                    return -1;
                }
            }
            return -1;
        }

        /// <summary>
        /// Remote-change sheet. The StatusCodes are Download from remote 1, Save to remote 2 and
        /// Open local 3, which is the code mapping ApplyUpdateToWebFilter expects. The local-change
        /// sheet numbers download and save the other way round.
        /// </summary>
        private void ShowOptionsWebUpdates(string title, int minternalId, bool isNORLANIAFinding)
        {
            this.internalId = minternalId;
            FilterOption syncLocalFindingAction = new FilterOption(DisplayStrings.OfflineSync.OpenLocal.Localised(), 3, "", "");
            FilterOption removeFinding = new FilterOption(DisplayStrings.OfflineSync.DownloadFromRemote.Localised(), 1, "", "");
            FilterOption syncToRemote = new FilterOption(DisplayStrings.OfflineSync.SaveToRemote.Localised(), 2, "", "");
            List<FilterOption> filters = new List<FilterOption>() { removeFinding, syncToRemote, syncLocalFindingAction };
            filtersSectionList1 = new FiltersSectionList();
            filtersSectionList1.Filters = new List<FilterOption>() { removeFinding, syncToRemote, syncLocalFindingAction };
            List<FiltersSectionList> Filtersection = new List<FiltersSectionList>();
            Filtersection.Add(filtersSectionList1);
            showSyncBottomSheet(Filtersection, title, filters, true);
        }

        /// <summary>
        /// Builds an update view model from the downloaded detail form for actions or findings, so
        /// CallSaveRecord can save it. Any other kind gets an AuditCreateViewModel with a null
        /// form.
        /// </summary>
        public AuditCreateViewModel GetRecordViewModel(int internalId)
        {
            if (auditListViewModel.RecordListType == FilterTypes.Actions)
            {
                return new ActionFindingsCreateViewModel(GetActionsDetailForm(internalId.ToString()), FilterTypes.Actions, FormTypes.ActionsUpdate);
            }
            else if (auditListViewModel.RecordListType == FilterTypes.Findings)
            {
                return new ActionFindingsCreateViewModel(GetFindingsDetailForm(internalId.ToString()), FilterTypes.Findings, FormTypes.FindingsUpdate);
            }
            return new AuditCreateViewModel(null);
        }

        /// <summary>
        /// Saves the record for internalId. Success is either a null error list or a first entry
        /// coded "Refresh TableView" whose message contains neither "failed" nor "error"; success
        /// navigates to the record. Otherwise the messages are numbered and joined with newlines,
        /// so errors "A" and "B" become "1. A\n2. B".
        /// </summary>
        private void CallSaveRecord()
        {
            this.GetRecordViewModel(this.internalId).SaveRecord((errorList) =>
            {
                this.RunOnUiThread(() => { HideLoading(); });
                if (errorList == null || (errorList != null && errorList.Count > 0 && errorList[0].Code == "Refresh TableView" && !errorList[0].Message.Contains("failed") && !errorList[0].Message.Contains("error")))
                {
                    auditListViewModel.NavigateToRecordDetailPage(internalId.ToString(), false);
                }
                else
                {
                    var errormsg = "";
                    for (int i = 0; i < errorList.Count; i++)
                    {
                        errormsg += (i + 1).ToString() + ". " + errorList[i].Message;
                        if (i < errorList.Count - 1)
                        {
                            errormsg += "\n";
                        }
                    }
                    CommonFunctionality.alertDialogShow(this, "", errormsg, () =>
                    {
                        this.RunOnUiThread(() => { HideLoading(); });

                    }, null, false, null, null);
                }

            });
        }


        /// <summary>
        /// Builds a radio-style FilterViewModel and the Continue/Cancel sheet. Each bound row
        /// reports back through DoneEnable, and each tapped row through SelectedUpdateToWeb. The
        /// Continue handler is chosen after showing: web with isbsiFinding gives the GUID-keyed
        /// handler, web alone gives ApplyUpdateToWebFilter, and non-web gives
        /// ApplyMobileUpdatesFilter. isbsiFinding has no effect when web is false.
        /// </summary>
        public void showSyncBottomSheet(List<FiltersSectionList> Filtersection, string title, List<FilterOption> Filters, bool web = true, bool isbsiFinding = false)
        {
            this.filterViewModel2 = null;
            this.filterViewModel2 = new FilterViewModel(FilterDataType.SingleButton, FilterOperationType.StatusFilter, new List<FilterOption>(), Filtersection, false);

            this.filterViewModel2.IsRadioButtonViewEnabled = true;
            this.filterViewModel2.DialogTile = title;
            this.filterViewModel2.ApplyFilterDelegate = ApplyStatusChange;
            UpdatetoWebDialogFragment = null;
            this.UpdatetoWebDialogFragment = new BottomSheetFragment<FilterOption, SortItemViewHolder>(Filters, Resource.Layout.FilterTabChild, "", DisplayStrings.Common.NORLANIAContinue.Localised(),
                DisplayStrings.Common.Cancel.Localised(), 1, true, title);
            this.UpdatetoWebDialogFragment.ApplyChanges = ApplyChanges;
            this.UpdatetoWebDialogFragment.Adapter = new ListAdapter<FilterOption, SortItemViewHolder>(Filters, (FilterOption item, SortItemViewHolder holder) =>
            {
                holder.SetData(item, false, this.DoneEnable);
            }, Resource.Layout.RadioCell, SelectedUpdateToWeb);
            this.UpdatetoWebDialogFragment.Show(this.SupportFragmentManager, this.UpdatetoWebDialogFragment.Tag);

            if (web == true)
            {
                if (isbsiFinding)
                    this.UpdatetoWebDialogFragment.ApplyChanges = ApplyMobileUpdatesFilterforNorlaniaFinding;
                else
                    this.UpdatetoWebDialogFragment.ApplyChanges = ApplyUpdateToWebFilter;



            }
            else
            {
                this.UpdatetoWebDialogFragment.ApplyChanges = ApplyMobileUpdatesFilter;
            }

        }

        /// <summary>
        /// Enables Continue when at least one option in filtersSectionList1 is selected. Otherwise
        /// it disables Continue and passes the disabled colour. Any exception, for example no
        /// section built yet, leaves the button as it was.
        /// </summary>
        private void DoneEnable(bool obj)
        {
            try
            {
                bool flag = false;
                foreach (FilterOption filter in this.filtersSectionList1.Filters)
                {
                    if (filter.IsSelected == true)
                    {
                        flag = true; break;
                    }
                }
                if (flag == true)
                {
                    this.UpdatetoWebDialogFragment.EnableApply(true, "");
                }
                else
                {
                    this.UpdatetoWebDialogFragment.EnableApply(false, Helper.GetColorString(this, Resource.Color.DisableColor));
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handles Continue on the GUID-keyed sheet built by ShowOptions. Code 1 downloads
        /// bsiinternalId and opens it on success, code 2 opens the local copy, and 0 (nothing
        /// selected) does nothing.
        /// </summary>
        void ApplyMobileUpdatesFilterforNorlaniaFinding()
        {
            int res = getres();
            if (res == 1)
            {
                ShowLoading();
                this.DownloadNORLANIAFinding(bsiinternalId, null, (bool success) =>
                {
                    this.RunOnUiThread(() => { HideLoading(); });
                    if (success)
                    {
                        auditListViewModel.NavigateToRecordDetailPage(bsiinternalId.ToString(), false);
                    }
                }
                );
            }
            else if (res == 2)
            {
                auditListViewModel.NavigateToRecordDetailPage(bsiinternalId, false);
            }
        }


        /// <summary>
        /// Local-change sheet. The StatusCodes are Save to remote 1, Download from remote 2 and
        /// Open local 3, which ApplyMobileUpdatesFilter expects. With isFindingsAction, only
        /// download and save are shown.
        /// </summary>
        private void ShowOptionsMobileUpdates(string title, int minternalId, bool isNORLANIAFinding, bool isFindingsAction = false)
        {
            this.internalId = minternalId;
            FilterOption syncLocalFinding = new FilterOption(DisplayStrings.OfflineSync.OpenLocal.Localised(), 3, "", "");
            FilterOption syncToRemote = new FilterOption(DisplayStrings.OfflineSync.SaveToRemote.Localised().Localised(), 1, "", "");
            FilterOption downloadFromRemote = new FilterOption(DisplayStrings.OfflineSync.DownloadFromRemote.Localised(), 2, "", "");
            List<FilterOption> filters = new List<FilterOption>() { syncToRemote, downloadFromRemote, syncLocalFinding };

            if (isFindingsAction)
            {
                filters = new List<FilterOption>() { downloadFromRemote, syncToRemote };
            }

            if (filtersSectionList1 == null)
            {
                filtersSectionList1 = new FiltersSectionList();
            }
            if (filtersSectionList1?.Filters != null)
            {
                filtersSectionList1.Filters.Clear();
            }

            // The section always holds all three options, even when the sheet shows two. The
            // option objects are the same ones shown, so getres still finds the one the user
            // picked.
            filtersSectionList1.Filters = new List<FilterOption>() { syncToRemote, downloadFromRemote, syncLocalFinding };
            List<FiltersSectionList> Filtersection = new List<FiltersSectionList>();
            Filtersection.Add(filtersSectionList1);
            if (isFindingsAction)
            {
                showSyncBottomSheet(Filtersection, title, filters, false, true);
            }
            else
            {
                showSyncBottomSheet(Filtersection, title, filters, false);
            }
        }

        /// <summary>
        /// Handles Continue on the local-change sheet. Code 3 opens the local record. Code 1 checks
        /// mandatory fields and then saves to the server. Code 2 downloads the server copy again
        /// and opens it. Code 0 does nothing.
        /// </summary>
        void ApplyMobileUpdatesFilter()
        {
            int res = getres();
            if (res == 3)
            {
                auditListViewModel.NavigateToRecordDetailPage(internalId.ToString(), false);
            }
            else if (res == 1)
            {
                string mandatoryMissing = null;
                if (auditListViewModel.RecordTypeTitle() == FilterTypes.Actions)
                {
                    mandatoryMissing = GetActionMandatoryValidation(internalId.ToString());
                }
                else if (auditListViewModel.RecordTypeTitle() == FilterTypes.Findings)
                {
                    mandatoryMissing = GetFindingMandatoryValidation(internalId.ToString());
                }

                // If mandatory fields are missing, saving is stopped. OK in the dialog opens the
                // record so it can be completed, and Cancel leaves the user on the list.
                if (mandatoryMissing != null)
                {
                    CommonFunctionality.alertDialogShowWithYesNo(this, DisplayStrings.Common.Error.Localised(), mandatoryMissing, DisplayStrings.Common.Ok.Localised(), DisplayStrings.Common.Cancel.Localised(), (confirmed) =>
                    {
                        if (confirmed)
                        {
                            auditListViewModel.NavigateToRecordDetailPage(internalId.ToString(), false);
                        }
                    });
                    return;
                }
                ShowLoading();
                this.CallSaveRecord();
            }
            else if (res == 2)
            {
                ShowLoading();
                if (auditListViewModel.RecordListType == FilterTypes.NORLANIAFindings)
                {
                    this.DownloadNORLANIAFinding(internaGUId, null, (bool success) =>
                    {
                        this.RunOnUiThread(() => { HideLoading(); });
                        if (success)
                        {
                            auditListViewModel.NavigateToRecordDetailPage(internaGUId.ToString(), false);
                        }
                    });

                }
                else
                {
                    this.DownloadAudit(internalId, null, (bool success) =>
                    {
                        this.RunOnUiThread(() => { HideLoading(); });
                        if (success)
                        {
                            auditListViewModel.NavigateToRecordDetailPage(internalId.ToString(), false);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Returns the StatusCode of the first selected option in filtersSectionList1, and enables
        /// Continue as a side effect. It returns 0 when nothing is selected. For example, if only
        /// "Open local" (3) is selected, it returns 3.
        /// </summary>
        private int getres()
        {
            foreach (FilterOption filter in this.filtersSectionList1.Filters)
            {

                if (filter.IsSelected == true)
                {
                    UpdatetoWebDialogFragment.EnableApply(true, "");
                    return filter.StatusCode;
                }
            }
            return 0;
        }

        /// <summary>
        /// Handles Continue on the remote-change sheet. Code 3 opens the local copy, code 2
        /// validates mandatory fields and saves local changes to the server, and code 1 downloads
        /// the server version and opens it.
        /// </summary>
        void ApplyUpdateToWebFilter()
        {
            int res = getres();
            if (res == 3)
            {
                auditListViewModel.NavigateToRecordDetailPage(internalId.ToString(), false);
            }
            else if (res == 2)
            {
                string mandatoryMissing = null;
                if (auditListViewModel.RecordTypeTitle() == FilterTypes.Actions)
                {
                    mandatoryMissing = GetActionMandatoryValidation(internalId.ToString());
                }
                else if (auditListViewModel.RecordTypeTitle() == FilterTypes.Findings)
                {
                    mandatoryMissing = GetFindingMandatoryValidation(internalId.ToString());
                }

                if (mandatoryMissing != null)
                {


                    CommonFunctionality.alertDialogShowWithYesNo(this, DisplayStrings.Common.Error.Localised(), mandatoryMissing, DisplayStrings.Common.Ok.Localised(), DisplayStrings.Common.Cancel.Localised(), (confirmed) =>
                    {
                        if (confirmed)
                        {
                            auditListViewModel.NavigateToRecordDetailPage(internalId.ToString(), false);
                        }
                    });
                    return;
                }
                ShowLoading();
                this.CallSaveRecord();
            }
            else if (res == 1)
            {
                ShowLoading();
                if (auditListViewModel.RecordListType == FilterTypes.NORLANIAFindings)
                {
                    this.DownloadNORLANIAFinding(internaGUId, null, (bool success) =>
                    {
                        this.RunOnUiThread(() => { HideLoading(); });
                        if (success)
                        {
                            auditListViewModel.NavigateToRecordDetailPage(internaGUId.ToString(), false);
                        }
                    });

                }
                else
                {
                    this.DownloadAudit(internalId, null, (bool success) =>
                    {
                        this.RunOnUiThread(() => { HideLoading(); });
                        if (success)
                        {
                            auditListViewModel.NavigateToRecordDetailPage(internalId.ToString(), false);
                        }
                    });
                }

            }
        }

        /// <summary>
        /// Radio behaviour: exactly the options whose Name equals the tapped one become selected,
        /// and every other option is cleared. Then Continue is enabled and the rows are redrawn.
        /// </summary>
        private void SelectedUpdateToWeb(FilterOption arg1, ListAdapterClickEventArgs arg2)
        {
            foreach (FilterOption filter in this.filtersSectionList1.Filters)
            {
                if (filter.Name == arg1.Name)
                {
                    filter.IsSelected = true;
                    this.UpdatetoWebDialogFragment.EnableApply(true, "");
                }
                else
                {
                    filter.IsSelected = false;
                };
            }
            this.UpdatetoWebDialogFragment.Adapter.NotifyDataSetChanged();
        }

        void ApplyStatusChange(FilterOperationType operationType, List<FilterOption> filterKeywords)
        {

        }

        void ApplyChanges()
        {

        }

        /// <summary>
        /// Serialises the association page view model to JSON in an intent extra, along with the
        /// row's title, and opens the association page.
        /// </summary>
        public void ViewDetailsTapped(int index)
        {
            this.RunOnUiThread(() => { HideLoading(); });
            var viewModel = new AuditAssociationsPageViewModel(auditListViewModel.GetAuditHeaderList(index), DetailsType.Audit, 0);
            var intent = new Intent(this, typeof(AuditAssociationPageActivity));
            intent.PutExtra("AuditAssociationsPageViewModel", JsonConvert.SerializeObject(viewModel).ToString());
            intent.PutExtra("Title", auditListViewModel.GetTitle(index));
            this.StartActivity(intent);

        }

        /// <summary>
        /// A row whose record id is empty or "0" cannot be deleted and gets an alert. Otherwise,
        /// after confirmation, the row is deleted through the view model and the list is fully
        /// reloaded on the UI thread.
        /// </summary>
        public void DeleteAudit(int row)
        {
            var recordId = auditListViewModel.GetRecordID(row);
            if (string.IsNullOrEmpty(recordId) || recordId == "0")
            {
                CommonFunctionality.alertDialogShow(this, "", DisplayStrings.Audit.CannotDelete.Localised(), null, null, true, null, null);
                return;
            }
            CommonFunctionality.alertDialogShow(this, "", DisplayStrings.Audit.RemoveAudit.Localised(), () =>
            {
                auditListViewModel.DeleteAudit(row);
                this.RunOnUiThread(() => { this.LoadAuditList(); });
            }, null, true, null, null);
        }

        /// <summary>
        /// Clears the pinned Card so it is not kept in the saved filter after leaving. Every kind
        /// other than actions clears the findings filter tag, including GUID-keyed findings.
        /// </summary>
        public override void OnBackPressed()
        {
            if (ActionOrFindings.Equals("Mobile:AllActions"))
            {
                SavedFilter auditFilterSavedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.ActionFilterTag));
                if (auditFilterSavedData != null)
                {
                    RealmManager.Update(() =>
                    {
                        auditFilterSavedData.Card = "";
                    });

                }
            }
            else
            {
                SavedFilter auditFilterSavedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.FindingFilterTag));
                if (auditFilterSavedData != null)
                {
                    RealmManager.Update(() =>
                    {
                        auditFilterSavedData.Card = "";
                    });

                }
            }
            base.OnBackPressed();
        }

        /// <summary>
        /// Bottom-bar and swipe actions for a row, debounced by CLICK_TIME_INTERVAL. Swipes redraw
        /// the row with NotifyItemChanged before acting, so the swiped cell is re-bound by the
        /// adapter. The reference items open the findings list or the record form with a section
        /// expanded.
        /// </summary>
        public void BottomBar(ReusableListAdapter.BottomItem item, int position)
        {
            long currentClickTime = DateTime.Now.Ticks / 10000;
            if (currentClickTime - mLastClickTime < CLICK_TIME_INTERVAL) return;
            mLastClickTime = currentClickTime;
            switch (item)
            {
                case ReusableListAdapter.BottomItem.SwipedLeft:
                    listAdapter.NotifyItemChanged(position);
                    this.ViewDetailsTapped(position);
                    break;
                case ReusableListAdapter.BottomItem.SwipedRight:
                    listAdapter.NotifyItemChanged(position);
                    this.DeleteAudit(position);
                    break;
                // Opens the findings list for this row's audit through a static view model. The
                // audit is looked up by current user and by the row's record id parsed as an
                // integer. An empty findings list shows "no data", and a null list does nothing.
                case ReusableListAdapter.BottomItem.FindingsReference:
                    var Findings = auditListViewModel.FindingsList(position);
                    if (Findings == null) return;
                    if (Findings.Count > 0)
                    {
                        try
                        {
                            var intent = new Intent(this, typeof(ActionFindingsListActivity));
                            intent.PutExtra("ContentType", 1);
                            intent.PutExtra("Title", DisplayStrings.AllActionFindings.AllFindings.Localised());
                            AuditDetailModel audit = RealmManager.GetList<AuditDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName).FirstOrDefault(o => o.AuditModel.InternalId == Java.Lang.Integer.ParseInt(auditListViewModel.GetRecordID(position)))?.AuditModel;

                            ActionFindingsListActivity.allActionFindingsViewModal = new AllActionFindingsViewModal(Findings, audit, IsFrom.Audit);

                            intent.AddFlags(ActivityFlags.ReorderToFront);
                            this.StartActivity(intent);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else
                    {
                        CommonFunctionality.alertDialogWithoutTitle(this, DisplayStrings.Common.NoData.Localised(), null);
                    }
                    break;
                case ReusableListAdapter.BottomItem.ActionReference:
                    this.TargetTapped(position);
                    break;
                case ReusableListAdapter.BottomItem.AttachmentReference:
                    this.AttachmentTapped(position);
                    break;
                case ReusableListAdapter.BottomItem.MediaReference:
                    this.CameraTapped(position);
                    break;
                case ReusableListAdapter.BottomItem.SystemReference:
                    break;

                case ReusableListAdapter.BottomItem.ItemTextChanged:
                    break;
            }
        }

        /// <summary>
        /// These helpers all open the record form by internal id and differ only in the section to
        /// expand: none, "Photos", "References", "Actions" or "Findings".
        /// </summary>
        public void offlineRecordTapped(int index)
        {
            this.ShowDetailController(auditListViewModel.RecordTappedInternalId(index).ToString(), "");
        }

        public void CameraTapped(int index)
        {
            this.ShowDetailController(auditListViewModel.RecordTappedInternalId(index).ToString(), "Photos");
        }

        public void AttachmentTapped(int index)
        {
            this.ShowDetailController(auditListViewModel.RecordTappedInternalId(index).ToString(), "References");
        }

        public void TargetTapped(int index)
        {
            this.ShowDetailController(auditListViewModel.RecordTappedInternalId(index).ToString(), "Actions");
        }

        public void VacancyTapped(int index)
        {
            this.ShowDetailController(auditListViewModel.RecordTappedInternalId(index).ToString(), "Findings");
        }




        /// <summary>
        /// Full first-page load, posted to the UI thread. It shows loading, sets IsLoading, resets
        /// the scroll listener and view model page counters to 1, and empties both arrays. It then
        /// fetches the current kind's list and, on success, builds a new adapter. The reset must
        /// come before the fetch, or the view model would request a later page.
        /// </summary>
        public void LoadAuditList()
        {

            try
            {
                RunOnUiThread(() =>
                {
                    ShowLoading();
                    IsLoading = true;
                    // An exception while resetting the scroll listener is ignored, so the fetch
                    // below still runs.
                    try
                    {
                        onScrollListener.current_page = 1;
                        onScrollListener.previousTotal = 0;
                    }
                    catch
                    {

                    }
                    auditListViewModel?.FilteredRecordModelArray?.Clear();
                    auditListViewModel?.RecordModelDisplayArray?.Clear();
                    if (auditListViewModel != null)
                    {
                        auditListViewModel.NextPage = 1;
                        auditListViewModel.CurrentPage = 1;
                    }
                    // The list is made visible again before fetching. The
                    // ShouldShowEmptyListMessage callback hides it again if the result is empty.
                    ListRecycler.Visibility = ViewStates.Visible;
                    NoResults.Visibility = ViewStates.Gone;

                    if (ActionOrFindings.Equals("Mobile:AllActions"))
                    {
                        TitleTextView.Text = displayTitle;
                        ViewModel2.OverViewLayoutType = OverviewTypes.Actions;
                        auditListViewModel.GetActionsList((List<string> errorList) =>
                        {

                            HideLoading();
                            IsLoading = false;
                            if (errorList == null)
                            {

                                SearchText.InputType = Android.Text.InputTypes.ClassText;


                                listAdapter = new ListAdapter<RecordListModel, AuditListViewHolder>(auditListViewModel.FilteredRecordModelArray, (audit, holder) =>
                                {

                                    var cellViewModel = auditListViewModel.AuditListCellViewModel(holder.AdapterPosition);
                                    holder.DownloadAudit = DownloadAudit;
                                    holder.MoreClick += MoreImageClick;
                                    holder.BottomItemSelected = BottomBar;
                                    holder.SetAudit(cellViewModel as AuditListCellViewModel, holder.AdapterPosition, true, "Action");

                                }, Resource.Layout.RecordListItem, this.SelectedAudit);

                                ListRecycler.SetAdapter(listAdapter);

                            }
                            else
                            {
                                CommonFunctionality.alertDialogShow(this, "", CommonFunctionality.ExtractErrorMessage(errorList), null, null, true, null, null);
                            }

                        });


                    }
                    else
                    {
                        // Both finding kinds set the Findings overview type. Then the second Title
                        // value picks the findings list, and every other value picks the
                        // GUID-keyed list.
                        ViewModel2.OverViewLayoutType = OverviewTypes.Findings;
                        if (ActionOrFindings.Equals("Mobile:AllFindings"))
                        {
                            TitleTextView.Text = displayTitle;
                            auditListViewModel.GetFindingsList((List<string> errorList) =>
                            {
                                HideLoading();
                                IsLoading = false;
                                if (errorList == null)
                                {

                                    SearchText.InputType = Android.Text.InputTypes.ClassText;

                                    listAdapter = new ListAdapter<RecordListModel, AuditListViewHolder>(auditListViewModel.FilteredRecordModelArray, (audit, holder) =>
                                    {

                                        var cellViewModel = auditListViewModel.AuditListCellViewModel(holder.AdapterPosition);
                                        holder.DownloadAudit = DownloadAudit;
                                        holder.BottomItemSelected = BottomBar;
                                        holder.MoreClick += MoreImageClick;
                                        holder.SetAudit(cellViewModel as AuditListCellViewModel, holder.AdapterPosition, true, "Findings");

                                    }, Resource.Layout.RecordListItem, this.SelectedAudit);

                                    ListRecycler.SetAdapter(listAdapter);
                                }
                                else
                                {
                                    CommonFunctionality.alertDialogShow(this, "", CommonFunctionality.ExtractErrorMessage(errorList), null, null, true, null, null);
                                }
                            });
                        }
                        else
                        {
                            TitleTextView.Text = displayTitle;
                            auditListViewModel.RecordListType = FilterTypes.NORLANIAFindings;
                            auditListViewModel.GetNORLANIAFindingsList((List<string> errorList) =>
                            {
                                HideLoading();
                                IsLoading = false;
                                if (errorList == null)
                                {
                                    SearchText.InputType = InputTypes.ClassText;

                                    listAdapter = new ListAdapter<RecordListModel, AuditListViewHolder>(auditListViewModel.FilteredRecordModelArray, (audit, holder) =>
                                    {


                                        var cellViewModel = auditListViewModel.AuditListCellViewModel(holder.AdapterPosition);
                                        holder.DownloadNORLANIAFinding = DownloadNORLANIAFinding;
                                        holder.MoreClick += MoreImageClick;
                                        holder.BottomItemSelected = BottomBar;
                                        holder.SetAudit(cellViewModel as AuditListCellViewModel, holder.AdapterPosition, false, NORLANIAFindingsRecordType);

                                    }, Resource.Layout.RecordListItem, this.SelectedAudit);


                                    ListRecycler.SetAdapter(listAdapter);
                                }
                                else
                                {
                                    CommonFunctionality.alertDialogShow(this, "", CommonFunctionality.ExtractErrorMessage(errorList), null, null, true, null, null);
                                }
                            });
                        }
                    }
                });

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// The menu has one "Remove" item, so any click dismisses both popups and starts the delete
        /// flow for ItemPosition.
        /// </summary>
        private void Popupmenu_MenuItemClick(object sender, AndroidX.AppCompat.Widget.PopupMenu.MenuItemClickEventArgs e)
        {

            menu.Dismiss();
            menuHelper.Dismiss();
            menuSetup(ItemPosition);


        }

        /// <summary>
        /// Chooses the cannot-delete and delete messages for the current kind. It then alerts when
        /// the row has no record id, or asks for confirmation. PopVisible keeps a second dialog
        /// from opening. The record id is read again inside the confirm callback, because the list
        /// can change while the dialog is open.
        /// </summary>
        private void menuSetup(int pos)
        {


            string cannotDeleteMsg = "";
            string deleteMsg = "";

            if (auditListViewModel.RecordTypeTitle() == FilterTypes.Actions)
            {
                cannotDeleteMsg = DisplayStrings.Actions.CannotDelete.Localised();
                deleteMsg = DisplayStrings.Actions.Delete.Localised();
            }
            else if (auditListViewModel.RecordTypeTitle() == FilterTypes.NORLANIAFindings)
            {
                cannotDeleteMsg = DisplayStrings.Audit.NORLANIAFindingsCannotDelete.Localised();
                deleteMsg = DisplayStrings.Audit.NORLANIAFindingDelete.Localised();
            }
            else
            {
                cannotDeleteMsg = DisplayStrings.Findings.CannotDelete.Localised();
                deleteMsg = DisplayStrings.Findings.Delete.Localised();
            }



            string RecordId = "";
            try
            {
                RecordId = auditListViewModel.GetRecordID(pos);
            }
            catch (Exception)
            {

            }


            if (string.IsNullOrEmpty(RecordId))
            {

                if (!PopVisible)
                {
                    PopVisible = true;
                    ShowDownloadAlert(cannotDeleteMsg, this);
                    return;
                }


            }
            else
            {
                if (!PopVisible)
                {
                    PopVisible = true;
                    CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Remove.Localised(), deleteMsg, () =>
                    {
                        PopVisible = false;

                        string RecordId = "";
                        try
                        {
                            RecordId = auditListViewModel.GetRecordID(pos);
                        }
                        catch (Exception)
                        {

                        }
                        if (string.IsNullOrEmpty(RecordId))
                        {
                            this.ShowDownloadAlert(cannotDeleteMsg, this);

                            listAdapter.NotifyDataSetChanged();
                            return;
                        }

                        // After deleting, an online list only redraws that row, while an offline
                        // list is reloaded from the first page.
                        auditListViewModel.DeleteAudit(pos);
                        if (CrossConnectivity.Current.IsConnected)
                            listAdapter.NotifyItemChanged(pos);
                        else
                        {
                            this.LoadAuditList();
                            listAdapter.NotifyDataSetChanged();
                        }

                    }, () =>
                    {
                        PopVisible = false;
                    }, true, null, null);
                }
            }




        }

        /// <summary>
        /// Opens the overflow menu for one row. It is ignored while a menu is already showing, so
        /// ItemPosition cannot change under an open menu. MenuPopupHelper is used so the item icon
        /// can be forced visible.
        /// </summary>
        private void MoreImageClick(Android.Views.View arg1, int pos)
        {

            if (menuHelper != null && menuHelper.IsShowing)
            {
                return;
            }
            ItemPosition = pos;

            menu = new AndroidX.AppCompat.Widget.PopupMenu(arg1.Context, arg1);
            menu.Inflate(Resource.Menu.single_menu_title);
            menu.MenuItemClick += new EventHandler<AndroidX.AppCompat.Widget.PopupMenu.MenuItemClickEventArgs>(Popupmenu_MenuItemClick);
            menu.Menu.GetItem(0).SetTitle(DisplayStrings.Common.Remove.Localised());
            menuHelper = new AndroidX.AppCompat.View.Menu.MenuPopupHelper(arg1.Context, (AndroidX.AppCompat.View.Menu.MenuBuilder)menu.Menu, arg1);
            menuHelper.SetForceShowIcon(true);
            menuHelper.Show();
        }

        /// <summary>
        /// Downloads one GUID-keyed finding. completion always runs first with the success flag,
        /// and error handling follows. A no-content error clears the findings Card and reloads on
        /// dismiss. Other error models show nothing further. A plain error list is shown. No errors
        /// re-applies an empty filter list and redraws.
        /// </summary>
        private void DownloadNORLANIAFinding(string auditId, ProgressChangedHandler progressChanged, System.Action<bool> completion)
        {

            auditListViewModel.GetNORLANIAFindingDetail(auditId, progressChanged, (success, errorList, errorModel) =>
            {
                completion(success);
                if (errorModel != null && errorModel.Count > 0)
                {
                    if (errorModel.IsNoContentError())
                    {
                        BaseActivity.BaseActivity.ShowResponseWithoutTitle(this, errorModel, true, () =>
                        {
                            SavedFilter findingFilterSavedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.FindingFilterTag));
                            if (findingFilterSavedData != null)
                            {
                                RealmManager.Update(() =>
                                {
                                    findingFilterSavedData.Card = "";
                                });
                            }
                            LoadAuditList();
                        });
                    }
                }
                else
                {
                    if (errorList != null && errorList.Count > 0)
                    {
                        BaseActivity.BaseActivity.ShowResponseWithoutTitle(this, errorList, false);
                    }
                    else
                    {
                        this.ApplySelectedFilterList(FilterOperationType.Filter, new List<FilterOption>());
                        listAdapter.NotifyDataSetChanged();
                    }
                }

            });

        }

        /// <summary>
        /// Fetches the next page for the current kind; the view model tracks which page. IsLoading
        /// blocks further scroll requests until the callback. On success, the adapter receives the
        /// whole grown array through replaceAll. On error, only the progress bar is hidden.
        /// </summary>
        void loadNextPage()
        {
            IsLoading = true;
            if (ActionOrFindings.Equals("Mobile:AllActions"))
            {
                auditListViewModel.GetActionsList((List<string> errorList) =>
                {
                    IsLoading = false;
                    this.RecyclerprogressBar.Visibility = ViewStates.Gone;
                    if (errorList == null)
                    {
                        listAdapter.replaceAll(auditListViewModel.FilteredRecordModelArray);
                        listAdapter.NotifyDataSetChanged();
                    }
                });
            }
            else if (ActionOrFindings.Equals("Mobile:AllFindings"))
            {
                auditListViewModel.GetFindingsList((List<string> errorList) =>
                {
                    IsLoading = false;
                    this.RecyclerprogressBar.Visibility = ViewStates.Gone;
                    if (errorList == null)
                    {
                        listAdapter.replaceAll(auditListViewModel.FilteredRecordModelArray);
                        listAdapter.NotifyDataSetChanged();
                    }
                });
            }
            else
            {
                auditListViewModel.GetNORLANIAFindingsList((List<string> errorList) =>
                {
                    IsLoading = false;
                    this.RecyclerprogressBar.Visibility = ViewStates.Gone;
                    if (errorList == null)
                    {
                        listAdapter.replaceAll(auditListViewModel.FilteredRecordModelArray);
                        listAdapter.NotifyDataSetChanged();
                    }
                });
            }

        }

        /// <summary>
        /// Appends a batch of rows to the adapter.
        /// </summary>
        void SetPageData(IList<RecordListModel> rows)
        {
            List<RecordListModel> list = rows.ToList<RecordListModel>();
            listAdapter.AddAll(list);
        }


        /// <summary>
        /// Downloads one action or finding detail by integer id. completion is invoked only for
        /// those two kinds. The error handling after it mirrors DownloadNORLANIAFinding, except
        /// that a no-content error only reloads the list.
        /// </summary>
        public void DownloadAudit(int auditId, ProgressChangedHandler progressChanged, System.Action<bool> completion)
        {

            if (auditListViewModel.RecordTypeTitle() == FilterTypes.Actions)
            {
                auditListViewModel.GetActionsDetail(auditId.ToString(), progressChanged, (success, errorList, errorModel) =>
                {
                    completion(success);
                    if (errorModel != null && errorModel.Count > 0)
                    {
                        if (errorModel.IsNoContentError())
                        {
                            BaseActivity.BaseActivity.ShowResponseWithoutTitle(this, errorModel, true, () =>
                            {
                                this.LoadAuditList();
                            });
                        }
                    }
                    else
                    {
                        if (errorList != null && errorList.Count > 0)
                        {
                            BaseActivity.BaseActivity.ShowResponseWithoutTitle(this, errorList, false);
                        }
                        else
                        {
                            this.ApplySelectedFilterList(FilterOperationType.Filter, new List<FilterOption>());
                            listAdapter.NotifyDataSetChanged();
                        }
                    }
                });
            }
            else if (auditListViewModel.RecordTypeTitle() == FilterTypes.Findings)
            {
                auditListViewModel.GetFindingsDetail(auditId.ToString(), progressChanged, (success, errorList, errorModel) =>
                {
                    completion(success);
                    if (errorModel != null && errorModel.Count > 0)
                    {
                        if (errorModel.IsNoContentError())
                        {
                            BaseActivity.BaseActivity.ShowResponseWithoutTitle(this, errorModel, true, () =>
                            {
                                this.LoadAuditList();
                            });
                        }
                    }
                    else
                    {
                        if (errorList != null && errorList.Count > 0)
                        {
                            BaseActivity.BaseActivity.ShowResponseWithoutTitle(this, errorList, false);
                        }
                        else
                        {
                            this.ApplySelectedFilterList(FilterOperationType.Filter, new List<FilterOption>());
                            listAdapter.NotifyDataSetChanged();
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Navigation callback from the view model, dispatched on the runtime type. A detail view
        /// model opens the audit detail screen. An int or string id opens the record form through
        /// ShowDetailController.
        /// </summary>
        public virtual void GoToRecordDetails(object obj)
        {
            RunOnUiThread(() => { HideLoading(); });
            if (obj is ActionFindingDetailViewModel)
            {
                AuditDetailsActivity.ViewModel = null;
                AuditDetailsActivity.ViewModel = obj as AuditDetailViewModel;
                var intent = new Intent(this, typeof(AuditDetailsActivity));
                this.StartActivityForResult(intent, 101);

            }
            else if (obj is int)
            {
                var internalId = (int)obj;
                ShowDetailController(internalId.ToString());
            }
            else if (obj is string)
            {
                ShowDetailController(obj as string);
            }
        }

        /// <summary>
        /// Builds a create/update view model from GetForm for the current kind and expands the
        /// named section. It passes the view model through the static AuditCreateActivity.ViewModel
        /// and starts the form with request code 101. Any failure, such as a null form, leaves the
        /// user on the list.
        /// </summary>
        private void ShowDetailController(string internalId, string expandSectionName = "")
        {
            try
            {
                Tuple<Form, FormTypes> result = GetForm(internalId);
                AuditCreateViewModel viewModel = new ActionFindingsCreateViewModel(result.Item1, auditListViewModel.RecordTypeTitle(), result.Item2);
                viewModel.ExpandSection(expandSectionName);
                AuditCreateActivity.ViewModel = null;
                AuditCreateActivity.ViewModel = viewModel;
                var intent = new Intent(this, typeof(ActionFindingsCreateActivity));
                this.StartActivityForResult(intent, 101);
            }
            catch
            { }
        }

        /// <summary>
        /// For findings and actions, the downloaded detail form is preferred and opened as an
        /// update. If none exists, the offline-created form with the same OfflineInternalId is
        /// opened as a create. For example, id "57" with no detail but a created finding with
        /// OfflineInternalId 57 gives FindingsCreate. GUID-keyed findings are always updates looked
        /// up by InternalGUID.
        /// </summary>
        private Tuple<Form, FormTypes> GetForm(string internalId)
        {
            if (auditListViewModel.IsFindings())
            {

                var formData = GetFindingsDetailForm(internalId);
                if (formData == null)
                {
                    return Tuple.Create(GetFindingCreateForm(internalId), FormTypes.FindingsCreate);
                }
                return Tuple.Create(formData, FormTypes.FindingsUpdate);
            }
            else if (auditListViewModel.IsActions())
            {
                var formData = GetActionsDetailForm(internalId);
                if (formData == null)
                {
                    return Tuple.Create(GetActionCreateForm(internalId), FormTypes.ActionsCreate);
                }
                return Tuple.Create(formData, FormTypes.ActionsUpdate);
            }
            return Tuple.Create(GetNORLANIAFindingsDetailForm(internalId), FormTypes.NORLANIAFindingsUpdate);
        }

        /// <summary>
        /// This lookup and the ones below are scoped to the signed-in UserName. Each returns the
        /// first matching entity, or null when none matches.
        /// </summary>
        public Form GetFindingCreateForm(string internalId)
        {
            var formData = RealmManager.GetList<FindingCreateResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName).
                FirstOrDefault(o => o.Entity.OfflineInternalId.ToString() == internalId)?.Entity;


            return formData;
        }
        public Form GetActionCreateForm(string internalId)
        {
            var formData = RealmManager.GetList<ActionCreateResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName).
                FirstOrDefault(o => o.Entity.OfflineInternalId.ToString() == internalId)?.Entity;

            return formData;
        }

        private Form GetActionsDetailForm(string internalID)
        {
            var formData = RealmManager.GetList<ActionsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName).
                FirstOrDefault(o => o.Entity.InternalId.ToString() == internalID)?.Entity;

            return formData;
        }

        private Form GetFindingsDetailForm(string internalID)
        {
            var formData = RealmManager.GetList<FindingsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName).
                FirstOrDefault(o => o.Entity.InternalId.ToString() == internalID)?.Entity;
            return formData;
        }

        private Form GetNORLANIAFindingsDetailForm(string internalID)
        {
            var formData = RealmManager.GetList<NORLANIAFindingsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName).
                FirstOrDefault(o => o.Entity.InternalGUID == internalID)?.Entity;

            return formData;
        }

        /// <summary>
        /// Toggles between the list and the "no records" label. The view model calls it after each
        /// fetch or filter.
        /// </summary>
        public void ShouldShowEmptyListMessage(bool flag)
        {
            if (flag)
            {
                ListRecycler.Visibility = ViewStates.Gone;
                NoResults.Visibility = ViewStates.Visible;
            }
            else
            {
                NoResults.Visibility = ViewStates.Gone;
                ListRecycler.Visibility = ViewStates.Visible;
            }

        }


        /// <summary>
        /// Runs the search for the tapped recent term, redraws when filtering finishes, and closes
        /// the recent-search fragment.
        /// </summary>
        public void ShowResultForRecentSearchTap(string text)
        {
            auditListViewModel.FilterSearchResults(text.Trim(), () =>
            {
                listAdapter.NotifyDataSetChanged();
            });
            RemoveSearchFragment();
        }


        /// <summary>
        /// Delegate for sort and filter sheets; downloads also call it with an empty list. For
        /// filter operations, the icon first follows whether any keyword was chosen. The view model
        /// then stores the selection and refilters. RefreshRedDot runs last, so the saved-filter
        /// state decides the final icons.
        /// </summary>
        public void ApplySelectedFilterList(FilterOperationType OperationType, List<FilterOption> selectedKeywords)
        {
            var keywordString = auditListViewModel.ArrayToString(selectedKeywords);
            if (OperationType == FilterOperationType.Filter)
            {
                if (string.IsNullOrEmpty(keywordString))
                {
                    this.FilterImage.SetImageResource(Resource.Drawable.Icon_Filter_Selected);
                }
                else
                {
                    this.FilterImage.SetImageResource(Resource.Drawable.Icon_filter_red);
                }
            }

            auditListViewModel.UpdateSelectedFilterList(OperationType, selectedKeywords);
            auditListViewModel.GetFilterContents(selectedKeywords, OperationType, () =>
            {
                listAdapter.NotifyDataSetChanged();
            });

            RefreshRedDot();
        }


        /// <summary>
        /// The first keyword's StatusString is the template id, and an empty id does nothing.
        /// Online, the form is fetched and its first error is shown if any. Offline, the cached
        /// form stored under the action-forms tag plus the template id is used through DeepCopy. If
        /// it is missing, the user sees "form not available".
        /// </summary>
        private void ShowActionForm(List<FilterOption> selectedKeywords)
        {
            if (string.IsNullOrEmpty(selectedKeywords[0].StatusString))
            {
                return;
            }
            if (CrossConnectivity.Current.IsConnected)
            {
                ShowLoading();
                ViewModel2.GetActionForm(selectedKeywords[0].StatusString, (ActionCreateResponse actionresponse) =>
                {
                    HideLoading();
                    if (actionresponse != null)
                    {
                        if (actionresponse.Errors.Count <= 0)
                        {
                            this.ShowNewAuditController(selectedKeywords[0].StatusString, actionresponse.Entity, ViewModel2.OverViewLayoutType);
                        }
                        else
                        {
                            CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Error.Localised(), actionresponse.Errors[0].Message.Localised(), null, null, true, null, null);
                        }
                    }
                    else
                    {
                        CommonFunctionality.alertDialogShow(this, DisplayStrings.Login.Failure.Localised(), DisplayStrings.Common.GeneralError.Localised(), null, null, true, null, null);
                    }
                });
            }
            else
            {
                ShowLoading();
                ActionCreateResponse formData = RealmManager.GetObject<ActionCreateResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.ActionForms) + selectedKeywords[0].StatusString);

                ActionCreateResponse viewdata = (formData == null) ? null : formData.DeepCopy();
                if (viewdata != null)
                {
                    this.ShowNewAuditController(selectedKeywords[0].StatusString, viewdata.Entity, ViewModel2.OverViewLayoutType);
                }
                else
                {
                    CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Warning.Localised(), DisplayStrings.Common.FormNotAvailable.Localised(), null, null, true, null, null);
                }
                HideLoading();
            }
        }


        /// <summary>
        /// Same flow as ShowActionForm, but for finding templates under the finding-forms tag.
        /// </summary>
        private void ShowFindingsForm(List<FilterOption> selectedKeywords)
        {
            if (string.IsNullOrEmpty(selectedKeywords[0].StatusString))
            {
                return;
            }

            if (CrossConnectivity.Current.IsConnected)
            {
                ShowLoading();
                ViewModel2.GetFindingForm(selectedKeywords[0].StatusString, (FindingCreateResponse findingresponse) =>
                {
                    HideLoading();
                    if (findingresponse != null)
                    {
                        if (findingresponse.Errors.Count <= 0)
                        {
                            this.ShowNewAuditController(selectedKeywords[0].StatusString, findingresponse.Entity, ViewModel2.OverViewLayoutType);
                        }
                        else
                        {
                            CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Error.Localised(), findingresponse.Errors[0].Message.Localised(), null, null, true, null, null);
                        }
                    }
                    else
                    {
                        CommonFunctionality.alertDialogShow(this, DisplayStrings.Login.Failure.Localised(), DisplayStrings.Common.GeneralError.Localised(), null, null, true, null, null);
                    }
                });
            }
            else
            {
                ShowLoading();
                FindingCreateResponse formData = RealmManager.GetObject<FindingCreateResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.FindingForms) + selectedKeywords[0].StatusString);
                FindingCreateResponse viewdata = (formData == null) ? null : formData.DeepCopy();
                if (formData != null)
                {
                    this.ShowNewAuditController(selectedKeywords[0].StatusString, viewdata.Entity, ViewModel2.OverViewLayoutType);
                }
                else
                {
                    CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Warning.Localised(), DisplayStrings.Common.FormNotAvailable.Localised(), null, null, true, null, null);
                }
                HideLoading();
            }

        }


        /// <summary>
        /// Delegate of the record-type chooser. OpenOptions sets ViewModel2.OverViewLayoutType
        /// before showing it, and that value decides whether an action or a finding form is loaded.
        /// </summary>
        private void ApplySelectedFilterList1(FilterOperationType OperationType, List<FilterOption> selectedKeywords)
        {
            if (this.ViewModel2.OverViewLayoutType == OverviewTypes.Actions)
            {
                ShowActionForm(selectedKeywords);
            }
            else
            {
                ShowFindingsForm(selectedKeywords);
            }
        }



        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            try
            {
                switch (requestCode)
                {
                    // Request 10 returns speech-recognition results. The first result is appended
                    // to the current search text and cut to the voice-search limit; for example,
                    // "abc" plus "defg" with a limit of 5 gives "abcde".
                    case 10:
                        IList<string> results = data.GetStringArrayListExtra(Android.Speech.RecognizerIntent.ExtraResults);
                        if (results.Count != 0)
                        {
                            string spokenText = SearchText.Text + results[0];
                            if (spokenText.Length > EvmeriaConstants.MaxLimitOfCharactersForVoiceSearch)
                            {
                                spokenText = spokenText.Substring(0, EvmeriaConstants.MaxLimitOfCharactersForVoiceSearch);
                            }
                            SearchText.Text = spokenText;
                        }
                        break;
                    // Request 101 is used by every detail and create screen started here. The list
                    // is reloaded only when the result is Ok, but the adapter is always redrawn.
                    case 101:
                        try
                        {
                            if (resultCode == Result.Ok)
                            {
                                this.LoadAuditList();
                            }

                            listAdapter.NotifyDataSetChanged();
                        }
                        catch (Exception)
                        {
                            listAdapter?.NotifyDataSetChanged();
                        }
                        break;
                }
            }
            catch (Exception)
            {
                listAdapter?.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Leaves search mode. It restores the title bar and strip and empties the box and both
        /// cached search strings, so the next typed text is not skipped as a duplicate. It then
        /// restores the unsearched results into the adapter and re-adds the paging scroll listener.
        /// </summary>
        private void Cancelbtn_Click(object sender, EventArgs e)
        {
            ListRecycler.Visibility = ViewStates.Visible;
            NoResults.Visibility = ViewStates.Gone;
            this.SearchBarView.Visibility = ViewStates.Gone;
            this.TitleBarView.Visibility = ViewStates.Visible;
            SortFilter.Visibility = ViewStates.Visible;
            this.SearchText.Text = "";
            searchText = "";
            _searchText = "";
            RemoveSearchFragment();
            auditListViewModel.ShowOriginalResultsOnCancelSearch(() =>
            {
            });

            listAdapter.replaceAll(auditListViewModel.FilteredRecordModelArray);
            listAdapter.NotifyDataSetChanged();
            ListRecycler.AddOnScrollListener(onScrollListener);
            this.onHideKeyBoard();
        }

        private void onHideKeyBoard()
        {
            try
            {
                var inputMethodManager = (Android.Views.InputMethods.InputMethodManager)GetSystemService(InputMethodService);
                inputMethodManager.HideSoftInputFromWindow(ListRecycler.WindowToken, Android.Views.InputMethods.HideSoftInputFlags.NotAlways);
            }
            catch (Exception ex)
            {
                Console.Write(ex);
            }
        }

        /// <summary>
        /// Ignores an edit that leaves the text equal to the last processed value. For example,
        /// typing "ab" and then restoring "ab" after a deletion does not search twice. Search runs
        /// only while the search bar is visible, so setting the text while hidden does not filter.
        /// </summary>
        private void SearchText_TextChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
        {

            this.searchText = e.Editable.ToString();
            if (_searchText == searchText)
            {
                return;
            }
            _searchText = searchText;
            if (SearchBarView.Visibility == ViewStates.Visible)
            {
                auditListViewModel.FilterSearchResults(searchText, () =>
                {
                });
            }

        }

        /// <summary>
        /// Does nothing while either sheet is showing. It builds a location breadcrumb model from
        /// the cached organisation tree, or requests the tree when none is cached. That model is
        /// wired into the record filter view model as a multi-select location picker pre-filled
        /// from saved values. The filter sheet is then shown; it cannot be dismissed by tapping
        /// outside.
        /// </summary>
        private void Filter_Click(object sender, EventArgs e)
        {
            try
            {
                if (sortDialogFragment != null && sortDialogFragment?.Dialog?.IsShowing == true && !sortDialogFragment.IsRemoving)
                {
                    return;
                }
                if (filterDialogFragment != null && filterDialogFragment?.Dialog?.IsShowing == true && !filterDialogFragment.IsRemoving)
                {
                    return;
                }

                BreadCrumTabViewModel locationViewModel;
                string tabTitle = DisplayStrings.Audit.Location.Localised();

                locationViewModel = new BreadCrumTabViewModel(tabTitle, new List<string> { "LocationType" }, new List<BreadCrumModel>(), true, true, 0, "DataFieldOrganisationUnit", false);
                locationViewModel.isTabBarDisabled = true;
                locationViewModel.Title = locationViewModel.DataSource[0]?.SectionTitle;

                var model = RealmManager.GetObject<GetTreeResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.GetTreeTag));
                if (model != null)
                {
                    locationViewModel.ConstructDataSource(new List<string> { "LocationType" }, model);
                    locationViewModel.CrumViewModels[0] = locationViewModel.CrumViewModels[0];
                }
                else
                {

                    ShowLoading();
                    locationViewModel.GetTreePOSTAPI((errorList) =>
                    {
                        HideLoading();
                        if (errorList == null || errorList.Count <= 0)
                        {
                            if (locationViewModel.CrumViewModels.Count > 0)
                            {
                                locationViewModel.CrumViewModels[0] = locationViewModel.CrumViewModels[0];
                            }
                        }
                    });
                }


                // Expects a "hierarchicalList" filter model in the data source. Its alias is used
                // below to pre-select the saved location values.
                viewModel.locationFilterModel = viewModel.DataSource.Find(x => x.Type == "hierarchicalList");
                viewModel.breadCrumTabViewModel = locationViewModel.CrumViewModels.First();
                viewModel.breadCrumTabViewModel.isSingleSelection = false;

                viewModel.breadCrumTabViewModel.SelectedBreadCrumModels.AddRange(viewModel.GetOrganisationstructureValues("LocationType", viewModel.locationFilterModel.alias));

                viewModel.Title = DisplayStrings.Common.FilterBy.Localised();
                viewModel.ApplyFilterDelegate = OnApplyRecordFilter;
                filterDialogFragment = null;
                filterDialogFragment = new AuditBottomSheetFilterFragment<FiltersSectionList, FilterItemViewHolder>(viewModel.SectionDataSource, Resource.Layout.NewAuditChildCell, DisplayStrings.Common.FilterBy.Localised(), DisplayStrings.Common.Done.Localised(), DisplayStrings.Common.ClearAll.Localised(), viewModel, this);
                filterDialogFragment.isClearAll = true;
                filterDialogFragment.TabClickedListener = TabClicked;
                filterDialogFragment.ApplyChanges = ApplyChanges;
                filterDialogFragment.Cancelable = false;
                filterDialogFragment.SelectedFilterValueListner = SelectedFilterValueListner;
                filterDialogFragment.Show(this.SupportFragmentManager, filterDialogFragment.Tag);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Done handler of the filter sheet. The icon reflects whether a filter was applied, then
        /// the view model applies it.
        /// </summary>
        void ApplyChanges(bool isfilterapplied)
        {
            if (!isfilterapplied)
            {
                this.FilterImage.SetImageResource(Resource.Drawable.Icon_Filter_Selected);
            }
            else
            {
                this.FilterImage.SetImageResource(Resource.Drawable.Icon_filter_red);
            }

            auditListViewModel.ApplyFilter();


        }


        void TabClicked(object arg1, int arg2)
        {
            this.filterDialogFragment.SetFlatList(arg2);
        }

        /// <summary>
        /// Filters the list by the chosen value and copies the filtered array into the adapter.
        /// </summary>
        void SelectedFilterValueListner(object keyfilter, int tabpos)
        {

            auditListViewModel.FilterSearchResults((string)keyfilter, () =>
            {

            });


            listAdapter.NotifyDataSetChanged();

            listAdapter.replaceAll(auditListViewModel.FilteredRecordModelArray);
            listAdapter.NotifyDataSetChanged();
        }

        void ApplyFilters()
        {
            auditListViewModel.ApplyFilter();
        }

        private void OnApplyRecordFilter()
        {
            this.FilterImage.SetImageResource(Resource.Drawable.Icon_filter_red);
        }


        /// <summary>
        /// Opens the sort sheet for the current kind, unless a sheet is already showing. The saved
        /// first sort entry becomes the selected keyword. With no saved sort, the first field of
        /// the stored field list is set to "Asc" and selected, and every other field is set to
        /// "None" in Realm. For example, fields [Title, State] give Title Asc and State None.
        /// </summary>
        private void SortButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.filterDialogFragment != null && this.filterDialogFragment?.Dialog?.IsShowing == true && !this.filterDialogFragment.IsRemoving)
                {
                    return;
                }
                if (this.sortDialogFragment != null && this.sortDialogFragment?.Dialog?.IsShowing == true && !this.sortDialogFragment.IsRemoving)
                {
                    return;
                }

                FilterViewModel filterViewModel = null;
                if (auditListViewModel.RecordTypeTitle() == FilterTypes.Actions)
                {

                    SavedFilter filtersavedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.ActionFilterTag));
                    var realmFilter = filtersavedData.Sort.Count > 0 ? filtersavedData.Sort[0] : null;
                    if (realmFilter != null)
                    {
                        var selectedOption = new FilterOption(realmFilter.displayName, -1, realmFilter.alias, realmFilter.sorting);
                        auditListViewModel.SelectedSortKeywords.Clear();
                        auditListViewModel.SelectedSortKeywords.Add(selectedOption);
                    }
                    else
                    {
                        FilterListResponse filterListResponse = RealmManager.GetObject<FilterListResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.ActionFilterTag));

                        int j = 0;
                        foreach (var option in filterListResponse.fields)
                        {
                            if (j == 0)
                            {
                                RealmManager.Update(() => { option.sorting = "Asc"; });
                                var selectedOption = new FilterOption(option.displayName, -1, option.alias, option.sorting);
                                auditListViewModel.SelectedSortKeywords.Clear();
                                auditListViewModel.SelectedSortKeywords.Add(selectedOption);
                            }
                            else
                            {
                                RealmManager.Update(() => { option.sorting = "None"; });
                            }
                            j = 1;
                        }
                    }
                    filterViewModel = LoadBottomSheets(FilterDataType.Sort, FilterOperationType.StatusFilter, DisplayStrings.Common.Sort.Localised(), auditListViewModel.SelectedSortKeywords);

                }
                else if (auditListViewModel.RecordTypeTitle() == FilterTypes.Findings)

                {
                    SavedFilter filtersavedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.FindingFilterTag));
                    var realmFilter = filtersavedData.Sort.Count > 0 ? filtersavedData.Sort[0] : null;
                    if (realmFilter != null)
                    {
                        var selectedOption = new FilterOption(realmFilter.displayName, -1, realmFilter.alias, realmFilter.sorting);
                        auditListViewModel.SelectedSortKeywords.Clear();
                        auditListViewModel.SelectedSortKeywords.Add(selectedOption);
                    }
                    else
                    {
                        FilterListResponse filterListResponse = RealmManager.GetObject<FilterListResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.FindingFilterTag));
                        int j = 0;
                        foreach (var option in filterListResponse.fields)
                        {
                            if (j == 0)
                            {
                                RealmManager.Update(() => { option.sorting = "Asc"; });
                                var selectedOption = new FilterOption(option.displayName, -1, option.alias, option.sorting);
                                auditListViewModel.SelectedSortKeywords.Clear();
                                auditListViewModel.SelectedSortKeywords.Add(selectedOption);
                            }
                            else
                            {
                                RealmManager.Update(() => { option.sorting = "None"; });
                            }
                            j = 1;
                        }
                    }
                    filterViewModel = LoadBottomSheets(FilterDataType.SortFindings, FilterOperationType.StatusFilter, DisplayStrings.Common.Sort.Localised(), auditListViewModel.SelectedSortKeywords);


                }
                else
                {
                    SavedFilter filtersavedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.NORLANIAFindingFilterTag));
                    var realmFilter = filtersavedData.Sort.Count > 0 ? filtersavedData.Sort[0] : null;
                    if (realmFilter != null)
                    {
                        var selectedOption = new FilterOption(realmFilter.displayName, -1, realmFilter.alias, realmFilter.sorting);
                        auditListViewModel.SelectedSortKeywords.Clear();
                        auditListViewModel.SelectedSortKeywords.Add(selectedOption);

                    }
                    else
                    {
                        FilterListResponse filterListResponse = RealmManager.GetObject<FilterListResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.NORLANIAFindingFilterTag));
                        int j = 0;
                        foreach (var option in filterListResponse.fields)
                        {
                            if (j == 0)
                            {
                                RealmManager.Update(() => { option.sorting = "Asc"; });
                                var selectedOption = new FilterOption(option.displayName, -1, option.alias, option.sorting);
                                auditListViewModel.SelectedSortKeywords.Clear();
                                auditListViewModel.SelectedSortKeywords.Add(selectedOption);
                            }
                            else
                            {
                                RealmManager.Update(() => { option.sorting = "None"; });
                            }
                            j = 1;
                        }
                    }
                    filterViewModel = LoadBottomSheets(FilterDataType.SortNORLANIAFindings, FilterOperationType.StatusFilter, DisplayStrings.Common.Sort.Localised(), auditListViewModel.SelectedSortKeywords);
                }

                // Sorting results go through ApplySelectedFilterList, which refilters the list and
                // refreshes the icons.
                filterViewModel.ApplyFilterDelegate = ApplySelectedFilterList;
                filterViewModel.DialogTile = DisplayStrings.Common.SortBy.Localised();

                filterViewModel.ApplyFilterDelegate = ApplySelectedFilterList;
                var list = filterViewModel.DataSource.First().Filters;
                this.sortDialogFragment = new BottomSheetFragment<FilterOption, SortItemViewHolder>(list, Resource.Layout.FilterTabChild, DisplayStrings.Common.SortBy.Localised(), DisplayStrings.Common.Done.Localised(), DisplayStrings.Common.Cancel.Localised(), 1, true, "");
                this.sortDialogFragment.ApplyChanges = ApplyFilter;
                this.sortDialogFragment.removeIremDecoration();
                this.sortDialogFragment.SetVisibilityGoneOne();
                this.sortDialogFragment.Cancelable = false;
                // Rows bind the cell model at their adapter position in section 0 of
                // filterViewModel, so the sheet list and the view model's first section must keep
                // the same order. Taps go to SelectedFilter.
                this.sortDialogFragment.Adapter = new ListAdapter<FilterOption, SortItemViewHolder>(list, (FilterOption item, SortItemViewHolder holder) =>
                {

                    holder.SetData(filterViewModel.GetFilterCellModel(0, holder.AdapterPosition), false, filterViewModel.GetSelectedFilters());
                }, Resource.Layout.RadioCell, SelectedFilter);
                this.sortDialogFragment.Show(this.SupportFragmentManager, this.sortDialogFragment.Tag);
            }
            catch (Exception)
            {

            }
        }



        public void ReloadTableView(int itemIndex, int section)
        {
        }

        /// <summary>
        /// Shows the record-type chooser used to create a new record. Actions use the action data
        /// type and every other kind uses the other one. The overview type is set here for
        /// ApplySelectedFilterList1. A tap runs SelectedOption2, which applies the choice.
        /// </summary>
        private void OpenOptions()
        {
            tabViewModel = null;
            string title = "";
            if (auditListViewModel.RecordTypeTitle() == FilterTypes.Actions)
            {
                ViewModel2.OverViewLayoutType = OverviewTypes.Actions;
                tabViewModel = new FilterTabViewModel(FilterDataType.SelectActionFindings, FilterOperationType.StatusFilter, null, true);
                title = DisplayStrings.Common.SelectRecordType.Localised();
            }
            else
            {
                ViewModel2.OverViewLayoutType = OverviewTypes.Findings;
                tabViewModel = new FilterTabViewModel(FilterDataType.SelectAudits, FilterOperationType.StatusFilter, null, true);
                title = DisplayStrings.Common.SelectRecordType.Localised();
            }
            tabViewModel.DialogTile = title;
            tabViewModel.ApplyFilterDelegate = ApplySelectedFilterList1;
            List<FilterOption> selectTypes = tabViewModel.DataSource.First().Filters;

            this.DialogFragment1 = new BottomSheetFragment<FilterOption, ListAdapterViewHolder>(selectTypes, Resource.Layout.FilterTabChild, title, DisplayStrings.Common.Cancel.Localised(), "", 1, true, "");
            this.DialogFragment1.ApplyChanges = this.DismissOptions;
            this.DialogFragment1.removeIremDecoration();
            this.DialogFragment1.SetVisibilityGone();
            this.DialogFragment1.Adapter = new ListAdapter<FilterOption, ListAdapterViewHolder>(selectTypes, (FilterOption item, ListAdapterViewHolder holder) =>
            {
                holder.genericText.Text = item.Name;
            }, Resource.Layout.FilterCell2, SelectedOption2);
            this.DialogFragment1.Show(this.SupportFragmentManager, this.DialogFragment1.Tag);
        }

        private void DismissOptions()
        {

        }
        /// <summary>
        /// Static, so shared by every instance. It is true while a list fetch is in flight, and the
        /// scroll listener uses it to skip paging requests.
        /// </summary>
        public static bool IsLoading;

        /// <summary>
        /// Opens the create form for a new record. It passes recordtype, the template id as
        /// RecordSubTypeKey and the create form type derived from the overview type. It uses
        /// request code 101 so that a successful return reloads the list.
        /// </summary>
        void ShowNewAuditController(string templateId, Form form, OverviewTypes overviewTypes)
        {
            var intent = new Intent(this, typeof(ActionFindingsCreateActivity));
            AuditCreateViewModel viewModel = (new ActionFindingsCreateViewModel(form, recordtype
            , overviewTypes == OverviewTypes.Actions ? FormTypes.ActionsCreate : FormTypes.FindingsCreate));
            viewModel.overviewTypes = overviewTypes;
            viewModel.RecordSubTypeKey = templateId;
            AuditCreateActivity.ViewModel = null;
            AuditCreateActivity.ViewModel = viewModel;
            this.StartActivityForResult(intent, 101);
        }
        /// <summary>
        /// Closes the chooser, checks the tapped row in the first filter model, and applies it,
        /// which calls ApplySelectedFilterList1.
        /// </summary>
        private void SelectedOption2(FilterOption option, ListAdapterClickEventArgs args)
        {
            this.DialogFragment1.Dismiss();
            tabViewModel.filterModelArray.First().UpdateCheckedState(0, args.Position);
            tabViewModel.ApplySelectedFilterSortList();
        }

        AndroidX.AppCompat.Widget.PopupMenu menu;
        AndroidX.AppCompat.View.Menu.MenuPopupHelper menuHelper = null;

        /// <summary>
        /// The OK button clears PopVisible, so menuSetup can show the next dialog.
        /// </summary>
        private void ShowDownloadAlert(string msg, Context context)
        {
            CommonFunctionality.alertDialogWithOkButtonShow(context, "", msg, () =>
            {
                PopVisible = false;
            });


        }

        /// <summary>
        /// Id-based version of the tap flow. A record that is not downloaded is downloaded and
        /// opened, but only online. Downloaded actions and findings that are not create forms get
        /// the timestamp check online. GUID-keyed kinds online reach ShowActions. Every other case
        /// opens the record. CheckOptionsConditions reads the internalId field, not this method's
        /// parameter. The SyncPopup parameter is not read.
        /// </summary>
        public void ShowPossibleActions(int internalId, bool isDownloaded, string internalIdStr, bool isCreateForm, bool SyncPopup = false)
        {
            ShowLoading();
            this.TappedAuditId = string.IsNullOrEmpty(internalIdStr) ? internalId.ToString() : internalIdStr;

            if (!isDownloaded)
            {
                if (!CrossConnectivity.Current.IsConnected)
                {
                    RunOnUiThread(() => { HideLoading(); });
                    return;
                }

                this.DownloadAudit(internalId, null, (bool success) =>
                {
                    this.RunOnUiThread(() => { HideLoading(); });
                    if (success)
                    {
                        auditListViewModel.NavigateToRecordDetailPage(internalId.ToString(), false);
                    }
                }
                );
            }
            else
            {
                if (CrossConnectivity.Current.IsConnected && auditListViewModel.RecordListType != FilterTypes.NORLANIAFindings &&
                    auditListViewModel.RecordListType != FilterTypes.BSICAPs && !isCreateForm)
                {
                    auditListViewModel.GetRecordLastUpdateDetails(TappedAuditId, null, (bool _, List<string> errorList, List<ErrorsModel> errorModel) =>
                    {
                        this.RunOnUiThread(() => { HideLoading(); });
                        if (errorList == null)
                        {
                            var result = CheckOptionsConditions();

                            if (result == 0)
                            {
                                auditListViewModel.NavigateToRecordDetailPage(TappedAuditId, false);
                                return;
                            }
                            else if (result < 0)
                            {
                                auditListViewModel.GetChooseActionViewModel();
                                auditListViewModel.UpdateChooseActiontitle(DisplayStrings.OfflineSync.LocalChooseOption.Localised());
                                ShowOptionsMobileUpdates(DisplayStrings.OfflineSync.LocalChooseOption.Localised(), internalId, false);
                                return;
                            }
                            else if (result > 0)
                            {
                                auditListViewModel.GetChooseActionViewModel();
                                ((AuditListViewModel)auditListViewModel).UpdateChooseActiontitle(DisplayStrings.OfflineSync.RemoteChooseOption.Localised());
                                ShowOptionsWebUpdates(DisplayStrings.OfflineSync.RemoteChooseOption.Localised(), internalId, false);
                                return;
                            }
                        }
                        else
                        {
                            if (errorModel != null && errorModel.IsNoContentError())
                            {
                                BaseActivity.BaseActivity.ShowResponseWithoutTitle(this, errorModel, true, () =>
                                {
                                });
                            }
                            else
                            {
                                BaseActivity.BaseActivity.ShowResponseWithoutTitle(this, errorList, false);
                            }
                        }
                    });
                }
                else
                {
                    if (auditListViewModel.RecordListType == FilterTypes.NORLANIAFindings || auditListViewModel.RecordListType == FilterTypes.BSICAPs)
                    {
                        if (!CrossConnectivity.Current.IsConnected)
                        {
                            this.RunOnUiThread(() => { HideLoading(); });
                            auditListViewModel.NavigateToRecordDetailPage(TappedAuditId, false);
                            return;
                        }
                        this.RunOnUiThread(() => { HideLoading(); });
                        ShowActions();
                    }
                    else
                    {
                        this.RunOnUiThread(() => { HideLoading(); });
                        auditListViewModel.NavigateToRecordDetailPage(TappedAuditId, false);
                    }
                }
            }
        }

        private void ShowActions()
        {
        }



        public void HideLoadingIndicator(ActionShortFormPopViewModel viewModel)
        {
            this.HideLoading();

        }

        /// <summary>
        /// Finds the user's stored short form for the popup's id and wraps it in a preview view
        /// model, with this activity as popup delegate, then saves it. On failure, the error title
        /// from the model is shown. On success, the record in TappedAuditId is opened.
        /// </summary>
        public async void SaveActionShortForm(ActionShortFormPopViewModel viewModel, bool showDetailScreen)
        {
            PreviewViewModel previewViewModel = null;
            ActionShortFormViewModel actionFormViewModel = new ActionShortFormViewModel(RealmManager.GetList<ActionShortFormResponse>()
                .Where(x => x.Username == SharedAppManager.Instance.UserName).FirstOrDefault(o => o.Entity.InternalId == viewModel.internalID)?.Entity, "");
            previewViewModel = new PreviewViewModel(actionFormViewModel, SegementedType.Action);
            previewViewModel.RecordId = viewModel.internalID;
            previewViewModel.PreviewViewModelPopUpDelegate = this;
            await FindingsActionNetworkModel.SaveActionShortForm(previewViewModel, (shouldNavigateback, errorList) =>
            {
                viewModel?.Delegate?.HideLoadingIndicator(viewModel);
                if (errorList != null && errorList.Count > 0)
                {
                    HideLoading();
                    var model = (previewViewModel.dataSource?.GetModel() as ActionShortFormModel);
                    CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Error.Localised(), model?.GetErrorTitle(errorList), () =>
                    {
                    }, null, true, null, null);
                }
                else
                {
                    auditListViewModel.NavigateToRecordDetailPage(TappedAuditId, false);
                }
            }, true);
        }

        public void DownloadedActionShortForm(ActionShortFormPopViewModel viewModel, List<ErrorsModel> errorList)
        {
            auditListViewModel.NavigateToRecordDetailPage(TappedAuditId, false);
        }

        public void ShowAlert(ActionShortFormPopViewModel viewModel, string title, string erroMessage)
        {
            CommonFunctionality.alertDialogShow(this, title, erroMessage, null, null, true, null, null);
        }

        /// <summary>
        /// Looks up the short form by its database tag, then by the offline action-to-finding key.
        /// It shows the form's error title, and falls back to the generic response display if
        /// building that title throws. Every path opens TappedAuditId once the dialog is dismissed.
        /// </summary>
        public void ShowErrorResponse(ActionShortFormPopViewModel viewModel, List<ErrorsModel> errorList)
        {
            this.HideLoading();
            ActionShortFormResponse formData = RealmManager.GetObject<ActionShortFormResponse>(SharedAppManager.Instance.GetDatabaseTag(viewModel.internalID));

            if (formData == null)
            {
                formData = RealmManager.GetObject<ActionShortFormResponse>(FindingsActionNetworkModel.GetOfflineActionToFindings(viewModel.internalID));
            }
            if (formData != null)
            {
                try
                {
                    CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Error.Localised(), formData?.Entity.GetErrorTitle(errorList), () =>
                    {
                        auditListViewModel.NavigateToRecordDetailPage(TappedAuditId, false);
                    }, null, true, null, null);
                }
                catch
                {
                    BaseActivity.BaseActivity.ShowResponseWithoutTitle(this, errorList, true, () =>
                    {
                        auditListViewModel.NavigateToRecordDetailPage(TappedAuditId, false);
                    });
                }
            }
            else
            {
                BaseActivity.BaseActivity.ShowResponseWithoutTitle(this, errorList, true, () =>
                {
                    auditListViewModel.NavigateToRecordDetailPage(TappedAuditId, false);
                });
            }
        }

        public void ShowLoadingIndicator(ActionShortFormPopViewModel viewModel)
        {

            this.ShowLoading();
        }

        public void OpenLocalData(ActionShortFormPopViewModel viewModel)
        {
        }

        /// <summary>
        /// Returns null when the user has no stored short form with that id. Otherwise it returns a
        /// preview view model wired back to this activity.
        /// </summary>
        public PreviewViewModel GetPreviewViewModel(string actionID)
        {
            ActionShortFormModel model = RealmManager.GetList<ActionShortFormResponse>()
                .Where(x => x.Username == SharedAppManager.Instance.UserName).FirstOrDefault(o => o.Entity.InternalId == actionID)?.Entity;
            if (model == null)
            {
                return null;
            }
            PreviewViewModel previewViewModel = new PreviewViewModel(new ActionShortFormViewModel(model, ""), SegementedType.Action);
            previewViewModel.RecordId = actionID;
            previewViewModel.PreviewViewModelPopUpDelegate = this;
            return previewViewModel;
        }

        /// <summary>
        /// Entry from the findings save flow. The id is parsed as an integer, and the record is
        /// treated as already downloaded and not a create form.
        /// </summary>
        public void SaveFindingsDetail(string findingsID)
        {
            this.ShowPossibleActions(int.Parse(findingsID), true, null, false, true);
        }

        /// <summary>
        /// Uploads the saved attachments of a stored finding, using the app's external files
        /// directory. It does nothing when no detail, or no entity, is stored for that id.
        /// </summary>
        public async System.Threading.Tasks.Task UpdateReferences(string findingsID)
        {
            FindingsDetailResponse detailResponse = RealmManager.GetObject<FindingsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(findingsID));
            if (detailResponse == null || detailResponse?.Entity == null)
            {
                return;
            }
            AuditCreateViewModel auditCreateViewModel = new AuditCreateViewModel(detailResponse?.Entity);
            await AuditReferenceModel.UploadSavedAttachmentsData(Android.App.Application.Context.GetExternalFilesDir(null).ToString(), int.Parse(findingsID), auditCreateViewModel, null);
        }

        public async void SaveFindingForm(string findingsID)
        {
            await FindingNetworkModel.SaveFindings(findingsID, this, () =>
            {
            }, true);
        }

        /// <summary>
        /// Saves with the last flag set to false. When saving completes, it hides loading and opens
        /// the record by internalId, unless the choose-option popup has been presented.
        /// </summary>
        public async void SaveFindingsActionsOnly(string findingsID)
        {
            await FindingNetworkModel.SaveFindings(findingsID, this, () =>
            {
                if (!IsVisibleSyncPopup)
                {

                    this.RunOnUiThread(() => { HideLoading(); auditListViewModel.NavigateToRecordDetailPage(internalId.ToString(), false); });
                }
            }, false);
        }

        public void ShowLoadingIndicator()
        {
            this.ShowLoading();
        }

        public void ShowFindingsDetailScreen(string internalID)
        {
        }

        /// <summary>
        /// For a preview view model, builds an error header from the record type and title, read
        /// from PlainValue first and Value.ValueStr as the fallback, followed by the numbered
        /// server errors. OK opens the record by internalId. Any exception, or any other sender
        /// type, falls back to the generic error display, which opens the record when dismissed.
        /// </summary>
        public void ShowResponseError(object obj, List<ErrorsModel> errorsModels)
        {
            this.HideLoading();
            if (obj is PreviewViewModel)
            {
                try
                {
                    var model = (obj as PreviewViewModel).dataSource?.GetModel() as ActionShortFormModel;
                    var actionOrFindingTitle = model?.Fields?.Where(x => x.Name == DatafieldName.Title)?.ToList()?.Find(x => x.Name == DatafieldName.Title)?.PlainValue;
                    var type = model?.Fields?.Where(x => x.Name == DatafieldName.RecordType)?.ToList()?.Find(x => x.Name == DatafieldName.RecordType)?.PlainValue;
                    if (string.IsNullOrEmpty(actionOrFindingTitle))
                    {
                        try
                        {
                            actionOrFindingTitle = model?.Fields?.Where(x => x.Name == DatafieldName.Title)?.ToList()?.Find(x => x.Name == DatafieldName.Title)?.Value.ValueStr;
                        }
                        catch { }
                    }
                    if (string.IsNullOrEmpty(type))
                    {
                        try
                        {
                            type = model?.Fields?.Where(x => x.Name == DatafieldName.RecordType)?.ToList()?.Find(x => x.Name == DatafieldName.RecordType)?.Value.ValueStr;
                        }
                        catch { }
                    }
                    string errorMessage = "";
                    errorMessage += string.Format(DisplayStrings.Audit.AuditActionFindingError.Localised(), type ?? "", actionOrFindingTitle);
                    errorMessage += "\n";
                    for (int i = 0; i < errorsModels.Count; i++)
                    {
                        errorMessage += (i + 1).ToString() + ". " + errorsModels[i].Message;
                        if (i < errorsModels.Count - 1)
                        {
                            errorMessage += "\n";
                        }
                    }
                    CommonFunctionality.alertDialogShowWithYesNo(this, DisplayStrings.Common.Error.Localised(), errorMessage, DisplayStrings.Common.Ok.Localised(), DisplayStrings.Common.Cancel.Localised(), (res) =>
                    {
                        if (res)
                        {
                            auditListViewModel.NavigateToRecordDetailPage(internalId.ToString(), false);
                        }
                    });
                }
                catch
                {
                    BaseActivity.BaseActivity.ShowResponseError(this, errorsModels, () =>
                    {
                        auditListViewModel.NavigateToRecordDetailPage(internalId.ToString(), false);
                    });
                }
            }
            else
            {
                BaseActivity.BaseActivity.ShowResponseError(this, errorsModels, () =>
                {
                    auditListViewModel.NavigateToRecordDetailPage(internalId.ToString(), false);
                });
            }
        }

        public void ShowActionView(ChooseActionViewModel model, IChooseActionSource chooseActionSource, bool showDetailScreen)
        {
            PresentChooseOptionViewController(model, chooseActionSource);
        }

        /// <summary>
        /// Marks the sync popup visible and builds one radio option per cell of the choose-action
        /// view model, with StatusCode i + 1. Continue starts disabled until a row is tapped.
        /// </summary>
        private void PresentChooseOptionViewController(ChooseActionViewModel viewModel, IChooseActionSource chooseActionSource, bool showDetailScreen = false)
        {
            if (chooseActionSource is ActionShortFormPopViewModel)
                (chooseActionSource as ActionShortFormPopViewModel).Delegate = this;
            IsSyncPopupVisible();

            if (chooseActionSource is ActionShortFormPopViewModel)
            {
                ActionShortFormPopViewModel actionFormViewModel = (chooseActionSource as ActionShortFormPopViewModel);
                actionFormViewModel.Delegate = this;
                actionFormViewModel.showDetailScreen = showDetailScreen;
            }

            List<FilterOption> types = new List<FilterOption>();
            filtersSectionList1 = new FiltersSectionList();
            for (int i = 0; i < viewModel.RowCount; i++)
            {
                FilterOption option = new FilterOption(viewModel.GetCellViewModel(i).Text, i + 1, "", "");
                types.Add(option);
            }
            filtersSectionList1.Filters = new List<FilterOption>();
            filtersSectionList1.Filters.AddRange(types);
            List<FiltersSectionList> Filtersection = new List<FiltersSectionList>();
            Filtersection.Add(filtersSectionList1);
            this.UpdatetoWebDialogFragment = null;
            this.UpdatetoWebDialogFragment = new BottomSheetFragment<FilterOption, SortItemViewHolder>(types, Resource.Layout.FilterTabChild, "", DisplayStrings.Common.NORLANIAContinue.Localised(), DisplayStrings.Common.Cancel.Localised(),
                                            1, true, viewModel.Title);
            // Maps the selected row index to the option index, swapping 0 and 2: row 0 sends 2,
            // row 2 sends 0 and row 1 stays 1. FindIndex gives -1 when nothing is selected, and
            // that -1 is passed on; the ?? 0 applies only when Filters is null.
            this.UpdatetoWebDialogFragment.ApplyChanges += () =>
            {
                int selectedIndex = filtersSectionList1.Filters?.FindIndex(x => x.IsSelected) ?? 0;
                if (selectedIndex == 2)
                {
                    selectedIndex = 0;
                }
                else if (selectedIndex == 0)
                {
                    selectedIndex = 2;
                }
                chooseActionSource.OptionSelected(selectedIndex);
            };
            this.UpdatetoWebDialogFragment.Adapter = new ListAdapter<FilterOption, SortItemViewHolder>(types, (FilterOption item, SortItemViewHolder holder) =>
            {
                holder.SetData(item, false, this.DoneEnable);
            }, Resource.Layout.RadioCell, (FilterOption arg1, ListAdapterClickEventArgs arg2) =>
             {
                 foreach (FilterOption filter in this.filtersSectionList1.Filters)
                 {
                     if (filter.Name == arg1.Name)
                     {
                         filter.IsSelected = true;
                         this.UpdatetoWebDialogFragment.EnableApply(true, "");
                     }
                     else
                     {
                         filter.IsSelected = false;
                     };
                 }
                 this.UpdatetoWebDialogFragment.Adapter.NotifyDataSetChanged();
             }, false);
            this.UpdatetoWebDialogFragment.Show(this.SupportFragmentManager, this.UpdatetoWebDialogFragment.Tag);
            this.UpdatetoWebDialogFragment.EnableApply(false, Helper.GetColorString(this, Resource.Color.DisableColor));
        }

        /// <summary>
        /// Sets the flag that stops SaveFindingsActionsOnly from navigating, and hides loading
        /// because the popup replaces the loading indicator.
        /// </summary>
        private void IsSyncPopupVisible()
        {
            IsVisibleSyncPopup = true;
            this.HideLoading();
        }

        private void IsSyncPopupdismissed()
        {
            IsVisibleSyncPopup = false;
            this.HideLoading();
        }

    }
}
