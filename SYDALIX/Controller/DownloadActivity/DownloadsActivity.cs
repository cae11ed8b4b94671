using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SYDALIX;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Android.Content;
using AndroidX.RecyclerView.Widget;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Views.Audit;
using AlteRix;
using ContentType = AlteRix.ActionFindingType;
using Shared = AlteRix;
using Android;
using Android.Graphics;
using Android.Provider;
using Android.Text;
using AlteRix.Services;
using Environment = Android.OS.Environment;
using Newtonsoft.Json;
using SYDALIX.Controller.BaseActivity;
using Plugin.Connectivity;
using SYDALIX.Controller.Audit;
using AndroidX.Core.Content;
using SYDALIX.Views;

namespace SYDALIX.Controller.DownloadActivity
{
    /// <summary>
    /// The activity implements FindingsSaveInterface, PreviewViewModelPopUpDelegate and
    /// FindingsActionChooseModel, so the network models and popups it is passed to can call the
    /// methods in the later regions back on this instance.
    /// </summary>
    [Activity(Label = "DownloadsActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class DownloadsActivity : SYDALIX.Controller.BaseActivity.BaseActivity, FindingsSaveInterface, PreviewViewModelPopUpDelegate, FindingsActionChooseModel
    {
        protected TextView HeaderText;
        protected TextView SelectButton;
        protected TextView SelectAllButton;
        protected TextView RemoveButton;
        protected TextView NoResults;
        protected AndroidX.RecyclerView.Widget.RecyclerView RecyclerViewCheckList;
        protected ImageView home_img;
        protected ListAdapter<object, DownloadViewHolder> listAdapter;
        /// <summary>
        /// Static, so the selection outlives a single instance of this activity until a path clears
        /// it: the Select toggle, the back image, a bulk delete or a list that has become empty. It
        /// holds record ids reported by cell checkboxes. Its count alone decides whether the Remove
        /// button shows and whether bulk removal asks for confirmation.
        /// </summary>
        public static HashSet<int> items = new HashSet<int>();
        /// <summary>
        /// Static set of checked adapter positions. Cells read it to draw their checkbox state, and
        /// bulk removal passes these positions, not the ids in items, to DeleteAllRecord. Select
        /// All fills only this set: with three rows it becomes {0,1,2}, while items stays as it
        /// was.
        /// </summary>
        public static HashSet<int> itemIndex = new HashSet<int>();
        public bool IsFromCards = false;
        public string CardType;
        protected LinearLayoutManager ListLayoutManager;
        protected DownloadsViewModel DownloadsViewModel;
        protected LinearLayout DownloadMainLL;
        /// <summary>
        /// True while the list is in selection mode. Each cell bind passes it on, so checkboxes
        /// appear or hide after the next NotifyDataSetChanged.
        /// </summary>
        bool CheckBoxVisible = false;
        /// <summary>
        /// Kind of the last tapped row ("Audit", "Finding", "NORLANIAFinding" or "Action"), set in
        /// SelectedAudit from the view model.
        /// </summary>
        string RecordType;
        /// <summary>
        /// Guards MoreImageClick so repeated overflow taps cannot stack several remove dialogs.
        /// Both dialog buttons clear it.
        /// </summary>
        bool PopVisible = false;

        /// <summary>
        /// Header text taken from the "title" intent extra. It stays null when the extra is missing
        /// or empty.
        /// </summary>
        string title;
        protected FilterViewModel filterViewModel2;
        /// <summary>
        /// Holds the same FilterOption instances the sync bottom sheet shows, so selections made in
        /// the sheet can be read back by getres and DoneEnable.
        /// </summary>
        FiltersSectionList filtersSectionList1;
        /// <summary>
        /// Record id chosen for the audit, finding or action options sheet. The Apply handlers, the
        /// save chain and several navigation callbacks read this field instead of taking the id as
        /// a parameter.
        /// </summary>
        string internalId;
        /// <summary>
        /// Static, so it is shared by every instance of this activity. The options-sheet builders
        /// write it, and the Apply handlers, GetRecordViewModel and Update read it to know which
        /// kind of record is being synced.
        /// </summary>
        static string type;
        /// <summary>
        /// The bottom sheet currently shown. It is replaced each time showSyncBottomSheet runs, and
        /// the selection handlers toggle its Apply button.
        /// </summary>
        protected Controller.BaseActivity.BottomSheetFragment<FilterOption, SortItemViewHolder> UpdatetoWebDialogFragment;
        /// <summary>
        /// Id of the record passed to ShowPossibleActions. The short-form and error callbacks open
        /// this record when they finish.
        /// </summary>
        public string TappedAuditId;
        /// <summary>
        /// True while a sync popup is shown. SaveFindingsActionsOnly skips its navigation while it
        /// is set.
        /// </summary>
        bool IsVisibleSyncPopup;
        /// <summary>
        /// Adapter position of the last tapped row. It is used to delete that row when the server
        /// reports a no-content error for the record.
        /// </summary>
        int TappedPosition;

        /// <summary>
        /// Order matters: Initialize must find the views and create DownloadsViewModel before
        /// LoadString writes text and LoadDownloadAuditList uses the view model.
        /// SelectButtonValidation runs straight after, so if the refresh callback has not yet
        /// created the adapter, the Select button starts disabled.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.DownloadListingLayout);
            Initialize();
            LoadString();
            LoadDownloadAuditList();
            SelectButtonValidation();
        }

        /// <summary>
        /// Redraws the rows when the screen comes back, so cell data and checkbox states reflect
        /// the shared selection sets. It is skipped while no adapter exists, for example when the
        /// first load found no rows.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            if (listAdapter != null)
            {
                listAdapter.NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Enables Select only when an adapter exists and its list has at least one row. Otherwise
        /// Select is disabled and dimmed with the white_30 colour.
        /// </summary>
        void SelectButtonValidation()
        {

            if (listAdapter == null)
            {
                SelectButton.Enabled = false;
                SelectButton.SetTextColor(SYDALIX.Utility.Helper.GetColor(this, Resource.Color.white_30));
                return;
            }
            if (listAdapter._list.Count == 0)
            {
                SelectButton.Enabled = false;
                SelectButton.SetTextColor(SYDALIX.Utility.Helper.GetColor(this, Resource.Color.white_30));

            }
            else
            {
                SelectButton.Enabled = true;
                SelectButton.SetTextColor(SYDALIX.Utility.Helper.GetColor(this, Resource.Color.lightBlue));
            }
        }

        /// <summary>
        /// Must run before any handler, because it finds every view these methods touch and creates
        /// DownloadsViewModel.
        /// </summary>
        void Initialize()
        {
            // Reading the extra is wrapped so that a failure leaves title null instead of stopping
            // creation.
            try
            {
                if (!string.IsNullOrEmpty(Intent.GetStringExtra("title")))
                {
                    title = Intent.GetStringExtra("title");
                }
            }
            catch (System.Exception e)
            {
            }

            NoResults = FindViewById<TextView>(Resource.Id.No_Results);
            HeaderText = FindViewById<TextView>(Resource.Id.HeaderText);
            SelectButton = FindViewById<TextView>(Resource.Id.SelectBtn);
            SelectAllButton = FindViewById<TextView>(Resource.Id.SelectAllBtn);
            RemoveButton = FindViewById<TextView>(Resource.Id.RemoveButton);
            SelectButton.Click += SelectButtonClick;
            SelectAllButton.Click += SelectAllButtonClick;
            RemoveButton.Click += RemoveButtonClick;
            DownloadMainLL = FindViewById<LinearLayout>(Resource.Id.download_main_ll);
            RecyclerViewCheckList = FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.RecyclerViewCheckList);
            ListLayoutManager = new LinearLayoutManager(this);
            RecyclerViewCheckList.SetLayoutManager(ListLayoutManager);
            home_img = FindViewById<ImageView>(Resource.Id.home_img);
            home_img.Click += Home_Img_Click;
            home_img.ContentDescription = "btnBack";
            // The view model receives GoToRecordDetails as its navigation delegate, so the type of
            // the object it passes decides which screen opens.
            DownloadsViewModel = new DownloadsViewModel()
            {
                GoToRecordDetailPage = new DownloadsViewModel.RecordDetailNavigation(GoToRecordDetails)
            };
        }

        protected void RemoveButtonClick(object sender, EventArgs args)
        {
            RemoveRecordConfirm();
        }
        /// <summary>
        /// Marks every row position, 0 to Count-1, in itemIndex and redraws so all checkboxes show
        /// as checked. The Remove button is shown directly here; items is left untouched, and
        /// RemoveRecordConfirm decides from items whether to ask for confirmation.
        /// </summary>
        protected void SelectAllButtonClick(object sender, EventArgs args)
        {
            for (int i = 0; i < DownloadsViewModel.DisplayRecordModelArray.Count; i++)
            {
                itemIndex.Add(i);
            }
            if (listAdapter != null)
            {
                listAdapter.NotifyDataSetChanged();
                RemoveButton.Text = Shared.DisplayStrings.Common.Remove.Localised();
                RemoveButton.Visibility = ViewStates.Visible;
            }

        }

        /// <summary>
        /// Toggles selection mode and always starts from an empty selection, so entering or leaving
        /// the mode drops any earlier checks.
        /// </summary>
        protected void SelectButtonClick(object sender, EventArgs args)
        {
            CheckBoxVisible = !CheckBoxVisible;
            items.Clear();
            itemIndex.Clear();
            RefreshSelectionButton(CheckBoxVisible);
        }

        /// <summary>
        /// Applies the selection-mode UI. In the mode, the back image hides, Select All appears and
        /// Select reads Cancel; leaving the mode restores them and recomputes the Remove button
        /// from items. Both cases redraw the rows so checkboxes follow CheckBoxVisible.
        /// </summary>
        private void RefreshSelectionButton(bool checkBoxVisible)
        {
            if (checkBoxVisible)
            {
                home_img.Visibility = ViewStates.Gone;
                SelectAllButton.Visibility = ViewStates.Visible;
                SelectAllButton.Text = Shared.DisplayStrings.Common.SelectAll.Localised();
                SelectButton.Text = Shared.DisplayStrings.Common.Cancel.Localised();
                CheckBoxVisible = true;
                if (listAdapter != null)
                {
                    listAdapter.NotifyDataSetChanged();
                }
            }
            else
            {
                home_img.Visibility = ViewStates.Visible;
                SelectAllButton.Visibility = ViewStates.Gone;
                SelectAllButton.Text = "";
                SelectButton.Text = Shared.DisplayStrings.Common.Select.Localised();
                CheckBoxVisible = false;
                RemoveButtonVisible();
                if (listAdapter != null)
                {
                    listAdapter.NotifyDataSetChanged();
                }
            }

        }
        /// <summary>
        /// Asks for confirmation only when items holds ids. With none, it leaves selection mode,
        /// dims Select with the inactive colour and reloads the list.
        /// </summary>
        protected void RemoveRecordConfirm()
        {
            if (items.Count > 0)
            {
                CommonFunctionality.alertDialogShow(this, Shared.DisplayStrings.Common.Remove.Localised(), Shared.DisplayStrings.Common.RemoveRecords.Localised(), () =>
                {
                    // The positions are copied before the static sets are cleared, because
                    // DeleteAllRecord works from the copy and the sets must be empty for the next
                    // selection.
                    var records = itemIndex.ToList<int>();
                    items.Clear();
                    itemIndex.Clear();
                    DownloadsViewModel.DeleteAllRecord(records, res =>
                    {
                        // On success the screen leaves selection mode, re-checks Select and Remove
                        // and reloads. On failure nothing is reset, but the selection sets are
                        // already empty.
                        if (res == true)
                        {
                            SelectAllButton.Visibility = ViewStates.Gone;
                            home_img.Visibility = ViewStates.Visible;
                            SelectButton.Text = Shared.DisplayStrings.Common.Select.Localised();
                            CheckBoxVisible = false;
                            SelectButtonValidation();
                            RemoveButtonVisible();
                            LoadDownloadAuditList();
                        }
                    });
                });
            }
            else
            {
                SelectButton.Text = Shared.DisplayStrings.Common.Select.Localised();
                CheckBoxVisible = false;
                SelectButton.Enabled = false;
                SelectButton.SetTextColor(SYDALIX.Utility.Helper.GetColor(this, Resource.Color.inactive));
                LoadDownloadAuditList();

            }

        }
        /// <summary>
        /// Navigation target given to DownloadsViewModel. An AuditDetailViewModel opens
        /// AuditDetailsActivity with request code 101; every other accepted case resolves an id and
        /// goes through ShowDetailController. Objects of any other type open nothing.
        /// </summary>
        public virtual void GoToRecordDetails(object obj)
        {
            
            if (obj is AuditDetailViewModel)
            {
                // The static property is the only hand-off to the next screen, so it must hold
                // this model before the activity starts.
                Audit.AuditDetailsActivity.ViewModel = null;
                Audit.AuditDetailsActivity.ViewModel = (AuditDetailViewModel)obj;
                Intent intent = new Intent(this, typeof(Audit.AuditDetailsActivity));
                StartActivityForResult(intent, 101);

            }
            else if (obj is ActionFindingsCreateViewModel)
            {
                // The model is read as an AuditCreateViewModel, and its FormType picks the id.
                // Actions and findings use the numeric InternalId, whose Value throws if it is
                // empty; NORLANIA findings use the InternalGUID string. ActionNotCreated opens
                // nothing.
                var type = ((AuditCreateViewModel)obj).FormType;
                switch (type)
                {
                    case FormTypes.ActionNotCreated:
                        break;
                    case FormTypes.Action:
                        {
                            var recordId = ((AuditCreateViewModel)obj).DetailResponse.InternalId.Value;
                            ShowDetailController(recordId.ToString());
                            break;
                        }
                    case FormTypes.Finding:
                        {
                            var recordId = ((AuditCreateViewModel)obj).DetailResponse.InternalId.Value;
                            ShowDetailController(recordId.ToString());
                            break;
                        }
                    case FormTypes.NORLANIAFinding:
                        {
                            var recordId = ((AuditCreateViewModel)obj).DetailResponse.InternalGUID;
                            ShowDetailController(recordId);
                            break;
                        }
                }
            }
            else if (obj is int)
            {
                var recordId = (int)obj;
                ShowDetailController(recordId.ToString());
            }
            else if (obj is string)
            {
                var recordId = (string)obj;
                ShowDetailController(recordId);
            }
        }

        /// <summary>
        /// Any return from a screen started with 101 reloads the list, whatever its result code,
        /// because the record may have changed there. If the reload throws, the adapter is just
        /// redrawn with the data it already holds.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            try 
            {
                if (requestCode == 101)
                {
                    LoadDownloadAuditList();
                }
            }
            catch (System.Exception e)
            {
                if (listAdapter != null)
                {
                    listAdapter.NotifyDataSetChanged();
                }
            }
        }

        /// <summary>
        /// Builds an ActionFindingsCreateViewModel from the stored form, its type title and its
        /// form type. It then expands the named section, for example "Actions", "References" or
        /// "Photos" from the bottom bar, or none for an empty name, and opens
        /// ActionFindingsCreateActivity with request 101. Any exception, such as one from a missing
        /// record, is swallowed and nothing opens.
        /// </summary>
        void ShowDetailController(string internalId, string expandSectionName = "", string formType = "")
        {
            try
            {
                var viewModel = (AuditCreateViewModel)(new ActionFindingsCreateViewModel(GetForm(internalId), DownloadsViewModel.RecordTypeTitle(internalId), DownloadsViewModel.GetFormTypes(internalId)));
                viewModel.ExpandSection(expandSectionName);


                // The model travels through the static AuditCreateActivity.ViewModel, so it must
                // be set before StartActivityForResult.
                AuditCreateActivity.ViewModel = null;
                AuditCreateActivity.ViewModel = viewModel;
                Intent intent = new Intent(this, typeof(Controller.ActionFindings.ActionFindingsCreateActivity));

                StartActivityForResult(intent, 101);


            }
            catch { }
        }
        /// <summary>
        /// Tries the record kinds in a fixed order: finding detail, finding created on the device,
        /// action detail, action created on the device, then NORLANIA finding. It returns the first
        /// match's form. An id matching none of these checks still gets the NORLANIA lookup by
        /// GUID, which returns null if nothing has that GUID.
        /// </summary>
        private Form GetForm(string internalId)
        {
            if (DownloadsViewModel.IsFindings(internalId))
            {
                return GetFindingsDetailForm(internalId);
            }
            else if (DownloadsViewModel.IsFindingCreateForm(internalId))
            {
                return GetFindingCreateForm(internalId);
            }
            else if (DownloadsViewModel.IsActions(internalId))
            {
                return GetActionsDetailForm(internalId);
            }
            else if (DownloadsViewModel.IsActionCreateForm(internalId))
            {
                return GetActionCreateForm(internalId);
            }
            else if (DownloadsViewModel.IsNORLANIAFindings(internalId))
            {
                return GetNORLANIAFindingsDetailForm(internalId);
            }
            return GetNORLANIAFindingsDetailForm(internalId);
        }

        /// <summary>
        /// Finds a finding created on the device. Entries are limited to the signed-in user's name
        /// and then matched by OfflineInternalId compared as text, so id 15 matches "15". It
        /// returns null when nothing matches, and the first match wins if several share the id.
        /// </summary>
        public Form GetFindingCreateForm(string internalId)
        {

            var responseWithUserNameFilter5 = from x in RealmManager.GetList<FindingCreateResponse>() where x.Username == SharedAppManager.Instance.UserName select x;


            var findingCreateResonse = responseWithUserNameFilter5.Where(o => o.Entity.OfflineInternalId.ToString() == internalId)?.FirstOrDefault()?.Entity;
            if (findingCreateResonse == null) return null;


            return (Form)findingCreateResonse;
        }

        /// <summary>
        /// Same lookup as GetFindingCreateForm, applied to actions created on the device.
        /// </summary>
        public Form GetActionCreateForm(string internalId)
        {

            var responseWithUserNameFilter5 = from x in RealmManager.GetList<ActionCreateResponse>() where x.Username == SharedAppManager.Instance.UserName select x;


            var actionCreateResonse = responseWithUserNameFilter5.Where(o => o.Entity.OfflineInternalId.ToString() == internalId)?.FirstOrDefault()?.Entity;
            if (actionCreateResonse == null) return null;


            return (Form)actionCreateResonse;
        }

        /// <summary>
        /// Maps a type name to the matching detail lookup. Singular and plural names are treated
        /// alike, and any other name falls back to the NORLANIA GUID lookup.
        /// </summary>
        Form GetFormType(string type, string internalId)
        {
            if (type == FilterTypes.Finding || type == FilterTypes.Findings)
            {
                return GetFindingsDetailForm(internalId);
            }
            else if (type == FilterTypes.Action || type == FilterTypes.Actions)
            {
                return GetActionsDetailForm(internalId);
            }
            else if (type == FilterTypes.NORLANIAFinding)
            {
                return GetNORLANIAFindingsDetailForm(internalId);
            }
            else if (type == FilterTypes.NORLANIAFindings)
            {
                return GetNORLANIAFindingsDetailForm(internalId);
            }
            return GetNORLANIAFindingsDetailForm(internalId);
        }
        /// <summary>
        /// Looks first for a downloaded action detail whose InternalId text equals the id, then for
        /// an action created on the device matched by OfflineInternalId. It returns null if neither
        /// exists. Both lookups are limited to the signed-in user's entries.
        /// </summary>
        Form GetActionsDetailForm(string internalID)
        {
            var responseWithUserNameFilter = from x in RealmManager.GetList<ActionsDetailResponse>() where x.Username == SharedAppManager.Instance.UserName select x;


            var actionDetailResonse = responseWithUserNameFilter.Where(o => o.Entity.InternalId.ToString() == internalID)?.FirstOrDefault()?.Entity;
            if (actionDetailResonse == null)
            {
                var responseWithUserNameFilter4 = from x in RealmManager.GetList<ActionCreateResponse>() where x.Username == SharedAppManager.Instance.UserName select x;


                var actionCreateResonse = responseWithUserNameFilter4.Where(o => o.Entity.OfflineInternalId.ToString() == internalID)?.FirstOrDefault()?.Entity;
                return actionCreateResonse;
            }

            return actionDetailResonse;
        }

        /// <summary>
        /// Same two-step lookup as GetActionsDetailForm, for findings: the downloaded detail by
        /// InternalId, then a finding created on the device by OfflineInternalId.
        /// </summary>
        Form GetFindingsDetailForm(string internalID)
        {

            var responseWithUserNameFilter2 = from x in RealmManager.GetList<FindingsDetailResponse>() where x.Username == SharedAppManager.Instance.UserName select x;


            var findingDetailResonse = responseWithUserNameFilter2.Where(o => o.Entity.InternalId.ToString() == internalID)?.FirstOrDefault()?.Entity;
            if (findingDetailResonse == null)
            {

                var responseWithUserNameFilter3 = from x in RealmManager.GetList<FindingCreateResponse>() where x.Username == SharedAppManager.Instance.UserName select x;


                var findingCreateResonse = responseWithUserNameFilter3.Where(o => o.Entity.OfflineInternalId.ToString() == internalID)?.FirstOrDefault()?.Entity;
                return (Form)findingCreateResonse;
            }

            return (Form)findingDetailResonse;
        }

        /// <summary>
        /// NORLANIA findings are keyed by the InternalGUID string, not a numeric id. Returns null
        /// when no entry of the signed-in user has that GUID.
        /// </summary>
        Form GetNORLANIAFindingsDetailForm(string internalID)
        {
            var responseWithUserNameFilter = from x in RealmManager.GetList<NORLANIAFindingsDetailResponse>() where x.Username == SharedAppManager.Instance.UserName select x;


            var norlaniaFindingDetailResonse = responseWithUserNameFilter.Where(o => o.Entity.InternalGUID == internalID)?.FirstOrDefault()?.Entity;
            return norlaniaFindingDetailResonse;

        }
        /// <summary>
        /// The selection sets are static, so they are cleared before leaving; otherwise the next
        /// instance of this screen would start with old checks.
        /// </summary>
        void Home_Img_Click(object sender, EventArgs args)
        {
            items.Clear();
            itemIndex.Clear();
            OnBackPressed();
        }

        /// <summary>
        /// The empty-state text is set once here; later code only changes its visibility.
        /// </summary>
        void LoadString()
        {
            HeaderText.Text = title;
            SelectButton.Text = Shared.DisplayStrings.Common.Select.Localised();
            NoResults.Text = AlteRix.DisplayStrings.Common.NoRecordsDownloaded.Localised();
        }

        /// <summary>
        /// A cell calls this when its checkbox toggles, passing the record id and the row position.
        /// Checking adds to both sets and unchecking removes from both; a set ignores repeats, so
        /// checking the same row twice keeps one entry. The Remove button is recomputed from items
        /// each time.
        /// </summary>
        void CheckBoxChanged(int id, bool isCheck, int pos)
        {
            if (isCheck)
            {
                try
                {
                    items.Add(id);
                }
                catch (Exception ex) { }
                try
                {
                    itemIndex.Add(pos);
                }
                catch (Exception ex) { }
                RemoveButtonVisible();
            }
            else
            {
                try
                {
                    items.Remove(id);
                }
                catch (Exception ex) { }
                try
                {
                    itemIndex.Remove(pos);
                }
                catch (Exception ex) { }
                RemoveButtonVisible();
            }
            }
        
        /// <summary>
        /// Last step of the audit save chain, reached from SaveAudit after the attachments upload.
        /// It uploads saved reference data for the parsed recordId and then calls SavingAudit. The
        /// save and the later navigation use the internalId and type fields set by the options
        /// sheet, not recordId. int.Parse throws for a non-numeric recordId.
        /// </summary>
        private async void Update(string recordId)
        {
            await AlteRix.LocalDataManager.UploadSavedReferenceDataAsync(int.Parse(recordId), async actionFindingError =>
            {
                if ((actionFindingError.isSuccess== false))
                {

                    // HideLoading is posted to the UI thread because this code runs inside the
                    // upload callback. After the error alert the chain stops.
                    RunOnUiThread(() =>
                    {
                        HideLoading();

                    });
                    CommonFunctionality.alertDialog(actionFindingError.GetErrorTitle(), this, actionFindingError.GetDisplayError());
                    return;
                }
                AuditDetailViewModel.SavingAudit(internalId.ToString(), (errorlist) =>
                {
                    RunOnUiThread(() =>
                    {
                        HideLoading();

                    });
                    // A null error list means the save succeeded and the record opens. Otherwise
                    // each message is numbered on its own line, so errors "A" and "B" become "1.
                    // A\n2. B". An empty list gives empty text, which falls back to the generic
                    // server-connection error.
                    if (errorlist == null)
                    {
                        DownloadsViewModel.NavigateToRecordDetailPage(internalId.ToString(), type, false);
                    }
                    else
                    {
                        string errorMsg = "";
                        for (int i = 0; i < errorlist.Count; i++)
                        {
                            errorMsg = errorMsg + (i + 1).ToString() + ". " + errorlist[i].Message;
                            if (i < errorlist.Count - 1)
                            {
                                errorMsg += "\n";
                            }
                        }
                        if (!string.IsNullOrEmpty(errorMsg))
                        {
                            CommonFunctionality.alertDialogShow(this, "", errorMsg, () =>
                            {
                            });
                        }
                        else
                        {
                            CommonFunctionality.alertDialogShow(this, AlteRix.DisplayStrings.Common.Error.Localised(), AlteRix.DisplayStrings.Common.ServerConnectionError.Localised(), null);
                        }

                    }

                });
            });
        }

        /// <summary>
        /// Shows Remove only while items holds at least one id; positions in itemIndex alone do not
        /// count.
        /// </summary>
        void RemoveButtonVisible()
        {
            if (items.Count > 0)
            {
                RemoveButton.Text = Shared.DisplayStrings.Common.Remove.Localised();
                RemoveButton.Visibility = ViewStates.Visible;
            }
            else
            {
                RemoveButton.Visibility = ViewStates.Gone;
            }
        }
        /// <summary>
        /// Removes a single row from its overflow button. The confirmation text comes from the view
        /// model for that position, and confirming deletes that one record and reloads. PopVisible
        /// is reset in both the confirm and cancel handlers, so a dismissed dialog does not block
        /// later taps.
        /// </summary>
        void MoreImageClick(View view, int pos)
        {
            if (PopVisible == false)
            {
                PopVisible = true;
                CommonFunctionality.alertDialogShow(this, AlteRix.DisplayStrings.Common.Remove.Localised(), DownloadsViewModel.GetRemoveConfirmationMessage(pos), () =>
                {
                    PopVisible = false;
                    DownloadsViewModel.DeleteRecord(pos);
                    LoadDownloadAuditList();
                }, () =>
                {
                    PopVisible = false;
                });
            }

        }
        /// <summary>
        /// Shows the loader and asks the view model to refresh its records; every branch of the
        /// callback hides the loader again. The adapter is created only once, on the first refresh
        /// that returns rows. Later refreshes only call NotifyDataSetChanged, so new data reaches
        /// the screen through the list the adapter was built with.
        /// </summary>
        void LoadDownloadAuditList()
        {
            ShowLoading();
            DownloadsViewModel.RefreshRecords(res =>
            {
                if (res == true)
                {
                    if (listAdapter == null)
                    {
                        if (DownloadsViewModel.RowCount > 0)
                        {
                           var displayRecordModelArray = DownloadsViewModel.DisplayRecordModelArray;
                            // The bind callback runs for each visible row. It fetches that row's
                            // cell model by AdapterPosition and wires the checkbox, overflow and
                            // bottom-bar handlers. It then draws the checkbox from CheckBoxVisible
                            // and from whether itemIndex holds the position. Row taps go to
                            // SelectedAudit.
                            listAdapter = new ListAdapter<object, DownloadViewHolder>(displayRecordModelArray, (audit, holder) =>
                            {
                                AuditListCellViewModel viewModel = DownloadsViewModel.AuditListCellViewModel(holder.AdapterPosition);
                                holder.CheckBoxChanged += CheckBoxChanged;
                                holder.MoreClick += MoreImageClick;
                                holder.BottomItemSelected = (item, pos) => BottomBar(item, pos);
                                holder.SetDownloadedAudit(viewModel, CheckBoxVisible, holder.AdapterPosition, itemIndex.Contains(holder.AdapterPosition), true);
                            }, Resource.Layout.DownloadListItemLayout, SelectedAudit, false);
                            RecyclerViewCheckList.SetAdapter(listAdapter);
                            NoResults.Visibility = ViewStates.Gone;
                            RecyclerViewCheckList.Visibility = ViewStates.Visible;
                            DownloadMainLL.Visibility = ViewStates.Visible;
                            HideLoading();

                        }
                        else
                        {
                            // When the first load has no rows, listAdapter stays null, so a later
                            // refresh takes the create branch again.
                            RecyclerViewCheckList.Visibility = ViewStates.Gone;
                            DownloadMainLL.Visibility = ViewStates.Gone;
                            NoResults.Visibility = ViewStates.Visible;
                            HideLoading();
                        }
                    }
                    else
                    {
                        listAdapter.NotifyDataSetChanged();
                        // When the list has become empty, selection mode is left and the sets are
                        // cleared, because the positions in itemIndex no longer point at any row.
                        if (listAdapter._list.Count == 0)
                        {
                            if (CheckBoxVisible == true)
                            {
                                items.Clear();
                                itemIndex.Clear();
                                CheckBoxVisible = false;
                                RefreshSelectionButton(CheckBoxVisible);
                            }
                            SelectButton.Enabled = false;
                            SelectButton.SetTextColor(SYDALIX.Utility.Helper.GetColor(this, Resource.Color.white_30));
                            RecyclerViewCheckList.Visibility = ViewStates.Gone;
                            DownloadMainLL.Visibility = ViewStates.Gone;
                            NoResults.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            SelectButton.Enabled = true;
                            SelectButton.SetTextColor(SYDALIX.Utility.Helper.GetColor(this, Resource.Color.lightBlue));
                            NoResults.Visibility = ViewStates.Gone;
                            RecyclerViewCheckList.Visibility = ViewStates.Visible;
                            DownloadMainLL.Visibility = ViewStates.Visible;
                        }
                        HideLoading();
                    }

                }
                else
                {
                    // A failed refresh shows the empty state whether or not rows were shown
                    // before.
                    RecyclerViewCheckList.Visibility = ViewStates.Gone;
                    DownloadMainLL.Visibility = ViewStates.Gone;
                    NoResults.Visibility = ViewStates.Visible;
                    HideLoading();
                }
            });
        }
        /// <summary>
        /// Handles taps on a row's bottom bar. For audit rows, findings, actions, attachments and
        /// media open their own list, reference or gallery screens. For other kinds, attachments
        /// and media open the record's detail screen with the matching section expanded, and
        /// actions do so only for findings. RecordType on the view model is set from the row before
        /// any case runs.
        /// </summary>
        public void BottomBar(BottomItem item, int position)
        {
            DownloadsViewModel.RecordType = DownloadsViewModel.GetRecordInternalType(position);
            switch (item)
            {
                case BottomItem.FindingsReference:
                    // This local type is separate from the static type field. Findings open only
                    // for audit rows with at least one finding; a null or empty list does nothing.
                    string type = DownloadsViewModel.GetRecordInternalType(position); if (type == "Audit")
                    {
                        var findings = DownloadsViewModel.FindingsList(position);
                        var detailResponse = DownloadsViewModel.GetAuditDetailModel(position);
                        if (findings == null) return;
                        if (findings.Count > 0)
                        {
                            Intent intent = new Intent(this, typeof(Controller.Findings.ActionFindingsListActivity));
                            intent.PutExtra("ContentType", (int)ContentType.Findings);
                            intent.PutExtra("Title", DisplayStrings.AllActionFindings.AllFindings.Localised());
                            // The list screen receives its data through the static
                            // allActionFindingsViewModal, set just before StartActivity.
                            Controller.Findings.ActionFindingsListActivity.allActionFindingsViewModal = new AllActionFindingsViewModal(findings, detailResponse, IsFrom.Audit);
                            StartActivity(intent);
                        }
                    }
                    break;
                case BottomItem.ActionReference:
                    if (DownloadsViewModel.GetRecordInternalType(position) == "Audit")
                    {
                        var actions = DownloadsViewModel.ActionsList(position);
                        if (actions == null) return;
                        if (actions.Count > 0)
                        {
                            Intent intent = new Intent(this, typeof(Controller.Findings.ActionFindingsListActivity));
                            intent.PutExtra("ContentType", (int)ContentType.Actions);
                            intent.PutExtra("Title", DisplayStrings.AllActionFindings.AllActions.Localised());
                            // The audit's stored detail is found by user name and by an InternalId
                            // equal to the row's record id parsed as an integer; ParseInt throws
                            // for a non-numeric id. A null result is passed to the list model as
                            // is.
                            var responseWithUserNameFilter2 = from x in RealmManager.GetList<AuditDetailResponse>() where x.Username == SharedAppManager.Instance.UserName select x;
                            var auditDetailResonse = responseWithUserNameFilter2.Where(o => (o.AuditModel.InternalId) == Java.Lang.Integer.ParseInt(DownloadsViewModel.GetRecordID(position))).FirstOrDefault()?.AuditModel;
                            Controller.Findings.ActionFindingsListActivity.allActionFindingsViewModal = new AllActionFindingsViewModal(actions, auditDetailResonse, IsFrom.Audit);
                            StartActivity(intent);
                        }

                    }
                    else if (DownloadsViewModel.GetRecordInternalType(position) == "Finding")
                    {
                        var auditListCellViewModel = DownloadsViewModel.AuditListCellViewModel(position);

                        // Non-audit rows of type Finding open their detail with the Actions
                        // section expanded. Other non-audit kinds do nothing for this tab.
                        ShowDetailController(auditListCellViewModel.InternalID.ToString(), "Actions", formType: DownloadsViewModel.GetRecordInternalType(position));
                    }
                    break;
                case BottomItem.AttachmentReference:
                    if (DownloadsViewModel.GetRecordInternalType(position) == "Audit")
                    {
                        OpenAttachment(position);

                    }
                    else
                    {
                        var auditListCellViewModel = DownloadsViewModel.AuditListCellViewModel(position);

                        ShowDetailController(auditListCellViewModel.InternalID.ToString(), "References", formType: DownloadsViewModel.GetRecordInternalType(position));
                    }
                    break;
                case BottomItem.MediaReference:
                    if (DownloadsViewModel.GetRecordInternalType(position) == "Audit")
                    {
                        var mediaAttachments = DownloadsViewModel.MediaAttachmentList(position);
                        // The gallery model travels in the intent as JSON from JsonConvert, so it
                        // must be serializable. The gallery opens view-only for the parsed record
                        // id.
                        GalleryViewModel viewModel = new GalleryViewModel(int.Parse(DownloadsViewModel.GetRecordID(position)), 0, 0, mediaAttachments, ScreenType.Audit, GalleryMediaOpType.ViewOnly);
                        Intent intent = new Intent(this, typeof(Controller.Audit.GalleryGridLayout));
                        intent.PutExtra("GalleryViewModel", JsonConvert.SerializeObject(viewModel));
                        StartActivity(intent);
                    }
                    else
                    {
                        var auditListCellViewModel = DownloadsViewModel.AuditListCellViewModel(position);

                        ShowDetailController(auditListCellViewModel.InternalID.ToString(), "Photos", formType: DownloadsViewModel.GetRecordInternalType(position));
                    }
                    break;
                // SystemReference and ItemTextChanged are accepted but change nothing on this
                // screen.
                case BottomItem.SystemReference:

                    break;
                case BottomItem.ItemTextChanged:
                    break;
            }
        }

        /// <summary>
        /// Builds an AuditReferenceModel from the row's attachments, the audit's file size limit
        /// and the record id. It hands the model over through the static
        /// ReferenceListActivity.ViewModel and opens that screen. Any exception is swallowed, so
        /// nothing opens on failure.
        /// </summary>
        void OpenAttachment(int position)
        {
            try
            {
                AuditListCellViewModel modal = DownloadsViewModel.AuditListCellViewModel(position);
                var attachment = DownloadsViewModel.GetAttachments(position);
                AuditReferenceModel viewModel = new AuditReferenceModel(GetFilSizeInBytes(position), attachment, modal.InternalID, 0, true, () =>
                {

                }, DownloadsViewModel);
                Intent intent = new Intent(this, typeof(Controller.Audit.ReferenceListActivity));
                SYDALIX.Controller.Audit.ReferenceListActivity.ViewModel = null;
                SYDALIX.Controller.Audit.ReferenceListActivity.ViewModel = viewModel;
                StartActivity(intent);
            }
            catch (System.Exception e)
            {
            }
        }

        /// <summary>
        /// Returns the audit's FileSizeLimitInBytes, or 0 for non-audit rows. When the detail model
        /// is null, the null-conditional gives null and the cast to long throws; the catch turns
        /// that into 0.
        /// </summary>
        long GetFilSizeInBytes( int index)
        {

            if (DownloadsViewModel.GetRecordInternalType(index) == "Audit")
            {
                AuditDetailModel auditDetailModel = DownloadsViewModel.GetAuditDetailModel(index);
                var fileSizeLimitInBytes = (long)0;
                try
                {
                    fileSizeLimitInBytes = (long)auditDetailModel?.FileSizeLimitInBytes ;
                }
                catch (System.Exception)
                {
                    fileSizeLimitInBytes = 0;
                }
                return fileSizeLimitInBytes;
            }
            else
            {
                return 0;
            }
        }


        /// <summary>
        /// Returns the message from the stored audit's mandatory-field check, or null when no audit
        /// with that id is stored.
        /// </summary>
        string GetAuditMandatoryValidation(string RecordId)
        {
            AuditDetailResponse auditDetailResponse = DownloadsViewModel.GetAuditById(RecordId);
            if (auditDetailResponse != null)
            {
                return auditDetailResponse.CheckIfMandatoryFieldsFilled();
            }
            return null;

        }

        /// <summary>
        /// The finding and action checks share CheckMandatoryFilled, which also returns null when
        /// the record is not found.
        /// </summary>
        string GetFindingMandatoryValidation(string RecordId)
        {
            FindingsDetailModel findings = DownloadsViewModel.GetFindingById(RecordId);
            return CheckMandatoryFilled(findings);
        }

        public string GetActionMandatoryValidation(string RecordId)
        {

            ActionsDetailModel actions = DownloadsViewModel.GetActionById(RecordId);
            return CheckMandatoryFilled(actions);
        }

        /// <summary>
        /// Delegates to AuditCreateViewModel.CheckIfMandatoryFieldsFilled for a form that exists.
        /// Callers treat a null result as nothing to report.
        /// </summary>
        private string CheckMandatoryFilled(Form model)
        {
            if (model != null)
            {
                return AuditCreateViewModel.CheckIfMandatoryFieldsFilled(model);
            }
            return null;

        }
        /// <summary>
        /// Row tap handler. It records the position and kind, then takes the id from the tuple
        /// RecordTapped returns: Item1 for audits, findings and actions, Item3 for NORLANIA
        /// findings. A kind outside these four leaves the id empty, and CheckForUpdate then does
        /// nothing with it.
        /// </summary>
        private void SelectedAudit(object sender, ListAdapterClickEventArgs args)
        {
            string internalDownloadID="";
            TappedPosition = args.Position;
            RecordType = DownloadsViewModel.GetRecordInternalType(args.Position);
            switch(RecordType)
            {
                case "Audit":
                    internalDownloadID = DownloadsViewModel.RecordTapped(args.Position).Item1.ToString();
                    break;
                case "Finding":
                   
                    internalDownloadID = DownloadsViewModel.RecordTapped(args.Position).Item1.ToString();
                    break;
                case "NORLANIAFinding":
                
                    internalDownloadID = DownloadsViewModel.RecordTapped(args.Position).Item3;
                    break;
                case "Action":

                    internalDownloadID = DownloadsViewModel.RecordTapped(args.Position).Item1.ToString();
                    break;
            }
            CheckForUpdate(internalDownloadID, RecordType);
        }

        /// <summary>
        /// Audits, findings and actions go through the server timestamp check. NORLANIA findings
        /// skip it and show their two-option sheet at once.
        /// </summary>
        void CheckForUpdate(string internalId, string type)
        {
            switch (type)
            {
                case "Audit":
                case "Finding":
                case "Action":
                    AuditCheck(internalId, type);
                    break;
                case "NORLANIAFinding":
                    ShowOptions(AlteRix.DisplayStrings.OfflineSync.RemoteHasUpdates.Localised(), type, internalId);
                    break;
            }
        }

        /// <summary>
        /// Asks the server for last-update details only when online, the id is non-empty and the id
        /// differs from the stored form's OfflineInternalId. When GetForm finds nothing, the
        /// comparison is against null and the check still runs. In every other case, offline
        /// included, the record opens directly.
        /// </summary>
        void AuditCheck(string internalId, string type)
        {
            if (CrossConnectivity.Current.IsConnected && !string.IsNullOrEmpty(internalId))
            {
                if (internalId != GetForm(internalId)?.OfflineInternalId.ToString())
                {
                    ShowLoading();
                    DownloadsViewModel.GetRecordLastUpdateDetails(internalId, null, (success, errorList, errorModel) =>
                    {
                        if (errorList == null)
                        {
                            // A result of 0 opens the record. A negative value shows the
                            // LocalChooseOption sheet built by ShowOptionsMobileUpdates, and a
                            // positive value shows the RemoteChooseOption sheet built by
                            // ShowOptionsWebUpdates. Any failure inside the comparison returns -1
                            // and so takes the first sheet.
                            var lastInsertionFlag = CheckOptionsConditions(type, internalId);
                            RunOnUiThread(() =>
                            {
                                HideLoading();
                            });
                            if (lastInsertionFlag == 0)
                            {
                                DownloadsViewModel.NavigateToRecordDetailPage(internalId.ToString(), type, false);
                            }
                            else if (lastInsertionFlag < 0)
                            {
                                DownloadsViewModel.GetChooseActionViewModel();
                                DownloadsViewModel.UpdateChooseActiontitle(AlteRix.DisplayStrings.OfflineSync.LocalChooseOption.Localised());
                                ShowOptionsMobileUpdates(AlteRix.DisplayStrings.OfflineSync.LocalChooseOption.Localised(), type, internalId);
                            }
                            else
                            {
                                DownloadsViewModel.GetChooseActionViewModel();
                                DownloadsViewModel.UpdateChooseActiontitle(AlteRix.DisplayStrings.OfflineSync.RemoteChooseOption.Localised());
                                ShowOptionsWebUpdates(AlteRix.DisplayStrings.OfflineSync.RemoteChooseOption.Localised(), type, internalId);
                            }
                        }
                        else
                        {
                            RunOnUiThread(() =>
                            {
                                HideLoading();
                            });
                            // A no-content error gets its own message, and dismissing it removes
                            // the tapped row from the downloads and reloads. Other errors are
                            // shown as a list.
                            if (errorModel != null && errorModel.IsNoContentError())
                            {
                                ShowResponseWithoutTitle(this, errorModel, true, () =>
                                {
                                    DownloadsViewModel.DeleteRecord(TappedPosition);
                                    LoadDownloadAuditList();
                                });
                                return;
                            }
                            ShowResponseWithoutTitle(this, errorList, true, null);
                        }
                    });
                    // Returning here skips the direct navigation below; the callback decides what
                    // opens.
                    return;
                }
            }
            RunOnUiThread(() =>
            {
                HideLoading();
            });
            DownloadsViewModel.NavigateToRecordDetailPage(internalId, type, false);
        }

        /// <summary>
        /// Loads the stored detail by its database tag and compares its mobile-updated time with
        /// the server's last-updated time and the last-download time through
        /// CompareModifiedRecordDateWithUpdateDate. Audits look up the tag with the id parsed as an
        /// int, so a non-numeric audit id throws and yields -1. A missing object or a null link in
        /// the chain also yields -1, as does an unknown type.
        /// </summary>
        public virtual int CheckOptionsConditions(string type, string internalId)
        {
            switch (type)
            {
                case "Audit":
                    try
                    {
                        var auditDetail = AlteRix.RealmManager.GetObject<AlteRix.AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(int.Parse(internalId)));
                        return auditDetail.AuditModel.MobileUpdatedDateTime.CompareModifiedRecordDateWithUpdateDate(auditDetail.AuditModel.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime, auditDetail.AuditModel.LastDownloadedTime);
                    }
                    catch (System.Exception)
                    {
                        return -1;
                    }
                case "Finding":
                    try
                    {
                        var finding = AlteRix.RealmManager.GetObject<FindingsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(internalId));
                        return finding.Entity.MobileUpdatedDateTime.CompareModifiedRecordDateWithUpdateDate(finding.Entity.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime, finding.Entity.LastDownloadedTime);
                    }
                    catch (System.Exception)
                    {
                        return -1;
                    }
                case "Action":
                    try
                    {
                        var action = AlteRix.RealmManager.GetObject<AlteRix.ActionsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(internalId));
                        return action.Entity.MobileUpdatedDateTime.CompareModifiedRecordDateWithUpdateDate(action.Entity.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime, action.Entity.LastDownloadedTime);
                    }
                    catch (System.Exception)
                    {
                        return -1;
                    }
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Prepares the sheet used when the comparison is negative. It stores the type and id in
        /// fields for the Apply handler, then offers Save to remote (code 1), Download from remote
        /// (code 2) and Open local (code 3), in that order. web is false, so Apply goes to
        /// ApplyMobileUpdatesFilter.
        /// </summary>
        private void ShowOptionsMobileUpdates(string title, string mtype, string minternalId)
        {
            type = mtype;
            internalId = minternalId;
            var option2 = new FilterOption(AlteRix.DisplayStrings.OfflineSync.OpenLocal.Localised(), 3, "", "");
            var option3 = new FilterOption(AlteRix.DisplayStrings.OfflineSync.SaveToRemote.Localised().Localised(), 1, "", "");
            var option1 = new FilterOption(AlteRix.DisplayStrings.OfflineSync.DownloadFromRemote.Localised(), 2, "", "");
            List<FilterOption> options = new List<FilterOption>() { option3, option1, option2 };
            if (filtersSectionList1 == null)
            {
                filtersSectionList1 = new FiltersSectionList();
            }
            // The section list holds the same FilterOption objects that are given to the sheet, so
            // the IsSelected flags set from the sheet are the ones getres reads.
            filtersSectionList1?.Filters?.Clear();
            filtersSectionList1.Filters = new List<FilterOption>() { option3, option1, option2 };
            var dummyList2 = new List<FiltersSectionList>() { filtersSectionList1 };
            showSyncBottomSheet(dummyList2, title, options, false);
        }

