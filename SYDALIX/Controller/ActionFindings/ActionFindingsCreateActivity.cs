/*
 * Detail screen for Findings and Actions records, built on the shared audit create screen, where
 * the current view model's FormType picks the record kind. Records are downloaded through
 * ActionFindingsCreateViewModel, read back from the local Realm store filtered by the signed-in
 * user, saved, and shown by expanding sections and reloading the table. Upload, save and reference
 * calls report through callbacks carrying an error list. An empty or null list means success,
 * while no-content errors and numbered error lists lead to different dialogs.
 */
using System;
using System.Globalization;
using System.Linq;

using Android.Content;
using Android.OS;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Runtime;

using WebView = Android.Webkit.WebView;
using TextView = Android.Widget.TextView;
using Button = Android.Widget.Button;

using Plugin.Connectivity;

using AlteRix;
using AlteRix.Services;

using SYDALIX.Controller.Audit;
using SYDALIX.Controller.BaseActivity;
using SYDALIX;

using Syncfusion.SfImageEditor.Android;
using Syncfusion.Licensing;
using static AlteRix.SharedAppManager;
using static AlteRix.StringExtensionClass;
using Fragment = AndroidX.Fragment.App.Fragment;
using AndroidX.Core.Content;

namespace SYDALIX.Controller.ActionFindings
{
    /// <summary>
    /// Locked to portrait; all layout and lifecycle handling comes from AuditCreateActivity.
    /// </summary>
    [Activity(Label = "ActionFindingsCreateActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    class ActionFindingsCreateActivity : AuditCreateActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }
               
        #region Methods

        /// <summary>
        /// Looks up the stored Actions detail owned by the current user with a matching InternalId.
        /// Returns null when there is no match, since FirstOrDefault yields null and the ?. stops
        /// there.
        /// </summary>
        private Form GetActionsDetailForm(int internalID)
        {
            return  RealmManager.GetList<ActionsDetailResponse>()
                    .Where(x => x.Username == SharedAppManager.Instance.UserName)
                    .FirstOrDefault(o => o.Entity.InternalId == internalID)
                    ?.Entity;
        }

        /// <summary>
        /// Same lookup as the Actions form but over stored Findings details; returns null when the
        /// user has no such record.
        /// </summary>
        private Form GetFindingsDetailForm(int internalID)
        {
            return RealmManager.GetList<FindingsDetailResponse>()
                            .Where(x => x.Username == SharedAppManager.Instance.UserName)
                            .FirstOrDefault(o => o.Entity.InternalId == internalID)
                            ?.Entity;
        }

        private void DownloadFindings(int findingsId, ProgressChangedHandler progressChanged, Action<bool> completion)
        {
            (ViewModel as ActionFindingsCreateViewModel).GetFindingsDetail(findingsId, progressChanged,
                 (success, errorList, errorModel) =>
                 {
                     // A null error list is success, so the table is rebuilt from the freshly
                     // loaded detail. A no-content error gets its own dialog flag; any other
                     // errors are shown as a list. The completion callback runs only after this
                     // handling.
                     if (errorList == null)
                     {
                         ExpandUserSelectedSections();
                         ReloadTableView();
                     }
                     else if (errorModel != null && errorModel.IsNoContentError())
                     {
                         ShowResponseWithoutTitle(this, errorModel, true);
                     }
                     else
                         ShowResponseWithoutTitle(this, errorList, false);
                     completion(success);
                 });
        }

        private void DownloadActions(int actionsId, ProgressChangedHandler progressChanged, Action<bool> completion)
        {
            (ViewModel as ActionFindingsCreateViewModel).GetActionsDetail(actionsId, progressChanged,
                (success, errorList, errorModel) =>
                {
                    // Unlike the Findings path, completion is signalled before the table refresh
                    // or error dialog.
                    completion(success);
                    if (errorList == null)
                    {
                        ExpandUserSelectedSections();
                        ReloadTableView();
                    }
                    else if (errorModel != null && errorModel.IsNoContentError())
                    {
                        ShowResponseWithoutTitle(this, errorModel, true);
                    }
                    else
                        ShowResponseWithoutTitle(this, errorList, false);

                });
        }

        /// <summary>
        /// Writes an edited cell value back to the view model, dispatching on the field type at the
        /// section and row given by the index path. Cells that are not data fields, and other field
        /// types, are ignored.
        /// </summary>
        private void SaveTextChanged(CIndexPath index, object changedText)
        {
            var field = (ViewModel.Datasource[index.Section] as AuditCreateSectionItem).SectionDisplayDatasource[index.Row] as AuditDataFieldItem;
            if (field == null) return;
            switch (field.Field.FieldType)
            {
                case DataFieldTypes.DataFieldTitle:
                    ViewModel.UpdateSelectedStringField(index, (string)changedText);
                    break;
                case DataFieldTypes.DataFieldDecimal:
                    // Blank or whitespace input becomes "0.0", so clearing the box stores 0.
                    // Parsing tries the device culture first, then the invariant culture. If both
                    // parses fail, the field is left unchanged.
                    var decimalString = changedText.ToString().Trim().Length == 0 ? "0.0" : changedText.ToString().Trim();
                    if (float.TryParse(decimalString, out var decimalValue)
                        || float.TryParse(decimalString, NumberStyles.Float, CultureInfo.InvariantCulture, out decimalValue))
                        ViewModel.UpdateSelectedDecimalField(index, decimalValue);
                    break;
                case DataFieldTypes.DataFieldLongString:
                case DataFieldTypes.DataFieldHtml:
                    ViewModel.UpdateSelectedStringField(index, (string)changedText);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Refreshes reciprocal references with a loading indicator. On success the form counts as
        /// unmodified, because the data now matches the server.
        /// </summary>
        public override void GetReciprocalReferences(bool isReciprocal, bool withPhotos)
        {
            ShowLoading();
            ViewModel.GetReciprocalReferences(isReciprocal, withPhotos, (errorList) =>
            {
                HideLoading();
                if (errorList == null)
                {
                    ViewModel.IsFormModified = false;
                    ExpandUserSelectedSections();
                    ReloadTableView();
                }
                else if (errorList != null && errorList.IsNoContentError())
                {
                    // A no-content response means the record is gone. After the dialog is
                    // dismissed, its id (0 if InternalId is null) is dropped from the download
                    // list and the screen returns to the audit list.
                    ShowResponseWithoutTitle(this, errorList, true, () =>
                    {
                        RemoveRecordFromDownloadList(ViewModel.DetailResponse.InternalId ?? 0);
                        NavigateToAuditListPageOnSubmit();
                    });
                }
                else
                {
                    string Message = "";
                    // Numbers each error on its own line. For example, messages "A" and "B" become
                    // "1. A\n2. B".
                    for (int i = 0; i < errorList.Count; i++)
                    {
                        var item = errorList[i];
                        Message = Message + (i + 1).ToString() + ". " + item.Message;
                        if (i < errorList.Count - 1)
                            Message += "\n";
                    }

                    Action okAction = null;
                    // Any error with code "101" makes dismissing the dialog also leave for the
                    // audit list.
                    if (errorList.Any(item => item.Code == "101"))
                    {
                        okAction = () =>
                        {
                            NavigateToAuditListPageOnSubmit();
                        };
                    }

                    // An empty error list yields an empty message, and then no dialog is shown.
                    if (string.IsNullOrEmpty(Message)) return;
                    
                    CommonFunctionality.alertDialogShow(this, "", Message,
                                        () =>
                                        {
                                            okAction?.Invoke();
                                            listAdapter.NotifyDataSetChanged();
                                        });
                }
            });
        }

        /// <summary>
        /// Loads the stored detail for the current record and compares its mobile-updated time with
        /// the server's last-updated time and the last download time. Bsis records have no download
        /// time, so null is passed. Other form types return -1.
        /// </summary>
        public override int CheckOptionsConditions()
        {
            if (ViewModel.FormType == FormTypes.Findings)
            {
                var findings = RealmManager.GetObject<FindingsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(ViewModel.RecordId()));
                return findings.Entity.MobileUpdatedDateTime.CompareModifiedRecordDateWithUpdateDate(findings.Entity.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime, findings.Entity.LastDownloadedTime);
            }
            else if (ViewModel.FormType == FormTypes.Actions)
            {
                var action = RealmManager.GetObject<ActionsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(ViewModel.RecordId()));
                return action.Entity.MobileUpdatedDateTime.CompareModifiedRecordDateWithUpdateDate(action.Entity.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime, action.Entity.LastDownloadedTime);
            }
            else if (ViewModel.FormType == FormTypes.Bsis)
            {
                var action = RealmManager.GetObject<NORLANIAFindingsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(ViewModel.RecordId()));
                return action.Entity.MobileUpdatedDateTime.CompareModifiedRecordDateWithUpdateDate(action.Entity.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime, null);
            }
            else return -1;
        }

        #region Save Record
       
        /// <summary>
        /// Saves through the view model and hides the loader when the callback arrives.
        /// </summary>
        public override void CallSaveRecord()
        {
            ViewModel.SaveRecord((errorList) =>
            {
                HideLoading();
                // Besides a null list, a first error with code "Refresh TableView" counts as
                // success when its message contains neither "failed" nor "error". These checks are
                // case-sensitive. A non-null list with zero items falls to the else branch and
                // shows an empty message.
                if (errorList == null || (errorList != null && errorList.Count > 0 && (errorList[0].Code == "Refresh TableView"
                    && !errorList[0].Message.Contains("failed") && !errorList[0].Message.Contains("error"))))
                {
                    ViewModel.IsFormModified = false;
                    ExpandUserSelectedSections();
                    ReloadTableView();

                    // A save started from a status change carries on into the status change
                    // instead of showing the saved dialog. The flag is cleared in both branches so
                    // that the next save starts clean.
                    if (IsUpdateFromChangeStatus)
                    {
                        IsUpdateFromChangeStatus = false;
                        ChangeStatusTapped();
                    }
                    else
                    {
                        IsUpdateFromChangeStatus = false;
                        CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Success.Localised(), DisplayStrings.Common.SavedSuccessfully.Localised(), null, null, true);
                    }
                }
                else
                {
                    string Message = "";
                    for (int i = 0; i < errorList.Count; i++)
                    {
                        var item = errorList[i];
                        Message = Message + (i + 1).ToString() + ". " + item.Message;
                        if (i < errorList.Count - 1)
                            Message += "\n";
                    }
                    CommonFunctionality.alertDialogShow(this, "", Message,
                                            () =>
                                            {
                                            });
                }
            });
        }

