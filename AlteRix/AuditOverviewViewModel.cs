/*
 * Loads the data for an audit overview screen: a header-card response and a filter list are
 * fetched from the MSA web service when the device is online, saved through RealmManager under
 * database tags, and read back from that store when offline. The public entry points run the work
 * on background tasks and report back through completion callbacks, because they are async void
 * and return nothing to await. Each request method builds the same three headers from
 * SharedAppManager, sends a JSON request, stamps the result with a tag, and returns null on any
 * exception. The cardList property reads the stored header-card response instead of the cached
 * field.
 */
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace AlteRix
{
    public class AuditOverviewViewModel
    {
        /// <summary>
        /// Filled by the constructor with three default HomeMenuAPI entries.
        /// </summary>
        public List<HomeMenuAPI> listMenu;
        /// <summary>
        /// Last header-card response fetched or loaded, shared by the GetAudit methods and assigned
        /// from inside background tasks.
        /// </summary>
        HeaderCardResponse auditHeaderCardResponse;
        /// <summary>
        /// Reads from the local store on every access, keyed by the header-card tag, so it returns
        /// whatever was last saved, which need not match the field above.
        /// </summary>
        public HeaderCards cardList
        {
            get
            {
                return RealmManager.GetObject<HeaderCardResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditHeaderCardTag));
            }
        }
        /// <summary>
        /// Optional callback that receives true before the menu is built and false after.
        /// </summary>
        public Action<bool> ShowLoadingView;
        /// <summary>
        /// Builds listMenu during construction, so the list exists as soon as the object does.
        /// </summary>
        public AuditOverviewViewModel()
        {
            GetMenuItems();
        }

        /// <summary>
        /// Refreshes only the filter list. When offline nothing is fetched, yet completion still
        /// receives true, so true means the call finished, not that it succeeded.
        /// </summary>
        public async void GetAuditServices(Action<bool> completion)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                List<Task> allTasks = new List<Task>()
            {
                Task.Run(async () => {await GetAuditFilterApi();})
            };
                await Task.WhenAll(allTasks);
            }
            completion(true);

        }

        /// <summary>
        /// Refreshes header cards and filters together. Offline, the header cards come from the
        /// store and success is reported. Online, both requests run in parallel; a response
        /// carrying errors yields false with one localised server-connection message, and any
        /// thrown exception yields false with a null error list.
        /// </summary>
        public async void GetAuditServices(Action<bool,List<ErrorsModel>> completion)
        {
            try
            {
                if (!CrossConnectivity.Current.IsConnected)
                    auditHeaderCardResponse = RealmManager.GetObject<HeaderCardResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditHeaderCardTag));
                else
                {

                    List<Task> allTasks = new List<Task>()
            {
                Task.Run(async () => { auditHeaderCardResponse = await GetAuditHeaderCardsAPI();}),
                Task.Run(async () => {
                    // The filter task sleeps 100 ms before starting its request, so the
                    // header-card request is normally sent first.
                    int milliseconds = 100;
                    Thread.Sleep(milliseconds);
                    await GetAuditFilterApi();})
            };

                    // Connectivity is checked again after the tasks exist. Task.Run has already
                    // started them, so going offline here only loads the stored data and does not
                    // await the requests, which keep running.
                    if (!CrossConnectivity.Current.IsConnected)
                        auditHeaderCardResponse = RealmManager.GetObject<HeaderCardResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditHeaderCardTag));
                    else
                    {
                        await Task.WhenAll(allTasks);
                    }

                    // The error check comes before the save, so a response that reports errors is
                    // never written to the store.
                    if (auditHeaderCardResponse.Errors != null && auditHeaderCardResponse.Errors.Count > 0)
                    {
                        completion(false, new List<ErrorsModel>() { new ErrorsModel { Message = DisplayStrings.Common.ServerConnectionError.Localised() } });
                        return;
                    }

                    if (auditHeaderCardResponse != null)
                    {
                        RealmManager.Add<HeaderCardResponse>(auditHeaderCardResponse);
                    }
                }
                completion(true, null);

            }
            catch (Exception er)
            {
                completion(false, null);

            }
        }

        /// <summary>
        /// Refreshes the header cards alone, or reloads them from the store when offline.
        /// Completion always receives true, even when the request failed and returned null.
        /// </summary>
        public async void GetAuditHeaderCards(Action<bool> completion)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                List<Task> allTasks = new List<Task>()
            {
                Task.Run(async () => { auditHeaderCardResponse = await GetAuditHeaderCardsAPI();})
            };
                await Task.WhenAll(allTasks);
                if (auditHeaderCardResponse != null)
                {
                    RealmManager.Add<HeaderCardResponse>(auditHeaderCardResponse);
                }
            }
            else
            {
                auditHeaderCardResponse = RealmManager.GetObject<HeaderCardResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditHeaderCardTag));
            }
            completion(true);
        }

        /// <summary>
        /// Runs the blocking form request on a background task and passes the response, or null on
        /// failure, to completion.
        /// </summary>
        public async void GetAuditForm(string templateId, Action<AuditCreateResponse> completion)
        {
            AuditCreateResponse auditCreateResponse = null;
            await Task.Factory.StartNew(() =>
          {
              auditCreateResponse = CallAuditGetFormAPI(templateId);
          });
            completion(auditCreateResponse);
        }

        AuditCreateResponse CallAuditGetFormAPI(string temmplateId)
        {
            try
            {

                var header = new Dictionary<string, string> { { "Authorization", SharedAppManager.Instance.AccessToken }, { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId }, { "Platform", "Mobile" }, };
                // The template id and the user name fill the placeholders of the AuditGetForm
                // path.
                var auditCreateResponse = Services.RequestHelper.GetResponse<AuditCreateResponse>(new Services.RequestParams { Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.AuditGetForm, temmplateId, SharedAppManager.Instance.UserName), AdditionalHeaders = header, Method = Services.eHttpMethod.GET, ContentType = Services.eContentType.JSON });
                // The tag is the form tag with the template id appended, so each template is
                // stored under its own key. For example, template "7" is stored under the form tag
                // followed by "7".
                auditCreateResponse.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.AuditForms) + temmplateId;
                return auditCreateResponse;
            }
            catch (Exception er)
            {
                return null;

            }
        }

        async Task<HeaderCardResponse> GetAuditHeaderCardsAPI()
        {
            HeaderCardResponse auditHeaderCardResponse = null;
            // Wraps the synchronous request in a task so that callers can await it.
            await Task.Factory.StartNew(() =>
            {
                auditHeaderCardResponse = CallAuditHeaderCardsAPI();
            });
            return auditHeaderCardResponse;
        }

        HeaderCardResponse CallAuditHeaderCardsAPI()
        {
            try
            {

                var header = new Dictionary<string, string> { { "Authorization", SharedAppManager.Instance.AccessToken }, { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId }, { "Platform", "Mobile" }, };

                var data = new Dictionary<string, string> { };
                // Sent as a POST with an empty body, with "0" as the first placeholder of the
                // header-card path.
                var vesselObsCreateResponse = Services.RequestHelper.GetResponse<HeaderCardResponse>(new Services.RequestParams { Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.AuditHeaderCards, "0", SharedAppManager.Instance.UserName), AdditionalHeaders = header, Method = Services.eHttpMethod.POST, PostData = data, ContentType = Services.eContentType.JSON });
                // Uses the same tag that cardList and the offline branches read, so a saved
                // response replaces the one they load.
                vesselObsCreateResponse.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.AuditHeaderCardTag);
                return vesselObsCreateResponse;
            }
            catch (Exception er)
            {
                return null;

            }
        }

        /// <summary>
        /// Offline, the filters are read from the store and the result is not passed on. Online,
        /// the response is saved, and an empty SavedFilter is created under the filter tag if none
        /// exists, so later lookups of saved filters under that tag find an object.
        /// </summary>
        async Task GetAuditFilterApi()
        {
            FilterListResponse auditFilterlistResponse = null;
            if (!CrossConnectivity.Current.IsConnected)
            {
                auditFilterlistResponse = RealmManager.GetObject<FilterListResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditFilterTag));
            }
            else
            {
                await Task.Factory.StartNew(() =>
                {
                    auditFilterlistResponse = CallAuditFilterApi();
                });
                if (auditFilterlistResponse != null)
                {
                    RealmManager.Add<FilterListResponse>(auditFilterlistResponse);
                    SavedFilter SaveFilters = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditFilterTag));
                    if (SaveFilters == null)
                    {
                        SaveFilters = new SavedFilter();
                        SaveFilters.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.AuditFilterTag);
                        RealmManager.Add<SavedFilter>(SaveFilters);
                    }
                }
            }
        }

        /// <summary>
        /// Merges a filter list into the stored SavedFilter. A field with at least one applied
        /// filter is appended unless a field with the same alias is already present. Each field
        /// whose sorting is not "None" replaces the whole Sort list, so the last such field wins.
        /// Exceptions are swallowed per field and per step, so a field with missing data is skipped
        /// only for the step that failed.
        /// </summary>
        SavedFilter SaveAuditFilter(FilterListResponse auditFilterlistResponse)
        {
            SavedFilter SaveFilters = RealmManager.GetObject<SavedFilter>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditFilterTag));
            foreach (FilterListModel field in auditFilterlistResponse.fields)
            {
                try
                {
                    if (field.filter != null && field.filter.appliedFilter.Count > 0)
                    {
                        var current = SaveFilters.Filter.ToList().Find(x => x.alias == field.alias);
                        if (current == null)
                        {
                            SaveFilters.Filter.Add(field);
                        };
                    }
                }
                catch (Exception)
                {
                }
                try
                {
                    if (field.sorting != "None")
                    {
                        // Clearing first keeps at most one sort field.
                        SaveFilters.Sort.Clear();
                        SaveFilters.Sort.Add(field);
                    }
                }
                catch (Exception)
                {
                }
            }
            return SaveFilters;
        }

        FilterListResponse CallAuditFilterApi()
        {

            try
            {
                var header = new Dictionary<string, string> { { "Authorization", SharedAppManager.Instance.AccessToken }, { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId }, { "Platform", "Mobile" }, };
                var response = Services.RequestHelper.GetResponse<FilterListResponse>(new Services.RequestParams { Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.AuditFilter, SharedAppManager.Instance.UserName), AdditionalHeaders = header, Method = Services.eHttpMethod.GET, ContentType = Services.eContentType.JSON });
                response.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.AuditFilterTag);
                return response;
            }
            catch (Exception er)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads the home menu from the store and hands it to the builder. The loading callback
        /// fires only if a handler is attached.
        /// </summary>
        void GetMenuItems()
        {
            this.ShowLoadingView?.Invoke(true);
            var MenuResponse = RealmManager.GetObject<HomeMenuModel>(SharedAppManager.Instance.GetDatabaseTag(Constants.HomeMenuTag));
            GetMenuItemsAsync(MenuResponse);
            this.ShowLoadingView?.Invoke(false);

        }

        /// <summary>
        /// Replaces listMenu with a new list of exactly three default HomeMenuAPI objects, so
        /// calling it again discards earlier entries.
        /// </summary>
        void GetMenuItemsAsync(HomeMenuModel MenuResponse)
        {
            listMenu = new List<HomeMenuAPI>();
            for (int i = 0; i < 3; i++)
            {
                    HomeMenuAPI homemenu = new HomeMenuAPI();
                    listMenu.Add(homemenu);
            }
        }

    }
}
