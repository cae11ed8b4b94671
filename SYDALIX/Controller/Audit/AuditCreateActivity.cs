/*
 * Shows one audit record as a sectioned, expandable list with an editable title, a status line, a
 * progress bar and two buttons: one saves the record and one changes its status. OnCreate inflates
 * the layout, wires the views in Initialize, then reads the static ViewModel to fill the form,
 * give a new record an offline id, set the progress bar and expand the sections. The two buttons
 * are enabled or disabled by form type, record editability, connectivity and whether the record
 * can still be saved offline, and that state is worked out again whenever connectivity changes. A
 * status change starts from a bottom sheet built on a FilterViewModel and ends in
 * ViewModel.ChangeState, whose callback refreshes the buttons, status title, progress bar and
 * list. The static ViewModel and checkList are read, not passed in, so they are expected to be set
 * before the activity starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Views;
using Android.Views.InputMethods;
using AlteRix;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Controller.BaseActivity;
namespace SYDALIX.Controller.Audit
{
    [Activity(Label = "AuditCreateActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public partial class AuditCreateActivity : CreateActivity, IAuditCreateViewModel, IImageViewerDelegate, 
            AbsListView.IOnScrollListener, Incident.EventImageActionListener, ExpandableListView.IOnGroupClickListener, 
            FindingsSaveInterface, FindingsActionChooseModel, PreviewViewModelPopUpDelegate, PreviewViewModelDelegate, IChooseActionSource
    {

        protected TextView TitleText, PercentComplete, Status, AuditType;
        protected EditText NewAudit;
        protected SeekBar ProgressView;
        protected ImageButton ScrollToTop;
        protected ReusableListAdapter.ExpandableGenericListAdapter listAdapter;

        /// <summary>
        /// Created again on each ChangeStatusTapped call; ApplyFilter and ChangeStatusEnableDone
        /// read it, so they always act on the options of the most recently opened dialog.
        /// </summary>
        protected FilterViewModel filterViewModel2;
        private FiltersSectionList filtersSectionList1;
        protected FilterViewModel filterViewModel;
        /// <summary>
        /// Status-change bottom sheet, assigned in ChangeStatusTapped; ChangeStatusEnableDone uses
        /// it to turn the Done button on or off.
        /// </summary>
        protected Controller.BaseActivity.BottomSheetFragment<FilterOption, Views.Audit.SortItemViewHolder> DialogFragment;
        private AuditReferenceModel referenceModel;
        private static int internalId;
        protected PinnedHeaderExpandableList ExpandableListRecycler;
        protected View StatusView, TitleBarView;
        protected ReusableListAdapter.ListAdapter<DetailFieldOptionsModel, ListAdapterViewHolder> DropDownListAdapter, DropDownListAdapter2;
        protected AndroidX.RecyclerView.Widget.RecyclerView DropDownRecycler;
        protected RelativeLayout relativeLayout;
        protected ProgressBar progressBar1;
        protected Button UpdateEntropy, ChangeStatus;
        /// <summary>
        /// When true, OnResume shows the loading overlay again; the catch in CheckedChange resets
        /// it to false.
        /// </summary>
        private bool showprogressbar;
        public bool IsUpdateFromChangeStatus, AddButtonClicked;
        private bool isFileDownloading;
        private Controller.BaseActivity.BottomSheetFragment<FilterOption, ListAdapterViewHolder> dialogFragment;
        protected int lastFirstVisibleItem;
        /// <summary>
        /// Static, so every instance of this activity shares one view model; this class reads it
        /// everywhere but never assigns it.
        /// </summary>
        public static AuditCreateViewModel ViewModel;
        public static ImageViewerViewModel imageViewerViewModel;
        protected Controller.BaseActivity.BottomSheetFragment<FilterOption, Views.Audit.SortItemViewHolder> UpdatetoWebDialogFragment;
        PreviewViewModel CurrentPreviewViewModel;
        /// <summary>
        /// When non-null, RefreshViewModel hands it to the view model before the list adapter is
        /// built.
        /// </summary>
        internal static AuditCheckListModel checkList;
        public bool IsAutoSaveActionsShortforms;
        private ImageButton CloseIcon;
        private LinearLayout DropDownLL;
        /// <summary>
        /// True while the drop-down panel is open; CloseIcon_Click clears it, and focusing the
        /// title while it is set closes the panel.
        /// </summary>
        private bool DropDownTaped;
        public string TappedAuditId;

        #region Public Properties

        #endregion

        #region Private Methodss

        /// <summary>
        /// The order matters: Initialize must find the views before LoadForm fills them, and the
        /// progress and expansion steps need the adapter that LoadForm creates through
        /// RefreshViewModel.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.AuditDetailsTemplate);
            Initialize();

            LoadForm();
            SetOfflineInternalId();
            SetProgress();
            ExpandUserSelectedSections();
            // Expands every group whose item is not collapsed, except the BottomButtons row. With
            // three items where item 1 is collapsed, groups 0 and 2 are expanded. Any exception
            // stops the loop without a message.
            try
            {
                for (int i = 0; i < ViewModel.Datasource.Count; i++)
                {
                    if (!ViewModel.Datasource[i].IsCollapsed)
                    {
                        if (ViewModel.Datasource[i].Type != AuditItemType.BottomButtons)
                        {
                            ExpandableListRecycler.ExpandGroup(i);
                        }
                    }
                }
            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Acts only on create forms whose response has both OfflineInternalId and InternalId equal
        /// to zero. It writes one generated id into both fields, so the record can be identified
        /// before the server assigns an id.
        /// </summary>
        public void SetOfflineInternalId()
        {
            try
            {
                if (ViewModel.IsCreateForm())
                {
                    // If DetailResponse is null, the null-conditional gives a null int?, and null
                    // == 0 is false, so no id is generated.
                    if (ViewModel?.DetailResponse?.OfflineInternalId == 0)
                    {
                        if (ViewModel?.DetailResponse?.InternalId == 0)
                        {
                            int tempId = Utilities.GenerateOfflineInternalId();
                            // Each assignment runs inside its own Realm write block because the
                            // response object is persisted and may only change during a write.
                            RealmManager.Update(() =>
                            {
                                ViewModel.DetailResponse.InternalId = tempId;
                            });
                            RealmManager.Update(() =>
                            {
                                ViewModel.DetailResponse.OfflineInternalId = tempId;
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                return;
            }
        }
        protected override void OnResume()
        {
            try
            {
                base.OnResume();
                // The handler is attached here rather than in Initialize, so the title text set by
                // LoadForm during OnCreate does not raise it.
                NewAudit.TextChanged += NewAudit_TextChanged;

                // Brings back the loading overlay when an operation was still marked in progress
                // as the activity returned to the foreground.
                if (showprogressbar)
                {
                    RunOnUiThread(() =>
                    {
                        ShowLoading();
                    });
                }
            }
            catch (Exception)
            {
                return;
                // ignored
            }
        }

        protected override void OnStart()
        {
            try
            {
                base.OnStart();
                // Called on every start so that this activity instance is the one passed to
                // addListener.
                CameraEdit.removeListener();
                CameraEdit.addListener(this);
            }
            catch (Exception)
            {
                return;
                // ignored
            }
        }


        /// <summary>
        /// Fills the header from the view model, sets the button states, builds the list adapter
        /// and then masks confidential values. Any exception ends the method, and the steps after
        /// it do not run.
        /// </summary>
        private void LoadForm()
        {
            try
            {
                AuditType.Text = ViewModel.ProgressItem.ViewModel.RecordTypeText;
                AuditType.ContentDescription = "txt" + AuditType.Text;
                updatestatustitle();

                // The hint is the localized placeholder plus " *". If the placeholder is "Title",
                // the string is "Title *" with length 7: the span from 0 to 6 covers "Title " in
                // the text color, and the span from 6 to 7 colors only the asterisk.
                string str = StringExtensionClass.Localised(DisplayStrings.Common.RecordTitlePlaceholder)+ " *";
                int length = str.Length;

                NewAudit.HintFormatted = setSpannableString(str, 0, length - 1, Utility.Helper.GetColor(this, Resource.Color.TextColor), length - 1, length,
              Utility.Helper.GetColor(this, 2131034423));
                NewAudit.Text = ViewModel.Title;
                // The loaded title is kept so that SetTitleDefault can put it back later.
                oldTitle = ViewModel.Title;

                if (ViewModel.IsTitleReadOnly())
                    TitleEnable(false);
                else
                    TitleEnable(true);

                // Clears leftover temporary files under the app's external files directory before
                // the form is used.
                ViewModel.DeleteTemperoryDirectoryFiles(Android.App.Application.Context.GetExternalFilesDir(null).ToString());

                // Must run before RefreshViewModel; if the first change-status group is missing,
                // it throws, and the catch below also skips building the adapter.
                SetUpdateEntropyAndChangeStatus(ViewModel.IsRecordEditable());
                RefreshViewModel();
                // Masking comes after the title is loaded and the editability set, so it
                // overwrites both and locks the field even on editable records.
                if (ViewModel.IsTitleConfidentail())
                {
                    NewAudit.Text = "*****";
                    TitleEnable(false);
                }
                if (ViewModel.ProgressItem.ViewModel.IsConfidentail)
                {
                    AuditType.Text = "*****";
                }
            }
            catch (Exception)
            {
                return;
            }
        }
        /// <summary>
        /// All interaction flags are changed together, so a read-only title cannot be focused,
        /// clicked or long-pressed.
        /// </summary>
        private void TitleEnable(bool isEnable)
        {
            NewAudit.Clickable = isEnable;
            NewAudit.Focusable = isEnable;
            NewAudit.LongClickable = isEnable;
            NewAudit.Focusable = isEnable;
            NewAudit.FocusableInTouchMode = isEnable;
        }
        /// <summary>
        /// For a record that cannot be edited: ChangeStatus is disabled only in the Audits
        /// overview, and UpdateEntropy is disabled while online. Offline, when the record can still
        /// be saved offline, the save button is only relabelled Save Offline and its enabled state
        /// is left as it was. For an editable record, the title is enabled and ChangeStatus is
        /// disabled when the first status group has no options.
        /// </summary>
        private void SetUpdateEntropyAndChangeStatus(bool IsRecordEditable)
        {
            if (!IsRecordEditable)
            {
                if (ViewModel.overviewTypes == OverviewTypes.Audits)
                { 
                    ChangeStatus.Alpha = 0.2f;
                    ChangeStatus.Enabled = false;
                }
                if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                {
                    UpdateEntropy.Alpha = 0.2f;
                    UpdateEntropy.Enabled = false;
                }
                else if (CanSaveOffline())
                {
                    UpdateEntropy.Text = StringExtensionClass.Localised(DisplayStrings.Common.SaveOffline);
                }
                TitleEnable(false);
            }
            else
            {
                TitleEnable(true);
                // The [0] index throws if there are no option groups; both callers catch the
                // exception, so their remaining steps are skipped.
                if (ViewModel.GetChangeStatusOptions()[0].Filters.Count == 0)
                {
                    ChangeStatus.Alpha = 0.2f;
                    ChangeStatus.Enabled = false;
                }
            }
        }
        #region networkCalls

        /// <summary>
        /// Hides the bar for the Archived and NotImplemented states and for a negative percentage.
        /// Otherwise it shows the state's ProgressPercentage, for example 40 draws the bar at 40.
        /// With no state, the progress is set to 0 and the visibility is not changed.
        /// </summary>
        private void SetProgress()
        {
            var prgresult = new ProgressCalculator();
            prgresult.progressFromStatus = true;
            if(ViewModel?.DetailResponse?.State != null)
            {
                if(ViewModel?.DetailResponse?.State?.StateKey=="Archived" || ViewModel?.DetailResponse?.State?.StateKey=="NotImplemented")
                {
                    ProgressView.Visibility = ViewStates.Gone;
                }
                else
                {
                    ProgressView.Visibility = ViewStates.Visible;
                    ProgressView.Progress = (int)ViewModel?.DetailResponse?.State?.ProgressPercentage;
                    if ((int)ViewModel?.DetailResponse?.State?.ProgressPercentage < 0)
                    {
                        ProgressView.Visibility = ViewStates.Gone;
                    }
                }
               
            }
            else
            {
                ProgressView.Progress = 0;
            }
            // The SeekBar is used only to display progress, so touch input is turned off to stop
            // the user dragging it.
            ProgressView.Clickable = false;
            ProgressView.Enabled = false;
        }

        #endregion


        /// <summary>
        /// Finds the views and attaches the handlers. It must run before anything else touches
        /// these fields. It ends with a first button-state pass, which LoadForm later refines.
        /// </summary>
        private void Initialize()
        {
            isRecording = false;
            relativeLayout = FindViewById<RelativeLayout>(Resource.Id.relativelayout);
            // The root layout takes clicks so that tapping outside the title hides the keyboard
            // and clears focus.
            relativeLayout.Clickable = true;
            relativeLayout.Focusable = true;
            relativeLayout.Click += onHideKeyBoard;
            // The shared Loader view is added to the root layout so ShowLoading can show it over
            // the form.
            relativeLayout.AddView(Loader, Parameters);
            NewAudit = FindViewById<EditText>(Resource.Id.tv_new_audit);
            NewAudit.FocusChange += NewAudit_FocusChange;
            TitleBarView = FindViewById(Resource.Id.titlebarView);
            DropDownLL = FindViewById<LinearLayout>(Resource.Id.dropDownLL);
            CloseIcon = FindViewById<ImageButton>(Resource.Id.btnClose);
            CloseIcon.Click += CloseIcon_Click;
            Status = FindViewById<TextView>(Resource.Id.status);
            StatusView = FindViewById<View>(Resource.Id.statusView);
            AuditType = FindViewById<TextView>(Resource.Id.tv_AuditType);
            ChangeStatus = FindViewById<Button>(Resource.Id.btn_ChangeStatus);
            ProgressView = FindViewById<SeekBar>(Resource.Id.progressBar);
            UpdateEntropy = FindViewById<Button>(Resource.Id.btn_UpdateEntropy);
            TitleText = (TextView)TitleBarView.FindViewById(Resource.Id.titleTextView);
            ScrollToTop = FindViewById<ImageButton>(Resource.Id.scrollTop);
            PercentComplete = FindViewById<TextView>(Resource.Id.percentage);
            DropDownRecycler = FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.dropDownList);
            ImageButton back = TitleBarView.FindViewById<ImageButton>(Resource.Id.backButton);
            ExpandableListRecycler = FindViewById<PinnedHeaderExpandableList>(Resource.Id.listView1);
            ScrollToTop.Visibility = ViewStates.Gone;
            ExpandableListRecycler.SetOnScrollListener(this);
            ExpandableListRecycler.SetOnGroupClickListener(new OnGroupClickListener());
            // The default label; UpdateButtonStates and the connectivity handler may replace it
            // with Save Offline.
            UpdateEntropy.Text = StringExtensionClass.Localised(DisplayStrings.Audit.SaveAsDraft);
            ChangeStatus.Text = StringExtensionClass.Localised(DisplayStrings.Common.ChangeStatus);
            ((ImageView) back).SetImageResource(Resource.Drawable.Backarrow);
            back.ContentDescription = "btnBack";
            back.Click += BackButton_Click;
            ScrollToTop.Click += ScrollToTop_Click;
            ChangeStatus.Click += ChangeStatus_Click;
            UpdateEntropy.Click += UpdateEntropy_Click;
            UpdateButtonStates();
            // Runs after the button texts are set, because the accessibility descriptions are
            // built from those texts.
            SetAutomationId();
            // Paired with the unsubscribe in OnDestroy, since the connectivity source lives beyond
            // this activity.
            Plugin.Connectivity.CrossConnectivity.Current.ConnectivityChanged += Current_ConnectivityChanged;
        }

        /// <summary>
        /// Hides the drop-down panel and marks the form as modified. The title's focus handler
        /// calls it too, so focusing the title closes an open drop-down.
        /// </summary>
        private void CloseIcon_Click(object sender, EventArgs e)
        {
            DropDownTaped = false;
            DropDownLL.Visibility = ViewStates.Gone;
            DropDownRecycler.Visibility = ViewStates.Gone;
            ViewModel.IsFormModified = true;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Without this, the long-lived connectivity event would keep a reference to the
            // destroyed activity and keep calling its handler.
            Plugin.Connectivity.CrossConnectivity.Current.ConnectivityChanged -= Current_ConnectivityChanged;
        }

        /// <summary>
        /// When the connection is lost, both buttons are disabled, and the save button is
        /// re-enabled as Save Offline if the record can still be saved offline. When the connection
        /// returns, the full rule set in UpdateButtonStates is applied again.
        /// </summary>
        private void Current_ConnectivityChanged(object sender, Plugin.Connectivity.Abstractions.ConnectivityChangedEventArgs e)
        {
            try
            {
                if (!e.IsConnected)
                {
                    ChangeStatus.Alpha = 0.2f;
                    ChangeStatus.Enabled = false;
                    UpdateEntropy.Alpha = 0.2f;
                    UpdateEntropy.Enabled = false;
                    if (CanSaveOffline())
                    {
                        UpdateEntropy.Text = StringExtensionClass.Localised(DisplayStrings.Common.SaveOffline);
                        UpdateEntropy.Alpha = 1f;
                        UpdateEntropy.Enabled = true;
                    }
                }
                else
                {
                    UpdateButtonStates();
                }
            }catch(Exception ex)
            {
                return;
            }
            
        }

        /// <summary>
        /// Losing focus hides the keyboard. Gaining focus while the drop-down is open closes it
        /// first.
        /// </summary>
        private void NewAudit_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            if (!e.HasFocus)
            {
                onHideKeyBoard(sender, e);
            }
            if (e.HasFocus && DropDownTaped)
            {
                CloseIcon_Click(sender, e);
            }
        }

        /// <summary>
        /// Puts back the title captured in LoadForm and stores it in the persisted response inside
        /// a Realm write.
        /// </summary>
        private void SetTitleDefault()
        {
            NewAudit.Text = oldTitle;
            RealmManager.Update(() =>
            {
                ViewModel.DetailResponse.Title = NewAudit.Text;
            });
        }

        /// <summary>
        /// For Hiding Keyboard
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void onHideKeyBoard(object sender, EventArgs e)
        {
            try
            {
                InputMethodManager systemService =
                    (InputMethodManager)GetSystemService(InputMethodService);
                // CurrentFocus can be null when no view has focus; the resulting exception is
                // logged and focus is still cleared below.
                systemService.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.NotAlways);
            }
            catch (Exception ex)
            {
                Console.Write(ex);
            }
            NewAudit.ClearFocus();


        }

        private void SetAutomationId()
        {

            // Each description is a "txt" or "btn" prefix followed by the visible label, giving
            // each control a predictable identifier.
            NewAudit.ContentDescription = "txtAudit Title";

            ScrollToTop.ContentDescription = "btnScroll To Top";

            ChangeStatus.ContentDescription = "btn" + ChangeStatus.Text;

            UpdateEntropy.ContentDescription = "btn" + UpdateEntropy.Text;


        }

        #region Dialogs

        /// <summary>
        /// Connects the view model's navigation and event callbacks to this activity, then builds a
        /// new list adapter over its Datasource. Each handler is removed before it is added, so
        /// repeated calls leave only one subscription per handler.
        /// </summary>
        private void RefreshViewModel()
        {
            try
            {
                if (ViewModel != null)
                {
                    ViewModel.GoToQuestions = new AuditCreateViewModel.NavigateToQuestions(GoToQuestions);
                    ViewModel.GoToAuditAssociations = new AuditCreateViewModel.NavigateToAuditAssociations(GoToAuditAssociations);
                    ViewModel.ServiceErrorOccured -= ServiceErrorOccured;
                    ViewModel.ServiceErrorOccured += ServiceErrorOccured;
                    ViewModel.NavigateToImageViewerController -= DataSource_MediaSelectedDelegate;
                    ViewModel.NavigateToImageViewerController += DataSource_MediaSelectedDelegate;
                    ViewModel.Delegate = this;
                }
                if (checkList != null)
                {
                    ViewModel.SetChecList(checkList);
                }
                // A new adapter is built on every call, so any state kept in the previous adapter
                // is dropped.
                listAdapter = new ReusableListAdapter.ExpandableGenericListAdapter(ExpandableListRecycler, BaseContext, ViewModel, ViewModel.Datasource, SelectedItem);
                listAdapter._ViewModel = ViewModel;
                listAdapter.checkedChange = CheckedChange;
                listAdapter.internalItemChanged = InternalSelectedItem;
                listAdapter.referenceRemoved = RemoveReference;
                listAdapter.FileClicked = FileClicked;
                ExpandableListRecycler.SetAdapter(listAdapter);
            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Turns reciprocal references on or off. With no errors, it clears the modified flag and
        /// redraws. A no-content error removes the record from the download lists and returns to
        /// the list page. An offline error reverts IsReciprocalEnabled to its previous value and
        /// redraws. Any other error list is only shown.
        /// </summary>
        private void CheckedChange(bool isChecked)
        {
            try
            {
                ShowLoading();
                ViewModel.GetReciprocalReferences(isChecked, false, (errorList) =>
                {
                    HideLoading();
                    if (errorList == null)
                    {
                        ViewModel.IsFormModified = false;
                        ExpandUserSelectedSections();
                        ReloadTableView();
                    }
                    else if (errorList.IsNoContentError())
                    {
                        Controller.BaseActivity.BaseActivity.ShowResponseWithoutTitle(this, errorList, true, () =>
                        {
                            RemoveRecordFromDownloadList(ViewModel.DetailResponse.InternalId.GetValueOrDefault());
                            NavigateToAuditListPageOnSubmit();
                        });
                    }
                    else if (errorList.Find(x => x.Message.Equals(StringExtensionClass.Localised(DisplayStrings.Common.Offline))) != null)
                    {
                        Controller.BaseActivity.BaseActivity.ShowResponseWithoutTitle(this, errorList, false, () =>
                        {
                            RealmManager.Update(() =>
                            {
                                ViewModel.DetailResponse.IsReciprocalEnabled = !isChecked;
                            });
                            ExpandUserSelectedSections();
                            ReloadTableView();
                        });
                    }
                    else
                    {
                        Controller.BaseActivity.BaseActivity.ShowResponseWithoutTitle(this, errorList, false, null);
                    }
                });
            }
            catch (Exception)
            {
                showprogressbar = false;
                HideLoading();
            }
        }

        /// <summary>
        /// The rules run in order, and later ones override earlier ones: full opacity first, then
        /// enabling for Edit, Update and Add forms, the Save as Draft label for new records, the
        /// offline restrictions, the View-form lock, the empty-options check, and editability last.
        /// Example: a new record, offline and not yet saved offline, ends with the save button
        /// labelled Save Offline and enabled, and ChangeStatus disabled.
        /// </summary>
        protected void UpdateButtonStates()
        {
            try
            {
                NewAudit.ClearFocus();
                ChangeStatus.Alpha = 1;
                UpdateEntropy.Alpha = 1;

                if (ViewModel.FormType == FormTypes.Edit || ViewModel.FormType == FormTypes.Update || ViewModel.FormType == FormTypes.Add)
                {
                    if (ViewModel.GetChangeStatusOptions().Count > 0)
                    {
                        ChangeStatus.Alpha = 1;
                        ChangeStatus.Enabled = true;
                    }
                    else
                    {
                        ChangeStatus.Alpha = 0.2f;
                        ChangeStatus.Enabled = false;

                    }
                    UpdateEntropy.Enabled = true;
                }

                // new records
                if (ViewModel.IsCreateForm())
                {
                    // For new records only ChangeStatus's opacity is restored; whether it is
                    // enabled is decided by the earlier and later rules.
                    ChangeStatus.Alpha = 1;
                    UpdateEntropy.Text = StringExtensionClass.Localised(DisplayStrings.Audit.SaveAsDraft);
                    UpdateEntropy.Enabled = true;
                }

                // check if the user has a connection
                if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                {
                    UpdateEntropy.Alpha = 0.2f;
                    UpdateEntropy.Enabled = false;

                    ChangeStatus.Alpha = 0.2f;
                    ChangeStatus.Enabled = false;

                    if (CanSaveOffline())
                    {
                        UpdateEntropy.Text = StringExtensionClass.Localised(DisplayStrings.Common.SaveOffline);
                        UpdateEntropy.Alpha = 1;
                        UpdateEntropy.Enabled = true;
                    }
                }

                if (ViewModel.FormType == FormTypes.View)
                {
                    UpdateEntropy.Alpha = 0.2f;
                    UpdateEntropy.Enabled = false;

                    ChangeStatus.Alpha = 0.2f;
                    ChangeStatus.Enabled = false;

                }
                if (ViewModel.GetChangeStatusOptions()[0].Filters.Count == 0)
                {
                    ChangeStatus.Alpha = 0.2f;
                    ChangeStatus.Enabled = false;
                }
                SetUpdateEntropyAndChangeStatus(ViewModel.IsRecordEditable());
            }
            catch (Exception ex)
            {
                return;
            }
        }
        /// <summary>
        /// True only for new records that have not already been saved offline, so a record cannot
        /// be saved offline twice.
        /// </summary>
        private bool CanSaveOffline()
        {
            return ViewModel.IsCreateForm() && !ViewModel.DetailResponse.IsOfflineSaved;
        }

        private bool IsOfflineDetailForm()
        {
            // A record saved offline shows the offline state in its status line instead of server
            // progress text.
            return ViewModel.DetailResponse.IsOfflineSaved;
        }


        /// <summary>
        /// Called when Done is pressed in the status sheet; the FilterViewModel applies its
        /// selection, and ChangeStatusTapped registered ApplyStatusChange as its apply delegate.
        /// </summary>
        private void ApplyFilter()
        {
            filterViewModel.ApplySelectedFilterSortList();
        }
       
        #region ChangStatus

        /// <summary>
        /// Builds a single-select radio list from the current status keywords and the change-status
        /// options. The sheet shows only the first group's Filters. Each row is bound through
        /// GetFilterCellModel(0, position), with ChangeStatusEnableDone as its callback, so Done
        /// follows the selection.
        /// </summary>
        public void ChangeStatusTapped()
        {
            filterViewModel = new FilterViewModel(FilterDataType.ChangeStatus, FilterOperationType.SingleSelect, ViewModel.SelectedStatusKeywords, ViewModel.GetChangeStatusOptions());
            filterViewModel.IsRadioButtonViewEnabled = true;
            filterViewModel.DialogTile = StringExtensionClass.Localised(DisplayStrings.Common.ChangeStatus);
            filterViewModel.ApplyFilterDelegate = new FilterViewModel.OnApplyFilter(ApplyStatusChange);
            var filterOptions = filterViewModel.DataSource.First().Filters;

           

                DialogFragment = new Controller.BaseActivity.BottomSheetFragment<FilterOption, Views.Audit.SortItemViewHolder>(filterOptions, Resource.Layout.StatusDialogView, StringExtensionClass.Localised(DisplayStrings.Common.ChangeStatus), StringExtensionClass.Localised(DisplayStrings.Common.Done), StringExtensionClass.Localised(DisplayStrings.Common.Cancel), 1, true, "");
            
            DialogFragment.ApplyChanges = new System.Action(ApplyFilter);
            DialogFragment.removeIremDecoration();
            DialogFragment.SetVisibilityGoneOne();

                DialogFragment.Adapter = new ReusableListAdapter.ListAdapter<FilterOption, SYDALIX.Views.Audit.SortItemViewHolder>(filterOptions, (item, holder) =>
                {
                    holder.SetData(filterViewModel.GetFilterCellModel(0, holder.AdapterPosition), ChangeStatusEnableDone);
                }, Resource.Layout.StatusCustomRow, SelectedFilter, false);

            
            DialogFragment.Show(SupportFragmentManager, DialogFragment.Tag);
        }
        /// <summary>
        /// The argument is ignored; Done is enabled only while some option in the first group is
        /// selected.
        /// </summary>
        private void ChangeStatusEnableDone(bool enable)
        {
            try
            {
                var filterOption = filterViewModel.DataSource.First().Filters.Find(x => x.IsSelected);
                if (filterOption != null)
                {
                    DialogFragment.EnableApply(true);

                }
                else
                {
                    DialogFragment.EnableApply(false);

                }
            }
            catch(Exception ex)
            {
                return;
            }
        }
        /// <summary>
        /// Builds the "Status: value" line, using the localized offline state for records saved
        /// offline and the view model's progress text otherwise. The label and the value get
        /// different colors: with "Status: " of length 8, the first span runs from 0 to 7 and the
        /// second starts at 7.
        /// </summary>
        private void updatestatustitle()
        {
            string statusTitleText = StringExtensionClass.Localised(DisplayStrings.Audit.ProgressStatus) + ": ";
            string StatusText = "";
            if (IsOfflineDetailForm())
            {
                StatusText = statusTitleText + StringExtensionClass.Localised(DisplayStrings.ActionFindings.OfflineState);
                Status.ContentDescription = "txtStatus" + StringExtensionClass.Localised(DisplayStrings.ActionFindings.OfflineState);

            }
            else
            {
                StatusText = statusTitleText + ViewModel.ProgressItem.ViewModel.ProgressText;
                Status.ContentDescription = "txtStatus" + ViewModel.ProgressItem.ViewModel.ProgressText;

            }
            var spannable = new Android.Text.SpannableString(StatusText);
            spannable.SetSpan(new Android.Text.Style.ForegroundColorSpan(Utility.Helper.GetColor(this, Resource.Color.PrimaryColor)), 0, statusTitleText.Length - 1, 0);
            spannable.SetSpan(new Android.Text.Style.ForegroundColorSpan(Utility.Helper.GetColor(this, Resource.Color.TextColor)), statusTitleText.Length - 1, StatusText.Length - 1, 0);
            Status.SetText(spannable, TextView.BufferType.Spannable);

        }

      
        /// <summary>
        /// Each removal has its own try block, so a failure removing the action entry does not stop
        /// the finding entry from being removed.
        /// </summary>
        protected void RemoveRecordFromDownloadList(int id)
        {
            try
            {
                removeActionFromDownoadList(id);
            }
            catch (Exception ex)
            {
            }
            try
            {
                removeFindingFromDownoadList(id);
            }
            catch (Exception ex)
            {
                return;
            }
        }

        
        /// <summary>
        /// Sends the StatusString of the first selected option. A null result means success: the
        /// form is refreshed, and a record that has become Deleted is removed from the download
        /// lists before going back to the list page. A non-empty list shows the server errors, and
        /// an empty list shows a generic server connection error.
        /// </summary>
        private void ChangeStatuses(List<FilterOption> selectedKeywords)
        {
            try
            {
                ShowLoading();
                ViewModel.ChangeState(selectedKeywords[0].StatusString, (result) =>
            {
                HideLoading();
                if (result == null)
                {
                    ExpandUserSelectedSections();
                    UpdateButtonStates();
                    updatestatustitle();
                    SetProgress();
                    // The sections are expanded and the header is updated before the adapter is
                    // notified, so the list redraws with the new state in one pass.
                    listAdapter.NotifyDataSetChanged();
                    if (ViewModel?.DetailResponse?.State?.StateKey == "Deleted")
                    {
                        RemoveRecordFromDownloadList(ViewModel.DetailResponse.InternalId.GetValueOrDefault());
                        NavigateToAuditListPageOnSubmit();
                    }
                }
                else if (result != null && result.Count > 0)
                {
                    Controller.BaseActivity.BaseActivity.ShowResponseWithoutTitle(this, result, false, null);
                }
                else
                {
                    CommonFunctionality.alertDialogShow(this, "", StringExtensionClass.Localised(DisplayStrings.Common.ServerConnectionError), null, null,true);
                    
                }
            });
            }
            catch(Exception ex)
            {
                // A failure before or during the call is reported like a connection failure, and
                // the loading overlay is removed so the screen can be used again.
                HideLoading();
                CommonFunctionality.alertDialogShow(this, "", StringExtensionClass.Localised(DisplayStrings.Common.ServerConnectionError), null, null, true);
            }
        }
        #endregion ChangStatus
        #endregion

        #region OnDropDownClicked

        #endregion
    }
        #endregion
}