        /// <summary>
        /// Uploads saved attachments for the given id, or for the current record when the id is 0.
        /// Nothing happens for id 0, for the offline placeholder id, or when there is no network
        /// connection.
        /// </summary>
        public override void UpdateReferenceOnly(bool withPhotos, int internalId = 0)
        {
            var recordId = internalId != 0 ? internalId : ViewModel.RecordId();
            if (recordId == 0 || recordId == ViewModel.DetailResponse.OfflineInternalId
                || !CrossConnectivity.Current.IsConnected) return;

            ShowLoading();
            AuditReferenceModel.UploadSavedAttachmentsData(Android.App.Application.Context.GetExternalFilesDir(null).ToString(), recordId, ViewModel, (isSuccess, refrenceErrorMessage) =>
            {
                if (!isSuccess)
                {
                    CommonFunctionality.alertDialogShow(this, "", refrenceErrorMessage, null, null, true);
                }
                // Reciprocal references are refreshed even after a failed upload, once the failure
                // alert has been raised.
                GetReciprocalReferences(ViewModel.IsReciprocalEnabled() ? true : false, withPhotos);
            });
        }

        #endregion
        
        /// <summary>
        /// Builds a view model for another record of the same kind as the current one. Forms come
        /// from the local store, so a missing record passes null. Types other than Findings and
        /// Actions get a base AuditCreateViewModel with a null form.
        /// </summary>
        public override AuditCreateViewModel GetRecordViewModel(int internalId)
        {
            if (ViewModel.FormType == FormTypes.Findings)
            {
                return new ActionFindingsCreateViewModel(GetFindingsDetailForm(internalId), FilterTypes.Findings, FormTypes.Findings);
            }
            else if (ViewModel.FormType == FormTypes.Actions)
            {
                return new ActionFindingsCreateViewModel(GetActionsDetailForm(internalId), FilterTypes.Actions, FormTypes.Actions);
            }
            else return new AuditCreateViewModel(null);
        }

        /// <summary>
        /// Sends the download to the Findings or Actions path based on the current form type.
        /// </summary>
        public override void DownloadRecord(int auditId, ProgressChangedHandler progressChanged, Action<bool> completion)
        {
            if (ViewModel.FormType == FormTypes.Findings)
            {
                DownloadFindings(auditId, progressChanged, completion);
            }
            else if (ViewModel.FormType == FormTypes.Actions)
            {
                DownloadActions(auditId, progressChanged, completion);
            }
        }

        /// <summary>
        /// The offline-saved flag is set inside RealmManager.Update rather than directly, then the
        /// buttons are refreshed to match. Both the Findings and Action offline save calls then
        /// receive the same offline id and detail.
        /// </summary>
        public override void SaveCreateFormOffline()
        {
            RealmManager.Update(() =>
            {
                ViewModel.DetailResponse.IsOfflineSaved = true;
            });
            UpdateButtonStates();

            ViewModel.SaveOfflineFindingsCreateForm(ViewModel.DetailResponse.OfflineInternalId, ViewModel.DetailResponse);
            ViewModel.SaveOfflineActionCreateForm(ViewModel.DetailResponse.OfflineInternalId, ViewModel.DetailResponse);
        }
        #endregion

    }
}
