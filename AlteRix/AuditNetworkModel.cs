/*
 * Loads one audit's detail from the server and stores it locally, along with its references and
 * last-updated stamp, then keeps the stored record's timestamps in step with the server.
 * GetAuditDetail first reads the audit's state from the cached page lists or the stored detail
 * record, because a draft or scheduled audit is fetched by POSTing to a start route instead of a
 * plain GET. It then runs the detail, reference and last-updated requests in parallel. Once all
 * three finish, it merges the references into the detail through AddReferencesToDetailResponse,
 * saves the detail, and writes timestamps through AddRecordLastUpdateToRecord and
 * AddRecordLastDownloaded. Stored lookups are scoped to the current SharedAppManager user name,
 * writes to stored objects go through RealmManager.Update, and callers learn the outcome only
 * through completion callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlteRix.Services;
using Newtonsoft.Json;
using Plugin.Connectivity;

namespace AlteRix
{
    public class AuditNetworkModel
    {
        public AuditNetworkModel() { }
        /// <summary>
        /// Completion receives false with the offline message when there is no connection, and
        /// false with a server-connection message when the detail call returned nothing. It
        /// receives false with the server's messages and error models when the detail call returned
        /// errors. Otherwise it receives true with a null error list, unless ResultType is
        /// "GeneralError". The method is async void, so callers cannot await it, and completion is
        /// the only sign that it has finished.
        /// </summary>
        public async static void GetAuditDetail(string auditId, ProgressChangedHandler handler, Action<bool, List<string>, List<ErrorsModel>> completion)
        {
            AuditDetailResponse responseDetailModel = null;
            AuditDetailResponse tempResp = null;
            AuditReferenceResponse auditReferences = null;
            RecordLastUpdatedModel recordLastUpdatedModel = null;
            AuditPageListModel auditPageListModel = null;
            bool isInDraftOrScheduledState = false;
            string statusCode = "";
            try
            {
                // State is looked up before the connectivity check so that the request route is
                // known. Any exception in this block is swallowed and leaves
                // isInDraftOrScheduledState false, which makes the detail request a plain GET.
                var AuditPages = RealmManager
                                 .GetList<AuditPageListResponse>()
                                            .Where(x => x.Username == SharedAppManager.Instance.UserName)
                                            .ToList();
                if (AuditPages.Count > 0)
                {
                    // Cached pages are consulted whenever at least one exists for this user, and
                    // the stored detail record is used only when there are none. An audit missing
                    // from existing pages therefore gets no state at all.
                    AuditPageListResponse auditlistmodel = AuditPages.Find(x => x.rows.ToList().Find(y => y.Id == auditId) != null);
                    if (auditlistmodel != null)
                    {
                        auditPageListModel = auditlistmodel.rows.ToList().Find(x => x.Id == auditId);
                        statusCode = auditPageListModel.State;
                        // The audit counts as draft or scheduled when its state equals the
                        // localised Scheduled or Draft text, or matches the Scheduled option in
                        // the stored audit filter list.
                        isInDraftOrScheduledState = statusCode == DisplayStrings.Audit.Scheduled.Localised() || statusCode == DisplayStrings.Audit.Draft.Localised() || IsScheduledAudit(statusCode);
                    }
                }
                else
                {
                    AuditDetailResponse detailResponse = RealmManager.GetObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(auditId));
                    if (detailResponse != null)
                    {
                        statusCode = detailResponse.AuditModel.GetStatus();
                        isInDraftOrScheduledState = statusCode == DisplayStrings.Audit.Scheduled.Localised() || statusCode == DisplayStrings.Audit.Draft.Localised() || IsScheduledAudit(statusCode);
                    }
                }
            }
            catch (Exception)
            {
            }
            if (!CrossConnectivity.Current.IsConnected)
            {
                if (completion != null)
                {
                    completion(false, new List<String>() { DisplayStrings.Common.Offline.Localised() }, null);
                }
                return;
            }
            // The three requests run on thread-pool tasks, and each writes its own captured local.
            // Those locals are read only after WhenAll completes, so no two tasks share a
            // variable.
            var allTasks = new List<Task>();
            allTasks.Add(Task.Run(() =>
            {
                tempResp = CallAuditDetailApi(auditId, handler, isInDraftOrScheduledState);
            }));

            allTasks.Add(Task.Run(() =>
            {
                // The reference and last-updated requests each start about 100 ms after their task
                // begins.
                var a = 100;
                System.Threading.Thread.Sleep(a);
                auditReferences = CommonNetworkModel.CallGetResourceAPI(auditId);
            }));
            allTasks.Add(Task.Run(() =>
            {
                var a = 100;
                System.Threading.Thread.Sleep(a);
                recordLastUpdatedModel = CommonNetworkModel.CallRecordLastUpdateAPI(auditId, null);
            }));

            await Task.WhenAll(allTasks);

            // Only the detail result decides failure; a null reference or last-updated result just
            // skips the matching merge step below.
            if (tempResp == null)
            {
                if (completion != null)
                {
                    completion(false, new List<String>() { DisplayStrings.Common.ServerConnectionError.Localised() }, null);
                }
                return;
            }
            else if (tempResp?.Errors?.Count > 0)
            {
                if (completion != null)
                {
                    completion(false, (tempResp.Errors.Select(item => item.Message).ToList()), tempResp.Errors.ToList());
                }
                return;
            }

            responseDetailModel = tempResp;
            // References are saved as their own record and also copied onto the detail's
            // attachment lists before the detail is added, so the stored detail already carries
            // the links.
            if (auditReferences != null)
            {
                RealmManager.Add<AuditReferenceResponse>(auditReferences);
                AddReferencesToDetailResponse(responseDetailModel, auditReferences);

            }
            if (responseDetailModel != null)
            {
                // The server's status is written back onto the cached page-list row so that lists
                // show the current state. That row is set only when the audit was found in a
                // cached page.
                if (auditPageListModel != null && responseDetailModel?.AuditModel != null)
                {
                    RealmManager.Update(() =>
                    {
                        auditPageListModel.State = responseDetailModel?.AuditModel?.GetStatus();
                    });
                }
                RealmManager.Add<AuditDetailResponse>(responseDetailModel);

                // Timestamps are written after RealmManager.Add because both helpers look the
                // audit up among stored detail responses by InternalId.
                if (recordLastUpdatedModel != null)
                {
                    AddRecordLastUpdateToRecord(auditId, recordLastUpdatedModel);
                    AddRecordLastDownloaded(auditId, recordLastUpdatedModel);
                }
            }

            List<String> errorlist = new List<string>();

            // A ResultType of "GeneralError" with Message "X" yields false and ["X"], and with an
            // empty message it yields false and an empty list. Any other ResultType yields true
            // and null.
            if (responseDetailModel?.ResultType == "GeneralError")
            {
                if (!string.IsNullOrEmpty(responseDetailModel?.Message))
                {
                    errorlist.Add(responseDetailModel?.Message);
                }
            }
            else
            { errorlist = null; }

            if (completion != null)
            {
                completion(((responseDetailModel != null) && (responseDetailModel?.ResultType != "GeneralError")), errorlist, null);
            }
        }

        /// <summary>
        /// Compares case-insensitively against the value of the "RecordList:Scheduled" option in
        /// the stored filter field aliased "State". A missing filter list, field or option throws,
        /// and that is turned into false.
        /// </summary>
        private static bool IsScheduledAudit(string statusCode)
        {
            try
            {
                var audits = RealmManager.GetObject<FilterListResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditFilterTag));
                var field = audits.fields.ToList().Find(x => x.alias == "State");
                var scheduledOption = field.filter.flatListOptions.ToList().Find(x => x.key == "RecordList:Scheduled");

                return statusCode.ToLower() == scheduledOption.value.ToLower();
            }
            catch
            { return false; }
        }
        /// <summary>
        /// Checks only the cached page lists and only the localised Scheduled and Draft texts,
        /// without the filter-list check that GetAuditDetail uses. An audit with no cached row
        /// returns false.
        /// </summary>
        public static bool IsAuditScheduled(string auditId)
        {
            if (string.IsNullOrEmpty(auditId))
            {
                return false;
            }

            var AuditPages = RealmManager
                             .GetList<AuditPageListResponse>()
                                        .Where(x => x.Username == SharedAppManager.Instance.UserName)
                                        .ToList();
            if (AuditPages.Count > 0)
            {
                AuditPageListResponse auditlistmodel = AuditPages.Find(x => x.rows.ToList().Find(y => y.Id == auditId) != null);
                if (auditlistmodel != null)
                {
                    AuditPageListModel auditPageListModel = auditlistmodel.rows.ToList().Find(x => x.Id == auditId);
                    string statusCode = auditPageListModel.State;
                    bool isInDraftOrScheduledState = (statusCode == DisplayStrings.Audit.Scheduled.Localised() || statusCode == DisplayStrings.Audit.Draft.Localised());
                    return isInDraftOrScheduledState;
                }
            }

            return false;
        }
        /// <summary>
        /// Pairs each server reference with one local entry of the matching kind and fills in its
        /// ID and Detail. URL and Text types match on Title plus Url, System Record matches Title
        /// plus State against Status, and File matches Title plus FileName; other types are
        /// ignored.
        /// </summary>
        public static void AddReferencesToDetailResponse(AuditDetailResponse detailResponse, AuditReferenceResponse referenceResponse)
        {
            if (referenceResponse == null)
            {
                return;
            }

            if (detailResponse != null && detailResponse?.AuditModel != null)
            {
                try
                {
                    // FileSizeLimitInBytes falls back to 0 when the reference model is missing,
                    // and a failure here is ignored so that the linking below still runs.
                    RealmManager.Update(() =>
                    {
                        detailResponse.AuditModel.FileSizeLimitInBytes = referenceResponse?.RecordReferenceModel?.FileSizeLimitInBytes ?? 0;
                    });
                }
                catch (Exception)
                {
                }
				
                // A null reference model makes this comparison false, so nothing is linked.
                if (referenceResponse.RecordReferenceModel?.Count > 0)
                {
                    foreach (AuditReferencesResponseModel reference in referenceResponse.RecordReferenceModel.RecordReferences)
                    {
                        if (reference.ReferenceType == "URL" || reference.ReferenceType == "Text")
                        {
                            var refer = detailResponse.AuditModel.TextReferences.ToList().FindAll(x => x.Title == reference.Title && x.Url == reference.Url);
                            // Only the first unfilled match (ID 0 or no Detail) is filled before
                            // the loop breaks, so two local entries with the same title and URL
                            // are filled in turn by two separate server references. The plain
                            // assignment is tried first and, if it throws, repeated inside
                            // RealmManager.Update.
                            foreach (AuditDetailAttachments refer2 in refer)
                            {
                                if (refer2 != null)
                                {
                                    if (refer2.ID == 0 || refer2.Detail == null)
                                    {
                                        try
                                        {
                                            refer2.ID = reference.Id;
                                            refer2.Detail = reference;
                                        }
                                        catch (Exception)
                                        {
                                            RealmManager.Update(() =>
                                            {
                                                refer2.ID = reference.Id;
                                                refer2.Detail = reference;
                                            });
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                        else if (reference.ReferenceType == "System Record")
                        {
                            var refer = detailResponse.AuditModel.SystemReferences.ToList().FindAll(x => x.Title == reference.Title && x.State == reference.Status);
                            // System references carry no ID here, so a missing Detail alone marks
                            // an entry as unfilled.
                            foreach (AuditSystemReferences refer1 in refer)
                            {
                                if (refer1 != null)
                                {
                                    if (refer1.Detail == null)
                                    {
                                        try
                                        {
                                            refer1.Detail = reference;
                                        }
                                        catch (Exception)
                                        {
                                            RealmManager.Update(() =>
                                            {
                                                refer1.Detail = reference;
                                            });
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                        else if (reference.ReferenceType == "File")
                        {
                            var refer = detailResponse.AuditModel.DocumentAttachment.ToList().FindAll(x => x.Title == reference.Title && x.FileName == reference.FileName);
                            // The same first-unfilled rule as for text references applies to
                            // document attachments.
                            foreach (AuditDetailAttachments refer1 in refer)
                            {
                                if (refer1 != null)
                                {
                                    if (refer1.ID == 0 || refer1.Detail == null)
                                    {
                                        try
                                        {
                                            refer1.ID = reference.Id;
                                            refer1.Detail = reference;
                                        }
                                        catch (Exception)
                                        {
                                            RealmManager.Update(() =>
                                            {
                                                refer1.ID = reference.Id;
                                                refer1.Detail = reference;
                                            });
                                        }
                                        break;
                                    }

                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// A draft or scheduled audit is requested with POST on "start/{auditId}", and any other
        /// audit with GET on the bare id. For auditId "42", "start/42" or "42" is substituted into
        /// AuditDetailUrl together with the user name. Any exception returns null, which
        /// GetAuditDetail reports as a server connection error.
        /// </summary>
        private static AuditDetailResponse CallAuditDetailApi(string auditId, ProgressChangedHandler handler, bool isInDraftDtate = false)
        {
            try
            {
                string id = (isInDraftDtate == true) ? string.Format("start/{0}", auditId) : auditId.ToString();
                eHttpMethod httpMethod = isInDraftDtate == true? eHttpMethod.POST: eHttpMethod.GET;
                Dictionary<string, string> header = new Dictionary<string, string>
                {
                    {"Authorization", SharedAppManager.Instance.AccessToken },
                    {"CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId},
                    {"Platform", "Mobile" }
                };

                var response = RequestHelper.GetResponse<AuditDetailResponse>(
            new RequestParams
            {
                Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.AuditDetailUrl, id, SharedAppManager.Instance.UserName),
                AdditionalHeaders = header,
                Method = httpMethod,
                ContentType = eContentType.JSON,
            },
            false, handler);
                if (response != null && response.AuditModel != null)
                {
                    // The tag is built from InternalId, or from 0 when it is null. The user name
                    // is stamped on so that later per-user queries find the record.
                    response.Tag = SharedAppManager.Instance.GetDatabaseTag(response.AuditModel.InternalId.GetValueOrDefault());
                    response.Username = SharedAppManager.Instance.UserName;
                }
                return response;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// recordID must parse as an integer; a non-numeric id throws inside the try, and nothing
        /// is updated.
        /// </summary>
        public static void AddRecordLastUpdateToRecord(string recordID, RecordLastUpdatedModel recordLastUpdatedModel)
        {
            var detailResponsesList = RealmManager
                                              .GetList<AuditDetailResponse>()
                                              .Where(x => x.Username == SharedAppManager.Instance.UserName);

            try
            {
                var auditDetailModel = detailResponsesList.FirstOrDefault(o => o.AuditModel.InternalId == int.Parse(recordID))?.AuditModel;
                // While local changes await sync, only MobileUpdatedDateTime is moved to the
                // current time, and the server's stamp is not applied.
                if (auditDetailModel != null && IsPendingAttachmentsExist(auditDetailModel))
                {
                    RealmManager.Update(() => auditDetailModel.MobileUpdatedDateTime = DateTime.Now.ConvertLocalTimeToUTCD());
                }
                else
                {
                    if (auditDetailModel != null)
                    {
                        // A record with no stamp takes the whole server model, while an existing
                        // stamp has its person and time fields copied in place.
                        if (auditDetailModel.DetailLastUpdated == null)
                        {
                            RealmManager.Update(() =>
                            {
                                auditDetailModel.DetailLastUpdated = recordLastUpdatedModel;
                            });
                        }
                        else
                        {
                            RealmManager.Update(() =>
                            {
                                auditDetailModel.DetailLastUpdated.RecordLastUpdated.PersonId = recordLastUpdatedModel.RecordLastUpdated.PersonId;
                                auditDetailModel.DetailLastUpdated.RecordLastUpdated.PersonName = recordLastUpdatedModel.RecordLastUpdated.PersonName;
                                auditDetailModel.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
                            });
                        }
                        // MobileUpdatedDateTime then mirrors the server's last-updated time.
                        if (recordLastUpdatedModel != null && recordLastUpdatedModel.RecordLastUpdated != null){
                            RealmManager.Update(() =>
                            {
                                auditDetailModel.MobileUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
                            });
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns true when any system, text or document reference is flagged offline, or when any
        /// removed detail attachment or removed system reference is recorded.
        /// </summary>
        private static bool IsPendingAttachmentsExist(AuditDetailModel auditDetailModel)
        {
            //Check for pending attachments to sync
            if (auditDetailModel != null)
            {
                if (auditDetailModel.SystemReferences.ToList().Any(x => x.IsOffline == true) ||
                    auditDetailModel.TextReferences.ToList().Any(x => x.IsOffline == true) ||
                    auditDetailModel.DocumentAttachment.ToList().Any(x => x.IsOffline == true) ||
                    auditDetailModel.RemovedDetailAttachments.Count > 0 ||
                    auditDetailModel.RemovedSystemReferences.Count > 0)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Sets LastDownloadedTime to the server's last-updated time. A null model or stamp throws
        /// and is ignored, as is a non-numeric recordID.
        /// </summary>
        public static void AddRecordLastDownloaded(string recordID, RecordLastUpdatedModel recordLastUpdatedModel)
        {
            var detailResponsesList = RealmManager
                                              .GetList<AuditDetailResponse>()
                                              .Where(x => x.Username == SharedAppManager.Instance.UserName);

            try
            {
                var auditDetailModel = detailResponsesList.FirstOrDefault(o => o.AuditModel.InternalId == int.Parse(recordID))?.AuditModel;
                if (auditDetailModel != null)
                {
                    RealmManager.Update(() =>
                    {
                        auditDetailModel.LastDownloadedTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
                    });
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Resets both the mobile-updated and last-downloaded times to the stamp already stored on
        /// the record, so either can become null when no stamp exists. The record is found by
        /// database tag, not by a user-filtered query.
        /// </summary>
        public static void UpdateAuditMobileUpdateDateTime(string recordId)
        {
            var AuditResponse = RealmManager.GetObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(recordId));
            try
            {
                if (AuditResponse != null && AuditResponse.AuditModel != null)
                {
                    RealmManager.Update(() => AuditResponse.AuditModel.MobileUpdatedDateTime = AuditResponse?.AuditModel?.DetailLastUpdated?.RecordLastUpdated?.LastUpdatedDateTime);
                    RealmManager.Update(() => AuditResponse.AuditModel.LastDownloadedTime = AuditResponse?.AuditModel?.DetailLastUpdated?.RecordLastUpdated?.LastUpdatedDateTime);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Runs the last-updated request off the calling thread and applies it when it returns
        /// data. It then calls completion with true whether or not the request succeeded.
        /// </summary>
        public async static void UpdateAuditLastUpdateDate(string recordId, Action<bool> completion)
        {
            var allTasks = new List<Task>();
            RecordLastUpdatedModel recordLastUpdatedModel = null;
            allTasks.Add(Task.Run(() =>
            {
                recordLastUpdatedModel = CommonNetworkModel.CallRecordLastUpdateAPI(recordId, null);
            }));


            await Task.WhenAll(allTasks);

            if (recordLastUpdatedModel != null)
            {
                AddRecordLastUpdateToRecord(recordId, recordLastUpdatedModel);
            }

            completion(true);
        }

    }
}
