/*
 * Drives a paged, searchable checklist list backed by the local Realm store through RealmManager.
 * Online, GetAuditCheckList fetches one page on a background task: a GET for the plain list, or a
 * POST with the search term when search is active. It stores that page under a page-specific tag.
 * RefreshData then reads the page numbered NextPage back from the store, merges it into
 * CheckListModelArray, and recomputes CurrentPage and NextPage from CheckListPages. Offline, the
 * same RefreshData path reads pages that are already stored. Detail and last-update fetches follow
 * the same pattern: a background call, errors passed to the completion callback, then a write to
 * the store.
 */
using AlteRix.Services;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace AlteRix
{

    public class AuditCheckListViewModel
    {
        /// <summary>
        /// AuditTapped returns this when the device is offline and the current user has no stored
        /// detail for the tapped checklist.
        /// </summary>
        public const Int32 CheckListNotDonwnloadedStatus = -1;

        public delegate void ShowEmptyList(Boolean flag);

        /// <summary>
        /// Called without a null check in GetAuditCheckList, so it must be assigned before loading.
        /// </summary>
        public ShowEmptyList ShouldShowEmptyListMessage;

        /// <summary>
        /// Called with true by SearchTimer and AutoLoadMore to ask the view for another page. It is
        /// called without a null check, so it must be assigned first.
        /// </summary>
        public Action<Boolean> RequestLoadMore;

        /// <summary>
        /// Rows shown in the list. Reading page 1 replaces the list and later pages append to it.
        /// It stays null until RefreshData first succeeds, and AutoLoadMore throws while it is
        /// null.
        /// </summary>
        public List<AuditCheckListModel> CheckListModelArray;

        /// <summary>
        /// Page numbers already merged into CheckListModelArray, kept sorted. The last entry sets
        /// CurrentPage and NextPage.
        /// </summary>
        public List<int> CheckListPages = new();

        /// <summary>
        /// Sent to the server as the page size. AutoLoadMore also uses it as the threshold for
        /// loading more rows.
        /// </summary>
        private int CheckListPageSize = 15;
        /// <summary>
        /// CurrentPage is the page last requested or merged; the API calls tag their responses with
        /// it. NextPage is the page that RefreshData reads from the store. When NextPage is 1, the
        /// next online fetch clears all stored pages and starts over.
        /// </summary>
        public int CurrentPage = 1, NextPage = 1;

        public Int32 SelectedCheckListId;
        public Boolean IsAllPagesLoaded
        {
            get
            {
                // Computed from the stored responses. Offline, more pages remain when a stored
                // response has currentPage equal to CurrentPage + 1. Online, all pages count as
                // loaded when any stored response has pageCount equal to its currentPage. For
                // example, stored pages 1 and 2 of a 2-page list give true, because page 2
                // matches.
                if (!CrossConnectivity.Current.IsConnected)
                {
                    var pageCount = RealmManager.GetList<AuditCheckListResponse>().Where(x => x.currentPage == CurrentPage + 1).ToList();
                    if (pageCount.Count > 0)
                    {
                        return false;
                    }
                    else
                        return true;
                }
                else
                {
                    var pageCount = RealmManager.GetList<AuditCheckListResponse>().Where(x => x.pageCount == x.currentPage).ToList();
                    if (pageCount.Count > 0) { return true; } else { return false; }
                }
            }
            set { AllPagesLoaded = value; }
        }
        private Boolean AllPagesLoaded;

        public Boolean IsSearchEnabled;
        System.Timers.Timer timer;
        public string _searchText;
        public string searchText
        {
            get
            {
                return _searchText;
            }
            set
            {
                // The comparison uses the old value. Setting the same text again turns search off,
                // and setting a different text turns it on.
                if (searchText == value) IsSearchEnabled = false; else IsSearchEnabled = true;
                _searchText = value;
            }
        }
        /// <summary>
        /// Zero while the list is still null.
        /// </summary>
        public Int32 RowCount => CheckListModelArray?.Count ?? 0;

        //Private Methods
        private void OnTimedEvent(Object source, System.Timers.ElapsedEventArgs e)
        {

            // Stops the timer, if one exists, so each arming triggers one reload. The reload runs
            // only while IsSearchEnabled is set.
            if (timer != null)
            {
                timer.Stop();
            }
            if (!IsSearchEnabled) { }
            else
                SearchTimer();
        }



        /// <summary>
        /// Restarts paging at page 1 so that the next fetch is treated as a fresh load, which
        /// deletes stored pages. It then asks the view to load.
        /// </summary>
        public virtual void SearchTimer()
        {
            CurrentPage = 1;
            NextPage = 1;
            RequestLoadMore(true);
        }







        /// <summary>
        /// Deletes every stored list response whose Tag contains the search tag text. Pages of the
        /// plain list are kept.
        /// </summary>
        public void ClearSearchResultsFromDatabase()
        {
            var response = RealmManager.GetList<AuditCheckListResponse>();
            foreach (var auditResponse in response)
            {
                if (auditResponse.Tag.Contains(Constants.AuditSearchCheckListTag.ToString()))
                {
                    RealmManager.DeleteObject<AuditCheckListResponse>(auditResponse.Tag);
                }
            }
        }




        /// <summary>
        /// Declared async void, so callers cannot await it; the completion callback reports the
        /// outcome. Completion receives (null, null) on success and also after every offline path.
        /// On failure it receives either a connection-error message, or the server's error messages
        /// together with the error models.
        /// </summary>
        public async void GetAuditCheckList(Action<List<String>, List<ErrorsModel>> completion)
        {
            AuditCheckListResponse response = null;


            if (!CrossConnectivity.Current.IsConnected)
            {
                // Offline with pages already merged, the next stored page is read only if one
                // exists. With nothing merged yet, the first stored page is read.
                if (CheckListPages.Count > 0)
                {
                    if (!IsAllPagesLoaded)
                    {
                        //Load New Page
                        CurrentPage++;
                        RefreshData();
                    }
                }
                else
                {
                    RefreshData();
                }

            }
            else
            {
                // The blocking HTTP call runs off the calling thread. GetCheckListResponse also
                // changes CurrentPage and, for page 1, CheckListPages and the stored responses.
                await Task.Factory.StartNew(() =>
                {
                    response = GetCheckListResponse();
                });

                if (response == null)
                {
                    completion(new List<String>() { DisplayStrings.Common.ServerConnectionError.Localised() }, null);
                    // The empty-list message is shown only when the failed fetch was for the first
                    // page.
                    if (CurrentPage == 1)
                    {
                        ShouldShowEmptyListMessage(true);
                    }

                    return;
                }

                if (response.Errors.Count > 0)
                {
                    completion(response.Errors.Select(item => item.Message).ToList(), response.Errors.ToList());

                    // Unlike a null response, server errors show the empty-list message whatever
                    // page was requested.
                    ShouldShowEmptyListMessage(true);

                    return;
                }



                var ResponseListModel = response;

                // The response is stored under the tag the API call gave it, using CurrentPage.
                // RefreshData looks it up using NextPage. For example, after page 1 is merged,
                // NextPage is 2 and LoadNextPage raises CurrentPage from 1 to 2, so both sides
                // refer to page 2.
                RealmManager.Add(ResponseListModel);



                RefreshData();
            }
            completion(null, null);
        }


        /// <summary>
        /// Looks only at the stored first page, choosing the search or plain list depending on
        /// whether search is active. Returns true when that page is missing or has no rows.
        /// </summary>
        public Boolean CanShowEmptyLabel()
        {
            AuditCheckListResponse auditListResponse = null;
            if (!string.IsNullOrEmpty(searchText) && IsSearchEnabled)
            {
                auditListResponse = RealmManager.GetObject<AuditCheckListResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditSearchCheckListTag + 1));
            }
            else
            {
                auditListResponse = RealmManager.GetObject<AuditCheckListResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditCheckListTag + 1));
            }
            if (auditListResponse == null || auditListResponse.rows.Count == 0)
            {
                return true;
            }
            else
                return false;

        }

        /// <summary>
        /// Reads the stored page numbered NextPage. When that page has rows, page 1 replaces
        /// CheckListModelArray and a later page appends to it. An empty page 1 gives an empty list,
        /// and an empty later page leaves the list unchanged. Any exception is only logged; a
        /// missing stored page throws on response.rows. In that case the page numbers stay as they
        /// were and AutoLoadMore is not reached.
        /// </summary>
        private void RefreshData()
        {
            try
            {


                AuditCheckListResponse response = null;

                if (!string.IsNullOrEmpty(searchText) && IsSearchEnabled)
                {
                    response = RealmManager.GetObject<AuditCheckListResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditSearchCheckListTag + NextPage));
                }
                else
                {
                    response = RealmManager.GetObject<AuditCheckListResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditCheckListTag + NextPage));
                }

                if (response.rows.Count > 0 && NextPage == 1)
                {
                    CheckListModelArray = response.rows.ToList();
                    var pageNumber = response.currentPage;
                    CheckListPages.Add(pageNumber);
                }
                else if (response.rows.Count > 0 && NextPage > 1)
                {
                    CheckListModelArray.AddRange(response.rows);
                    var pageNumber = response.currentPage;
                    CheckListPages.Add(pageNumber);
                }
                else if (NextPage == 1)
                {
                    CheckListModelArray = new List<AuditCheckListModel>();
                }

                // Sorting keeps the highest page last, so Last() below is the furthest page
                // merged.
                CheckListPages.Sort((a, b) => a.CompareTo(b));

                // For example, after pages [1, 2] have been merged, CurrentPage becomes 2 and
                // NextPage becomes 3. With no pages, both become 1.
                CurrentPage = CheckListPages.Count <= 0 ? 1 : CheckListPages.Last();
                NextPage = CheckListPages.Count <= 0 ? 1 : CheckListPages.Last() + 1;
                // May ask the view for another page straight away while the list is still short.
                AutoLoadMore();
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
            }

        }

        /// <summary>
        /// Stores the tapped row's ID in SelectedCheckListId. Returns that ID when the device is
        /// online or the current user has a stored detail for it. The index must lie within
        /// CheckListModelArray, or the indexer throws.
        /// </summary>
        public Int32 AuditTapped(Int32 index)
        {
            var model = CheckListModelArray[index];

            SelectedCheckListId = (Int32)long.Parse(model.Id);


            var checkListDetails = RealmManager.GetList<AuditCheckListDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName).Any(item => item.Entity.InternalId == (Int32)long.Parse(model.Id));
            if (checkListDetails || CrossConnectivity.Current.IsConnected)
            {
                return (Int32)long.Parse(model.Id);
            }
            else
            {
                return CheckListNotDonwnloadedStatus;
            }
        }

        /// <summary>
        /// Returns true when the server's last-update time is later than the local download time.
        /// It also returns true when either string fails to parse, so unreadable timestamps count
        /// as newer.
        /// </summary>
        private Boolean isLastUpdateGreaterThanLocalTime(string localDownloadedDateTime, string lastUpdatedDateTime)
        {

            try
            {
                // The download time is parsed with the invariant culture; the last-update time
                // below uses the current culture.
                var localDownloadedDate = DateTimeOffset.Parse(localDownloadedDateTime, CultureInfo.InvariantCulture);

                if (lastUpdatedDateTime.Contains("00:00") && !lastUpdatedDateTime.Contains("+00:00"))
                {
                    lastUpdatedDateTime = lastUpdatedDateTime.Replace("00:00", "+00:00");
                }

                var lastUpdatedDate = DateTimeOffset.Parse(lastUpdatedDateTime);
                var serverTime = lastUpdatedDate.LocalDateTime;

                var compareDateTime = DateTime.Compare(serverTime, localDownloadedDate.UtcDateTime);

                if (compareDateTime > 0)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
                return true;
            }


            return false;
        }

        /// <summary>
        /// Deletes the current user's stored details, and their saved reference data, whose tag
        /// matches no row of the list response stored under the base list tag. Row IDs pass through
        /// Convert.ToInt16, so an ID outside Int16 range throws OverflowException. If no list
        /// response is stored under that tag, the call throws NullReferenceException.
        /// </summary>
        private void RemoveAbsentAuditDetailResponseFromRealm()
        {
            var localDetailResponsesTags = RealmManager.GetList<AuditCheckListDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName).Select(item => item.Tag).ToList();

            var auditListTags = RealmManager.GetObject<AuditCheckListResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditCheckListTag)).rows.Select(nItem => SharedAppManager.Instance.GetDatabaseTag((Int16)Convert.ToInt16(nItem.Id))).ToList();

            var checkListsToRemove = localDetailResponsesTags.Where(tag => !auditListTags.Contains(tag)).ToList();

            foreach (var checklist in checkListsToRemove)
            {
                RealmManager.DeleteObject<AuditCheckListDetailResponse>(checklist);
                LocalDataManager.DeleteSavedReferenceData(checklist);
            }
        }


        /// <summary>
        /// Offline, it reports failure with the offline message and makes no network call. Online,
        /// it fetches the detail on a background task and passes handler through for progress. A
        /// null response or server errors are reported as failure. Otherwise the response, already
        /// tagged in CallCheckListDetailAPI, is stored. The completion callback may be null.
        /// </summary>
        public async void GetAuditCheckListDetail(Int32 auditId, ProgressChangedHandler handler, Action<Boolean, List<String>, List<ErrorsModel>> completion)
        {
            AuditCheckListDetailResponse tempResp = null;


            if (!CrossConnectivity.Current.IsConnected)
            {
                completion?.Invoke(false, new List<String>() { DisplayStrings.Common.Offline.Localised() }, null);
            }
            else
            {
                await Task.Factory.StartNew(() =>
                {
                    tempResp = CallCheckListDetailAPI(auditId, handler, false);
                });

                if (tempResp == null)
                {
                    completion?.Invoke(false, new List<String>() { DisplayStrings.Common.ServerConnectionError.Localised() }, null);

                    return;
                }
                if (tempResp.Errors.Count > 0)
                {
                    completion?.Invoke(false, tempResp.Errors.Select(item => item.Message).ToList(), tempResp.Errors.ToList());

                    return;
                }


                var responseDetailModel = tempResp;

                RealmManager.Add(responseDetailModel);

                // This is true here, because a null response returned earlier.
                completion?.Invoke((responseDetailModel != null), null, null);
            }

        }


        /// <summary>
        /// Follows the same flow as GetAuditCheckListDetail, but merges the result into the stored
        /// detail's DetailLastUpdated instead of storing it as its own object. Completion reports
        /// true even when no stored detail matches, because AddRecordLastUpdateToCheckList then
        /// changes nothing.
        /// </summary>
        public async void GetCheckListLastUpdateDetails(Int32 checkListId, ProgressChangedHandler handler, Action<Boolean, List<String>, List<ErrorsModel>> completion)
        {
            RecordLastUpdatedModel tempResp = null;


            if (!CrossConnectivity.Current.IsConnected)
            {
                completion?.Invoke(false, new List<String>() { DisplayStrings.Common.Offline.Localised() }, null);
            }
            else
            {
                await Task.Factory.StartNew(() =>
                {
                    tempResp = CallCheckListLastUpdateAPI(checkListId, handler);
                });

                if (tempResp == null)
                {
                    completion?.Invoke(false, new List<String>() { DisplayStrings.Common.ServerConnectionError.Localised() }, null);

                    return;
                }
                if (tempResp.Errors.Count > 0)
                {
                    completion?.Invoke(false, tempResp.Errors.Select(item => item.Message).ToList(), tempResp.Errors.ToList());

                    return;
                }

                var recordLastUpdatedModel = tempResp;

                AddRecordLastUpdateToCheckList(checkListId, recordLastUpdatedModel);

                completion?.Invoke((recordLastUpdatedModel != null), null, null);
            }

        }

        /// <summary>
        /// Finds the current user's stored detail by InternalId. If it has no DetailLastUpdated
        /// yet, the whole model is attached. Otherwise only person ID, person name and timestamp
        /// are copied into the existing RecordLastUpdated. Both paths run inside
        /// RealmManager.Update. Exceptions are logged and swallowed, so the caller still reports
        /// success.
        /// </summary>
        private void AddRecordLastUpdateToCheckList(Int32 CheckListId, RecordLastUpdatedModel recordLastUpdatedModel)
        {
            var detailResponses = RealmManager.GetList<AuditCheckListDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);

            try
            {
                var checkListDetail = detailResponses.FirstOrDefault(o => o.Entity.InternalId == CheckListId)?.Entity;

                if (checkListDetail != null)
                {
                    if (checkListDetail.DetailLastUpdated == null)
                    {
                        RealmManager.Update(() =>
                        {
                            checkListDetail.DetailLastUpdated = recordLastUpdatedModel;
                        });
                    }
                    else
                    {
                        RealmManager.Update(() =>
                        {
                            checkListDetail.DetailLastUpdated.RecordLastUpdated.PersonId = recordLastUpdatedModel.RecordLastUpdated.PersonId;
                            checkListDetail.DetailLastUpdated.RecordLastUpdated.PersonName = recordLastUpdatedModel.RecordLastUpdated.PersonName;
                            checkListDetail.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
                        });

                    }
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
                return;
            }


        }

        /// <summary>
        /// A synchronous GET of page CurrentPage, CheckListPageSize rows long, for the current
        /// user. The result is tagged with the list tag plus CurrentPage so that RefreshData can
        /// find it. Any exception returns null, including one raised when Tag is set on a null
        /// response. GetAuditCheckList reports a null result as a connection error.
        /// </summary>
        private AuditCheckListResponse CallAuditCheckListApi()
        {
            try
            {
                String pageSize = CheckListPageSize.ToString();
                String pageNumber = CurrentPage.ToString();

                Dictionary<String, String> additionalHeaders = new()
                {
                     { "Authorization", SharedAppManager.Instance.AccessToken },
                {"CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId},
                {"Platform", "Mobile"}
                };
                string requestUrl = SharedAppManager.Instance.GetMSABaseURL() +
                                    string.Format(AppAPI.CheckListUrl, pageNumber, pageSize, SharedAppManager.Instance.UserName, "CheckLists");


                AuditCheckListResponse response = RequestHelper.GetResponse<AuditCheckListResponse>(
                    new RequestParams()
                    {
                        Url = requestUrl,
                        AdditionalHeaders = additionalHeaders,
                        Method = eHttpMethod.GET,
                        ContentType = eContentType.JSON
                    });

                response.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.AuditCheckListTag + CurrentPage);
                return response;
            }
            catch (Exception e)
            {
                int hResult = e?.HResult ?? 0;

                // Only exceptions with this HResult are logged; every exception returns null.
                if (hResult == -2146233088)
                {
                    Debug.WriteLine(e.Message);
                }

                return (null);
            }
        }

        /// <summary>
        /// Sends the same request to the same URL as CallAuditCheckListApi, but as a POST with the
        /// search text as searchTerm. The result gets the search tag, so search pages are stored
        /// apart from pages of the plain list.
        /// </summary>
        private AuditCheckListResponse CallAuditCheckPOSTListApi()
        {
            try
            {
                String pageSize = CheckListPageSize.ToString();
                String pageNumber = CurrentPage.ToString();

                Dictionary<String, String> postData = new() { { "searchTerm", searchText } };

                Dictionary<String, String> additionalHeaders = new()
                 {
                    {"Authorization", SharedAppManager.Instance.AccessToken},
                    {"CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId},
                    {"Platform", "Mobile"}
                 };

                string requestUrl = SharedAppManager.Instance.GetMSABaseURL() +
                                    string.Format(AppAPI.CheckListUrl, pageNumber, pageSize, SharedAppManager.Instance.UserName, "CheckLists");

                AuditCheckListResponse response = RequestHelper.GetResponse<AuditCheckListResponse>(
                    new RequestParams()
                    {
                        Url = requestUrl,
                        AdditionalHeaders = additionalHeaders,
                        Method = eHttpMethod.POST,
                        PostData = postData,
                        ContentType = eContentType.JSON
                    });

                response.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.AuditSearchCheckListTag + CurrentPage);
                return response;
            }
            catch (Exception e)
            {
                int hResult = e?.HResult ?? 0;

                if (hResult == -2146233088)
                {
                    Debug.WriteLine(e.Message);
                }

                return (null);
            }
        }


        /// <summary>
        /// Fetches the form for a template on a background task and passes the response to
        /// completion. Completion receives null on any failure. Nothing is stored here.
        /// </summary>
        public async void GetAuditForm(string templateId, Action<AuditCreateResponse> completion)
        {
            AuditCreateResponse AuditCreateResponse = null;
            await Task.Factory.StartNew(() =>
            {
                AuditCreateResponse = CallAuditGetFormAPI(templateId);
            });
            completion(AuditCreateResponse);
        }

        private AuditCreateResponse CallAuditGetFormAPI(string temmplateId)
        {
            try
            {

                Dictionary<String, String> additionalHeaders = new()
                 {
                    {"Authorization", SharedAppManager.Instance.AccessToken},
                    {"CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId},
                    {"Platform", "Mobile"}
                 };




                AuditCreateResponse response = RequestHelper.GetResponse<AuditCreateResponse>(
                    new RequestParams
                    {
                        Url = SharedAppManager.Instance.GetMSABaseURL() +
                                      string.Format(AppAPI.AuditGetForm, temmplateId, SharedAppManager.Instance.UserName),
                        AdditionalHeaders = additionalHeaders,
                        Method = eHttpMethod.GET,
                        ContentType = eContentType.JSON
                    });

                // The tag is the forms tag with the template ID appended.
                response.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.AuditForms) + temmplateId;
                return response;
            }
            catch (Exception)
            {
                return (null);
            }
        }


        /// <summary>
        /// Resets CurrentPage to 1. Then it picks the POST search call or the GET list call
        /// depending on whether search is active.
        /// </summary>
        private AuditCheckListResponse LoadFirstPage()
        {
            CurrentPage = 1;

            if (!string.IsNullOrEmpty(searchText) && IsSearchEnabled)
            {
                return CallAuditCheckPOSTListApi();
            }
            else
                return CallAuditCheckListApi();

        }

        /// <summary>
        /// Raises CurrentPage before the call, so the response is tagged for the page after the
        /// last one merged.
        /// </summary>
        private AuditCheckListResponse LoadNextPage()
        {
            CurrentPage++;

            if (!string.IsNullOrEmpty(searchText) && IsSearchEnabled)
            {
                return CallAuditCheckPOSTListApi();
            }
            else
                return CallAuditCheckListApi();
        }


        /// <summary>
        /// NextPage 1 means a fresh load. The page list is reset and every stored list response,
        /// search pages included, is deleted before page 1 is fetched. This runs on the background
        /// task started by GetAuditCheckList.
        /// </summary>
        private AuditCheckListResponse GetCheckListResponse()
        {
            if (NextPage == 1)
            {
                CheckListPages = new List<int>();
                RealmManager.DeleteAllObjects<AuditCheckListResponse>();
                return LoadFirstPage();
            }
            else
            {
                return LoadNextPage();
            }
        }


        /// <summary>
        /// A successful response gets the database tag for the checklist ID, the ID as InternalId,
        /// and the current user name. Later lookups filter on all three. A response without Entity
        /// is returned untagged, and any exception returns null.
        /// </summary>
        private AuditCheckListDetailResponse CallCheckListDetailAPI(Int32 auditCheckListId, ProgressChangedHandler handler, Boolean isInDraftDtate)
        {
            try
            {
                String auditChecklistId = auditCheckListId.ToString();

                eHttpMethod methodType = eHttpMethod.GET;


                Dictionary<String, String> additionalHeaders = new()
                {
                     { "Authorization", SharedAppManager.Instance.AccessToken },
                {"CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId},
                {"Platform", "Mobile"}
                };

                AuditCheckListDetailResponse response = RequestHelper.GetResponse<AuditCheckListDetailResponse>(
                    new RequestParams()
                    {
                        Url = SharedAppManager.Instance.GetMSABaseURL() +
                string.Format(AppAPI.CheckListDetailUrl, auditChecklistId, SharedAppManager.Instance.UserName),

                        AdditionalHeaders = additionalHeaders,
                        Method = methodType,
                        ContentType = eContentType.JSON
                    }, false, handler);





                if (response != null && response.Entity != null)
                {
                    response.Tag = SharedAppManager.Instance.GetDatabaseTag(auditCheckListId);
                    response.Entity.InternalId = auditCheckListId;
                    response.Username = SharedAppManager.Instance.UserName;
                }

                return response;
            }
            catch (Exception)
            {

            }
            return null;
        }
        private RecordLastUpdatedModel CallCheckListLastUpdateAPI(Int32 auditCheckListId, ProgressChangedHandler handler)
        {
            try
            {
                String auditChecklistId = auditCheckListId.ToString();

                eHttpMethod methodType = eHttpMethod.GET;


                // Unlike the other calls, this header set has no Platform entry.
                Dictionary<String, String> additionalHeaders = new()
                {
                     { "Authorization", SharedAppManager.Instance.AccessToken },
                {"CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId}
                };

                RecordLastUpdatedModel response = RequestHelper.GetResponse<RecordLastUpdatedModel>(
                    new RequestParams()
                    {
                        Url = SharedAppManager.Instance.GetMSABaseURL() +
                                 string.Format(AppAPI.CommonLastUpdateUrl, auditChecklistId, SharedAppManager.Instance.UserName),

                        AdditionalHeaders = additionalHeaders,
                        Method = methodType,
                        ContentType = eContentType.JSON
                    }, false, handler);




                return response;
            }
            catch (Exception)
            {

            }
            return null;
        }

        /// <summary>
        /// True only when 0 &lt;= index &lt; Count on a non-null, non-empty list. For example,
        /// index 3 with 3 rows gives false.
        /// </summary>
        private Boolean IsAuditListIndexValid(Int32 index)
        {
            if (!(index >= 0 && CheckListModelArray != null && CheckListModelArray.Count >= 1) || !(index < CheckListModelArray.Count))
            {
                return (false);
            }

            return (true);
        }

        /// <summary>
        /// Returns null for an invalid index. Otherwise it attaches the current user's stored
        /// detail whose InternalId matches the row ID, or null when none matches, which makes the
        /// cell report that the audit is not downloaded.
        /// </summary>
        public AuditCheckListCellViewModel AuditListCellViewModel(Int32 index)
        {
            if (!IsAuditListIndexValid(index))
            {
                return null;
            }

            var model = CheckListModelArray[index];


            AuditCheckListDetailModel detailModel = null;

            var checkListDetails = RealmManager.GetList<AuditCheckListDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);

            detailModel = checkListDetails.FirstOrDefault(o => o.Entity.InternalId == (Int32)long.Parse(model.Id))?.Entity;

            return new AuditCheckListCellViewModel(model, detailModel);
        }

        /// <summary>
        /// IDs that appear in no stored list page are skipped. For each other ID, the method
        /// deletes its stored detail and removes the row from the first stored page that holds it.
        /// It also removes the row from CheckListModelArray. Afterwards AutoLoadMore may request
        /// another page, and completion always receives true.
        /// </summary>
        public void RemoveCheckList(List<int> checkListIds, Action<Boolean> completion)
        {

            foreach (var item in checkListIds)
            {
                String removeCheckListId = item.ToString();

                var checkList =
               RealmManager.GetList<AuditCheckListResponse>().Where(x => x.rows.ToList().Find(x => x.Id == removeCheckListId) != null).ToList();

                if (checkList != null && checkList.Count > 0)
                {
                    var RemoveCheckList =
                        CheckListModelArray.Find(item => item.Id == removeCheckListId);

                    RealmManager.DeleteObject<AuditCheckListDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(item));

                    // The stored page is changed only when the row is also present in the visible
                    // list.
                    if (RemoveCheckList != null)
                    {
                        RealmManager.Update(() =>
                        {
                            _ = checkList[0].rows.Remove(RemoveCheckList);
                        });
                    }

                    //Update Local List
                    _ = CheckListModelArray.RemoveAll(item => item.Id == removeCheckListId);
                }
            }
            AutoLoadMore();


            completion(true);
        }

        /// <summary>
        /// Labels are localised, with fetching from the server listed first and opening the local
        /// copy second.
        /// </summary>
        public ChooseActionViewModel GetChooseActionViewModel()
        {
            var actions = new List<String>() { DisplayStrings.Audit.FetchFromServer.Localised(), DisplayStrings.Audit.OpenLocal.Localised() };

            var viewModel = new ChooseActionViewModel(actions) { Title = DisplayStrings.CheckList.ChooseAction.Localised() };

            return viewModel;
        }


        /// <summary>
        /// Requests another page while fewer than CheckListPageSize - 1 rows (14) are shown and
        /// more pages remain. For example, 10 rows left after removals trigger a load.
        /// </summary>
        private void AutoLoadMore()
        {
            if (CheckListModelArray.Count < CheckListPageSize - 1 && !IsAllPagesLoaded)
            {
                RequestLoadMore(true);

            }
        }

    }
}
