/*
 * Sends one HTTP request through ServiceRequest and turns the response text into T: as raw text
 * for string, by XmlSerializer when isxml is set, and otherwise by Json.NET. Authentication
 * failures surface through the static ServiceError event and a default(T) return rather than an
 * exception. An empty Authorization header raises the event once, guarded by
 * HomeGenerics.IsLogOutNotificationTriggered, while an ApiException with status 401 raises it on
 * every occurrence. RequestParams carries the request, and ApiException carries the status code
 * used in that test.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Xml.Serialization;
using System.IO;
using System.Threading;
using System.Diagnostics;

namespace AlteRix.Services
{
    public class RequestHelper
    {
        /// <summary>
        /// Subscribers receive an HTTP-style status code and a message; only 401 is raised here.
        /// </summary>
        public delegate void HandleServiceError(int statusCode, string message);
        public static event HandleServiceError ServiceError;

        public static T GetResponse<T>(RequestParams requestParams, bool isxml = false, ProgressChangedHandler handler = null)
        {
            try
            {
                //If access token is not present/after refresh token call
                if(requestParams.AdditionalHeaders.ContainsKey("Authorization"))
                {
                    var token = requestParams.AdditionalHeaders["Authorization"] as string;
                    // An Authorization header that is present but empty stops the request; a
                    // request without the header at all goes ahead.
                    if(string.IsNullOrEmpty(token))
                    {
                        int object1TimeoutMilli = 500;

                        // Blocks the calling thread for 500 ms before the flag is checked.
                        System.Threading.Thread.Sleep(object1TimeoutMilli);

                        // The flag lets only the first caller raise ServiceError; later calls
                        // return default(T) silently, and nothing in this method resets it.
                        if (HomeGenerics.IsLogOutNotificationTriggered)
                            return default(T);

                        HomeGenerics.IsLogOutNotificationTriggered = true;
                        ServiceError?.Invoke(401, "Access token not present");
                        return default(T);
                    }

                }

                var serReq = new ServiceRequest(handler);
                var Result = string.Empty;
                Result = serReq.GetResponse(requestParams);

                // For a string T, the response body is returned unparsed, before any XML or JSON
                // handling.
                if (typeof(T).Equals(typeof(string)))
                {
                    return (T)Convert.ChangeType(Result, typeof(T));
                }
                string json = "";
                if (isxml)
                {
                    var xmlSerializer = new XmlSerializer(typeof(T));
                    using (TextReader reader = new StringReader(Result))

                    {
                        return (T)xmlSerializer.Deserialize(reader);
                    }
                }
                else
                {
                    json = Result;
                    try
                    {
                        JsonSerializer serializer = JsonSerializer.CreateDefault();
                        // A top-level JSON array is wrapped as the JSON property of an object, so
                        // [1,2] becomes {"JSON":[1,2]} and T must declare such a property. Text
                        // that is not an array fails to parse here and is kept as it is.
                        JArray o = JArray.Parse(Result);
                        if (o != null)
                        {
                            json = string.Format("{{\"JSON\":{0}}}", o);

                        }

                    }
                    catch (Exception ex)
                    {
                    }
                }
                try
                {
                    // Deserialization failures are written to debug output and rethrown to the
                    // outer handler, which rethrows them again because they are not ApiException.
                    var cmsRsult = JsonConvert.DeserializeObject<T>(json);

                    return cmsRsult;
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("Serilasixing exception" + ex);
                    throw ex;
                }


            }
            catch(Exception ex)
            {
                // Only a 401 ApiException becomes a ServiceError event and a default(T) return;
                // unlike the empty-token path, it is not guarded by the logout flag.
                if(ex is ApiException)
                {
                    var statusCode = (ex as ApiException)?.StatusCode;
                    if (statusCode == 401)
                    {
                        ServiceError?.Invoke((int)statusCode, "Access token expired");
                        return default(T);
                    }
                }
                throw ex;
            }
        }

    }
    public class RequestParams
    {
        public string Url { get; set; }
        public eHttpMethod Method { get; set; }
        public eContentType ContentType { get; set; }
        public Dictionary<string, string> AdditionalHeaders { get; set; }
        public object PostData { get; set; }

    }
    /// <summary>
    /// StatusCode and Content are plain settable properties; the constructor fills only the message
    /// and the inner exception.
    /// </summary>
    public class ApiException : Exception
    {
        public int StatusCode { get; set; }
        public string Content { get; set; }

        public ApiException(string message, Exception ex)
                : base(message, ex)
        {
        }
    }
}
