/*
 * Reports read, open and close events for one HomeUpdatesModel to a server endpoint. Each public
 * method builds the same set of form pairs from the model's Id, the current local time, the event
 * type and fixed application and platform values. It then runs CallUpdateEventCreateAPI on a
 * thread pool task and awaits it. Only the read path hands the outcome back, through a callback.
 * The helper posts JSON with authorization and licence headers taken from SharedAppManager, and
 * returns null when anything throws.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using AlteRix;

namespace SYDALIX
{
    public class HomeUpdatesViewModel
    {
        public HomeUpdatesModel Model;


        public HomeUpdatesViewModel(HomeUpdatesModel model)
        {
            Model = model;
        }


        /// <summary>
        /// Being async void, callers cannot await this method. The completion runs after the POST
        /// returns. If the request threw, response is still null, so the completion gets a null
        /// message and null errors.
        /// </summary>
        public async void SaveUpdateReadToServer(Action<string,IList<ErrorsModel>> completion)
        {
            var ID = Model.Id.ToString();
            HomeUpdatesResponse response = null;
            var tasks = new List<Task>();


            tasks.Add(Task.Run(() => {
                var pairs = new Dictionary<string, string>();
                pairs.Add("IdUpdate", ID);
                // Local time as month/day/year and 24-hour hours:minutes. The trailing space
                // inside the format string becomes part of the sent value.
                pairs.Add("DateTime", DateTime.Now.ToString("MM/dd/yyyy HH:mm "));
                pairs.Add("Type", "Read");
                pairs.Add("Application", "ConnectPlus");
                pairs.Add("Platform", "Mobile");
                // The lambda writes response, and it is read only after WhenAll has completed.
                response = CallUpdateEventCreateAPI(ID, pairs);
            }));


            await Task.WhenAll(tasks);
            completion?.Invoke(response?.Message,response?.Errors);
        }

        /// <summary>
        /// Sends the same payload as the read path with Type "Open". The response is dropped, so a
        /// failed request is not reported.
        /// </summary>
        public async void OpenUpdateToServer()
        {
            var ID = Model.Id.ToString();
            HomeUpdatesResponse response = null;
            var tasks = new List<Task>();


            tasks.Add(Task.Run(() => {
                var pairs = new Dictionary<string, string>();
                pairs.Add("IdUpdate", ID);
                pairs.Add("DateTime", DateTime.Now.ToString("MM/dd/yyyy HH:mm "));
                pairs.Add("Type", "Open");
                pairs.Add("Application", "ConnectPlus");
                pairs.Add("Platform", "Mobile");
                response = CallUpdateEventCreateAPI(ID, pairs);
            }));


            await Task.WhenAll(tasks);
        }

        /// <summary>
        /// Same as the open path but with Type "Close". Its result is also ignored.
        /// </summary>
        public async void CloseUpdateToServer()
        {
            var ID = Model.Id.ToString();
            HomeUpdatesResponse response = null;
            var tasks = new List<Task>();


            tasks.Add(Task.Run(() => {
                var pairs = new Dictionary<string, string>();
                pairs.Add("IdUpdate", ID);
                pairs.Add("DateTime", DateTime.Now.ToString("MM/dd/yyyy HH:mm "));
                pairs.Add("Type", "Close");
                pairs.Add("Application", "ConnectPlus");
                pairs.Add("Platform", "Mobile");
                response = CallUpdateEventCreateAPI(ID, pairs);
            }));


            await Task.WhenAll(tasks);
        }


        /// <summary>
        /// Id is used for the URL path, and pairs becomes the JSON body. Any exception, including
        /// one thrown while reading SharedAppManager values, returns null instead of propagating.
        /// </summary>
        private HomeUpdatesResponse CallUpdateEventCreateAPI(string Id, Dictionary<string, string> pairs)
        {
            try
            {
                Dictionary<string, string> additionalHeaders = new Dictionary<string, string>
                {
                    { "Authorization", AlteRix.SharedAppManager.Instance.AccessToken },
                    { "CustomerLicenseId", AlteRix.SharedAppManager.Instance.CustomerLicenseId },
                    { "Platform", "Mobile" }
                };

                var parameters = new AlteRix.Services.RequestParams()
                {
                    Url = AlteRix.SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.UpdateEventCreateAPI, SharedAppManager.Instance.UserName, Id),
                    AdditionalHeaders = additionalHeaders,
                    Method = AlteRix.Services.eHttpMethod.POST,
                    PostData = pairs,
                    ContentType = AlteRix.Services.eContentType.JSON,
                };

                return AlteRix.Services.RequestHelper.GetResponse<HomeUpdatesResponse>(parameters);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
