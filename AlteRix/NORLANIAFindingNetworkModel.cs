/*
 * Fetches a finding's detail and its corrective action plan history from the server, stores them
 * through RealmManager and reports the outcome by callback. It also fetches and caches the finding
 * filter list. The request helpers send the same authorization, licence and platform headers,
 * format the URL with the current user name, tag each response for the local store, and turn any
 * exception into null. GetNORLANIAFindingDetail runs the two detail requests in parallel and
 * merges the history only after both finish. The remaining helpers update the stored last-updated
 * and mobile-updated timestamps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Connectivity;
using static AlteRix.RealmManager;

namespace AlteRix
{
    public class NORLANIAFindingNetworkModel
    {

        /// <summary>
        /// The method is async void, so completion is the only way to learn the result. When
        /// offline, it reports the localised offline message and sends nothing.
        /// </summary>
        public static async void GetNORLANIAFindingDetail(string norlaniaFindingId, Services.ProgressChangedHandler handler, Action<bool, List<string>, List<ErrorsModel>> completion)
        {
            NORLANIAFindingsDetailResponse tempResp = null;
            RecordLastUpdatedModel recordLastUpdatedModel = null;
            CorrectiveActionPlanHistoryResponse correctiveActionPlanHistoryResponse = null;

            var isInDraftOrScheduledState = true;
           
            if (!CrossConnectivity.Current.IsConnected)
            {
                completion?.Invoke(false, new List<string> { StringExtensionClass.Localised(DisplayStrings.Common.Offline) }, null);
                return;
            }

            var allTasks = new List<Task>();
            
            // Both requests run on thread-pool threads and write their results into the locals
            // above. Awaiting Task.WhenAll before reading them makes those writes visible here.
            allTasks.Add(Task.Run(() =>
            {
                tempResp = CallNORLANIAFindingDetailApi(norlaniaFindingId, handler, isInDraftOrScheduledState);
            }));
            allTasks.Add(Task.Run(() =>
            {
                // Waits 100 ms before sending the history request, which staggers it after the
                // detail request.
                var miliseconds = 100;
                System.Threading.Thread.Sleep(miliseconds);
                correctiveActionPlanHistoryResponse = CallCorrectiveActionPlanHistoryAPI(norlaniaFindingId, handler);
            }));

            await Task.WhenAll(allTasks);
            // A null detail, which the helper also returns after any exception, is reported as a
            // server connection error.
            if (tempResp == null)
            {
                completion?.Invoke(false, new List<string> { StringExtensionClass.Localised(DisplayStrings.Common.ServerConnectionError) }, null);
                return;
            }
            // Server-side errors are passed on both as plain messages and as the full error
            // models.
            if (tempResp.Errors.Count > 0)
            {
                completion?.Invoke(false, tempResp.Errors.Select(item => item.Message).ToList(), tempResp.Errors.ToList());
                return;
            }

            var responseDetailModel = tempResp;
            if (responseDetailModel != null)
            {
                // A null history response does not fail the call; the detail is still stored and
                // reported as a success.
                RealmManager.Add(responseDetailModel);
                if (recordLastUpdatedModel != null)
                {
                    AddRecordLastupdateToNORLANIAFindings(norlaniaFindingId, recordLastUpdatedModel);
                }
                if (correctiveActionPlanHistoryResponse != null)
                {
                    AddCorrectiveActionPlanToNORLANIAFindings(responseDetailModel, correctiveActionPlanHistoryResponse);
                }
            }
            completion?.Invoke(responseDetailModel != null, null, null);
        }
        
        /// <summary>
        /// Sends a GET for one finding's detail. On success, it tags the response by the entity's
        /// InternalGUID (an empty string when that is null), records the user name, and stamps
        /// LastDownloadedTime with the current time converted to UTC. Any exception is swallowed
        /// and gives null.
        /// </summary>
        private static NORLANIAFindingsDetailResponse CallNORLANIAFindingDetailApi(string norlaniaFindingId, Services.ProgressChangedHandler handler, bool isInDraftDtate)
        {
            try
            {
                var recordId = norlaniaFindingId;
                var method = Services.eHttpMethod.GET;
                var additionalHeaders = new Dictionary<string, string>
                {
                    { "Authorization", SharedAppManager.Instance.AccessToken },
                    { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId },
                    { "Platform", "Mobile" }
                };

                var response = Services.RequestHelper.GetResponse<NORLANIAFindingsDetailResponse>(
                                    new Services.RequestParams()
                                    {
                                        Url = SharedAppManager.Instance.GetMSABaseURL() +
                                            (string.Format(AppAPI.NORLANIAFindingDetailUrl, norlaniaFindingId, SharedAppManager.Instance.UserName)),
                                        AdditionalHeaders = additionalHeaders,
                                        Method = method,
                                        ContentType = Services.eContentType.JSON
                                    }, false, handler);
                if (response != null && response.Entity != null)
                {
                    response.Tag = SharedAppManager.Instance.GetDatabaseTag(response.Entity.InternalGUID ?? "");
                    response.Username = SharedAppManager.Instance.UserName;
                    response.Entity.LastDownloadedTime = StringExtensionClass.ConvertLocalTimeToUTCD(DateTime.Now);
                }

                return response;
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Fetches the history for one finding in the same way, but tags the response by the
        /// finding id passed in rather than a GUID from the response, and needs no entity.
        /// Exceptions give null, which the caller treats as having no history.
        /// </summary>
        public static CorrectiveActionPlanHistoryResponse CallCorrectiveActionPlanHistoryAPI(string norlaniaFindingId, Services.ProgressChangedHandler handler)
        {
            try
            {
                var recordId = norlaniaFindingId;
                var method = Services.eHttpMethod.GET;
                var additionalHeaders = new Dictionary<string, string>
                {
                    { "Authorization", SharedAppManager.Instance.AccessToken },
                    { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId },
                    { "Platform", "Mobile" }
                };

                var response = Services.RequestHelper.GetResponse<CorrectiveActionPlanHistoryResponse>(
                                    new Services.RequestParams()
                                    {
                                        Url = SharedAppManager.Instance.GetMSABaseURL() +
                                            (string.Format(AppAPI.GetCorretiveActionPlanHistory, norlaniaFindingId,SharedAppManager.Instance.UserName)),
                                        AdditionalHeaders = additionalHeaders,
                                        Method = method,
                                        ContentType = Services.eContentType.JSON
                                    }, false, handler);
                if (response != null)
                {
                    response.Tag = SharedAppManager.Instance.GetDatabaseTag(norlaniaFindingId);
                    response.Username = SharedAppManager.Instance.UserName;
                }

                return response;
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Replaces the entity's stored history with the fetched rows. It clears the list, then
        /// adds each row in its own RealmManager.Update call, so rows keep the response order and
        /// duplicates are kept. When rows or the entity is null, nothing is cleared and the old
        /// history stays.
        /// </summary>
        public static void AddCorrectiveActionPlanToNORLANIAFindings(NORLANIAFindingsDetailResponse detailModel, CorrectiveActionPlanHistoryResponse actionPlanResponse)
        {
            if (actionPlanResponse.rows != null && detailModel.Entity != null)
            {
                RealmManager.Update(() =>
                {
                    detailModel.Entity.correctiveActionPlanHistory.Clear();
                    
                });
                foreach (var actionPlan in actionPlanResponse.rows)
                {
                    RealmManager.Update(() =>
                    {
                        detailModel.Entity.correctiveActionPlanHistory.Add(actionPlan);
                    });
                }
            }
        }
        /// <summary>
        /// Finds the stored finding, for the current user, whose entity InternalGUID equals
        /// recordID; when there is none, nothing changes. A missing DetailLastUpdated takes the
        /// given model whole, while an existing one gets the person id, name and date copied
        /// across.
        /// </summary>
        static void AddRecordLastupdateToNORLANIAFindings(string recordID, RecordLastUpdatedModel recordLastUpdatedModel)
        {
            var masterNorlaniaFindingList = RealmManager.GetList<NORLANIAFindingsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
            try
            {
                var findingsDetailModel = masterNorlaniaFindingList.FirstOrDefault(o => o.Entity.InternalGUID == recordID)?.Entity;
                if (findingsDetailModel != null)
                {
                    if (findingsDetailModel.DetailLastUpdated == null)
                    {
                        RealmManager.Update(() =>
                        {
                            findingsDetailModel.DetailLastUpdated = recordLastUpdatedModel;
                        });
                    }
                    else
                    {

                        // The field copy reads nested RecordLastUpdated objects on both sides. A
                        // failure here is swallowed, so the mobile-updated time below is still
                        // set.
                        try
                        {
                            RealmManager.Update(() =>
                            {
                                findingsDetailModel.DetailLastUpdated.RecordLastUpdated.PersonId = recordLastUpdatedModel.RecordLastUpdated.PersonId;
                                findingsDetailModel.DetailLastUpdated.RecordLastUpdated.PersonName = recordLastUpdatedModel.RecordLastUpdated.PersonName;
                                findingsDetailModel.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
                            });
                        }
                        catch (Exception)
                        {
                        }
                    }
                    // MobileUpdatedDateTime follows the given last-updated time only when that
                    // time's container is present.
                    if (recordLastUpdatedModel != null && recordLastUpdatedModel.RecordLastUpdated != null)
                    {
                        RealmManager.Update(() =>
                        {
                            findingsDetailModel.MobileUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
                        });
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Loads the stored detail by the database tag of recordId and copies its detail
        /// last-updated time into MobileUpdatedDateTime. It writes null if any link in that chain
        /// is missing.
        /// </summary>
        public static void UpdateNORLANIAFindingMobileUpdateDateTime(string recordId)
        {
            var recordDetailResponse = RealmManager.GetObject<NORLANIAFindingsDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(recordId));

            if (recordDetailResponse != null)
            {
                RealmManager.Update(() =>
                {
                    recordDetailResponse.Entity.MobileUpdatedDateTime = recordDetailResponse?.Entity?.DetailLastUpdated?.RecordLastUpdated?.LastUpdatedDateTime ?? null;
                });
            }
        }
        /// <summary>
        /// When offline, it only reads the cached filter list under the tag of filterTag and writes
        /// nothing. When online, it fetches the list on a background task and stores it, then
        /// creates an empty SavedFilter with the same tag the first time, leaving an existing one
        /// untouched.
        /// </summary>
        public static async Task GetNORLANIAFindingFilterApi(int filterTag)
        {
            FilterListResponse actionFilterlistResponse = null;
            if (!CrossConnectivity.Current.IsConnected)
            {
                actionFilterlistResponse = RealmManager.GetObject<FilterListResponse>(SharedAppManager.Instance.GetDatabaseTag(filterTag));
            }
            else
            {
                await Task.Factory.StartNew(() =>
                {
                    actionFilterlistResponse = CallNORLANIAFindingsFilterApi(filterTag);
                });
                if (actionFilterlistResponse != null)
                {
                    RealmManager.Add(actionFilterlistResponse);

                    // The SavedFilter shares the filter list's tag, so there is at most one per
                    // filter tag.
                    var SaveFilters = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(filterTag));
                    if (SaveFilters == null)
                    {
                        SaveFilters = new SavedFilter();
                        SaveFilters.Tag = SharedAppManager.Instance.GetDatabaseTag(filterTag);

                        RealmManager.Add(SaveFilters);
                    }
                }
            }
        }

        /// <summary>
        /// Requests the finding filter list for the current user without a progress handler. If the
        /// helper returns null, setting Tag throws, and the catch turns that into a null result, as
        /// with any other exception.
        /// </summary>
        private static FilterListResponse CallNORLANIAFindingsFilterApi(int filterTag)
        {
            try
            {
                var additionalHeaders = new Dictionary<string, string>
                {
                    { "Authorization", SharedAppManager.Instance.AccessToken },
                    { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId },
                    { "Platform", "Mobile" }
                };

                var response = Services.RequestHelper.GetResponse<FilterListResponse>(
                                             new Services.RequestParams()
                                             {
                                                 Url = SharedAppManager.Instance.GetMSABaseURL() +
                                                   (string.Format(AppAPI.NORLANIAFindingFilter, SharedAppManager.Instance.UserName)),
                                                 AdditionalHeaders = additionalHeaders,
                                                 Method = Services.eHttpMethod.GET,
                                                 ContentType = Services.eContentType.JSON
                                             }, false, null);
                response.Tag = SharedAppManager.Instance.GetDatabaseTag(filterTag);
                return response;
            }
            catch (Exception)
            {
            }
            return null;
        }
    }
}
