/*
 * Downloads an audit's payload for the unified audit flow and reports the result through a
 * callback. It checks connectivity, runs the blocking HTTP call on the thread pool, and rejects
 * null, error-bearing or model-less responses. A valid response is saved in Realm before its
 * conditional question and business profile structures are built. The completion receives a
 * success flag, the error messages, and the response whenever one came back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Connectivity;
using AlteRix.Services;

namespace AlteRix
{
    public class UnifiedAuditNetworkModel
    {
        public UnifiedAuditNetworkModel()
        {
        }

        /// <summary>
        /// Because this is async void, the outcome arrives only through completion. Being offline,
        /// a null response, server errors and a missing AuditModel each report false along with
        /// messages.
        /// </summary>
        public static async void GetAuditDetail(string auditId, ProgressChangedHandler handler, Action<Boolean, List<string>, UnifiedAuditCreateResponse> completion)
        {
            UnifiedAuditCreateResponse tempResp = null;
            var isInDraftOrScheduledState = true;

            if (!CrossConnectivity.Current.IsConnected)
            {
                completion?.Invoke(false, new List<string> { DisplayStrings.Common.Offline.Localised() }, null);
                return;
            }
            
            List<Task> allTasks = new List<Task> { };

            // Running the call on a task and awaiting it keeps the calling thread free while the
            // request blocks.
            allTasks.Add(Task.Run(() =>
            {
                tempResp = CallAuditDetailApi(auditId, handler, isInDraftOrScheduledState);
            }));


            await Task.WhenAll(allTasks);

            if (tempResp == null)
            {
                completion?.Invoke(false, new List<string> { DisplayStrings.Common.ServerConnectionError.Localised() }, tempResp);
                return;
            }

            else if (tempResp.Errors.Count > 0)
            {
                completion?.Invoke(false, tempResp.Errors.Select(item => item.Message).ToList(),
                tempResp);
                return;
            }

            var responseDetailModel = tempResp;

            // A response without an AuditModel is reported as a connection error but still passed
            // back to the caller.
            if (responseDetailModel.AuditModel == null)
            {
                completion?.Invoke(false, new List<string> { DisplayStrings.Common.ServerConnectionError.Localised() }, responseDetailModel);
                return;
            }

            try
            {
                // Any exception while copying the timestamp is ignored so that saving continues.
                responseDetailModel.AuditModel.MobileUpdatedDateTime = tempResp.AuditModel.LastUpdatedDateTime;
            } catch (Exception)
            {
            }            
            // Saved before the Construct calls, which then run on the stored object.
            RealmManager.Add(responseDetailModel);
            responseDetailModel.AuditModel.ConstructConditionalQuestions();
            responseDetailModel.AuditModel.ConstructBusinessProfileConditional();
            // The response is known to be non-null here, so this reports success with no messages.
            completion?.Invoke(responseDetailModel != null, null, responseDetailModel);
        }

        /// <summary>
        /// Always issues a GET with the audit id inserted into AuditCreateUrl; the draft flag does
        /// not change the request. On success the response is tagged with AuditModel.Id, or "0"
        /// when that is null, plus the user name. Any exception yields null.
        /// </summary>
        private static UnifiedAuditCreateResponse CallAuditDetailApi(string auditId, ProgressChangedHandler handler, bool isInDraftDtate)
        {
            try
            {
                var paramAppendedUrl = $"{auditId}";
                var method =  eHttpMethod.GET;
                var headers = new Dictionary<string, string>
                {
                    { "Authorization", SharedAppManager.Instance.AccessToken },
                    { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId },
                    { "Platform", "Mobile" }
                };
                var url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.AuditCreateUrl, paramAppendedUrl, SharedAppManager.Instance.UserName);

                var response = RequestHelper.GetResponse<UnifiedAuditCreateResponse>(new RequestParams()
                {
                    Url = url,
                    AdditionalHeaders = headers,
                    Method = method,
                    ContentType = eContentType.JSON
                }, handler: handler);
                if (response != null && response.AuditModel != null)
                {
                    response.Tag = SharedAppManager.Instance.GetUnifiedDatabaseTag(response.AuditModel.Id??"0");
                    response.Username = SharedAppManager.Instance.UserName;
                }
                return response;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
