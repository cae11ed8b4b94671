/*
 * Handles the audit form's list actions: removing references and linked actions, removing and
 * editing photos, creating a new record on the server, and re-uploading references. List-row
 * events reach InternalSelectedItem or RemoveReference with a group and child position, which are
 * turned into index paths into the shared ViewModel. Removals either mark Realm objects IsRemoved
 * or delete them outright. When the device is online and the form is a Finding, Action or Audit,
 * the change is then pushed through AuditReferenceModel.UploadSavedAttachmentsData. UI refreshes
 * go through listAdapter.NotifyDataSetChanged, and loading indicators are shown before each
 * network call and hidden in its callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SYDALIX.Controller.BaseActivity;
using SYDALIX.Controller.Incident;
using SYDALIX.ReusableListAdapter;
using AlteRix;
using AlteRix.Services;
using Plugin.Connectivity;

namespace SYDALIX.Controller.Audit
{
    public partial class AuditCreateActivity : CreateActivity,
        IAuditCreateViewModel, IImageViewerDelegate, EventImageActionListener,
        Android.Widget.ExpandableListView.IOnGroupClickListener, FindingsSaveInterface, FindingsActionChooseModel, PreviewViewModelPopUpDelegate, PreviewViewModelDelegate, IChooseActionSource
    {

        #region UITableViewDataSource

        /// <summary>
        /// Called with SwipedLeft to ask for confirmation and then remove the swiped reference or
        /// linked action. Any other item only refreshes the list and stamps the mobile update time.
        /// </summary>
        void RemoveReference(BottomItem item, int groupPosition, int childPosition, object value)
        {
            if (item == BottomItem.SwipedLeft)
            {
                CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Confirm.Localised(), DisplayStrings.Common.ItemConfirmationMsg.Localised(), delegate ()
                {
                    // RemovedReferences is emptied before each removal, so whatever it held from
                    // an earlier action is discarded.
                    ViewModel.RemovedReferences.Clear();
                    // System references are counted after the text references and document
                    // attachments in the row list, so the child position is shifted past them. For
                    // example, with 2 text references, 1 document and childPosition 0, the index
                    // becomes 3.
                    if ((value as ListAdapterClickEventArgs).Sender is AuditSystemReferences)
                    {
                        childPosition = ViewModel.DetailResponse.TextReferences.Count + ViewModel.DetailResponse.DocumentAttachment.Count + childPosition;
                    }
                    // The group position becomes the Section and the adjusted child position
                    // becomes the Row used to look up the section and the action.
                    var Indexpath = new NSIndexPath(groupPosition, childPosition);
                    // For a linked action that exists only as an offline short-form record in
                    // Realm, the record is deleted locally and the method returns early. No
                    // reference upload is attempted, because the server has nothing to update.
                    if ((ViewModel.Datasource[Indexpath.Section] as AuditCreateSectionItem).IsAssociatedActionSection())
                    {
                        AuditSystemReferences action = ViewModel.RecordActions[Indexpath.Row]?.actionReference;
                        if (action?.Detail != null)
                        {
                            if ((RealmManager.GetObject<ActionShortFormResponse>(FindingsActionNetworkModel.GetOfflineActionToFindings(action.Detail.Id.ToString()))) != null)
                            {
                                DeleteAttachment(Indexpath, Indexpath.Row);
                                ReloadTableView();
                                return;
                            }
                        }
                    }
                    // All other rows are removed by DeleteAttachment first, so that the Realm
                    // flags are set before any upload reads them.
                    DeleteAttachment(Indexpath, childPosition);

                    if (ViewModel.FormType == FormTypes.Finding || ViewModel.FormType == FormTypes.Actions || ViewModel.FormType == FormTypes.Audit)
                    {
                        // When online, this overload takes no completion callback. It dispatches
                        // to the virtual UpdateReferenceOnly(bool, int), which a subclass can
                        // override to push the reference change.
                        if (CrossConnectivity.Current.IsConnected)
                        {
                            UpdateReferenceOnly(false);// Update Reference without photo
                            return;
                        }
                    }
                    // When offline, only the mobile update timestamp is changed, so the local edit
                    // can be recognised later, and the list is redrawn.
                    if (ViewModel.FormType == FormTypes.Finding || ViewModel.FormType == FormTypes.Actions || ViewModel.FormType == FormTypes.Audit)
                    {
                        if (!CrossConnectivity.Current.IsConnected)
                        {
                            ViewModel.UpdateMobileUpdateDateTime();
                            ReloadTableView();
                            if (CrossConnectivity.Current.IsConnected)
                            {
                                ReloadParentView();

                            }
                            return;
                        }
                    }
                    // This is reached only for form types other than Finding, Actions or Audit,
                    // which have no upload or timestamp step here.
                    ReloadTableView();

                }, null, true);
            }
            else
            {
                // The adapter refresh is posted to the UI thread because this method can be
                // reached from non-UI callbacks.
                RunOnUiThread(() =>
                {
                    listAdapter.NotifyDataSetChanged();
                });

                (ViewModel as ActionFindingsCreateViewModel)?.UpdateMobileUpdateDateTime();
            }
        }

        /// <summary>
        /// Removes the item at the given row, either from RecordActions (associated-action section)
        /// or from AuditReferences (all other sections). Server-backed items are soft-deleted by
        /// setting IsRemoved in a Realm write. Offline-only items are flagged only when they also
        /// appear in the detail response's matching list.
        /// </summary>
        void DeleteAttachment(NSIndexPath indexPath, int row)
        {
            try
            {
                if ((ViewModel.Datasource[indexPath.Section] as AuditCreateSectionItem).IsAssociatedActionSection())
                {
                    var action = ViewModel.RecordActions[row].actionReference;
                    // Items already synced to the server are kept in Realm and flagged IsRemoved
                    // rather than deleted, so the removal can still be sent.
                    if (!action.IsOffline)
                    {
                        RealmManager.Update(() => action.IsRemoved = true);
                    }
                    // For an action, a locally created short-form record is deleted by its Tag. If
                    // there is none, the action is flagged removed only when the detail response's
                    // AssociatedActions contains the same Detail.Id.
                    if (action.Detail?.Type == FilterTypes.Action)
                    {
                        var isExist = RealmManager.GetObject<ActionShortFormResponse>(FindingsActionNetworkModel.GetOfflineActionToFindings(action.Detail.Id.ToString()));
                        if (isExist != null)
                        {
                            RealmManager.DeleteObject<ActionShortFormResponse>(isExist.Tag);
                        }
                        else
                        {
                            var isExists = ViewModel.DetailResponse.AssociatedActions.ToList().FindAll(x => x.Detail.Id == action?.Detail?.Id);
                            if (isExists.Count > 0)
                            {
                                RealmManager.Update(() => action.IsRemoved = true);
                            }
                        }
                    }
                }
                else
                {
                    // The row must be a valid index into AuditReferences, which holds both
                    // attachment and system-reference entries.
                    var referene = ViewModel.AuditReferences[row];
                    if (referene is AuditDetailAttachments)
                    {
                        var _removeReference = referene as AuditDetailAttachments;
                        if (!_removeReference.IsOffline)
                            RealmManager.Update(() => _removeReference.IsRemoved = true);
                        // A "Text / Link" reference is matched by Id against TextReferences and a
                        // "File" reference against DocumentAttachment. A hit flags the item
                        // removed even when it is marked offline.
                        if (_removeReference.Type == "Text / Link")
                        {
                            var isExist = ViewModel.DetailResponse.TextReferences.ToList().FindAll(x => x.Id == _removeReference.Id);
                            if (isExist.Count > 0)
                            {
                                RealmManager.Update(() => _removeReference.IsRemoved = true);
                            }
                        }
                        else if (_removeReference.Type == "File")
                        {
                            var isExists = ViewModel.DetailResponse.DocumentAttachment.ToList().FindAll(x => x.Id == _removeReference.Id);
                            if (isExists.Count > 0)
                            {
                                RealmManager.Update(() => _removeReference.IsRemoved = true);
                            }
                        }

                    }
                    else if (referene is AuditSystemReferences)
                    {
                        var _removeReference = referene as AuditSystemReferences;
                        if (!_removeReference.IsOffline)
                            RealmManager.Update(() => _removeReference.IsRemoved = true);
                        // A "System Record" is matched by Detail.Id against SystemReferences
                        // rather than by its own Id.
                        if (_removeReference.Type == "System Record")
                        {
                            var isExist = ViewModel.DetailResponse.SystemReferences.ToList().FindAll(x => x.Detail.Id == _removeReference.Detail.Id);
                            if (isExist.Count > 0)
                            {
                                RealmManager.Update(() => _removeReference.IsRemoved = true);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {

            }

        }
        /// <summary>
        /// Dispatches a list-row event by its BottomItem kind. The group and child positions
        /// identify the cell, and value carries a case-specific payload such as a photo or
        /// selected-value index. Every branch ends by recomputing the button states.
        /// </summary>
        protected virtual void InternalSelectedItem(BottomItem item, int groupPosition, int childPosition, object value)
        {
            switch (item)
            {
                // Remembers the cell that speech-to-text should fill and flips isRecording.
                // Recording starts only when the flag becomes true, and a failure to start resets
                // it to false.
                case BottomItem.STT:
                    ViewModel.selectedIndexPath = new CIndexPath(groupPosition, childPosition);
                    isRecording = !isRecording;
                    if (isRecording)
                    {
                        try
                        {

                            isRecording = true;
                            // Starts the microphone activity with request code 10, which the
                            // activity result handling uses to route the recognised text back to
                            // selectedIndexPath.
                            StartMicRecordingActivity(10);
                            NewAudit.ClearFocus();
                        }
                        catch (Exception)
                        {
                            isRecording = false;
                        }
                    }
                    break;
                case BottomItem.SelectedItem:
                    ShowChecklistViewController(groupPosition, childPosition);
                    break;
                // The text is saved against the cell position, not a captured model object, so the
                // position must still be valid when this runs.
                case BottomItem.ItemTextChanged:
                    SaveTextChanged(new CIndexPath(groupPosition, childPosition), value);
                    break;
                // value is the index of the selected value to delete. The list is refreshed both
                // at once and again in the view model's completion, so the row disappears
                // immediately and the final state is shown after the delete finishes.
                case BottomItem.RemoveItem:
                    ViewModel.DeleteSelectedValue(new CIndexPath(groupPosition, childPosition), (int)value, delegate ()
                    {
                        this.RunOnUiThread(() =>
                        {
                            listAdapter.NotifyDataSetChanged();
                        });
                    });
                    RunOnUiThread(() =>
                    {
                        listAdapter.NotifyDataSetChanged();
                    });

                    (ViewModel as ActionFindingsCreateViewModel)?.UpdateMobileUpdateDateTime();
                    break;
                // This call runs on the calling thread without RunOnUiThread, so it assumes the
                // event arrives on the UI thread.
                case BottomItem.RemoveChecklistItem:
                    ViewModel.RemoveCheckList(new CIndexPath(groupPosition, childPosition));
                    listAdapter.NotifyDataSetChanged();
                    (ViewModel as ActionFindingsCreateViewModel)?.UpdateMobileUpdateDateTime();

                    break;
                // value is the index into MediaAttachments. The extras are read back by
                // Edited_img_to_save, where NewImage=false selects the replace-in-place path using
                // Position, groupPosition and childPosition.
                case BottomItem.EditImage:

                    AuditDetailAttachments imgAttachment = ViewModel.DetailResponse.MediaAttachments.ToList().ElementAt((int)value);
                    var editImage = new Intent(this, typeof(CameraEdit));
                    editImage.PutExtra("imagePath", imgAttachment.Url);
                    editImage.PutExtra("NewImage", false);
                    editImage.PutExtra("IsExpandable", true);

                    editImage.PutExtra("CamaraPicked", false);
                    editImage.PutExtra("Position", (int)value);
                    editImage.PutExtra("groupPosition", groupPosition);
                    editImage.PutExtra("childPosition", childPosition);
                    NewAudit.ClearFocus();
                    StartActivity(editImage);



                    break;
                // After confirmation, the photo is removed through RemovePhotos. When online and
                // successful, the record's last-update details are fetched before the list is
                // refreshed.
                case BottomItem.RemoveImage:
                    CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Confirm.Localised(), DisplayStrings.Common.FileDelete.Localised(), delegate ()
                    {
                        try
                        {
                            // Offline removals stamp the mobile update time here, because
                            // RemovePhotos will not upload anything.
                            if (!CrossConnectivity.Current.IsConnected)
                            {
                                (ViewModel as ActionFindingsCreateViewModel)?.UpdateMobileUpdateDateTime();
                            }
                            ShowLoading();

                            RemovePhotos(new CIndexPath(groupPosition, childPosition), (int)value, CrossConnectivity.Current.IsConnected, (bool success, string message) =>
                            {
                                // The non-short-circuiting & evaluates both operands, so the
                                // connection is checked again at callback time as well as the
                                // success flag.
                                if (CrossConnectivity.Current.IsConnected & success)
                                {
                                    ViewModel.GetRecordLastUpdateDetails(ViewModel.RecordId(), null, (bool isSuccess, List<string> errorList, List<ErrorsModel> errorModel) =>
                                    {
                                        HideLoading();
                                        // A null errorList with isSuccess false is treated as a
                                        // connection failure. A no-content error means the record
                                        // no longer exists, so the user is sent back to the audit
                                        // list after acknowledging.
                                        if (errorList == null)
                                        {
                                            if (isSuccess)
                                            {
                                                this.RunOnUiThread(() =>
                                                {
                                                    listAdapter.NotifyDataSetChanged();
                                                });
                                            }
                                            else
                                            {
                                                CommonFunctionality.alertDialogWithOkButtonShow(this, "", DisplayStrings.Common.ServerConnectionError.Localised());
                                            }
                                        }
                                        else
                                        {
                                            if (errorModel != null && errorModel.IsNoContentError())
                                            {
                                                BaseActivity.BaseActivity.ShowResponseWithoutTitle(this, errorList, true, () =>
                                                {
                                                    NavigateToAuditListPageOnSubmit();
                                                });
                                            }
                                            else
                                            {
                                                BaseActivity.BaseActivity.ShowResponseErrorWithTitleAndOkButton(this, errorList);
                                            }
                                        }
                                    });
                                }
                                else
                                {
                                    // This path covers offline removal and failed upload. Loading
                                    // is hidden and the list is redrawn from the locally flagged
                                    // data.
                                    HideLoading();
                                    this.RunOnUiThread(() =>
                                    {
                                        listAdapter.NotifyDataSetChanged();
                                    });
                                }
                            });
                        }
                        catch (Exception)
                        {
                            HideLoading();

                        }

                    }, null, true);
                    break;

                default:
                    RunOnUiThread(() =>
                    {
                        listAdapter.NotifyDataSetChanged();
                    });

                    (ViewModel as ActionFindingsCreateViewModel)?.UpdateMobileUpdateDateTime();
                    break;
            }
            UpdateButtonStates();
        }
        #endregion
        #region Remove Refernce and Attachment

        /// <summary>
        /// Flags the photo at photoIndex in MediaAttachments as removed, unless it was only stored
        /// offline, and marks the form modified. When inOnline is true and the form is a Finding,
        /// Action or Audit, completion is handed to UpdateReferenceOnly. Otherwise completion
        /// receives (false, null) at once.
        /// </summary>
        public void RemovePhotos(CIndexPath indexPath, int photoIndex, bool inOnline, Action<bool, string> completion)
        {

            // ElementAt throws if photoIndex is outside MediaAttachments. The caller in
            // InternalSelectedItem catches that and hides loading.
            var removePhoto = ViewModel.DetailResponse.MediaAttachments.ToList().ElementAt(photoIndex);
            if (!removePhoto.IsOffline)
            {
                RealmManager.Update(() => removePhoto.IsRemoved = true);
            }
            // IsFormModified is set inside a Realm write, so the view model is expected to be a
            // managed Realm object.
            RealmManager.Update(() => ViewModel.IsFormModified = true);
            if (inOnline)
            {
                if (ViewModel.FormType == FormTypes.Finding || ViewModel.FormType == FormTypes.Actions || ViewModel.FormType == FormTypes.Audit)
                {
                    UpdateReferenceOnly(true, completion);
                    return;
                }
            }
            completion.Invoke(false, null);
        }

        /// <summary>
        /// Uploads the saved attachments for a record that already exists on the server and then
        /// reloads reciprocal references. An internalId of 0 means the view model's RecordId is
        /// used.
        /// </summary>
        public virtual void UpdateReferenceOnly(bool withPhotos, Action<bool, string> completion, int internalId = 0)
        {

            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    var recordID = internalId != 0 ? internalId : (((AuditCreateViewModel)ViewModel)).RecordId();
                    // A record id of 0, or one equal to the offline internal id, means the record
                    // has not been created on the server yet. Nothing is uploaded and completion
                    // gets (false, null).
                    if (recordID == 0 || recordID == ViewModel.DetailResponse.OfflineInternalId || !CrossConnectivity.Current.IsConnected)
                    {
                        completion?.Invoke(false, null);
                        return;
                    }
                    // Attachments are read from the app's external files directory.
                    // GetReciprocalReferences runs whether or not the upload succeeded, passing
                    // withPhotos through.
                    AuditReferenceModel.UploadSavedAttachmentsData(Application.Context.GetExternalFilesDir(null).ToString(), recordID, ViewModel, (isSuccess, refrenceErrorMessage) =>
                    {
                        GetReciprocalReferences(ViewModel.IsReciprocalEnabled(), withPhotos);
                    });
                }
                else
                {
                    (ViewModel as ActionFindingsCreateViewModel)?.UpdateMobileUpdateDateTime();
                }
            }
            catch (Exception e)
            {
                // On any exception the progress state is cleared and loading is hidden, so the
                // screen is not left blocked.
                showprogressbar = false;
                HideLoading();
            }
        }
        /// <summary>
        /// Shows the save prompt and closes the activity when the user confirms. A cancel leaves
        /// the screen open.
        /// </summary>
        void ShowUserSaveAlert()
        {
            CommonFunctionality.alertDialogShow(this, "", DisplayStrings.Common.SaveAlert.Localised(), delegate ()
            {
                this.Finish();
            }, null, true);
        }


        /// <summary>
        /// This is the virtual overload without a completion callback that RemoveReference calls.
        /// Subclasses override it to perform the reference update.
        /// </summary>
        public virtual void UpdateReferenceOnly(bool withPhotos = false, int internalId = 0)
        {
        }

        /*** Camera Edit**/
        public byte[] Displayeditedimg(Bitmap bitmap, int position, bool isEditNewImage, bool isVideo = false)
        {

            // Re-encodes the bitmap as JPEG at quality 100 and returns the bytes.
            var imageStream1 = new MemoryStream();
            bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, imageStream1);
            return imageStream1.ToArray();

        }
        /// <summary>
        /// Receives the edited image from CameraEdit. The NewImage extra chooses between opening a
        /// new image in the viewer and replacing an existing photo in place. The editor view is
        /// popped in both cases, even when stream is null and nothing is saved.
        /// </summary>
        public void Edited_img_to_save(Stream stream, Intent intent, CameraEdit cameraEdit)
        {

            bool isNewImage = intent.GetBooleanExtra("NewImage", false);

            // For a new image, the decoded bytes become a one-item media list whose Url is the
            // original path, and the viewer opens at index 0 for the current record.
            if (isNewImage)
            {
                if (stream != null)
                {
                    var bytes = Displayeditedimg(BitmapFactory.DecodeStream(stream), intent.GetIntExtra("Position", 0), isNewImage, false);
                    var media = GalleryViewModel.GetImageListFromByteArray(bytes, false);
                    media.First().Url = intent.GetStringExtra("imagePath");
                    DisplayImageViewer(media, 0, ViewModel.RecordId());

                }

            }
            else
            {
                // For an edited existing photo, Position, groupPosition and childPosition (set by
                // the EditImage case) locate the photo. UpdatePhotos replaces it and refreshes the
                // list in its callback.
                if (stream != null)
                {
                    var bytes = Displayeditedimg(BitmapFactory.DecodeStream(stream), intent.GetIntExtra("Position", 0), isNewImage, false);
                    AuditDetailAttachments media = GalleryViewModel.GetImageListFromByteArray(bytes, false).First();
                    media.Url = intent.GetStringExtra("imagePath");
                    ViewModel.UpdatePhotos(new CIndexPath(intent.GetIntExtra("groupPosition", 0), intent.GetIntExtra("childPosition", 0)), intent.GetIntExtra("Position", 0), media, () =>
                    {
                        listAdapter.NotifyDataSetChanged();
                    });
                    (ViewModel as ActionFindingsCreateViewModel)?.UpdateMobileUpdateDateTime();
                }
            }

            cameraEdit.PopView();

        }

        #endregion

        #region Records Create, Update and Submit

        /// <summary>
        /// Begins the CREATE operation.
        /// </summary>
        public void CreateRecord()
        {
            // Loading is shown for the create call and hidden first in its callback. It is shown
            // again only if attachments must be uploaded.
            ShowLoading();
            ViewModel.CreateNewRecord((object response, List<ErrorsModel> errorList) =>
            {
                HideLoading();
                // On success the server's InternalId is read according to which response type came
                // back. Findings and Actions also record their last-update date.
                if (errorList == null && response != null)
                {
                    int RecordId = 0;
                    try
                    {
                        if (response is FindingsDetailResponse)
                        {
                            var result = response as FindingsDetailResponse;
                            RecordId = result.Entity.InternalId.GetValueOrDefault();
                            ViewModel.UpdateFindingsLastUpdateDate(RecordId.ToString(), (isuccess) =>
                            {
                            });
                        }
                        else if (response is ActionsDetailResponse)
                        {
                            var result = response as ActionsDetailResponse;
                            RecordId = result.Entity.InternalId.GetValueOrDefault();
                            ViewModel.UpdateActionLastUpdateDate(RecordId.ToString(), (isuccess) =>
                            {
                            });
                        }
                        else if (response is AuditDetailFormResponse)
                        {
                            var result = response as AuditDetailFormResponse;
                            RecordId = result.Entity.InternalId.GetValueOrDefault();
                        }
                    }
                    catch (Exception e)
                    {
                    }

                    // The form counts as saved once the server accepted it, even before
                    // attachments are uploaded.
                    ViewModel.IsFormModified = false;

                    // A non-zero id means the record now exists on the server, so saved
                    // attachments can be uploaded against it. A zero id falls through to showing
                    // the response's message.
                    if (RecordId != 0)
                    {
                        ShowLoading();
                        AuditReferenceModel.UploadSavedAttachmentsData(Application.Context.GetExternalFilesDir(null).ToString(), RecordId, ViewModel, (isSuccess, refrenceErrorMessage) =>
                        {
                            // The offline copy of the form is removed from the downloaded lists
                            // whether or not the upload succeeded. The server record replaces it.
                            RemoveOfflineCreateFormFromDownloadList(ViewModel.DetailResponse.OfflineInternalId.ToString());
                            if (!isSuccess)
                            {
                                HideLoading();
                                CommonFunctionality.alertDialogShow(this, null, refrenceErrorMessage);
                            }
                            else
                            {

                                // On success the view model switches to the server entity and its
                                // form type, so later saves act on the created record rather than
                                // the offline draft.
                                if (response is FindingsDetailResponse)
                                {
                                    ViewModel.UpdateFindingsLastUpdateDate(RecordId.ToString(), (isuccess) =>
                                    {
                                    });
                                    var result = response as FindingsDetailResponse;
                                    ViewModel.DetailResponse = result.Entity;
                                    ViewModel.FormType = FormTypes.Finding;
                                }
                                else if (response is ActionsDetailResponse)
                                {
                                    ViewModel.UpdateActionLastUpdateDate(RecordId.ToString(), (isuccess) =>
                                    {
                                    });
                                    var result = response as ActionsDetailResponse;
                                    ViewModel.DetailResponse = result.Entity;
                                    ViewModel.FormType = FormTypes.Actions;
                                }
                                else if (response is AuditDetailFormResponse)
                                {
                                    var result = response as AuditDetailFormResponse;
                                    ViewModel.DetailResponse = result.Entity;
                                    ViewModel.FormType = FormTypes.Audit;
                                }


                                // After reciprocal references load, the subtype key is cleared and
                                // the model is rebuilt. Result Ok is set so the calling screen
                                // knows a record was created.
                                ViewModel.GetReciprocalReferences(ViewModel.IsReciprocalEnabled(), true, (List<ErrorsModel> referenceErrorList) =>
                                {
                                    ViewModel.RecordSubTypeKey = "";
                                    HideLoading();
                                    ViewModel.SetupModel();
                                    UpdateButtonStates();
                                    updatestatustitle();
                                    SetProgress();
                                    listAdapter.NotifyDataSetChanged();
                                    Intent returnIntent = new Intent();
                                    this.SetResult(Android.App.Result.Ok, returnIntent);



                                });
                            }
                        });

                    }
                    else
                    {
                        HideLoading();
                        // ErrorMessage stays empty when the response type is none of the three
                        // handled ones, and then no alert is shown.
                        string ErrorMessage = "";
                        try
                        {
                            if (response is FindingsDetailResponse)
                            {
                                var result = response as FindingsDetailResponse;
                                ErrorMessage = result.Message;
                            }
                            else if (response is ActionsDetailResponse)
                            {
                                var result = response as ActionsDetailResponse;
                                ErrorMessage = result.Message;
                            }
                            else if (response is AuditDetailFormResponse)
                            {
                                var result = response as AuditDetailFormResponse;
                                ErrorMessage = result.Message;
                            }
                        }
                        catch (Exception e)
                        {

                        }
                        if (!string.IsNullOrEmpty(ErrorMessage))
                        {
                            RunOnUiThread(() =>
                            {
                                CommonFunctionality.alertDialogShow(this, DisplayStrings.Common.Error.Localised(), ErrorMessage);
                            });

                        }
                    }
                }
                else
                {
                    // A non-null errorList is shown as a list of server errors. Otherwise the
                    // failure is treated as a connection error.
                    if (errorList != null)
                    {
                        RunOnUiThread(() =>
                        {
                            BaseActivity.BaseActivity.ShowResponseWithoutTitle(this, errorList);
                        });
                    }
                    else
                    {
                        RunOnUiThread(() =>
                        {
                            CommonFunctionality.alertDialogShow(this, null, DisplayStrings.Common.ServerConnectionError.Localised());
                        });
                    }
                }
            });
        }

        /// <summary>
        /// Deletes the offline draft with the given id from both the findings and actions
        /// downloaded lists, along with its stored create response. An id found in neither list
        /// leaves Realm unchanged.
        /// </summary>
        public static void RemoveOfflineCreateFormFromDownloadList(string offlineId)
        {
            var findingDownloadedList = RealmManager.GetObject<FindingsListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.FindingsDownloadedList));
            if (findingDownloadedList != null)
            {
                // Ids are compared as strings, so the caller passes OfflineInternalId.ToString().
                var alreadyExist = findingDownloadedList.rows.ToList().Find(x => x.Id == offlineId);
                if (alreadyExist != null)
                {
                    RealmManager.Update(() => findingDownloadedList.rows.Remove(alreadyExist));
                    RealmManager.DeleteObject<FindingCreateResponse>(SharedAppManager.Instance.GetDatabaseTag(offlineId));
                }
            }

            var actionDownloadedList = RealmManager.GetObject<ActionsListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.ActionsDownloadedList));
            if (actionDownloadedList != null)
            {
                var actionExist = actionDownloadedList.rows.ToList().Find(x => x.Id == offlineId);
                if (actionExist != null)
                {
                    RealmManager.Update(() => actionDownloadedList.rows.Remove(actionExist));
                    RealmManager.DeleteObject<ActionCreateResponse>(SharedAppManager.Instance.GetDatabaseTag(offlineId));
                }
            }
        }
        /// <summary>
        /// Returns true for Request, Observation and Incident forms and false for every other form
        /// type.
        /// </summary>
        private bool IsCreateForms()
        {
            return ViewModel.FormType == FormTypes.Request || ViewModel.FormType == FormTypes.Observation || ViewModel.FormType == FormTypes.Incident;
        }

        /// <summary>
        /// Updates an existing record. It requires a connection, uploads saved attachments, and
        /// then asks the user to confirm before saving.
        /// </summary>
        void UpdateEntropyRecord ()
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                CommonFunctionality.alertDialogShow(this, null, DisplayStrings.Common.NoInternetConnection.Localised());
                return;
            }
            ShowLoading();

            // The attachment upload uses the view model's current RecordId, so the record must
            // already exist on the server.
            AuditReferenceModel.UploadSavedAttachmentsData(Application.Context.GetExternalFilesDir(null).ToString(), ViewModel.RecordId(), ViewModel, (isSuccess, refrenceErrorMessage) =>
            {
                // A failed upload shows its message but still continues to the save confirmation.
                if (!isSuccess)
                {
                    CommonFunctionality.alertDialogShow(this, null, refrenceErrorMessage);
                }
                CommonFunctionality.alertDialogShowWithYesNo(this, DisplayStrings.Common.Confirm.Localised(), DisplayStrings.OfflineSync.SaveConfirmation.Localised(), DisplayStrings.Common.Ok.Localised(), DisplayStrings.Common.Cancel.Localised(),
                    (bool res) =>
                    {
                        // Confirming hands off to CallSaveRecord with loading still shown.
                        // Cancelling clears IsUpdateFromChangeStatus and hides loading.
                        if (res)
                        {
                            CallSaveRecord();
                        }
                        else
                        {
                            IsUpdateFromChangeStatus = false;
                            HideLoading();
                        }
                    });


            });
        }
        #endregion
    }
}
