/*
 * Fetches, saves and refreshes finding records over HTTP and merges the results into the local
 * Realm store. Each public entry point checks connectivity first. It then runs several blocking
 * API calls in parallel through Task.Run and waits for them with Task.WhenAll. Finally it either
 * reports server errors or writes the detail response, its text, system, file and media
 * references, its associated actions and its last-updated stamps into the stored Form. Action
 * short forms saved locally per user and finding id are uploaded during saving, and each one's
 * local record is deleted once the server accepts it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AlteRix.Services;
using Plugin.Connectivity;
using Realms;

namespace AlteRix
{
    /// <summary>
    /// Apart from the empty constructor, every member is static and the class holds no fields.
    /// Shared state comes from SharedAppManager.Instance (token, licence id, user name, base URL,
    /// database tags) and from the Realm store reached through RealmManager.
    /// </summary>
    public class FindingNetworkModel
    {
        public FindingNetworkModel()
        {
        }

        #region Call Findings Detail

        /// <summary>
        /// Declared async void, so callers cannot await it and learn the outcome only through
        /// completion(success, messages, errors). Five requests run at once: detail, non-media
        /// references, media references, last-updated and the action list. The detail response is
        /// then checked for errors, and the other results are merged into its Entity before the
        /// whole response is stored. If the method reaches the end, responseDetailModel is
        /// non-null, so success is reported as true.
        /// </summary>
        public static async void GetFindingsDetail(string findingsId, ProgressChangedHandler handler, Action<bool, List<string>, List<ErrorsModel>> completion)
        {
            // Each local is assigned by exactly one of the parallel tasks below and read only
            // after Task.WhenAll, so a local stays null when its call failed or returned nothing.
            FindingsDetailResponse tempResp = null;
            AuditReferenceResponse findingReferences = null;
            AuditReferenceResponse findingMediaReferences = null;
            RecordLastUpdatedModel recordLastUpdatedModel = null;
            ActionsListResponse actionListResponse = null;

            bool isInDraftOrScheduledState = true;

            // Returns before any request is made, giving one localised offline message and no
            // error models.
            if (!CrossConnectivity.Current.IsConnected)
            {
                completion?.Invoke(false, new List<string>() { DisplayStrings.Common.Offline.Localised() }, null);
                return;
            }

            // Task.Run starts every task as the list is built, so all five requests are in flight
            // before the await at the end of the list.
            List<Task> allTasks = new List<Task>
            {
                Task.Run(() => { tempResp = CallFindingsDetailApi(findingsId, handler, isInDraftOrScheduledState); }),
                Task.Run(() => {
                        // Thread.Sleep blocks this pool thread for 100 milliseconds, so the four
                        // secondary requests start about 100 ms after the detail request.
                        int someNumber = 100;
                        System.Threading.Thread.Sleep(someNumber);
                        { findingReferences = CommonNetworkModel.CallGetResourceAPI(findingsId, false, false); }
                    }),
                Task.Run(() => {
                        int someNumber = 100;
                        System.Threading.Thread.Sleep(someNumber);
                        { findingMediaReferences = CommonNetworkModel.CallGetResourceAPI(findingsId, true, false); }
                    }),
                Task.Run(() => {
                        int someNumber = 100;
                        System.Threading.Thread.Sleep(someNumber);
                        { recordLastUpdatedModel = CommonNetworkModel.CallRecordLastUpdateAPI(findingsId); }
                    }),
                Task.Run(() => {
                        int someNumber = 100;
                        System.Threading.Thread.Sleep(someNumber);
                        { actionListResponse = CallRecordActionPopupAPI(findingsId, null); }
                    })
            };

            // Continues only when all five calls have finished; the secondary results are not
            // inspected until the detail response has been checked.
            await Task.WhenAll(allTasks);


            // CallFindingsDetailApi returns null both for an empty reply and for any exception it
            // caught, so both cases produce the generic server-connection message.
            if (tempResp == null)
            {
                //Nothing is returned from the server
                completion?.Invoke(false, new List<string>() { DisplayStrings.Common.ServerConnectionError.Localised() }, null);
                return;
            }
            else if (tempResp.Errors.Count > 0)
            {
                // Passes the server's messages for display together with the full error models.
                completion?.Invoke(false, tempResp.Errors.Select(item => item.Message).ToList(), tempResp.Errors.ToList());
                return;
            }

            var responseDetailModel = tempResp;

            // The reference results are stored and merged only when the non-media references call
            // returned something. AddMediaReferencesToDetailResponse returns early by itself for a
            // null or error-carrying media response.
            if (findingReferences != null)
            {
                RealmManager.Add(findingReferences);
                RealmManager.Add(findingMediaReferences);
                FindingNetworkModel.AddReferencesToDetailResponse(responseDetailModel.Entity, findingReferences);
                FindingNetworkModel.AddMediaReferencesToDetailResponse(responseDetailModel.Entity, findingMediaReferences);
            }

            // An action list with zero rows leaves the finding's AssociatedActions untouched. One
            // or more rows replaces them completely.
            if (actionListResponse != null && actionListResponse.rows.Count > 0)
            {
                AddActionRecordsToFinding(responseDetailModel.Entity, actionListResponse);
            }

            if (responseDetailModel != null)
            {
                // The reference and action merges above change Entity before this Add, so the
                // stored copy already contains them.
                RealmManager.Add(responseDetailModel);

                // The last-updated helpers look the finding up in Realm by InternalId. They must
                // therefore run after the Add above, or they would find nothing to stamp.
                if (recordLastUpdatedModel != null)
                {
                    AddRecordLastupdateToFindings(findingsId, recordLastUpdatedModel);
                    AddRecordLastDownloaded(findingsId, recordLastUpdatedModel);
                }
            }                
                completion?.Invoke(responseDetailModel != null, null, null);
        }

        /// <summary>
        /// Removes every locally stored action short form of the current user whose FindingsId
        /// equals the form's InternalId as text. A null form does nothing. Each record is deleted
        /// by its Tag.
        /// </summary>
        public static void DeleteOfflineFindingActions(Form detailResponse)
        {
            if (detailResponse != null)
            {

                // The query matches on both user name and finding id, so another user's pending
                // actions for the same finding are kept.
                var createOfflineFindingActions = RealmManager.GetList<ActionShortFormResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName
                && x.FindingsId == detailResponse?.InternalId.ToString());

                if (createOfflineFindingActions != null)
                {
                    if (createOfflineFindingActions.Count() > 0)
                    {
                        foreach (var tempRecord in createOfflineFindingActions)
                        {
                            RealmManager.DeleteObject<ActionShortFormResponse>(tempRecord.Tag);
                        }
                    }
                }
            }
        }

        #endregion

        #region Call Findings Detail Network Request

        /// <summary>
        /// Blocking GET of one finding's detail, addressed by record id and user name through
        /// AppAPI.FindingDetailUrl. The isInDraftDtate argument is not read here. Any exception,
        /// including a null auditId failing at ToString, is caught, and the method returns null.
        /// </summary>
        static FindingsDetailResponse CallFindingsDetailApi(string auditId, ProgressChangedHandler handler, bool isInDraftDtate)
        {
            try
            {
                var recordId = auditId.ToString();
                var method = eHttpMethod.GET;
                // Every request in this class sends the same three headers, built again per call
                // from SharedAppManager.Instance, so a refreshed access token is picked up on the
                // next request.
                var headers = new Dictionary<string, string>
                {
                    {"Authorization", SharedAppManager.Instance.AccessToken },
                    {"CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId },
                    {"Platform", "Mobile" }
                };

                var responseDetailModel = RequestHelper.GetResponse<FindingsDetailResponse>(new RequestParams()
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.FindingDetailUrl, recordId, SharedAppManager.Instance.UserName),
                    AdditionalHeaders = headers,
                    Method = method,
                    ContentType = eContentType.JSON,
                }, false, handler);

                // Only a response with an Entity is stamped. An error-only response keeps its
                // default Tag and Username and is returned so its Errors can be reported.
                if (responseDetailModel != null && responseDetailModel.Entity != null)
                {
                    // The Tag is the key under which the rest of the class finds the stored
                    // finding through GetDatabaseTag(id). GetValueOrDefault turns a missing
                    // InternalId into 0.
                    responseDetailModel.Tag = SharedAppManager.Instance.GetDatabaseTag(responseDetailModel.Entity.InternalId.GetValueOrDefault());
                    responseDetailModel.Username = SharedAppManager.Instance.UserName;
                }

                return responseDetailModel;
            }
            catch (Exception)
            {
                //do nothing
            }
            return null;
        }

        #endregion

        #region Find Detail Response

        /// <summary>
        ///     This function is used to process Actions response and save it into the realm databse.
        /// </summary>
        public static void AddActionRecordsToFinding(Form detailResponse, ActionsListResponse actionsListResponse)
        {
            // First clear the realm previous entities
            try
            {
                // Clearing first makes the incoming rows the complete set of associated actions,
                // not an addition to the previous ones.
                detailResponse?.AssociatedActions?.Clear();
            }
            catch (Exception)
            {
                // A Realm-managed Form rejects list changes outside a write transaction, so the
                // same clear is retried through RealmManager.Update. An unmanaged Form succeeds on
                // the direct path.
                RealmManager.Update(() =>
                    {
                        detailResponse?.AssociatedActions?.Clear();
                    });
            }            

            // Save the records to the realm database
            foreach (var action in actionsListResponse.rows)
            {
                // Each action row is converted into the reference type that AssociatedActions
                // holds. Rows are added in server order.
                var associatedAction = ActionsListModel.ConvertActionListModelToSystemReferences(action);
                try
                {
                    // The add uses the same direct-then-Update fallback as the clear, decided
                    // separately for each row.
                    detailResponse.AssociatedActions.Add(associatedAction);
                }
                catch (Exception)
                {
                    RealmManager.Update(() =>
                     {
                         detailResponse.AssociatedActions.Add(associatedAction);
                     });
                }
            }
        }

        /// <summary>
        /// This function is used to delete the short formes from realm database which are downloded in offline way.
        /// </summary>
        public static void DeleteDownloadedActionShortforms(Form detailResponse)
        {
            // With a null form there are no associated actions to walk.
            if (detailResponse == null)
            {
                return;
            }
            // For each associated action, the action's Detail.Id becomes the key of a locally
            // stored short form, which is deleted if present.
            foreach (AuditSystemReferences action in detailResponse?.AssociatedActions)
            {
                // The empty catch is per item, so an action whose Detail is null, or whose lookup
                // throws, is skipped and the loop continues.
                try
                {
                    var actionRecordId = action.Detail.Id.ToString();
                    if (!String.IsNullOrEmpty(actionRecordId))
                    {
                        // The record is looked up first so that DeleteObject runs only for tags
                        // that actually exist in the store.
                        var actionRecord = RealmManager.GetObject<ActionShortFormResponse>(SharedAppManager.Instance.GetDatabaseTag(actionRecordId));
                        if (actionRecord != null)
                        {
                            RealmManager.DeleteObject<ActionShortFormResponse>(SharedAppManager.Instance.GetDatabaseTag(actionRecordId));
                        }
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Merges non-media references into three lists chosen by ReferenceType. URL and Text go to
        /// TextReferences, matched by ID. System Record goes to SystemReferences, and File goes to
        /// DocumentAttachment, both matched by Detail.Id. Any other type is ignored. A match gets
        /// its Detail replaced, and a reference without a match is appended. Nothing is cleared
        /// here, so entries missing from the response stay. RefreshReferencesAPI clears the lists
        /// first when it wants a full replace.
        /// </summary>
        public static void AddReferencesToDetailResponse(Form detailResponse, AuditReferenceResponse referenceResponse)
        {
            // A null response or one with errors leaves the form unchanged, including its
            // FileSizeLimitInBytes.
            if (referenceResponse == null || (referenceResponse != null && referenceResponse.Errors.Count > 0))
            {
                return;
            }
            if (detailResponse != null)
            {
                try
                {
                    // The file size limit falls back to 0 when the response has no
                    // RecordReferenceModel. A failure while writing it is ignored so that the
                    // reference merge still runs.
                    RealmManager.Update(() =>
                    {
                        detailResponse.FileSizeLimitInBytes = referenceResponse?.RecordReferenceModel?.FileSizeLimitInBytes ?? 0;
                    });
                }
                catch (Exception)
                {

                }
                // The loop runs only when the model's Count is positive, and it iterates the
                // model's RecordReferences collection.
                if (referenceResponse.RecordReferenceModel != null && referenceResponse.RecordReferenceModel.Count > 0)
                {
                    foreach (AuditReferencesResponseModel reference in referenceResponse.RecordReferenceModel.RecordReferences)
                    {

                        if (reference.ReferenceType == "URL" || reference.ReferenceType == "Text")
                        {
                            // ToList copies the stored list so that List.Find can be used; Find
                            // returns null when nothing matches. For example, reference Id 42 with
                            // an existing text entry whose ID is 42 only swaps that entry's
                            // Detail, and its Title and Url keep their old values.
                            var textExistReference = detailResponse.TextReferences.ToList().Find(x => x.ID == reference.Id);
                            if (textExistReference != null)
                            {
                                textExistReference.Detail = reference;
                                continue;
                            }
                            // A new text or link entry copies Title, Url and Id from the
                            // reference, and its Type is fixed to "Text / Link".
                            AuditDetailAttachments textRefrence = new AuditDetailAttachments
                            {
                                Type = "Text / Link",
                                Detail = reference,
                                Title = reference.Title,
                                Url = reference.Url,
                                ID = reference.Id,
                            };
                            try
                            {
                                detailResponse.TextReferences.Add(textRefrence);
                            }
                            catch (Exception)
                            {
                                RealmManager.Update(() =>
                                {
                                    detailResponse.TextReferences.Add(textRefrence);
                                });
                            }
                        }
                        else if (reference.ReferenceType == "System Record")
                        {
                            // The null-conditionals let entries without a Detail simply fail to
                            // match instead of throwing.
                            var systemExistReference = detailResponse.SystemReferences.ToList().Find(x => x?.Detail?.Id == reference.Id);
                            if (systemExistReference != null)
                            {
                                systemExistReference.Detail = reference;
                                continue;
                            }
                            // A new system entry carries only the fixed RecordType and the
                            // reference as its Detail.
                            AuditSystemReferences systemReferences = new AuditSystemReferences
                            {
                                RecordType = "System Record",
                                Detail = reference,
                            };
                            try
                            {
                                detailResponse.SystemReferences.Add(systemReferences);
                            }
                            catch (Exception)
                            {
                                RealmManager.Update(() =>
                                {
                                    detailResponse.SystemReferences.Add(systemReferences);
                                });
                            }
                        }
                        else if (reference.ReferenceType == "File")
                        {
                            // File entries are matched through Detail.Id, because new file entries
                            // below never set ID.
                            var fileExistReference = detailResponse.DocumentAttachment.ToList().Find(x => x?.Detail?.Id == reference.Id);
                            if (fileExistReference != null)
                            {
                                fileExistReference.Detail = reference;
                                continue;
                            }
                            // File entries copy the file name and size, title and URL from the
                            // reference.
                            AuditDetailAttachments auditDocAttachments = new AuditDetailAttachments
                            {
                                Type = "File",
                                Detail = reference,
                                FileName = reference.FileName,
                                FileSize = reference.FileSize,
                                Title = reference.Title,
                                Url = reference.Url
                            };
                            try
                            {
                                detailResponse.DocumentAttachment.Add(auditDocAttachments);
                            }
                            catch (Exception)
                            {
                                RealmManager.Update(() =>
                                {
                                    detailResponse.DocumentAttachment.Add(auditDocAttachments);
                                });
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces MediaAttachments entirely whenever the response holds at least one reference.
        /// An empty or failed response leaves the existing media in place. Each reference becomes a
        /// File entry whose FileName is taken from the last segment of its URL path.
        /// </summary>
        public static void AddMediaReferencesToDetailResponse(Form detailResponse, AuditReferenceResponse referenceResponse)
        {
            if (referenceResponse == null || (referenceResponse != null && referenceResponse.Errors.Count > 0))
            {
                return;
            }
            if (detailResponse != null)
            {
                if (referenceResponse.RecordReferenceModel != null && referenceResponse.RecordReferenceModel.Count > 0)
                {
                    try
                    {
                        // The clear happens only after the non-empty check, so a response with no
                        // media never wipes media that is already stored.
                        detailResponse.MediaAttachments.Clear();
                    }
                    catch (Exception)
                    {
                        RealmManager.Update(() =>
                        {
                            detailResponse.MediaAttachments.Clear();
                        });
                    }
                    foreach (AuditReferencesResponseModel reference in referenceResponse.RecordReferenceModel.RecordReferences)
                    {
                        AuditDetailAttachments mediaRefrence = new AuditDetailAttachments
                        {
                            Type = "File",
                            Detail = reference
                        };
                        // A media entry with a null or empty Url keeps no FileName but is still
                        // added.
                        if (!string.IsNullOrEmpty(reference.Url))
                        {
                            // AbsolutePath leaves out the query and fragment. For example, a URL
                            // whose path is /media/photo1.jpg followed by a query string gives the
                            // FileName photo1.jpg.
                            var fileName = Path.GetFileName(new Uri(reference.Url).AbsolutePath);
                            mediaRefrence.FileName = fileName;
                        }
                        mediaRefrence.Title = reference.Title;
                        mediaRefrence.Url = reference.Url;
                        // ThumbnailUrl is copied as received and may be null.
                        mediaRefrence.ThumbnailUrl = reference.ThumbnailURL;
                        try
                        {
                            detailResponse.MediaAttachments.Add(mediaRefrence);
                        }
                        catch (Exception)
                        {
                            RealmManager.Update(() =>
                            {
                                detailResponse.MediaAttachments.Add(mediaRefrence);
                            });
                        }
                    }
                }
            }
        }

        #endregion

        #region Find Actions 

        /// <summary>
        ///     This function process Actions network API Request
        /// </summary>
        /// <param name="recordId">Findings record Id</param>
        /// <param name="handler">Process handler</param>
        /// <returns>The actions list response, or null if the call failed</returns>
        public static ActionsListResponse CallRecordActionPopupAPI(string recordId, ProgressChangedHandler handler = null)
        {
            // Any exception during the request, including a null recordId at ToString, ends in the
            // null return below.
            try
            {
                var findingsID = recordId.ToString();
                var method = eHttpMethod.GET;
                var headers = new Dictionary<string, string>
                    {
                        {"Authorization", SharedAppManager.Instance.AccessToken },
                        {"CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId },
                        {"Platform", "Mobile" }
                    };

                // A blocking GET of the finding's action list, addressed by finding id and user
                // name through AppAPI.RecordActionPopupAPI.
                var actionModel = RequestHelper.GetResponse<ActionsListResponse>(new RequestParams()
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.RecordActionPopupAPI, findingsID, SharedAppManager.Instance.UserName),
                    AdditionalHeaders = headers,
                    Method = method,
                    ContentType = eContentType.JSON,
                }, false, handler);

                // The action list gets its own tag, the finding id with
                // Constants.ActionsToFindings appended. Storing it later therefore does not
                // overwrite the finding, which is tagged by its bare id.
                if (actionModel != null)
                {
                    actionModel.Tag = SharedAppManager.Instance.GetDatabaseTag(findingsID + Constants.ActionsToFindings);
                }
                return actionModel;
            }
            catch (Exception)
            {
            }
            return null;
        }
        /// <summary>
        ///     This function refresh actions List table 
        ///     And update the details model
        /// </summary>
        public static async Task RefreshRecordActionPopupAPI(string recordId, Action<bool> completion)
        {
            try
            {
                // Loads every stored finding detail of the current user and picks the first whose
                // InternalId equals the parsed recordId.
                var allRealmReferences = RealmManager.GetList<FindingsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName).ToList();
                var findingsDetailModel = allRealmReferences.FirstOrDefault(o => o.Entity.InternalId == int.Parse(recordId))?.Entity;
                // Reports false only when no stored finding matches; the method makes no request
                // in that case.
                if (findingsDetailModel == null)
                {
                    completion.Invoke(false);
                    return;
                }
                ActionsListResponse actionListResponse = null;
                // The blocking request runs on a pool thread while this method awaits it.
                await Task.Run(() =>
                {
                    { actionListResponse = CallRecordActionPopupAPI(recordId, null); }
                });

                // Zero returned rows leave the existing associated actions as they are.
                if (actionListResponse != null && actionListResponse.rows.Count > 0)
                {
                    AddActionRecordsToFinding(findingsDetailModel, actionListResponse);
                }
            }
            catch { }
            // Reports true whether or not the request returned rows. An exception in the try, such
            // as a non-numeric recordId failing int.Parse, is swallowed by the catch and also ends
            // here with true.
            completion.Invoke(true);
        }

        #endregion

        #region Record Last Update Model

        /// <summary>
        /// Finds the current user's stored finding with the given numeric id and writes the
        /// server's last-updated information into it. The first time, the whole model object is
        /// attached. Later calls copy PersonId, PersonName and LastUpdatedDateTime into the
        /// existing nested object. MobileUpdatedDateTime is then set to the same timestamp. Any
        /// exception, such as an unparsable recordID or a null RecordLastUpdated on the copy path,
        /// is swallowed, and the remaining updates are skipped.
        /// </summary>
        public static void AddRecordLastupdateToFindings(string recordID, RecordLastUpdatedModel recordLastUpdatedModel)
        {
            // The query is turned into a list before the try, so a store failure here is not
            // caught by the catch below.
            var allRealmReferences = RealmManager.GetList<FindingsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName).ToList();
            try
            {
                var findingsDetailModel = allRealmReferences.FirstOrDefault(o => o.Entity.InternalId == int.Parse(recordID))?.Entity;
                if (findingsDetailModel != null)
                {
                    // When DetailLastUpdated already exists, its fields are overwritten in place,
                    // so the stored object stays the same instance.
                    if (findingsDetailModel.DetailLastUpdated == null)
                    {
                        RealmManager.Update(() =>
                        {
                            findingsDetailModel.DetailLastUpdated = recordLastUpdatedModel;
                        });
                    }
                    else
                    {
                        RealmManager.Update(() =>
                        {
                            findingsDetailModel.DetailLastUpdated.RecordLastUpdated.PersonId = recordLastUpdatedModel.RecordLastUpdated.PersonId;
                            findingsDetailModel.DetailLastUpdated.RecordLastUpdated.PersonName = recordLastUpdatedModel.RecordLastUpdated.PersonName;
                            findingsDetailModel.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
                        });
                    }
                    // MobileUpdatedDateTime is set only when the nested RecordLastUpdated is
                    // present, and it mirrors the server's last-updated time.
                    if (recordLastUpdatedModel != null && recordLastUpdatedModel.RecordLastUpdated != null)
                    {
                        RealmManager.Update(() =>
                        {
                            findingsDetailModel.MobileUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
                        });
                    }
                }
            }
            catch (Exception) { }
        }

        #endregion

        #region Record Last Downloaded Model

        /// <summary>
        /// Sets the stored finding's LastDownloadedTime to the server's last-updated time. After
        /// GetFindingsDetail, LastDownloadedTime and MobileUpdatedDateTime therefore match. A null
        /// model or null RecordLastUpdated throws inside the update and is swallowed.
        /// </summary>
        public static void AddRecordLastDownloaded(string recordID, RecordLastUpdatedModel recordLastUpdatedModel)
        {
            var allRealmReferences = RealmManager.GetList<FindingsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName).ToList();
            try
            {
                var findingsDetailModel = allRealmReferences.FirstOrDefault(o => o.Entity.InternalId == int.Parse(recordID))?.Entity;
                if (findingsDetailModel != null)
                {
                    RealmManager.Update(() =>
                    {
                        findingsDetailModel.LastDownloadedTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
                    });
                }
            }
            catch (Exception) { }
        }

        #endregion

        #region Save Findings
        /// <summary>
        /// Saves the locally edited finding with a PUT and reloads its references and media in
        /// parallel. Meanwhile it uploads, one at a time, the pending action short forms stored for
        /// this finding. Next it fetches last-updated data (only if every upload succeeded) and the
        /// action list, then merges everything into the returned detail and stores it. Completion
        /// results, checked in this order: the error list when offline actions are still stored;
        /// the response plus a "Refresh TableView" entry when the server sent a Message; otherwise
        /// null and null.
        /// </summary>
        public static async Task SaveFindingsAPI(int internalID, Action<FindingsDetailResponse, List<ErrorsModel>> completion)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                completion.Invoke(null, new List<ErrorsModel>() { new ErrorsModel() { Message = DisplayStrings.Common.Offline.Localised() } });
                return;
            }
            FindingsDetailResponse obj = null;
            AuditReferenceResponse findingReferences = null;
            AuditReferenceResponse findingMediaReferences = null;
            ActionsListResponse actionListResponse = null;
            RecordLastUpdatedModel recordLastUpdatedModel = null;
            List<ErrorsModel> errorsModels = null;

            // The stored finding is read before any request so that its IsReciprocalEnabled value
            // can be passed to the references call. The same value is written back after the
            // server response replaces the stored object.
            obj = RealmManager.GetObject<FindingsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(internalID));
            bool isReciprocalEnabled = obj.Entity.IsReciprocalEnabled;
            if (!CrossConnectivity.Current.IsConnected)
            {
                // These cached lookups use the finding's tag and the same tag with "Photos"
                // appended as the keys for the non-media and media reference responses.
                findingReferences = RealmManager.GetObject<AuditReferenceResponse>(SharedAppManager.Instance.GetDatabaseTag(internalID));
                findingMediaReferences = RealmManager.GetObject<AuditReferenceResponse>(SharedAppManager.Instance.GetDatabaseTag(internalID) + "Photos");
            }
            else
            {
                // The PUT request and both reference requests start immediately, so they run at
                // the same time as the offline-action uploads below.
                List<Task> allTasks = new List<Task>
            {
                    Task.Run(() => { obj = CallFindingsSaveApi(internalID); }),
                        Task.Run(() => {
                        int someNumber = 100;
                        System.Threading.Thread.Sleep(someNumber);
                        { findingReferences = CommonNetworkModel.CallGetResourceAPI(internalID.ToString(), false, isReciprocalEnabled); }
                    }),
                Task.Run(() => {
                        int someNumber = 100;
                        System.Threading.Thread.Sleep(someNumber);
                        { findingMediaReferences = CommonNetworkModel.CallGetResourceAPI(internalID.ToString(), true, false); }
                    }),
                };

            // Lists the current user's offline action short forms that belong to this finding.
            // Each one is uploaded and awaited before the next one starts.
            var uploadActionFindings = RealmManager.GetList<ActionShortFormResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName &&
            x.FindingsId == internalID.ToString());
                if (uploadActionFindings != null)
                {
                    foreach (var existingActionFindings in uploadActionFindings)
                    {
                        // The view model is rebuilt from the stored entity. Only the first
                        // non-empty error list from any upload is kept.
                        await FindingNetworkModel.CreateActionShortForm(new PreviewViewModel(new ActionShortFormViewModel(existingActionFindings.Entity, ""), SegementedType.New), (error) =>
                        {
                            if (error != null && error.Count > 0 && errorsModels == null)
                            {
                                errorsModels = error;
                            }
                        });
                    }
                }

                // Waits for the save and reference requests, which may already have finished while
                // the uploads were running.
                await Task.WhenAll(allTasks);

                var allTasks2 = new List<Task>();
                // The last-updated data is fetched only when no upload failed, which also blocks
                // the timestamp updates further down.
                if (errorsModels == null)
                {
                    allTasks2.Add(Task.Run(() =>
                    {
                        { recordLastUpdatedModel = CommonNetworkModel.CallRecordLastUpdateAPI(internalID.ToString()); }
                    }));
                }
                // The action list is always fetched again, so actions just created by the uploads
                // appear on the finding.
                allTasks2.Add(Task.Run(() =>
                {
                    int someNumber = 100;
                    System.Threading.Thread.Sleep(someNumber);
                    { actionListResponse = CallRecordActionPopupAPI(internalID.ToString(), null); }
                }));
                await Task.WhenAll(allTasks2);
            }
            // From here on, obj holds the PUT response, or null if the save request failed.
            if (obj == null)
            {
                //Nothing is returned from the server
                completion.Invoke(null, new List<ErrorsModel>() { new ErrorsModel() { Message = DisplayStrings.Common.ServerConnectionError.Localised() } });
                return;
            }
            else if (obj.Errors.Count > 0)
            {
                completion.Invoke(null, obj.Errors.ToList());
                return;
            }

            if (obj != null && obj.Entity != null)
            {
                // Each reference response is stored separately and only when it is non-null. The
                // merge helpers still get null values and return early for them.
                if (findingReferences != null)
                {
                    RealmManager.Add(findingReferences);
                }

                if (findingMediaReferences != null)
                {
                    RealmManager.Add(findingMediaReferences);
                }
                FindingNetworkModel.AddReferencesToDetailResponse(obj.Entity, findingReferences);
                FindingNetworkModel.AddMediaReferencesToDetailResponse(obj.Entity, findingMediaReferences);
                if (actionListResponse != null && actionListResponse.rows.Count > 0)
                {
                    AddActionRecordsToFinding(obj.Entity, actionListResponse);
                    // The action list is stored under its own tag after its rows have been merged
                    // into the finding.
                    RealmManager.Add(actionListResponse);
                }
                RealmManager.Add(obj);
                // The flag captured before the save is written back in a write transaction,
                // because the stored response carries whatever value the server sent.
                RealmManager.Update(() =>
                {
                    obj.Entity.IsReciprocalEnabled = isReciprocalEnabled;
                });
            }

            if (obj?.Entity != null)
            {
                // The timestamps are stamped only when last-updated data was fetched and no
                // offline upload failed.
                if (recordLastUpdatedModel != null && errorsModels == null)
                {
                    AddRecordLastupdateToFindings(internalID.ToString(), recordLastUpdatedModel);
                    AddRecordLastDownloaded(internalID.ToString(), recordLastUpdatedModel);
                }
            }

            // Each successful upload deletes its offline record, so any record still listed here
            // means at least one upload for this finding failed.
            var failedActionFindings = RealmManager.GetList<ActionShortFormResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName &&
            x.FindingsId == internalID.ToString());
            if (failedActionFindings != null && failedActionFindings.Count() > 0)
            {
                completion.Invoke(null, errorsModels);
            }
            else if (obj != null && !String.IsNullOrEmpty(obj.Message))
            {
                // The response is returned together with a single entry whose code is "Refresh
                // TableView", carrying the server's Message.
                completion.Invoke(obj, new List<ErrorsModel>() { new ErrorsModel() { Code = "Refresh TableView", Message = obj.Message } });
            }
            else
            {
                completion.Invoke(null, null);
            }
        }
        /// <summary>
        /// Reloads a stored finding's references, media, actions and last-updated data without
        /// saving it. The five reference and action lists of the stored object are cleared and
        /// rebuilt from the fresh responses. Completion reports, in order of priority: action-list
        /// errors that pass IsNoContentError; reference errors that pass it; the stored object plus
        /// a "Refresh TableView" entry when it has a Message; otherwise null and null.
        /// </summary>
        public static async Task RefreshReferencesAPI(int internalID, Action<FindingsDetailResponse, List<ErrorsModel>> completion)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                completion.Invoke(null, new List<ErrorsModel>() { new ErrorsModel() { Message = DisplayStrings.Common.Offline.Localised() } });
                return;
            }
            FindingsDetailResponse obj = null;
            AuditReferenceResponse findingReferences = null;
            AuditReferenceResponse findingMediaReferences = null;
            ActionsListResponse actionListResponse = null;
            RecordLastUpdatedModel recordLastUpdatedModel = null;

            // Here obj is the stored response, not a server reply, so the error checks below look
            // at whatever that stored response holds.
            obj = RealmManager.GetObject<FindingsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(internalID));
            bool isReciprocalEnabled = obj.Entity.IsReciprocalEnabled;
            if (!CrossConnectivity.Current.IsConnected)
            {
                findingReferences = RealmManager.GetObject<AuditReferenceResponse>(SharedAppManager.Instance.GetDatabaseTag(internalID));
                findingMediaReferences = RealmManager.GetObject<AuditReferenceResponse>(SharedAppManager.Instance.GetDatabaseTag(internalID) + "Photos");
            }
            else
            {
                // The references request starts at once, and the media and action-list requests
                // start about 100 ms later.
                List<Task> allTasks = new List<Task>
                    {
                        Task.Run(() =>
                        {
                            { findingReferences = CommonNetworkModel.CallGetResourceAPI(internalID.ToString(), false, isReciprocalEnabled); }
                        }),
                        Task.Run(() => {
                            int someNumber = 100;
                            System.Threading.Thread.Sleep(someNumber);
                            { findingMediaReferences = CommonNetworkModel.CallGetResourceAPI(internalID.ToString(), true, false); }
                        }),
                        Task.Run(() => {
                            int someNumber = 100;
                            System.Threading.Thread.Sleep(someNumber);
                            { actionListResponse = CallRecordActionPopupAPI(internalID.ToString(), null); }
                        })
                    };
                await Task.WhenAll(allTasks);

                // The last-updated request runs only after the first three requests have finished.
                var allTasks2 = new List<Task>
                {
                    Task.Run(() =>
                    {
                        { recordLastUpdatedModel = CommonNetworkModel.CallRecordLastUpdateAPI(internalID.ToString()); }
                    })
                };
                await Task.WhenAll(allTasks2);
            }
            if (obj == null)
            {
                //Nothing is returned from the server
                completion.Invoke(null, new List<ErrorsModel>() { new ErrorsModel() { Message = DisplayStrings.Common.ServerConnectionError.Localised() } });
                return;
            }
            else if (obj.Errors.Count > 0)
            {
                completion.Invoke(null, obj.Errors.ToList());
                return;
            }

            if (obj != null && obj.Entity != null)
            {
                if (findingReferences != null)
                {
                    RealmManager.Add(findingReferences);
                }

                if (findingMediaReferences != null)
                {
                    RealmManager.Add(findingMediaReferences);
                }

                // All five lists are cleared, each in its own write, even when a fetch returned
                // nothing. A null or error-carrying response then leaves its lists empty, because
                // the merge helpers return without adding anything.
                RealmManager.Update(() =>
                {
                    obj.Entity.AssociatedActions.Clear();
                });
                RealmManager.Update(() =>
                {
                    obj.Entity.TextReferences.Clear();
                });
                RealmManager.Update(() =>
                {
                    obj.Entity.DocumentAttachment.Clear();
                });
                RealmManager.Update(() =>
                {
                    obj.Entity.SystemReferences.Clear();
                });
                RealmManager.Update(() =>
                {
                    obj.Entity.MediaAttachments.Clear();
                });

                FindingNetworkModel.AddReferencesToDetailResponse(obj.Entity, findingReferences);
                FindingNetworkModel.AddMediaReferencesToDetailResponse(obj.Entity, findingMediaReferences);
                if (actionListResponse != null && actionListResponse.rows.Count > 0)
                {
                    AddActionRecordsToFinding(obj.Entity, actionListResponse);
                    RealmManager.Add(actionListResponse);
                }
                // The stored object is added again after the rebuild, and the reciprocal flag
                // captured at the start is then restored.
                RealmManager.Add(obj);
                RealmManager.Update(() =>
                {
                    obj.Entity.IsReciprocalEnabled = isReciprocalEnabled;
                });
            }

            if (obj?.Entity != null)
            {
                // Only the last-updated stamps are refreshed here; LastDownloadedTime keeps its
                // earlier value.
                if (recordLastUpdatedModel != null)
                {
                    AddRecordLastupdateToFindings(internalID.ToString(), recordLastUpdatedModel);
                }
            }

            // An action-list error that passes IsNoContentError takes priority over a references
            // error and over any server message.
            if (actionListResponse != null && actionListResponse.Errors.IsNoContentError())
            {
                completion.Invoke(null, actionListResponse.Errors.ToList());
            }
            else if (findingReferences != null && findingReferences.Errors.IsNoContentError())
            {
                completion.Invoke(null, findingReferences.Errors.ToList());
            }
            else if (obj != null && !String.IsNullOrEmpty(obj.Message))
            {
                completion.Invoke(obj, new List<ErrorsModel>() { new ErrorsModel() { Code = "Refresh TableView", Message = obj.Message } });
            }
            else
            {
                completion.Invoke(null, null);
            }
        }

        /// <summary>
        /// Drives saving a finding through the FindingsSaveInterface callbacks. When offline, it
        /// only opens the detail screen, and completion is not invoked. When online, it shows a
        /// loading indicator, awaits UpdateReferences, and then saves each associated action that
        /// has a preview view model, stopping at the first error. If no save failed, it uploads
        /// pending offline actions in parallel, refreshes the action list, and then either shows
        /// the first upload error or calls SaveFindingsDetail (if requested) and completion.
        /// </summary>
        public static async Task SaveFindings(string internalID, FindingsSaveInterface Delegate, Action completion, bool withFindingsSaveAPI = true)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                FindingsSaveInterface? objType = Delegate;
                objType.ShowFindingsDetailScreen(internalID);
            }
            else
            {
                // The stored finding is read before UpdateReferences runs. The action loop below
                // iterates this instance's AssociatedActions.
                var findingsDetail = RealmManager.GetObject<FindingsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(internalID));
                FindingsSaveInterface? objType = Delegate;
                objType.ShowLoadingIndicator();
                List<Task> allTasks = new List<Task>();
                allTasks.Add(Delegate.UpdateReferences(internalID));
                await Task.WhenAll(allTasks);
                List<ErrorsModel> errorsModels = null;
                // The bound is checked again on every pass. With a null finding or entity, the
                // lifted comparison i < null is false, so the loop does not run.
                for (var i = 0; i < findingsDetail?.Entity?.AssociatedActions.Count; i++)
                {
                    var associatedActio = findingsDetail?.Entity?.AssociatedActions[i];
                    // Actions for which the delegate returns no preview view model are skipped
                    // without being saved.
                    var previewViewModel = Delegate.GetPreviewViewModel(associatedActio?.Detail.Id.ToString());
                    if (previewViewModel != null)
                    {
                        // The callback keeps the latest error list and shows it against the view
                        // model that produced it.
                        var obj = await FindingsActionNetworkModel.SaveActionShortForm(previewViewModel, (success, errorModel) =>
                        {
                            if (!success && errorModel != null && errorModel.Count > 0)
                            {
                                errorsModels = errorModel;
                                Delegate.ShowResponseError(previewViewModel, errorModel);
                            }
                        }, false);
                        // The first failing action stops the loop, so the later actions are not
                        // saved.
                        if (errorsModels != null && errorsModels.Count > 0)
                        {
                            break;
                        }
                        else if (obj > 0 && obj != 99)
                        {
                            // A positive return value other than 99 ends SaveFindings right here.
                            // Completion is invoked, and no offline uploads, refresh or
                            // SaveFindingsDetail call follow.
                            completion?.Invoke();
                            return;
                        }
                    }
                }

                if (errorsModels != null && errorsModels.Count > 0)
                {
                    // After a failed action save, only the action list is reloaded from the
                    // server. Completion is not invoked on this path.
                    await RefreshRecordActionPopupAPI(internalID, (success) =>
               {

               });
                }
                else
                {
                    PreviewViewModel pViewModel = null;
                    try
                    {
                        var allTasks2 = new List<Task>();
                        // Pending offline actions of this finding for the current user. Unlike
                        // SaveFindingsAPI, all of their uploads are started first and awaited
                        // together.
                        var createOfflineFindingActions = RealmManager.GetList<ActionShortFormResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName &&
                        x.FindingsId == internalID.ToString());
                        if (createOfflineFindingActions != null)
                        {
                            for (var i = 0; i < createOfflineFindingActions.Count(); i++)
                            {
                                var tempData = createOfflineFindingActions.ToList()[i];
                                var previewViewModel = new PreviewViewModel(new ActionShortFormViewModel(tempData.Entity, ""), SegementedType.New);
                                // Only the first error list and its view model are kept, so at
                                // most one upload failure is shown.
                                allTasks2.Add(FindingNetworkModel.CreateActionShortForm(previewViewModel, (error) =>
                                {
                                    if (error != null && error.Count > 0 && errorsModels == null)
                                    {
                                        errorsModels = error;
                                        pViewModel = previewViewModel;
                                    }
                                }));
                            }
                        }
                        // Exceptions from building or awaiting the uploads are swallowed, and the
                        // action list is refreshed anyway.
                        await Task.WhenAll(allTasks2);
                    }
                    catch
                    {

                    }
                    // The action list is reloaded after the uploads, whether they succeeded or
                    // not.
                    await RefreshRecordActionPopupAPI(internalID, (success) =>
                    {

                    });

                    // A failed upload shows its error, and completion is not invoked.
                    if (pViewModel != null && errorsModels != null)
                    {
                        Delegate.ShowResponseError(pViewModel, errorsModels);
                    }
                    else
                    {
                        // When withFindingsSaveAPI is false, the delegate's save step is skipped
                        // but completion still runs.
                        if (withFindingsSaveAPI)
                        {
                            Delegate.SaveFindingsDetail(internalID);
                        }
                        completion?.Invoke();
                    }
                }
            }
        }

        /// <summary>
        /// Builds the PUT body from the stored finding's Body sections and appends a "Title" field
        /// with the finding's title as the last entry. The reply is stamped with Tag and Username
        /// just like the detail GET. A missing stored finding or any request failure is caught and
        /// returns null.
        /// </summary>
        static FindingsDetailResponse CallFindingsSaveApi(int internalID)
        {
            try
            {
                var headers = new Dictionary<string, string>
                {
                    {"Authorization", SharedAppManager.Instance.AccessToken },
                    {"CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId },
                    {"Platform", "Mobile" }
                };
                // The body always comes from the stored copy, so edits must already be written to
                // Realm before this call.
                var findingDetail = RealmManager.GetObject<FindingsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(internalID));
                var fieldData = ConvertDetailSectionToRecordSaveFields(findingDetail.Entity.Body.ToList());
                RecordSaveFields titleField = new RecordSaveFields()
                {
                    Name = "Title",
                    Value = new AuditDatafieldValues(findingDetail.Entity.Title)
                };
                fieldData.Add(titleField);
                var responseDetailModel = RequestHelper.GetResponse<FindingsDetailResponse>(new RequestParams()
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.FindingSaveUrl, internalID, SharedAppManager.Instance.UserName),
                    AdditionalHeaders = headers,
                    Method = eHttpMethod.PUT,
                    ContentType = eContentType.JSON,
                    PostData = fieldData
                },false,null);
                
                if (responseDetailModel != null && responseDetailModel.Entity != null)
                {
                    responseDetailModel.Tag = SharedAppManager.Instance.GetDatabaseTag(responseDetailModel.Entity.InternalId.GetValueOrDefault());
                    responseDetailModel.Username = SharedAppManager.Instance.UserName;
                }
                return responseDetailModel;
            }
            catch (Exception)
            {
                //do nothing
            }
            return null;
        }


        /// <summary>
        /// Flattens the sections into name/value pairs, keeping section order and then field order.
        /// Hidden fields are left out. Unit-of-measure fields are left out when the value is null,
        /// the unit Id is 0 or the unit Value is empty. For example, a section with a hidden A, a
        /// unit field B with unit Id 0 and a plain C yields only C.
        /// </summary>
        public static List<RecordSaveFields> ConvertDetailSectionToRecordSaveFields(List<DetailSectionModel> body)
        {
            List<RecordSaveFields> allFieldData = new List<RecordSaveFields>();
            foreach (var section in body)
            {
                foreach (var field in section.Fields)
                {
                    if (field.IsHidden)
                    {
                        continue;
                    }
                    // If this check throws, for example because DataFieldUnit or Unit is null, the
                    // exception is ignored and the field is still sent.
                    try
                    {
                        if (field.FieldType == "DataFieldUnitOfMeasure")
                        {
                            if (field.Value == null || field.Value.DataFieldUnit.Unit.Id == 0 || string.IsNullOrEmpty(field.Value.DataFieldUnit.Unit.Value))
                            {
                                continue;
                            }
                        }
                    }
                    catch (Exception) { }

                    RecordSaveFields recordField = new RecordSaveFields()
                    {
                        Name = field.Name,
                        Value = field.Value
                    };
                    allFieldData.Add(recordField);
                }
            }
            return allFieldData;
        }

        #endregion

        #region update MobileUpdate
        /// <summary>
        /// Copies the stored last-updated timestamp into both MobileUpdatedDateTime and
        /// LastDownloadedTime of the finding. If the nested last-updated data is missing, both
        /// fields become null. A missing stored record leaves the method without changes.
        /// </summary>
        public static void UpdateFindingMobileUpdateDateTime(string recordId)
        {
            var recordDetailResponse = RealmManager.GetObject<FindingsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(recordId));
            try
            {
                if (recordDetailResponse != null)
                {
                    RealmManager.Update(() =>
                    {
                        recordDetailResponse.Entity.MobileUpdatedDateTime = recordDetailResponse?.Entity?.DetailLastUpdated?.RecordLastUpdated?.LastUpdatedDateTime;
                    });
                    RealmManager.Update(() =>
                    {
                        recordDetailResponse.Entity.LastDownloadedTime = recordDetailResponse?.Entity?.DetailLastUpdated?.RecordLastUpdated?.LastUpdatedDateTime;
                    });
                }
            }
            catch (Exception) { }
        }
        #endregion

        #region save after adding Action ShortForm
        /// <summary>
        /// Uploads one offline action short form. It looks up the offline record whose offlineId
        /// equals the view model's internal id and POSTs the fields under that record's subtype and
        /// parent finding. It then uploads media to the new record, fetches its media references
        /// and last-updated data, and stores it. On success the offline record is deleted and
        /// completion gets null. If no offline record matches, the method returns without invoking
        /// completion, so callers collecting errors see none.
        /// </summary>
        public static async Task CreateActionShortForm(PreviewViewModel previewViewModel, Action<List<ErrorsModel>> completion)
        {
            ActionShortFormResponse obj = null;
            var createOfflineFindingActions = RealmManager.GetList<ActionShortFormResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName &&
            x.offlineId == previewViewModel.GetInternalId().ToString());
            // Works on a deep copy of the view model's fields; the copy is what gets converted
            // into the POST body.
            var datafields = new List<DetailFieldsModel>(previewViewModel.GetDataFields().DeepCopy());
            var subTypeName = "";
            var parentRecordId = "";
            RecordLastUpdatedModel recordLastUpdatedModel = null;
            AuditReferenceResponse actionsMediaReferences = null;
            if (createOfflineFindingActions != null && createOfflineFindingActions.Count() > 0)
            {
                // The first matching record supplies the subtype name and the parent finding id
                // used in the create URL.
                subTypeName = createOfflineFindingActions.ToList()[0].subTypeName;
                parentRecordId = createOfflineFindingActions.ToList()[0].FindingsId;
            }
            else
            {
                return;
            }

            List<Task> allTasks2 = new List<Task>();
            // The blocking POST runs on a pool thread while this method awaits it.
            allTasks2.Add(Task.Run(() =>
            {
                 obj = FindingNetworkModel.CallCreateActionShortFormAPI(datafields, subTypeName, parentRecordId);
            }));

            await Task.WhenAll(allTasks2);
            try
            {
                // Media is uploaded only when the server assigned a non-zero internal id. A failed
                // media upload is ignored, so the record still counts as created.
                if (obj?.Entity?.Properties != null && obj?.Entity?.Properties?.InternalId != 0)
                {
                    await previewViewModel.UploadMediaAttachments(obj.Entity.Properties.InternalId);
                }
            }
            catch (Exception) { }
            var internalId = obj?.Entity?.Properties?.InternalId;

            List<Task> allTasks3 = new List<Task>();
            // Media references and last-updated data are fetched in parallel, and only for a
            // record that received an id.
            if (obj?.Entity?.Properties != null && internalId != 0)
            {
                allTasks3.Add(Task.Run(() =>
                {
                    actionsMediaReferences = CommonNetworkModel.CallGetResourceAPI(obj?.Entity?.Properties?.InternalId.ToString(), true, false);
                }));
                allTasks3.Add(Task.Run(() =>
                {
                    recordLastUpdatedModel = CommonNetworkModel.CallRecordLastUpdateAPI(internalId.ToString());
                }));
                await Task.WhenAll(allTasks3);
            }

            // Media references are merged into the new entity before it is stored, so the stored
            // record includes them.
            if (actionsMediaReferences != null && obj?.Entity != null)
            {
                FindingsActionNetworkModel.AddMediaReferencesToActionShortForm(obj.Entity, actionsMediaReferences);
            }
            if (obj != null && obj.Entity != null)
            {
                // The record is stored under the tag that CallCreateActionShortFormAPI derived
                // from the new internal id.
                RealmManager.Add(obj);
            }

            // These helpers find the record by Entity.InternalId as text, which is why they run
            // only after the Add above.
            if(recordLastUpdatedModel != null)
            {
                FindingNetworkModel.AddRecordLastupdateToActionShortForm(internalId.ToString(), recordLastUpdatedModel);
                FindingNetworkModel.AddActionShortFormLastDownloaded(internalId.ToString(), recordLastUpdatedModel);
            }

            // In order: no reply gives the generic server-connection message; server errors are
            // passed on as received; a Message without an entity becomes a single error; otherwise
            // the upload counts as successful.
            if (obj == null)
            {
                completion.Invoke(new List<ErrorsModel>() { new ErrorsModel() { Message = DisplayStrings.Common.ServerConnectionError.Localised() } });
            }
            else if (obj.Errors.Count > 0)
            {
                completion.Invoke(obj.Errors.ToList());
            }
            else if (obj.Entity == null && !String.IsNullOrEmpty(obj.Message))
            {
                completion.Invoke(new List<ErrorsModel>() { new ErrorsModel() { Message = obj.Message } });
            }
            else if (obj != null && obj.Errors.Count <= 0)
            {
                //Delete offline record from realm database
                var currentOfflineRecord = RealmManager.GetObject<ActionShortFormResponse>(FindingsActionNetworkModel.GetOfflineActionToFindings(previewViewModel.GetInternalId().ToString()));
                // The offline copy is located through GetOfflineActionToFindings with the view
                // model's internal id. Deleting it removes the action from the pending set that
                // SaveFindingsAPI and SaveFindings query.
                if (currentOfflineRecord != null)
                {
                    RealmManager.DeleteObject<ActionShortFormResponse>(currentOfflineRecord.Tag);
                }
                completion.Invoke(null);
            }
        }
        /// <summary>
        /// POSTs a new action short form addressed by subtype, parent record id and user name. The
        /// body comes from ConvertDetailFieldsToRecordSaveFields with withOutId false, so ID fields
        /// are included. On a reply with an entity, the tag and Entity.InternalId are both taken
        /// from Properties.InternalId. For example, 512 becomes the tag GetDatabaseTag(512) and the
        /// InternalId "512", and a missing value becomes 0. Any exception returns null.
        /// </summary>
        static ActionShortFormResponse CallCreateActionShortFormAPI(List<DetailFieldsModel> dataFields, String SubTypeName, string ParentRecordId)
        {
            try
            {
                var headers = new Dictionary<string, string>
                {
                    {"Authorization", SharedAppManager.Instance.AccessToken },
                    {"CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId },
                    {"Platform", "Mobile" }
                };
                var fieldData = FindingNetworkModel.ConvertDetailFieldsToRecordSaveFields(dataFields,false);

                var responseDetailModel = RequestHelper.GetResponse<ActionShortFormResponse>(new RequestParams()
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.CreateActionShortFormInFindings, SubTypeName, ParentRecordId, SharedAppManager.Instance.UserName),
                    AdditionalHeaders = headers,
                    Method = eHttpMethod.POST,
                    ContentType = eContentType.JSON,
                    PostData = fieldData
                },false,null);

                if (responseDetailModel != null && responseDetailModel.Entity != null)
                {
                    responseDetailModel.Tag = SharedAppManager.Instance.GetDatabaseTag((responseDetailModel.Entity.Properties?.InternalId).GetValueOrDefault());
                    responseDetailModel.Username = SharedAppManager.Instance.UserName;
                    responseDetailModel.Entity.InternalId = (responseDetailModel?.Entity?.Properties?.InternalId).GetValueOrDefault().ToString();
                }
                return responseDetailModel;
            }
            catch (Exception)
            {
                //do nothing
            }
            return null;
        }

        /// <summary>
        /// The same stamping as AddRecordLastupdateToFindings, applied to the current user's stored
        /// action short form. The record is matched by comparing its InternalId string with
        /// recordID, so no parsing is needed. The whole model is attached the first time and its
        /// fields are copied on later calls. Exceptions are swallowed.
        /// </summary>
        public static void AddRecordLastupdateToActionShortForm(string recordID, RecordLastUpdatedModel recordLastUpdatedModel)
        {
            var allRealmReferences = RealmManager.GetList<ActionShortFormResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName).ToList();
            try
            {
                var actionShortFormModel = allRealmReferences.FirstOrDefault(o => o.Entity.InternalId == recordID)?.Entity;
                if (actionShortFormModel != null)
                {
                    if (actionShortFormModel.DetailLastUpdated == null)
                    {
                        RealmManager.Update(() =>
                        {
                            actionShortFormModel.DetailLastUpdated = recordLastUpdatedModel;
                        });
                    }
                    else
                    {
                        RealmManager.Update(() =>
                        {
                            actionShortFormModel.DetailLastUpdated.RecordLastUpdated.PersonId = recordLastUpdatedModel.RecordLastUpdated.PersonId;
                            actionShortFormModel.DetailLastUpdated.RecordLastUpdated.PersonName = recordLastUpdatedModel.RecordLastUpdated.PersonName;
                            actionShortFormModel.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
                        });
                    }
                    if (recordLastUpdatedModel != null && recordLastUpdatedModel.RecordLastUpdated != null)
                    {
                        RealmManager.Update(() =>
                        {
                            actionShortFormModel.MobileUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
                        });
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Sets the stored action short form's LastDownloadedTime to the server's last-updated
        /// time. The record is matched by its InternalId string. A null model or a missing
        /// RecordLastUpdated throws inside the update and is swallowed.
        /// </summary>
        public static void AddActionShortFormLastDownloaded(string recordID, RecordLastUpdatedModel recordLastUpdatedModel)
        {
            var allRealmReferences = RealmManager.GetList<ActionShortFormResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName).ToList();
            try
            {
                var actionShortFormModel = allRealmReferences.FirstOrDefault(o => o.Entity.InternalId == recordID)?.Entity;
                if (actionShortFormModel != null)
                {
                    RealmManager.Update(() =>
                    {
                        actionShortFormModel.LastDownloadedTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
                    });
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Turns a flat field list into name/value pairs in the same order. By default, fields
        /// whose FieldType is "ID" are dropped. For example, fields ID, Title and Due give Title
        /// and Due with the default, and all three when withOutId is false.
        /// </summary>
        static List<RecordSaveFields> ConvertDetailFieldsToRecordSaveFields(List<DetailFieldsModel> body, bool withOutId = true)
        {
            List<RecordSaveFields> allFieldData = new List<RecordSaveFields>();
            foreach (var field in body)
            {
                try
                {
                    if (field.FieldType == "ID" && withOutId)
                    {
                        continue;
                    }
                }
                catch (Exception) { }
                RecordSaveFields recordField = new RecordSaveFields()
                {
                    Name = field.Name,
                    Value = field.Value
                };
                allFieldData.Add(recordField);
            }
            return allFieldData;
        }
        #endregion
    }
}