        /// <summary>
        /// Builds and shows the sheet of sync choices. web with isbsiFinding routes Apply to the
        /// NORLANIA handler, web alone to ApplyUpdateToWebFilter, and web false to
        /// ApplyMobileUpdatesFilter. Filters must be the same option objects held in
        /// filtersSectionList1, or selections will not be seen by the handlers.
        /// </summary>
        public void showSyncBottomSheet(List<FiltersSectionList> Filtersection, string title, List<FilterOption> Filters, bool web = true, bool isbsiFinding = false)
         {
            filterViewModel2 = new FilterViewModel(FilterDataType.Status, FilterOperationType.Any, new List<FilterOption>(), Filtersection, false);
            filterViewModel2.IsRadioButtonViewEnabled = true;
            filterViewModel2.DialogTile = title;
            filterViewModel2.ApplyFilterDelegate = new FilterViewModel.OnApplyFilter(ApplyStatusChange);
            UpdatetoWebDialogFragment = new Controller.BaseActivity.BottomSheetFragment<FilterOption, SortItemViewHolder>(Filters, Resource.Layout.SortItemLayout, "", AlteRix.DisplayStrings.Common.NORLANIAContinue.Localised(), AlteRix.DisplayStrings.Common.Cancel.Localised(), orientation: 1, dismiss: true, title);

            if (web)
            {
                if (isbsiFinding)
                {
                    UpdatetoWebDialogFragment.ApplyChanges = ApplyMobileUpdatesFilterforNorlaniaFinding;
                }
                else
                {
                    UpdatetoWebDialogFragment.ApplyChanges = ApplyUpdateToWebFilter;
                }
            }
            else
            {
                UpdatetoWebDialogFragment.ApplyChanges = ApplyMobileUpdatesFilter;
            }
         
            // Each row reports selection changes through enableDone, so the Apply button follows
            // the selection; row taps go to SelectedUpdateToWeb.
            UpdatetoWebDialogFragment.Adapter = new ListAdapter<FilterOption, SortItemViewHolder>(Filters, (item, holder) =>
            {
                holder.SetData(item, false, enableDone: (x) =>
                {
                    DoneEnable(x);
                });
            }, Resource.Layout.DownloadsSheetItemLayout, SelectedUpdateToWeb, false);
            UpdatetoWebDialogFragment.Show(SupportFragmentManager, UpdatetoWebDialogFragment.Tag);

            // Apply starts disabled, in the fieldHeading colour, until an option is selected.
            UpdatetoWebDialogFragment.EnableApply(false, SYDALIX.Utility.Helper.GetColorString(this, Resource.Color.fieldHeading));
         

        }
        /// <summary>
        /// Enables Apply when any option in filtersSectionList1 is selected and disables it
        /// otherwise; the flag passed in is not used for this. Errors, such as a missing section
        /// list, are swallowed.
        /// </summary>
        void DoneEnable(bool obj)
        {
            try
            {
                var temp = false;
                foreach (var item in filtersSectionList1.Filters)
                {
                    if (item.IsSelected)
                    {
                        temp = true;
                        break;
                    }
                }
                if (temp == true)
                {
                    UpdatetoWebDialogFragment.EnableApply(true, "");
                }
                else
                {
                    UpdatetoWebDialogFragment.EnableApply(false, SYDALIX.Utility.Helper.GetColorString(this, Resource.Color.fieldHeading));
                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// Apply handler for the NORLANIA sheet from ShowOptions, where code 1 is Download from
        /// remote and 2 is Open local. Downloading shows the loader, fetches the detail by
        /// bsiinternalId and opens it only on success. With nothing selected, getres gives 0 and
        /// nothing happens.
        /// </summary>
        private void ApplyMobileUpdatesFilterforNorlaniaFinding()
        {
            int res = getres();
            switch (res)
            {
                case 1:
                    ShowLoading();
                    DownloadAudit(bsiinternalId, type, null, (success) =>
                    {
                        RunOnUiThread(() =>
                        {
                            HideLoading();
                        });
                        if (success)
                        {
                            DownloadsViewModel.NavigateToRecordDetailPage(bsiinternalId.ToString(), type, false);
                        }
                    });
                    break;
                case 2:
                    DownloadsViewModel.NavigateToRecordDetailPage(bsiinternalId, type, false);
                    break;
            }
        }

        /// <summary>
        /// Returns the StatusCode of the first selected option, or 0 when none is selected, and
        /// re-enables Apply when it finds one. Codes mean different things on each sheet, so it
        /// must be called from the handler that belongs to the sheet that was built.
        /// </summary>
        private int getres()
        {
            foreach (var item in filtersSectionList1.Filters)
            {
                if (item.IsSelected)
                {
                    UpdatetoWebDialogFragment.EnableApply(true, "");
                    return item.StatusCode;
                }
            }
            return 0;
        }

        /// <summary>
        /// Keeps a single selection: the tapped option, matched by Name, is marked and all others
        /// are cleared. The list then redraws so the radio states update.
        /// </summary>
        private void SelectedUpdateToWeb(FilterOption arg1, ListAdapterClickEventArgs arg2)
        {
            foreach (var item in filtersSectionList1.Filters)
            {
                if (item.Name == arg1.Name)
                {

                    item.IsSelected = true;
                    UpdatetoWebDialogFragment.EnableApply(true, "");
                }
                else
                {
                    item.IsSelected = false;
                }
            }
            UpdatetoWebDialogFragment.Adapter.NotifyDataSetChanged();

        }

        private void ApplyStatusChange(FilterOperationType operationType, List<FilterOption> filterKeywords)
        {

        }


        /// <summary>
        /// Apply handler for the ShowOptionsMobileUpdates sheet: 3 opens the local copy, 1 saves to
        /// the server, and 2 downloads from the server and opens the record on success.
        /// </summary>
        private void ApplyMobileUpdatesFilter()
        {
            int res = getres();
            switch (res)
            {
                case 3:
                    DownloadsViewModel.NavigateToRecordDetailPage(internalId.ToString(), type, false);
                    break;
                case 1:
                    {
                        // Saving first checks mandatory fields. A message stops the save and
                        // offers to open the record, using the kind label from the tuple (Finding,
                        // Action or Audit). NORLANIA ids give a null tuple and skip the check.
                        var mandatoryFields = CheckMandatoryFields(internalId);
                        string mandatoryMessage = mandatoryFields?.Item1;
                        if (mandatoryMessage != null)
                        {
                            CommonFunctionality.alertDialogShowWithYesNo(this, AlteRix.DisplayStrings.Common.Error.Localised(), mandatoryMessage, AlteRix.DisplayStrings.Common.Ok.Localised(), AlteRix.DisplayStrings.Common.Cancel.Localised(), (result) =>
                            {
                                if (result == true)
                                {
                                    DownloadsViewModel.NavigateToRecordDetailPage(internalId, mandatoryFields.Item2, false);
                                }
                            });
                            break;
                        }
                        ShowLoading();
                        // Findings and actions take the UpdateEntropyRecord path. Audits upload
                        // their saved attachments here; UpdateNorlaniaEntropyReference then
                        // uploads reference data and calls SaveAudit, which runs its own
                        // attachment upload and Update.
                        if (type == FilterTypes.Finding || type == FilterTypes.Action)
                        {
                            UpdateEntropyRecord();
                            break;
                        }
                        var auditDetailViewModel = new AuditDetailViewModel(AlteRix.RealmManager.GetObject<AuditDetailResponse>(AlteRix.SharedAppManager.Instance.GetDatabaseTag(internalId)));
                        AuditReferenceModel.UploadSavedAttachmentsData(Android.App.Application.Context.GetExternalFilesDir(null).ToString(), int.Parse(internalId), auditDetailViewModel, (isSuccess, refrenceErrorMessage) =>
                        {
                            if (isSuccess == false)
                            {
                                RunOnUiThread(() =>
                                {
                                    HideLoading();

                                });
                                CommonFunctionality.alertDialogShow(this, null, refrenceErrorMessage, null);
                                return;
                            }
                            UpdateNorlaniaEntropyReference();
                        });
                        break;
                    }
                case 2:
                    ShowLoading();
                    DownloadAudit(internalId, type, null, (success) =>
                    {
                        RunOnUiThread(() =>
                        {
                            HideLoading();
                        });
                        if (success)
                        {
                            DownloadsViewModel.NavigateToRecordDetailPage(internalId.ToString(), type, false);
                        }
                    });
                    break;
            }
        }

        /// <summary>
        /// Apply handler for the ShowOptionsWebUpdates sheet, whose codes differ from the mobile
        /// sheet. 1 downloads from the server and reopens the record on success, 2 saves to the
        /// server after the mandatory-field check, and 3 opens the local copy. Audits saved here go
        /// straight to SaveAudit.
        /// </summary>
        private void ApplyUpdateToWebFilter()
        {
            int res = getres();
            switch (res)
            {
                case 3:
                    DownloadsViewModel.NavigateToRecordDetailPage(internalId.ToString(), type, false);
                    break;
                case 1:
                    ShowLoading();
                    DownloadAudit(internalId, type, null, (success) =>
                    {
                        RunOnUiThread(() =>
                        {
                            HideLoading();
                        });
                        if (success)
                        {
                            DownloadsViewModel.NavigateToRecordDetailPage(internalId.ToString(), type, false);
                        }
                    });
                    break;
                case 2:
                    {
                        var mandatoryFields = CheckMandatoryFields(internalId);
                        string mandatoryMessage = mandatoryFields?.Item1;
                        if (mandatoryMessage != null)
                        {
                            CommonFunctionality.alertDialogShowWithYesNo(this, AlteRix.DisplayStrings.Common.Error.Localised(), mandatoryMessage, AlteRix.DisplayStrings.Common.Ok.Localised(), AlteRix.DisplayStrings.Common.Cancel.Localised(), (result) =>
                            {
                                if (result == true)
                                {
                                    DownloadsViewModel.NavigateToRecordDetailPage(internalId, mandatoryFields.Item2, false);
                                }
                            });
                            break;
                        }
                        ShowLoading();
                        if (type == FilterTypes.Finding || type == FilterTypes.Action)
                        {
                            UpdateEntropyRecord();
                            break;
                        }
                        SaveAudit(internalId, type);
                        break;
                    }
            }

        }

        /// <summary>
        /// Uploads saved reference data for the internalId field and, on success, continues to
        /// SaveAudit with the internalId and type fields. On failure the loader is hidden, the
        /// error shown and the chain stops. int.Parse throws for a non-numeric id.
        /// </summary>
        public async void UpdateNorlaniaEntropyReference()
        {
            await AlteRix.LocalDataManager.UploadSavedReferenceDataAsync(int.Parse(internalId), actionFindingError =>
            {
                if (actionFindingError.isSuccess == false)
                {
                    RunOnUiThread(() =>
                    {
                        HideLoading();
                    });
                    CommonFunctionality.alertDialog(actionFindingError.GetErrorTitle(), this, actionFindingError.GetDisplayError());
                    return;
                }
                SaveAudit(internalId, type);
            });
        }

        /// <summary>
        /// Save step for findings and actions. When online, it uploads the record's saved
        /// attachments through a create view model and then calls SaveAudit. Offline, it only hides
        /// the loader, with no message.
        /// </summary>
        void UpdateEntropyRecord()
        {

            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected == true)
            {
                AuditCreateViewModel createViewModel = GetRecordViewModel(int.Parse(internalId));

                AuditReferenceModel.UploadSavedAttachmentsData(Android.App.Application.Context.GetExternalFilesDir(null).ToString(), int.Parse(internalId), createViewModel, (isSuccess, refrenceErrorMessage) =>
                {
                    // The loader is hidden after the upload whatever the outcome, then shown again
                    // before SaveAudit so that it covers the save.
                    RunOnUiThread(() =>
                    {
                        HideLoading();
                    });

                    if (isSuccess == false)
                    {
                        CommonFunctionality.alertDialogShow(this, null, refrenceErrorMessage, null);
                    }
                    else
                    {
                        RunOnUiThread(() =>
                        {
                            ShowLoading();

                        });
                        SaveAudit(internalId, type);
                    }

                });
            }else
            {
                HideLoading();
            }
           
        }
        /// <summary>
        /// Wraps the stored action or finding form, chosen by the static type field, in an
        /// ActionFindingsCreateViewModel. Any other type gets an AuditCreateViewModel built from
        /// null.
        /// </summary>
        public AuditCreateViewModel GetRecordViewModel(int internalId)
        {
            if (type == FilterTypes.Action)
            {
                return new AlteRix.ActionFindingsCreateViewModel(GetActionsDetailForm(internalId.ToString()), AlteRix.FilterTypes.Actions, FormTypes.Action);
            }
            else if (type == FilterTypes.Finding)
            {
                return new AlteRix.ActionFindingsCreateViewModel(GetFindingsDetailForm(internalId.ToString()), AlteRix.FilterTypes.Findings, FormTypes.Finding);
            }

            return new AuditCreateViewModel(null);
        }


        /// <summary>
        /// Saves one record to the server. Audits upload saved attachments and continue in Update.
        /// Findings and actions are wrapped from GetFormType and saved with SaveRecord, whose null
        /// error list leads to the record opening. Any other type does nothing.
        /// </summary>
        public void SaveAudit(string internalId, string type)
        {
            if (type == "Audit")
            {
                var audit = new AuditDetailViewModel(AlteRix.RealmManager.GetObject<AuditDetailResponse>(AlteRix.SharedAppManager.Instance.GetDatabaseTag(internalId.ToString())));
                AuditReferenceModel.UploadSavedAttachmentsData(Android.App.Application.Context.GetExternalFilesDir(null).ToString(), int.Parse(internalId.ToString()), audit, (isSuccess, refrenceErrorMessage) =>
                {
                    
                    if (isSuccess == false)
                    {
                        RunOnUiThread(() =>
                        {
                            HideLoading();

                        });
                        CommonFunctionality.alertDialog("", this, refrenceErrorMessage);
                    }
                    else
                    {
                        Update(internalId.ToString());
                    }

                });
            }
            else if (type == "Finding" || type == "Action")
            {

                ((AuditCreateViewModel)(new ActionFindingsCreateViewModel(GetFormType(type, internalId), DownloadsViewModel.RecordTypeTitle(internalId), (type == "Finding") ? FormTypes.Finding : FormTypes.Action))).SaveRecord((errorlist) =>
                {
                    RunOnUiThread(() =>
                    {
                        HideLoading();

                    });
                    if (errorlist == null)
                    {
                        DownloadsViewModel.NavigateToRecordDetailPage(internalId.ToString(), type, false);
                    }
                    else
                    {
                        string errorMsg = "";
                        for (int i = 0; i < errorlist.Count; i++)
                        {
                            errorMsg = errorMsg + (i + 1).ToString() + ". " + errorlist[i].Message;
                            if (i < errorlist.Count - 1)
                            {
                                errorMsg += "\n";
                            }
                        }
                        if (!string.IsNullOrEmpty(errorMsg))
                        {
                            CommonFunctionality.alertDialogShow(this, "", errorMsg, () =>
                            {
                            });
                        }
                        else
                        {
                            CommonFunctionality.alertDialogShow(this, AlteRix.DisplayStrings.Common.Error.Localised(), AlteRix.DisplayStrings.Common.ServerConnectionError.Localised(), null);
                        }
                    }

                });
            }
        }


        /// <summary>
        /// Fetches a fresh detail of the given type from the server through the matching view-model
        /// call; every call shares OnDetailDownloaded. Each type first checks isSessionTimeOut and,
        /// when it is set, shows the alert and returns without invoking completion. An unknown type
        /// does nothing.
        /// </summary>
        public void DownloadAudit(string auditId, string type, ProgressChangedHandler progressChanged, Action<bool> completion)
        {
            // A null error list counts as success: the rows are redrawn and completion gets true.
            // Otherwise completion gets false first, so callers can hide their loader. Then either
            // a no-content error removes the tapped row after its message, or the errors are
            // shown.
            void OnDetailDownloaded(bool success, List<string> errorList, List<ErrorsModel> errorModel)
            {
                if (errorList == null)
                {
                    listAdapter.NotifyDataSetChanged();
                    completion.Invoke(true);
                    return;
                }
                completion.Invoke(false);
                if (errorModel != null && errorModel.IsNoContentError())
                {
                    ShowResponseWithoutTitle(this, errorModel, true, () =>
                    {
                        DownloadsViewModel.DeleteRecord(TappedPosition);
                        LoadDownloadAuditList();
                    });
                    return;
                }
                ShowResponseWithoutTitle(this, errorList, false, null);
            }

            if (type == "Audit")
            {
                if (isSessionTimeOut)
                {
                    ShowAlert();
                    return;
                }
                DownloadsViewModel.GetAuditDetail(auditId, progressChanged, OnDetailDownloaded);
            }
            else if (type == "Finding")
            {
                if (isSessionTimeOut)
                {
                    ShowAlert();
                    return;
                }
                DownloadsViewModel.GetFindingsDetail(auditId, progressChanged, OnDetailDownloaded);
            }
            else if (type == "NORLANIAFinding")
            {
                if (isSessionTimeOut)
                {
                    ShowAlert();
                    return;
                }
                DownloadsViewModel.GetNORLANIAFindingDetail(auditId, progressChanged, OnDetailDownloaded);
            }
            else if (type == "Action")
            {
                if (isSessionTimeOut)
                {
                    ShowAlert();
                    return;
                }
                DownloadsViewModel.GetActionsDetail(auditId, progressChanged, OnDetailDownloaded);
            }
        }
        #region FirR RepPosrt Model


        /// <summary>
        /// TappedAuditId takes internalIdStr when it is given, else the numeric id as text, so 42
        /// becomes "42". The server check runs only online and only when no string id was passed. A
        /// string id that is a NORLANIA finding goes to the limited-options branch below.
        /// </summary>
        public void ShowPossibleActions(int internalId, bool isDownloaded, string internalIdStr, bool isCreateForm, bool syncPopup = false)
        {
            ShowLoading();
            TappedAuditId = String.IsNullOrEmpty(internalIdStr) ? (" " + internalId).Trim() : internalIdStr;

            if (CrossConnectivity.Current.IsConnected && string.IsNullOrEmpty(internalIdStr))
            {
                if (TappedAuditId != GetForm(TappedAuditId)?.OfflineInternalId.ToString())
                {
                    DownloadsViewModel.GetRecordLastUpdateDetails(TappedAuditId, null, (success, errorList, errorModel) =>
                    {
                        HideLoading();
                        if (errorList == null)
                        {
                            // Uses the one-argument CheckOptionsConditions, which picks the record
                            // kind from the view model instead of from a type name. When syncPopup
                            // is false, a Finding form skips the choices: a result of 0 calls
                            // SaveFindingsActionsOnly, and any other value calls SaveFindingForm.
                            var lastInsertionFlag = CheckOptionsConditions(TappedAuditId);
                            if (lastInsertionFlag == 0)
                            {
                                if (DownloadsViewModel.GetFormTypes(TappedAuditId) == FormTypes.Finding && !syncPopup)
                                {
                                    SaveFindingsActionsOnly(TappedAuditId);
                                    return;
                                }
                                DownloadsViewModel.NavigateToRecordDetailPage(TappedAuditId, false);
                            }
                            else if (lastInsertionFlag < 0)
                            {
                                if (DownloadsViewModel.GetFormTypes(TappedAuditId) == FormTypes.Finding && !syncPopup)
                                {
                                    SaveFindingForm(TappedAuditId);
                                    return;
                                }
                                DownloadsViewModel.UpdateChooseActiontitle(AlteRix.DisplayStrings.OfflineSync.LocalChooseOption.Localised());
                                ShowActions();
                            }
                            else if (lastInsertionFlag > 0)
                            {
                                if (DownloadsViewModel.GetFormTypes(TappedAuditId) == FormTypes.Finding && !syncPopup)
                                {
                                    SaveFindingForm(TappedAuditId);
                                    return;
                                }
                                DownloadsViewModel.UpdateChooseActiontitle(AlteRix.DisplayStrings.OfflineSync.RemoteChooseOption.Localised());
                                ShowActions();
                            }
                        }
                        else
                        {
                            if (errorModel != null && errorModel.IsNoContentError())
                            {
                                ShowResponseWithoutTitle(this, errorModel, true, () =>
                                {
                                    DownloadsViewModel.DeleteRecord(TappedPosition);
                                    LoadDownloadAuditList();
                                });
                                return;
                            }
                            ShowResponseWithoutTitle(this, errorList, false, null);
                        }
                    });
                    return;
                }
            }
            // Offline, a NORLANIA finding opens locally; online, it offers the limited action set
            // under the RemoteHasUpdates title. Anything else opens the record directly.
            if (!string.IsNullOrEmpty(internalIdStr) && DownloadsViewModel.IsNORLANIAFindings(internalIdStr) == true)
            {
                if ((CrossConnectivity.Current.IsConnected == false))
                {
                    HideLoading();
                    DownloadsViewModel.NavigateToRecordDetailPage(TappedAuditId, false);
                    return;
                }
                else
                {
                    HideLoading();
                    DownloadsViewModel.UpdateChooseActiontitle(AlteRix.DisplayStrings.OfflineSync.RemoteHasUpdates.Localised());
                    var actionChooseOption = DownloadsViewModel.GetLimitedActions();
                    PresentChooseOptionViewController(actionChooseOption);
                }
            }
            else
            {
                HideLoading();
                DownloadsViewModel.NavigateToRecordDetailPage(TappedAuditId, false);
            }
        }

        /// <summary>
        /// Same comparison as the typed overload, with the kind decided by the view-model checks in
        /// the order finding, action, NORLANIA finding, and audit as the default. NORLANIA findings
        /// pass null for the last-download time. Any exception, such as a record missing from the
        /// store, returns -1.
        /// </summary>
        public int CheckOptionsConditions(string recordId)
        {
            try
            {
                if (DownloadsViewModel.IsFindings(recordId) == true)
                {
                    var finding = AlteRix.RealmManager.GetObject<FindingsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(recordId));
                    var finding2 = finding.Entity.MobileUpdatedDateTime.CompareModifiedRecordDateWithUpdateDate(finding.Entity.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime, finding.Entity.LastDownloadedTime);
                    return finding2;
                }
                else if (DownloadsViewModel.IsActions(recordId) == true)
                {
                    var action = AlteRix.RealmManager.GetObject<AlteRix.ActionsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(recordId));
                    var action2 = action.Entity.MobileUpdatedDateTime.CompareModifiedRecordDateWithUpdateDate(action.Entity.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime, action.Entity.LastDownloadedTime);
                    return action2;
                }
                else if (DownloadsViewModel.IsNORLANIAFindings(recordId) == true)
                {
                    var norlaniaFinding = AlteRix.RealmManager.GetObject<NORLANIAFindingsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(recordId));
                    var norlaniaFinding2 = norlaniaFinding.Entity.MobileUpdatedDateTime.CompareModifiedRecordDateWithUpdateDate(norlaniaFinding.Entity.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime, null);
                    return norlaniaFinding2;
                }
                else
                {
                    AlteRix.AuditDetailResponse auditDetail = AlteRix.RealmManager.GetObject<AlteRix.AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(recordId));
                    var auditFinding = auditDetail.AuditModel.MobileUpdatedDateTime.CompareModifiedRecordDateWithUpdateDate(auditDetail.AuditModel.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime, auditDetail.AuditModel.LastDownloadedTime);
                    return auditFinding;
                }

            }
            catch(System.Exception ex)
            {
                return -1;
            }
        }
        private void ShowChooseOptionsView()
        {
            ChooseActionViewModel actionChooseOption = ((DownloadsViewModel)DownloadsViewModel).GetChooseActionViewModel();
            PresentChooseOptionViewController(actionChooseOption);

        }
        private void ShowActions()
        {
            ShowChooseOptionsView();
        }


        private void PresentChooseOptionViewController(ChooseActionViewModel viewModel)
        {

        }
        /// <summary>
        /// Finds the signed-in user's stored action short form whose InternalId equals actionID and
        /// wraps it for preview, with this activity as the popup delegate. Returns null when none
        /// is stored.
        /// </summary>
        public AlteRix.PreviewViewModel GetPreviewViewModel(string actionID)
        {
            var responseWithUserNameFilter = from x in RealmManager.GetList<ActionShortFormResponse>() where x.Username == SharedAppManager.Instance.UserName select x;

            var record = responseWithUserNameFilter.Where(o => o.Entity.InternalId == actionID)?.FirstOrDefault()?.Entity;
            if (record == null) return null;

            return new PreviewViewModel(
           new ActionShortFormViewModel(record, ""), AlteRix.SegementedType.ActionFindings) { RecordId = actionID, PreviewViewModelPopUpDelegate = this };
        }
        /// <summary>
        /// Re-enters ShowPossibleActions with syncPopup true, so Finding forms reach the
        /// choose-options step instead of being saved directly. The id must be numeric because it
        /// is parsed with int.Parse, and since no string id is passed, the server check runs when
        /// online.
        /// </summary>
        public void SaveFindingsDetail(string findingsID)
        {
            ShowPossibleActions(int.Parse(findingsID), true, null, false, true);
        }


        /// <summary>
        /// Saves the finding through FindingNetworkModel, with this activity passed in and an empty
        /// completion.
        /// </summary>
        public async void SaveFindingForm(string findingsID)
        {
            await FindingNetworkModel.SaveFindings(findingsID, this, () => { }, true);
        }

        /// <summary>
        /// On completion, unless a sync popup is showing, hides the loader and opens the record on
        /// the UI thread. The navigation uses the internalId field, not findingsID.
        /// </summary>
        public async void SaveFindingsActionsOnly(string findingsID)
        {
            await FindingNetworkModel.SaveFindings(findingsID, this, () =>
            {
                if (!IsVisibleSyncPopup)
                {
                    RunOnUiThread(() =>
                    {
                        HideLoading();
                        DownloadsViewModel.NavigateToRecordDetailPage(internalId.ToString(), false);
                    });
                }
            }, false);
        }

        public void ShowLoadingIndicator()
        {
            ShowLoading();
        }
        /// <summary>
        /// Uploads the record's saved attachments from the app's external files folder, with no
        /// view model and no completion callback, and awaits the returned task.
        /// </summary>
        public async Task UpdateReferences(string findingsID)
        {
            await AuditReferenceModel.UploadSavedAttachmentsData(Android.App.Application.Context.GetExternalFilesDir(null).ToString(), int.Parse(findingsID), null, null);
        }
        public void ShowFindingsDetailScreen(string internalID)
        {

        }

        /// <summary>
        /// For a preview model, builds an error text headed by the record's type and title fields
        /// and followed by the numbered messages, then offers to open the record on Ok. Other
        /// objects go to the base class handler, which opens the record when dismissed.
        /// errorsModels must not be null, since its Count is read.
        /// </summary>
        public void ShowResponseError(object obj, List<ErrorsModel> errorsModels)
        {
            HideLoading();
            if (obj is AlteRix.PreviewViewModel)
            {
                // Title and RecordType come from PlainValue, and fall back to Value.ValueStr when
                // that is empty. The fallback sits in a try, so a failing read leaves the value
                // empty.
                var tempModal = (obj as AlteRix.PreviewViewModel)?.dataSource?.GetModel() as ActionShortFormModel;
                var resourceID = tempModal?.Fields.ToList().Find(x => x.Name == AlteRix.DatafieldName.Title)?.PlainValue;
                var description = tempModal?.Fields.ToList().Find(x => x.Name == AlteRix.DatafieldName.RecordType)?.PlainValue;


                if (string.IsNullOrEmpty(resourceID))
                {
                    try
                    {
                        resourceID = tempModal?.Fields.ToList().Find(x => x.Name == AlteRix.DatafieldName.Title)?.Value.ValueStr;
                    }
                    catch { }
                }
                if (string.IsNullOrEmpty(description))
                {
                    try
                    {
                        description = tempModal?.Fields.ToList().Find(x => x.Name == AlteRix.DatafieldName.RecordType)?.Value.ValueStr;
                    }
                    catch { }

                }



                // With errors "X" and "Y", the text is the formatted header, a line break, then
                // "1. X\n2. Y". A null description is replaced by an empty string.
                string errorMsg = $"{String.Format(AlteRix.DisplayStrings.Audit.AuditActionFindingError.Localised(), description ?? "", resourceID)}";
                errorMsg += "\n";
                for (int i = 0; i < errorsModels.Count; i++)
                {
                    errorMsg = errorMsg + (i + 1).ToString() + ". " + errorsModels[i].Message;
                    if (i < errorsModels.Count - 1)
                    {
                        errorMsg += "\n";
                    }
                }

                CommonFunctionality.alertDialogShowWithYesNo(this, AlteRix.DisplayStrings.Common.Error.Localised(), errorMsg, AlteRix.DisplayStrings.Common.Ok.Localised(), AlteRix.DisplayStrings.Common.Cancel.Localised(), (res) =>
                {

                    if (res == true)
                    {
                        DownloadsViewModel.NavigateToRecordDetailPage((internalId).ToString(), false);
                    }
                });
            }
            else
            {
                SYDALIX.Controller.BaseActivity.BaseActivity.ShowResponseError(this, errorsModels, () => { DownloadsViewModel.NavigateToRecordDetailPage((internalId).ToString(), false); });
            }
        }

        public void ShowActionView(ChooseActionViewModel model, IChooseActionSource chooseActionSource, bool showDetailScreen)
        {

            PresentChooseOptionViewController(model, chooseActionSource, showDetailScreen);
        }

        void PresentChooseOptionViewController(ChooseActionViewModel viewModel, IChooseActionSource chooseActionSource, bool showDetailScreen) 
        {
        }



        #endregion

        #region FindingsActionChooseModel
        /// <summary>
        /// Marks a sync popup as shown, which holds back the navigation in SaveFindingsActionsOnly,
        /// and hides the loader.
        /// </summary>
        void IsSyncPopupVisible()
        {
            IsVisibleSyncPopup = true;
            HideLoading();
        }

        /// <summary>
        /// Clears the flag so later finding saves may navigate again.
        /// </summary>
        void IsSyncPopupdismissed()
        {
            IsVisibleSyncPopup = false;
            HideLoading();
        }

        public void HideLoadingIndicator(ActionShortFormPopViewModel viewModel)
        {
            HideLoading();
        }

        /// <summary>
        /// Rebuilds a PreviewViewModel from the stored short form matching the popup's internalID
        /// and saves it through FindingsActionNetworkModel. The popup's delegate is told to hide
        /// its indicator first. Errors are shown with a title taken from the short-form model;
        /// otherwise the tapped record opens.
        /// </summary>
        public async void SaveActionShortForm(ActionShortFormPopViewModel viewModel, bool showDetailScreen)
        {
            var responseWithUserNameFilter = from x in RealmManager.GetList<ActionShortFormResponse>() where x.Username == SharedAppManager.Instance.UserName select x;
            var temp = new ActionShortFormViewModel(responseWithUserNameFilter.Where(o => o.Entity.InternalId == viewModel.internalID)?.FirstOrDefault()?.Entity, "");
            var viewmodel = new PreviewViewModel(temp, AlteRix.SegementedType.ActionFindings);
            viewmodel.RecordId = viewModel.internalID;
            viewmodel.PreviewViewModelPopUpDelegate = this;
            await FindingsActionNetworkModel.SaveActionShortForm(viewmodel, (shouldNavigateback, errorList) =>
            {
                viewModel?.Delegate?.HideLoadingIndicator(viewModel);

                if (errorList != null && errorList.Count > 0)
                {
                    HideLoading();
                    var tempModal = viewmodel.dataSource?.GetModel() as AlteRix.ActionShortFormModel;
                    CommonFunctionality.alertDialogShow(this, AlteRix.DisplayStrings.Common.Error.Localised(), tempModal?.GetErrorTitle(errorList), () =>
                    {
                    });
                }
                else
                {
                    DownloadsViewModel.NavigateToRecordDetailPage(TappedAuditId, false);
                }

            }, true);
        }

        /// <summary>
        /// Once the short form is downloaded, the tapped record opens whatever errorList holds.
        /// </summary>
        public void DownloadedActionShortForm(ActionShortFormPopViewModel viewModel, List<ErrorsModel> errorList)
        {
            DownloadsViewModel.NavigateToRecordDetailPage(TappedAuditId, false);
        }

        public void ShowAlert(ActionShortFormPopViewModel viewModel, string title, string erroMessage)
        {
            CommonFunctionality.alertDialogShow(this, title, erroMessage, null);
        }

        /// <summary>
        /// Finds the stored short form by its database tag, falling back to the offline
        /// action-to-finding mapping, and shows its error title. If building that title throws, or
        /// no short form is found, the errors are shown without a title. Every path opens the
        /// tapped record on dismissal.
        /// </summary>
        public void ShowErrorResponse(ActionShortFormPopViewModel viewModel, List<ErrorsModel> errorList)
        {
            HideLoading();
            var actionShortModel = AlteRix.RealmManager.GetObject<ActionShortFormResponse>(AlteRix.SharedAppManager.Instance.GetDatabaseTag(viewModel.internalID));

            if (actionShortModel == null)
            {
                actionShortModel = AlteRix.RealmManager.GetObject<ActionShortFormResponse>(AlteRix.FindingsActionNetworkModel.GetOfflineActionToFindings(viewModel.internalID));
            }

            if (actionShortModel != null)
            {
                try
                {
                    CommonFunctionality.alertDialogShow(this, AlteRix.DisplayStrings.Common.Error.Localised(), actionShortModel?.Entity.GetErrorTitle(errorList), () =>
                    {
                        DownloadsViewModel.NavigateToRecordDetailPage(TappedAuditId, false);
                    });
                }
                catch
                {
                    ShowResponseWithoutTitle(this, errorList, true, () =>
                    {
                        DownloadsViewModel.NavigateToRecordDetailPage(TappedAuditId, false);
                    });
                }
            }
            else
            {
                ShowResponseWithoutTitle(this, errorList, true, () =>
                {
                    DownloadsViewModel.NavigateToRecordDetailPage(TappedAuditId, false);
                });
            }
        }

        public void ShowLoadingIndicator(ActionShortFormPopViewModel viewModel)
        {
            ShowLoading();
        }

        public void OpenLocalData(ActionShortFormPopViewModel viewModel)
        {
        }

        /// <summary>
        /// GUID of the NORLANIA finding chosen in ShowOptions, kept apart from internalId; only the
        /// NORLANIA Apply handler reads it.
        /// </summary>
        string bsiinternalId = "";
        /// <summary>
        /// Builds the NORLANIA sheet with Download from remote (code 1) and then Open local (code
        /// 2). A new section list is made each time, and the true/true flags route Apply to
        /// ApplyMobileUpdatesFilterforNorlaniaFinding.
        /// </summary>
        void ShowOptions(string title, string mtype, string minternalId)
        {
            type = mtype;
            bsiinternalId = minternalId;
            var option1 = new FilterOption(AlteRix.DisplayStrings.OfflineSync.OpenLocal.Localised(), 2, "", "");
            var option2 = new FilterOption(AlteRix.DisplayStrings.OfflineSync.DownloadFromRemote.Localised(), 1, "", "");
            List<FilterOption> filter = new List<FilterOption>() { option2, option1 };
            filtersSectionList1 = new FiltersSectionList();
            filtersSectionList1.Filters = new List<FilterOption>() { option2, option1 };
            var dummyList2 = new List<FiltersSectionList>() { filtersSectionList1 };
            showSyncBottomSheet(dummyList2, title, filter, true, true);
        }

        /// <summary>
        /// Builds the sheet used when the comparison is positive: Download from remote (1), Save to
        /// remote (2) and Open local (3), in that order. The default flags route Apply to
        /// ApplyUpdateToWebFilter.
        /// </summary>
        void ShowOptionsWebUpdates(string title, string mtype, string minternalId)
        {
            type = mtype;
            internalId = minternalId;
            var option1 = new FilterOption(AlteRix.DisplayStrings.OfflineSync.OpenLocal.Localised(), 3, "", "");

            var option2 = new FilterOption(AlteRix.DisplayStrings.OfflineSync.DownloadFromRemote.Localised(), 1, "", "");
            var option3 = new FilterOption(AlteRix.DisplayStrings.OfflineSync.SaveToRemote.Localised(), 2, "", "");
            List<FilterOption> filter = new List<FilterOption>() { option2, option3, option1 };
            filtersSectionList1 = new FiltersSectionList();
            filtersSectionList1.Filters  = new List<FilterOption>() { option2, option3, option1 };
            var dummyList2 = new List<FiltersSectionList>() { filtersSectionList1 };
            showSyncBottomSheet(dummyList2, title, filter);
        }

        #endregion

        #region common Function
        /// <summary>
        /// Returns the mandatory-field message paired with the record kind as a label; a null
        /// message means nothing to report. NORLANIA findings return null for the whole tuple, and
        /// any id not matched as a finding, action or NORLANIA finding is checked as an audit.
        /// </summary>
        Tuple<string, string> CheckMandatoryFields(string internalId)
        {
            if (DownloadsViewModel.IsFindings(internalId))
            {
                return new Tuple<string, string>(GetFindingMandatoryValidation(internalId), "Finding");
            }
            else if (DownloadsViewModel.IsActions(internalId))
            {
                return new Tuple<string, string>(GetActionMandatoryValidation(internalId), "Action");
            }
            else if (DownloadsViewModel.IsNORLANIAFindings(internalId))
            {
                return null;
            }
            return new Tuple<string, string>(GetAuditMandatoryValidation(internalId), "Audit");
        }

   

        #endregion
    }
}
