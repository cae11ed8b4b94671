/*
 * Builds and sends the shared per-record GET requests for references and the last-updated stamp,
 * attaching the access token and customer licence headers from SharedAppManager. Each call returns
 * the deserialised response, or null when anything throws.
 */
using System;
using System.Collections.Generic;
using AlteRix.Services;
using Newtonsoft.Json;

namespace AlteRix
{
    public class CommonNetworkModel
    {
        public CommonNetworkModel()
        {
        }

        /// <summary>
        /// The URL template receives recordId, isMedia, the user name, isReciprocal and 0, in that
        /// order. Media and non-media results get different tags, with "Photos" appended for media,
        /// so both can be stored for the same record.
        /// </summary>
        public static AuditReferenceResponse CallGetResourceAPI(string recordId, bool isMedia = false, bool isReciprocal = false, ProgressChangedHandler handler = null)
        {
            try
            {
                string id = recordId;
                eHttpMethod httpMethod = eHttpMethod.GET;

                Dictionary<string, string> header = new Dictionary<string, string>
                {
                    {"Authorization", SharedAppManager.Instance.AccessToken },
                    {"CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId},
                    {"Platform", "Mobile" }
                };

                var response = RequestHelper.GetResponse<AuditReferenceResponse>(
            new RequestParams
            {
                Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.GetReferences, recordId, isMedia, SharedAppManager.Instance.UserName,isReciprocal,0),
                AdditionalHeaders = header,
                Method = httpMethod,
                ContentType = eContentType.JSON,
            },
            false, handler);
                if (response != null)
                {
                    response.Tag = isMedia? SharedAppManager.Instance.GetDatabaseTag(recordId) + "Photos" : SharedAppManager.Instance.GetDatabaseTag(recordId);
                    response.Username = SharedAppManager.Instance.UserName;
                }
                return response;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike the reference and detail requests, this request sends no Platform header. A null
        /// recordId throws on ToString, and the method returns null in that case.
        /// </summary>
        public static RecordLastUpdatedModel CallRecordLastUpdateAPI(string recordId, ProgressChangedHandler handler = null)
        {
            try
            {
                string id = recordId.ToString();
                eHttpMethod httpMethod = eHttpMethod.GET;
                Dictionary<string, string> header = new Dictionary<string, string>
                {
                    {"Authorization", SharedAppManager.Instance.AccessToken },
                    {"CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId},
                };

                var response = RequestHelper.GetResponse<RecordLastUpdatedModel>(
                    new RequestParams
                    {
                        Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.CommonLastUpdateUrl,
                                                                                    id, SharedAppManager.Instance.UserName),
                        AdditionalHeaders = header,
                        Method = httpMethod,
                        ContentType = eContentType.JSON,
                    },false, handler);
                return response;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
