/*
 * Drives an Android screen that lists audits, with paging, search, filter and sort, and lets the
 * user download, open, sync or delete the local copy of each audit. OnCreate builds the views and
 * a UnifiedAuditListViewModel, then loads the list either from stored downloads or from the server
 * into a RecyclerView adapter. Both the view model and the adapter are static, so every handler
 * and every later instance of the activity share them. Tapping a row runs a chain of callbacks:
 * LoadAPI, then CompareDateAndCheckForUpdate, then CheckForUpdate and CheckLastUpdateTime, which
 * compare local and server timestamps and either open AuditLandingActivity or show a dialog to
 * choose which copy wins. Search, filter and sort each change the view model's selection, reset
 * the scroll listener's previousTotal and then refresh the adapter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Speech;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Core.Text;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Android.Views.Animations;
using SYDALIX.Configuration;
using SYDALIX.Controller.Audit;
using SYDALIX.Controller.BaseActivity;
using SYDALIX.Controller.HomeActivity;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Unified.AuditLanding;
using SYDALIX.Utility;
using AlteRix;
using AlteRix.Services;
using FFImageLoading;
using Plugin.Connectivity;
using AndroidX.Fragment.App;
using Xamarin.Essentials;
using Realms;
using PopupMenu = AndroidX.AppCompat.Widget.PopupMenu;

namespace SYDALIX.UnifiedAudit.AuditListing
{
    /// <summary>
    /// Portrait-only activity. Its adapter positions double as indexes into adapter._list, which
    /// every download, sync and delete handler below uses to find the audit id.
    /// </summary>
    [Activity(Label = "AuditListingActivity", Theme = "@style/AppTheme.Launcher", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class AuditListingActivity : BaseActivity
    {
        #region Properties
        /// <summary>
        /// Set by LoadBottomSheets. After Filter_Click or SortButton_Click it refers to the same
        /// instance as FilterViewModel.
        /// </summary>
        protected FilterViewModel filterViewModel;
        private UnifiedAuditModel unifiedAuditModel;
        /// <summary>
        /// Static and overwritten by each flow that looks up a local audit (SelectedItem, LoadAPI,
        /// CheckLastUpdateTime, CheckIsDownloaded). Later steps such as SaveDataToServer and
        /// DeleteAndLoadAPIAndOpenLanding use whichever instance was stored last.
        /// </summary>
        private static UniFiedAuditCreateViewModel uniFiedAuditCreateViewModel;
        /// <summary>
        /// Local copy of the audit found by the last GetObject call. CompareDateAndCheckForUpdate
        /// reads its AuditModel dates, so a lookup must run before it.
        /// </summary>
        private static UnifiedAuditCreateResponse unifiedAuditCreateResponse;
        protected Button FilterButton;
        protected Button SortButton;
        protected ImageButton HomeIcon;
        protected ImageButton SearchIcon;
        protected ImageButton Mic;
        protected RelativeLayout FilterLayout;
        protected RelativeLayout SortLayout;
        protected View TitleBarView;
        protected View SortFilter;
        protected View SearchBarView;
        protected View HeaderBar;
        protected TextView Heading;
        protected TextView Cancelbtn;
        protected TextView errormessage;
        protected TextView noDataFound;
        protected ImageView SortIndicator;
        protected ImageView FilterIndicator;
        protected ProgressBar progress;
        protected ProgressBar RecyclerprogressBar;

        /// <summary>
        /// Static, so it outlives one activity instance. Initilize replaces it on every OnCreate.
        /// </summary>
        protected static UnifiedAuditListViewModel unifiedAuditListViewModel;
        private RecyclerView recyclerView;
        private RecyclerView.LayoutManager recyclerviewManager;
        /// <summary>
        /// Static list adapter whose _list is indexed by click positions throughout. LoadAuditList
        /// tests it for null to decide between SetAdapter and ClearAndSetAdapter.
        /// </summary>
        private static ListAdapter<UnifiedRecordListModel, AuditListingItemViewHolder> adapter;
        private List<UnifiedAuditListModel> data;
        private List<FilterOption> FilterOptionList = new List<FilterOption>();
        private List<FilterOption> SortOptionList = new List<FilterOption>();
        /// <summary>
        /// Sort bottom sheet, rebuilt on every tap of the sort layout.
        /// </summary>
        protected BottomSheetFragment<FilterOption, UnifiedFilterItemViewHolder> DialogFragment;
        /// <summary>
        /// Filter bottom sheet with tabs, rebuilt on every tap of the filter layout.
        /// </summary>
        protected TabBottomSheetFragment<FilterOption, UnifiedFilterItemViewHolder> FilterDialogFragment;
        public bool IsFromCards = false;
        public string CardType = "";
        /// <summary>
        /// Assigned from LoadBottomSheets in Filter_Click, which also sets filterViewModel, so both
        /// fields point to the same filter model.
        /// </summary>
        private FilterViewModel FilterViewModel;
        private bool filterApplied = false;
        private bool sortApplied = false;
        private ImageView SortImage;
        private ImageView FilterImage;
        private CShowProgress cShowProgressBar;
        protected EditText SearchText;
        /// <summary>
        /// Row index saved when the popup opens, because Popupmenu_MenuItemClick receives only the
        /// menu item and not the row.
        /// </summary>
        private int DeleteItemPos;
        private XamarinRecyclerViewOnScrollListener onScrollListener;
        /// <summary>
        /// Index of the sort option that was last preselected or tapped in the sort sheet.
        /// </summary>
        private int selectedSortPosition;
        private System.Threading.CancellationTokenSource _tokenSource;
        private System.Timers.Timer timer;
        private bool isRunning;
        /// <summary>
        /// Header title taken from the launching intent and passed on as the "title" extra to every
        /// AuditLandingActivity this screen opens.
        /// </summary>
        private string title;

        #endregion

        #region Processing methods

        /// <summary>
        /// Order matters: the layout must be set before Initilize looks up views, and Initilize
        /// must create the view model and RecyclerView before LoadAuditList uses them.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_auditListing);
            Initilize();
            LoadAuditList();
            StartSession();
        }

        /// <summary>
        /// Target of the view model's RequestLoadMore callback. While searching, both record arrays
        /// are emptied first, so the reload replaces the results instead of adding to them.
        /// </summary>
        private void LoadMore(bool arg1, bool isClick)
        {
            if (SearchBarView.Visibility ==
                ViewStates.Visible)
            {
                unifiedAuditListViewModel.FilteredRecordModelArray.Clear();
                unifiedAuditListViewModel.RecordModelDisplayArray.Clear();
            }

            LoadAuditList();
        }

        /// <summary>
        /// Reloads the whole list. Offline, it reads downloaded audits; online, it fetches from the
        /// server. Both paths then refresh the filter and sort indicators through CallFilterAPI.
        /// The progress overlay shown here is hidden by SetAdapter, by the empty or error branches,
        /// or by the catch.
        /// </summary>
        public void LoadAuditList()
        {
            cShowProgressBar = CShowProgress.getInstance();
            cShowProgressBar.showProgress(this);

            recyclerView.Visibility = ViewStates.Visible;
            noDataFound.Visibility = ViewStates.Gone;
            try
            {
                // Tags the request so the view model knows which record type it is listing.
                unifiedAuditListViewModel.RecordListType = "UnifiedAudit";

                if (!CrossConnectivity.Current.IsConnected)
                {
                    // Offline, only audits already stored on the device are listed, and the
                    // adapter is rebuilt when they are ready.
                    unifiedAuditListViewModel.GetDowunloadedList(() =>
                    {
                        SetAdapter();
                    });

                    CallFilterAPI();
                    cShowProgressBar.hideProgress();
                }
                else
                {
                    unifiedAuditListViewModel.GetUnifiedAuditList(errorList =>
                    {
                        if (errorList == null)
                        {
                            // A zero page count from the server means there are no records, so the
                            // no-data text replaces the list.
                            if (unifiedAuditListViewModel.TotalPageCount > 0)
                            {
                                // Both branches build a fresh adapter. ClearAndSetAdapter first
                                // drops the reference left over from an earlier load or activity
                                // instance.
                                if (adapter == null)
                                {
                                    SetAdapter();
                                }
                                else
                                {
                                    ClearAndSetAdapter();
                                }

                                noDataFound.Visibility = ViewStates.Gone;
                                recyclerView.Visibility = ViewStates.Visible;
                            }
                            else
                            {
                                recyclerView.Visibility = ViewStates.Gone;
                                noDataFound.Visibility = ViewStates.Visible;
                                cShowProgressBar.hideProgress();
                            }

                            CallFilterAPI();
                        }
                        else
                        {
                            cShowProgressBar.hideProgress();

                            // A failed list load shows the extracted error. Its confirm action
                            // logs out and launches the device home screen through ActionMain with
                            // CategoryHome.
                            CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Error.Localised(),
                                CommonFunctionality.ExtractErrorMessage(errorList), () =>
                                {
                                    Logout();
                                    Intent startMain = new Intent(Intent.ActionMain);
                                    startMain.AddCategory(Intent.CategoryHome);
                                    startMain.SetFlags(Intent.Flags);
                                    StartActivity(startMain);
                                }, null);
                        }
                    });
                }
            }
            catch (Exception e)
            {
                cShowProgressBar.hideProgress();
            }
        }

        /// <summary>
        /// Binds FilteredRecordModelArray to rows of cell_item_auditlisting, routes row clicks to
        /// SelectedItem, and ends the loading overlay that LoadAuditList started.
        /// </summary>
        private void SetAdapter()
        {
            adapter = new ListAdapter<UnifiedRecordListModel, AuditListingItemViewHolder>(
                unifiedAuditListViewModel.FilteredRecordModelArray, (audit, holder) =>
                {
                    holder.SetData(audit);
                }, Resource.Layout.cell_item_auditlisting, SelectedItem);

            recyclerView.SetAdapter(adapter);

            cShowProgressBar.hideProgress();
        }

        /// <summary>
        /// Clears the static adapter and then rebuilds it through SetAdapter. Any exception is
        /// swallowed.
        /// </summary>
        private void ClearAndSetAdapter()
        {
            try
            {
                adapter = null;
                SetAdapter();
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Finds and wires all views. It creates the list view model with callbacks into this
        /// activity (record details, empty-list message, load more) and copies the current CardType
        /// and IsFromCards values into it.
        /// </summary>
        private void Initilize()
        {
            unifiedAuditListViewModel = new UnifiedAuditListViewModel()
            {
                GoToRecordDetailPage = GoToRecordDetails,
                ShouldShowEmptyListMessage = ShouldShowEmptyListMessage,
                CardType = CardType,
                IsFromCards = IsFromCards,
                RequestLoadMore = LoadMore
            };

            progress = FindViewById<ProgressBar>(Resource.Id.progress);
            recyclerView = FindViewById<RecyclerView>(Resource.Id.recycler_view);

            // Endless scrolling: the listener raises LoadMoreEvent as the user nears the end, and
            // the next page is requested only while the view model reports pages still unloaded.
            recyclerView.HasFixedSize = true;
            recyclerviewManager = new LinearLayoutManager(this);
            onScrollListener = new XamarinRecyclerViewOnScrollListener((LinearLayoutManager) recyclerviewManager);
            // This handler uses RecyclerprogressBar, which is assigned further down. That works
            // because the handler runs only on later scrolling, after Initilize has returned.
            onScrollListener.LoadMoreEvent += (sender, e) =>
            {
                if (!unifiedAuditListViewModel.GetALLpagesLoadedOrNot())
                {
                    RecyclerprogressBar.Visibility = ViewStates.Visible;
                    loadNextPage();
                }
            };
            recyclerView.AddOnScrollListener(onScrollListener);
            recyclerView.SetLayoutManager(recyclerviewManager);


            RecyclerprogressBar = FindViewById<ProgressBar>(Resource.Id.recyclerProgressBar);

            HeaderBar = (View) FindViewById(Resource.Id.HeaderBar);
            HomeIcon = (ImageButton) HeaderBar.FindViewById<ImageButton>(Resource.Id.BackIcon);
            // The back icon is chosen by drawable name from configuration and resolved by
            // reflection on Resource.Drawable. The name must match a field there, because GetField
            // returns null otherwise.
            string imageName = ConfigurationManager.Instance.Configuration.SettingBackButton;
            int iconNum = (int) typeof(Resource.Drawable).GetField(imageName).GetValue(
                null);
            HomeIcon.SetImageResource(iconNum);
            HomeIcon.Click += BackButtonClick;

            Heading = (TextView) HeaderBar.FindViewById<TextView>(Resource.Id.HeaderText);
            // May be null if the launching intent has no "title" extra. The value is forwarded
            // unchanged to the landing screens.
            title = this.Intent.GetStringExtra("title");
            Heading.Text = title;
            
            SearchBarView = (View) FindViewById(Resource.Id.SearchBarView);
            SearchText = (EditText) SearchBarView.FindViewById<EditText>(Resource.Id.SearchText);
            Mic = (ImageButton)SearchBarView.FindViewById<ImageButton>(Resource.Id.Mic);
            Mic.Click +=MicClick;
            
            // Each keystroke schedules a delayed search; pressing the keyboard's search action
            // reloads at once through HandleEditorAction.
            SearchText.TextChanged += SearchText_TextChangedAsync;
            SearchText.EditorAction += HandleEditorAction;
            Cancelbtn = (TextView) SearchBarView.FindViewById<TextView>(Resource.Id.Cancelbtn);
            Cancelbtn.Click += CancelClick;
            SearchText.Hint = DisplayStrings.Search.Placeholder.Localised();
            Cancelbtn.Text = DisplayStrings.Common.Cancel.Localised();

            SearchIcon = (ImageButton) HeaderBar.FindViewById<ImageButton>(Resource.Id.SearchIcon);
            SearchIcon.Click += SearchClick;

            SortFilter = (View) FindViewById(Resource.Id.SortFilter);
            SortButton = (Button) SortFilter.FindViewById<Button>(Resource.Id.Sortbtn);
            // The sort and filter buttons are made non-clickable and non-focusable so that taps
            // reach SortLayout and FilterLayout, which carry the click handlers.
            SortButton.Clickable = false;
            SortButton.Focusable = false;
            SortLayout = (RelativeLayout) SortFilter.FindViewById<RelativeLayout>(Resource.Id.SortLayout);

            SortImage = (ImageView) SortFilter.FindViewById<ImageView>(Resource.Id.SortImage);
            FilterImage = (ImageView) SortFilter.FindViewById<ImageView>(Resource.Id.FilterImage);

            FilterButton = (Button) SortFilter.FindViewById<Button>(Resource.Id.Filterbtn);
            FilterButton.Clickable = false;
            FilterButton.Focusable = false;

            SortLayout = (RelativeLayout) SortFilter.FindViewById<RelativeLayout>(Resource.Id.SortLayout);
            FilterLayout = (RelativeLayout) SortFilter.FindViewById<RelativeLayout>(Resource.Id.FilterLayout);
            SortLayout.Click += SortButton_Click;

            FilterLayout.Click += Filter_Click;


            SortImage.SetImageResource(Resource.Drawable.icSortByw);
            FilterImage.SetImageResource(Resource.Drawable.icFilter);
            FilterButton.Text = DisplayStrings.Common.FilterBy.Localised();
            SortButton.Text = DisplayStrings.Common.SortBy.Localised();

            errormessage = FindViewById<TextView>(Resource.Id.errormessage);

            noDataFound = FindViewById<TextView>(Resource.Id.no_data_screen);

            noDataFound.Text = DisplayStrings.Common.NoData.Localised();
        }

        /// <summary>
        /// Filters the current results by the search text, then reloads the list.
        /// </summary>
        private void OnTimerElapsed(Object sender, System.Timers.ElapsedEventArgs e)
        {
            unifiedAuditListViewModel.FilterSearchResults(SearchText.Text, () => adapter.NotifyDataSetChanged());
            LoadAuditList();
        }

        /// <summary>
        /// Same as OnTimerElapsed, but only while the search bar is showing.
        /// </summary>
        private void AfterTextChanging(object sender, AfterTextChangedEventArgs e)
        {
            if (SearchBarView.Visibility == ViewStates.Visible)
            {
                unifiedAuditListViewModel.FilterSearchResults(SearchText.Text, () => adapter.NotifyDataSetChanged());
                LoadAuditList();
            }
        }

        /// <summary>
        /// Requests the next page through the same GetUnifiedAuditList call and hides the footer
        /// spinner whether or not it fails. On success, the adapter's list is replaced with the
        /// whole FilteredRecordModelArray and redrawn on the UI thread.
        /// </summary>
        private void loadNextPage()
        {
            unifiedAuditListViewModel.GetUnifiedAuditList(errorList =>
            {
                RecyclerprogressBar.Visibility = ViewStates.Gone;
                {
                    if (errorList == null)
                    {
                        adapter.replaceAll(unifiedAuditListViewModel.FilteredRecordModelArray);
                        RunOnUiThread(() =>
                        {
                            adapter.NotifyDataSetChanged();
                        });
                    }
                }
            });
        }

        /// <summary>
        /// The keyboard's search key triggers an immediate reload, without the one-second delay
        /// used for typing.
        /// </summary>
        private void HandleEditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            if (e.ActionId == ImeAction.Search)
            {
                LoadAuditList();
            }
        }

        /// <summary>
        /// Starts speech input through the base activity. The recognized text comes back in
        /// OnActivityResult.
        /// </summary>
        private void MicClick(object sender, EventArgs e)
        {
            isRecording = false;
            StartRecording(Mic);
        }

        /// <summary>
        /// Handles the voice search result. The first recognition candidate becomes the search text
        /// and, when it is non-blank and the search bar is open, goes through the same one-second
        /// delayed search as typing.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            try
            {
                if (requestCode == VOICE && data != null)
                {
                    var speech = data.GetStringArrayListExtra(RecognizerIntent.ExtraResults);
                    if (speech != null && speech.Count != 0)
                    {
                        SearchText.Text = speech[0];
                        var searchString = SearchText.Text.Trim();

                        if (searchString.Length > 0 && SearchBarView.Visibility == ViewStates.Visible)
                        {
                            // Debounce: isRunning is set before the runnable is posted. The first
                            // runnable to fire while it is set filters, reloads and clears it;
                            // later runnables find it cleared and do nothing.
                            var h = new Handler();
                            Java.Lang.Runnable r = new Java.Lang.Runnable(() =>
                            {
                                if (isRunning)
                                {
                                    if (searchString == "")
                                    {
                                        onScrollListener.previousTotal = 0;
                                    }

                                    if (adapter != null)
                                        unifiedAuditListViewModel.FilterSearchResults(searchString,
                                            () => adapter.NotifyDataSetChanged());

                                    LoadAuditList();
                                    isRunning = false;
                                }
                            });

                            try
                            {
                                if (isRunning == false)
                                {
                                    isRunning = true;
                                }

                                // The search runs 1000 ms after the result arrives. If posting
                                // throws, the flag is reset so later searches are not blocked.
                                h.PostDelayed(r, 1000);
                            }
                            catch (Exception ex)
                            {
                                isRunning = false;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Debounces typing. Every change posts a runnable for 1000 ms later. For example, typing
        /// three letters within a second posts three runnables; the first to fire searches and
        /// clears isRunning, and the rest skip unless a newer change has set the flag again.
        /// </summary>
        private void SearchText_TextChangedAsync(object sender, Android.Text.TextChangedEventArgs e)
        {
            if (SearchBarView.Visibility == ViewStates.Visible)
            {
                var h = new Handler();
                Java.Lang.Runnable r = new Java.Lang.Runnable(() =>
                {
                    if (isRunning)
                    {
                        // An empty query resets previousTotal, so paging counts start over for the
                        // unfiltered list.
                        if (e.Text.ToString() == "")
                        {
                            onScrollListener.previousTotal = 0;
                        }

                        // Client-side filtering runs only once an adapter exists to redraw. The
                        // full reload follows in both cases.
                        if (adapter != null)
                            unifiedAuditListViewModel.FilterSearchResults(e.Text.ToString(),
                                () => adapter.NotifyDataSetChanged());

                        LoadAuditList();
                        isRunning = false;
                    }
                });

                try
                {
                    if (isRunning == false)
                    {
                        isRunning = true;
                    }

                    h.PostDelayed(r, 1000);
                }
                catch (Exception ex)
                {
                    isRunning = false;
                }
            }
        }

        /// <summary>
        /// First loads whatever the view model needs for filtering and sorting, then updates the
        /// two indicator icons to match the current selection.
        /// </summary>
        private async System.Threading.Tasks.Task CallFilterAPI()
        {
            await unifiedAuditListViewModel.GetRequiredAPIs();
            await CheckFilterSortApplied();
        }

        private async System.Threading.Tasks.Task CheckFilterSortApplied()
        {
            // Shows the highlighted filter icon while any filter is active.
            if (unifiedAuditListViewModel.CheckFilterApplied())
            {
                FilterImage.SetImageResource(Resource.Drawable.icFilterSelectedy);
            }
            else
            {
                FilterImage.SetImageResource(Resource.Drawable.icFilter);
            }

            // Any sort state other than "None" counts as an applied sort and colors the sort icon.
            if (unifiedAuditListViewModel.CheckSortApplied() != "None")
            {
                SortImage.SetImageResource(Resource.Drawable.icSortByColor);
            }
            else
            {
                SortImage.SetImageResource(Resource.Drawable.icSortByw);
            }
        }

        /// <summary>
        /// Hides the error text 4000 ms after the call, if it is still visible then.
        /// </summary>
        public void HideErrorMessage()
        {
            Handler h = new Handler();
            Java.Lang.Runnable r = new Java.Lang.Runnable(() =>
            {
                if (errormessage != null && errormessage.Visibility == ViewStates.Visible)
                {
                    errormessage.Visibility = ViewStates.Gone;
                }
            });

            h.PostDelayed(r, 4000);
        }

        /// <summary>
        /// Swaps the header and the sort/filter bar for the search bar. The search bar's visibility
        /// is the flag that LoadMore, the text handlers and OnActivityResult check.
        /// </summary>
        private void SearchClick(object sender, EventArgs args)
        {
            HeaderBar.Visibility = ViewStates.Gone;
            SortFilter.Visibility = ViewStates.Gone;
            SearchBarView.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Leaves search mode. Paging is reset, the view model restores the unsearched results, and
        /// the keyboard is hidden. The text is cleared while the search bar is still visible, so
        /// the text-change handler still schedules its delayed search for the empty string.
        /// </summary>
        private void CancelClick(object sender, EventArgs args)
        {
            onScrollListener.previousTotal = 0;
            SearchText.Text = "";
            unifiedAuditListViewModel.ShowOriginalResultsOnCancelSearch(() => adapter?.NotifyDataSetChanged());
            OnHideKeyBoard();
            SearchBarView.Visibility = ViewStates.Gone;
            HeaderBar.Visibility = ViewStates.Visible;
            SortFilter.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Back navigation always opens HomeActivity with a new intent instead of returning to the
        /// previous screen.
        /// </summary>
        public void BackButtonClick(object sender, EventArgs e)
        {
            Intent intent = new Intent(this, typeof(HomeActivity));
            StartActivity(intent);
        }

        /// <summary>
        /// The base method is not called, so the system back behavior is replaced by starting
        /// HomeActivity.
        /// </summary>
        public override void OnBackPressed()
        {
            Intent intent = new Intent(this, typeof(HomeActivity));
            StartActivity(intent);
        }

        /// <summary>
        /// Shows a one-item popup whose item has id 1, the id Popupmenu_MenuItemClick checks. The
        /// row is remembered in DeleteItemPos.
        /// </summary>
        private void PopupMenuShow(View view, int pos)
        {
            DeleteItemPos = pos;
            PopupMenu popMenu = new PopupMenu(view.Context, view);
            var item = popMenu.Menu.Add(0, 1, 1, DisplayStrings.Actions.MobileAppDelete.Localised());

            popMenu.Show();
            popMenu.MenuItemClick += Popupmenu_MenuItemClick;
        }

        /// <summary>
        /// Item id 1 is the delete entry; it first checks that a local copy exists.
        /// </summary>
        private void Popupmenu_MenuItemClick(object sender, PopupMenu.MenuItemClickEventArgs e)
        {
            if (e.Item.ItemId == 1)
            {
                CheckIsDownloaded(DeleteItemPos);
            }
        }

        /// <summary>
        /// Dispatches row clicks by what was tapped. An ImageView with a string sender opens the
        /// delete menu; any other ImageView starts the download or sync flow for the local copy;
        /// anything else opens the audit through LoadAPIAndOpenLanding.
        /// </summary>
        internal void SelectedItem(object sender, ListAdapterClickEventArgs arg2)
        {
            if (arg2.View is ImageView && arg2.Sender is String)
            {
                PopupMenuShow(arg2.View, arg2.Position);
            }
            else if (arg2.View is ImageView)
            {
                // Looks up the local copy for this row. The result is stored in the static fields
                // that the later date comparison reads.
                uniFiedAuditCreateViewModel =
                    new UniFiedAuditCreateViewModel(adapter._list[arg2.Position].Id);
                unifiedAuditCreateResponse = uniFiedAuditCreateViewModel.GetObject(adapter._list[arg2.Position].Id);

                if (unifiedAuditCreateResponse == null)
                {
                    if (adapter._list[arg2.Position].DowunloadingStatus != "Dowunloded" ||
                        adapter._list[arg2.Position].DowunloadingStatus != "DueDowunloded" ||
                        adapter._list[arg2.Position].DowunloadingStatus == null)
                    {
                        // The row is marked InProgress and redrawn before the download starts, so
                        // its cell can show progress while the request runs.
                        RealmManager.Update(() =>
                        {
                            adapter._list[arg2.Position].DowunloadingStatus = "InProgress";
                        });
                        adapter.NotifyItemChanged(arg2.Position);
                        DownloadAudit(arg2.Position, null, success =>
                        {
                            RunOnUiThread(() =>
                            {
                            });
                            // On success the stored status records whether the audit was overdue
                            // ("DueDowunloded") or not ("Dowunloded"). Failures are handled inside
                            // DownloadAudit.
                            if (success)
                            {
                                if (adapter._list[arg2.Position].IsOverDue)
                                {
                                    RealmManager.Update(() =>
                                    {
                                        adapter._list[arg2.Position].DowunloadingStatus = "DueDowunloded";
                                    });
                                    adapter.NotifyItemChanged(arg2.Position);
                                }
                                else
                                {
                                    RealmManager.Update(() =>
                                    {
                                        adapter._list[arg2.Position].DowunloadingStatus = "Dowunloded";
                                    });
                                    adapter.NotifyItemChanged(arg2.Position);
                                }
                            }
                        });
                        // Returning here keeps the date comparison below from running for an audit
                        // that is still downloading.
                        return;
                    }

                    CompareDateAndCheckForUpdate(arg2.Position);
                }
                else
                {
                    CompareDateAndCheckForUpdate(arg2.Position);
                }
            }
            else
            {
                LoadAPIAndOpenLanding(arg2.Position);
            }
        }
        /// <summary>
        /// After a Yes, the local record is deleted first. This matters because LoadAPI downloads
        /// only when GetObject returns null for the id, so the audit is fetched again from the
        /// server before the landing screen opens.
        /// </summary>
        private void DeleteAndLoadAPIAndOpenLanding(int pos)
        {
            CommonFunctionality.alertDialogShowWithYesNo(this, DisplayStrings.Common.Warning.Localised(),
                DisplayStrings.Audit.DownloadFromRemote.Localised(), DisplayStrings.Common.Yes.Localised(),
                DisplayStrings.Common.No.Localised(), res =>
                {
                    if (res)
                    {
                        string auditId = adapter._list[pos].Id;
                        uniFiedAuditCreateViewModel.DeleteObject(auditId);

                        LoadAPIAndOpenLanding(pos);
                    }
                });
        }
        /// <summary>
        /// Opens the landing screen only when LoadAPI reports success. If a local copy already
        /// exists, LoadAPI hands off to CompareDateAndCheckForUpdate and never calls this
        /// completion.
        /// </summary>
        public void LoadAPIAndOpenLanding(int pos)
        {
            LoadAPI(pos, null, sucess =>
            {
                if (sucess)
                {
                    Intent intent = new Intent(this, typeof(AuditLandingActivity));
                    intent.PutExtra("id", adapter._list[pos].Id);
                    intent.PutExtra("title", title);
                    StartActivity(intent);
                }
            });
        }

        /// <summary>
        /// Compares the local copy with the server's last-update details. If they match, the audit
        /// opens directly; a false result, which comes from a failed request, shows the
        /// server-changes dialog.
        /// </summary>
        public void CheckForUpdate(int pos)
        {
            cShowProgressBar = CShowProgress.getInstance();
            cShowProgressBar.showProgress(this);
            CheckLastUpdateTime(pos, null, success =>
            {
                cShowProgressBar.hideProgress();
                if (success)
                {
                    Intent intent = new Intent(this, typeof(AuditLandingActivity));
                    intent.PutExtra("id", adapter._list[pos].Id);
                    intent.PutExtra("title", title);
                    StartActivity(intent);
                }
                else
                {
                    WebHasChanges(pos);
                }
            });
        }

        /// <summary>
        /// Offered when the local copy carries mobile edits. There are three choices: open the
        /// local copy (this activity also finishes), push it to the server, or discard it and
        /// download the server copy again.
        /// </summary>
        public void MobileHasChange(int pos)
        {
            if (cShowProgressBar != null)
            {
                cShowProgressBar.hideProgress();
            }

            // Any progress overlay is hidden first so the choice dialog is not covered by a
            // spinner.
            AlertDialog.Builder dialogBuilder = new AlertDialog.Builder(this);
            var view = LayoutInflater.Inflate(Resource.Layout.local_app_data_overwrite_dialog, null);
            dialogBuilder.SetView(view);
            var dialog = dialogBuilder.Create();
            TextView headingText = (TextView) view.FindViewById(Resource.Id.appDataOverwriteHeading);
            TextView localapp = (TextView) view.FindViewById(Resource.Id.localApp);
            TextView saveAudit = (TextView) view.FindViewById(Resource.Id.saveAudit);
            TextView downloadAudit = (TextView) view.FindViewById(Resource.Id.downloadAudit);

            headingText.Text = DisplayStrings.Audit.LocalToServerDef.Localised();
            localapp.Text = DisplayStrings.Audit.OpenLocalMobileApp.Localised();
            saveAudit.Text = DisplayStrings.Audit.SaveToRemote.Localised();
            downloadAudit.Text = DisplayStrings.Audit.DownloadFromRemote.Localised();

            localapp.Click += (sender, e) =>
            {
                dialog.Dismiss();
                Intent intent = new Intent(this, typeof(AuditLandingActivity));
                intent.PutExtra("id", adapter._list[pos].Id);
                intent.PutExtra("title", title);
                StartActivity(intent);
                this.Finish();
            };
            saveAudit.Click += (sender, e) =>
            {
                dialog.Dismiss();
                //Save data to server
                SaveDataToServer(pos);
            };
            downloadAudit.Click += (sender, e) =>
            {
                dialog.Dismiss();
                DeleteAndLoadAPIAndOpenLanding(pos);
            };

            // Tapping outside the dialog dismisses it without taking any action.
            dialog.SetCanceledOnTouchOutside(true);
            dialog.Show();
        }

        /// <summary>
        /// Offered when the server's copy differs from the local one. It reuses the same layout,
        /// but here saveAudit shows the download text and reloads from the server, while
        /// downloadAudit shows the save text and pushes the local copy.
        /// </summary>
        public void WebHasChanges(int pos)
        {
            if (cShowProgressBar != null)
            {
                cShowProgressBar.hideProgress();
            }

            AlertDialog.Builder dialogBuilder = new AlertDialog.Builder(this);
            var view = LayoutInflater.Inflate(Resource.Layout.local_app_data_overwrite_dialog, null);
            dialogBuilder.SetView(view);
            var dialog = dialogBuilder.Create();
            TextView headingText = (TextView) view.FindViewById(Resource.Id.appDataOverwriteHeading);
            TextView localapp = (TextView) view.FindViewById(Resource.Id.localApp);
            TextView saveAudit = (TextView) view.FindViewById(Resource.Id.saveAudit);
            TextView downloadAudit = (TextView) view.FindViewById(Resource.Id.downloadAudit);
            headingText.Text = DisplayStrings.Audit.FetchFromServerDef.Localised();
            localapp.Text = DisplayStrings.Audit.OpenLocalMobileApp.Localised();
            downloadAudit.Text = DisplayStrings.Audit.SaveToRemote.Localised();
            saveAudit.Text = DisplayStrings.Audit.DownloadFromRemote.Localised();
            localapp.Click += (sender, e) =>
            {
                dialog.Dismiss();
                Intent intent = new Intent(this, typeof(AuditLandingActivity));
                intent.PutExtra("id", adapter._list[pos].Id);
                intent.PutExtra("title", title);
                StartActivity(intent);
            };
            saveAudit.Click += (sender, e) =>
            {
                dialog.Dismiss();
                DeleteAndLoadAPIAndOpenLanding(pos);
            };
            downloadAudit.Click += (sender, e) =>
            {
                dialog.Dismiss();
                //Save data to server

                SaveDataToServer(pos);
            };

            dialog.SetCanceledOnTouchOutside(true);
            dialog.Show();
        }

        /// <summary>
        /// Confirms the upload, checks connectivity, then saves the local audit. On an "OK" result,
        /// the server's AuditLastUpdated is stored locally before the landing screen opens, so the
        /// next comparison treats both copies as equal.
        /// </summary>
        private void SaveDataToServer(int pos)
        {
            CommonFunctionality.alertDialogShowWithYesNo(this, DisplayStrings.Common.Warning.Localised(),
                DisplayStrings.Audit.SaveToRemote.Localised(), DisplayStrings.Common.Yes.Localised(),
                DisplayStrings.Common.No.Localised(), res =>
                {
                    if (res)
                    {
                        string auditId = adapter._list[pos].Id;
                        if (CrossConnectivity.Current.IsConnected)
                        {
                            cShowProgressBar = CShowProgress.getInstance();
                            cShowProgressBar.showProgress(this);
                            // Called with just the id before the save and with the server's
                            // timestamp after it succeeds.
                            uniFiedAuditCreateViewModel.LastUpdatedDate(auditId);
                            uniFiedAuditCreateViewModel.SaveAudit(auditId, unifiedAuditSaveResponse =>
                             {
                                 if (unifiedAuditSaveResponse != null)
                                 {
                                     if (unifiedAuditSaveResponse.ResultType == "OK")
                                     {
                                         uniFiedAuditCreateViewModel.LastUpdatedDate(auditId,
                                             unifiedAuditSaveResponse.AuditLastUpdated);
                                         cShowProgressBar.hideProgress();
                                         Intent intent = new Intent(this, typeof(AuditLandingActivity));
                                         intent.PutExtra("id", auditId);
                                         intent.PutExtra("title", title);
                                         StartActivity(intent);
                                     }
                                     else
                                     {
                                         cShowProgressBar.hideProgress();
                                         // A non-OK response shows the message of its first error
                                         // entry.
                                         Alert(DisplayStrings.Common.Error.Localised(),
                                             unifiedAuditSaveResponse.Errors[0].Message);
                                     }
                                 }
                                 else
                                 {
                                     cShowProgressBar.hideProgress();
                                     Alert(DisplayStrings.Common.Error.Localised(),
                                         DisplayStrings.Common.SomthingWrong.Localised());
                                 }
                             });
                        }
                        else
                        {
                            Alert(DisplayStrings.Common.Warning.Localised(),
                                DisplayStrings.Common.NoInternetConnection.Localised());
                        }
                    }
                });
        }


        /// <summary>
        /// Shows a non-cancelable message whose OK button closes it. The alert variable is filled
        /// in after Create, before the button can be tapped.
        /// </summary>
        public void Alert(string title, string msg)
        {
            UIStyles uIStyles = new UIStyles();
            AlertDialog.Builder builder = new AlertDialog.Builder(this);
            AlertDialog alert = null;
            builder.SetTitle(title).SetMessage(uIStyles.AddLangStringsMessage(msg)).SetCancelable(false)
                .SetPositiveButton(uIStyles.AddLangStringsMessageTimeout("MobileApp:OK"),
                    (senderAlert, args) =>
                    {
                        alert.Dismiss();
                    });
            alert = builder.Create();
            alert.Show();
        }

        /// <summary>
        /// Fetches the server's last-update time for the row. If the local copy's
        /// LastUpdatedDateTime equals it (CompareDate returns 0), completion(true) is called. A
        /// different date shows WebHasChanges directly without calling completion. With no local
        /// copy, the audit is downloaded and marked "DueDowunloded". A request error calls
        /// completion(false).
        /// </summary>
        public void CheckLastUpdateTime(int pos, ProgressChangedHandler progressChanged, Action<bool> completion)
        {
            string auditId = adapter._list[pos].Id;
            unifiedAuditListViewModel.GetRecordLastUpdateDetails(auditId, progressChanged,
                (RecordLastUpdatedModel data, List<string> errorlist) =>
                {
                    if (errorlist == null)
                    {
                        RecordLastUpdatedModel recordLastUpdatedModel = data;
                        uniFiedAuditCreateViewModel =
                            new UniFiedAuditCreateViewModel(adapter._list[pos].Id);
                        unifiedAuditCreateResponse = uniFiedAuditCreateViewModel.GetObject(adapter._list[pos].Id);
                        if (unifiedAuditCreateResponse != null)
                        {
                            if (Helper.CompareDate(unifiedAuditCreateResponse.AuditModel.LastUpdatedDateTime,
                                recordLastUpdatedModel.AuditLastUpdated) == 0)
                            {
                                completion(true);
                            }
                            else
                            {
                                WebHasChanges(pos);
                            }
                        }
                        else
                        {
                            // With no local copy to compare, the row is shown as InProgress while
                            // the audit is downloaded.
                            RealmManager.Update(() =>
                            {
                                adapter._list[pos].DowunloadingStatus = "InProgress";
                            });
                            adapter.NotifyItemChanged(pos);

                            DownloadAudit(pos, null, success =>
                            {
                                RunOnUiThread(() =>
                                {
                                });
                                if (success)
                                {
                                    RealmManager.Update(() =>
                                    {
                                        adapter._list[pos].DowunloadingStatus = "DueDowunloded";
                                    });
                                    adapter.NotifyItemChanged(pos);
                                }
                            });
                        }
                    }
                    else
                    {
                        completion(false);
                    }
                });
        }

        /// <summary>
        /// Downloads the full audit for a row. The completion is called first with the success
        /// flag. Any error list then resets the row to "NotDownloaded", redraws it and shows the
        /// extracted message.
        /// </summary>
        public void DownloadAudit(int pos, ProgressChangedHandler progressChanged, Action<bool> completion)
        {
            string auditId = adapter._list[pos].Id;
            unifiedAuditListViewModel.GetAuditDetail(auditId, progressChanged,
                (bool success, List<string> errorList) =>
                {
                    completion(success);
                    if (errorList != null)
                    {
                        RealmManager.Update(() =>
                        {
                            adapter._list[pos].DowunloadingStatus = "NotDownloaded";
                        });
                        adapter.NotifyItemChanged(pos);

                        CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Error.Localised(),
                            CommonFunctionality.ExtractErrorMessage(errorList));
                    }
                });
        }

        /// <summary>
        /// Ensures a local copy before opening. If none is stored, it shows progress, downloads,
        /// marks the row "Downloaded" on success or "NotDownloaded" with an alert on error, and
        /// reports the outcome through completion. If a copy is already stored, it moves on to the
        /// date comparison instead.
        /// </summary>
        private void LoadAPI(int pos, ProgressChangedHandler progressChanged, Action<bool> completion)
        {
            uniFiedAuditCreateViewModel =
                new UniFiedAuditCreateViewModel(adapter._list[pos].Id);
            unifiedAuditCreateResponse = uniFiedAuditCreateViewModel.GetObject(adapter._list[pos].Id);

            if (unifiedAuditCreateResponse == null)
            {
                cShowProgressBar = CShowProgress.getInstance();

                cShowProgressBar.showProgress(this);

                string auditId = adapter._list[pos].Id;

                try
                {
                    unifiedAuditListViewModel.GetAuditDetail(auditId, progressChanged,
                        (bool success, List<string> errorList) =>
                        {
                            completion(success);
                            if (errorList == null)
                            {
                                RealmManager.Update(() =>
                                {
                                    adapter._list[pos].DowunloadingStatus = "Downloaded";
                                });
                                cShowProgressBar.hideProgress();
                            }
                            else
                            {
                                cShowProgressBar.hideProgress();
                                RealmManager.Update(() =>
                                {
                                    adapter._list[pos].DowunloadingStatus = "NotDownloaded";
                                });
                                adapter.NotifyItemChanged(pos);
                                CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Error.Localised(),
                                    CommonFunctionality.ExtractErrorMessage(errorList));
                            }
                        });
                }
                catch (Exception e)
                {
                    cShowProgressBar.hideProgress();
                }
            }
            else
            {
                CompareDateAndCheckForUpdate(pos);
            }
        }

        /// <summary>
        /// Offline, the stored copy opens directly without any server check. Online, the copy's
        /// LastUpdatedDateTime is compared with its MobileUpdatedDateTime.
        /// </summary>
        private void CompareDateAndCheckForUpdate(int pos)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                Intent intent = new Intent(this, typeof(AuditLandingActivity));
                intent.PutExtra("id", adapter._list[pos].Id);
                intent.PutExtra("title", title);
                StartActivity(intent);
                return;
            }

            // Reads the static unifiedAuditCreateResponse, so the caller must have loaded the
            // local copy for this row just before.
            int updateComp =
                Helper.CompareDate(unifiedAuditCreateResponse.AuditModel.LastUpdatedDateTime,
                    unifiedAuditCreateResponse.AuditModel.MobileUpdatedDateTime);
            // A negative comparison result routes to the mobile-changes dialog; zero or positive
            // goes on to the server timestamp check.
            if (updateComp < 0)
            {
                MobileHasChange(pos);
            }
            else
            {
                CheckForUpdate(pos);
            }
        }

        /// <summary>
        /// Deleting is allowed only for audits with a local copy. Without one, an error alert is
        /// shown instead of the confirmation.
        /// </summary>
        private void CheckIsDownloaded(int pos)
        {
            uniFiedAuditCreateViewModel =
                new UniFiedAuditCreateViewModel(adapter._list[pos].Id);
            unifiedAuditCreateResponse = uniFiedAuditCreateViewModel.GetObject(adapter._list[pos].Id);
            if (unifiedAuditCreateResponse == null)
            {
                ShowDownloadAlert(DisplayStrings.Common.Error.Localised(),
                    DisplayStrings.Findings.CannotDelete.Localised());
            }
            else
            {
                AuditDeleteConfirm(pos);
            }
        }

        /// <summary>
        /// Builds the confirmation on the UI thread. Yes removes the local copy, reports success
        /// and resets the row's status to "NotDownloaded" so the cell redraws as not downloaded.
        /// </summary>
        public void AuditDeleteConfirm(int pos)
        {
            RunOnUiThread(() =>
            {
                UIStyles uIStyles = new UIStyles();
                AlertDialog.Builder builder = new AlertDialog.Builder(this);
                AlertDialog alert = null;
                // The Yes label is colored through HtmlCompat markup in legacy mode.
                builder.SetTitle(DisplayStrings.Common.Confirm.Localised())
                    .SetMessage(DisplayStrings.Common.MobileAppConfirm.Localised()).SetCancelable(false).SetPositiveButton(
                        HtmlCompat.FromHtml(
                            "<font color='#00A3AD'>" + DisplayStrings.Common.Yes.Localised() + "</font>",
                            HtmlCompat.FromHtmlModeLegacy), (senderAlert, args) =>
                        {
                            DeleteItemFromRealm(pos);
                            ShowDownloadAlert(DisplayStrings.Common.Success.Localised(),
                                DisplayStrings.Common.MobileAppDeleteSuccess.Localised());
                            RealmManager.Update(() =>
                            {
                                adapter._list[pos].DowunloadingStatus = "NotDownloaded";
                            });
                            adapter.NotifyItemChanged(pos);
                        }).SetNegativeButton(
                        uIStyles.AddLangStringsMessageTimeout(DisplayStrings.Common.No), (senderAlert, args) =>
                        {
                            alert.Dismiss();
                        });
                alert = builder.Create();
                alert.Show();
            });
        }

        /// <summary>
        /// Rebuilds the create view model for the row's id, refreshes the static local-copy
        /// reference, then deletes the stored audit.
        /// </summary>
        private void DeleteItemFromRealm(int pos)
        {
            uniFiedAuditCreateViewModel =
                new UniFiedAuditCreateViewModel(adapter._list[pos].Id);
            unifiedAuditCreateResponse = uniFiedAuditCreateViewModel.GetObject(adapter._list[pos].Id);
            uniFiedAuditCreateViewModel.DeleteObject(adapter._list[pos].Id);
        }

        /// <summary>
        /// Shows an alert with a single OK button and an empty callback.
        /// </summary>
        private void ShowDownloadAlert(string title, string msg)
        {
            CommonFunctionality.alertDialogWithOkButtonShow(this, title, msg, () =>
            {
            });
        }

        /// <summary>
        /// Hides the soft keyboard for the focused view. CurrentFocus can be null when nothing has
        /// focus, and any exception here is caught and ignored.
        /// </summary>
        public void OnHideKeyBoard()
        {
            try
            {
                var inputMethodManager = GetSystemService(Context.InputMethodService) as InputMethodManager;
                inputMethodManager.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.None);
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Builds a fresh filter model from the currently selected filter keywords and routes its
        /// apply callback to ApplySelectedFilterList. The tabbed sheet is then opened with the
        /// options of the first data-source section and a flag saying whether any filter is active.
        /// </summary>
        private void Filter_Click(object sender, EventArgs e)
        {
            FilterDialogFragment = null;
            FilterViewModel = LoadBottomSheets(FilterDataType.Filter, FilterOperationType.And,
                DisplayStrings.Common.Filter.Localised(), unifiedAuditListViewModel.SelectedFilterKeywords);
            filterViewModel.ApplyFilterDelegate =
                new FilterViewModel.OnApplyFilter(ApplySelectedFilterList);
            // Only the first section's Filters list is used. SelectedFilterValueListner indexes
            // into this list by position.
            FilterOptionList = (from list in FilterViewModel.DataSource select list.Filters).First();
            FilterDialogFragment =
                new TabBottomSheetFragment<FilterOption, UnifiedFilterItemViewHolder>(FilterOptionList,
                    unifiedAuditListViewModel.CheckAnyFilterApplied(),Resource.Layout.custom_bottom_sheet_layout, DisplayStrings.Common.FilterBy.Localised(),
                    DisplayStrings.Common.Done.Localised(), DisplayStrings.Common.ClearAll.Localised(),
                    FilterViewModel);
            FilterDialogFragment.SelectedFilterValueListner = SelectedFilterValueListner;
            FilterDialogFragment.ApplyChanges = AppliedFilter;
            FilterDialogFragment.TabClickedListener += TabClickedListener;
            FilterDialogFragment.Show(SupportFragmentManager, FilterDialogFragment.Tag);
        }

        /// <summary>
        /// Keeps the sheet's highlighted tab in step with the tab the user tapped.
        /// </summary>
        protected void TabClickedListener(object sender, int pos)
        {
            FilterDialogFragment.SetTabSelected(pos);
        }

        /// <summary>
        /// Senders of type string or List&lt;string&gt; both pass the option's current StatusString
        /// to the filter model. Senders of any other type are ignored.
        /// </summary>
        private void SelectedFilterValueListner(object sender, int pos)
        {
            if (sender is string)
            {
                FilterViewModel.UpdateCheckedState(sender, pos,
                    FilterOptionList[pos].StatusString);
            }
            else if (sender is List<string>)
            {
                FilterViewModel.UpdateCheckedState(sender, pos,
                    FilterOptionList[pos].StatusString);
            }
        }

        /// <summary>
        /// Done in the filter sheet: paging starts over and the list view model applies the filter.
        /// </summary>
        protected void AppliedFilter()
        {
            onScrollListener.previousTotal = 0;
            unifiedAuditListViewModel.ApplyFilter();
        }

        /// <summary>
        /// Opens the sort sheet. A fresh sort model is built from the current sort keywords, the
        /// option that already has a sort order is preselected, and each row is bound from the
        /// model's cell data.
        /// </summary>
        private void SortButton_Click(object sender, EventArgs e)
        {
            DialogFragment = null;
            filterViewModel = LoadBottomSheets(FilterDataType.UnifiedAudit, FilterOperationType.Sort,
                DisplayStrings.Common.Sort.Localised(), unifiedAuditListViewModel.SelectedSortKeywords);
            filterViewModel.ApplyFilterDelegate = 
                new FilterViewModel.OnApplyFilter(ApplySelectedFilterList);
            SortOptionList.Clear();

            // Picks the first option whose OrderType is not "None". FindIndex returns -1 when
            // every option is "None".
            selectedSortPosition = filterViewModel.DataSource[0].Filters.FindIndex(x => !x.OrderType.Equals("None"));
            filterViewModel.UpdateDataSource(selectedSortPosition);

            SortOptionList = (from list in filterViewModel.DataSource select list.Filters).First();
            filterViewModel.SetUpdateFilterList(SortOptionList);
            DialogFragment = new BottomSheetFragment<FilterOption, UnifiedFilterItemViewHolder>(SortOptionList,
                Resource.Layout.custom_bottom_sheet_sort_layout, DisplayStrings.Common.SortBy.Localised(),
                DisplayStrings.Common.Done.Localised(), DisplayStrings.Common.Cancel.Localised(), 1, true);
            DialogFragment.ApplyChanges = ApplyFilter;
            DialogFragment.Adapter = new ListAdapter<FilterOption, UnifiedFilterItemViewHolder>(
                SortOptionList, (item, holder) =>
                {
                    // Rows bind from the filter model by AdapterPosition rather than from the item
                    // passed in, so the cell reflects the model's checked state.
                    holder.SetData(filterViewModel.GetFilterCellModel(0, holder.AdapterPosition));
                }, Resource.Layout.cell_item_filter_list_view, SelectedFilter);
            DialogFragment.Show(SupportFragmentManager, DialogFragment.Tag);
        }
        
        /// <summary>
        /// Creates the filter model for one sheet and stores it in filterViewModel, replacing any
        /// earlier one, as well as returning it.
        /// </summary>
        protected FilterViewModel LoadBottomSheets(FilterDataType dataType, FilterOperationType operationType,
            string dialogTitle, List<FilterOption> options)
        {
            filterViewModel = null;
            filterViewModel = new FilterViewModel(dataType, operationType, options, (List<FiltersSectionList>) null, false);
            filterViewModel.DialogTile = dialogTitle;
            return filterViewModel;
        }

        /// <summary>
        /// Done in the sort sheet: paging is reset and the chosen sort is passed on through the
        /// filter model.
        /// </summary>
        protected void ApplyFilter()
        {
            onScrollListener.previousTotal = 0;
            filterViewModel.ApplySelectedFilterSortList();
        }

        /// <summary>
        /// Called back with the final keyword list. The view model's selection is updated for the
        /// given operation. Contents are re-filtered and redrawn only once the list adapter exists.
        /// </summary>
        public void ApplySelectedFilterList(FilterOperationType OperationType,
            List<FilterOption> selectedKeywords)
        {
            unifiedAuditListViewModel.ArrayToString(selectedKeywords);
            FilterButton.Text = DisplayStrings.Common.FilterBy.Localised();
            SortButton.Text = DisplayStrings.Common.SortBy.Localised();
            unifiedAuditListViewModel.UpdateSelectedFilterList(OperationType, selectedKeywords);
            if (adapter != null)
            {
                unifiedAuditListViewModel.GetFilterContents(selectedKeywords, OperationType,
                    () => { adapter.NotifyDataSetChanged(); });
            }
        }

        /// <summary>
        /// Hands the detail view model to AuditDetailsActivity through its static ViewModel
        /// property, which is cleared first, and opens it with request code 101. View models of
        /// other types are ignored.
        /// </summary>
        public virtual void GoToRecordDetails(object viewModel)
        {
            if (viewModel is AuditDetailViewModel viewModel1)
            {
                AuditDetailsActivity.ViewModel = null;
                AuditDetailsActivity.ViewModel = viewModel1;
                var intent = new Intent(this, typeof(AuditDetailsActivity));
                StartActivityForResult(intent, 101);
            }
        }

        /// <summary>
        /// Only one sort option can hold a direction at a time. Example: options A "None", B "Asc",
        /// C "None". Tapping B flips it to "Desc". Tapping C instead gives C the current direction
        /// "Asc" and resets B to "None". This expects at least one option to hold a direction when
        /// the tap arrives.
        /// </summary>
        private void SelectedFilter(FilterOption SectionList, ListAdapterClickEventArgs args)
        {
            selectedSortPosition = args.Position;
            string sortOrderType = SortOptionList.Find(x => x.OrderType != "None").OrderType;

            for (int i = 0; i < SortOptionList.Count; i++)
            {
                if (i == args.Position)
                {
                    if (SortOptionList[i].OrderType == "Asc")
                    {
                        SortOptionList[i].OrderType = "Desc";
                        filterViewModel.UpdateCheckedState(0, args.Position, "Desc");
                    }
                    else if (SortOptionList[i].OrderType == "Desc")
                    {
                        SortOptionList[i].OrderType = "Asc";
                        filterViewModel.UpdateCheckedState(0, args.Position, "Asc");
                    }
                    else if (sortOrderType == "Asc")
                    {
                        SortOptionList[i].OrderType = "Asc";
                        filterViewModel.UpdateCheckedState(0, args.Position, "Asc");
                    }
                    else
                    {
                        SortOptionList[i].OrderType = "Desc";
                        filterViewModel.UpdateCheckedState(0, args.Position, "Desc");
                    }
                }
                else
                {
                    SortOptionList[i].OrderType = "None";
                }
            }

            // Redraws the sort sheet so the arrows show the new single selection.
            DialogFragment.Adapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Called by the view model when there is nothing to show. It hides the list and shows the
        /// no-data text whatever flag is passed.
        /// </summary>
        public void ShouldShowEmptyListMessage(Boolean flag)
        {
            recyclerView.Visibility = ViewStates.Gone;
            noDataFound.Visibility = ViewStates.Visible;
        }
        #endregion
    }
}
