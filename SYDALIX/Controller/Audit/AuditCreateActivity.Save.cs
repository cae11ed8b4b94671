/*
 * Handles saving, media and child-screen results for an editable record form that serves audits,
 * findings and actions. The save button goes through UpdateEntropy_Click. An existing finding
 * opens a bottom sheet whose selection getres reads and ApplyUpdateToWebFilter acts on: it either
 * re-downloads the record or calls CallSaveRecord. Every other form goes to SaveForm, which checks
 * mandatory fields, saves offline when disconnected, compares local and remote edits for existing
 * records, or creates a new record. OnActivityResult routes each child activity's result by
 * request code into ViewModel, then refreshes listAdapter and the button states. ViewModel,
 * listAdapter, showprogressbar, IsFormModified, filtersSectionList1 and UpdatetoWebDialogFragment
 * are shared by all of these paths.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.IO;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Speech;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;

using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager.Widget;
using Newtonsoft.Json;

using AlteRix;
using AlteRix.Models;
using AlteRix.Services;
using SYDALIX.Controller.ActionFindings;
using SYDALIX.Utility;
using Xamarin.Auth;
using Plugin.Connectivity;
using SYDALIX.Views;
using SYDALIX.Controller.BaseActivity;

namespace SYDALIX.Controller.Audit
{

    public partial class AuditCreateActivity : CreateActivity, IAuditCreateViewModel
    {
        /// <summary>
        /// Sends the form through ViewModel.SaveRecord and handles the outcome in its callback. A
        /// null error list, or a first entry marking a table refresh without failure words, counts
        /// as success. Code "101" closes the screen after the message is dismissed. Any other list
        /// is shown to the user and the screen stays open.
        /// </summary>
        public virtual void CallSaveRecord()
        {
            // Only exceptions thrown while SaveRecord is being invoked reach the catch below. If
            // the callback runs after SaveRecord returns, exceptions inside it are not caught
            // here.
            try
            {
                ViewModel.SaveRecord((errorList) =>
                {
                    showprogressbar = false;
                    // The callback may not run on the UI thread, so hiding the loader is posted to
                    // it; the form is then refreshed before the result is inspected.
                    RunOnUiThread(() => HideLoading());
                    RefreshViewModel();
                    // The Contains checks are case-sensitive. A first entry with code "Refresh
                    // TableView" and message "Saved" is success, while "Save failed" is not. A
                    // non-null empty list fails the first test and also the "101" test, so it
                    // reaches the last branch and shows an empty response.
                    if (errorList == null || (errorList != null && errorList.Count > 0 && errorList[0].Code == "Refresh TableView" && !errorList[0].Message.Contains("failed") && !errorList[0].Message.Contains("error")))
                    {
                        // Clearing the modified flag means the back button then closes without
                        // prompting.
                        ViewModel.IsFormModified = false;
                        this.listAdapter.NotifyDataSetChanged();
                        // When the save was started from the change-status flow, the flag is reset
                        // before ChangeStatusTapped runs, so the status flow continues instead of
                        // showing the success alert.
                        if (IsUpdateFromChangeStatus)
                        {
                            IsUpdateFromChangeStatus = false;
                            ChangeStatusTapped();
                        }
                        else
                        {
                            IsUpdateFromChangeStatus = false;
                            CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Success.Localised(), DisplayStrings.Common.SavedSuccessfully.Localised(), null, null, true, null, null);
                        }
                    }
                    else if (errorList.Any(item => item.Code == "101"))
                    {
                        // After the user dismisses the response, the loader is hidden and the
                        // screen closes with an OK result.
                        BaseActivity.BaseActivity.ShowResponseWithoutTitle(this, errorList, false, () =>
                        {
                            showprogressbar = false;
                            RunOnUiThread(() => HideLoading());
                            NavigateToAuditListPageOnSubmit();
                        });
                    }
                    else
                    {
                        showprogressbar = false;
                        RunOnUiThread(() => HideLoading());
                        // The empty callback leaves the user on the form so they can correct it
                        // and save again.
                        BaseActivity.BaseActivity.ShowResponseWithoutTitle(this, errorList, false, () =>{});
                    }
                });
            }
            catch (Exception )
            {
                // The user sees a generic server-connection message, whatever exception occurred.
                RunOnUiThread(() => HideLoading());
                CommonFunctionality.alertDialogShow(this, "", DisplayStrings.Common.ServerConnectionError.Localised(), null, null, true, null, null);
            }
        }
        /// <summary>
        /// Returns Result.Ok with an empty intent so the calling list screen can tell a completed
        /// submit from a plain back press.
        /// </summary>
        public void NavigateToAuditListPageOnSubmit()
        {
            Intent resultIntent = new Intent();
            SetResult(Result.Ok, resultIntent);
            Finish();

        }

        /// <summary>
        /// Failures while re-applying the user's expand/collapse choices are ignored, so a reload
        /// still goes ahead with default section states.
        /// </summary>
        public void ExpandUserSelectedSections()
        {
            try
            {
                ViewModel.ApplyUserExpandCollapseSections();

            }
            catch (Exception) { }
        }


        /// <summary>
        /// The expand state is applied before notifying the adapter, so rebound rows already
        /// reflect it; the buttons are re-evaluated afterwards against the refreshed data.
        /// </summary>
        public void ReloadTableView()
        {
            this.ExpandUserSelectedSections();
            listAdapter.NotifyDataSetChanged();
            this.UpdateButtonStates();
        }

        /// <summary>
        /// Loads the stored copy of the record from Realm, using the database tag built from
        /// InternalId (0 when null). It compares the mobile edit time with the server's last-update
        /// time and the last download time, and returns that comparison. Any exception along the
        /// chain, such as a null in the nested properties, yields -1, which cannot be told apart
        /// from a real -1 result.
        /// </summary>
        public virtual int CheckOptionsConditions()
        {
            try
            {
                AuditDetailResponse detailResponse = RealmManager.GetObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(ViewModel.DetailResponse.InternalId.GetValueOrDefault()));
                return detailResponse.AuditModel.MobileUpdatedDateTime.CompareModifiedRecordDateWithUpdateDate(detailResponse.AuditModel.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime, detailResponse.AuditModel.LastDownloadedTime);

            }
            catch (Exception) { }
            return -1;
        }
        public void ReloadTableView(int itemIndex, int section)
        {

        }



        public virtual void GetReciprocalReferences(bool isReciprocal, bool withPhotos)
        {

        }
        /// <summary>
        /// Adds the attachment under the app-specific external files directory, then refreshes the
        /// list and buttons and marks the form modified. Only an ActionFindingsCreateViewModel gets
        /// its mobile update time bumped; for other view model types the cast gives null and
        /// nothing happens.
        /// </summary>
        public void UpdateMediaAttachment(AuditDetailAttachments mediaAttachment)
        {
            ViewModel.AddMedia(Android.App.Application.Context.GetExternalFilesDir(null).ToString(), mediaAttachment);
            listAdapter.NotifyDataSetChanged();
            UpdateButtonStates();
            ViewModel.IsFormModified = true;
            (ViewModel as ActionFindingsCreateViewModel)?.UpdateMobileUpdateDateTime();
        }

        /// <summary>
        /// Maps the form type to the image viewer's screen type: ActionQuery to FindingStatement,
        /// Findings to EditFinding, Actions to Action. Every other type, for example Incident,
        /// falls back to Audit.
        /// </summary>
        public ScreenType GetScreenType()
        {
            if (ViewModel.FormType == FormTypes.ActionQuery)
            {
                return ScreenType.FindingStatement;
            }
            else if (ViewModel.FormType == FormTypes.Findings)
            {
                return ScreenType.EditFinding;
            }
            else
                if (ViewModel.FormType == FormTypes.Actions)
            {
                return ScreenType.Action;
            }
            return ScreenType.Audit;
        }

        /// <summary>
        /// Opens the image carousel for the given attachments in editable mode. The view model is
        /// handed over through a static field on the carousel activity, not through the intent.
        /// Request code 1212 routes the result to UploadMediaAttachment in OnActivityResult.
        /// </summary>
        public void DisplayImageViewer(List<AuditDetailAttachments> dataArray, int questionID, int actionFindingID)
        {
            // The static slot is cleared first, so a model left from an earlier viewer is not
            // picked up if construction below throws.
            SYDALIX.Controller.Gallery.ImageCarousalActivity.ViewModel = null;
            int recordOnlineId = ViewModel.DetailResponse.InternalId.GetValueOrDefault();


            ImageViewerViewModel viewModel = new ImageViewerViewModel(dataArray, ImageAccessType.Editable, GetScreenType(), recordOnlineId, questionID, actionFindingID);
            viewModel.ImageViewerDelegate = this;

            Intent intent = new Intent(this, typeof(SYDALIX.Controller.Gallery.ImageCarousalActivity));
            SYDALIX.Controller.Gallery.ImageCarousalActivity.ViewModel = viewModel;
            // Focus is cleared from the title field before leaving the screen, so the keyboard and
            // its text-change handling are not left active.
            this.NewAudit.ClearFocus();
            this.StartActivityForResult(intent, 1212);
        }
        /// <summary>
        /// Fetches the record detail. completion is invoked first with the success flag, whatever
        /// the error state. After that, success reloads sections and buttons. A no-content error
        /// closes the screen once its message is dismissed, and other errors are only displayed.
        /// </summary>
        public virtual void DownloadRecord(int auditId, ProgressChangedHandler progressChanged, Action<bool> completion)
        {
            ViewModel.GetAuditDetail(auditId, progressChanged, (success, errorList, errorModel) =>
            {
                completion.Invoke(success);
                if (errorList == null)
                {
                    this.ExpandUserSelectedSections();
                    listAdapter.NotifyDataSetChanged();
                    this.UpdateButtonStates();
                }
                else
                {
                    if (errorModel != null && errorModel.IsNoContentError())
                    {
                        BaseActivity.BaseActivity.ShowResponseWithoutTitle(this, errorModel, true, () =>
                        {
                            NavigateToAuditListPageOnSubmit();
                        });
                    }
                    else
                        BaseActivity.BaseActivity.ShowResponseWithoutTitle(this, errorList, true, null);
                }
            });
        }

        /// <summary>
        /// Request code 0 resumes a gallery pick and 1 resumes media capture after the permission
        /// prompt; any other code is ignored.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            switch (requestCode)
            {
                case 0:
                    FetchGallery();
                    break;
                case 1:
                    MediaCapture();
                    break;
            }
        }

        /// <summary>
        /// Dispatches child-activity results by request code. All exceptions inside the switch are
        /// swallowed, and UpdateButtonStates then runs at the end. The early return in the speech
        /// case is the one path that skips it.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            GalleryViewModel galleryViewModel;

            try
            {
                switch (requestCode)
                {
                    // Speech-to-text result: the first recognised phrase is appended to the
                    // selected field's current display value.
                    case 10:
                        if (resultCode == Result.Ok)
                        {
                            // If the section is not an AuditCreateSectionItem, the null
                            // dereference falls to the outer catch. A row that is not an
                            // AuditDataFieldItem gives null and returns at once.
                            var sd = (ViewModel.Datasource[ViewModel.selectedIndexPath.Section] as AuditCreateSectionItem).SectionDisplayDatasource[ViewModel.selectedIndexPath.Row] as AuditDataFieldItem;
                            if (sd == null)
                            {
                                return;
                            }
                            ActionFindingDetailTVCellViewModel viewModel = new ActionFindingDetailTVCellViewModel(sd.Field, false);
                            IList<string> results = data.GetStringArrayListExtra(RecognizerIntent.ExtraResults);
                            if (results.Count > 0)
                            {
                                var newValue = viewModel.GetDisplayStringFromValue() + results[0];
                                // The combined text is capped at 1000 characters. For example, 990
                                // existing characters plus a 20-character phrase give 1010, and
                                // only the first 1000 are kept.
                                if (newValue.Length > 1000)
                                {
                                    newValue = newValue.Substring(0, 1000);
                                }
                                ViewModel.UpdateSelectedStringField(ViewModel.selectedIndexPath, newValue);
                                (ViewModel as ActionFindingsCreateViewModel)?.UpdateMobileUpdateDateTime();
                            }
                            listAdapter.NotifyDataSetChanged();
                            (ViewModel as ActionFindingsCreateViewModel)?.UpdateMobileUpdateDateTime();
                            // Clears the recording flag so another dictation can start.
                            isRecording = false;
                        }
                        break;

                    // Gallery selection: the chosen files are size-checked against the view
                    // model's limit before they are imported.
                    case 1111:
                        if (resultCode == Result.Ok && data != null)
                        {
                            var fileSizeMessage = "";
                            try
                            {
                                // If the size check throws, the message stays empty and the
                                // selection is imported as though it were within the limit.
                                fileSizeMessage = FileSizeHelper.checkIfFileSizeisMoreThanLimit((long)ViewModel.GetFileSizeLimitInBytes, data, this);
                            }
                            catch (Exception) { }
                            if (!string.IsNullOrEmpty(fileSizeMessage))
                            {
                                CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Warning.Localised(), fileSizeMessage, null, null, true, null, null);

                            }
                            else
                            {
                                List<AuditDetailAttachments> mediaAttachments = new List<AuditDetailAttachments>();
                                // The gallery model is built with a fresh empty list and always
                                // with ScreenType.Audit, whatever the current form type.
                                galleryViewModel = new GalleryViewModel(ViewModel.RecordId(), 0, 0, mediaAttachments, ScreenType.Audit);
                                galleryViewModel.GetSelectedMediaFromGallery(BaseContext, data, () =>
                                {
                                    try
                                    {
                                        // On an exception the viewer is opened a second time with
                                        // the same media, once only; a second failure is not
                                        // caught inside this callback.
                                        DisplayImageViewer(galleryViewModel.GetUserSelectedMedia(), 0, ViewModel.RecordId());
                                    }
                                    catch (Exception) { DisplayImageViewer(galleryViewModel.GetUserSelectedMedia(), 0, ViewModel.RecordId()); }
                                });
                            }
                        }
                        break;
                    // Category selection: option ids are de-duplicated, keeping the first of each.
                    // For example, ids [3, 5, 3] become [3, 5] before they are written at the
                    // returned index path.
                    case 1010:
                        if (resultCode == Result.Ok)
                        {
                            string optionData = data.GetStringExtra("SelectedOptions");
                            CIndexPath cIndex = JsonConvert.DeserializeObject<CIndexPath>(data.GetStringExtra("SelectedIndex"));

                            var updateValues = JsonConvert.DeserializeObject<List<BreadCrumModel>>(optionData);
                            if (updateValues != null)
                            {
                                ViewModel.UpdateCategoryValues(updateValues.DistinctBy(x => x.Id).ToList(), cIndex);
                                listAdapter.NotifyDataSetChanged();
                                (ViewModel as ActionFindingsCreateViewModel)?.UpdateMobileUpdateDateTime();
                            }
                        }
                        break;
                    // Management systems are read from the static view model of
                    // ManagementSystemViewActivity, not from the intent. Only checked entries are
                    // kept, and each is cast to DetailFieldOptionsModel.
                    case 2020:
                        if (resultCode == Result.Ok)
                        {
                            string ManagementSystemList = data.GetStringExtra("ManagementSystemList");
                            CIndexPath CSelectedIndex = JsonConvert.DeserializeObject<CIndexPath>(data.GetStringExtra("SelectedCIndex"));
                            var managementSystems = ManagementSystemViewActivity.ManagementOwnerViewModel.GetCompleteData().Where(x => x.IsChecked == true).ToList();
                            ViewModel.UpdateSelectedAuditField(CSelectedIndex, managementSystems.ConvertAll(x => (DetailFieldOptionsModel)x));
                            listAdapter.NotifyDataSetChanged();
                            (ViewModel as ActionFindingsCreateViewModel)?.UpdateMobileUpdateDateTime();
                        }
                        break;

                    // Location selection: only the first selected crumb is resolved into a
                    // location.
                    case 3030:
                        if (resultCode == Result.Ok)
                        {
                            string optionData = data.GetStringExtra("SelectedOptions");
                            CIndexPath CSelectedIndex = JsonConvert.DeserializeObject<CIndexPath>(data.GetStringExtra("SelectedIndex"));
                            var updateValues = JsonConvert.DeserializeObject<List<BreadCrumModel>>(optionData);
                            if (updateValues.Count > 0)
                            {

                                LocationFilterAPI selectedLocation = LocationViewSource_SelectedLocation(updateValues.First());

                                if (selectedLocation != null)
                                {
                                    // Both casts test the same first crumb view model of the
                                    // shared multi-select pager, so at most one of them is
                                    // non-null.
                                    LocationsBreadCrumViewModel locationCrumVM = BaseActivity.MultiSelectViewPager.ViewModel.CrumViewModels.First() as LocationsBreadCrumViewModel;
                                    OrganisationScopeBreadCrumViewModel orgscopeCrumVM = BaseActivity.MultiSelectViewPager.ViewModel.CrumViewModels.First() as OrganisationScopeBreadCrumViewModel;

                                    // An internal location crumb or an organisation-scope crumb is
                                    // written as an internal location; anything else, including an
                                    // external location, is written as external.
                                    if ((locationCrumVM != null && locationCrumVM.LocationType == LocationType.Internal) || orgscopeCrumVM != null)
                                    {
                                        ViewModel.UpdateInternalLocationValues(selectedLocation, CSelectedIndex);
                                        listAdapter.NotifyDataSetChanged();
                                        (ViewModel as ActionFindingsCreateViewModel)?.UpdateMobileUpdateDateTime();
                                    }
                                    else
                                    {
                                        ViewModel.UpdateExternalLocationValues(selectedLocation, CSelectedIndex);
                                        listAdapter.NotifyDataSetChanged();
                                        (ViewModel as ActionFindingsCreateViewModel)?.UpdateMobileUpdateDateTime();
                                    }

                                }
                            }
                        }
                        break;
                    // Same handling as request code 1010: de-duplicate by id, write category
                    // values at the returned index path, then refresh.
                    case 4040:
                        if (resultCode == Result.Ok)
                        {
                            string optionData = data.GetStringExtra("SelectedOptions");
                            CIndexPath CSelectedIndex = JsonConvert.DeserializeObject<CIndexPath>(data.GetStringExtra("SelectedIndex"));

                            var updateValues = JsonConvert.DeserializeObject<List<BreadCrumModel>>(optionData);
                            if (updateValues != null)
                            {
                                ViewModel.UpdateCategoryValues(updateValues.DistinctBy(x => x.Id).ToList(), CSelectedIndex);
                                listAdapter.NotifyDataSetChanged();
                                (ViewModel as ActionFindingsCreateViewModel)?.UpdateMobileUpdateDateTime();
                            }
                        }
                        break;
                    // Camera return: a result URI is treated as a captured video and shown as a
                    // thumbnail in the viewer. With no URI, the photo at currentPhotoPath goes to
                    // the CameraEdit screen. Either path first checks the file against the size
                    // limit.
                    case 1001:
                        if (resultCode == Result.Ok)
                        {
                            var fileSizeLimit = ViewModel.GetFileSizeLimitInBytes;
                            if (data != null && data.Data != null)
                            {
                                var path = data.Data;
                                try
                                {
                                    var isFileSizeExceeded = false;
                                    // FileUtils resolves the content URI to a file path so its
                                    // size can be read; a non-empty message means the limit was
                                    // exceeded.
                                    var message = FileSizeHelper.IsFileSizeExceeded(new Java.IO.File(FileUtils.getPath(this, path)), (long)fileSizeLimit);
                                    if (!string.IsNullOrEmpty(message))
                                    {
                                        isFileSizeExceeded = true;
                                    }

                                    if (isFileSizeExceeded)
                                    {
                                        CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Warning.Localised(), message, null, null, true, null, null);
                                    }
                                    else
                                    {
                                        // If the size check throws, the catch below opens the
                                        // viewer anyway, without the size check.
                                        DisplayImageViewer(GalleryViewModel.videoThumbnail(this, path, true), 0, ViewModel.RecordId());
                                    }
                                }
                                catch (Exception) { DisplayImageViewer(GalleryViewModel.videoThumbnail(this, path, true), 0, ViewModel.RecordId()); }
                            }
                            else
                            {
                                try
                                {
                                    var isFileSizeExceeded = false;
                                    var message = FileSizeHelper.IsFileSizeExceeded(new Java.IO.File(currentPhotoPath), (long)fileSizeLimit);
                                    if (!string.IsNullOrEmpty(message))
                                    {
                                        isFileSizeExceeded = true;
                                    }

                                    if (isFileSizeExceeded)
                                    {
                                        CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Warning.Localised(), message, null, null, true, null, null);
                                    }
                                    else
                                    {
                                        // The editor is started with StartActivity, not for a
                                        // result, so its outcome never comes back through this
                                        // method.
                                        Intent _intent = new Intent(this, typeof(CameraEdit));
                                        _intent.PutExtra("imagePath", currentPhotoPath);
                                        _intent.PutExtra("NewImage", true);
                                        _intent.PutExtra("CamaraPicked", true);
                                        this.NewAudit.ClearFocus();
                                        this.StartActivity(_intent);
                                    }
                                }
                                catch (Exception)
                                {
                                    Intent _intent = new Intent(this, typeof(CameraEdit));
                                    _intent.PutExtra("imagePath", currentPhotoPath);
                                    _intent.PutExtra("NewImage", true);
                                    _intent.PutExtra("CamaraPicked", true);
                                    this.NewAudit.ClearFocus();
                                    // On an exception during the size check, the photo still goes
                                    // to the editor unchecked.
                                    this.StartActivity(_intent);
                                }
                            }
                        }
                        break;
                    // Reference screen return: the loader is hidden for every result code before
                    // the reference-added flag is checked.
                    case 5050:
                        showprogressbar = false;
                        HideLoading();
                        if (resultCode == Result.Ok && data.GetBooleanExtra("referanceAdded", false))
                        {
                            HideLoading();
                            this.listAdapter.NotifyDataSetChanged();
                            UpdateReferenceOnly();
                            ViewModel.IsFormModified = true;
                            // The mobile update time is bumped only when offline.
                            if (!CrossConnectivity.Current.IsConnected)
                            {
                                (ViewModel as ActionFindingsCreateViewModel)?.UpdateMobileUpdateDateTime();
                            }
                        }
                        break;
                    // Image viewer return (request 1212 from DisplayImageViewer): its attachments
                    // are added and, when possible, uploaded.
                    case 1212:
                        if (resultCode == Result.Ok && data != null)
                        {
                            this.UploadMediaAttachment();
                            if (!CrossConnectivity.Current.IsConnected)
                            {
                                (ViewModel as ActionFindingsCreateViewModel)?.UpdateMobileUpdateDateTime();
                            }
                        }
                        break;
                    // An OK result reloads the parent view; any other result only reloads this
                    // form's list.
                    case 6060:
                        if (resultCode == Result.Ok)
                        {
                            ReloadParentView();
                        }
                        else
                        {
                            this.ReloadTableView();
                        }
                        break;

                }
            }
            catch (Exception) { }
            // Runs after every case, and after swallowed exceptions, except when case 10 returns
            // early.
            this.UpdateButtonStates();

        }

        /// <summary>
        /// Adds every attachment from imageViewerViewModel to ViewModel, then decides whether to
        /// upload. The id is the internalId field when non-zero, otherwise RecordId(). When that id
        /// is 0, equals the offline internal id, or the device is offline, the attachments stay
        /// local and only the list refreshes. For example, an unsaved record with internalId 0 and
        /// RecordId 0 stays local.
        /// </summary>
        private void UploadMediaAttachment()
        {
            foreach (AuditDetailAttachments mediaAttachment in imageViewerViewModel.MediaAttachementList)
            {
                ViewModel.AddMedia(Android.App.Application.Context.GetExternalFilesDir(null).ToString(), mediaAttachment);
            }
            int recordOnlineId = internalId != 0 ? internalId : ViewModel.RecordId();
            if (recordOnlineId == 0 || recordOnlineId == ViewModel.DetailResponse.OfflineInternalId || !CrossConnectivity.Current.IsConnected)
            {
                listAdapter.NotifyDataSetChanged();
                return;
            }

            this.ShowLoading();
            // After a successful upload, reciprocal references are fetched again with photos so
            // the list shows the server's copy. A failed upload only hides the loader and shows
            // the error text.
            AuditReferenceModel.UploadSavedAttachmentsData(Android.App.Application.Context.GetExternalFilesDir(null).ToString(), ViewModel.RecordId(), ViewModel, ((bool isSuccess, string refrenceErrorMessage) =>
            {
                if (!isSuccess)
                {
                    this.HideLoading();
                    CommonFunctionality.alertDialogShow(this, null, refrenceErrorMessage, null, null, true, null, null);
                }
                else
                {
                    ViewModel.GetReciprocalReferences(false, true, errorList =>
                    {
                        this.HideLoading();

                        if (errorList == null)
                        {
                            this.listAdapter.NotifyDataSetChanged();
                        }
                        else
                        {
                            // A no-content error closes the screen once the message is dismissed;
                            // any other error leaves the user on the form.
                            if (errorList != null && errorList.IsNoContentError())
                            {
                                BaseActivity.BaseActivity.ShowResponseWithoutTitle(this, errorList, true, () =>
                                {
                                    NavigateToAuditListPageOnSubmit();
                                });
                            }
                            else
                                BaseActivity.BaseActivity.ShowResponseWithoutTitle(this, errorList, false, null);
                        }
                    });
                }

            }));
        }
        /// <summary>
        /// Keeps the title in sync with the title field. changeRecord is set by comparing the
        /// stored title before it is overwritten. For example, stored "Audit A" and typed "Audit A"
        /// give no change, but an empty stored title always counts as a change. The form is marked
        /// modified even when the text matches.
        /// </summary>
        void NewAudit_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            bool changeRecord = false;
            try
            {
                if (!string.IsNullOrEmpty(ViewModel.DetailResponse.Title) && ViewModel.DetailResponse.Title.Equals(NewAudit.Text))
                {
                    changeRecord = false;
                }
                else
                {
                    changeRecord = true;
                }
                // The title is written inside a Realm update because DetailResponse is a managed
                // object.
                RealmManager.Update(() => { ViewModel.DetailResponse.Title = NewAudit.Text; });
            }
            catch (Exception) { }
            ViewModel.IsFormModified = true;
            if (changeRecord)
            {
                (ViewModel as ActionFindingsCreateViewModel)?.UpdateMobileUpdateDateTime();
            }
        }
        /// <summary>
        /// Hides the keyboard, then closes. Only modified Incident or Disclaimer forms prompt to
        /// save; every other form closes and discards unsaved edits.
        /// </summary>
        void BackButton_Click(object sender, EventArgs e)
        {
            this.onHideKeyBoard(sender, e);
            if (ViewModel.IsFormModified)
            {
                if (ViewModel.FormType == FormTypes.Incident || ViewModel.FormType == FormTypes.Disclaimer)
                {
                    ShowUserSaveAlert();
                }
                else
                {
                    Finish();
                }
            }
            else
            {
                Finish();
            }
        }
        /// <summary>
        /// Ignored while a dropdown is open; otherwise scrolls smoothly to the first row, with
        /// offset 0, over 200 ms.
        /// </summary>
        void ScrollToTop_Click(object sender, EventArgs e)
        {
            if (DropDownTaped)
            {
                return;
            }

            this.ExpandableListRecycler.SmoothScrollToPositionFromTop(0, 0, 200);
        }

        /// <summary>
        /// Shows the save-choice bottom sheet for an existing finding. "Save only" has StatusCode 2
        /// and "save changes and status" has StatusCode 0. getres later reads the selected option's
        /// code.
        /// </summary>
        async void SaveFindings()
        {
            base.showLoader(delegate () { });
            filtersSectionList1 = new FiltersSectionList();
            filtersSectionList1.Filters = new List<FilterOption>()
            {
                new FilterOption()
                {
                    OptionName = DisplayStrings.Common.SaveOnlyTitle.Localised(),
                    OptionSubText =
                    DisplayStrings.Common.SaveOnlyMsg.Localised(),
                    Icon = Icons.Save,
                    StatusCode = 2,
                },
                new FilterOption()
                {
                    OptionName =  DisplayStrings.Common.SaveChangesAndStatusTitle.Localised(),
                    OptionSubText = DisplayStrings.Common.SaveChangesAndStatusMsg.Localised(),
                    Icon = Icons.SaveChangesAndStatus,
                    StatusCode= 0,
                },
            };
            UpdatetoWebDialogFragment = new SYDALIX.Controller.BaseActivity.BottomSheetFragment<FilterOption, SYDALIX.Views.Audit.SortItemViewHolder>();
            // isCancel is false so the sheet cannot simply be dismissed; the loader is hidden when
            // the sheet is closed.
            UpdatetoWebDialogFragment.isCancel = false;
            UpdatetoWebDialogFragment.ItemList = filtersSectionList1.Filters;
            UpdatetoWebDialogFragment.titleText = DisplayStrings.Common.Save.Localised();
            UpdatetoWebDialogFragment.CommonClickFunctionality(this as IAttachedTopNavigation, true);
            UpdatetoWebDialogFragment.HideBottomSheetClick += delegate
            {
                base.hideLoader();
            };
            UpdatetoWebDialogFragment.SetApplyButtonActionListener(new DialogApplyActionListener_SortFindings(null, this, UpdatetoWebDialogFragment, filtersSectionList1));
            var ft = this.SupportFragmentManager.BeginTransaction();
            ft.Add(UpdatetoWebDialogFragment, UpdatetoWebDialogFragment.Tag);
            // Committing with state loss allowed means the sheet is still added if the activity
            // has already saved its instance state.
            ft.CommitAllowingStateLoss();
            filtersSectionList1.LastUsedOption = 1;
            // The 300 ms wait gives the added fragment time to appear before it is reloaded. Its
            // height is 85 per row plus one extra row, so two displayed options give 85 × 3 = 255.
            await Task.Delay(300);
            UpdatetoWebDialogFragment.ReloadData(filtersSectionList1.GetDisplayOption(), contentHeight: 85 * (filtersSectionList1.GetDisplayOption().Count + 1));
            base.hideLoader();
        }

        /// <summary>
        /// An existing finding goes through the save-choice sheet; every other form, and any new
        /// record, goes straight to SaveForm.
        /// </summary>
        void UpdateEntropy_Click(object sender, EventArgs e)
        {
            if (DropDownTaped)
                return;
            if (ViewModel.IsCreateForm() == false && ViewModel.FormType == FormTypes.Findings)
            {
                this.ShowLoading();
                this.SaveFindings();
            }
            else
                SaveForm();
        }

        /// <summary>
        /// Validates and then saves along one of three paths: offline save, update of an existing
        /// record, or creation of a new one.
        /// </summary>
        private void SaveForm()
        {
            HideLoading();
            var mandatoryCheckMsg = ViewModel.CheckIfMandatoryFieldsFilled();
            // A non-null message names the missing mandatory fields and stops the save.
            if (mandatoryCheckMsg != null)
            {
                CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Error.Localised(), mandatoryCheckMsg, () => HideLoading(), null, true, null, null); ;
                return;
            }

            // When offline, forms that allow offline saving are stored locally and the screen
            // closes after the alert; otherwise the user is told there is no connection.
            if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                if (this.CanSaveOffline())
                {
                    this.SaveCreateFormOffline();
                    CommonFunctionality.alertDialogShow(this, null, DisplayStrings.Common.OfflineSaved.Localised(), () =>
                    {
                        NavigateToAuditListPageOnSubmit();
                    },
null, false, null, null);

                }
                else
                {
                    CommonFunctionality.alertDialogShow(this, null, DisplayStrings.Common.NoInternetConnection.Localised(), null, null, true, null, null);
                }
                return;
            }

            // An existing record fetches its latest server update details first, so remote changes
            // are detected before anything is overwritten.
            if (ViewModel.RecordId() != 0 && this.IsCreateForms() == false)
            {
                ShowLoading();
                int recordOnlineId = ViewModel.DetailResponse.InternalId.GetValueOrDefault();
                if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                {
                    ViewModel.GetRecordLastUpdateDetails(recordOnlineId, null, (success, errorList, erroModel) =>
                    {
                        HideLoading();
                        if (errorList == null)
                        {
                            // A status of 0 means there are no local updates, a negative status
                            // pushes the local edits, and a positive status asks the user how to
                            // resolve the remote changes.
                            var status = CheckOptionsConditions2();
                            if (status == 0)
                            {
                                CommonFunctionality.alertDialogShow(this, null, DisplayStrings.OfflineSync.NoLocalUpdates.Localised(), null, null, true, null, null);
                            }
                            else if (status < 0)
                            {
                                UpdateEntropyRecord();
                            }
                            else if (status > 0)
                            {
                                ViewModel.GetChooseActionViewModel();
                                ViewModel.UpdateChooseActiontitle(DisplayStrings.OfflineSync.RemoteChooseOption.Localised());
                                this.ShowOptionsWebUpdates(DisplayStrings.OfflineSync.RemoteChooseOption.Localised(), recordOnlineId);
                            }
                        }
                        else
                        {
                            // A no-content error means the record is no longer available. It is
                            // removed from the download list, and the screen closes once the
                            // message is dismissed.
                            if (erroModel != null && erroModel.IsNoContentError())
                            {
                                BaseActivity.BaseActivity.ShowResponseWithoutTitle(this, erroModel, true, () =>
                                {
                                    RemoveRecordFromDownloadList(recordOnlineId);
                                    this.NavigateToAuditListPageOnSubmit();
                                });
                            }
                            else
                                BaseActivity.BaseActivity.ShowResponseErrorWithTitleAndOkButton(this, errorList, null);
                        }
                    });

                }
                else
                {
                    // Connectivity is read again here; if it was lost since the earlier check, the
                    // record is updated directly without the remote comparison.
                    UpdateEntropyRecord();
                }
            }
            else
            {
                CreateRecord();
            }
        }
        /// <summary>
        /// Returns the StatusCode of the first selected option in the save sheet and enables its
        /// apply button. It returns 0 when nothing is selected, which matches the "save changes and
        /// status" option's code.
        /// </summary>
        int getres()
        {
            foreach (FilterOption tex in this.filtersSectionList1.Filters)
            {
                if (tex.IsSelected == true)
                {
                    UpdatetoWebDialogFragment.EnableApply(true, "");
                    return tex.StatusCode;
                }
            }
            return 0;
        }

        /// <summary>
        /// Inside one Realm write, marks the record as saved offline and gives it a generated
        /// offline id. It then stores a wrapper keyed by that id's database tag and the current
        /// user name. Entity is null if DetailResponse is not an AuditCreateModel.
        /// </summary>
        public virtual void SaveCreateFormOffline()
        {
            RealmManager.Update(() =>
            {
                ViewModel.DetailResponse.IsOfflineSaved = true;
                ViewModel.DetailResponse.OfflineInternalId = Utilities.GenerateOfflineInternalId();
            });
            RealmManager.Add(new AuditCreateResponse { Entity = ViewModel.DetailResponse as AuditCreateModel, Tag = SharedAppManager.Instance.GetDatabaseTag(ViewModel.DetailResponse.OfflineInternalId), Username = SharedAppManager.Instance.UserName });
        }
        /// <summary>
        /// Acts on the save-sheet choice: 1 downloads a fresh copy of the record and rebuilds the
        /// form, 2 saves through CallSaveRecord. Any other value, including 0, does nothing.
        /// </summary>
        void ApplyUpdateToWebFilter()
        {
            int res = getres();
            if (res == 1)
            {
                ShowLoading();
                DownloadAudit(internalId, null, (success) =>
                {
                    RunOnUiThread(() =>
                    {
                        HideLoading();
                    });
                    if (success)
                    {
                        string title = "";
                        if (ViewModel.FormType == FormTypes.Findings)
                        {
                            // The new title is the first field value in the downloaded form's
                            // "MidLayout" header.
                            title = GetFindingsDetailForm(internalId.ToString()).Headers.ToList().Find(x => x.Name == "MidLayout").Fields.First().Value.ValueStr;
                        }
                        else
                        {
                            title = GetActionsDetailForm(internalId.ToString()).Headers.ToList().Find(x => x.Name == "MidLayout").Fields.First().Value.ValueStr;
                        }
                        CommonFunctionality.alertDialogWithOkButtonShow(this, DisplayStrings.Common.Success.Localised(), DisplayStrings.Common.DownloadSuccessfully.Localised(), () =>
                        {
                            // The view model is rebuilt from the downloaded form. Any form type
                            // other than Findings becomes ActionQuery, so an Actions form is
                            // reloaded as ActionQuery.
                            ViewModel = new ActionFindingsCreateViewModel(ViewModel.FormType == FormTypes.Findings ? GetFindingsDetailForm(internalId.ToString()) : GetActionsDetailForm(internalId.ToString()), title, ViewModel.FormType == FormTypes.Findings ? FormTypes.Findings : FormTypes.ActionQuery);
                            this.LoadForm();
                            this.listAdapter.NotifyDataSetChanged();
                        });
                    }
                });

            }
            else if (res == 2)
            {
                ShowLoading();
                CallSaveRecord();
            }
        }
    }

}
