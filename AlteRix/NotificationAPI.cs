/*
 * Registers and unregisters push notifications by sending the model as compact JSON to
 * GetMSABaseURL() plus an AppAPI path, with CustomerLicenseId and Authorization headers. The two
 * synchronous methods return the parsed ResponseModel, or null when anything throws. The async
 * wrappers run them on a background task, then report to a callback whether a response arrived
 * with an empty Errors list.
 */
using AlteRix.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AlteRix
{
    public static class NotificationAPI
    {
        public static ResponseModel RegisterNotification(NotificationModel notification)
        {
            try
            {
                var jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(notification, Newtonsoft.Json.Formatting.None);
                // Both headers and the user name in the URL come from SharedAppManager.Instance,
                // so its license id, access token and user name must be set before this is called.
                var additionalHeaders = new Dictionary<string, string>() { { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId }, { "Authorization", SharedAppManager.Instance.AccessToken } };
                var resp = RequestHelper.GetResponse<ResponseModel>(new RequestParams { Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.PushNotificationRegister, SharedAppManager.Instance.UserName), AdditionalHeaders = additionalHeaders, Method = eHttpMethod.POST, PostData = jsonString, ContentType = eContentType.JSON }, false, null);
                return resp;
            }
            catch (Exception)
            {
                // Any exception, including a serialization failure, becomes a null response, which
                // the async wrappers count as failure.
                return null;
            }

        }


        public static ResponseModel UnRegisterNotification(NotificationUnRegisterModel notification)
        {
            try
            {
                var jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(notification, Newtonsoft.Json.Formatting.None);
                var additionalHeaders = new Dictionary<string, string>() { { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId }, { "Authorization", SharedAppManager.Instance.AccessToken } };
                // Unregistering uses PUT where registering uses POST.
                var httpMethod = eHttpMethod.PUT;
                var resp = RequestHelper.GetResponse<ResponseModel>(new RequestParams { Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.PushNotificationUnRegister, SharedAppManager.Instance.UserName), AdditionalHeaders = additionalHeaders, Method = httpMethod, PostData = jsonString, ContentType = eContentType.JSON }, false, null);
                return resp;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Being async void, this cannot be awaited and its exceptions do not reach the caller;
        /// completion runs only after the background task has finished.
        /// </summary>
        public async static void CallUnRegisterNotifications(NotificationUnRegisterModel model, Action<bool, ResponseModel> completion)
        {
            ResponseModel result = null;
            var apiSuccess = false;
            await Task.Factory.StartNew(() =>
            {
                result = NotificationAPI.UnRegisterNotification(model);
                // Errors?.Count is null when Errors is null, and null == 0 is false, so success
                // requires a response whose Errors list exists and is empty.
                if (result != null && result.Errors?.Count == 0)
                {
                    apiSuccess = true;
                }
            });
            completion(apiSuccess, result);
        }


        public async static void CallRegisterNotificationAPI(NotificationModel model, Action<bool, ResponseModel> completion)
        {
            ResponseModel result = null;
            var apiSuccess = false;
            await Task.Factory.StartNew(() =>
            {
                result = NotificationAPI.RegisterNotification(model);
                if (result != null && result.Errors?.Count == 0)
                {
                    apiSuccess = true;
                }
            });
            completion(apiSuccess, result);
        }
    }
}
