/*
 * Sends HTTP requests synchronously and returns the raw body text, including the bodies of some
 * failed replies. GetResponse builds a new gzip-enabled HttpClient for each call and registers it
 * by URL in the shared clientsOnRequest map, so that DiscardPreviousRequest can cancel it. It then
 * adds custom and tracking headers, encodes the body by content type and blocks on
 * SendAsyncRequest. DownloadFileFromHttpResponseMessage decides by status code whether to return
 * the body, return a serialized error model or throw ApiException. Only one client is kept per
 * URL, so a newer request to the same URL replaces the older one in the map.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Net;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace AlteRix.Services
{
    public class ServiceRequest
    {
        /// <summary>
        /// Keyed by request URL and guarded by locking on the dictionary itself. Later requests to
        /// the same URL overwrite an entry, and nothing here removes entries when a request ends.
        /// </summary>
        public static Dictionary<string, HttpClient> clientsOnRequest=new Dictionary<string, HttpClient>();
        private static readonly HttpClient client;
        /// <summary>
        /// Runs once, before the class is first used.
        /// </summary>
        static ServiceRequest()
        {
            client = new HttpClient();
            client.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));
        }
        public ServiceRequest(ProgressChangedHandler progressChangedHandler)
        {

        }
        ~ServiceRequest()
        {
        }

        /// <summary>
        /// Cancels whatever is in flight on the client last registered for this URL, then disposes
        /// it. For a URL that was never registered, the indexer throws KeyNotFoundException and the
        /// empty catch swallows it, so the call does nothing.
        /// </summary>
        public static void DiscardPreviousRequest(string ReqParamsUrl)
        {
            try
            {
                HttpClient found;
                lock (clientsOnRequest)
                    found = clientsOnRequest[ReqParamsUrl];
                using HttpClient client = found;
                // Cancelling makes the pending send in GetResponse fail, and the blocked Result
                // there rethrows it wrapped in an AggregateException.
                client.CancelPendingRequests();
                client.Dispose();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Returns null for null params. Otherwise it returns the text from
        /// DownloadFileFromHttpResponseMessage or throws. The calling thread is blocked until the
        /// send finishes or the 3-minute timeout passes.
        /// </summary>
        public string GetResponse(RequestParams ReqParams)
        {
            if (ReqParams != null)
            {
                HttpClientHandler httpClientHandler = new HttpClientHandler();
                // The handler decompresses gzip bodies, so the string reads below see plain text.
                httpClientHandler.AutomaticDecompression = DecompressionMethods.GZip;
                using HttpClient client = new HttpClient(httpClientHandler);
                {
                    // Registered before sending, so DiscardPreviousRequest can reach this client
                    // while the send below is blocked.
                    lock (clientsOnRequest)
                        clientsOnRequest[ReqParams.Url] = client;

                    client.Timeout = TimeSpan.FromMinutes(3);
                    client.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));
                    HttpMethod method = GetHttpMethod(ReqParams.Method);
                    // An eHttpMethod value outside the four handled ones maps to null, and the
                    // HttpRequestMessage constructor rejects a null method with an exception.
                    HttpRequestMessage request = new HttpRequestMessage(GetHttpMethod(ReqParams.Method), ReqParams.Url);

                    // Headers.Add validates names, so a content header such as Content-Type given
                    // here throws instead of being sent.
                    if (ReqParams.AdditionalHeaders != null && ReqParams.AdditionalHeaders.Count() > 0)
                    {
                        foreach (KeyValuePair<string, string> headerKeyValuePair in ReqParams.AdditionalHeaders)
                            request.Headers.Add(headerKeyValuePair.Key, headerKeyValuePair.Value);
                    }


                    // Tracking headers go on every request except those whose URL contains
                    // "/loginuser"; this is a case-sensitive substring test.
                    if (AppSettings.TrackingHeaders != null && AppSettings.TrackingHeaders.Count() > 0 && !ReqParams.Url.Contains("/loginuser"))
                    {
                        foreach (KeyValuePair<string, string> headerKeyValuePair in AppSettings.TrackingHeaders)
                            request.Headers.Add(headerKeyValuePair.Key, headerKeyValuePair.Value);
                    }

                    // GET and DELETE send no body; POST and PUT choose their body encoding from
                    // ContentType.
                    switch (ReqParams.Method)
                    {
                        case eHttpMethod.GET:
                            break;
                        case eHttpMethod.POST:
                        case eHttpMethod.PUT:
                            switch (ReqParams.ContentType)
                            {
                                case eContentType.JSON:
                                    // Null properties are left out and names become camelCase. For
                                    // example, {UserName = "a", Email = null} is sent as
                                    // {"userName":"a"}.
                                    string serializedString = JsonConvert.SerializeObject(ReqParams.PostData, Newtonsoft.Json.Formatting.None,
                                        new JsonSerializerSettings()
                                        {
                                            NullValueHandling = NullValueHandling.Ignore,
                                            ContractResolver = new CamelCasePropertyNamesContractResolver()
                                        });
                                    request.Content = new StringContent(serializedString, Encoding.UTF8, "application/json");
                                    break;
                                case eContentType.XML:
                                    break;
                                case eContentType.TEXT:
                                    // PostData is sent as its ToString() text, so it must not be
                                    // null.
                                    request.Content = new StringContent(ReqParams.PostData.ToString(), Encoding.UTF8, "text/plain");
                                    break;
                                case eContentType.FORMDATA:
                                    // Only an exact Dictionary<string,string> is form-encoded, not
                                    // a subclass. Any other PostData leaves the request without a
                                    // body.
                                    if (ReqParams.PostData.GetType().Equals(typeof(Dictionary<string, string>)))
                                    {
                                        if (ReqParams.PostData is Dictionary<string, string>)
                                            request.Content = new FormUrlEncodedContent(ReqParams.PostData as Dictionary<string, string>);
                                    }
                                    break;
                            }

                            break;
                        case eHttpMethod.DELETE:
                            break;
                    }
                    try
                    {
                        // Task.Run moves the async send off the caller's synchronization context
                        // while Result blocks. Failures arrive wrapped in AggregateException.
                        var response = Task.Run(() => SendAsyncRequest(client, request)).Result;
                        return (response);
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// SendAsync returns as soon as the headers arrive. The body is read in
        /// DownloadFileFromHttpResponseMessage, and the response is disposed once that text is
        /// returned.
        /// </summary>
        private async Task<string> SendAsyncRequest(HttpClient client, HttpRequestMessage request)
        {
            using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead))
            {
                return await DownloadFileFromHttpResponseMessage(response);
            }
        }
        /// <summary>
        /// Maps the app's method enum onto HttpMethod; any other value gives null.
        /// </summary>
        private static HttpMethod GetHttpMethod(eHttpMethod method)
        {
            switch (method)
            {
                case eHttpMethod.GET:
                    return HttpMethod.Get;

                case eHttpMethod.POST:
                    return HttpMethod.Post;

                case eHttpMethod.PUT:
                    return HttpMethod.Put;

                case eHttpMethod.DELETE:
                    return HttpMethod.Delete;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Same as the overload above, but the send can be cancelled through cts.
        /// </summary>
        private async Task<string> SendAsyncRequest(HttpClient client, HttpRequestMessage request, CancellationTokenSource cts)
        {
            using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cts.Token))
            {

                return await DownloadFileFromHttpResponseMessage(response);
            }
        }

        /// <summary>
        /// Turns a response into text by status. 200 and 400 return the body. 204 returns a
        /// serialized localised not-found model. 500, 404 and 403 return the body re-parsed through
        /// ExceptionResponse and serialized again. Every other status throws ApiException carrying
        /// the status and body.
        /// </summary>
        private async Task<string> DownloadFileFromHttpResponseMessage(HttpResponseMessage response)
        {
            try
            {
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    // Any status other than 200 jumps to the catch to be sorted by code, so even
                    // 201 ends in ApiException.
                    throw new Exception();
                }
                return await ReadFromHttpResponseMessage(response);
            }
            catch (Exception ex)
            {
                // A read failure on a 200 reply also lands here; it matches only the final branch
                // and becomes an ApiException.
                if (response.StatusCode == HttpStatusCode.BadRequest)
                {
                    return await ReadFromHttpResponseMessage(response);
                }
                else if (response.StatusCode == HttpStatusCode.NoContent)
                {
                    var errorModel = HttpResponseMessageExtension.ExceptionResponseForNoContent(response);
                    string jsonString = JsonConvert.SerializeObject(errorModel);
                    return jsonString;
                }
                else if (response.StatusCode == HttpStatusCode.InternalServerError || response.StatusCode == HttpStatusCode.NotFound || response.StatusCode == HttpStatusCode.Forbidden)
                {
                    try
                    {
                        // Result blocks on the async parse, and a failure there is caught below
                        // and turned into an ApiException. If the parse gives null, it serializes
                        // to the text "null".
                        var errorModel = HttpResponseMessageExtension.ExceptionResponse(response);
                        string jsonString = JsonConvert.SerializeObject(errorModel?.Result);
                        return jsonString;
                    }
                    catch
                    {
                        ApiException exception = new ApiException(ex.Message, ex);
                        exception.StatusCode = (int)response.StatusCode;
                        exception.Content = await ReadFromHttpResponseMessage(response);
                        throw exception;
                    }

                }
                else
                {
                    // Any other status, for example 401, is thrown as ApiException with the status
                    // number and body text, for callers to inspect.
                    ApiException exception = new ApiException(ex.Message, ex);
                    exception.StatusCode = (int)response.StatusCode;
                    exception.Content = await ReadFromHttpResponseMessage(response);
                    throw exception;
                }

            }
        }
        /// <summary>
        /// Reads the whole body as a string, decoded with the charset from the response headers.
        /// </summary>
        private async Task<string> ReadFromHttpResponseMessage(HttpResponseMessage response)
        {
            string content = await response.Content.ReadAsStringAsync();
            return content;
        }
    }
}
