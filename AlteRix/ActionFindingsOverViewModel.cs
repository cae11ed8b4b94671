/*
 * Fetches and caches the data behind the action, finding and NORLANIA finding overview screens.
 * The public methods return void, so callers learn that work is done only through a completion
 * callback. Each one checks CrossConnectivity first. When the device is online, private Call*API
 * methods run on background tasks and send blocking HTTP requests through RequestHelper with the
 * same three headers. Each request's result is tagged with a database key built from
 * SharedAppManager and a Constants value, and non-null results are written to RealmManager. When
 * offline, the methods read the object last stored under that same key, so the key that writes an
 * object must match the key that later reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AlteRix.Services;
using Plugin.Connectivity;

namespace AlteRix
{
    /// <summary>
    /// Constructing with a type and layout also builds listMenu at once, while the fetch methods
    /// run only when a caller invokes them.
    /// </summary>
    public class ActionFindingsOverViewModel
    {
        /// <summary>
        /// Rebuilt by GetMenuItemsAsync on each constructor call that takes arguments; stays null
        /// after the parameterless constructor.
        /// </summary>
        public List<HomeMenuAPI> listMenu;
        /// <summary>
        /// The constructors call GetMenuItems before any caller can assign this, so the
        /// null-conditional invokes there raise nothing during construction.
        /// </summary>
        public Action<bool> ShowLoadingView;
        /// <summary>
        /// Chooses which header-card key cardList reads; the parameterless constructor keeps this
        /// FindingsOverview default.
        /// </summary>
        public OverviewTypes OverViewLayoutType = OverviewTypes.FindingsOverview;
        /// <summary>
        /// Also returned by GetTitle; null is allowed here and replaced only when the title is
        /// read.
        /// </summary>
        public string OverViewType;
        string displayTitle;

        /// <summary>
        /// Queries RealmManager on every get, with no copy kept, so it reflects whatever header
        /// cards were last added under the key for the current OverViewLayoutType.
        /// </summary>
        public HeaderCards cardList
        {
            get
            {
                return RealmManager.GetObject<HeaderCardResponse>(SharedAppManager.Instance.GetDatabaseTag(GetHeaderCardTag()));
            }
        }

        /// <summary>
        /// Returns a one-space string instead of null, so callers always receive a non-null title.
        /// </summary>
        public string GetTitle()
        {
            return OverViewType != null ? OverViewType : " ";
        }
        /// <summary>
        /// Leaves listMenu unset and performs no store read.
        /// </summary>
        public ActionFindingsOverViewModel() { }

        /// <summary>
        /// The fields are assigned before GetMenuItems runs, so the menu load sees the final layout
        /// type.
        /// </summary>
        public ActionFindingsOverViewModel(string overViewType, OverviewTypes overViewLayoutType)
        {
            OverViewType = overViewType;
            OverViewLayoutType = overViewLayoutType;
            GetMenuItems();
        }


        /// <summary>
        /// Same as the two-argument constructor, but it also keeps the display title in the private
        /// field.
        /// </summary>
        public ActionFindingsOverViewModel(string overViewType, OverviewTypes overViewLayoutType, string displayTitle)
        {
            this.displayTitle = displayTitle;
            OverViewType = overViewType;
            OverViewLayoutType = overViewLayoutType;
            GetMenuItems();
        }

        /// <summary>
        /// Maps the layout to a header-card key. ActionOverview gives ActionHeaderCardTag and
        /// FindingsOverview gives FindingsHeaderCardTag. Any other enum value falls through to the
        /// NORLANIA key.
        /// </summary>
        int GetHeaderCardTag()
        {
            if (OverViewLayoutType == OverviewTypes.ActionOverview)
            {
                return Constants.ActionHeaderCardTag;
            }
            else if (OverViewLayoutType == OverviewTypes.FindingsOverview)
            {
                return Constants.FindingsHeaderCardTag;
            }
            else
            {
                return Constants.NORLANIAFindingsHeaderCardTag;
            }
        }


        /// <summary>
        /// Runs synchronously. It reads the stored home menu and then builds listMenu, with the
        /// loading callback wrapped around both steps.
        /// </summary>
        void GetMenuItems()
        {
            ShowLoadingView?.Invoke(true);
            var MenuResponse = RealmManager.GetObject<HomeMenuModel>(SharedAppManager.Instance.GetDatabaseTag(Constants.HomeMenuTag));
            GetMenuItemsAsync(MenuResponse);
            ShowLoadingView?.Invoke(false);
        }

        /// <summary>
        /// The request blocks, so it runs inside a thread-pool task. After the await, completion
        /// receives the form, or null if the request or tagging threw.
        /// </summary>
        public async void GetActionForm(string templateId,Action<ActionCreateResponse> completion)
        {
             ActionCreateResponse actionsCreateResponse = null;
            await Task.Factory.StartNew(() => {
                actionsCreateResponse = CallActionGetFormAPI(templateId);
            });
            completion(actionsCreateResponse);
        }

        /// <summary>
        /// Same flow as GetActionForm, but it targets the finding-detail endpoint and yields a
        /// FindingCreateResponse.
        /// </summary>
        public async void GetFindingForm(string templateId, Action<FindingCreateResponse> completion)
        {
            FindingCreateResponse findingCreateResponse = null;
            await Task.Factory.StartNew(() => {
                findingCreateResponse = CallFindingsGetFormAPI(templateId);
            });
            completion(findingCreateResponse);
        }
        /// <summary>
        /// Builds the URL by formatting AppAPI.ActionGetForm with the template id and user name,
        /// then appending it to the base URL. The response is returned without being stored.
        /// </summary>
        ActionCreateResponse CallActionGetFormAPI(string templateId)
        {
            try
            {
                // The access token, license id and platform headers are rebuilt from
                // SharedAppManager on each call, so a refreshed token is picked up on the next
                // request.
                var requestHeaders = new Dictionary<string, string>()
                {
                   { "Authorization", SharedAppManager.Instance.AccessToken },
                   { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId},
                   { "Platform", "Mobile"}
                };
                var response = RequestHelper.GetResponse<ActionCreateResponse>(new RequestParams() { Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.ActionGetForm,templateId,SharedAppManager.Instance.UserName), AdditionalHeaders = requestHeaders,Method=eHttpMethod.GET,ContentType=eContentType.JSON});
                // Appending the template id gives each template its own key; for example, template
                // "42" is keyed as the action-forms tag followed by "42". If the response is null,
                // this assignment throws and the catch returns null.
                response.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.ActionForms) + templateId;
                return response;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Mirrors CallActionGetFormAPI, using FindingDetailUrl and the FindingForms key.
        /// </summary>
        FindingCreateResponse CallFindingsGetFormAPI(string templateId)
        {
            try
            {
                var requestHeaders = new Dictionary<string, string>()
                {
                   { "Authorization", SharedAppManager.Instance.AccessToken },
                   { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId},
                   { "Platform", "Mobile"}
                };
                var response = RequestHelper.GetResponse<FindingCreateResponse>(new RequestParams() { Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.FindingDetailUrl, templateId, SharedAppManager.Instance.UserName), AdditionalHeaders = requestHeaders, Method = eHttpMethod.GET, ContentType = eContentType.JSON });
                response.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.FindingForms) + templateId;
                return response;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Replaces listMenu with a new list holding three freshly constructed HomeMenuAPI entries,
        /// so repeated calls never accumulate items.
        /// </summary>
        void GetMenuItemsAsync(HomeMenuModel MenuResponse)
        {
            listMenu = new List<HomeMenuAPI>();

            for (int i = 0; i < 3; i++)
            {
                var menuModel = new HomeMenuAPI();

                listMenu.Add(menuModel);
            }
        }

        /// <summary>
        /// Makes sure an action SavedFilter record exists before any network work, so screens
        /// reading it later find a record even offline. When online, it fetches header cards and
        /// the filter list in parallel and waits for both.
        /// </summary>
        public async void GetActionServices(Action<bool> completion)
        {
            var SaveFilters = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.ActionFilterTag));
            // Only the first run creates the record; later runs find it and leave it untouched.
            if (SaveFilters == null)
            {
                SaveFilters = new SavedFilter();
                SaveFilters.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.ActionFilterTag);
                RealmManager.Add(SaveFilters);
            }
            HeaderCardResponse actionHeaderCardResponse = null;

           
            // The offline branch only loads the cached header cards into a local variable; nothing
            // is written back.
            if (CrossConnectivity.Current.IsConnected == false)
            {
                 actionHeaderCardResponse = RealmManager.GetObject<HeaderCardResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.ActionHeaderCardTag));
            }
            else
            {
                // The two tasks are independent. The filter task stores its own result, while the
                // header-card result is handed back through the captured local.
                var allTasks = new List<Task>();
                allTasks.Add(Task.Run(async () => { 
                    actionHeaderCardResponse = await GetActionHeaderCards();
                }));
                allTasks.Add(Task.Run(async () => { 
                    await GetActionFilterApi();
                }));
                // The local is read only after WhenAll, so the assignment made inside the first
                // task has completed.
                await Task.WhenAll(allTasks);
                // A failed request yields null and skips the add, leaving the previously cached
                // cards in place.
                if (actionHeaderCardResponse != null)
                {
                    RealmManager.Add(actionHeaderCardResponse);
                }
                
                
                
            }
            // Reports true on every path that does not throw, whether online or offline and
            // whether or not the fetch succeeded.
            completion(true);
        }


        /// <summary>
        /// Refreshes only the action header cards, without the filter list or the SavedFilter
        /// setup.
        /// </summary>
        public async void GetActionHeaderCards(Action<bool> completion)
        {
            HeaderCardResponse actionHeaderCardResponse = null;

            if (CrossConnectivity.Current.IsConnected == false)
            {
                actionHeaderCardResponse = RealmManager.GetObject<HeaderCardResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.ActionHeaderCardTag));
            }
            else
            {
                var allTasks = new List<Task>();
                allTasks.Add(Task.Run(async () => {
                    actionHeaderCardResponse = await GetActionHeaderCards();
                }));

                await Task.WhenAll(allTasks);
                if (actionHeaderCardResponse != null)
                {
                    RealmManager.Add(actionHeaderCardResponse);
                }
            }
            completion(true);
        }

        /// <summary>
        /// Wraps the blocking call in a task so that callers can await it.
        /// </summary>
        async Task<HeaderCardResponse> GetActionHeaderCards()
        {
            HeaderCardResponse headerCardResponse = null;
            await Task.Factory.StartNew(() =>
            {
                headerCardResponse = CallActionHeaderCardsAPI();
            });
            return headerCardResponse;
        }

        /// <summary>
        /// Sends a POST with an empty form body. The first URL placeholder is filled with "0" and
        /// the second with the user name.
        /// </summary>
        HeaderCardResponse CallActionHeaderCardsAPI()
        {
            try
            {
                var requestHeaders = new Dictionary<string, string>()
                {
                   { "Authorization", SharedAppManager.Instance.AccessToken },
                   { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId},
                   { "Platform", "Mobile"}
                };


                var postData = new Dictionary<string, string>();

                var response = RequestHelper.GetResponse<HeaderCardResponse>(new RequestParams() { Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.ActionHeaderCards,"0",SharedAppManager.Instance.UserName), AdditionalHeaders = requestHeaders, Method = eHttpMethod.POST, PostData = postData, ContentType = eContentType.JSON });
                // Uses a fixed key with no suffix, so each successful fetch is stored under the
                // same key that cardList and the offline branches read.
                response.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.ActionHeaderCardTag);
                return response;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Checks connectivity again on its own, because it can also be awaited apart from
        /// GetActionServices. When offline, the cached list is loaded into a local only.
        /// </summary>
        async Task GetActionFilterApi()
        {
            FilterListResponse actionFilterlistResponse = null;
            if (CrossConnectivity.Current.IsConnected == false)
            {
                 actionFilterlistResponse = RealmManager.GetObject<FilterListResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.ActionFilterTag));
            }
            else
            {
                await Task.Factory.StartNew(() => {
                    actionFilterlistResponse = CallActionFilterApi();
                });
                if (actionFilterlistResponse != null)
                {
                    // The filter list is stored before the SavedFilter check, so both share the
                    // ActionFilterTag key but are stored as different object types.
                    RealmManager.Add(actionFilterlistResponse);
                    // Repeats the creation guard from GetActionServices, so a filter list fetched
                    // on its own still gets a SavedFilter companion.
                    var SaveFilters = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.ActionFilterTag));
                    if (SaveFilters == null)
                    {
                        SaveFilters = new SavedFilter();
                        SaveFilters.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.ActionFilterTag);
                        RealmManager.Add(SaveFilters);
                    }
                }
                
            
            
            }
        }

        /// <summary>
        /// Same sequence as GetActionServices, but every key and endpoint is the NORLANIA finding
        /// variant.
        /// </summary>
        public async void GetNORLANIAFindingServices(Action<bool> completion)
        {
            var SaveFilters = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.NORLANIAFindingFilterTag));
            if (SaveFilters == null)
            {
                SaveFilters = new SavedFilter();
                SaveFilters.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.NORLANIAFindingFilterTag);
                RealmManager.Add(SaveFilters);
            }
            HeaderCardResponse actionHeaderCardResponse = null;
            if (CrossConnectivity.Current.IsConnected == false)
            {
                 actionHeaderCardResponse = RealmManager.GetObject<HeaderCardResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.NORLANIAFindingsHeaderCardTag));
            }
            else
            {
                var allTasks = new List<Task>();
                allTasks.Add(Task.Run(async () => { 
                    actionHeaderCardResponse = await GetNORLANIAFindingHeaderCards();
                }));
                allTasks.Add(Task.Run(async () => { 
                  await  GetNORLANIAFindingFilterApi();
                }));
                await Task.WhenAll(allTasks);
                if (actionHeaderCardResponse != null)
                {
                    RealmManager.Add(actionHeaderCardResponse);
                }
            
            }
            completion(true);
        }


        /// <summary>
        /// Tests connectivity with the opposite condition from GetActionHeaderCards but has the
        /// same effect: it fetches and stores when online, and reads the cache when offline.
        /// </summary>
        public async void GetNORLANIAFindingHeaderCards(Action<bool> completion)
        {
            HeaderCardResponse actionHeaderCardResponse = null;

            if (CrossConnectivity.Current.IsConnected == true)
            {
                var allTasks = new List<Task>();
                allTasks.Add(Task.Run(async () => {
                    actionHeaderCardResponse = await GetNORLANIAFindingHeaderCards();
                }));

                await Task.WhenAll(allTasks);
                if (actionHeaderCardResponse != null)
                {
                    RealmManager.Add(actionHeaderCardResponse);
                }

            }
            else
            {
                actionHeaderCardResponse = RealmManager.GetObject<HeaderCardResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.NORLANIAFindingsHeaderCardTag));
            }
            completion(true);
        }



        /// <summary>
        /// Awaitable wrapper around the blocking NORLANIA header-card request.
        /// </summary>
        async Task<HeaderCardResponse> GetNORLANIAFindingHeaderCards()
        {
            HeaderCardResponse headerCardResponse = null;
            await Task.Factory.StartNew(() =>
            {
                headerCardResponse = CallNORLANIAFindingHeaderCardsAPI();
            });
            return headerCardResponse;
        }


        /// <summary>
        /// Same request shape as the action header cards, a POST with an empty body and "0" as the
        /// first URL argument, sent to the NORLANIA endpoint.
        /// </summary>
        HeaderCardResponse CallNORLANIAFindingHeaderCardsAPI()
        {
            try
            {
                var requestHeaders = new Dictionary<string, string>()
                {
                   { "Authorization", SharedAppManager.Instance.AccessToken },
                   { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId},
                   { "Platform", "Mobile"}
                };


                var postData = new Dictionary<string, string>();

                var response = RequestHelper.GetResponse<HeaderCardResponse>(new RequestParams() { Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.NORLANIAFindingHeaderCards, "0", SharedAppManager.Instance.UserName), AdditionalHeaders = requestHeaders, Method = eHttpMethod.POST, PostData = postData, ContentType = eContentType.JSON });
                response.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.NORLANIAFindingsHeaderCardTag);
                return response;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Fetches and stores the NORLANIA filter list, then ensures a matching SavedFilter exists
        /// under NORLANIAFindingFilterTag.
        /// </summary>
        async Task GetNORLANIAFindingFilterApi()
        {

            FilterListResponse actionFilterlistResponse = null;
            if (CrossConnectivity.Current.IsConnected == false)
            {
                 actionFilterlistResponse = RealmManager.GetObject<FilterListResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.NORLANIAFindingFilterTag));
            }
            else
            {
                await Task.Factory.StartNew(() => {
                    actionFilterlistResponse = CallNORLANIAFindingsFilterApi();
                });
                if (actionFilterlistResponse != null)
                {
                    RealmManager.Add(actionFilterlistResponse);
                    var SaveFilters = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.NORLANIAFindingFilterTag));
                    if (SaveFilters == null)
                    {
                        SaveFilters = new SavedFilter();
                        SaveFilters.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.NORLANIAFindingFilterTag);
                        RealmManager.Add(SaveFilters);
                    }
                }

            }

        }


        /// <summary>
        /// Merges server filter fields into the stored action SavedFilter. A field is added to
        /// Filter when it has at least one applied filter and no entry with the same alias is
        /// already present. Each field whose sorting is not "None" clears Sort before adding
        /// itself, so only the last such field remains. For example, fields sorted "Asc", "None"
        /// and "Desc" leave only the "Desc" field in Sort.
        /// </summary>
        SavedFilter SaveActionFilter(FilterListResponse actionFilterlistResponse)
        {
            SavedFilter savedFilter = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.ActionFilterTag));
            foreach (var field in actionFilterlistResponse.fields)
            {
                // Each field is guarded separately, so an exception such as a null appliedFilter
                // skips that field's filter step while the sort step and later fields still run.
                try
                {
                    if (field.filter != null && field.filter.appliedFilter.Count > 0)
                    {
                        // Copying to a List allows Find; the alias comparison is what stops the
                        // same field from being added twice across repeated merges.
                        var itemIsAvailable = savedFilter.Filter.ToList().Find(x => x.alias == field.alias);
                        if (itemIsAvailable == null)
                        {
                            savedFilter.Filter.Add(field);
                        }
                    }
                }
                catch (Exception)
                {
                }

                // Kept in its own try block so that a failure in the filter step does not prevent
                // the sort step for the same field.
                try
                {
                    if (field.sorting != "None")
                    {
                        savedFilter.Sort.Clear();
                        savedFilter.Sort.Add(field);

                    }
                }
                catch (Exception)
                {
                }
            }

            return savedFilter;

        }

        /// <summary>
        /// A GET request whose URL is formatted with only the user name. Its result is keyed under
        /// ActionFilterTag, the same key the SavedFilter record uses.
        /// </summary>
        FilterListResponse CallActionFilterApi()
        {
            try
            {
                var requestHeaders = new Dictionary<string, string>()
                {
                   { "Authorization", SharedAppManager.Instance.AccessToken },
                   { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId},
                   { "Platform", "Mobile"}
                };



                var response = RequestHelper.GetResponse<FilterListResponse>(new RequestParams() { Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.ActionFilter,SharedAppManager.Instance.UserName), AdditionalHeaders = requestHeaders, Method = eHttpMethod.GET, ContentType = eContentType.JSON });
                response.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.ActionFilterTag);
                return response;
            }
            catch (Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// Ensures the finding SavedFilter exists and, when online, starts four fetches. Only the
        /// header-card task is awaited. The filter, causes and action sub-type fetches each start
        /// after a 100 ms sleep on their own task, and they can finish after completion has run.
        /// </summary>
        public async void GetFindingsServices(Action<bool> completion)
        {
            var SaveFilters = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.FindingFilterTag));
            if (SaveFilters == null)
            {
                SaveFilters = new SavedFilter();
                SaveFilters.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.FindingFilterTag);
                RealmManager.Add(SaveFilters);
            }
            HeaderCardResponse findingHeaderCardResponse = null;

            // This path has no offline branch, so while disconnected the response stays null and
            // nothing is read from or written to the store.
            if (CrossConnectivity.Current.IsConnected == true)
            {
                var allTasks = new List<Task>();
                allTasks.Add(Task.Run(async () => {
                    findingHeaderCardResponse = await GetFindingHeaderCards();
                }));

                // Thread.Sleep blocks the pool thread for 100 ms before the filter request begins.
                Task.Run(async () => {
                    int milliseconds = 100;
                    Thread.Sleep(milliseconds);
                    await GetFindingFilterApi();
                });
                Task.Run(async () => {
                    int milliseconds = 100;
                    Thread.Sleep(milliseconds);
                    await GetCausesAPI();
                });
                Task.Run(async () => {
                    int milliseconds = 100;
                    Thread.Sleep(milliseconds);
                    await GetActionSubTypeAPI();
                });
                // Waits only for the list holding the header-card task.
                await Task.WhenAll(allTasks);
            }
            // Checked outside the connectivity branch; when offline it is always null, so nothing
            // is stored.
            if (findingHeaderCardResponse != null)
            {
                RealmManager.Add(findingHeaderCardResponse);
            }

            completion(true);
        }

        /// <summary>
        /// Refreshes only the finding header cards. When offline it reads the cached copy into a
        /// local that is not otherwise used.
        /// </summary>
        public async void GetFindingsHeaderCards(Action<bool> completion)
        {
            HeaderCardResponse findingHeaderCardResponse = null;

            if (CrossConnectivity.Current.IsConnected == true)
            {
                var allTasks = new List<Task>();
                allTasks.Add(Task.Run(async () => {
                    findingHeaderCardResponse = await GetFindingHeaderCards();
                }));
                await Task.WhenAll(allTasks);
                if (findingHeaderCardResponse != null)
                {
                    RealmManager.Add(findingHeaderCardResponse);
                }
            }
            else
            {
                findingHeaderCardResponse = RealmManager.GetObject<HeaderCardResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.FindingsHeaderCardTag));
            }
            completion(true);
        }

        /// <summary>
        /// Awaitable wrapper around the blocking finding header-card request.
        /// </summary>
        async Task<HeaderCardResponse> GetFindingHeaderCards()
        {
            HeaderCardResponse headerCardResponse = null;
            await Task.Factory.StartNew(() =>
            {
                headerCardResponse = CallFindingHeaderCardsAPI();
            });
            return headerCardResponse;
        }

        /// <summary>
        /// A GET request for the NORLANIA filter list, formatted with the user name and keyed under
        /// NORLANIAFindingFilterTag.
        /// </summary>
        FilterListResponse CallNORLANIAFindingsFilterApi()
        {
            try
            {
                var requestHeaders = new Dictionary<string, string>()
                {
                   { "Authorization", SharedAppManager.Instance.AccessToken },
                   { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId},
                   { "Platform", "Mobile"}
                };



                var response = RequestHelper.GetResponse<FilterListResponse>(new RequestParams() { Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.NORLANIAFindingFilter, SharedAppManager.Instance.UserName), AdditionalHeaders = requestHeaders, Method = eHttpMethod.GET, ContentType = eContentType.JSON });
                response.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.NORLANIAFindingFilterTag);
                return response;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// A POST with an empty body to the finding header-card endpoint, with "0" and the user
        /// name as the URL arguments.
        /// </summary>
        HeaderCardResponse CallFindingHeaderCardsAPI()
        {
            try
            {
                var requestHeaders = new Dictionary<string, string>()
                {
                   { "Authorization", SharedAppManager.Instance.AccessToken },
                   { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId},
                   { "Platform", "Mobile"}
                };


                var postData = new Dictionary<string, string>();

                var response = RequestHelper.GetResponse<HeaderCardResponse>(new RequestParams() { Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.FindingHeaderCards, "0", SharedAppManager.Instance.UserName), AdditionalHeaders = requestHeaders, Method = eHttpMethod.POST, PostData = postData, ContentType = eContentType.JSON });
                // This key matches the one GetHeaderCardTag returns for FindingsOverview, so
                // cardList reads what this call stores.
                response.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.FindingsHeaderCardTag);
                return response;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same shape as GetActionFilterApi, with the finding filter endpoint and FindingFilterTag.
        /// </summary>
        async Task GetFindingFilterApi()
        {
            FilterListResponse findingFilterlistResponse = null;
            if (CrossConnectivity.Current.IsConnected == false)
            {
                 findingFilterlistResponse = RealmManager.GetObject<FilterListResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.FindingFilterTag));
            }
            else
            {
                await Task.Factory.StartNew(() => {
                    findingFilterlistResponse = CallFindingFilterApi();
                });
                if (findingFilterlistResponse != null)
                {
                    RealmManager.Add(findingFilterlistResponse);
                    var SaveFilters = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.FindingFilterTag));
                    if (SaveFilters == null)
                    {
                        SaveFilters = new SavedFilter();
                        SaveFilters.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.FindingFilterTag);
                        RealmManager.Add(SaveFilters);
                    }
                }


            }
        }
        /// <summary>
        /// When online, it fetches the causes tree and stores any non-null result. When offline, it
        /// loads the cached copy into a local only.
        /// </summary>
        async Task GetCausesAPI()
        {
            CausesModel causesModel = null;
            if (CrossConnectivity.Current.IsConnected == false)
            {
                causesModel = RealmManager.GetObject<CausesModel>(SharedAppManager.Instance.GetDatabaseTag(Constants.CausesTag));
            }
            else
            {
                await Task.Factory.StartNew(() =>
                {
                    causesModel = CallCausesAPI();
                });
                if (causesModel != null)
                {
                    RealmManager.Add(causesModel);
                }
            }
        }

        /// <summary>
        /// Only acts when connected. A failed or offline call leaves the stored sub-types
        /// unchanged.
        /// </summary>
        async Task GetActionSubTypeAPI()
        {
            ActionSubTypeResponse actionSubTypeResponse = null;
            if (CrossConnectivity.Current.IsConnected == true)
            {
                await Task.Factory.StartNew(() =>
                {
                    actionSubTypeResponse = CallActionSubTypeAPI();
                });
                if (actionSubTypeResponse != null)
                {
                    RealmManager.Add(actionSubTypeResponse);
                }
            }
        }

        /// <summary>
        /// Same merge rules as SaveActionFilter, applied to the finding SavedFilter: a field is
        /// added only when it has applied filters and its alias is new, and Sort keeps only the
        /// last field whose sorting is not "None".
        /// </summary>
        SavedFilter SaveFindingFilter(FilterListResponse findingFilterlistResponse)
        {
            SavedFilter savedFilter = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.FindingFilterTag));
            foreach (var field in findingFilterlistResponse.fields)
            {
                try
                {
                    if (field.filter != null && field.filter.appliedFilter.Count > 0)
                    {
                        var itemIsAvailable = savedFilter.Filter.ToList().Find(x => x.alias == field.alias);
                        if (itemIsAvailable == null)
                        {
                            savedFilter.Filter.Add(field);
                        }
                    }
                }
                catch (Exception)
                {
                }

                try
                {
                    if (field.sorting != "None")
                    {
                        savedFilter.Sort.Clear();
                        savedFilter.Sort.Add(field);

                    }
                }
                catch (Exception)
                {}
            }

            return savedFilter;
        }
        /// <summary>
        /// A GET request for the finding filter list, formatted with the user name and keyed under
        /// FindingFilterTag.
        /// </summary>
        FilterListResponse CallFindingFilterApi()
        {
            try
            {
                var requestHeaders = new Dictionary<string, string>()
                {
                   { "Authorization", SharedAppManager.Instance.AccessToken },
                   { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId},
                   { "Platform", "Mobile"}
                };



                var response = RequestHelper.GetResponse<FilterListResponse>(new RequestParams() { Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.FindingFilter,SharedAppManager.Instance.UserName), AdditionalHeaders = requestHeaders, Method = eHttpMethod.GET, ContentType = eContentType.JSON });
                response.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.FindingFilterTag);
                return response;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// A GET request for the causes tree. The result is keyed under CausesTag, which
        /// GetCausesAPI both writes to and reads from.
        /// </summary>
        CausesModel CallCausesAPI()
        {
            try
            {
                var requestHeaders = new Dictionary<string, string>()
                {
                   { "Authorization", SharedAppManager.Instance.AccessToken },
                   { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId},
                   { "Platform", "Mobile"}
                };



                var response = RequestHelper.GetResponse<CausesModel>(new RequestParams() { Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.CausesTreeAPI,SharedAppManager.Instance.UserName), AdditionalHeaders = requestHeaders, Method = eHttpMethod.GET, ContentType = eContentType.JSON });
                response.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.CausesTag);
                return response;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// A GET request for action sub-types. The result is keyed under ActionSubTypeTag, and the
        /// catch returns null on any failure, including a null response.
        /// </summary>
        ActionSubTypeResponse CallActionSubTypeAPI()
        {
            try
            {
                var requestHeaders = new Dictionary<string, string>()
                {
                   { "Authorization", SharedAppManager.Instance.AccessToken },
                   { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId},
                   { "Platform", "Mobile"}
                };



                var response = RequestHelper.GetResponse<ActionSubTypeResponse>(new RequestParams() { Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.GetActionSubTypeAPI,SharedAppManager.Instance.UserName), AdditionalHeaders = requestHeaders, Method = eHttpMethod.GET, ContentType = eContentType.JSON });
                response.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.ActionSubTypeTag);
                return response;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

}
