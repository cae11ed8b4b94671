/*
 * Holds the task list screen's state: a server response of tasks and a derived FilteredListArray
 * that the row, cell and state queries index into. When online the response is fetched on a
 * background task; when offline it is read from the Realm cache. After each load,
 * ResetFilteredAuditModelArray rebuilds the list with tasks whose audits are already downloaded
 * placed first, keeps only pending Activity tasks, and reverses the order when the saved sort is
 * descending. Search, filter and sort calls replace or reorder FilteredListArray and then invoke
 * the caller's completion. The sort choice is persisted in a Realm SavedFilter under the task
 * filter tag, and task titles are mirrored into a SQLite TaskTypes table per user and licence for
 * the search page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlteRix.Services;
using System.Threading.Tasks;
using Plugin.Connectivity;

namespace AlteRix
{
    public class TaskListViewModel
    {
        /// <summary>
        /// Last accepted response; it stays null until GetTaskListFromApi assigns it, and RowCount
        /// and IsTaskListIndexValid treat null as an empty list.
        /// </summary>
        public TaskListReponseModel responseModel;
        /// <summary>
        /// Sent only as the CustomerLicenseId header in GetTaskList; the SQLite queries and the
        /// audit detail request use SharedAppManager's licence id instead.
        /// </summary>
        string CustomerLicenceId;
        /// <summary>
        /// The list the UI actually shows, which every index-based method reads. Search, filter and
        /// reset replace it with a new list, while sort reverses it in place.
        /// </summary>
        public List<TaskListDetailsModel> FilteredListArray;
        /// <summary>
        /// Replaced wholesale by UpdateSelectedFilterList, so it refers to the caller's list rather
        /// than a copy.
        /// </summary>
        public List<FilterOption> SelectedFilterKeywords { get; set; } = new List<FilterOption>();
        /// <summary>
        /// After GetSelectedSortKeywords or UpdateSelectedSortKeywords runs, it holds a single
        /// option made of the sort alias and its order string.
        /// </summary>
        public List<FilterOption> SelectedSortKeywords { get; set; } = new List<FilterOption>();
        private readonly SQLiteHelper sQLiteHelper = SQLiteHelper.getObject;

        public readonly RecentSearchViewModel RecentSearchViewModelObj;

        public TaskListViewModel(string customerLicenseId)
        {
            CustomerLicenceId = customerLicenseId;
            RecentSearchViewModelObj = new RecentSearchViewModel(RecentSearchListType.Task);
            // Runs at construction so a previously saved sort is already selected, and so a
            // SavedFilter record exists under the tag for later reads.
            UpdateSelectedSortKeywords();
        }      

        public int RowCount
        {
            get
            {
                // Returns 0 until a response has been loaded, even if FilteredListArray was
                // already assigned.
                if (this.responseModel == null)
                    return 0;
                return this.FilteredListArray.Count;
            }
        }

        public void FilterSearchResults(string text, Action completion)
        {
            try
            {
                // Searches the full TaskList rather than the current filtered list, so the default
                // Activity/Pending filter is not kept in the results. An exception, such as a
                // NullReferenceException when no response is loaded, leaves FilteredListArray
                // unchanged.
                FilteredListArray = responseModel.TaskList.Where(arg => SharedUtility.CompareStrings(arg.RecordTitle, text) || SharedUtility.CompareStrings(arg.TaskTitle, text)).ToList<TaskListDetailsModel>();
            }
            catch (Exception)
            {
            }
            // Runs whether or not the search succeeded.
            completion.Invoke();
        }

        public void ShowOriginalResultsOnCancelSearch(Action completion)
        {
            // Rather than restoring the pre-search list, this reruns the full rebuild:
            // downloaded-first ordering, the default filter and the saved sort.
            ResetFilteredAuditModelArray();
            completion.Invoke();
        }

        /// <summary>
        /// Insert Task Types into database to fetch it later while applying fitlers on tasks
        /// </summary>
        /// <param name="taskResponseModel"></param>
        public List<TaskTypes> InsertData(TaskListReponseModel taskResponseModel)
        {
            // Returns an empty list and leaves the table untouched when the response is null or
            // has no tasks.
            List<TaskTypes> result = new List<TaskTypes>();
            if (taskResponseModel != null && taskResponseModel.TaskList != null && taskResponseModel.TaskList.Count > 0)
            {
                if (sQLiteHelper.TableExists<TaskTypes>("TaskTypes"))
                {
                    // Clears only the current user's and licence's rows, so that the table mirrors
                    // the latest list. Values are formatted into the SQL text, which is why single
                    // quotes are doubled first.
                    sQLiteHelper.DeleteDataByQuery<EventTypes>(string.Format("Delete from TaskTypes where UserName='{0}' and CustomerLicenseId='{1}'", EscapeSqlValue(SharedAppManager.Instance.UserName), EscapeSqlValue(SharedAppManager.Instance.CustomerLicenseId)));
                }

                foreach (TaskListDetailsModel Item in taskResponseModel.TaskList)
                {
                    TaskTypes items = new TaskTypes();
                    items.TaskTitle = Item.TaskTitle;
                    items.RecordTitle = Item.RecordTitle;
                    items.RecordSubType = Item.RecordSubType;
                    items.CustomerLicenseId = SharedAppManager.Instance.CustomerLicenseId;
                    items.UserName = SharedAppManager.Instance.UserName;
                    // Each row is stored, and the same object is added to the result, so the
                    // returned list follows TaskList order.
                    sQLiteHelper.InsertOrReplace<TaskTypes>(items);

                    result.Add(items);

                }
            }
            return result;
        }

        /// <summary>
        /// fetch tasks data on search page
        /// </summary>
        /// <returns></returns>
        public List<TaskTypes> FetchTasksData()
        {
            List<TaskTypes> data = new List<TaskTypes>();
            // Returns an empty list if the table has never been created, for example before any
            // InsertData call.
            if (sQLiteHelper.TableExists<TaskTypes>("TaskTypes"))
            {
                data = sQLiteHelper.QueryDatabase<TaskTypes>(string.Format("Select TaskTitle,RecordTitle,RecordSubType from TaskTypes where UserName = '{0}' and CustomerLicenseId = '{1}'", EscapeSqlValue(SharedAppManager.Instance.UserName), EscapeSqlValue(SharedAppManager.Instance.CustomerLicenseId)));
            }
            return data;
        }

        public void GoToSearch(Action<RecentSearchViewModel> completion)
        {
            // Creates a new task RecentSearchViewModel on each call; it does not hand back
            // RecentSearchViewModelObj.
            RecentSearchViewModel viewModel = new RecentSearchViewModel(RecentSearchListType.Task);            
            completion.Invoke(viewModel);
        }

        /// <summary>
        /// Because this is async void, callers cannot await it and learn the outcome only through
        /// completion: (messages, error models) on failure, or (null, null) once the list is
        /// rebuilt.
        /// </summary>
        public async void GetTaskListFromApi(Action<List<string>, List<ErrorsModel>> completion)
        {
            // This local shadows the field. The field is updated only after the null and error
            // checks pass, so a failed call keeps the previously shown list.
            TaskListReponseModel responseModel = null;
            if (!CrossConnectivity.Current.IsConnected) // if device is offline
            {
                // The cached response may be null, for example if nothing was ever saved. In that
                // case the reset leaves an empty list and completion still reports (null, null).
                this.responseModel = RealmManager.GetObject<TaskListReponseModel>(SharedAppManager.Instance.GetDatabaseTag(Constants.TaskListTag));
            }
            else
            {
                // GetTaskList performs a blocking HTTP call, so it runs on another thread and this
                // method resumes once it finishes.
                await Task.Factory.StartNew(() =>
                {
                    responseModel = this.GetTaskList();

                });

                if (responseModel == null)
                {
                    // A null result covers any exception inside GetTaskList, including a null
                    // response hitting the Tag assignment.
                    completion(new List<string> { DisplayStrings.Common.ServerConnectionError.Localised() }, null);
                    return;
                }
                else if (responseModel.Errors.Count > 0)
                {
                    // Server-side errors are passed as both message strings and full models; the
                    // field and the cache are left untouched.
                    completion(responseModel.Errors.Select(item => item.Message).ToList(),
                    responseModel.Errors.ToList());
                    return;
                }

                this.responseModel = responseModel;
                // Stored under the tag set in GetTaskList, which is the key the offline branch
                // reads.
                RealmManager.Add(this.responseModel);
            }

            // Reached by both the offline path and a successful online load.
            ResetFilteredAuditModelArray();
            completion(null, null);
        }

        private TaskListReponseModel GetTaskList()
        {
            try
            {
                var headers = new Dictionary<string, string>
                    {
                        { "Authorization", SharedAppManager.Instance.AccessToken },
                        { "CustomerLicenseId", CustomerLicenceId },
                        { "Platform","Mobile"}
                    };

                // The user name is inserted into the AppAPI.TaskList format string and appended to
                // the base URL.
                var url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.TaskList, SharedAppManager.Instance.UserName);
                var requestParams = new RequestParams()
                {
                    Url = url,
                    AdditionalHeaders = headers,
                    Method = eHttpMethod.GET,
                    ContentType = eContentType.JSON
                };
                var taskResponse = RequestHelper.GetResponse<TaskListReponseModel>(requestParams);
                // Tags the response so that RealmManager.Add in GetTaskListFromApi stores it where
                // the offline path looks it up.
                taskResponse.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.TaskListTag);
                return taskResponse;
            }
            catch (Exception)
            {

                return null;
            }
        }

        private bool IsTaskListIndexValid(int index)
        {
            // True only when both the response and the filtered list are loaded and 0 <= index <
            // Count.
            return index >= 0 && FilteredListArray != null && responseModel != null && index < FilteredListArray.Count;
        }

        public SYDALIX.TaskListCellViewModel TaskListCellViewModel(int index)
        {
            // Returns null instead of throwing for an out-of-range index or before data has
            // loaded.
            if (!IsTaskListIndexValid(index))
            {
                return null;
            }

            TaskListDetailsModel item = FilteredListArray[index];
            return new SYDALIX.TaskListCellViewModel(item);
        }

        public bool IsTaskReadable(int index)
        {
            if (FilteredListArray != null && FilteredListArray.Count > index)
            {
                var item = FilteredListArray[index];
                // A row counts as readable only when its mobile support value is exactly "RW".
                return item.RecordSubtypeMobileSupport == "RW";
            }

            return false;
        }

        public bool IsInDraftOrScheduledState(int index)
        {
            if (FilteredListArray != null && FilteredListArray.Count > index)
            {
                var item = FilteredListArray[index];
                // The record state is compared against the localised Scheduled and Draft display
                // strings.
                return item.RecordState == DisplayStrings.Audit.Scheduled.Localised() || item.RecordState == DisplayStrings.Audit.Draft.Localised();
            }
            return false;
        }

        public void GetFilterContents(List<FilterOption> filterContentList, FilterOperationType filterOperation, Action completion)
        {
            switch (filterOperation)
            {
                case FilterOperationType.Filter:
                    // Starts from a fresh copy of the full TaskList, discarding any search or
                    // default filter. With an empty option list, the whole list is shown; with no
                    // response loaded, the list becomes null.
                    FilteredListArray = responseModel?.TaskList?.ToList();
                    if (filterContentList.Count > 0 && responseModel != null)
                    {
                        foreach (var item in filterContentList)
                        {
                            // Each option narrows the list by its StatusCode: 0 keeps items whose
                            // TaskType equals the StatusString of any selected option, and 1 does
                            // the same for RecordSubtypeMobileSupport. Other codes add no
                            // condition.
                            if (item.StatusCode == 0)
                            {
                                FilteredListArray = FilteredListArray.Where(x => filterContentList.Any(y => x.TaskType == y.StatusString)).ToList();
                            }
                            else if (item.StatusCode == 1)
                            {
                                FilteredListArray = FilteredListArray.Where(x => filterContentList.Any(y => x.RecordSubtypeMobileSupport == y.StatusString)).ToList();
                            }
                        }
                    }
                    break;
                case FilterOperationType.Sort:
                    if (FilteredListArray != null && FilteredListArray.Count > 0)
                    {
                        // Sorting does not use a key; it reverses the current order, so each call
                        // flips the direction.
                        this.FilteredListArray.Reverse();
                    }
                    break;
                default:
                    break;
            }
            // Invoked for every operation type, including unrecognised ones.
            completion();
        }

        public bool IsTaskListContainsData()
        {
            if (FilteredListArray != null && FilteredListArray.Count > 0)
            {
                return true;
            }
            return false;
        }

        public delegate void UpdateSelectedFilterKeywords(string selectedKeyword);
        /// <summary>
        /// Raised by ApplyDefaultFilter with the localised Activity label, so a subscriber can
        /// display the active filter.
        /// </summary>
        public event UpdateSelectedFilterKeywords UpdateFilterKeyword;
        /// <summary>
        /// Clears and refills the same SelectedSortKeywords instance and returns it.
        /// </summary>
        public List<FilterOption> GetSelectedSortKeywords()
        {
            var sortedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.TaskFilterTag));
            if (sortedData == null || sortedData.Sort.Count == 0)
            {
                // When no sort has been saved, the first option of the first group in
                // FilterViewModel's task sort data source is used in "Asc" order. This default is
                // not persisted.
                SelectedSortKeywords.Clear();
                FilterViewModel viewModel = new FilterViewModel(FilterDataType.Tasks, FilterOperationType.Sort, SelectedSortKeywords, null, false);
                var defaultSortListData = viewModel.GetDataSource()[0].Filters[0];
                SelectedSortKeywords.Add(new FilterOption(defaultSortListData.Name, -1, null, "Asc"));
            }
            else
            {
                SelectedSortKeywords.Clear();
                SelectedSortKeywords.Add(new FilterOption(sortedData.Sort[0].alias, -1, null, sortedData.Sort[0].sorting));
            }
            return SelectedSortKeywords;
        }

        /// <summary>
        /// A Filter selection is kept only in memory. A Sort selection is also persisted by storing
        /// its first option's name and order in the SavedFilter, so a Sort call needs a non-empty
        /// list because index 0 is read.
        /// </summary>
        public void UpdateSelectedFilterList(FilterOperationType OperationType, List<FilterOption> selectedKeywords)
        {
            if (OperationType == FilterOperationType.Filter)
            {
                this.SelectedFilterKeywords = selectedKeywords;
            }
            else if (OperationType == FilterOperationType.Sort)
            {
                SelectedSortKeywords = selectedKeywords;
                var sortedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.TaskFilterTag));
                if (sortedData == null)
                {
                    sortedData = new SavedFilter();
                    sortedData.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.TaskFilterTag);
                    // Creates the record first if it is missing, so that this and later lookups by
                    // the tag find it.
                    RealmManager.Add(sortedData);
                }
                var sortListModel = new FilterListModel();
                sortListModel.alias = SelectedSortKeywords[0].Name;
                sortListModel.sorting = SelectedSortKeywords[0].OrderType;
                sortedData.UpdateTaskSortField(sortListModel);
            }
        }

        public bool IsSortingFieldSelected()
        {
            var sortedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.TaskFilterTag));
            if (sortedData == null || sortedData.Sort.Count == 0)
            {
                // The unsaved default from GetSelectedSortKeywords does not count; only a
                // persisted sort entry does.
                return false;
            }
            return true;
        }

        public string GetSortingType()
        {
            var sortedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.TaskFilterTag));
            if (sortedData != null && sortedData.Sort.Count > 0)
            {
                // Returns the stored order string, which ApplySortFilter compares against "Desc".
                return sortedData.Sort[0].sorting;
            }
            return null;
        }

        public string ArrayToString(List<FilterOption> filterOptions)
        {
            // For example, names "A" and "B" give "A, B", and an empty list gives "".
            return string.Join(", ", filterOptions.Select(x => x.Name).ToArray());
        }

        public ChooseActionViewModel GetChooseActionViewModel()
        {
            // The two options are listed in a fixed order: fetch from server first, then open
            // local.
            var availableOptions = new List<string> { DisplayStrings.Audit.FetchFromServer.Localised(), DisplayStrings.Audit.OpenLocal.Localised() };
            var viewModel = new ChooseActionViewModel(availableOptions) { Title = DisplayStrings.Common.ChooseAction.Localised() };
            return viewModel;
        }

        public void GetAuditDetail(int auditId, bool isInDraftOrScheduledState, ProgressChangedHandler handler, Action<List<string>, List<ErrorsModel>> completion)
        {
            // The draft/scheduled flag is not forwarded to this call.
            AuditNetworkModel.GetAuditDetail(auditId.ToString(), handler, (isSuccess, Errors, errorModel) =>
            {
                if (isSuccess)
                {
                    // Rebuilding on success lets a newly downloaded audit move into the
                    // downloaded-first group of the list.
                    ResetFilteredAuditModelArray();
                }
                if (Errors != null && Errors.Count > 0)
                {
                    completion?.Invoke(Errors, errorModel);
                    return;
                }
                // Reports (null, null) whenever there are no error messages, even if isSuccess was
                // false.
                completion?.Invoke(null, null);
            });
        }

        #region Private Methods

        private static string EscapeSqlValue(string value)
        {
            // Doubles each single quote, for example "it's" becomes "it''s", so the value can sit
            // inside a quoted SQL literal. A null input stays null.
            return value?.Replace("'", "''");
        }

        private void UpdateSelectedSortKeywords()
        {
            var sortedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.TaskFilterTag));
            if (sortedData == null)
            {
                sortedData = new SavedFilter();
                sortedData.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.TaskFilterTag);
                RealmManager.Add(sortedData);
            }
            else
            {
                // If the record exists but holds no sort, SelectedSortKeywords keeps its current
                // contents, which are empty at construction.
                if (sortedData.Sort.Count > 0)
                {
                    var sortListModel = sortedData.Sort[0];
                    var filterOption = new FilterOption(sortListModel.alias, -1, null, sortListModel.sorting);
                    SelectedSortKeywords.Clear();
                    SelectedSortKeywords.Add(filterOption);
                }
            }
        }

        private void AddReferencesToDetailResponse(AuditDetailResponse detailResponse, AuditReferenceResponse referenceResponse)
        {
            // Each reference is matched by type to an existing section, and the first match gets
            // its Detail set. URL/Text references match TextReferences by Title and Url, System
            // Record references match by Title and State against Status, and File references match
            // DocumentAttachment by Title and FileName. Unmatched references and other types are
            // ignored.
            if (detailResponse != null)
            {
                if (referenceResponse.RecordReferenceModel != null && referenceResponse.RecordReferenceModel.Count > 0)
                {
                    foreach (AuditReferencesResponseModel reference in referenceResponse.RecordReferenceModel.RecordReferences)
                    {
                        if (reference.ReferenceType == "URL" || reference.ReferenceType == "Text")
                        {
                            // Find
                            AuditDetailAttachments section = detailResponse.AuditModel.TextReferences.ToList().Find(x =>
                            {
                                return x.Title == reference.Title && x.Url == reference.Url;
                            });

                            if (section != null)
                            {
                                section.Detail = reference;
                            }
                        }
                        else if (reference.ReferenceType == "System Record")
                        {
                            AuditSystemReferences section = detailResponse.AuditModel.SystemReferences.ToList().Find(x =>
                            {
                                return x.Title == reference.Title && x.State == reference.Status;
                            });

                            if (section != null)
                            {
                                section.Detail = reference;
                            }
                        }
                        else if (reference.ReferenceType == "File")
                        {
                            AuditDetailAttachments section = detailResponse.AuditModel.DocumentAttachment.ToList().Find(x =>
                            {
                                return x.Title == reference.Title && x.FileName == reference.FileName;
                            });

                            if (section != null)
                            {
                                section.Detail = reference;
                            }
                        }
                    }
                }
            }
        }

        private AuditDetailResponse CallAuditDetailApi(int auditId, ProgressChangedHandler handler, bool isInDraftDtate)
        {
            try
            {
                // In the draft state the request is a POST to start/{id}; otherwise it is a GET to
                // {id}. Both forms are inserted into AuditDetailUrl together with the user name.
                var paramAppendedUrl = isInDraftDtate ? $"start/{auditId}" : $"{auditId}";
                var method = isInDraftDtate ? eHttpMethod.POST : eHttpMethod.GET;
                var headers = new Dictionary<string, string>
                {
                    { "Authorization", SharedAppManager.Instance.AccessToken },
                    { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId },
                    { "Platform", "Mobile" }
                };
                var url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.AuditDetailUrl, paramAppendedUrl, SharedAppManager.Instance.UserName);

                var response = RequestHelper.GetResponse<AuditDetailResponse>(new RequestParams()
                {
                    Url = url,
                    AdditionalHeaders = headers,
                    Method = method,
                    ContentType = eContentType.JSON
                }, handler: handler);
                if (response != null && response.AuditModel != null)
                {
                    // The tag uses the audit's InternalId, or 0 when it is null. Username is
                    // stored so that ResetFilteredAuditModelArray can select this user's
                    // downloaded audits.
                    response.Tag = SharedAppManager.Instance.GetDatabaseTag(response.AuditModel.InternalId.GetValueOrDefault());
                    response.Username = SharedAppManager.Instance.UserName;
                }
                return response;
            }
            catch (Exception)
            {
                // Any exception, network or parsing, is reported as a null result.
                return null;
            }
        }


        /// <summary>
        /// Example: with TaskList [t1 id 5, t2 id 7, t3 id 9] and a stored audit for this user with
        /// InternalId 9, the list becomes [t3, t1, t2] before the default filter and the sort are
        /// applied.
        /// </summary>
        private void ResetFilteredAuditModelArray()
        {

            FilteredListArray = new List<TaskListDetailsModel>();
            // The var pattern always matches, so this returns whenever the response or its
            // TaskList is null. The list is left empty and the default filter, with its event, is
            // skipped.
            if (responseModel?.TaskList?.ToList() is var originalResponse && originalResponse == null)
                return;

            // Collects the InternalIds of audit details saved in Realm for the current user; these
            // mark tasks whose audits are already downloaded.
            List<int?> downloadedAuditIDs = RealmManager.GetList<AuditDetailResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName).Select(item => item.AuditModel.InternalId).ToList<int?>();

            var isDownloaded = responseModel.TaskList.ToList<TaskListDetailsModel>().Where((item) =>
            {
                return downloadedAuditIDs.Contains(item.RecordInternalId);
            });
            var listOfDownloadedAudit = isDownloaded.ToList();

            if (listOfDownloadedAudit != null)
            {
                this.FilteredListArray = listOfDownloadedAudit;
            }

            var isNotDownloaded = responseModel.TaskList.ToList<TaskListDetailsModel>().Where((item) =>
            {
                return !downloadedAuditIDs.Contains(item.RecordInternalId);
            });
            var listOfNotDownloadedAudit = isNotDownloaded.ToList<TaskListDetailsModel>();
            if (listOfNotDownloadedAudit != null)
            {
                this.FilteredListArray.AddRange(listOfNotDownloadedAudit);
            }
            // The filter runs before the sort, and the sort reverses the combined list, so under
            // "Desc" the downloaded tasks end up last.
            ApplyDefaultFilter();
            ApplySortFilter();

        }

        private void ApplySortFilter()
        {
            var sortedData = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.TaskFilterTag));
            // Only the exact value "Desc" reverses the list; any other or missing sort keeps the
            // downloaded-first order.
            if (sortedData != null && sortedData.Sort.Count > 0 && sortedData.Sort[0].sorting == "Desc")
            {
                FilteredListArray.Reverse();
            }
        }

        private void ApplyDefaultFilter()
        {
            // Keeps only tasks whose TaskType is "Activity" and whose TaskState is "Pending". This
            // runs on every rebuild, so any filter chosen earlier is replaced.
            FilteredListArray = FilteredListArray.Where(x => x.TaskType == "Activity").ToList();
            FilteredListArray = FilteredListArray.Where(x => x.TaskState == "Pending").ToList();
            UpdateFilterKeyword?.Invoke(DisplayStrings.Task.Activity.Localised());
            List<FilterOption> filterOptions = new List<FilterOption> { new FilterOption(DisplayStrings.Task.Activity.Localised(), 0, "Activity", "") };
            // Records the default as the current filter selection, so the filter screen shows
            // Activity as selected.
            UpdateSelectedFilterList(FilterOperationType.Filter, filterOptions);
        }
        
        #endregion
    }
}
