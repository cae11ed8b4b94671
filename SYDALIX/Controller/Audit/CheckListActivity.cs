/*
 * Shows a paged list of audit checklists in a RecyclerView and lets the user select and remove
 * checklists, download their details and pick a template to start a new audit. OnCreate runs
 * Initialize, which wires views, the view model and the scroll listener, then LoadString, then
 * LoadAuditList, which builds the adapter once the first page arrives. Tapping a row goes through
 * SelectedCheckList and ShowPossibleActions to a bottom sheet of templates, whose choice reaches
 * ApplySelectedFilterList and then opens AuditCreateActivity. The static items set and the
 * CheckBoxVisible mode flag are shared across the Select button, row binding and row checkboxes.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using SYDALIX.Controller.BaseActivity;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Utility;
using SYDALIX.Views.Audit;
using AlteRix;
using AlteRix.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidX.RecyclerView.Widget;
using Plugin.Connectivity;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;

namespace SYDALIX.Controller.Audit
{
    /// <summary>
    /// Locked to portrait.
    /// </summary>
    [Activity(Label = "CheckListActivity", ScreenOrientation = ScreenOrientation.Portrait)]

    public class CheckListActivity : BaseActivity.BaseActivity
    {
        #region Variables

        /// <summary>
        /// Stops a second delete confirmation from opening while one is showing; both the confirm
        /// and the cancel action of that dialog reset it.
        /// </summary>
        bool PopVisible;
        /// <summary>
        /// The search bar is found in Initialize and hidden there from the start.
        /// </summary>
        View SearchBar;
        EditText SearchTextBox;
        /// <summary>
        /// Holds the InternalID of every checked row. Being static, it is shared by all instances
        /// of this activity, so Homeimg_Click clears it on leaving and the removal path copies and
        /// clears it before calling the view model.
        /// </summary>
        public static HashSet<int> items = new HashSet<int>(); // using hash set because multiple deletion is possible
        /// <summary>
        /// The bottom sheet currently shown by OpenOptions; a previous one is dismissed before a
        /// new one is built.
        /// </summary>
        BottomSheetFragment<FilterOption, ListAdapterViewHolder> DialogFragment;

        public static Action<bool> RequestLoadMore;
        FilterTabViewModel tabViewModel;
        /// <summary>
        /// Null until the first successful LoadAuditList callback; every NotifyDataSetChanged call
        /// in this class relies on it having been built.
        /// </summary>
        ListAdapter<AuditCheckListModel, CheckListViewHolder> listAdapter;
        public AuditCheckListViewModel ViewModel;

        RecyclerView RecyclerViewCheckList;
        TextView SelectButton;
        ProgressBar RecyclerprogressBar;
        TextView headerLabel;
        /// <summary>
        /// Selection mode: passed to each row on bind to show checkboxes, and while true, row taps
        /// are ignored by SelectedCheckList.
        /// </summary>
        bool CheckBoxVisible;

        int TappedCheckListId;

        /// <summary>
        /// Overwritten on every row bind with the cell view model of the row being bound.
        /// </summary>
        AuditCheckListCellViewModel cellViewHolder;

        /// <summary>
        /// With CreateType a row tap leads to the template options; any other type only refreshes
        /// the list, and SingleSelectionType also makes ShowPossibleActions return at once.
        /// </summary>
        public AuditCheckListType auditCheckListType = AuditCheckListType.CreateType;

        #endregion

        #region lifecycle methods

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The layout must be set before Initialize looks up views, and Initialize must create
            // ViewModel before LoadAuditList reads it.
            SetContentView(Resource.Layout.checkListActivity);
            Initialize();
            LoadString();
            LoadAuditList();
        }

        #endregion      

       
        #region Events

        public void Initialize()
        {
            FindViewById<RelativeLayout>(Resource.Id.rl_backlayerId);
            Loader = (ProgressBar)FindViewById(Resource.Id.loader);
            RecyclerprogressBar = (ProgressBar)FindViewById(Resource.Id.recyclerProgess);
            FindViewById<View>(Resource.Id.SearchBar);
            
            headerLabel = FindViewById<TextView>(Resource.Id.headerlabel);
            SearchBar = FindViewById<View>(Resource.Id.SearchBar);
            SearchBar.Visibility = ViewStates.Gone;
            SearchTextBox = SearchBar.FindViewById<EditText>(Resource.Id.autoCompleteTexView);
            SearchTextBox.Hint = DisplayStrings.Search.Placeholder.Localised();
            // The loader stays visible until a load callback calls HideLoading.
            RunOnUiThread(() =>
            {
                ShowLoading();
            });
            RecyclerViewCheckList = (RecyclerView)FindViewById(Resource.Id.recyclerViewComplist);
            RecyclerViewCheckList.HasFixedSize = true;
            SelectButton = (TextView)FindViewById(Resource.Id.selecttxt);
            // Select starts disabled and greyed; a row bind enables it once any bound checklist is
            // downloaded.
            SelectButton.Enabled = false;
            SelectButton.SetTextColor(Helper.GetColor(this, Resource.Color.accent_material_langth));
            SelectButton.Click += SelectButton_Click;


            var Homeimg = (View)FindViewById<ImageView>(Resource.Id.Homeimg);
            Homeimg.Click += Homeimg_Click;
            Homeimg.ContentDescription = "btnBack";
            var layoutManager = new LinearLayoutManager(this, LinearLayoutManager.Vertical, false);
            RecyclerViewCheckList.SetLayoutManager(layoutManager);

            // Passing ShouldShowEmptyListMessage lets the view model hide or show the RecyclerView
            // depending on whether the list is empty.
            ViewModel = new AuditCheckListViewModel()
            {
                ShouldShowEmptyListMessage = ShouldShowEmptyListMessage
            };
            RequestLoadMore = ViewModel.RequestLoadMore;
            RequestLoadMore = loadMore;
            // When the listener raises LoadMoreEvent, the small spinner under the list is shown
            // and the next page is requested; LoadMoreChecList hides it again.
            var onScrollListener = new XamarinRecyclerViewOnScrollListener(layoutManager);
            onScrollListener.LoadMoreEvent += (sender, e) =>
            {
                RecyclerprogressBar.Visibility = ViewStates.Visible;
                LoadMoreChecList();
            };
            RecyclerViewCheckList.AddOnScrollListener(onScrollListener);
        }

        void LoadString()
        {
            // Any exception while reading the localised strings is ignored, leaving the texts from
            // the layout.
            try
            {
                headerLabel.Text = DisplayStrings.CheckList.Title.Localised();
                this.SelectButton.Text = DisplayStrings.Common.Select.Localised();
            }
            catch (System.Exception)
            {

            }
        }

        void loadMore(bool obj)
        {
        }

        void LoadMoreChecList()
        {
            ViewModel.NextPage = ViewModel.NextPage++;
            // On success, the existing adapter is only notified rather than rebuilt, so the rows
            // it shows come from the same ViewModel.CheckListModelArray it was built over.
            ViewModel.GetAuditCheckList(new Action<List<string>, List<ErrorsModel>>((errorList, errorModel) =>
            {
                HideLoading();
                RecyclerprogressBar.Visibility = ViewStates.Gone;
                if (errorList == null)
                {
                    listAdapter.NotifyDataSetChanged();
                }
                else
                    CommonFunctionality.alertDialogShow(this, "", CommonFunctionality.ExtractErrorMessage(errorList));
            }));
        }

        /// <summary>
        /// The first press enters selection mode and relabels the button Remove; the second press
        /// either asks to delete the checked rows or, with nothing checked, just leaves selection
        /// mode.
        /// </summary>
        private void SelectButton_Click(object sender, EventArgs e)
        {
            CheckBoxVisible = !CheckBoxVisible;
            if (CheckBoxVisible)
            {
                this.SelectButton.Text = DisplayStrings.Common.Remove.Localised();
                CheckBoxVisible = true;
                listAdapter.NotifyDataSetChanged();
            }
            else
            {
                if (items.Count > 0)
                {
                    CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Remove.Localised(), DisplayStrings.CheckList.DeleteAlert.Localised(), () =>
                    {  
                        // The ids are copied before the shared set is cleared, so the list handed
                        // to RemoveCheckList keeps them.
                        var l = items.ToList();
                        items.Clear();
                        ViewModel.RemoveCheckList(l, new Action<bool>(mbool =>
                        {
                            // Success and failure reset the button and leave selection mode in the
                            // same way.
                            if (mbool)
                            {
                                this.SelectButton.Text = DisplayStrings.Common.Select.Localised();
                                CheckBoxVisible = false;
                                SelectButton.Enabled = false;
                                SelectButton.SetTextColor(Helper.GetColor(this, Resource.Color.accent_material_langth));
                                listAdapter.NotifyDataSetChanged();
                            }
                            else
                            {
                                this.SelectButton.Text = DisplayStrings.Common.Select.Localised();
                                CheckBoxVisible = false;
                                SelectButton.Enabled = false;
                                SelectButton.SetTextColor(Helper.GetColor(this, Resource.Color.accent_material_langth));
                                listAdapter.NotifyDataSetChanged();
                            }
                        }));
                    }, null, true);
                }
                else
                {
                    this.SelectButton.Text = DisplayStrings.Common.Select.Localised();
                    CheckBoxVisible = false;
                    SelectButton.Enabled = false;
                    // With nothing checked, leaving selection mode greys the button using
                    // make_cell_text_color rather than accent_material_langth.
                    SelectButton.SetTextColor(Helper.GetColor(this, Resource.Color.make_cell_text_color));
                    listAdapter.NotifyDataSetChanged();
                }

            }
        }

        private void Homeimg_Click(object sender, EventArgs e)
        {
            // Clearing the static set keeps the selection from carrying over to the next time this
            // screen is opened.
            items.Clear();
            OnBackButtonPressed();
        }

        #endregion

        #region APIs & Delegates

        // API Calls for getting Audit checkList Items

        public void LoadAuditList()
        {
            try
            {
                
                // Once every page is loaded and there is no search text, no request is made and
                // only the loader is hidden; an exception in this check is ignored and the fetch
                // goes ahead.
                if (ViewModel.IsAllPagesLoaded && string.IsNullOrEmpty(ViewModel.searchText))
                {
                    RunOnUiThread(() =>
                    {
                        HideLoading();
                    });
                    return;
                }
            }
            catch (System.Exception)
            {

            }

            if (ViewModel.CheckListPages.Count == 0 || !string.IsNullOrEmpty(ViewModel.searchText))
            {
                int Page = ViewModel.CurrentPage;
            }
            ViewModel.GetAuditCheckList(new Action<List<string>, List<ErrorsModel>>((errorList, errorModel) =>
            {
                RunOnUiThread(() =>
                {
                    HideLoading();
                });
                if (errorList == null)
                {
                    // The adapter is rebuilt on each successful load over
                    // ViewModel.CheckListModelArray, with SelectedCheckList as its row click
                    // handler.
                    listAdapter = null;
                    listAdapter = new ListAdapter<AuditCheckListModel, CheckListViewHolder>(ViewModel.CheckListModelArray,
                        binder: (checkListArray, holder) =>
                        {
                            var Position = holder.AdapterPosition;
                            // The row's adapter position picks the cell view model used to fill
                            // the holder.
                            cellViewHolder = ViewModel.AuditListCellViewModel(Position);
                            // Each row gets DownloadCheckList, so its download control can fetch
                            // details and refresh the list.
                            holder.DownloadCheckList = DownloadCheckList;
                            var DownloadStatus = cellViewHolder.IsAuditDownloaded;
                            holder.SetChecklist(cellViewHolder, Position, CheckBoxVisible, DownloadStatus, false, true);
                            
                            holder.MoreClick += MoreImageClick; 
                            // A single downloaded row is enough to enable Select and give it the
                            // button colour.
                            if (DownloadStatus)
                            {
                                SelectButton.Enabled = true;
                                SelectButton.SetTextColor(Helper.GetColor(this, Resource.Color.button_background));
                            }
                            // Restores the checked state from the shared set, so a recycled row
                            // shows whether its checklist was selected.
                            if (items.Contains(holder.ViewModel.InternalID))
                            {
                                holder.CheckListCheckBox.Checked = true;
                            }
                            // Keeps the shared set in step with the checkbox: checking adds the
                            // row's InternalID, unchecking removes it.
                            holder.CheckListCheckBox.Click += (s, e) =>
                            {
                                if (holder.CheckListCheckBox.Checked)
                                {
                                    items.Add(holder.ViewModel.InternalID);
                                }
                                else
                                {
                                    items.Remove(holder.ViewModel.InternalID);
                                }
                            };
                        }, Resource.Layout.item_checkList, SelectedCheckList);

                    RecyclerViewCheckList.SetAdapter(listAdapter);
                }
                else
                    CommonFunctionality.alertDialogShow(this, "", CommonFunctionality.ExtractErrorMessage(errorList));
            }));
        }

        /// <summary>
        /// After confirmation, the row at pos is removed from the local array only (for pos 2, the
        /// third entry), and Select is disabled and greyed before the list is refreshed.
        /// </summary>
        private void MoreImageClick(View view, int pos)
        {
            if (!PopVisible)
            {
                PopVisible = true;
                CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Remove.Localised(), DisplayStrings.CheckList.DeleteAlert.Localised(), new Action(() =>
                {
                    PopVisible = false;
                    ViewModel.CheckListModelArray.RemoveAt(pos);
                    SelectButton.Enabled = false;
                    int PrimaryColor = Resource.Color.accent_material_langth;
                    SelectButton.SetTextColor(Android.Content.Res.ColorStateList.ValueOf(new Color(ContextCompat.GetColor(this, PrimaryColor))));

                    listAdapter.NotifyDataSetChanged();
                }), new Action(() =>
                {
                    PopVisible = false;
                }), true);
            }
        }

        public void DownloadCheckList(int auditId, ProgressChangedHandler progressChanged, Action<bool> completion)
        {
            // completion is called with the success flag before errors are looked at; a null
            // errorList refreshes the list so the row's download state is redrawn.
            ViewModel.GetAuditCheckListDetail(auditId, progressChanged, new Action<bool, List<string>, List<ErrorsModel>>((success, errorList, errorModel) =>
              {
                  completion(success);
                  if (errorList == null)
                  {
                      listAdapter.NotifyDataSetChanged();
                  }
                  else
                      CommonFunctionality.alertDialogShow(this, "", CommonFunctionality.ExtractErrorMessage(errorList));
              }));
        }

        private void SelectedCheckList(object sender, ListAdapterClickEventArgs args)
        {
            // In selection mode a tap only toggles the checkbox, so no action is started here.
            if (CheckBoxVisible)
            {
                return;
            }
            // AuditTapped turns the position into an internal id; -1 is handled in
            // ShowPossibleActions.
            int internalId = ViewModel.AuditTapped(args.Position);
           
            if (auditCheckListType == AuditCheckListType.CreateType)
            {
                // Since && binds tighter than ||, this is true whenever the device is online, and
                // when offline only if internalId is not -1.
                if (internalId != -1 && !CrossConnectivity.Current.IsConnected || CrossConnectivity.Current.IsConnected)
                {
                    ShowPossibleActions(internalId);
                }
            }
            else
            {
                listAdapter.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Builds a bottom sheet listing the audit templates from the first group of a new
        /// FilterTabViewModel; its ApplyFilterDelegate is ApplySelectedFilterList, and a tap on an
        /// option goes to SelectedOption.
        /// </summary>
        void OpenOptions()
        {
            if (DialogFragment != null)
            {
                DialogFragment.Dismiss();
            }
            tabViewModel = null;
            tabViewModel = new FilterTabViewModel(FilterDataType.AuditTemplates, FilterOperationType.Sorting);
            tabViewModel.DialogTile = DisplayStrings.Common.SelectRecordType.Localised();        
            tabViewModel.ApplyFilterDelegate = new FilterTabViewModel.OnApplyFilter(ApplySelectedFilterList);
            List<FilterOption> source = tabViewModel.DataSource.First().Filters;
            DialogFragment = new BottomSheetFragment<FilterOption, ListAdapterViewHolder>(source, 
                Resource.Layout.item_list_single_select, 
                DisplayStrings.Common.SelectRecordType.Localised(), 
                DisplayStrings.Common.Cancel.Localised());
            DialogFragment.ApplyChanges = DismissOptions;

            // Each option row shows only the option's name, using the radio-style layout.
            DialogFragment.Adapter = new ListAdapter<FilterOption, ListAdapterViewHolder>(source, (item, holder) =>
            {
                holder.genericText.Text = item.Name;

            }, Resource.Layout.item_check_radio, SelectedOption, false);
            DialogFragment.Show(SupportFragmentManager, DialogFragment.Tag);
        }

        void DismissOptions()
        {

        }

        /// <summary>
        /// With -1 while online the template options open at once; otherwise the last update
        /// details for ViewModel.SelectedCheckListId are fetched first, and the options open only
        /// if no errors come back.
        /// </summary>
        public void ShowPossibleActions(int internalId)
        {
            if (auditCheckListType == AuditCheckListType.SingleSelectionType)
            {
                return;
            }

            TappedCheckListId = internalId;
            if (internalId == -1 && CrossConnectivity.Current.IsConnected == true)
            {
                OpenOptions();
            }
            else
            {
                this.RunOnUiThread(() => ShowLoading());
                ViewModel.GetCheckListLastUpdateDetails(ViewModel.SelectedCheckListId, null, new Action<bool, List<string>, List<ErrorsModel>>((_, errorList, errorModel) =>
                {
                    this.RunOnUiThread(() => HideLoading());
                    if (errorList == null)
                    {
                        OpenOptions();
                    }
                    else
                    {
                        // The error strings are combined into one message shown under the failure
                        // title.
                        string errorDescription = "";
                        for (int k = 0; k < errorList.Count; k++)
                        {
                            errorDescription = (k + 1) + ". " + errorDescription + errorList[k];
                            if (k < errorList.Count - 1)
                                errorDescription += "\n";
                        }
                        CommonFunctionality.alertDialogShow(this, DisplayStrings.Login.Failure.Localised(), errorDescription);
                    }
                }));
            }
        }

        void ApplySelectedFilterList(FilterOperationType OperationType, List<FilterOption> selectedKeywords)
        {
            // Only the first selected option is used; its StatusString serves as the template id,
            // and an empty one ends the call.
            if (string.IsNullOrEmpty(selectedKeywords[0].StatusString))
            {
                return;
            }
            if (CrossConnectivity.Current.IsConnected == true)
            {
                ShowLoading();
                // Online, the form is fetched for the template; a null response shows the general
                // error.
                ViewModel.GetAuditForm(selectedKeywords[0].StatusString, new Action<AuditCreateResponse>((auditresponse) =>
                {
                    HideLoading();
                    if (auditresponse != null)
                    {
                        ShowNewAuditController(selectedKeywords[0].StatusString, auditresponse, ViewModel.SelectedCheckListId);
                    }
                    else
                    {
                        CommonFunctionality.alertDialogShow(this, DisplayStrings.Login.Failure.Localised(), DisplayStrings.Common.GeneralError.Localised());
                    }
                }));
            }
            else
            {
                ShowLoading();
                // Offline, the form is read from the Realm cache under the database tag for
                // Constants.AuditForms with the template id appended; if nothing is cached,
                // nothing opens and the loader is hidden.
                var auditresponse = RealmManager.GetObject<AuditCreateResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditForms) + selectedKeywords[0].StatusString);
                if (auditresponse != null)
                {
                    ShowNewAuditController(selectedKeywords[0].StatusString, auditresponse, ViewModel.SelectedCheckListId);
                }
                HideLoading();
            }

        }

        /// <summary>
        /// Data for the new screen is handed over through static members of AuditCreateActivity,
        /// set before StartActivity. checkList is the entry whose string Id equals checkListId, and
        /// is null when none matches.
        /// </summary>
        void ShowNewAuditController(string templateId, AuditCreateResponse response, int checkListId)
        {
            var intent = new Intent(this, typeof(AuditCreateActivity));
            AuditCreateActivity.ViewModel = new AuditCreateViewModel((Form)response.Entity);
            AuditCreateActivity.ViewModel.RecordSubTypeKey = templateId;
            AuditCreateActivity.checkList = ViewModel.CheckListModelArray.Find(item => item.Id == checkListId.ToString());
            StartActivity(intent);
        }

        void SelectedOption(FilterOption option, ListAdapterClickEventArgs args)
        {
            DialogFragment.Dismiss();
            // Marks the tapped position as checked in the first filter group, then asks the filter
            // view model to apply it; ApplySelectedFilterList was given to it as
            // ApplyFilterDelegate.
            tabViewModel.filterModelArray.First().UpdateCheckedState(0, args.Position);
            tabViewModel.ApplySelectedFilterSortList();
        }

        void ShowOptions(int internalId)
        {
            // Index 0 fetches from the server and opens the options only after a successful
            // download; index 1 opens the local options at once.
            var actions = new string[] { DisplayStrings.Audit.FetchFromServer.Localised(), DisplayStrings.Audit.OpenLocal.Localised() };
            CommonFunctionality.ShowAlertListDialog(this, actions, DisplayStrings.Common.ChooseAction.Localised(), new Action<object, DialogClickEventArgs>((senderAlert, args) =>
            {
                if (args.Which == 1)
                {
                    OpenOptions();
                }
                else
                {
                    ShowLoading();
                    DownloadCheckList(internalId, null, new Action<bool>(success =>
                    {
                        this.RunOnUiThread(() => HideLoading());
                        if (success == true)
                        {
                            OpenOptions();
                        }
                    }));
                }
            }));

        }

        public void ShouldShowEmptyListMessage(bool flag)
        {
            // A true flag hides the list; false shows it.
            RecyclerViewCheckList.Visibility = flag ? ViewStates.Gone : ViewStates.Visible;
        }

        #endregion

    }
}
