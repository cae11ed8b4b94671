/*
 * Pages audit summaries from a server list endpoint into the local database through RealmManager.
 * Each stored page is merged into RecordModelDisplayArray and then copied into
 * FilteredRecordModelArray, which the index-based accessors read. The view drives loading through
 * the RequestLoadMore delegate, which leads to GetAuditList. GetAuditListResponse picks the first
 * or next page from NextPage, ShouldCallPostAPI picks GET or POST from the saved filter, and
 * RefreshData advances CurrentPage and NextPage from AuditListPages. Offline, the list is rebuilt
 * from the downloaded-audits record and filtered and sorted in memory. Search text is debounced by
 * a timer, then saved as a Title filter before a reload is requested.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Plugin.Connectivity;

namespace AlteRix
{
	/// <summary>
	/// Several paths share state: the paging fields, the two record lists, and the flags
	/// IsSearchCleared, IsClearedAllFilters, IsFromCards and IsSearchEnabled. The same saved filter
	/// object, fetched by the AuditFilterTag database tag, is read or written by search, sort, POST
	/// body building and offline filtering. A change to one of those paths usually affects the
	/// others.
	/// </summary>
	public class AuditListViewModel
	{
        /// <summary>
        /// Last choose-action sheet built by GetChooseActionViewModel or GetLimitedActions;
        /// UpdateChooseActiontitle retitles it in place.
        /// </summary>
        ChooseActionViewModel chooseActionViewModel;
        /// <summary>
        /// Title remembered for the next GetLimitedActions sheet; it falls back to the localised
        /// Choose Action string when empty.
        /// </summary>
        string chooseActionTitle;

        public delegate void AuditDetailNavigation(object viewModel);
        public delegate void AuditSubmitted(int internalId);
        public delegate void ShowEmptyList(bool flag);

        /// <summary>
        /// Receives the AuditDetailViewModel built by NavigateToRecordDetailPage for a downloaded
        /// audit.
        /// </summary>
        public AuditDetailNavigation GoToRecordDetailPage;
        public AuditSubmitted AuditIsSubmitted;
        /// <summary>
        /// ResetFilteredRecordModelArray and GetAuditList invoke this without a null check. The
        /// view must assign it before any load, because invoking an unassigned delegate throws.
        /// </summary>
        public ShowEmptyList ShouldShowEmptyListMessage;

        public const int AuditNotDonwnloadedStatus = -1;

        /// <summary>
        /// The chosen filter and sort options. Only the sort list is persisted:
        /// UpdateSelectedFilterList writes its first entry to the saved filter.
        /// </summary>
        public List<FilterOption> SelectedFilterKeywords { get; set; } = new List<FilterOption>();
        public List<FilterOption> SelectedSortKeywords { get; set; } = new List<FilterOption>();

        /// <summary>
        /// Last successful online page, set by GetAuditList just before the page is stored.
        /// </summary>
        AuditPageListResponse ResponseListModel;
        /// <summary>
        /// Rows accumulated across loaded pages, or the downloaded rows when offline. RefreshData
        /// replaces it on page 1 and appends to it on later pages.
        /// </summary>
        public List<RecordListModel> RecordModelDisplayArray;
        /// <summary>
        /// Copy of RecordModelDisplayArray made by ResetFilteredRecordModelArray. Every index
        /// passed to the accessors below refers to this list, not to the display list.
        /// </summary>
        public List<RecordListModel> FilteredRecordModelArray;

        /// <summary>
        /// Page numbers already merged into RecordModelDisplayArray, kept sorted ascending.
        /// GetAuditListResponse branches on NextPage rather than on this list. For that reason,
        /// callers that restart paging also go through the CardType setter, which sets NextPage to
        /// 1.
        /// </summary>
        public List<int> AuditListPages = new List<int>();

        /// <summary>
        /// Recent-search helper, created once in the constructor for the audit list type.
        /// </summary>
        public readonly RecentSearchViewModel RecentSearchViewModelObj;

        /// <summary>
        /// Rows requested per page. It is also the threshold for AutoLoadMore and for treating a
        /// short page as the last one.
        /// </summary>
        public int AuditListPageSize = 10;

        /// <summary>
        /// CurrentPage is the page being or last fetched, and it names the database tag of that
        /// response. NextPage is the page RefreshData reads back, and a value of 1 triggers a
        /// first-page reload.
        /// </summary>
        public int CurrentPage = 1;
        public int NextPage = 1;

        public string RecordListType = "";
        public int SelectedCheckListId;

        bool AllPagesLoaded;
        /// <summary>
        /// Asks the view to load more; every call in this class passes true. It must be assigned
        /// before ReloadFirstPageWithAppliedOptions, SearchTimer, ApplyFilter, AutoLoadMore or
        /// ShowOriginalResultsOnCancelSearch run.
        /// </summary>
        public Action<bool> RequestLoadMore;
        public Action<bool> RefreshFilterIcon;

        /// <summary>
        /// ShouldCallPostAPI and CallAuditPOSTListApi read these flags to decide whether the saved
        /// filter shapes the request. ClearSearchTitle sets IsSearchCleared, and it is reset once a
        /// request has used it.
        /// </summary>
        public bool IsClearedAllFilters;
        public bool IsSearchCleared;

        public string displayTitle;

        /// <summary>
        /// Debounce timer for search text, created lazily by the searhcText setter with a 1500 ms
        /// interval. Its Elapsed handler runs on a thread-pool thread, so SearchTimer and its
        /// RequestLoadMore call run off the UI thread.
        /// </summary>
        System.Timers.Timer timer;

        #region Observable&&Bindable variable
        /// <summary>
        /// True only when the latest search text is non-empty and differs from the previous value.
        /// OnTimedEvent runs the search only when this is set, and ShouldCallPostAPI treats it as a
        /// reason to POST.
        /// </summary>
        public bool IsSearchEnabled;
        public bool IsFormFilter;

        public string _searchText;
        public string searhcText 
        {
            get 
            {
                return _searchText;
            }
            set 
            {
                // Each assignment stops any pending tick. Typing 'ab' and then 'abc' within 1.5
                // seconds restarts the countdown, so only one search runs, 1.5 seconds after the
                // last change.
                if (timer != null)
                {
                    timer.Stop();
                }

                // Compared before storing, so assigning the same text again disables the pending
                // search instead of repeating it. Empty text also disables it, which is how
                // clearing the text avoids a search request.
                var isSameText = searhcText == value;
                _searchText = value;

                if (string.IsNullOrEmpty(_searchText) | isSameText)
                {
                    IsSearchEnabled = false;
                }
                else
                {
                    IsSearchEnabled = true; 
                }

                if (timer == null)
                {
                    timer = new System.Timers.Timer();
                    timer.Interval = 1500;
                    timer.Elapsed += OnTimedEvent;
                }

                // Self-assigning CardType runs its setter, which deletes every stored list page
                // and resets CurrentPage and NextPage to 1. The debounced search therefore starts
                // from page 1. This happens on every assignment, even of unchanged text.
                CardType = _cardType;
                timer.Start();
            }
        }

        /// <summary>
        /// Each read recomputes the answer through GetALLpagesLoadedOrNot.
        /// </summary>
        public bool IsAllPagesLoaded
        {
            get
            {
                return GetALLpagesLoadedOrNot();
            }
            set
            {
                AllPagesLoaded = value;
            }
        }

    #endregion

        //This function will remove all audit list
        public virtual void DeleteAllRecords()
        {
            // Removes every stored list page response through RealmManager. The CardType setter
            // calls this so that pages from an earlier query are not read back by RefreshData
            // under the same page tag.
            RealmManager.DeleteAllObjects<AuditPageListResponse>();
        }

        /// <summary>
        /// Stops the timer so it does not keep firing at its interval. SearchTimer then runs only
        /// if the last text assignment enabled searching.
        /// </summary>
        void OnTimedEvent(object source, System.Timers.ElapsedEventArgs e)
        {
            if (timer != null)
            {
                timer.Stop();
            }

            if (!IsSearchEnabled)
            {
                return;
            } 
            else
            {
                SearchTimer();
            }
        }

        /// <summary>
        /// Restarts paging from page 1 with the current saved filter, without touching the stored
        /// pages. GetAuditListResponse deletes those when it sees NextPage equal to 1.
        /// </summary>
        public void ReloadFirstPageWithAppliedOptions()
        {
            AuditListPages.Clear();

            CurrentPage = 1;
			NextPage = 1;

            IsAllPagesLoaded = false;

            RequestLoadMore(true);
        }

        /// <summary>
        /// Saves the current text as the Title filter and asks for a reload; the searhcText setter
        /// has already reset paging to page 1. It expects the saved filter object to exist, since
        /// the result of GetObject is used directly.
        /// </summary>
        public virtual void SearchTimer()
        {
            AuditListPages.Clear();
            SavedFilter auditFilterSavedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditFilterTag));

            auditFilterSavedData.SaveAppliedFilter("Title", _searchText);
            RequestLoadMore(true);
        }


        /// <summary>
        /// Offline: with no downloaded list, all pages count as loaded; otherwise only when the
        /// display list holds exactly as many rows as the downloaded list. Online: true when any
        /// stored page has currentPage equal to pageCount, or when the stored page for CurrentPage
        /// has fewer rows than AuditListPageSize. For example, with a page size of 10, a page 3
        /// holding 7 rows ends paging.
        /// </summary>
        public virtual bool GetALLpagesLoadedOrNot()
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                AuditListDownloaded DownLoadedCheckList = RealmManager.GetObject<AuditListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditsDownloadedList));
                if (DownLoadedCheckList == null) return true;

                if (DownLoadedCheckList.rows.Count > 0)
                {
                    if (RecordModelDisplayArray == null) return false;

                    if (DownLoadedCheckList.rows.Count == RecordModelDisplayArray.Count)
                        return true;
                }
                return false;
            }
            // A stored page that reports itself as the last one ends paging, regardless of
            // CurrentPage.
            List<AuditPageListResponse> listPageCount = RealmManager.GetList<AuditPageListResponse>().Where(x => x.pageCount == x.currentPage).ToList();
            if (listPageCount.Count > 0)
                return true;

            var resultList = RealmManager.GetList<AuditPageListResponse>().Where(x => x.currentPage == CurrentPage).ToList();
            if (resultList != null && resultList.Count > 0)
            {
                // A short page at CurrentPage means the server had no more rows to give.
                if (resultList[0].rows.Count < AuditListPageSize)
                {
                    return true;
                }
            }
            return false;
        }


        public string _cardType;
        /// <summary>
        /// Setting CardType, even to its current value, deletes all stored pages and resets paging.
        /// searhcText and ApplyFilter rely on this by assigning _cardType back to it.
        /// </summary>
        public string CardType
        {
            get
            {
                return _cardType;
            }
            set
            {
                DeleteAllRecords();
                CurrentPage = 1;
                NextPage = 1;
                IsAllPagesLoaded = false;
                _cardType = value;
            }
        }

        /// <summary>
        /// When true, CallAuditPOSTListApi always sends the saved filter body. It also passes the
        /// final check in ShouldCallPostAPI, even with no card, sort or filter saved.
        /// </summary>
        public bool IsFromCards;

        /// <summary>
        /// Number of rows the view should show, taken from the filtered list; 0 before the first
        /// reset.
        /// </summary>
        public int RowCount
        {
            get
            {
                if (FilteredRecordModelArray == null)
                    return 0;
                return FilteredRecordModelArray.Count;
            }
        }

        /// <summary>
        /// The readonly recent-search helper is set here, once per view model.
        /// </summary>
        public AuditListViewModel()
        {
            RecentSearchViewModelObj = new RecentSearchViewModel(RecentSearchListType.AuditList);
        }

        #region Network methods

        /// This function will call Audit List API
        AuditPageListResponse CallAuditListApi()
        {
            // Fetches page CurrentPage with AuditListPageSize rows by GET, with the user name in
            // the URL and the token, licence id and platform headers. The response is tagged with
            // the list tag for CurrentPage, so RefreshData finds it under NextPage after
            // GetAuditList stores it. Any exception, including one from setting Tag on a null
            // response, gives a null result.
            try
            {
                string rowsPerPage = AuditListPageSize.ToString();

                string pageNumber = CurrentPage.ToString();

                var additionalHeaders = new Dictionary<string, string>()
                {
                    { "Authorization", SharedAppManager.Instance.AccessToken },
                    { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId },
                    {"Platform", "Mobile"}
                };

                var responseModel = Services.RequestHelper.GetResponse<AuditPageListResponse>(new Services.RequestParams
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.AuditListUrl, pageNumber, rowsPerPage,SharedAppManager.Instance.UserName),
                    AdditionalHeaders = additionalHeaders,
                    Method = Services.eHttpMethod.GET,
                    ContentType = Services.eContentType.JSON,

                });
                responseModel.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.AuditListTag + CurrentPage);
                responseModel.Username = SharedAppManager.Instance.UserName;

                return responseModel;
            }
            catch (Exception e)
            {
                int er = e?.HResult ?? 0;
                // error = -2146233088 404 error no internet . throw error
                if (er == -2146233088)
                {
                    // No internet connection
                }

                return null;
            }

        }

        /// This function will call Audit POST List API
        object CallAuditPOSTListApi()
        {
            // Fetches page CurrentPage by POST and returns object so the catch can hand back an
            // int marker instead of a response. The body carries the saved card, sort columns, an
            // empty groupby and the saved filters. When a search or all filters were just cleared
            // and nothing is saved, an empty body is posted instead; IsFromCards forces the body.
            try
            {
                string rowsPerPage = AuditListPageSize.ToString();

                string pageNumber = CurrentPage.ToString();

                var additionalHeaders = new Dictionary<string, string>()
                {
                    { "Authorization", SharedAppManager.Instance.AccessToken },
                    { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId },
                    {"Platform", "Mobile"}

                };

                var postData = new Dictionary<string, Object>();

				// The saved filter is read without a null check, so if it is missing the method
				// ends in the catch and returns null.
				SavedFilter auditFilterSavedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditFilterTag));

                //If any filter is there then fetch
                if (!((IsSearchCleared || IsClearedAllFilters) && (string.IsNullOrEmpty(auditFilterSavedData.Card) && auditFilterSavedData.GetRecordSortingField().Count <= 0 && auditFilterSavedData.GetFilterField().Count <= 0)) || IsFromCards)
                {
                    if (!string.IsNullOrEmpty(auditFilterSavedData.Card))
                    {
                        postData.Add("headerCard", auditFilterSavedData.Card);
                    }

                    var columnData = auditFilterSavedData.GetRecordSortingField();
                    // Sort columns always go into a built body, even as an empty list.
                    postData.Add("ColumnDefinitions", columnData);

					string groupBy = "";
                    postData.Add("groupby", groupBy);
                    postData.Add("Filters", auditFilterSavedData.GetFilterField());
                }

                // Cleared here so a cleared search shapes only this one request.
                IsSearchCleared = false;

                // The URL is built before the call so DiscardPreviousRequest can drop any
                // in-flight request for the same page URL before this one is sent.
                var url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.AuditListUrl, pageNumber, rowsPerPage, SharedAppManager.Instance.UserName);

                // This is added bcz we are calling list api to refresh data on load more and also on Filter apply and search..   
                AlteRix.Services.ServiceRequest.DiscardPreviousRequest(url);

                var responseModel = Services.RequestHelper.GetResponse<AuditPageListResponse>(new Services.RequestParams
                {
                    Url = url,
                    AdditionalHeaders = additionalHeaders,
                    Method = Services.eHttpMethod.POST,
                    PostData = postData,
                    ContentType = Services.eContentType.JSON,
                });

                responseModel.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.AuditListTag + CurrentPage);
                responseModel.Username = SharedAppManager.Instance.UserName;

                return responseModel;
            }
            catch (Exception error)
            {
                // An exception whose inner HResult equals this value is returned as a boxed int.
                // GetAuditList then stops without calling completion or showing the empty message.
                // Any other failure returns null.
                if (error?.InnerException?.HResult == -2146233029)
                {
                    return -2146233029;
                }
                int er = error?.HResult ?? 0;
                // error = -2146233088 404 error no internet . throw error
                if (er == -2146233088)
                {
                    // No internet connection
                }

                return null;
            }

        }

        /// This function will refresh the RecordModelDisplayArray variable with new page response from API
        void RefreshData()
        {
            // Reads back the page GetAuditList just stored, using the tag for NextPage. This
            // matches the tag set by the list calls, because LoadFirstPage and LoadNextPage make
            // CurrentPage equal NextPage. Page 1 replaces RecordModelDisplayArray, later pages
            // append, and an empty page adds nothing. Trace: after page 1, AuditListPages is [1],
            // CurrentPage 1 and NextPage 2. The next load stores page 2 and appends it, giving [1,
            // 2], CurrentPage 2 and NextPage 3.
            try
            {
                //Added tag to just get data from DB
                var NewList = RealmManager.GetObject<AuditPageListResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditListTag + NextPage));

                if (NewList.rows.Count > 0 && NextPage == 1)
                {
                    RecordModelDisplayArray = NewList.rows.ToList().ConvertAll(x => (RecordListModel)x);

                    var currentPage = NewList.currentPage;
                    AuditListPages.Add(currentPage);
                }
                else if (NewList.rows.Count > 0 && NextPage > 1)
                {
                    RecordModelDisplayArray.AddRange(NewList.rows);

                    var currentPage = NewList.currentPage;
                    AuditListPages.Add(currentPage);
                }

                // Sorted so Last() is the highest merged page. With no pages, both counters fall
                // back to 1, which makes the next load a first-page reload.
                AuditListPages.Sort((a, b) => a.CompareTo(b));

                CurrentPage = AuditListPages.Count <= 0 ? 1 : AuditListPages.Last();
                NextPage = AuditListPages.Count <= 0 ? 1 : AuditListPages.Last() + 1;

                // Can request another page at once when the merged rows are still fewer than a
                // screenful.
                AutoLoadMore();
            }
            catch (Exception err)
            {
            }
        }

        /// <summary>
        /// Rebuilds RecordModelDisplayArray from every downloaded audit row. It then narrows by
        /// search text on Title, then by the saved filters, then sorts by the first saved sort
        /// field, using Asc when its sorting is null. It does not page: AuditListPages becomes [1]
        /// whenever any downloaded row exists. Without a downloaded list the display list is left
        /// as it was, and an exception part way keeps whichever stage was last assigned.
        /// </summary>
        public virtual void GetOfflineRecordList()
        {
            try
            {
                AuditListDownloaded DownLoadedCheckList = RealmManager.GetObject<AuditListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditsDownloadedList));

                if (DownLoadedCheckList != null)
                {
                    List<RecordListModel> NewList = DownLoadedCheckList.rows.ToList().ConvertAll(x => (RecordListModel)x);

                    if (RecordModelDisplayArray == null)
                    {
                        RecordModelDisplayArray = new List<RecordListModel>();
                    }

                    // The current list instance is emptied and refilled, so online pages are
                    // replaced by the downloaded rows.
                    RecordModelDisplayArray.Clear();
                    RecordModelDisplayArray.AddRange(NewList);

                    if (RecordModelDisplayArray.Count > 0)
                    {
                        AuditListPages.Clear();
                        AuditListPages.Add(1);
                    }
                   
                    SavedFilter auditFilterSavedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditFilterTag));

                    if (!string.IsNullOrEmpty(searhcText))
                    {
                        // Both sides are lower-cased before Contains, so 'Fire' keeps a row titled
                        // 'Annual fire check'. A row with a null Title throws here, which ends the
                        // method with the unsearched list still assigned.
                        RecordModelDisplayArray = RecordModelDisplayArray.FindAll(x => x.Title.ToLower().Contains(searhcText.ToLower()));
                    }

                    List<FilterPostData> filterPostData = auditFilterSavedData.GetFilterField();
                    //Do Filteration
                    if (filterPostData.Count > 0)
                    {
                        RecordModelDisplayArray = OfflineFilter(RecordModelDisplayArray, filterPostData, Constants.AuditFilterTag);
                    }

                    List<FilterPostData> filterSortData = auditFilterSavedData.GetSortingField();

                    //Do Sorting
                    if (filterSortData.Count > 0)
                    {
                        // Only the first sort entry is applied; its alias names the property read
                        // by reflection.
                        var groupBy = filterSortData[0].alias;
                        OfflineSorting(RecordModelDisplayArray, groupBy, filterSortData[0].sorting ?? "Asc");
                    }

                }
            }
            catch (Exception err)
            {
            }
        }

        /// <summary>
        /// Sorts the given list in place by the property named groupBy, read by reflection. Only
        /// string, int and bool properties are sorted; any other type or an unknown name leaves the
        /// order unchanged. orderType must be exactly 'Asc' for ascending, and any other value
        /// sorts descending; for bool, ascending puts false before true. An exception during the
        /// sort is caught.
        /// </summary>
        public void OfflineSorting(List<RecordListModel> RecordModelDisplayArray, string groupBy, string orderType)
        {
            try
            {
                if (RecordModelDisplayArray.Count > 0)
                {
                    PropertyInfo propertyInfo = RecordModelDisplayArray[0].GetType().GetProperty(groupBy);
                    if (propertyInfo != null && propertyInfo.PropertyType == typeof(string))
                    {
                        RecordModelDisplayArray.Sort((x, y) =>
                        {
                            string sourcePrpertyValue = (string)x.GetType().GetProperty(groupBy).GetValue(x);
                            string destPropertyValue = (string)y.GetType().GetProperty(groupBy).GetValue(y);

                            if (orderType == "Asc")
                            {
                                return sourcePrpertyValue.CompareTo(destPropertyValue);
                            }
                            return destPropertyValue.CompareTo(sourcePrpertyValue);
                        });
                    }
                    else if (propertyInfo != null && propertyInfo.PropertyType == typeof(int))
                    {
                        RecordModelDisplayArray.Sort((x, y) =>
                        {
                            int sourcePrpertyValue = (int)x.GetType().GetProperty(groupBy).GetValue(x);
                            int destPropertyValue = (int)y.GetType().GetProperty(groupBy).GetValue(y);

                            if (orderType == "Asc")
                            {
                                return sourcePrpertyValue.CompareTo(destPropertyValue);
                            }
                            return destPropertyValue.CompareTo(sourcePrpertyValue);
                        });
                    }
                    else if (propertyInfo != null && propertyInfo.PropertyType == typeof(bool))
                    {
                        RecordModelDisplayArray.Sort((x, y) =>
                        {
                            bool sourcePrpertyValue = (bool)x.GetType().GetProperty(groupBy).GetValue(x);
                            bool destPropertyValue = (bool)y.GetType().GetProperty(groupBy).GetValue(y);

                            if (orderType == "Asc")
                            {
                                return sourcePrpertyValue.CompareTo(destPropertyValue);
                            }
                            return destPropertyValue.CompareTo(sourcePrpertyValue);
                        });
                    }
                }

            }
            catch (Exception err)
            {

            }
        }

        /// <summary>
        /// Returns a narrowed list and does not change the input. Each filter narrows the result of
        /// the previous one, so filters combine with AND. Only the Contains operation on a string
        /// property is acted on; other operations, property types and unknown aliases pass the list
        /// through. The property check reads the first element of the input, so an empty input
        /// throws and is caught, returning it as is.
        /// </summary>
        public List<RecordListModel> OfflineFilter(List<RecordListModel> RecordModelDisplayArray, List<FilterPostData> filters, int identifier)
        {
            var SearchAppliedResultArray = RecordModelDisplayArray;

            try
            {
                foreach (FilterPostData filter in filters)
                {
                    IList<FlatListOptionsModel> flatListOptions = GetflatListOptions(filter.alias, identifier);

                    switch (filter.operation)
                    {
                        case "Contains":
                            if (RecordModelDisplayArray[0].GetType().GetProperty(filter.alias) != null
                                           && (RecordModelDisplayArray[0].GetType().GetProperty(filter.alias).PropertyType == typeof(string)))
                            {
                                // A row is kept if any selected value, with spaces removed and
                                // lower-cased, contains the row's value, or maps through the flat
                                // list options to a value that does. Example: selected 'In
                                // Progress' becomes 'inprogress' and keeps a row whose value is
                                // 'progress'. A row value that is empty after removing spaces
                                // matches any selection.
                                if (filter.ArrValue != null && filter.ArrValue.Count > 0)
                                {
                                    SearchAppliedResultArray = SearchAppliedResultArray.FindAll(x =>
                                    {
                                        try
                                        {
                                            string stateValue = x.GetType().GetProperty(filter.alias).GetValue(x).ToString();

                                            //This is because checkbox filter for form
                                            foreach(var item in filter.ArrValue)
                                            {
                                                if (item.Replace(" ", "").ToLower().Contains(stateValue.Replace(" ", "").ToLower()))
                                                {
                                                    return true;
                                                }

                                                if (IsRecordMatched(item.Replace(" ", "").ToLower(), stateValue.Replace(" ", "").ToLower(), flatListOptions))
                                                {
                                                    return true;
                                                }
                                            }
                                           
                                        }
                                        catch (Exception ex)
                                        {

                                        }
                                        // A row whose property value is null, or whose read
                                        // throws, is dropped.
                                        return false;
                                    });
                                }
                                else if (filter.Value != null)
                                {
                                    // Single-value case: keeps rows whose non-empty value contains
                                    // filter.Value, ignoring case but not spaces.
                                    SearchAppliedResultArray = SearchAppliedResultArray.FindAll(x =>
                                    {
                                        try
                                        {
                                            string fieldValue = x.GetType().GetProperty(filter.alias).GetValue(x).ToString();

                                            if (!string.IsNullOrEmpty(fieldValue) && fieldValue.ToLower().Contains(filter.Value.ToLower()))
                                            {
                                                return true;
                                            }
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
            catch (Exception error)
            {

            }

            return SearchAppliedResultArray;

        }

        /// <summary>
        /// Finds the stored filter definition for identifier, then the field whose alias matches
        /// ignoring case, and returns its flat option list. It returns null when that list is empty
        /// or any step fails, such as a missing definition or field.
        /// </summary>
        IList<FlatListOptionsModel> GetflatListOptions(string alias, int identifier)
        {
            try
            {
                var filterResponse = RealmManager.GetObject<FilterListResponse>(SharedAppManager.Instance.GetDatabaseTag(identifier));

                var filterData = filterResponse.fields.ToList().Find(x => x.alias.ToLower() == alias.ToLower());
                var flatList = filterData.filter.flatListOptions.ToList();


                return flatList.Count > 0 ? flatList : null;
            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// Finds the flat option whose key, with spaces removed and lower-cased, equals fltr. It
        /// then reports whether that option's value, normalised the same way, contains state.
        /// Example: key 'On Hold' with value 'Paused Work' matches fltr 'onhold' and state
        /// 'paused'. When no key matches, Find returns null, the lookup throws, and the result is
        /// false.
        /// </summary>
        bool IsRecordMatched(string fltr, string state, IList<FlatListOptionsModel> flatListOptions)
        {
            try
            {
                if (flatListOptions == null || !(flatListOptions.Count > 0))
                {
                    return false;
                }
                var options = flatListOptions.ToList().Find(x => x.key.Replace(" ", "").ToLower() == fltr).value.Replace(" ", "").ToLower();

                if (options.Contains(state))
                {
                    return true;
                }
            }
            catch
            {

            }
            return false;

        }

        #endregion

        /// <summary>
        /// Keeps loading while the merged rows are fewer than AuditListPageSize minus one. With the
        /// default size of 10, 8 rows request another page and 9 do not. The IsAllPagesLoaded
        /// check, which reads the stored pages, stops the chain once the last page is in.
        /// </summary>
        protected void AutoLoadMore()
        {
            if (RecordModelDisplayArray.Count < AuditListPageSize - 1 && !IsAllPagesLoaded)
            {
                RequestLoadMore(true);
            }
        }

        /// This function will call Audit Detail api and store the response in DB
        AuditDetailResponse CallAuditDetailApi(string auditId, Services.ProgressChangedHandler handler, bool isInDraftDtate)
        {

            // Fetches one audit's detail by GET and reports progress to handler. When the body has
            // an audit model, it is tagged by that model's InternalId (0 when absent) and the user
            // name, matching the tags the per-record lookups below build. Any exception returns
            // null.
            try
            {
                string id = auditId;
                Services.eHttpMethod httpMethod = Services.eHttpMethod.GET;

                var additionalHeaders = new Dictionary<string, string>()
                {
                    { "Authorization", SharedAppManager.Instance.AccessToken },
                    { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId },
                    {"Platform", "Mobile"}

                };
                var responseModel = Services.RequestHelper.GetResponse<AuditDetailResponse>(new Services.RequestParams
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.AuditDetailUrl, id,SharedAppManager.Instance.UserName),
                    AdditionalHeaders = additionalHeaders,
                    Method = httpMethod,
                    ContentType = Services.eContentType.JSON
                }, false, handler);

                if (responseModel != null && responseModel.AuditModel != null)
                {
                    responseModel.Tag = SharedAppManager.Instance.GetDatabaseTag(responseModel.AuditModel.InternalId.GetValueOrDefault());
                    responseModel.Username = SharedAppManager.Instance.UserName;
                }

                return responseModel;
            }
            catch (Exception error)
            {
                return null;
            }

        }

        // add record id to downloaded list array
        public virtual void updateRecordDownloadList(int recordId)
        {
            // Copies the row with this id from RecordModelDisplayArray into the stored downloaded
            // list, creating that list under its tag on first use. Id 0 is ignored, and an id
            // already present is not added twice. A row that is missing from the display list, or
            // is not an AuditPageListModel, is not added.
            if (recordId == 0)
            {
                return;
            }

            RecordListModel record = RecordModelDisplayArray.Find(x => x.Id == recordId.ToString());

            AuditListDownloaded ResponseListModel = RealmManager.GetObject<AuditListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditsDownloadedList));

            if (ResponseListModel == null)
            {
                AuditListDownloaded recordDownloaded = new AuditListDownloaded();
                recordDownloaded.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.AuditsDownloadedList);
                RealmManager.Add(recordDownloaded);

                ResponseListModel = RealmManager.GetObject<AuditListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditsDownloadedList));
            }

            var AlreadyExist = ResponseListModel.rows.ToList().Find(x => x.Id == recordId.ToString());

            if (AlreadyExist != null) return;

            if (record is AuditPageListModel)
            {
                AuditPageListModel auditRecord = record as AuditPageListModel;

                // The collection is changed inside RealmManager.Update, as the other stored-object
                // writes in this class are.
                RealmManager.Update(() =>
                {
                    ResponseListModel.rows.Add(auditRecord);
                });
            }
        }

        public virtual void updateRecordDownloadList(string recordId)
        { }

        // remove record id to downloaded list array
        public virtual void removeRecordFromDownoadList(int recordId)
        {
            // Removes the id from the downloaded list and then deletes its stored detail. A
            // missing list, id 0, or an id not in the list returns before either step. When
            // offline, the list is rebuilt from what remains, so the removed audit disappears from
            // view at once.
            AuditListDownloaded auditListDownloaded = RealmManager.GetObject<AuditListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditsDownloadedList));

            if (auditListDownloaded == null || recordId == 0)
            {
                return;
            }

            var alreadyExist = auditListDownloaded.rows.ToList().Find(x => x.Id == recordId.ToString());

            if (alreadyExist == null)
            {
                return;
            }
            RealmManager.Update(() =>
            {
                auditListDownloaded.rows.Remove(alreadyExist);
            });


            RealmManager.DeleteObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(recordId.ToString()));

            if (!CrossConnectivity.Current.IsConnected)
            {
                GetOfflineRecordList();
                ResetFilteredRecordModelArray();
            }
        }

        public virtual void removeRecordFromDownoadList(string recordId)
        {

        }

        //This function will check the index given is valid or not
        protected bool IsAuditListIndexValid(int index)
        {
            // Valid indexes run from 0 to Count minus 1 of the filtered list; a null or empty list
            // makes every index invalid.
            if (index >= 0 && FilteredRecordModelArray != null && FilteredRecordModelArray.Count >= 1 && index < FilteredRecordModelArray.Count)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets CurrentPage before choosing the endpoint, because both list calls read it for the
        /// URL and the response tag.
        /// </summary>
        object LoadFirstPage()
        {
            CurrentPage = 1;
            if (ShouldCallPostAPI())
            {
                return CallAuditPOSTListApi();
            }
            return CallAuditListApi();

        }

        /// <summary>
        /// Advances CurrentPage to the page after the last merged one, which equals NextPage after
        /// RefreshData.
        /// </summary>
        object LoadNextPage()
        {
            CurrentPage += 1;
            if (ShouldCallPostAPI())
            {
                return CallAuditPOSTListApi();
            }
            return CallAuditListApi();

        }

        /// <summary>
        /// Returns false when a search was just cleared and no card, sort or filter is saved. It
        /// also returns false when all filters were cleared and no sort or filter is saved, even if
        /// a card is. Otherwise it returns true, and clears IsSearchCleared, when anything is
        /// saved, IsFromCards or IsSearchEnabled is set, or IsSearchCleared is still set. An
        /// exception, such as from reading the saved filter, selects GET.
        /// </summary>
        public virtual bool ShouldCallPostAPI()
        {
            try
            {
                SavedFilter auditFilterSavedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditFilterTag));

                //When user click on all records -> search some key and cancel it then previous filter.. shouldn't get notified..
                if (IsSearchCleared && auditFilterSavedData.Sort.Count <= 0 && !(auditFilterSavedData.Filter.Count > 0) && string.IsNullOrEmpty(auditFilterSavedData.Card))
                {
                    return false;
                }
                //Only on the flag for sort is false..
                else if (IsClearedAllFilters && !(auditFilterSavedData.Sort.Count > 0) && !(auditFilterSavedData.Filter.Count > 0))
                {
                    return false;
                }
                //If any filter is there then fetch
                if (!(string.IsNullOrEmpty(auditFilterSavedData.Card) && auditFilterSavedData.Sort.Count <= 0 && auditFilterSavedData.Filter.Count <= 0 && !IsFromCards && !IsSearchEnabled) || IsSearchCleared)
                {
                    IsSearchCleared = false;
                    return true;
                }
            }
            catch (Exception err)
            {

            }

            return false;
        }

        /// <summary>
        /// NextPage 1 means a fresh query: merged page numbers and every stored page are dropped
        /// before page 1 is fetched, so RefreshData replaces rather than appends. Any other value
        /// fetches the following page.
        /// </summary>
        object GetAuditListResponse()
        {
            if (NextPage == 1)
            {
                AuditListPages.Clear();
                RealmManager.DeleteAllObjects<AuditPageListResponse>();

                return LoadFirstPage();
            }
            else
            {
                return LoadNextPage();
            }
        }

        /// <summary>
        /// Builds a new list rather than clearing the old one, so a list handed out earlier keeps
        /// its rows. The empty-list message is shown exactly when the copy has no rows.
        /// </summary>
        protected void ResetFilteredRecordModelArray()
        {
            FilteredRecordModelArray = new List<RecordListModel>();

            if (RecordModelDisplayArray != null)
            {
                FilteredRecordModelArray.AddRange(RecordModelDisplayArray);
            }

            if (FilteredRecordModelArray.Count == 0)
            {
                ShouldShowEmptyListMessage(true);
            }
            else
            {
                ShouldShowEmptyListMessage(false);
            }


        }

        /// <summary>
        /// Each call loads one step of the list and then rebuilds FilteredRecordModelArray. On
        /// success completion gets null lists; on failure it gets the server's messages and errors.
        /// The method is async void, so callers cannot await it. The cancellation marker and a null
        /// response both return without calling completion.
        /// </summary>
        public async void GetAuditList(Action<List<string>, List<ErrorsModel>> completion)
        {
            AuditPageListResponse ResponseListModel = null;
            object response = null;

            // Offline, the first call loads the downloaded list. Later calls advance CurrentPage
            // and reload the same downloaded list until IsAllPagesLoaded reports that every
            // downloaded row is shown.
            if (!CrossConnectivity.Current.IsConnected)
            {
                if (AuditListPages.Count <= 0)
                {
                    GetOfflineRecordList();
                }
                else if (!IsAllPagesLoaded)
                {
                    CurrentPage += 1;
                    GetOfflineRecordList();
                }

                // Runs after both offline branches, so the view gets the rebuilt filtered list
                // before completion.
                ResetFilteredRecordModelArray();
                // canceling loadMore
                completion(null, null);
                return;
            }

            await Task.Factory.StartNew(() =>
            {
                response = GetAuditListResponse();
            });

            // This is only when call was failed, other call when we cancel previous requests will fail and not called again the audit list API..
            if (response is int && (int)response == -2146233029)
            {
                return;
            }
            else
                ResponseListModel = response as AuditPageListResponse;

            // A null response comes from any failure other than the marker; it shows the empty
            // message without calling completion.
            if (ResponseListModel == null)
            {
                ShouldShowEmptyListMessage(true);
                return;
            }


            // Server-reported errors go to completion as message texts plus the error models, and
            // the list shows as empty.
            if (ResponseListModel.Errors.Count > 0)
            {
                completion(ResponseListModel.Errors.Select(item => item.Message).ToList(), ResponseListModel?.Errors?.ToList());
                ShouldShowEmptyListMessage(true);
                return;
            }

            // Stored before RefreshData, because RefreshData reads the page back from the database
            // by tag rather than using this object.
            this.ResponseListModel = ResponseListModel;
            RealmManager.Add(ResponseListModel);
            RefreshData();

            ResetFilteredRecordModelArray();
            completion(null, null);
        }

        /// <summary>
        /// On success, the audit's row joins the downloaded list and the filtered list is rebuilt;
        /// completion gets the network result either way. On success, auditId must parse as an int,
        /// or int.Parse throws inside the callback.
        /// </summary>
        public void GetAuditDetail(string auditId, Services.ProgressChangedHandler handler, Action<bool, List<string>, List<ErrorsModel>> completion)
        {
            AuditNetworkModel.GetAuditDetail(auditId, handler, (isSuccess, messages, error) =>
            {
                if (isSuccess)
                {
                    int _auditId = int.Parse(auditId);
                    updateRecordDownloadList(_auditId);

                    ResetFilteredRecordModelArray();
                }
                completion?.Invoke(isSuccess, messages, error);
            });
        }

        /// <summary>
        /// Offline, it fails at once with the localised offline message. A null result reports the
        /// server connection error, and server errors pass through as messages. A success is
        /// written to the stored audit detail through the string overload of
        /// AddRecordLastUpdateToRecord before completion is told it worked.
        /// </summary>
        public async void GetRecordLastUpdateDetails(string recordId, Services.ProgressChangedHandler handler, Action<bool, List<string>, List<ErrorsModel>> completion)
        {
            RecordLastUpdatedModel tempResp = null;

            if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                completion?.Invoke(false, new List<string>() {
                        DisplayStrings.Common.Offline.Localised()
                }, null);
                return;
            }

            await Task.Factory.StartNew(() =>
            {
                tempResp = CommonNetworkModel.CallRecordLastUpdateAPI(recordId, handler);
            });

            if (tempResp == null)
            {
                completion?.Invoke(false, new List<string>() {
                        DisplayStrings.Common.ServerConnectionError.Localised()
                }, null);
                return;
            }

            if (tempResp.Errors.Count > 0)
            {
                completion?.Invoke(false, tempResp.Errors.Select(item => item.Message).ToList(), tempResp.Errors.ToList());
                return;
            }

            var lastDetailUpdated = tempResp;

            // save last updated record... include by person and date...
            AddRecordLastUpdateToRecord(recordId, lastDetailUpdated);

            completion?.Invoke(lastDetailUpdated != null, null, null);
        }

        //Don't changed it will work for both online and offline when user searched directly
        public virtual void AddRecordLastUpdateToRecord(int recordID, RecordLastUpdatedModel recordLastUpdatedModel)
        {
            // Looks for the current user's stored detail with this InternalId; if none is
            // downloaded, nothing is written. A detail with no last-update record takes the given
            // object whole; otherwise only person id, person name and time are copied into the
            // existing one. MobileUpdatedDateTime is filled from the last-update time only when it
            // was empty, so an existing value is kept.
            var listAudit = RealmManager.GetList<AuditDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);

            try
            {
                AuditDetailModel auditDetailModel = listAudit.FirstOrDefault(o => o.AuditModel.InternalId == recordID)?.AuditModel;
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
                            auditDetailModel.DetailLastUpdated.RecordLastUpdated.PersonId = recordLastUpdatedModel.RecordLastUpdated.PersonId;
                            auditDetailModel.DetailLastUpdated.RecordLastUpdated.PersonName = recordLastUpdatedModel.RecordLastUpdated.PersonName;
                            auditDetailModel.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
                        });
                    }

                    if (string.IsNullOrEmpty(auditDetailModel.MobileUpdatedDateTime))
                    {
                        RealmManager.Update(() =>
                        {
                            auditDetailModel.MobileUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
                        });
                    }
                }

            }
            catch (Exception e)
            {
            }
        }

        public virtual void AddRecordLastUpdateToRecord(string recordID, RecordLastUpdatedModel recordLastUpdatedModel)
        {
            // Same as the int overload, but recordID is parsed inside the lookup. Because the
            // parse runs inside the try, a non-numeric id leaves everything unchanged.
            var listAudit = RealmManager.GetList<AuditDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);

            try
            {
                AuditDetailModel auditDetailModel = listAudit.FirstOrDefault(o => o.AuditModel.InternalId == int.Parse(recordID))?.AuditModel;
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
                            auditDetailModel.DetailLastUpdated.RecordLastUpdated.PersonId = recordLastUpdatedModel.RecordLastUpdated.PersonId;
                            auditDetailModel.DetailLastUpdated.RecordLastUpdated.PersonName = recordLastUpdatedModel.RecordLastUpdated.PersonName;
                            auditDetailModel.DetailLastUpdated.RecordLastUpdated.LastUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
                        });
                    }

                    if (string.IsNullOrEmpty(auditDetailModel.MobileUpdatedDateTime))
                    {
                        RealmManager.Update(() =>
                        {
                            auditDetailModel.MobileUpdatedDateTime = recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime;
                        });
                    }
                }

            }
            catch (Exception e)
            {
            }
        }


        /// This function will return the source list cell/record list cell view model by index
        public virtual AuditListCellViewModel AuditListCellViewModel(int index)
        {
            // Returns null for an index outside the filtered list. Otherwise it pairs the row with
            // the current user's downloaded detail, which is null when the audit is not
            // downloaded. The row must be an AuditPageListModel and its Id must parse as an int.
            if (!IsAuditListIndexValid(index))
                return null;

            var model = (AuditPageListModel)FilteredRecordModelArray[index];
            AuditDetailModel AuditModel = null;
            var listAudit = RealmManager.GetList<AuditDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);

            AuditModel = listAudit.FirstOrDefault(o => o.AuditModel.InternalId == int.Parse(model.Id))?.AuditModel;

            return new AuditListCellViewModel(model, AuditModel);
        }

        public void FilterSearchResults(string text, Action completion)
        {
            // Assigning the text only schedules the search through the debounce timer, so
            // completion runs before any results are fetched.
            searhcText = text;
            completion();
        }

        public void ShowOriginalResultsOnCancelSearch(Action completion)
        {
            // Clearing the text through the property disables the pending search and resets
            // paging. The saved Title filter is then removed and page 1 is requested.
            ResetFilteredRecordModelArray();
            searhcText = "";
            ClearSearchTitle();

            AuditListPages.Clear();
            RequestLoadMore(true);

            completion();
        }

        /// <summary>
        /// A missing saved filter returns without change. Otherwise it writes an empty Title filter
        /// and then removes the first Title entry from Filter, so the saved filter no longer
        /// narrows by title. If no Title entry exists after the save, First throws and
        /// IsSearchCleared is not set.
        /// </summary>
        public virtual void ClearSearchTitle()
        {
            SavedFilter auditFilterSavedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditFilterTag));

            if (auditFilterSavedData == null)
                return;

            auditFilterSavedData.SaveAppliedFilter("Title", "");

            RealmManager.Update(() => {auditFilterSavedData.Filter.Remove(auditFilterSavedData.Filter.First(x => x.alias == "Title"));});
            IsSearchCleared = true;
        }

        /// <summary>
        /// Returns the row's id as an int, whether the current user has its detail downloaded, an
        /// empty string and false. There is no index check, so an index outside the filtered list
        /// throws.
        /// </summary>
        public virtual Tuple<int, bool, string, bool> RecordTapped(int index)
        {
            var model = (AuditPageListModel)FilteredRecordModelArray[index];

            bool wasDownloaded = RealmManager.GetList<AuditDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName)
            .Any(item => item.AuditModel.InternalId == int.Parse(model.Id));

            return new Tuple<int, bool, string, bool>(int.Parse(model.Id), wasDownloaded, "", false);
        }

        /// <summary>
        /// Same id conversion as RecordTapped, without the download lookup.
        /// </summary>
        public int RecordTappedInternalId(int index)
        {
            var model = FilteredRecordModelArray[index];

            return int.Parse(model.Id);
        }

        /// <summary>
        /// Retitles an open sheet and stores the title for the next limited sheet; an empty title
        /// stores the localised default.
        /// </summary>
        public void UpdateChooseActiontitle(string title)
        {
            if (chooseActionViewModel != null)
            {
                chooseActionViewModel.Title = title;
            }

            if (string.IsNullOrEmpty(title))
            {
                chooseActionTitle = DisplayStrings.Common.ChooseAction.Localised();
            }
            else
            {
                chooseActionTitle = title;
            }
        }

        /// <summary>
        /// Builds the full three-option sheet, always titled with the localised default rather than
        /// chooseActionTitle.
        /// </summary>
        public ChooseActionViewModel GetChooseActionViewModel()
        {
            var options = new List<string>()
            {
                DisplayStrings.OfflineSync.OpenLocal.Localised(),
                DisplayStrings.OfflineSync.DownloadFromRemote.Localised(),
                DisplayStrings.OfflineSync.SaveToRemote.Localised()

            };

            chooseActionViewModel = new ChooseActionViewModel(options)
            {
                Title = DisplayStrings.Common.ChooseAction.Localised()
            };
            return chooseActionViewModel;
        }

        public ChooseActionViewModel GetLimitedActions()
        {
            var options = new List<string>()
            {
                DisplayStrings.OfflineSync.DownloadFromRemote.Localised(),
                DisplayStrings.OfflineSync.OpenLocal.Localised()
            };

            if (string.IsNullOrEmpty(chooseActionTitle))
            {
                chooseActionTitle = DisplayStrings.Common.ChooseAction.Localised();
            }

            // Two options, passed to ChooseActionViewModel with the list 2, 0, and titled with the
            // remembered title.
            chooseActionViewModel = new ChooseActionViewModel(options, (new List<int>() { 2, 0 }))
            {
                Title = chooseActionTitle
            };
            return chooseActionViewModel;
        }

        public virtual void NavigateToRecordDetailPage(string internalId, bool shouldSaveToServer = false)
        {
            // Only a row in the filtered list whose detail is stored can be opened; otherwise the
            // method returns without calling GoToRecordDetailPage.
            var index = FilteredRecordModelArray.FindIndex(item => item.Id == internalId);

            if (index < 0 || index >= FilteredRecordModelArray.Count)
            {
                return;
            }

            var rowData = ((AuditPageListModel)FilteredRecordModelArray[index]);

            AuditDetailResponse ResponseModel = RealmManager.GetObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(int.Parse(internalId)));
            if (ResponseModel == null) return;

            var viewModel = new AuditDetailViewModel(ResponseModel);

            GoToRecordDetailPage(viewModel);
        }

        /// <summary>
        /// Returns the stored detail's InternalId as text, or an empty string when the audit is not
        /// downloaded. DeleteAudit uses an empty result to skip deletion.
        /// </summary>
        public virtual string GetRecordID(int index)
        {
            var viewRecordModel = (AuditPageListModel)FilteredRecordModelArray[index];
            var model = RealmManager.GetObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(int.Parse(viewRecordModel.Id)));
            if (model == null)
                return "";
            return model.AuditModel?.InternalId.ToString() ?? "";
        }

        /// This function will delete the Audit by index
        public virtual void DeleteAudit(int index)
        {
            // Deletes the stored detail and drops the row from the downloaded list, which also
            // rebuilds the list when offline. It then deletes saved reference data for the id.
            // Nothing happens for an audit that is not downloaded.
            string recordId = GetRecordID(index);

            if (string.IsNullOrEmpty(recordId))
            {
                return;
            }

            string key = SharedAppManager.Instance.GetDatabaseTag(recordId);
            RealmManager.DeleteObject<AuditDetailResponse>(key);

            int _recordId = int.Parse(recordId);
            removeRecordFromDownoadList(_recordId);

            LocalDataManager.DeleteSavedReferenceData(recordId);
        }

        /// This function will return the Audit Findings list by index
        public virtual List<AuditDetailActionFinding> FindingsList(int index)
        {
            // Combines findings from the stored detail with findings that
            // ActionFindingUploadManager saved locally for the audit. Returns null when the index
            // is invalid or the audit is not downloaded.
            if (!IsAuditListIndexValid(index))
                return null;

            var fltredRow = FilteredRecordModelArray[index];
            AuditDetailResponse ResponseModel = RealmManager.GetObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(int.Parse(fltredRow.Id)));
            if (ResponseModel == null) return null;

            var recordFindings = ResponseModel.AuditModel.Findings.ToList();
            var offlineFindings = ActionFindingUploadManager.GetSavedObjects(ActionFindingType.Finding, int.Parse(fltredRow.Id));

            if (offlineFindings != null)
            {
                recordFindings.AddRange(offlineFindings);
            }

            return recordFindings;
        }

        /// This function will return the Audit detail model by index
        public AuditDetailModel GetAuditDetailModel(int index)
        {
            // Returns the downloaded detail model, or null for an invalid index or an audit that
            // is not downloaded.
            if (!IsAuditListIndexValid(index))
                return null;

            var fltredRow = FilteredRecordModelArray[index];
            AuditDetailResponse ResponseModel = RealmManager.GetObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(int.Parse(fltredRow.Id)));
            if (ResponseModel == null) return null;

            return ResponseModel?.AuditModel;
        }

        /// <summary>
        /// Same as FindingsList but for actions: server actions from the stored detail, followed by
        /// locally saved ones.
        /// </summary>
        public virtual List<AuditDetailActionFinding> ActionsList(int index)
        {
            if (!IsAuditListIndexValid(index))
                return null;

            var fltredRow = (AuditPageListModel)FilteredRecordModelArray[index];

            AuditDetailResponse ResponseModel = RealmManager.GetObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(int.Parse(fltredRow.Id)));
            if (ResponseModel == null) return null;

            var recordActions = ResponseModel.AuditModel.Actions.ToList();
            var offlineActions = ActionFindingUploadManager.GetSavedObjects(ActionFindingType.Action, int.Parse(fltredRow.Id));

            if (offlineActions != null)
            {
                recordActions.AddRange(offlineActions);
            }

            return recordActions;
        }

        /// <summary>
        /// An invalid index gives null, but a valid row with no stored detail gives an empty list.
        /// The result lists text references, then document attachments, then system references.
        /// </summary>
        public virtual List<object> GetAttachments(int index)
        {
            var objectList = new List<object>();

            if (!IsAuditListIndexValid(index))
                return null;

            var fltredRow = (AuditPageListModel)FilteredRecordModelArray[index];

            AuditDetailResponse ResponseModel = RealmManager.GetObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(int.Parse(fltredRow.Id)));
            if (ResponseModel == null) return objectList;

            objectList.AddRange(ResponseModel.AuditModel.TextReferences);
            objectList.AddRange(ResponseModel.AuditModel.DocumentAttachment);
            objectList.AddRange(ResponseModel.AuditModel.SystemReferences);

            return objectList;
        }

        /// <summary>
        /// Document attachments of the stored detail, or null for an invalid index or an audit that
        /// is not downloaded.
        /// </summary>
        public virtual List<AuditDetailAttachments> DocumentAttachmentList(int index)
        {
            if (!IsAuditListIndexValid(index))
                return null;

            var fltredRow = (AuditPageListModel)FilteredRecordModelArray[index];

            AuditDetailResponse ResponseModel = RealmManager.GetObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(int.Parse(fltredRow.Id)));
            if (ResponseModel == null) return null;

            return ResponseModel.AuditModel.DocumentAttachment.ToList();
        }

        /// <summary>
        /// Returns the stored detail's TextReferences, with the same null cases as
        /// DocumentAttachmentList.
        /// </summary>
        public virtual List<AuditDetailAttachments> LinkReferencesList(int index)
        {
            if (!IsAuditListIndexValid(index))
                return null;

            var fltredRow = (AuditPageListModel)FilteredRecordModelArray[index];

            AuditDetailResponse ResponseModel = RealmManager.GetObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(int.Parse(fltredRow.Id)));
            if (ResponseModel == null) return null;

            return ResponseModel.AuditModel.TextReferences.ToList();
        }

        /// <summary>
        /// Media from the stored detail, followed by media that MediaUploadManager saved locally
        /// for this audit.
        /// </summary>
        public virtual List<AuditDetailAttachments> MediaAttachmentList(int index)
        {
            if (!IsAuditListIndexValid(index))
                return null;

            var fltredRow = (AuditPageListModel)FilteredRecordModelArray[index];

            AuditDetailResponse ResponseModel = RealmManager.GetObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(int.Parse(fltredRow.Id)));
            if (ResponseModel == null) return null;

            var tmpList = ResponseModel.AuditModel.MediaAttachment.ToList();
            var offlineMedias = MediaUploadManager.GetSavedObjects(MediaParentType.Audit, int.Parse(fltredRow.Id));
            if (offlineMedias != null)
            {
                tmpList.AddRange(offlineMedias);
            }

            return tmpList;
        }

        /// <summary>
        /// Example: options named 'Open' and 'Closed' give 'Open, Closed'; an empty list gives an
        /// empty string.
        /// </summary>
        public string ArrayToString(List<FilterOption> filterOptions)
        {
            return String.Join(", ", filterOptions.Select(x => x.Name).ToArray());
        }

        /// <summary>
        /// Filter selections are only kept in memory. A sort selection is also persisted, using
        /// only its first entry, and the list is reloaded at once. An empty sort selection throws
        /// when its first entry is read.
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
                    SavedFilter auditFilterSavedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditFilterTag));
                    auditFilterSavedData.SaveSortField(SelectedSortKeywords[0].StatusString, SelectedSortKeywords[0].OrderType);

                    ApplyFilter();
                    break;
            }
        }

        /// <summary>
        /// Self-assignment resets paging and deletes stored pages through the CardType setter, so
        /// the reload requested below starts at page 1 with the saved filter.
        /// </summary>
        public void ApplyFilter()
        {
            CardType = _cardType;

            AuditListPages.Clear();

            RequestLoadMore(true);
        }

        public void GetFilterContents(List<FilterOption> filterContentList, FilterOperationType filterOption, Action completion)
        {
            completion();
        }

        public List<AuditDatafield> GetAuditHeaderList(int index)
        {
            var auditHeaderList = new List<AuditDatafield>();
            // Null for an invalid index; otherwise an empty list.
            if (!IsAuditListIndexValid(index))
                return null;

            var fltredRow = (AuditPageListModel)FilteredRecordModelArray[index];

            return auditHeaderList;
        }

        /// <summary>
        /// Title of the filtered row, or null for an invalid index.
        /// </summary>
        public string GetTitle(int index)
        {
            if (!IsAuditListIndexValid(index))
                return null;

            var recordModel = FilteredRecordModelArray[index];

            return recordModel.Title;
        }

        /// <summary>
        /// Scans the current user's stored responses and matches on InternalId parsed from the
        /// given text. A non-numeric id throws FormatException when the user has at least one
        /// stored response, and no match gives null.
        /// </summary>
        public FindingsDetailModel GetFindingById(string internalId)
        {
            var listFindings = RealmManager.GetList<FindingsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
            var model = listFindings.FirstOrDefault(o => o.Entity.InternalId == int.Parse(internalId))?.Entity;
            return model;
        }

        /// <summary>
        /// Returns the whole stored response, not only its audit model, using the same
        /// parse-and-match rules as GetFindingById.
        /// </summary>
        public AuditDetailResponse GetAuditById(string internalId)
        {
            var listAudit = RealmManager.GetList<AuditDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
            var model = listAudit.FirstOrDefault(o => o.AuditModel.InternalId == int.Parse(internalId));
            return model;
        }

        public ActionsDetailModel GetActionById(string internalId)
        {
            var listActions = RealmManager.GetList<ActionsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
            var model = listActions.FirstOrDefault(o => o.Entity.InternalId == int.Parse(internalId))?.Entity;
            return model;
        }
        /// <summary>
        /// Matches on the InternalGUID text exactly, so no parsing is involved and case must match.
        /// </summary>
        public NORLANIAFindingDetailModel GetNORLANIAFindingById(string internalId)
        {
            var listNORLANIAFindings = RealmManager.GetList<NORLANIAFindingsDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName);
            var model = listNORLANIAFindings.FirstOrDefault(o => o.Entity.InternalGUID == internalId)?.Entity;
            return model;
        }
    }
}
