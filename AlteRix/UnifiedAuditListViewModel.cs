/*
 * Drives a paged, searchable list of unified audits. Online, it requests one page at a time from
 * the server and stores each page through RealmManager under a tag built from its page number. It
 * then reads that page back and appends it to RecordModelDisplayArray. The request is a GET, or a
 * POST when a card, sort, filter or search is active. Offline, it rebuilds the list from the rows
 * the current profile has downloaded, and applies the saved search, filter and sort locally.
 * FilteredRecordModelArray is a copy of the display list, and the index-based accessors read that
 * copy, so ResetFilteredRecordModelArray must run after the display list changes. Paging lives in
 * CurrentPage, NextPage, AuditListPages and IsAllPagesLoaded, and NextPage equal to 1 means start
 * over. Search text is debounced by a 500 ms timer, and the view reloads through the
 * RequestLoadMore callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using AlteRix.Models;
using AlteRix.Services;
using Plugin.Connectivity;
using System.Threading.Tasks;
using System.Timers;

namespace AlteRix
{
    /// <summary>
    /// Most behaviour switches on RecordListType, and only the "UnifiedAudit" case is handled here;
    /// many methods are virtual so a subclass can serve other list types.
    /// </summary>
    public class UnifiedAuditListViewModel
    {
        public delegate void AuditDetailNavigation(object viewModel);
        public delegate void AuditSubmitted(int internalId);
        /// <summary>
        /// Invoked with true to ask the view for its empty-list message;
        /// ResetFilteredRecordModelArray and the failed-load paths of GetUnifiedAuditList call it
        /// with no null check, so the view must assign it before any load.
        /// </summary>
        public delegate void ShowEmptyList(bool flag);
        /// <summary>
        /// Holds the last view model built by GetChooseActionViewModel, so that
        /// UpdateChooseActiontitle can retitle it later; it stays null until that method has run
        /// once.
        /// </summary>
        ChooseActionViewModel chooseActionViewModel;
        string ChooseActionTitletype;

        public const int AuditNotDonwnloadedStatus = -1;

        AuditPageListResponse ResponseListModel;
        /// <summary>
        /// Holds the most recent successful online page response, assigned in GetUnifiedAuditList
        /// just before it is stored and read back.
        /// </summary>
        UnifiedAuditListResponse UnifiedAuditResponseListModel;
        /// <summary>
        /// Rows shown in the list. Online, page 1 replaces this list and later pages are appended
        /// to it in RefreshUnifiedAuditData. Offline, it is rebuilt from the downloaded rows and
        /// then narrowed by the saved search, filter and sort.
        /// </summary>
        public List<UnifiedRecordListModel> RecordModelDisplayArray;
        /// <summary>
        /// Copy of RecordModelDisplayArray that RowCount and the index-based lookups read; it does
        /// not follow later changes to the display list until ResetFilteredRecordModelArray copies
        /// it again.
        /// </summary>
        public List<UnifiedRecordListModel> FilteredRecordModelArray;
        public AuditDetailNavigation GoToRecordDetailPage;
        public AuditSubmitted AuditIsSubmitted;
        public ShowEmptyList ShouldShowEmptyListMessage;

        public readonly RecentSearchViewModel RecentSearchViewModelObj;
        public int SelectedCheckListId;
        bool AllPagesLoaded;
        /// <summary>
        /// Callback into the view that asks for another load. Search, AutoLoadMore and search
        /// cancel call it with (true, true), and ApplyFilter calls it with (true, false). It is
        /// invoked with no null check, so it must be assigned before typing or paging starts.
        /// </summary>
        public Action<bool, bool> RequestLoadMore;
        /// <summary>
        /// Debounce timer, created on the first assignment to searhcText. Being a
        /// System.Timers.Timer with no synchronizing object, it raises Elapsed on a thread-pool
        /// thread, so SearchTimer and the RequestLoadMore callback run off the UI thread.
        /// </summary>
        private Timer timer;
        /// <summary>
        /// True only when the latest search text is non-empty and differs from the previous text;
        /// it also makes ShouldCallPostAPI choose the POST endpoint, which carries the search term.
        /// </summary>
        public bool IsSearchEnabled;
        public bool IsFormFilter;    
        public string _searchText;    
        /// <summary>
        /// Setting the text restarts a 500 ms countdown, so a burst of keystrokes produces one
        /// search: typing "abc" quickly sets the property three times, and only the text "abc" is
        /// searched, 500 ms after the last key.
        /// </summary>
        public string searhcText
        {
            get
            {
                return _searchText;
            }
            set
            {
                // Stopping the running countdown is what turns each new keystroke into a restart
                // rather than a second pending search.
                if(timer != null)
                {
                    timer.Stop();
                }

                // Compared before the backing field changes, so assigning the same text again
                // disables the search; the timer still fires, but OnTimedEvent returns early.
                bool noChangeInValue = (searhcText == value);
                _searchText = value;
                if (string.IsNullOrEmpty(_searchText) || noChangeInValue)
                {
                    IsSearchEnabled = false;
                }
                else
                {
                    IsSearchEnabled = true;
                }
                // The timer and its Elapsed subscription are created once; later assignments reuse
                // them, so the handler is never attached twice.
                if (timer == null)
                {
                    timer = new System.Timers.Timer(500);
                    timer.Elapsed += OnTimedEvent;                    
                }
                // Reassigning the card type to itself is done for the setter's side effects:
                // CurrentPage and NextPage go back to 1 and IsAllPagesLoaded is cleared, so the
                // coming search starts from the first page.
                CardType = _cardType;
                // The timer would repeat every 500 ms with its default auto-reset, but
                // OnTimedEvent stops it on the first tick, so each assignment leads to at most one
                // search.
                timer.Start();
            }
        }
        /// <summary>
        /// When true, the POST body takes HeaderCard from CardType and sends an empty Filters list
        /// instead of the saved filters; it also forces the POST endpoint.
        /// </summary>
        public bool IsFromCards;
        public string _cardType;
        /// <summary>
        /// Every assignment resets paging to page 1 and clears IsAllPagesLoaded, even when the
        /// value is unchanged; searhcText and ApplyFilter depend on this to restart loading.
        /// </summary>
        public string CardType
        {
            get
            {
                return _cardType;
            }
            set
            {
                CurrentPage = 1;
                NextPage = 1;
                IsAllPagesLoaded = false;
                _cardType = value;
            }
        }
        /// <summary>
        /// Runs once per debounce period on a thread-pool thread and starts the search only if the
        /// last text change enabled it.
        /// </summary>
        private void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            if (timer != null)
            {
                timer.Stop();
            }

            // Empty or unchanged text ends here, so clearing the search box does not reload by
            // itself; ShowOriginalResultsOnCancelSearch performs that reload.
            if (!IsSearchEnabled)
            {
                return;
            }
            SearchTimer();
        }
        /// <summary>
        /// Restarts the list for a new search. It clears the loaded pages and sets NextPage to 1,
        /// so the next GetUnifiedListResponse deletes the stored pages and fetches page one. It
        /// then saves the text as the "Title" filter and asks the view to reload.
        /// </summary>
        public virtual void SearchTimer()
        {
            AuditListPages.Clear();
            NextPage = 1;
            switch (RecordListType)
            {
                case "UnifiedAudit":
                    AuditListPages.Clear();
                    // The saved filter record is dereferenced right away, so it has to exist;
                    // GetAuditFilterApi creates one the first time the filter definitions arrive
                    // from the server.
                    UnifiedAuditSavedFilter auditFilterSavedData = RealmManager.GetObject<UnifiedAuditSavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.UnifiedAuditFilterTag));
                    auditFilterSavedData.SaveUnifiedAppliedFilter("Title", _searchText,null, null);
                    RequestLoadMore(true, true);
                    break;
            }
        }

        /// <summary>
        /// Reports whether paging has reached the end. Offline, it compares the number of
        /// downloaded rows with the number displayed. Online, it checks the stored page responses
        /// for one that is on the last page, or for the current page being short.
        /// </summary>
        public virtual bool GetALLpagesLoadedOrNot()
        {
            switch (RecordListType)
            {
                case "UnifiedAudit":

                    // Offline branch: it is true when nothing has been downloaded, or when every
                    // downloaded row is displayed. For example, 12 downloaded rows with 12
                    // displayed gives true, but a search that narrows the display to 3 of them
                    // gives false.
                    if (!CrossConnectivity.Current.IsConnected)
                    {
                        // if offline         
                        var updatedModel = RealmManager.GetObject<UnifiedAuditListResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditsDownloadedList));
                        if (updatedModel == null)
                        {
                            return true;
                        }
                        if (updatedModel.AuditList.rows.Count > 0)
                        {
                            if (RecordModelDisplayArray == null)
                            {
                                return false;
                            }
                            if (updatedModel.AuditList.rows.Count == RecordModelDisplayArray.Count)
                            {
                                return true;
                            }
                        }

                        return false;

                    }
                    else
                    {
                        // Stored pages are deleted whenever page 1 is fetched again, so this only
                        // sees pages from the current loading run; a stored page whose currentPage
                        // equals pageCount means the last page has arrived.
                        var updatedModel = RealmManager.GetList<UnifiedAuditListResponse>().Where(x => x.AuditList.pageCount == x.AuditList.currentPage).ToList();
                        if (updatedModel.Count > 0)
                        {
                            return true;
                        }
                        else
                        {
                            // Failing that, the stored page matching CurrentPage decides: with a
                            // page size of 10, a page holding 7 rows must be the last one.
                            var updatedModels = RealmManager.GetList<UnifiedAuditListResponse>().Where(x => x.AuditList.currentPage == CurrentPage).ToList();
                            if (updatedModels != null && updatedModels.Count > 0)
                            {
                                if (updatedModels[0].AuditList.rows.Count < AuditListPageSize)
                                {
                                    return true;
                                }
                            }

                            return false;

                        }
                    }
            }
            // List types other than "UnifiedAudit" always report false.
            return false;
        }

        /// <summary>
        /// Selects which branch of the switch-based methods runs; the default empty string matches
        /// no case, so those methods do nothing until it is set to "UnifiedAudit".
        /// </summary>
        public String RecordListType = "";

        /// <summary>
        /// Returns 0 before the first load, when the filtered list is still null.
        /// </summary>
        public int RowCount
        {
            get
            {
                if(FilteredRecordModelArray==null) return 0;
                return FilteredRecordModelArray.Count;
            }
        }
        public List<FilterOption> SelectedFilterKeywords { get; set; } = new List<FilterOption>();

        public List<FilterOption> SelectedSortKeywords { get; set; } = new List<FilterOption>();

        /// <summary>
        /// Unified 
        /// </summary>
        public List<int> AuditListPages = new List<int>();
        /// <summary>
        /// Rows requested per page; it is sent in the request URL and also sets the AutoLoadMore
        /// threshold.
        /// </summary>
        public int AuditListPageSize = 10;
        /// <summary>
        /// Overwritten with the server's pageCount by each successful list request.
        /// </summary>
        public int TotalPageCount = 0;
        
        /// <summary>
        /// CurrentPage is the page being requested or the highest one loaded; NextPage is the page
        /// that RefreshUnifiedAuditData reads back from storage, and when it is 1,
        /// GetUnifiedListResponse starts over.
        /// </summary>
        public int CurrentPage = 1;
        public int NextPage = 1;
        /// <summary>
        /// Set from the last refreshed page in RefreshUnifiedAuditData and cleared by the CardType
        /// setter; it gates offline paging and AutoLoadMore.
        /// </summary>
        public bool IsAllPagesLoaded
        {
            get
            {
                return AllPagesLoaded;
            }
            set
            {
                AllPagesLoaded = value;
            }
        }
        /// <summary>
        /// The recent-search helper is created once and kept for the life of this view model.
        /// </summary>
        public UnifiedAuditListViewModel()
        {
            RecentSearchViewModelObj = new RecentSearchViewModel(RecentSearchListType.AuditList);
        }
        /// <summary>
        /// Loads the next chunk of the list and reports through completion. Online, the blocking
        /// request runs on a background task and the stored page is read back into the list. A null
        /// response or server errors send messages to completion and return early. Success ends
        /// with completion(null) after the filtered list is refreshed. Being async void, the caller
        /// cannot await it, and its exceptions are not returned to the caller.
        /// </summary>
        public async void GetUnifiedAuditList(Action<List<string>> completion)
        {
            UnifiedAuditListResponse responseObj = null;
            
            if (!CrossConnectivity.Current.IsConnected)
            {
                //Offline
                if (AuditListPages.Count <= 0)
                {
                    GetOfflineRecordList();
                }
                else if (!IsAllPagesLoaded)
                {
                    // CurrentPage advances, but GetOfflineRecordList still rebuilds the whole
                    // downloaded list, because offline data is treated as the single page 1.
                    CurrentPage += 1;
                    GetOfflineRecordList();
                }
            }
            else
            {
                // The request is synchronous, so it runs on a background task; the code after the
                // await uses the response once the task finishes.
                await Task.Factory.StartNew(() =>
                {
                    responseObj = GetUnifiedListResponse();
                });

                
                // A null response means the request threw, since the Call*Api methods return null
                // from their catch blocks; it is reported as a server connection error.
                if (responseObj == null )
                {
                    completion(new List<string> { DisplayStrings.Common.ServerConnectionError.Localised() });
                    // Do not to able to connect with server, So Loading Data from local

                    // if record is null then show an empty Message
                    var updatedModel = RealmManager.GetObject<UnifiedAuditListResponse>(SharedAppManager.Instance.GetUnifiedDatabaseTag(Constants.UnifiedAuditListTag.ToString() + NextPage.ToString()));
                    // Checks whether a stored copy of the page NextPage exists with rows; if not,
                    // the view is told to show the empty message.
                    if (updatedModel == null || updatedModel.AuditList.rows.Count == 0)
                    {
                        ShouldShowEmptyListMessage(true);
                    }
                    // Tries to show whatever page is still stored. When NextPage was 1, the stored
                    // pages were deleted before the request, so nothing is found and the list
                    // stays as it was.
                    RefreshUnifiedAuditData();
                    return;
                }

                // Server-reported errors are passed through as their messages; the list is not
                // refreshed on this path.
                if (responseObj.Errors.Count > 0)
                {
                    completion(responseObj.Errors.Select(item => item.Message).ToList());

                    // if record is null then show an empty Message
                    var updatedModel = RealmManager.GetObject<UnifiedAuditListResponse>(SharedAppManager.Instance.GetUnifiedDatabaseTag(Constants.UnifiedAuditListTag.ToString() + NextPage.ToString()));
                    if (updatedModel == null || updatedModel.AuditList.rows.Count == 0)
                    {
                        ShouldShowEmptyListMessage(true);
                    }
                    return;
                }
                // The response is kept, stored under its per-page tag, and then read back by
                // RefreshUnifiedAuditData, which looks it up by that same tag.
                UnifiedAuditResponseListModel = responseObj;
                //Save to realm
                RealmManager.Add(UnifiedAuditResponseListModel);
                RefreshUnifiedAuditData();
            }
            
            // Reached on the offline path and on a successful online load; copies the display list
            // into the filtered list before reporting success.
            ResetFilteredRecordModelArray();
            completion(null);
        }

        /// <summary>
        /// Get List of Downloads from realm
        /// </summary>
        /// <param name="action"></param>
        public void GetDowunloadedList(Action<IList<UnifiedAuditListModel>> action)
        {
            // Returns the current profile's downloaded rows; when the profile has none stored, the
            // action is never invoked.
            var updatedModel = RealmManager.GetObject<UnifiedAuditListDownloaded>(SharedAppManager.Instance.GetProfileIdTag(SharedAppManager.Instance.GetCurrentProfileId()));
            if (updatedModel != null)
            {
                action(updatedModel.rows);
            }

        }
        /// <summary>
        /// Page 1 discards the loaded-page list and deletes every stored UnifiedAuditListResponse
        /// before fetching, so stale pages from an earlier search or filter cannot be read back.
        /// </summary>
        UnifiedAuditListResponse GetUnifiedListResponse()
        {
           if(NextPage == 1)
            {
                AuditListPages.Clear();
                RealmManager.DeleteAllObjects<UnifiedAuditListResponse>();
                
                return LoadUnifiedAuditFirstPage();
            }
           else
            {
                return LoadUnifiedAuditNextPage();
            }
        }
/// <summary>
/// Audit Calls
/// </summary>

        UnifiedAuditListResponse LoadUnifiedAuditFirstPage()
        {
            // Page 1 always resets CurrentPage, whatever the previous position was.
            CurrentPage = 1;
            if (ShouldCallPostAPI())
            {
                return CallUnifiedAuditPOSTListApi();
            }
            else
                return CallUnifiedAuditListApi();
        }

        /// <summary>
        /// Advances CurrentPage before the request. After page 2 was refreshed, CurrentPage is 2
        /// and NextPage is 3; this step makes CurrentPage 3, so the response is tagged with 3 and
        /// RefreshUnifiedAuditData, reading NextPage 3, finds it.
        /// </summary>
        UnifiedAuditListResponse LoadUnifiedAuditNextPage()
        {
            CurrentPage += 1;


            if (ShouldCallPostAPI())
            {
                return CallUnifiedAuditPOSTListApi();
            }
            else
                return CallUnifiedAuditListApi();
        }
        /// <summary>
        /// Plain GET for the list when no card, sort, filter or search applies. The page number,
        /// page size and user name go into the URL. Any exception yields null.
        /// </summary>
        UnifiedAuditListResponse CallUnifiedAuditListApi()
        {
            try
            {
                string StringPageSize = AuditListPageSize.ToString();

                string StringPageNumber = CurrentPage.ToString();

                var headers = new Dictionary<string, string> { { "Authorization", SharedAppManager.Instance.AccessToken }, { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId },{ "Platform", "Mobile" } };
                var response = RequestHelper.GetResponse<UnifiedAuditListResponse>(new RequestParams
                {
                    Url = $"{SharedAppManager.Instance.GetMSABaseURL()}" + String.Format(AppAPI.UnifiedAuditList, StringPageNumber, StringPageSize, SharedAppManager.Instance.UserName),
                    AdditionalHeaders = headers,
                    Method = eHttpMethod.GET,
                    ContentType = eContentType.JSON
                });
                // The per-page tag joins the list tag and the page number; RefreshUnifiedAuditData
                // and GetUnifiedAuditList rebuild the same tag from NextPage to read the page
                // back.
                response.Tag = SharedAppManager.Instance.GetUnifiedDatabaseTag(Constants.UnifiedAuditListTag.ToString() + CurrentPage.ToString());
                response.Username = SharedAppManager.Instance.UserName;
                TotalPageCount = response.AuditList.pageCount;
                
                return response;
            }
            catch (Exception ex)
            {
                // Whatever the HResult is, control falls through and the method returns null,
                // which the caller reports as a server connection error.
                var hr = ex?.HResult ?? 0;
                if (hr == unchecked((int)0x80131500))
                {
                    //these are the headers that indicate the device isn't connected to internet
                }
            }
            return null;
        }
       
        /// <summary>
        /// POST variant used when ShouldCallPostAPI is true. Its body carries the card, sort column
        /// definitions, filters, search term and a few fixed flags, built from the saved filter
        /// record. The response is tagged and handled exactly like the GET response.
        /// </summary>
        UnifiedAuditListResponse CallUnifiedAuditPOSTListApi()
        {
            try
            {


                string StringPageSize = AuditListPageSize.ToString();

                string StringPageNumber = CurrentPage.ToString();


                var headers = new Dictionary<string, string> { { "Authorization", SharedAppManager.Instance.AccessToken }, { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId },{ "Platform", "Mobile" } };
                var postData = new Dictionary<string, object>();

                // The saved filter record supplies the card, sort and filters; a missing record
                // throws here, and the catch returns null.
                UnifiedAuditSavedFilter auditFilterSavedData = RealmManager.GetObject<UnifiedAuditSavedFilter>(SharedAppManager.Instance.GetUnifiedDatabaseTag(Constants.UnifiedAuditFilterTag.ToString()));
                if (!string.IsNullOrEmpty(auditFilterSavedData.Card))
                {
                    postData.Add("HeaderCard", auditFilterSavedData.Card);
                }
                // The indexer sets or replaces HeaderCard, so the card chosen on screen wins over
                // a saved card without the duplicate-key exception that a second Add would raise.
                if (IsFromCards)
                {
                    postData["HeaderCard"] = CardType;
                }
                //Sort
                var groupBy = auditFilterSavedData.GetUnifiedAudSortField();
                // The sort fields are sent as column definitions, and the alias of the first one
                // also becomes the groupby value; with no sort fields, groupby is left out.
                postData.Add("ColumnDefinitions", groupBy);
                if(groupBy.Count > 0)
                {
                    postData.Add("groupby", groupBy[0].Alias);
                }
               
                //Filter
                if(!IsFromCards)
                {
                    // Saved filters are sent only outside card mode; in card mode an empty list is
                    // sent, so only the card narrows the results.
                    postData.Add("Filters", auditFilterSavedData.GetFilterField());
                }
                else
                {
                    List<FilterPostData> filterPostData = new List<FilterPostData>();
                    postData.Add("Filters", filterPostData);
                }                
                // Fixed values: top-level records only, archived records included, and no advanced
                // conditions.
                postData.Add("parentRecordId", 0);
                postData.Add("showArchived", true);
                // The search term is always present in the body, as an empty string when no search
                // text has been set.
                if(searhcText== null)
                    postData.Add("searchTerm", "");
                else
                    postData.Add("searchTerm", searhcText);
               
                postData.Add("advancedFilterConditions", new List<FilterPostData>());


                var response = RequestHelper.GetResponse<UnifiedAuditListResponse>(new RequestParams
                {
                    Url = $"{SharedAppManager.Instance.GetMSABaseURL()}" + String.Format(AppAPI.UnifiedPostAuditList, StringPageNumber, StringPageSize, SharedAppManager.Instance.UserName),
                    AdditionalHeaders = headers,
                    Method = eHttpMethod.POST,
                    PostData = postData,
                    ContentType = eContentType.JSON
                });
                // Tagged the same way as the GET response, so RefreshUnifiedAuditData reads either
                // one back without knowing which endpoint produced it.
                response.Tag = SharedAppManager.Instance.GetUnifiedDatabaseTag(Constants.UnifiedAuditListTag.ToString() + CurrentPage.ToString());
                response.Username = SharedAppManager.Instance.UserName;
                TotalPageCount = response.AuditList.pageCount;

                return response;
            }
            catch (Exception ex)
            {
                var hr = ex?.HResult ?? 0;
                if (hr == unchecked((int)0x80131500))
                {
                    //these are the headers that indicate the device isn't connected to internet
                }
            }
            return null;
        }
        /// <summary>
        /// Reads the stored page NextPage back into the list: page 1 replaces the rows and later
        /// pages append them. It then recomputes the paging counters from the loaded pages. For
        /// example, after page 1 of 3, AuditListPages is [1], CurrentPage 1, NextPage 2 and
        /// IsAllPagesLoaded false. A missing page throws inside the try and leaves every field
        /// unchanged.
        /// </summary>
        void RefreshUnifiedAuditData()
        {
            try
            {
                var updatedModel = RealmManager.GetObject<UnifiedAuditListResponse>(SharedAppManager.Instance.GetUnifiedDatabaseTag(Constants.UnifiedAuditListTag.ToString() + NextPage.ToString()));
                if (updatedModel.AuditList.rows.Count > 0 && NextPage == 1)
                {
                    // ConvertAll builds a new list, so appending later pages changes this list and
                    // not the stored page.
                    RecordModelDisplayArray = updatedModel.AuditList.rows.ToList().ConvertAll(x => (UnifiedRecordListModel)x);
                    int pageNumber = updatedModel.AuditList.currentPage;
                    AuditListPages.Add(pageNumber);
                }
                else if (updatedModel.AuditList.rows.Count > 0 && NextPage > 1)
                {
                    // Appending assumes page 1 already created the display list earlier in this
                    // loading run.
                    RecordModelDisplayArray.AddRange(updatedModel.AuditList.rows);
                    int pageNumber = updatedModel.AuditList.currentPage;
                    AuditListPages.Add(pageNumber);
                }

                // After sorting, the highest loaded page sets both counters: with pages [1, 2]
                // loaded, CurrentPage becomes 2 and NextPage 3; with none loaded, both fall back
                // to 1.
                AuditListPages.Sort((a, b) => a.CompareTo(b));
                CurrentPage = (AuditListPages.Count > 0 ? AuditListPages.Last() : 1);
                NextPage = (AuditListPages.Count > 0 ? AuditListPages.Last() + 1 : 1);
                // All pages are loaded once the page just read is the server's last page, for
                // example page 3 of 3.
                IsAllPagesLoaded = updatedModel.AuditList.currentPage == updatedModel.AuditList.pageCount;
                // May chain straight into another load when this page left too few rows on screen.
                AutoLoadMore();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Get List of Downloads from realm
        /// </summary>
        /// <param name="action"></param>
        public void GetDowunloadedList(Action<bool> action)
        {
            // Rebuilds the offline list and the filtered copy before calling back; the callback
            // always receives true, even when nothing was downloaded.
            GetOfflineRecordList();
            ResetFilteredRecordModelArray();
            action(true);
        }

        /// <summary>
        /// Get Last updated Details
        /// </summary>
        /// <param name="recordId"></param>
        /// <param name="handler"></param>
        /// <param name="completion"></param>
        public async void GetRecordLastUpdateDetails(string recordId, ProgressChangedHandler handler, Action<RecordLastUpdatedModel, List<string>> completion)
        {
            // Stays null on every failure path, so the completion receives a null model together
            // with the error messages, and the model only after a successful call.
            RecordLastUpdatedModel recordLastUpdatedModel = null;

            RecordLastUpdatedModel tempResp = null;
            // Offline, no request is made and the offline message is returned at once.
            if (!CrossConnectivity.Current.IsConnected)
            {
                completion?.Invoke(recordLastUpdatedModel, new List<string> { DisplayStrings.Common.Offline.Localised() });
                return;
            }
            // The request is synchronous, so it runs on a background task and is awaited.
            await Task.Factory.StartNew(() =>
            {
                tempResp = CommonNetworkModel.CallRecordLastUpdateAPI(recordId, handler);
            });


            if (tempResp == null)
            {
                completion?.Invoke(recordLastUpdatedModel, new List<string> { DisplayStrings.Common.ServerConnectionError.Localised() });
                return;
            }
            if (tempResp.Errors.Count > 0)
            {
                completion?.Invoke(recordLastUpdatedModel, tempResp.Errors.Select(item => item.Message).ToList());
                return;
            }

            // The timestamps are written into the stored audit detail before the caller hears of
            // success.
            recordLastUpdatedModel = tempResp;
            AddRecordLastUpdateToRecord(recordId, recordLastUpdatedModel);
            completion?.Invoke(recordLastUpdatedModel, null);
        }

        /// <summary>
        /// Get List of Downloads from realm
        /// </summary>
        /// <param name="action"></param>
        public void GetDowunloadedList(Action action)
        {
            // Same as the other overloads without a value: rebuild offline, refresh the filtered
            // copy, then call back.
            GetOfflineRecordList();
            ResetFilteredRecordModelArray();
            action();
        }

        /// <summary>
        /// Request and fetch to download required APIs
        /// </summary>
        public async Task GetRequiredAPIs()
        {
            // Offline there is nothing to fetch, so this returns at once and leaves the stored
            // data as it is.
            if (!CrossConnectivity.Current.IsConnected)
            {
                return;
            }


            // The filter definitions and the reference data load concurrently, and WhenAll
            // finishes only after both tasks end.
            List<Task> allTasks = new List<Task>();
            allTasks.Add(Task.Run(async () => { await GetAuditFilterApi(); }));
            allTasks.Add(LoadAuditDependencyApi());
            await Task.WhenAll(allTasks);

        }

        /// <summary>
        /// to check any filter applied
        /// </summary>
        /// <returns></returns>
        public bool CheckAnyFilterApplied()
        {
            // Returns true as soon as a saved "String" filter has a non-empty first value, or a
            // saved "flatList" filter has a non-empty first value list. Other filter types, and
            // entries without a filter or without applied values, are skipped. The method reads
            // only the first applied entry of each filter.
            var auditFilterSavedData = RealmManager.GetObject<UnifiedAuditSavedFilter>(SharedAppManager.Instance.GetUnifiedDatabaseTag(Constants.UnifiedAuditFilterTag.ToString()));
            var auditFilterList = auditFilterSavedData.Filter.ToList();
            foreach (var field in auditFilterList)
            {
                if(field.Filter != null)
                switch (field.Filter.type)
                {
                    case "String":
                        if(field.Filter.appliedFilter != null)
                        if (field.Filter.appliedFilter[0].value == "")
                            continue;
                        else
                                return true;
                        else
                            continue;
                    case "flatList":
                        if(field.Filter.appliedFilter != null)
                        if (field.Filter.appliedFilter[0].arrValue.Count == 0)
                            continue;
                        else
                            return true;
                        else
                            continue;
                }
                else
                {
                    continue;
                }
                
            }

            return false;
        }
    
        public bool CheckFilterApplied()
        {
            // anyFilterApplied is only ever set to false, so a true result comes only from the
            // early returns; the outcome matches CheckAnyFilterApplied for the same saved data.
            bool anyFilterApplied = false;
            var auditFilterSavedData = RealmManager.GetObject<UnifiedAuditSavedFilter>(SharedAppManager.Instance.GetUnifiedDatabaseTag(Constants.UnifiedAuditFilterTag.ToString()));
            var auditFilterList = auditFilterSavedData.Filter.ToList();
            foreach (var field in auditFilterList)
            {
                if (field.Filter != null)
                switch (field.Filter.type)
                {
                    case "String":
                            if (field.Filter.appliedFilter != null)
                            {
                                if (field.Filter.appliedFilter[0].value == "")
                                    anyFilterApplied = false;
                                else
                                    return true;
                            }
                            else
                                anyFilterApplied= false;
                            break;
                    case "flatList":
                            if (field.Filter.appliedFilter != null)
                            {
                                if (field.Filter.appliedFilter[0].arrValue.Count == 0)
                                    anyFilterApplied = false;
                                else
                                    return true;
                            }
                            else
                                anyFilterApplied = false;
                            break;
                    default:
                        break;
                }
                else
                {
                    anyFilterApplied = false;
                }
            }

            return anyFilterApplied;
        }

        public string CheckSortApplied()
        {
            // Returns the Sorting value of the last saved sort entry, such as "Desc", or "None"
            // when no sort is saved; SaveAuditFilter keeps a single entry, so that entry decides.
            string getAuditOrderType = "None";
            var auditFilterSavedData = RealmManager.GetObject<UnifiedAuditSavedFilter>(SharedAppManager.Instance.GetUnifiedDatabaseTag(Constants.UnifiedAuditFilterTag.ToString()));
            var auditFilterList = auditFilterSavedData.Sort.ToList();

            foreach (var field in auditFilterList)
            {
                if (field.Sorting == "None")
                {
                    getAuditOrderType = "None";
                }
                else
                {
                    getAuditOrderType = field.Sorting;
                }
            }

            return getAuditOrderType;
        }

        /// <summary>
        /// Calling audit filter API
        /// </summary>
        /// <returns></returns>
        private async Task GetAuditFilterApi()
        {
          
            // Fetches the filter definitions, stores them, and merges their defaults into the
            // saved filter record. Offline, it only reads the stored definitions.
            UnifiedAuditFilterResponse auditFilterlistResponse = null;

            if (!CrossConnectivity.Current.IsConnected)
            {
                auditFilterlistResponse = RealmManager.GetObject<UnifiedAuditFilterResponse>(SharedAppManager.Instance.GetUnifiedDatabaseTag(Constants.UnifiedAuditFilterTag.ToString()));
            }
            else
            {
                await Task.Factory.StartNew(() =>
                {
                    auditFilterlistResponse = CallAuditFilterApi();
                });

                if (null != auditFilterlistResponse)
                {
                    RealmManager.Add(auditFilterlistResponse);
                    var SaveFilters = RealmManager.GetObject<UnifiedAuditSavedFilter>(SharedAppManager.Instance.GetUnifiedDatabaseTag(Constants.UnifiedAuditFilterTag.ToString()));
                    // Creates the saved filter record on first use, so that later readers such as
                    // ShouldCallPostAPI and SearchTimer find one under the expected tag.
                    if (SaveFilters == null)
                    {
                        SaveFilters = new UnifiedAuditSavedFilter();
                        SaveFilters.Tag = SharedAppManager.Instance.GetUnifiedDatabaseTag(Constants.UnifiedAuditFilterTag.ToString());
                        RealmManager.Add(SaveFilters);
                    }
                    // SaveAuditFilter changes the stored Filter and Sort lists, so it runs inside
                    // RealmManager.Update.
                    RealmManager.Update(() => SaveAuditFilter(auditFilterlistResponse));
                }
            }
          
        }
        /// <summary>
        /// Merges the server's field definitions into the saved filter record. A field with applied
        /// filters is added only if its alias is not already saved, so filters the user set keep
        /// priority. Every field whose Sorting is not "None" replaces the Sort list, so the last
        /// such field wins. If A is "Asc" and then B is "Desc", only B remains.
        /// </summary>
        private UnifiedAuditSavedFilter SaveAuditFilter(UnifiedAuditFilterResponse auditFilterlistResponse)
        {
            var SaveFilter = RealmManager.GetObject<UnifiedAuditSavedFilter>(SharedAppManager.Instance.GetUnifiedDatabaseTag(Constants.UnifiedAuditFilterTag.ToString()));
            foreach (var field in auditFilterlistResponse.MetaDataList.Fields)
            {
                // Each step has its own try, so one malformed field does not stop the other fields
                // or the sort step.
                try
                {
                    //save filters
                    if (field.Filter != null)
                    {
                        if (field.Filter.appliedFilter.Count > 0)
                        {
                            //check if already exists
                            var exists = SaveFilter.Filter.ToList().Find(x => x.Alias == field.Alias);
                            if (exists == null)
                            {
                                SaveFilter.Filter.Add(field);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {

                }

                try
                {
                    //save sort order
                    if (field.Sorting != "None")
                    {
                        SaveFilter.Sort.Clear();
                        SaveFilter.Sort.Add(field);
                    }
                }
                catch (Exception ex)
                {

                }


            }
            
            return SaveFilter;
            
        }
        /// <summary>
        /// Fetches the filter field definitions for the current user and tags the response with the
        /// filter tag that GetAuditFilterApi stores it under; any exception yields null.
        /// </summary>
        UnifiedAuditFilterResponse CallAuditFilterApi()
        {
            try
            {
                var headers = new Dictionary<string, string> { { "Authorization", SharedAppManager.Instance.AccessToken }, { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId },{ "Platform", "Mobile" } };
                var auditFilterResponse = RequestHelper.GetResponse<UnifiedAuditFilterResponse>(new RequestParams
                {
                    Url = $"{SharedAppManager.Instance.GetMSABaseURL()}" + String.Format(AppAPI.UnifiedAuditFilter, SharedAppManager.Instance.UserName),
                    AdditionalHeaders = headers,
                    Method = eHttpMethod.GET,
                    ContentType = eContentType.JSON
                });
                auditFilterResponse.Tag = SharedAppManager.Instance.GetUnifiedDatabaseTag(Constants.UnifiedAuditFilterTag.ToString());
                return auditFilterResponse;
            }
            catch (Exception ex)
            {
                
                return null;
            }
        }


        /// <summary>
        /// Fetches one audit's detail with progress reporting. On success it tags the response with
        /// the audit Id, records the user name, and stamps the local download time. Any exception
        /// yields null.
        /// </summary>
        UnifiedAuditCreateResponse CallAuditDetailApi(string auditId, ProgressChangedHandler handler, bool isInDraftDtate)
        {
            try
            {
                var id = auditId.ToString();
                var method = eHttpMethod.GET;
                var headers = new Dictionary<string, string> { { "Authorization", SharedAppManager.Instance.AccessToken }, { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId },{ "Platform", "Mobile" } };
                
                var auditDetailResponse = RequestHelper.GetResponse<UnifiedAuditCreateResponse>(new RequestParams
                {
                    Url = $"{SharedAppManager.Instance.GetMSABaseURL()}" + String.Format(AppAPI.AuditCreateUrl, id, SharedAppManager.Instance.UserName),
                    AdditionalHeaders = headers,
                    Method = method,
                    ContentType = eContentType.JSON
                }, handler: handler);

                if (auditDetailResponse != null && auditDetailResponse.AuditModel != null)
                {
                    auditDetailResponse.Tag = SharedAppManager.Instance.GetUnifiedDatabaseTag(auditDetailResponse.AuditModel.Id);
                    auditDetailResponse.Username = SharedAppManager.Instance.UserName;
                    // The download time is stored as text in month/day/year 12-hour form with AM
                    // or PM, using the device clock.
                    auditDetailResponse.AuditModel.LastDownloadedTime = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");
                    
                }
                return auditDetailResponse;
            }
            catch (Exception ex)
            {

                return null;
            }
        }

        /// <summary>
        /// Adds the displayed row with this id to the current profile's downloaded list, creating
        /// that list on first use. Id "0" and rows already in the list are skipped. Unlike
        /// UpdateRecordDownloadList, an existing entry is left unchanged.
        /// </summary>
        public virtual void updateRecordDownloadList(string recordId)
        {
            switch (RecordListType)
            {
                case "UnifiedAudit":
                    {
                        if (recordId == "0")
                            return;
                        //Check if downloaded already 
                        var updatedModel = RecordModelDisplayArray.Find(x => x.Id == recordId.ToString());
                        // This local variable hides the ResponseListModel field for the rest of
                        // the block.
                        var ResponseListModel = RealmManager.GetObject<UnifiedAuditListDownloaded>(SharedAppManager.Instance.GetProfileIdTag(SharedAppManager.Instance.GetCurrentProfileId()));
                        if (ResponseListModel == null)
                        {
                            var record = new UnifiedAuditListDownloaded();
                            record.Tag = SharedAppManager.Instance.GetProfileIdTag(SharedAppManager.Instance.GetCurrentProfileId());
                            RealmManager.Add(record);

                            // Read back after Add, so the rest of the method works on the stored
                            // object.
                            ResponseListModel = RealmManager.GetObject<UnifiedAuditListDownloaded>(SharedAppManager.Instance.GetProfileIdTag(SharedAppManager.Instance.GetCurrentProfileId()));
                        }

                        var alreadyExist = ResponseListModel.rows.ToList().Find(x => x.Id == recordId.ToString());
                        if (alreadyExist != null)
                        {
                            return;
                        }

                        // A missing row makes Find return null, the type test fails, and nothing
                        // is added.
                        if (updatedModel is UnifiedAuditListModel)
                        {
                            var auditRecord = updatedModel as UnifiedAuditListModel;
                            RealmManager.Update(() => { ResponseListModel.rows.Add(auditRecord); });
                        }
                        break;
                    }
            }
        }

        public virtual void removeRecordFromDownoadList(string recordId)
        {
            switch (RecordListType)
            {
                case "UnifiedAudit":
                    {

                        break;
                    }
            }
        }

        /// <summary>
        /// Fetches the management-system reference data and tags it for storage; any exception
        /// yields null. The other reference calls below follow the same pattern with their own
        /// endpoint and tag.
        /// </summary>
        ManagementSystemModel CallManagementSystemApi()
        {
            try
            {

                var headers = new Dictionary<string, string> { { "Authorization", SharedAppManager.Instance.AccessToken }, { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId } };
                var response = RequestHelper.GetResponse<ManagementSystemModel>(new RequestParams
                {
                    Url = $"{SharedAppManager.Instance.GetMSABaseURL()}" + String.Format(AppAPI.UnifiedManagementSystem, SharedAppManager.Instance.UserName),
                    AdditionalHeaders = headers,
                    Method = eHttpMethod.GET,
                    ContentType = eContentType.JSON
                });
                response.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.ManagementTag);
                return response;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Same pattern for categories, tagged with CategoryTag.
        /// </summary>
        CategoryModel CallCategoriesApi()
        {
            try
            {
                var headers = new Dictionary<string, string> { { "Authorization", SharedAppManager.Instance.AccessToken }, { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId } };
                var response = RequestHelper.GetResponse<CategoryModel>(new RequestParams
                {
                    Url = $"{SharedAppManager.Instance.GetMSABaseURL()}" + String.Format(AppAPI.UnifiedCategory, SharedAppManager.Instance.UserName),
                    AdditionalHeaders = headers,
                    Method = eHttpMethod.GET,
                    ContentType = eContentType.JSON
                });
                response.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.CategoryTag);
                return response;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Same pattern for currencies, tagged with CurrencyTag.
        /// </summary>
        CurrenciesModel CallCurrenciesApi()
        {
            try
            {
                var headers = new Dictionary<string, string> { { "Authorization", SharedAppManager.Instance.AccessToken }, { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId } };
                var response = RequestHelper.GetResponse<CurrenciesModel>(new RequestParams
                {
                    Url = $"{SharedAppManager.Instance.GetMSABaseURL()}" + String.Format(AppAPI.UnifiedCurrency, SharedAppManager.Instance.UserName),
                    AdditionalHeaders = headers,
                    Method = eHttpMethod.GET,
                    ContentType = eContentType.JSON
                });
                response.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.CurrencyTag);
                return response;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Same pattern for locations, tagged with LocationTag.
        /// </summary>
        LocationsInternalModel CallLocationsInternalApi()
        {
            try
            {
                var headers = new Dictionary<string, string> { { "Authorization", SharedAppManager.Instance.AccessToken }, { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId } };
                var response = RequestHelper.GetResponse<LocationsInternalModel>(new RequestParams
                {
                    Url = $"{SharedAppManager.Instance.GetMSABaseURL()}" + String.Format(AppAPI.GetLocations, SharedAppManager.Instance.UserName),
                    AdditionalHeaders = headers,
                    Method = eHttpMethod.GET,
                    ContentType = eContentType.JSON
                });
                response.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.LocationTag);
                return response;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Same pattern for causes, tagged with CausesTag.
        /// </summary>
        CausesModel CallCausesApi()
        {
            try
            {
                var headers = new Dictionary<string, string> { { "Authorization", SharedAppManager.Instance.AccessToken }, { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId } };
                var response = RequestHelper.GetResponse<CausesModel>(new RequestParams
                {
                    Url = $"{SharedAppManager.Instance.GetMSABaseURL()}" + String.Format(AppAPI.Unifiedcauses, SharedAppManager.Instance.UserName),
                    AdditionalHeaders = headers,
                    Method = eHttpMethod.GET,
                    ContentType = eContentType.JSON
                });
                response.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.CausesTag);
                return response;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Same pattern for department processes, tagged with DeptProcessTag.
        /// </summary>
        DepartmentProcessModel CallDepartmentProcessApi()
        {
            try
            {
                var headers = new Dictionary<string, string> { { "Authorization", SharedAppManager.Instance.AccessToken }, { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId } };
                var response = RequestHelper.GetResponse<DepartmentProcessModel>(new RequestParams
                {
                    Url = $"{SharedAppManager.Instance.GetMSABaseURL()}" + String.Format(AppAPI.UnifiedDepartmentProcess, SharedAppManager.Instance.UserName),
                    AdditionalHeaders = headers,
                    Method = eHttpMethod.GET,
                    ContentType = eContentType.JSON
                });
                response.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.DeptProcessTag);
                return response;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Fire-and-forget entry point for callers that cannot await; exceptions from the load are
        /// not returned to the caller.
        /// </summary>
        public async void GetAuditDependencyApi()
        {
            await LoadAuditDependencyApi();
        }

        /// <summary>
        /// Loads six reference datasets. Offline, they are read from storage into locals. Online,
        /// they are fetched one after another on a single background task, and then every result is
        /// handed to RealmManager.Add, including any call that returned null.
        /// </summary>
        private async Task LoadAuditDependencyApi()
        {
            ManagementSystemModel managementSystemModel = null;
            CategoryModel categoryModel = null;
            CurrenciesModel currenciesModel = null;
            LocationsInternalModel locationsModel = null;
            CausesModel causesModel = null;
            DepartmentProcessModel deptProcessModel = null;

            if (!CrossConnectivity.Current.IsConnected)
            {
                managementSystemModel = RealmManager.GetObject<ManagementSystemModel>(SharedAppManager.Instance.GetDatabaseTag(Constants.ManagementTag));
                categoryModel = RealmManager.GetObject<CategoryModel>(SharedAppManager.Instance.GetDatabaseTag(Constants.CategoryTag));
                currenciesModel = RealmManager.GetObject<CurrenciesModel>(SharedAppManager.Instance.GetDatabaseTag(Constants.CurrencyTag));
                locationsModel = RealmManager.GetObject<LocationsInternalModel>(SharedAppManager.Instance.GetDatabaseTag(Constants.LocationTag));
                causesModel = RealmManager.GetObject<CausesModel>(SharedAppManager.Instance.GetDatabaseTag(Constants.CausesTag));
                deptProcessModel = RealmManager.GetObject<DepartmentProcessModel>(SharedAppManager.Instance.GetDatabaseTag(Constants.DeptProcessTag));
            }
            else
            {
                await Task.Factory.StartNew(() =>
                {
                    // These six requests run in sequence inside the task, so the total time is the
                    // sum of the six.
                    managementSystemModel = CallManagementSystemApi();
                    categoryModel = CallCategoriesApi();
                    currenciesModel = CallCurrenciesApi();
                    locationsModel = CallLocationsInternalApi();
                    causesModel = CallCausesApi();
                    deptProcessModel = CallDepartmentProcessApi();
                });

                RealmManager.Add(managementSystemModel);
                RealmManager.Add(categoryModel);
                RealmManager.Add(currenciesModel);
                RealmManager.Add(locationsModel);
                RealmManager.Add(causesModel);
                RealmManager.Add(deptProcessModel);
            }
        }

        #region GetOfflineRecodList

        /// <summary>
        /// Rebuilds the list from the current profile's downloaded rows. The order is: copy the
        /// rows, mark page 1 as loaded, narrow by title search, apply the saved filters, then sort.
        /// Each step builds on the one before, so the sort only sees rows that survived search and
        /// filter. An exception skips the remaining steps.
        /// </summary>
        public virtual void GetOfflineRecordList()
        {
            switch (RecordListType)
            {
                case "UnifiedAudit":
                    try
                    {
                        var updatedModel = RealmManager.GetObject<UnifiedAuditListDownloaded>(SharedAppManager.Instance.GetProfileIdTag(SharedAppManager.Instance.CurrentProfileID));
                        if (updatedModel != null)
                        {
                            var temp = updatedModel.rows.ToList().ConvertAll(x => (UnifiedRecordListModel)x);

                            if (RecordModelDisplayArray == null)
                            {
                                RecordModelDisplayArray = new List<UnifiedRecordListModel>();
                            }
                            // Clearing before AddRange keeps repeated calls from duplicating rows.
                            RecordModelDisplayArray.Clear();
                            RecordModelDisplayArray.AddRange(temp);


                            // Offline data counts as the single page 1; when nothing has been
                            // downloaded, AuditListPages is left as it was.
                            if (RecordModelDisplayArray.Count > 0)
                            {
                                AuditListPages.Clear();
                                AuditListPages.Add(1);
                            }
                            var auditFilterSavedData = RealmManager.GetObject<UnifiedAuditSavedFilter>(SharedAppManager.Instance.GetUnifiedDatabaseTag(Constants.UnifiedAuditFilterTag.ToString()));


                            //searching
                            if (!string.IsNullOrEmpty(searhcText))
                            {
                                // Case-insensitive substring match on the title: searching "fire"
                                // keeps "Fire Drill".
                                RecordModelDisplayArray = RecordModelDisplayArray.FindAll(x => x.Title.ToLower().Contains(searhcText.ToLower()));
                            }

                            //offline filtering
                            var filter = auditFilterSavedData.GetFilterField();
                            if (filter.Count > 0)
                            {
                                // OfflineFilter returns a list, and the result replaces the
                                // display list.
                                RecordModelDisplayArray = OfflineFilter(RecordModelDisplayArray, filter);
                            }

                            //offline sorting
                            var sort = auditFilterSavedData.GetUnifiedAudSortField();
                            if (sort.Count > 0)
                            {
                                var groupBy = sort[0].Alias;                                
                                // Sorts in place; the parameter refers to the same list object as
                                // the field, so the display list itself is reordered.
                                OfflineSorting(RecordModelDisplayArray, groupBy, sort[0].Sorting);
                            }
                        }
                    }
                    catch (Exception ex)
                    {

                    }

                    break;
            }
        }
        
        /// <summary>
        /// Sorts by the property named groupBy, looked up by reflection on the first row's runtime
        /// type. Only string, int and bool properties are sorted; "Asc" sorts ascending and any
        /// other value descending. For example, "Title" with "Desc" turns A, C, B into C, B, A, and
        /// for bool false sorts before true. An unknown name or another type leaves the order
        /// alone. Exceptions are caught.
        /// </summary>
        public void OfflineSorting(List<UnifiedRecordListModel> RecordModelDisplayArray,string groupBy, string orderType)
        {
            try
            {
                if (RecordModelDisplayArray.Count > 0)
                {
                    var info = RecordModelDisplayArray[0].GetType().GetProperty(groupBy);
                    if (info != null && info.PropertyType == typeof(string))
                    {
                        // The property is looked up again for each row, so every row is read
                        // through its own runtime type.
                        RecordModelDisplayArray.Sort(delegate (UnifiedRecordListModel x, UnifiedRecordListModel y)
                        {
                            string xInfo = (string)x.GetType().GetProperty(groupBy).GetValue(x);
                            string yInfo = (string)y.GetType().GetProperty(groupBy).GetValue(y);
                            if (orderType == "Asc")
                            {
                                return xInfo.CompareTo(yInfo);
                            }
                            else
                                return yInfo.CompareTo(xInfo);
                        });
                    }else if (info != null && info.PropertyType == typeof(int))
                    {
                        RecordModelDisplayArray.Sort(delegate (UnifiedRecordListModel x, UnifiedRecordListModel y)
                        {
                            int xInfo = (int)x.GetType().GetProperty(groupBy).GetValue(x);
                            int yInfo = (int)y.GetType().GetProperty(groupBy).GetValue(y);
                            if (orderType == "Asc")
                            {
                                return xInfo.CompareTo(yInfo);
                            }
                            else
                                return yInfo.CompareTo(xInfo);
                        });
                    }
                    else if (info != null && info.PropertyType == typeof(bool))
                    {
                        RecordModelDisplayArray.Sort(delegate (UnifiedRecordListModel x, UnifiedRecordListModel y)
                        {
                            bool xInfo = (bool)x.GetType().GetProperty(groupBy).GetValue(x);
                            bool yInfo = (bool)y.GetType().GetProperty(groupBy).GetValue(y);
                            if (orderType == "Asc")
                            {
                                return xInfo.CompareTo(yInfo);
                            }
                            else
                                return yInfo.CompareTo(xInfo);
                        });
                    }


                }

            }
            catch(Exception ex)
            {

            }
        }


        /// <summary>
        /// Applies saved filters offline. Only the "Contains" operation is handled, and each filter
        /// narrows the result further, so filters combine as AND. An empty input list makes the
        /// first-row lookup throw, and the outer catch returns the list unchanged.
        /// </summary>
        public List<UnifiedRecordListModel> OfflineFilter(List<UnifiedRecordListModel> RecordModelDisplayArray, List<FilterPostData> filters)
        {
            var resultList = RecordModelDisplayArray;
            try
            {
                foreach (var filter in filters)
                {
                    switch (filter.operation)
                    {
                        case "Contains":
                            var info = RecordModelDisplayArray[0].GetType().GetProperty(filter.alias);
                            if (info != null && info.PropertyType == typeof(string))
                            {

                                // With a value list, a row is kept when some filter string
                                // contains the row's value. For example, the list "Open", "Closed"
                                // keeps a row whose value is "Open".
                                if(null!=filter.ArrValue && filter.ArrValue.Count>0)
                                {
                                    resultList = resultList.FindAll(x =>
                                    {
                                        try
                                        {
                                            var field = x.GetType().GetProperty(filter.alias).GetValue(x).ToString();
                                            foreach (var filterString in filter.ArrValue)
                                            {
                                                // The containment goes from filter string to field,
                                                // so a row value that is part of a filter string
                                                // also matches.
                                                if (filterString.ToLower().Contains(field.ToLower()))
                                                {
                                                    return true;
                                                }
                                            }
                                                
                                        }
                                        catch (Exception ex)
                                        {

                                        }
                                        // A row whose property is null, or cannot be read, is
                                        // excluded.
                                        return false;
                                    });
                                }else if(null!=filter.Value)
                                {
                                    // With a single value, a row is kept when its value contains
                                    // that text, ignoring case.
                                    resultList = resultList.FindAll(x =>
                                    {
                                        try
                                        {
                                            var field = x.GetType().GetProperty(filter.alias).GetValue(x).ToString();
                                            if (field.ToLower().Contains(filter.Value.ToLower()))
                                                return true;
                                        }
                                        catch (Exception ex)
                                        {

                                        }
                                        return false;
                                    });
                                }
                               
                            }
                            break;
                    }
                }

            }
            catch (Exception ex)
            {

            }

            return resultList;
        }
        #endregion

        /// <summary>
        /// Asks for another page while too few rows are on screen and more pages exist. With a page
        /// size of 10, this means 8 rows or fewer; a search whose first page returned 5 matches
        /// keeps loading until the screen fills or the pages run out.
        /// </summary>
        protected void AutoLoadMore()
        {
            if (RecordModelDisplayArray.Count < AuditListPageSize - 1 && !IsAllPagesLoaded)
            {
                RequestLoadMore(true, true);
            }
        }

        /// <summary>
        /// Records the displayed row with this id in the current profile's downloaded list,
        /// creating that list on first use. An existing entry is removed and the current row is
        /// added again, so the stored copy follows the latest list data. Id "0" is ignored.
        /// </summary>
        public virtual void UpdateRecordDownloadList(string recordId)
        {
            switch (RecordListType)
            {
                case "UnifiedAudit":
                    {
                        if (recordId == "0")
                            return;
                        //Check if downloaded already 
                        var updatedModel = RecordModelDisplayArray.Find(x => x.Id == recordId.ToString());
                        var ResponseListModel = RealmManager.GetObject<UnifiedAuditListDownloaded>(SharedAppManager.Instance.GetProfileIdTag(SharedAppManager.Instance.CurrentProfileID));

                        if (ResponseListModel == null)
                        {
                            var record = new UnifiedAuditListDownloaded();
                            record.Tag = SharedAppManager.Instance.GetProfileIdTag(SharedAppManager.Instance.CurrentProfileID);
                            RealmManager.Add(record);

                            ResponseListModel = RealmManager.GetObject<UnifiedAuditListDownloaded>(SharedAppManager.Instance.GetProfileIdTag(SharedAppManager.Instance.CurrentProfileID));
                        }

                        var alreadyExist = ResponseListModel.rows.ToList().Find(x => x.Id == recordId.ToString());
                        if (alreadyExist != null)
                        {
                            // Remove and re-add run as two separate updates.
                            RealmManager.Update(() => { ResponseListModel.rows.Remove(alreadyExist); });
                            var auditRecord = updatedModel as UnifiedAuditListModel;
                            RealmManager.Update(() => ResponseListModel.rows.Add(auditRecord));
                            return;
                        }

                        if (updatedModel is UnifiedAuditListModel)
                        {
                            var auditRecord = updatedModel as UnifiedAuditListModel;
                            RealmManager.Update(() => { ResponseListModel.rows.Add(auditRecord); });
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// True only for an index inside a non-null, non-empty filtered list; the accessors return
        /// null or false rather than throw when it fails.
        /// </summary>
        protected bool IsAuditListIndexValid(int index)
        {
            if (index < 0 || FilteredRecordModelArray == null || FilteredRecordModelArray.Count < 1 || index >= FilteredRecordModelArray.Count)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// post api will be called when search, filter and sort applied or from cards
        /// </summary>
        /// <returns></returns>
        public virtual bool ShouldCallPostAPI()
        {
            // The POST endpoint is chosen when there is a saved card, any saved sort, any saved
            // filter, card mode or an active search. A missing saved filter record throws, is
            // caught, and falls back to the GET endpoint.
            try
            {
                var auditFilterSavedData = RealmManager.GetObject<UnifiedAuditSavedFilter>(SharedAppManager.Instance.GetUnifiedDatabaseTag(Constants.UnifiedAuditFilterTag.ToString()));
                if (!string.IsNullOrEmpty(auditFilterSavedData.Card) || auditFilterSavedData.Sort.Count>0 || auditFilterSavedData.Filter.Count>0 || IsFromCards || IsSearchEnabled)
                {
                    return true;
                }                
            }catch(Exception ex)
            {

            }
            return false;
        }

        /// <summary>
        /// Reset FilteredRecordModelArray to RecordModelDisplayArray
        /// </summary>
        protected void ResetFilteredRecordModelArray()
        {
            // A new list is made each time, so anyone holding the previous filtered list keeps the
            // older contents.
            FilteredRecordModelArray = new List<UnifiedRecordListModel>();
            if (RecordModelDisplayArray != null)
            {
                FilteredRecordModelArray.AddRange(RecordModelDisplayArray);
            }

            // Empty after a refresh means the view should show its empty message; it is never told
            // to hide it here.
            if (FilteredRecordModelArray.Count == 0)
            {
                ShouldShowEmptyListMessage(true);
            }
        }


        /// <summary>
        /// Get the Details of Audit
        /// </summary>
        /// <param name="auditId"></param>
        /// <param name="completion"></param>
        public void GetAuditDetail(string auditId, ProgressChangedHandler handler, Action<bool, List<string>> completion)
        {
            // Downloads the audit detail. On success, the row is recorded in the downloaded list
            // and the filtered copy is refreshed before completion is invoked.
            UnifiedAuditNetworkModel.GetAuditDetail(auditId, handler, (bool isSuccess, List<string> errorlist, UnifiedAuditCreateResponse message) =>
            {
                if (isSuccess)
                {
                    UpdateRecordDownloadList(auditId);
                    ResetFilteredRecordModelArray();
                }
                completion?.Invoke(isSuccess, errorlist);
            });
        }

        /// <summary>
        /// Same steps as the overload that returns the model, except that completion receives true
        /// on success and false on every failure.
        /// </summary>
        public async void GetRecordLastUpdateDetails(string recordId, ProgressChangedHandler handler, Action<bool, List<string>> completion)
        {
            RecordLastUpdatedModel recordLastUpdatedModel = null;
            RecordLastUpdatedModel tempResp = null;
            if (!CrossConnectivity.Current.IsConnected)
            {
                completion?.Invoke(false, new List<string> { DisplayStrings.Common.Offline.Localised() });
                return;
            }
            await Task.Factory.StartNew(() =>
            {
                tempResp = CommonNetworkModel.CallRecordLastUpdateAPI(recordId, handler);
            });


            if (tempResp == null)
            {
                completion?.Invoke(false, new List<string> { DisplayStrings.Common.ServerConnectionError.Localised() });
                return;
            }
            if (tempResp.Errors.Count > 0)
            {
                completion?.Invoke(false, tempResp.Errors.Select(item => item.Message).ToList());
                return;
            }

            recordLastUpdatedModel = tempResp;
            AddRecordLastUpdateToRecord(recordId, recordLastUpdatedModel);
            completion?.Invoke(recordLastUpdatedModel != null, null);
        }

        /// <summary>
        /// Copies the server's last-updated data into the current user's stored audit detail that
        /// has this id and tag; when none is stored, nothing changes. The whole model is attached
        /// when the detail has none yet; otherwise only AuditLastUpdated is replaced.
        /// </summary>
        public virtual void AddRecordLastUpdateToRecord(string recordID, RecordLastUpdatedModel recordLastUpdatedModel)
        {
            switch (RecordListType)
            {
                case "UnifiedAudit":
                    
                    var responseList = RealmManager.GetList<UnifiedAuditConductResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
                    // A null id is looked up under the tag for "0".
                    UnifiedAuditModel auditDetailModel = responseList.FirstOrDefault(o => o.AuditModel.Id == recordID && o.Tag == SharedAppManager.Instance.GetUnifiedDatabaseTag(recordID ?? "0"))?.AuditModel;
                    if (auditDetailModel != null)
                    {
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
                                auditDetailModel.DetailLastUpdated.AuditLastUpdated = recordLastUpdatedModel.AuditLastUpdated;
                            });
                        }

                        //save in fields to track modification
                        if (string.IsNullOrEmpty(auditDetailModel.MobileUpdatedDateTime))
                        {
                            RealmManager.Update(() =>
                            {
                                auditDetailModel.MobileUpdatedDateTime = recordLastUpdatedModel.AuditLastUpdated;
                            });
                        }
                    }
                    break;
            }
        }


        /// <summary>
        /// Builds the cell view model for a row, together with its stored detail for the current
        /// user when one exists. Finding a stored detail also refreshes the row in the downloaded
        /// list, so drawing a cell writes to storage. It returns null for a bad index or another
        /// list type.
        /// </summary>
        public virtual UnifiedAuditListCellViewModel AuditListCellViewModel(int index)
        {
            if (!IsAuditListIndexValid(index))
            {
                return null;
            }
            switch (RecordListType)
            {
                case "UnifiedAudit":
                    UnifiedAuditListModel UnifiedAuditModel = (UnifiedAuditListModel)FilteredRecordModelArray[index];
                    UnifiedAuditModel auditDetailModel = null;
                    
                    var responseList = RealmManager.GetList<UnifiedAuditCreateResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
                    try{
                        // Rows with a null id are looked up under the tag for "0"; any lookup
                        // failure leaves the detail null, and the cell is still built.
                        var updatedModel = responseList.FirstOrDefault(o => o.Tag == SharedAppManager.Instance.GetUnifiedDatabaseTag(UnifiedAuditModel.Id ?? "0"));
                        if (updatedModel != null)
                        {
                            auditDetailModel = updatedModel?.AuditModel;

                            UpdateRecordDownloadList(UnifiedAuditModel.Id);
                        }
                        else
                        {
                            auditDetailModel = null;
                        }
                    }catch(Exception ex)
                    {

                    }
                    return new UnifiedAuditListCellViewModel(UnifiedAuditModel, auditDetailModel);
                default:
                    return null;
            }

        }
        /// <summary>
        /// Filter search results as user types into the search text field
        /// </summary>
        /// <param name="text"></param>

        public void FilterSearchResults(string text, Action completion)
        {
            // The text goes through the debounced property setter, so completion runs at once,
            // before any search results arrive.
            searhcText = text;
            completion();
        }

        /// <summary>
        /// Show the original full list of audit records when search is cancelled.
        /// </summary>

        public void ShowOriginalResultsOnCancelSearch(Action completion)
        {
            // The empty text disables the pending search and, through the setter, resets paging to
            // page 1. The "Title" filter is then removed, and offline the list is rebuilt locally.
            // The loaded-page list is cleared, and the view is asked to reload from the start.
            searhcText = "";
            ClearSearchTitle();
            if (!CrossConnectivity.Current.IsConnected)
            {
                GetOfflineRecordList();
            }
            ResetFilteredRecordModelArray();
            AuditListPages.Clear();

            RequestLoadMore(true, true);
            completion();


        }

        /// <summary>
        /// Reserts the search title
        /// </summary>
        public virtual void ClearSearchTitle()
        {
            // Blanks the saved "Title" filter and then removes that entry, so ShouldCallPostAPI
            // stops counting it as an applied filter; nothing happens when no saved filter record
            // exists.
            switch (RecordListType)
            {
                case "UnifiedAudit":
                    var auditFilterSavedData = RealmManager.GetObject<UnifiedAuditSavedFilter>(SharedAppManager.Instance.GetUnifiedDatabaseTag(Constants.UnifiedAuditFilterTag.ToString()));
                    if (auditFilterSavedData == null)
                    return;
                    auditFilterSavedData.SaveUnifiedAppliedFilter("Title", "", null, null);
                    RealmManager.Update(() =>
                    {
                        auditFilterSavedData.Filter.Remove(auditFilterSavedData.Filter.First(x => x.Alias == "Title"));
                    });
                    break;
            }

        }

        /// <summary>
        /// Returns the row id and whether the current user has a stored detail with that tag and
        /// id. For other list types it returns ("", false).
        /// </summary>
        public virtual Tuple<string, bool> RecordTapped(int index)
        {
            switch (RecordListType)
            {
                case "UnifiedAudit":
                    {
                        UnifiedRecordListModel model = FilteredRecordModelArray[index];
                        var resObj = RealmManager.GetList<UnifiedAuditConductResponse>();
                        var response = resObj.Where(n => n.Username == SharedAppManager.Instance.UserName).ToList();
                        
                        bool isDownloaded = response.Any(item => item.Tag == SharedAppManager.Instance.GetUnifiedDatabaseTag(model.Id) && item.AuditModel.Id == model.Id);
                        return new Tuple<string, bool>(model.Id, isDownloaded);
                    }
                default:
                    break;
            }
            return new Tuple<string, bool>("", false);

        }

        public int RecordTappedInternalId(int index)
        {
            // The id is parsed as an integer, so a non-numeric id throws FormatException.
            UnifiedRecordListModel selectedAudit = FilteredRecordModelArray[index];
            return int.Parse(selectedAudit.Id);
        }

        public void UpdateChooseActiontitle(string title)
        {
            // Has no effect until GetChooseActionViewModel has been called.
            if (chooseActionViewModel != null)
                chooseActionViewModel.Title = title;
        }

        public ChooseActionViewModel GetChooseActionViewModel()
        {
            List<string> chooseActionTexts;

            // The option order is fixed: fetch from server first, open local second, so the view's
            // choice index maps to that order.
            chooseActionTexts = new List<string>
            {
                DisplayStrings.Audit.FetchFromServer.Localised(),
                DisplayStrings.Audit.OpenLocal.Localised()
            };

            ChooseActionViewModel chooseActionViewModelTemp = new ChooseActionViewModel(chooseActionTexts);
            chooseActionViewModelTemp.Title = DisplayStrings.Common.ChooseAction.Localised();
            chooseActionViewModel = chooseActionViewModelTemp;
            return chooseActionViewModelTemp;
        }

        /// <summary>
        /// Navigates only when a row with this id is in the filtered list; the id string itself is
        /// passed as the view-model argument.
        /// </summary>
        public virtual void NavigateToRecordDetailPage(string internalId, bool shouldSaveToServer)
        {
            int index = FilteredRecordModelArray.FindIndex(item => item.Id == internalId);
            if (index < 0 || index >= FilteredRecordModelArray.Count)
                return;

            GoToRecordDetailPage(internalId);
        }

        public virtual string GetRecordID(int index)
        {
            // Returns the stored detail's id, or "0" when the current row has no stored detail or
            // its id is null.
            UnifiedAuditListModel selectedRecord = (UnifiedAuditListModel)FilteredRecordModelArray[index];
            
            var resObj = RealmManager.GetObject<UnifiedAuditConductResponse>(SharedAppManager.Instance.GetUnifiedDatabaseTag(selectedRecord.Id));
            if (resObj == null)
            {
                return "0";
            }
            return resObj.AuditModel.Id ?? "0";
        }

        /// <summary>
        /// Deletes the stored detail and its saved reference data for the row's audit. The return
        /// value is "0" on every path, including when nothing was stored.
        /// </summary>
        public virtual string DeleteUnifiedAudit(int index)
        {
            var auditId = GetRecordID(index);
            if (auditId == "0")
            {
                return "0";
            }

            var databasetag = SharedAppManager.Instance.GetUnifiedDatabaseTag(auditId);

            switch (RecordListType)
            {
                case "UnifiedAudit":
                    RealmManager.DeleteObject<UnifiedAuditConductResponse>(SharedAppManager.Instance.GetUnifiedDatabaseTag(auditId));
                    LocalDataManager.DeleteSavedReferenceData(databasetag);
                    break;
            }
            return "0";
        }
        /// <summary>
        /// Gathers the text references, document attachments and system references of the row's
        /// stored detail, in that order. It returns null for a bad index and an empty list when no
        /// detail is stored.
        /// </summary>
        public virtual List<object> GetAttachments(int index)
        {
            List<object> attachmentAuditList = new List<object>();

            if (!IsAuditListIndexValid(index))
            {
                return null;
            }

            AuditPageListModel selectedRecord = (AuditPageListModel)FilteredRecordModelArray[index];
            // This detail is looked up under the database tag of the id parsed as an integer.
            var resObj = RealmManager.GetObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(int.Parse(selectedRecord.Id)));
            if (resObj == null)
            {
                return attachmentAuditList;
            }

            attachmentAuditList.AddRange(resObj.AuditModel.TextReferences);
            attachmentAuditList.AddRange(resObj.AuditModel.DocumentAttachment);
            attachmentAuditList.AddRange(resObj.AuditModel.SystemReferences);

            return attachmentAuditList;
        }
        /// <summary>
        /// Returns null here; the method is virtual so a subclass can supply the list.
        /// </summary>
        public virtual List<AuditDetailAttachments> DocumentAttachmentList(int index)
        {
            return null;
        }
        public virtual List<AuditDetailAttachments> LinkReferencesList(string index)
        {
            return null;
        }
        public virtual List<AuditDetailAttachments> MediaAttachmentList(string index)
        {
            return null;
        }
        public string ArrayToString(List<FilterOption> filterOptions)
        {
            // Joins the option names with a comma and a space, so "Open" and "Closed" give "Open,
            // Closed", and an empty list gives "".
            return String.Join(", ", filterOptions.Select(x => x.Name).ToArray());
        }

        /// <summary>
        /// Filter keywords are only remembered. A sort choice is also saved from the first
        /// keyword's StatusString and OrderType, and then the list reloads, so a sort update needs
        /// at least one keyword.
        /// </summary>
        public virtual void UpdateSelectedFilterList(FilterOperationType OperationType, List<FilterOption> selectedKeywords)
        {
            switch (OperationType)
            {
                case FilterOperationType.Filter:
                    SelectedFilterKeywords = selectedKeywords;                                  
                    break;
                case FilterOperationType.Sort:
                    SelectedSortKeywords = selectedKeywords;
                    UnifiedAuditSavedFilter auditFilterSavedData = RealmManager.GetObject<UnifiedAuditSavedFilter>(SharedAppManager.Instance.GetUnifiedDatabaseTag(Constants.UnifiedAuditFilterTag.ToString()));
                    auditFilterSavedData.SaveUnifiedAudit(SelectedSortKeywords[0].StatusString, SelectedSortKeywords[0].OrderType);
                    ApplyFilter();
                    break;
              
            }
        }
        public void ApplyFilter()
        {
            // The self-assignment resets paging through the CardType setter; after the loaded
            // pages are cleared, the reload starts again from page 1.
            CardType = _cardType;
            AuditListPages.Clear();
            RequestLoadMore(true, false);
        }
        public void GetFilterContents(List<FilterOption> filterContentList, FilterOperationType filterOption, Action completion)
        {
            // Does no work of its own and only calls completion.
            completion();
        }
        public List<AuditDatafield> GetAuditHeaderList(int index)
        {
            // Returns an empty list for a valid index and null otherwise.
            List<AuditDatafield> auditInfo = new List<AuditDatafield>();

            if (!IsAuditListIndexValid(index))
            {
                return null;
            }

            AuditPageListModel selectedRecord = (AuditPageListModel)FilteredRecordModelArray[index];

            return auditInfo;
        }

        public string GetTitle(int index)
        {
            // Returns null rather than throwing when the index is out of range.
            if (!IsAuditListIndexValid(index))
            {
                return null;
            }
            UnifiedRecordListModel selectedRecord = FilteredRecordModelArray[index];

            return selectedRecord.Title;
        }

        public bool GetAuditRejectedState(int index)
        {
            // Returns false for an invalid index, so a row that cannot be found counts as not
            // rejected.
            if (!IsAuditListIndexValid(index))
            {
                return false;
            }
            UnifiedRecordListModel selectedRecord = FilteredRecordModelArray[index];

            return selectedRecord.IsCertificationRejected;
        }
    }
}
