/*
 * Uploads one media file for a server incident as multipart form data. Only the first item in
 * Images is sent, so callers set Images to a one-item list before each call. The request carries
 * licence id, authorization and user name headers plus any configured tracking headers and posts
 * to the incident's file endpoint. The JSON reply body becomes the returned ResponseModel. Each
 * call creates its own handler and client and disposes the client with its content.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using System.IO;
using System.Threading.Tasks;
using AlteRix.Models;

namespace AlteRix
{
    public class SubmitIncidenceMediaViewModel
    {
        public List<ImageData> Images { get; set; }

        public async Task<ResponseModel> UploadMedia(int incidentId, string UserName, string CustomerLicenseId, string AccessToken)
        {
            HttpResponseMessage response = new HttpResponseMessage();
            ResponseModel model = new ResponseModel();
            // Redirects are not followed, so a redirect reply comes back as the response and its
            // body is what gets parsed.
            HttpClientHandler handler = new HttpClientHandler() { AllowAutoRedirect = false };

            using (HttpClient client = new HttpClient(handler))
            {
                using (var content = new MultipartFormDataContent())
                {
                    // Stream holds the whole file as bytes, and Content-Length is set from the
                    // array length.
                    var contentByte = new ByteArrayContent(Images[0].Stream);
                    contentByte.Headers.ContentType = MediaTypeHeaderValue.Parse(Images[0].Mime);
                    contentByte.Headers.ContentLength = Images[0].Stream.Length;
                    contentByte.Headers.ContentDisposition = new ContentDispositionHeaderValue("inline")
                    {
                        FileName = Images[0].Name,
                        Name = "\"" + Images[0].Title + "\"",
                    };
                    content.Add(contentByte, "file", "post" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") + Images[0].Extension);

                    //AddHeaders to client
                    client.DefaultRequestHeaders.Add("CustomerLicenseId", CustomerLicenseId);
                    // The token is sent exactly as passed, so the caller includes "Bearer ".
                    client.DefaultRequestHeaders.Add("Authorization", AccessToken);
                    client.DefaultRequestHeaders.Add("Username", UserName);

                    // Tracking headers are optional and are added only when configured.
                    if (AppSettings.TrackingHeaders != null && AppSettings.TrackingHeaders.Count() > 0)
                    {
                        foreach (var header in AppSettings.TrackingHeaders)
                            client.DefaultRequestHeaders.Add(header.Key, header.Value);
                    }

                    try
                    {
                        // The status code is not checked; success or failure is read only from the
                        // parsed body.
                        response = await client.PostAsync(SharedAppManager.Instance.GetMSABaseURL() + "submitincident/" + incidentId.ToString() + "/file", content);
                        var modelS = await response.Content.ReadAsStringAsync();
                        model = JsonConvert.DeserializeObject<ResponseModel>(modelS.ToString());
                    }
                    catch (Exception ex)
                    {
                        // Request and parse failures reach the caller.
                        throw ex;
                    }
                    return model;

                }
            }
        }
    }
}
