/*
 * Loads and caches the data behind the home screen: the mobile menu, the audit and task counts,
 * home updates, categories, the tree, audit filters and config settings. Each Call method makes
 * one blocking authenticated GET or POST through RequestHelper and stamps the result with a Tag,
 * which is the key RealmManager later uses to read it back. Most of them turn any failure into
 * null. The private Get wrappers run those calls on a background task. The public entry points
 * either store the results through RealmManager or, when the device is offline, read the same tags
 * back from Realm. Results pass between methods through instance fields, so the menu builder uses
 * whatever audit and task counts the last count call left behind. Most entry points are async
 * void, so callers learn that work is done only through their completion delegates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AlteRix.Models;
using AlteRix.Models.Home;
using AlteRix.Services;
using Plugin.Connectivity;
using Realms;
using RestSharp;

namespace AlteRix
{
    public class HomeViewModel
    {
        /// <summary>
        /// Last audit count response, from the network or Realm. GetAuditAndTaskCount and
        /// RefreshRecordCount set it, and GetMenuAPI(Action) and AuditAndTaskCount read it later,
        /// which is why it is a field rather than a local.
        /// </summary>
        AuditListResponse AuditResponse = null;
        /// <summary>
        /// Last task count response. It is shared across calls in the same way as AuditResponse,
        /// and its RecordCount feeds the Mobile:Task menu badge.
        /// </summary>
        TaskListReponseModel TaskResponse = null;
        /// <summary>
        /// Combined count response. Only the offline path of RefreshRecordCount assigns it, from
        /// the tag built by GetHomeCountTag.
        /// </summary>
        AuditTaskCountResponse CountResponse = null;
        /// <summary>
        /// Menu tree from the last menu fetch or cache read. GetCompanyLocation reads it, and it is
        /// what gets stored under the home menu tag.
        /// </summary>
        public HomeMenuModel MenuResponse = null;

        public List<HomeMenuAPI> TopBarMenuItems { get; set; }
        public List<HomeMenuAPI> CarouselItems { get; set; }
        public List<HomeMenuAPI> MenuItems { get; set; }
        public List<HomeMenuAPI> MoreItems { get; set; }

        public string WelcomeText
        {
            // Indexes the first entry of CurrentLoggedInUserDetails, so this getter needs at least
            // one logged-in user detail loaded. If the list is empty, the index throws.
            get { return $"{StringExtensionClass.Localised(DisplayStrings.Home.WelcomeBack)}, {SharedAppManager.Instance.CurrentLoggedInUserDetails[0].FirstName}"; }
        }
        /// <summary>
        /// Each read of this property constructs a new view model, which runs the constructor's
        /// defaults. Two reads never share state.
        /// </summary>
        public static HomeViewModel CreateInstance
        {
            get
            {
                var viewModel = new HomeViewModel();
                return viewModel;
            }
        }

        #region V3
        /// <summary>
        /// Result of the V3 menu request, or the cached copy when offline. It may stay null if
        /// nothing was cached under the home menu tag.
        /// </summary>
        public HomeModel homeModel;

        /// <summary>
        /// The completion receives null on success, including the offline case where the cache read
        /// may itself have found nothing. Otherwise it receives a list of error messages. The
        /// method is async void, so the completion is the only signal that it has finished.
        /// </summary>
        public async void GetHomeMenu(Action<List<string>> completion)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                homeModel = RealmManager.GetObject<HomeModel>(SharedAppManager.Instance.GetDatabaseTag(Constants.HomeMenuTag));
            }
            else
            {
                // The request is blocking, so it runs on a pool thread. Awaiting it keeps the
                // caller's thread free while the request is in flight.
                await System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    homeModel = CallHomeMenuAPI();
                });

                // CallHomeMenuAPI returns null for any exception, so one localised connection
                // error covers both network failures and an empty or unparseable response.
                if (homeModel == null)
                {
                    completion(new List<string> { StringExtensionClass.Localised(DisplayStrings.Common.ServerConnectionError) });
                    return;
                }

                // A response can arrive yet carry server errors. Their messages are passed on
                // unchanged and the model is not cached, so a later offline read still finds the
                // previous good menu.
                if (homeModel.Errors.Count > 0)
                {
                    completion(homeModel.Errors.Select(item => item.Message).ToList());
                    return;
                }

                RealmManager.Add(homeModel);
            }

            completion(null);
        }

        public HomeModel CallHomeMenuAPI()
        {
            // Resets the session expiry to the app default on every menu call. Any value that
            // GetConfigSettingsAsync applied earlier is dropped here.
            sessionExpireTime = AppSettings.DefaultSessionExpiryTimeMinutes;

            try
            {
                var additionalHeaders = new Dictionary<string, string>()
                {
                    { "Authorization", SharedAppManager.Instance.AccessToken },
                    { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId }
                };

                HomeModel response = RequestHelper.GetResponse<HomeModel>(new RequestParams
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + $"Menu/GetMobileMenu?userName={SharedAppManager.Instance.UserName}",
                    AdditionalHeaders = additionalHeaders,
                    Method = eHttpMethod.GET,
                    ContentType = eContentType.JSON
                });

                // Stamps the same tag that GetHomeMenu and GetMenuFromDB read, so the stored menu
                // can be found again.
                response.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.HomeMenuTag);
                return response;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads the cached V3 menu without touching the network. It returns null if nothing has
        /// been stored under the home menu tag yet.
        /// </summary>
        public static HomeModel GetMenuFromDB()
        {
            var MenuItems = RealmManager.GetObject<HomeModel>(SharedAppManager.Instance.GetDatabaseTag(Constants.HomeMenuTag));
            return MenuItems;
        }

        public long sessionExpireTime;

        public HomeViewModel()
        {
            // Seeds the session expiry with the app default. GetConfigSettingsAsync or
            // CallHomeMenuAPI may replace it later.
            sessionExpireTime = AppSettings.DefaultSessionExpiryTimeMinutes;
            TopBarMenuItems = GetDefaultTopBarMenuItems();
        }

        /// <summary>
        /// Offline it returns at once without doing anything. Online it refreshes categories, the
        /// tree and home updates in parallel, and each of them stores itself in Realm. Being async
        /// void with no callback, the caller cannot tell when it has finished.
        /// </summary>
        public async void GetRequiredAPIs()
        {
            if (!CrossConnectivity.Current.IsConnected) return;

            var allTasks = new List<Task>();
            allTasks.Add(Task.Run(async () =>
            {
                await GetCategoriesAPI();
            }));
            allTasks.Add(Task.Run(async () =>
            {
                await GetTreeAPI();
            }));
            allTasks.Add(Task.Run(async () =>
            {
                await GetHomeUpdates();
            }));
            await Task.WhenAll(allTasks);
        }

        public HomeUpdatesResponse GetHomeUpdatesResponse()
        {
            HomeUpdatesResponse response = RealmManager.GetObject<HomeUpdatesResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.HomeUpdatesTag));
            return response;
        }
        public string GetCompanyLocation()
        {
            return MenuResponse?.CompanyName ?? "";
        }

        /// <summary>
        /// Reads the cached menu and walks from its Items element to the child with the given key.
        /// It returns true when that child has two or more sub-elements. If the cache, Items or the
        /// key is missing, a null dereference throws and the catch returns false.
        /// </summary>
        public bool IsMoreThanOneOptionExist(string elementKey)
        {
            try
            {
                var MenuItems = RealmManager.GetObject<HomeMenuModel>(SharedAppManager.Instance.GetDatabaseTag(Constants.HomeMenuTag));
                var allFilters = new List<FilterOption>();

                var ItemField = MenuItems.MenuModel.Elements.ToList().Find(item => item.ElementKey == "Items");
                var SelectedField = (ItemField.Elements.ToList().Find(item => item.ElementKey == elementKey));
                return SelectedField.Elements.ToList().Count > 1 ? true : false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region V4
        /// <summary>
        /// Offline, the cached filters are only loaded into the local variable. Online, a
        /// successful response is stored, and a SavedFilter is created under the same unified tag
        /// the first time, so later filter reads always find one.
        /// </summary>
        private async Task GetUnifiedAuditFilterApi()
        {
            UnifiedAuditFilterResponse filterlistResponse = null;

            if (!CrossConnectivity.Current.IsConnected)
            {
                // Uses GetUnifiedDatabaseTag rather than GetDatabaseTag, so these filter records
                // live under a separate key space from the menu and count records.
                filterlistResponse = RealmManager.GetObject<UnifiedAuditFilterResponse>(SharedAppManager.Instance.GetUnifiedDatabaseTag(Constants.UnifiedAuditFilterTag.ToString()));
            }
            else
            {
                await System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    filterlistResponse = CallUnifiedAuditFilterApi();
                });

                if (filterlistResponse != null)
                {
                    RealmManager.Add(filterlistResponse);

                    SavedFilter SaveFilters = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetUnifiedDatabaseTag(Constants.UnifiedAuditFilterTag.ToString()));
                    if (SaveFilters == null)
                    {
                        SaveFilters = new SavedFilter();
                        SaveFilters.Tag = SharedAppManager.Instance.GetUnifiedDatabaseTag(Constants.UnifiedAuditFilterTag.ToString());
                        RealmManager.Add(SaveFilters);
                    }
                }
            }
        }

        UnifiedAuditFilterResponse CallUnifiedAuditFilterApi()
        {
            try
            {
                var additionalHeaders = new Dictionary<string, string>()
                {
                    { "Authorization", SharedAppManager.Instance.AccessToken },
                    { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId },
                    { "Platform", "Mobile" }
                };

                UnifiedAuditFilterResponse response = RequestHelper.GetResponse<UnifiedAuditFilterResponse>(new RequestParams
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.UnifiedAuditFilter, SharedAppManager.Instance.UserName),
                    AdditionalHeaders = additionalHeaders,
                    Method = eHttpMethod.GET,
                    ContentType = eContentType.JSON
                });

                response.Tag = SharedAppManager.Instance.GetUnifiedDatabaseTag(Constants.UnifiedAuditFilterTag.ToString());
                return response;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Runs the blocking audit count request on a pool thread. It returns null on failure and
        /// stores nothing; the callers decide whether to store or delete.
        /// </summary>
        private async Task<AuditListResponse> GetAuditCount()
        {
            AuditListResponse auditListResponse = null;
            await System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                auditListResponse = CallAuditCount();
            });
            return auditListResponse;
        }

        AuditListResponse CallAuditCount()
        {
            try
            {
                var additionalHeaders = new Dictionary<string, string>()
                {
                    { "Authorization", SharedAppManager.Instance.AccessToken },
                    { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId }
                };

                AuditListResponse response = RequestHelper.GetResponse<AuditListResponse>(new RequestParams
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.AuditCountUrl, SharedAppManager.Instance.UserName),
                    AdditionalHeaders = additionalHeaders,
                    Method = eHttpMethod.GET,
                    ContentType = eContentType.JSON
                });

                // Stamps the tag that the offline branches of GetAuditAndTaskCount and
                // RefreshRecordCount read back.
                response.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.AuditListCountTag);
                return response;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Wraps CallAuditTaskCountAPI in the same way as GetAuditCount. The result carries the tag
        /// from GetHomeCountTag.
        /// </summary>
        private async Task<AuditTaskCountResponse> GetAuditTaskCount()
        {
            AuditTaskCountResponse auditTaskResponse = null;
            await System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                auditTaskResponse = CallAuditTaskCountAPI();
            });
            return auditTaskResponse;
        }

        AuditTaskCountResponse CallAuditTaskCountAPI()
        {
            try
            {
                var additionalHeaders = new Dictionary<string, string>()
                {
                    { "Authorization", SharedAppManager.Instance.AccessToken },
                    { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId }
                };

                AuditTaskCountResponse response = RequestHelper.GetResponse<AuditTaskCountResponse>(new RequestParams
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.HomePageCountUrl, SharedAppManager.Instance.UserName),
                    AdditionalHeaders = additionalHeaders,
                    Method = eHttpMethod.GET,
                    ContentType = eContentType.JSON
                });

                response.Tag = GetHomeCountTag();
                return response;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Fetches the task count on a pool thread, returning null on failure. GetAuditAndTaskCount
        /// and RefreshRecordCount start it about 100 ms after the audit count request.
        /// </summary>
        private async Task<TaskListReponseModel> GetTaskCount()
        {
            TaskListReponseModel taskListReponseModel = null;
            await System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                taskListReponseModel = CallTaskCount();
            });
            return taskListReponseModel;
        }

        TaskListReponseModel CallTaskCount()
        {
            try
            {
                var additionalHeaders = new Dictionary<string, string>()
                {
                    { "Authorization", SharedAppManager.Instance.AccessToken },
                    { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId }
                };

                TaskListReponseModel response = RequestHelper.GetResponse<TaskListReponseModel>(new RequestParams
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.TaskCount, SharedAppManager.Instance.UserName),
                    AdditionalHeaders = additionalHeaders,
                    Method = eHttpMethod.GET,
                    ContentType = eContentType.JSON
                });

                response.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.TaskListCountTag);
                return response;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// This overload returns the menu without storing it. The Action overload below awaits it
        /// and then saves the result or deletes the cache.
        /// </summary>
        public async Task<HomeMenuModel> GetMenuAPI()
        {
            HomeMenuModel homeMenuModel = null;
            await System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                homeMenuModel = CallMenuAPI();
            });
            return homeMenuModel;
        }

        HomeMenuModel CallMenuAPI()
        {
            try
            {
                var additionalHeaders = new Dictionary<string, string>()
                {
                    { "Authorization", SharedAppManager.Instance.AccessToken },
                    { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId }
                };

                HomeMenuModel response = RequestHelper.GetResponse<HomeMenuModel>(new RequestParams
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.MobileMenu, SharedAppManager.Instance.UserName),
                    AdditionalHeaders = additionalHeaders,
                    Method = eHttpMethod.GET,
                    ContentType = eContentType.JSON
                });

                // The tag comes from GetHomeMenuTag, which builds the same key as
                // Constants.HomeMenuTag. The V4 menu model is therefore stored under the same tag
                // that GetHomeMenu uses for the V3 HomeModel.
                response.Tag = GetHomeMenuTag();
                return response;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike the other Call methods, this one does not return null on failure. Exceptions
        /// propagate out through GetConfigSettingsAsync to its awaiter. No Tag is set because the
        /// result is never stored.
        /// </summary>
        ConfigResponseModel CallConfigSettingsAPI()
        {
            try
            {
                var additionalHeaders = new Dictionary<string, string>()
                {
                    { "Authorization", SharedAppManager.Instance.AccessToken },
                    { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId }
                };

                ConfigResponseModel response = RequestHelper.GetResponse<ConfigResponseModel>(new RequestParams
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format("config"),
                    AdditionalHeaders = additionalHeaders,
                    Method = eHttpMethod.GET,
                    ContentType = eContentType.JSON
                });

                return response;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Rebuilds CarouselItems, MenuItems and MoreItems as new lists on every call, so repeated
        /// refreshes never duplicate entries. Nothing happens unless the menu's root DisplayName is
        /// exactly Mobile Menu. The method awaits nothing, so it finishes synchronously before
        /// returning its task.
        /// </summary>
        private async Task GetMenuItemsAsync(HomeMenuModel MenuResponse, int auditCount, int taskCount)
        {
            // The null checks guard against a menu that was never fetched or cached. In that case
            // the old lists are kept unchanged.
            if (MenuResponse != null && MenuResponse?.MenuModel != null && MenuResponse.MenuModel.DisplayName == "Mobile Menu")
            {
                CarouselItems = new List<HomeMenuAPI>();
                MenuItems = new List<HomeMenuAPI>();
                MoreItems = new List<HomeMenuAPI>();
                foreach (var menuItem in MenuResponse.MenuModel.Elements)
                {
                    // TopBarMenuItems is replaced only when the server sends a Top Bar element.
                    // Without one, the constructor's list stays as it was.
                    if (menuItem.DisplayName == "Top Bar")
                    {
                        TopBarMenuItems.Clear();
                        foreach (var Item in menuItem.Elements)
                        {
                            TopBarMenuItems.Add(Item);
                        }
                    }
                    // This is a separate if rather than else-if, but the display names differ, so
                    // each element still matches at most one branch.
                    if (menuItem.DisplayName == "TopMenuItems")
                    {
                        foreach (var Item in menuItem.Elements)
                        {
                            MoreItems.Add(Item);
                        }
                    }
                    else if (menuItem.DisplayName == "Items")
                    {
                        foreach (var homeMenuAPI in menuItem.Elements)
                        {
                            // The element comes from a Realm object read back by tag, so changing
                            // its Count has to happen inside RealmManager.Update. Casting to short
                            // in an unchecked context wraps large counts; for example, 40000
                            // becomes -25536.
                            if (homeMenuAPI.ElementKey == "Mobile:Auditing")
                            {
                                RealmManager.Update(() =>
                                {
                                    homeMenuAPI.Count = (short)auditCount;
                                });
                            }
                            if (homeMenuAPI.ElementKey == "Mobile:Task")
                            {
                                RealmManager.Update(() =>
                                {
                                    homeMenuAPI.Count = (short)taskCount;
                                });
                            }

                            // Supplier_Audit shows the same audit count as Mobile:Auditing, since
                            // both take auditCount.
                            if (homeMenuAPI.ElementKey == "Supplier_Audit")
                            {
                                RealmManager.Update(() =>
                                {
                                    homeMenuAPI.Count = (short)auditCount;
                                });
                            }

                            MenuItems.Add(homeMenuAPI);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds only MoreItems from the TopMenuItems element and leaves the other lists alone.
        /// A null MenuResponse or MenuModel throws here, because unlike GetMenuItemsAsync this
        /// method has no guard.
        /// </summary>
        public void UpdateMoreItem(HomeMenuModel MenuResponse)
        {
            if (MoreItems != null)
            {
                MoreItems.Clear();
            }
            else
            {
                MoreItems = new List<HomeMenuAPI>();
            }

            foreach (var menuItem in MenuResponse.MenuModel.Elements)
            {
                if (menuItem.DisplayName == "TopMenuItems")
                {
                    foreach (var Item in menuItem.Elements)
                    {
                        MoreItems.Add(Item);
                    }
                }
            }
        }

        public async Task<byte[]> LoadImage(string imageUrl)
        {
            // A new HttpClient is created for each image, so the tracking headers added below
            // apply only to this request.
            var httpClient = new System.Net.Http.HttpClient();
            if (AppSettings.TrackingHeaders != null && AppSettings.TrackingHeaders.Count() > 0)
            {
                foreach (var header in AppSettings.TrackingHeaders)
                    httpClient.DefaultRequestHeaders.Add(header.Key, header.Value);
            }

            // GetByteArrayAsync throws HttpRequestException on a non-success status. That
            // exception reaches the awaiting caller, since nothing here catches it.
            Task<byte[]> contentsTask = httpClient.GetByteArrayAsync(imageUrl);

            // await! control returns to the caller and the task continues to run on another thread
            var contents = await contentsTask;

            return contents;
        }

        public List<HomeMenuAPI> GetDefaultTopBarMenuItems()
        {
            var captureItem = new HomeMenuAPI();
            captureItem.DisplayName = "Capture";
            captureItem.ElementKey = "Mobile:Capture";
            captureItem.IconId = "0001";

            var calendarItem = new HomeMenuAPI();
            calendarItem.DisplayName = "Calendar";
            calendarItem.ElementKey = "Mobile:Calendar";
            calendarItem.IconId = "0002";

            var downloadsItem = new HomeMenuAPI();
            downloadsItem.DisplayName = "Downloads";
            downloadsItem.ElementKey = "Mobile:Downloads";
            downloadsItem.IconId = "0003";

            var topBarItems = new List<HomeMenuAPI>();
            return topBarItems;
        }

        /// <summary>
        /// Online, it fetches the audit count, the task count and the menu in parallel. Offline, it
        /// reloads the two counts from Realm. Both paths then store the results, rebuild the menu
        /// lists with badge counts from Realm, and pass the two counts to the completion.
        /// </summary>
        public async void GetAuditAndTaskCount(Action<int, int> completion)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                AuditResponse = RealmManager.GetObject<AuditListResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditListCountTag));
                TaskResponse = RealmManager.GetObject<TaskListReponseModel>(SharedAppManager.Instance.GetDatabaseTag(Constants.TaskListCountTag));
            }
            else
            {
                var allTasks = new List<Task>();
                allTasks.Add(Task.Run(async () =>
                {
                    AuditResponse = await GetAuditCount();
                }));
                allTasks.Add(Task.Run(async () =>
                {
                    // Delays the task count request by 100 ms, so it starts after the audit count
                    // request in the first task has begun.
                    int milliseconds = 100;
                    Thread.Sleep(milliseconds);
                    TaskResponse = await GetTaskCount();
                }));
                allTasks.Add(Task.Run(async () =>
                {
                    MenuResponse = await GetMenuAPI();
                }));
                await System.Threading.Tasks.Task.WhenAll(allTasks);
            }

            // A count of zero deletes the cached record instead of storing it. An offline reload
            // of a missing record therefore yields null, which reports 0. For example, RecordCount
            // 0 removes the entry, while RecordCount 3 is stored.
            if (AuditResponse != null && AuditResponse.RecordCount == 0)
            {
                RealmManager.DeleteObject<AuditListResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditListCountTag));
            }
            else
            {
                RealmManager.Add(AuditResponse);
            }

            if (TaskResponse != null && TaskResponse.RecordCount == 0)
            {
                RealmManager.DeleteObject<TaskListReponseModel>(SharedAppManager.Instance.GetDatabaseTag(Constants.TaskListCountTag));
            }
            else
            {
                RealmManager.Add(TaskResponse);
            }

            // Offline, MenuResponse is not reloaded here, so this branch acts on whatever an
            // earlier call left in the field.
            if (MenuResponse != null)
            {
                RealmManager.Add(MenuResponse);
            }
            else
            {
                RealmManager.DeleteObject<HomeMenuModel>(SharedAppManager.Instance.GetDatabaseTag(Constants.HomeMenuTag));
            }
            // The menu is read back from Realm rather than taken from MenuResponse, so the lists
            // are built from the stored, managed copy whose counts can be updated in place.
            var MenuItems = RealmManager.GetObject<HomeMenuModel>(GetHomeMenuTag());
            await GetMenuItemsAsync(MenuItems, AuditResponse?.RecordCount ?? 0, TaskResponse?.RecordCount ?? 0);
            // The same null-to-zero rule used for the badges applies here, so the completion and
            // the menu always report matching numbers.
            completion(AuditResponse?.RecordCount ?? 0, TaskResponse?.RecordCount ?? 0);
        }

        /// <summary>
        /// Like GetAuditAndTaskCount, but it does not fetch the menu. It re-applies the new counts
        /// to the menu already stored in Realm.
        /// </summary>
        public async void RefreshRecordCount(Action<int, int> completion)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                // Only this offline branch assigns CountResponse. The online branch leaves the
                // field as an earlier call set it.
                CountResponse = RealmManager.GetObject<AuditTaskCountResponse>(GetHomeCountTag());
                AuditResponse = RealmManager.GetObject<AuditListResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditListCountTag));
                TaskResponse = RealmManager.GetObject<TaskListReponseModel>(SharedAppManager.Instance.GetDatabaseTag(Constants.TaskListCountTag));
            }
            else
            {
                var allTasks = new List<Task>();
                allTasks.Add(Task.Run(async () =>
                {
                    AuditResponse = await GetAuditCount();
                }));
                allTasks.Add(Task.Run(async () =>
                {
                    int milliseconds = 100;
                    Thread.Sleep(milliseconds);
                    TaskResponse = await GetTaskCount();
                }));
                await System.Threading.Tasks.Task.WhenAll(allTasks);

                // Online results are stored or deleted under the same zero-count rule as
                // GetAuditAndTaskCount. Offline results skip this block because they were just
                // read from Realm.
                if (AuditResponse != null && AuditResponse.RecordCount == 0)
                {
                    RealmManager.DeleteObject<AuditListResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditListCountTag));
                }
                else
                {
                    RealmManager.Add(AuditResponse);
                }

                if (TaskResponse != null && TaskResponse.RecordCount == 0)
                {
                    RealmManager.DeleteObject<TaskListReponseModel>(SharedAppManager.Instance.GetDatabaseTag(Constants.TaskListCountTag));
                }
                else
                {
                    RealmManager.Add(TaskResponse);
                }
            }

            // Re-stores the combined count object, which on this path is the one just read offline
            // or a value left by an earlier call.
            if (CountResponse != null)
            {
                RealmManager.Add(CountResponse);
            }

            var MenuItems = RealmManager.GetObject<HomeMenuModel>(GetHomeMenuTag());
            await GetMenuItemsAsync(MenuItems, AuditResponse?.RecordCount ?? 0, TaskResponse?.RecordCount ?? 0);
            completion(AuditResponse?.RecordCount ?? 0, TaskResponse?.RecordCount ?? 0);
        }

        /// <summary>
        /// Fetches home updates first and waits for them. Then it fetches categories and the tree
        /// in parallel, with the tree delayed by 100 ms. Offline nothing runs and the completion is
        /// never invoked, so a caller waiting on it must handle that case itself.
        /// </summary>
        public async void GetRequiredAPIs(Action completion)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                var allTasks = new List<Task>();
                allTasks.Add(System.Threading.Tasks.Task.Run(() =>
                {
                    HomeUpdatesResponse response = CallHomeUpdatesAPI();
                    if (response != null)
                    {
                        RealmManager.Add(response);
                    }
                }));
                await Task.WhenAll(allTasks);

                var backgroundTasks = new List<Task>();
                backgroundTasks.Add(System.Threading.Tasks.Task.Run(async () =>
                {
                    await GetCategoriesAPI();
                }));
                backgroundTasks.Add(System.Threading.Tasks.Task.Run(async () =>
                {
                    int milliseconds = 100;
                    Thread.Sleep(milliseconds);
                    await GetTreeAPI();
                }));
                await Task.WhenAll(backgroundTasks);
                completion?.Invoke();
            }
        }

        /// <summary>
        /// Unlike GetRequiredAPIs(Action), this method invokes the completion in both branches.
        /// Offline it calls the completion at once without reading anything.
        /// </summary>
        public async void GetHomeUpdates(Action completion)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                var allTasks = new List<Task>();
                allTasks.Add(System.Threading.Tasks.Task.Run(() =>
                {
                    HomeUpdatesResponse response = CallHomeUpdatesAPI();
                    if (response != null)
                    {
                        RealmManager.Add(response);
                    }
                }));
                await Task.WhenAll(allTasks);
                completion?.Invoke();
            }
            else
            {
                completion?.Invoke();
            }
        }

        /// <summary>
        /// Loads the menu from the cache or the network and rebuilds the menu lists. It does not
        /// fetch counts; it uses the AuditResponse and TaskResponse fields, so the badges show 0
        /// until a count call has filled them.
        /// </summary>
        public async void GetMenuAPI(Action completion)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                MenuResponse = RealmManager.GetObject<HomeMenuModel>(GetHomeMenuTag());
            }
            else
            {
                var allTasks = new List<Task>();
                allTasks.Add(Task.Run(async () =>
                {
                    // Resolves to the parameterless Task-returning overload, not to this method.
                    MenuResponse = await GetMenuAPI();
                }));
                await Task.WhenAll(allTasks);

                if (MenuResponse != null)
                {
                    RealmManager.Add(MenuResponse);
                }
                else
                {
                    // A failed fetch deletes the cached menu, so a later offline read finds no
                    // menu and GetMenuItemsAsync leaves the lists as they were.
                    RealmManager.DeleteObject<HomeMenuModel>(GetHomeMenuTag());
                }
            }
            var MenuItems = RealmManager.GetObject<HomeMenuModel>(GetHomeMenuTag());
            await GetMenuItemsAsync(MenuItems, AuditResponse?.RecordCount ?? 0, TaskResponse?.RecordCount ?? 0);
            completion?.Invoke();
        }

        /// <summary>
        /// GetHomeMenuTag and GetHomeCountTag give the single place where these two tags are built,
        /// so the store and read sides always use the same key.
        /// </summary>
        private string GetHomeMenuTag()
        {
            return SharedAppManager.Instance.GetDatabaseTag(Constants.HomeMenuTag);
        }

        private string GetHomeCountTag()
        {
            return SharedAppManager.Instance.GetDatabaseTag(Constants.AuditTaskCountTag);
        }

        /// <summary>
        /// Fetches categories on a pool thread and stores them only when the call succeeded. On
        /// failure the previously stored copy stays in place.
        /// </summary>
        private async Task GetCategoriesAPI()
        {
            CategoryResponse categoryResponse = null;
            await System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                categoryResponse = CallCategoriesAPI();
            });
            if (categoryResponse != null)
            {
                RealmManager.Add(categoryResponse);
            }
        }

        /// <summary>
        /// Same pattern as GetCategoriesAPI, for the tree response under GetTreeTag.
        /// </summary>
        private async Task GetTreeAPI()
        {
            GetTreeResponse getTreeResponse = null;
            await System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                getTreeResponse = CallTreeAPI();
            });
            if (getTreeResponse != null)
            {
                RealmManager.Add(getTreeResponse);
            }
        }

        CategoryResponse CallCategoriesAPI()
        {
            try
            {
                var additionalHeaders = new Dictionary<string, string>()
                {
                    { "Authorization", SharedAppManager.Instance.AccessToken },
                    { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId },
                    { "Platform", "Mobile" }
                };

                CategoryResponse response = RequestHelper.GetResponse<CategoryResponse>(new RequestParams
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.CategoryAPI, SharedAppManager.Instance.UserName),
                    AdditionalHeaders = additionalHeaders,
                    Method = eHttpMethod.GET,
                    ContentType = eContentType.JSON
                });

                response.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.CategoriesTag);
                return response;
            }
            catch (Exception)
            {
                return null;
            }
        }

        GetTreeResponse CallTreeAPI()
        {
            try
            {
                var additionalHeaders = new Dictionary<string, string>()
                {
                    { "Authorization", SharedAppManager.Instance.AccessToken },
                    { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId },
                    { "Platform", "Mobile" }
                };

                GetTreeResponse response = RequestHelper.GetResponse<GetTreeResponse>(new RequestParams
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.GetTree, SharedAppManager.Instance.UserName),
                    AdditionalHeaders = additionalHeaders,
                    Method = eHttpMethod.GET,
                    ContentType = eContentType.JSON
                });

                response.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.GetTreeTag);
                return response;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The awaitable form of the home updates refresh. GetRequiredAPIs() runs it alongside
        /// categories and the tree.
        /// </summary>
        public async Task GetHomeUpdates()
        {
            HomeUpdatesResponse homeUpdatesResponse = null;
            await System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                homeUpdatesResponse = CallHomeUpdatesAPI();
            });
            if (homeUpdatesResponse != null)
            {
                RealmManager.Add(homeUpdatesResponse);
            }
        }

        /// <summary>
        /// The headers are built outside the try, so an exception while reading SharedAppManager
        /// here escapes to the caller. Any exception from the request itself returns null.
        /// </summary>
        HomeUpdatesResponse CallHomeUpdatesAPI()
        {
            var additionalHeaders = new Dictionary<string, string>()
                {
                    { "Authorization", SharedAppManager.Instance.AccessToken },
                    { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId },
                    { "Platform", "Mobile" }
                };

            try
            {
                // Sends the device's local time in sortable form in the POST body. For example,
                // the form gives 2024-01-05 14:03:09, with no time zone offset.
                var dateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                var parameters = new Dictionary<string, string>()
                {
                    { "Platform", "Mobile" },
                    { "DateTime", dateTime }
                };

                var response = RequestHelper.GetResponse<HomeUpdatesResponse>(new RequestParams
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.HomeUpdatesAPI, SharedAppManager.Instance.UserName),
                    AdditionalHeaders = additionalHeaders,
                    Method = eHttpMethod.POST,
                    ContentType = eContentType.JSON,
                    PostData = parameters
                });

                // Unlike the GET requests, this checks for null before stamping the tag. It also
                // records the user name on the stored response.
                if (response != null)
                {
                    response.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.HomeUpdatesTag);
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
        /// Reports the counts already held in the fields, with no network or Realm access. A count
        /// that has not been loaded reports 0.
        /// </summary>
        public void AuditAndTaskCount(Action<int, int> completion)
        {
            completion(AuditResponse?.RecordCount ?? 0, TaskResponse?.RecordCount ?? 0);
        }

        /// <summary>
        /// Stores a biometric login record for the current user and license, marked enabled with
        /// the local enable time. Any failure is swallowed, so the caller gets no sign of whether
        /// the insert worked.
        /// </summary>
        public void TurnOnBiometricLogin()
        {
            try
            {
                var touchIdData = new TouchId
                {
                    UserName = SharedAppManager.Instance.UserName,
                    CustomerLicenseId = SharedAppManager.Instance.CustomerLicenseId,
                    IsTouchEnabled = true,
                    EnableDateTime = DateTime.Now
                };
                touchIdData.InsertIntoDatabase();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns without any request when there is no access token. Otherwise it applies the
        /// server's session expiry to sessionExpireTime. An exception from CallConfigSettingsAPI
        /// faults the returned task.
        /// </summary>
        public async Task GetConfigSettingsAsync()
        {
            ConfigResponseModel response = new ConfigResponseModel();

            if (string.IsNullOrEmpty(SharedAppManager.Instance.AccessToken))
            {
                return;
            }

            await System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                response = CallConfigSettingsAPI();
            });

            // A null response, or one with no SessionExpire section, leaves sessionExpireTime at
            // its current value, which is the default from the constructor unless something else
            // changed it.
            if (response == null || response?.SessionExpire == null) return;

            sessionExpireTime = response.SessionExpire.AppSessionExpireTime;
        }
        #endregion
    }
}
