/*
 * Uploads incident media to a remote endpoint one file at a time, or saves it to local rows to be
 * uploaded later. UploadImages and UploadMedia turn their input into ImageData items, add them to
 * mediaSource, take mediaSource.items as the queue and call UploadQueuedImages. That fetches the
 * head item's data and passes it to SendDataToAPI, which posts it through the UploadMedia overload
 * and, on success, removes the head and starts the next item. The instance fields incidentId,
 * completionHandler, queuedUploadMediaList and Images carry state between these calls, and each
 * new call overwrites them. ImageData holds one item's bytes and derives its Mime and IsVideo
 * values from the extension.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Android.Graphics;
using AlteRix;
using Newtonsoft.Json;

namespace SYDALIX
{
    public class SubmitIncidenceMediaViewModel
    {
        /// <summary>
        /// Collects the items to process; its items list feeds the upload queue and the data fetch
        /// in FetchMediaDataSync.
        /// </summary>
        SelectedMediaCollectionViewSource mediaSource = new SelectedMediaCollectionViewSource();
        /// <summary>
        /// Holds the single item that the UploadMedia overload posts, as Images[0]; SendDataToAPI
        /// replaces it before each post.
        /// </summary>
        public List<ImageData> Images { get; set; }

        /// <summary>
        /// Called as (success, title, message) by SendDataToAPI and SaveIncident to report the
        /// outcome.
        /// </summary>
        Action<bool, string, string> completionHandler;

        /// <summary>
        /// Stored so that each queued item posted from a fetch callback goes to the same incident.
        /// </summary>
        int incidentId;
        /// <summary>
        /// Index 0 is the item being uploaded, and it is removed only after the server accepts it.
        /// On failure it stays, so calling UploadQueuedImages again retries from that item.
        /// </summary>
        List<CustomMedia> queuedUploadMediaList;
        ResponseModel responseModel;
        /// <summary>
        /// Set by UploadImages after duplicates are removed; SaveIncident and FetchMediaDataSync
        /// read it and need it to be non-null.
        /// </summary>
        public List<ImageData> MediaItems { get; set; }
        /// <summary>
        /// Returns true only when index is in range, FileName is non-null and its extension is .mov
        /// or .mp4 in any case. For example "clip.MP4" gives ".MP4" and true, while "clip.3gp"
        /// gives false even though SetMimeType treats 3gp as video. A null list or an out-of-range
        /// index gives false instead of throwing.
        /// </summary>
        public static bool IsVideo(int index, List<AuditDetailAttachments> MediaAttachementList)
        {
            if (MediaAttachementList != null && index >= 0 && index < MediaAttachementList.Count)
            {
                string fileName = MediaAttachementList[index].FileName;
                if (fileName != null)
                {
                    string extension = Path.GetExtension(fileName);
                    if (extension.Equals(".MOV", StringComparison.OrdinalIgnoreCase) ||
                        extension.Equals(".MP4", StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Distinct uses default equality, and ImageData does not override Equals, so only repeated
        /// references to the same object are dropped. Each item goes to AddVideo or AddImage by the
        /// IsVideo flag that the ImageData constructor set.
        /// </summary>
        public void UploadImages(List<ImageData> mediaArray, int incidentId, Action<bool, string, string> completion)
        {
            this.incidentId = incidentId;
            this.completionHandler = completion;
            MediaItems = mediaArray.Distinct().ToList();

            foreach (var media in MediaItems)
            {
                if (media.IsVideo)
                {
                    mediaSource.AddVideo(media);
                }
                else
                {
                    mediaSource.AddImage (media);
                }
            }
            // Upload starts at once with the head of the queue, and the result is reported later
            // through completion.
            queuedUploadMediaList = mediaSource.items;
            UploadQueuedImages();
        }

        /// <summary>
        /// Builds an ImageData for each attachment and queues it for upload. FileName and MediaData
        /// must be non-null, because LastIndexOf and Length are read from them.
        /// </summary>
        public void UploadMedia(List<AuditDetailAttachments> mediaArray, int incidentId, Action<bool, string, string> completion)
        {
            this.incidentId = incidentId;
            this.completionHandler = completion;

            for (int i = 0; i < mediaArray.Count; i++)
            {
                AuditDetailAttachments auditDetailAttachment = mediaArray[i];
                // The extension includes the dot: "photo.jpg" gives ".jpg". FileExtension is used
                // only when the name has no dot. A name such as "photo." yields ".", because the
                // dot alone already has length 1.
                int dotIndex = auditDetailAttachment.FileName.LastIndexOf(".");
                string ext = dotIndex >= 0 ? auditDetailAttachment.FileName.Substring(dotIndex) : null;
                if (ext == null)
                    ext = auditDetailAttachment.FileExtension;
                else
                {
                    ext = ext.Length > 0 ? ext : auditDetailAttachment.FileExtension;
                }
               ImageData image = new ImageData(auditDetailAttachment.FileName, auditDetailAttachment.MediaData,
                ext, IntPtr.Zero,
                auditDetailAttachment.MediaData.Length, auditDetailAttachment.ThumbnailUrl);

                image.Title = auditDetailAttachment.Title;
                // Video status comes from the file name through IsVideo, not from the MIME type.
                // SetMimeType then recomputes IsVideo from the MIME type, and it stays true for
                // .mov and .mp4.
                if (IsVideo(i, mediaArray))
                {
                    image.IsVideo = true;
                    image.SetMimeType(image.Extension);
                    mediaSource.AddVideo(image);
                }
                else
                {
                    mediaSource.AddImage(image);
                }
            }
            queuedUploadMediaList = mediaSource.items;
            UploadQueuedImages();
        }

        //This method will upload images for queued images.
        public void UploadQueuedImages() {
            // An empty or null queue starts nothing, and completionHandler is never called in that
            // case.
            if (queuedUploadMediaList!=null && queuedUploadMediaList.Any())
            {
                // The FetchData callback supplies the head item's data, which is then posted for
                // the stored incidentId.
                queuedUploadMediaList[0].FetchData((data) =>
                {
                    SendDataToAPI(data, incidentId);
                });
            }
        }

        /// <summary>
        /// Reports its result only through completionHandler. Images is replaced so that the
        /// UploadMedia overload posts exactly this item.
        /// </summary>
        public async void SendDataToAPI(ImageData objImageData, int incidentId)
        {
            Images = new List<ImageData> { objImageData };

            try
            {
                // An exception here reports a general error and leaves the queue unchanged.
                responseModel = await UploadMedia(incidentId, SharedAppManager.Instance.UserName, SharedAppManager.Instance.CustomerLicenseId, SharedAppManager.Instance.AccessToken);
            }
            catch (Exception)
            {
                this.completionHandler(false, DisplayStrings.Common.Error.Localised(), DisplayStrings.Common.GeneralError.Localised());
                return;
            }

            // Success means a non-null response with an empty Errors list; Errors must be non-null
            // for this check.
            if (responseModel != null && responseModel.Errors.Count == 0)
            {
                if (queuedUploadMediaList != null && queuedUploadMediaList.Count > 0)
                {
                    // The head is removed before the next item starts. With three queued items
                    // this makes three posts in sequence and one success call at the end.
                    queuedUploadMediaList.RemoveAt(0);
                    if (queuedUploadMediaList.Count > 0)
                    {
                        UploadQueuedImages();
                    }
                    else
                    {
                        this.completionHandler(true, DisplayStrings.Common.Success.Localised(), SharedAppManager.Instance.LangStrings["MobileApp:Submissions:Successful"]);
                    }
                }
            }
            else if (responseModel.Errors.Any())
            {
                // error handling
                this.completionHandler(false, DisplayStrings.Login.Failure.Localised(), responseModel.Errors[0].Message);
            }
            else
            {
                this.completionHandler(false, DisplayStrings.Login.Failure.Localised(), "Image Upload Failed");
            }
        }

        /// <summary>
        /// Saves MediaItems as local IncidentFile rows marked not uploaded. An incidentId of 0 or
        /// less does nothing, and completion is not called then. With no media, the "submit when
        /// online" message is reported at once.
        /// </summary>
        public void SaveIncident(int incidentId, Action<bool, string, string> completion)
        {
            this.completionHandler = completion;
            if (incidentId > 0)
            {
                // save to db
                if (MediaItems != null && MediaItems.Any())
                {
                    // Waits until data has been fetched for every item before writing any rows.
                    this.FetchMediaDataSync((List<ImageData> dataArray) =>
                    {
                        if (dataArray != null && dataArray.Any())
                        {
                            // Rows are written on a task, so completionHandler runs on that task's
                            // thread and not on the caller's.
                            Task.Factory.StartNew(() => {
                                int totalCount = 0;
                                int totalSaved = 0;
                                totalCount = dataArray.Count;

                                for (int i = 0; i < dataArray.Count; i++)
                                {
                                    IncidentFile file = new IncidentFile
                                    {
                                        IncidentID = incidentId,
                                        Stream = dataArray[i].Stream,
                                        Name = dataArray[i].Name,
                                        Mime = dataArray[i].Mime,
                                        Extension = dataArray[i].Extension,
                                        IsUploaded = false,
                                        CreatedOn = DateTime.Now,
                                        ModifiedOn = DateTime.Now
                                    };

                                    // A returned row count above 0 counts as saved.
                                    int row = file.InsertData(file);
                                    if (row > 0)
                                    {
                                        totalSaved++;
                                    }
                                }

                                // Success is reported as true either way; only the message
                                // differs. For example, if 3 of 4 rows insert, the UnableToUpload
                                // message is sent.
                                if (totalCount == totalSaved)
                                {
                                    this.completionHandler(true, "", SharedAppManager.Instance.LangStrings["MobileApp:Submit:When:Online"]);
                                }
                                else
                                {
                                    this.completionHandler(true, "", DisplayStrings.SubmitIncident.UnableToUpload.Localised());
                                }
                            });
                        }
                    });
                }
                else
                {
                    this.completionHandler(true, "", SharedAppManager.Instance.LangStrings["MobileApp:Submit:When:Online"]);
                }
            }
        }

        /// <summary>
        /// Adds every MediaItem to mediaSource through AddImage, videos included, then calls
        /// FetchData on each of mediaSource.items. The handler fires once, on the callback that
        /// brings the count to MediaItems.Count, and it receives MediaItems rather than the fetched
        /// objects. If fewer callbacks arrive, it never fires.
        /// </summary>
        public void FetchMediaDataSync (MediaDataFetchCompletion completionHandler)
        {
            foreach (var media in MediaItems)
            {
                mediaSource.AddImage(media);
            }

            if (mediaSource.items != null && mediaSource.items.Any())
            {
                int cachedImageCount = 0;
                foreach (var img in mediaSource.items)
                {
                    img.FetchData((data) =>
                    {
                        cachedImageCount++;
                        if (MediaItems.Count == cachedImageCount)
                        {
                            completionHandler(this.MediaItems);
                        }
                    });
                }
            }
        }
        /// <summary>
        /// Receives the list that FetchMediaDataSync passes once all fetch callbacks have counted
        /// up.
        /// </summary>
        public delegate void MediaDataFetchCompletion(List<ImageData> dataArray);

        /// <summary>
        /// Posts Images[0] as multipart form data to the base URL followed by
        /// "submitincident/{incidentId}/file", so an incidentId of 42 targets
        /// ".../submitincident/42/file". It returns the deserialized response. On any exception it
        /// returns the empty ResponseModel created at the start.
        /// </summary>
        public async Task<ResponseModel> UploadMedia(int incidentId, string UserName, string CustomerLicenseId, string AccessToken)
        {
            HttpResponseMessage response;
            var model = new ResponseModel();
            try
            {
                using (var client = new HttpClient())
                {
                    string format = "yyyy-MM-ddTHH:mm:ss";
                    // The multipart boundary is built from the current time in invariant culture.
                    using (var content = new MultipartFormDataContent("Upload----" + DateTime.Now.ToString(CultureInfo.InvariantCulture)))
                    {
                        var stamp = DateTime.Now.ToString(format);
                        // The file name is "File" followed by the yyyy-MM-ddTHH:mm:ss stamp and
                        // the item's extension, for example "File<stamp>.jpg". The form field name
                        // is the same without the extension.
                        var fileName = "File" + stamp + Images[0].Extension;
                        var inputName = "File" + stamp;

                        // The outer content carries its own disposition and media type, and the
                        // file part below repeats the same name and filename.
                        content.Headers.Add("Content-Disposition", string.Format("form-data; name=\"{0}\"; filename=\"{1}\"", inputName, fileName));
                        content.Headers.ContentType.MediaType = "multipart/form-data";

                        // The part wraps the item's byte array in a new MemoryStream, so Stream
                        // must be non-null.
                        var fileContent = new StreamContent(new MemoryStream(Images[0].Stream));
                        fileContent.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data")
                        {
                            Name = inputName,
                            FileName = fileName
                        };
                        // The part is sent as application/octet-stream whatever the item's Mime
                        // value is.
                        fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");

                        content.Add(fileContent);

                        try
                        {

                            // These headers go on a client created for this one request, so they
                            // are added once per post.
                            client.DefaultRequestHeaders.Add("CustomerLicenseId", CustomerLicenseId);
                            client.DefaultRequestHeaders.Add("Platform", "Platform");
                            client.DefaultRequestHeaders.Add("Authorization", AccessToken);
                            client.DefaultRequestHeaders.Add("Username", UserName);

                            // Any configured tracking headers are added after the fixed ones.
                            if (AppSettings.TrackingHeaders != null && AppSettings.TrackingHeaders.Count() > 0)
                            {
                                foreach (KeyValuePair<string, string> item in AppSettings.TrackingHeaders)
                                {
                                    client.DefaultRequestHeaders.Add(item.Key, item.Value);
                                }
                            }

                            using (response = await client.PostAsync(SharedAppManager.Instance.GetMSABaseURL() + "submitincident/" + incidentId + "/file", content))
                            {
                                var result = await response.Content.ReadAsStringAsync();
                                // The body is deserialized whatever the status code is. A body
                                // that is not valid JSON throws and is caught below.
                                model = JsonConvert.DeserializeObject<ResponseModel>(result.ToString());
                            }
                        }
                        catch (Exception)
                        {
                            return model;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return model;
        }
    }

    /// <summary>
    /// Holds one media item's name, bytes, extension, length, URL, optional bitmap and title, plus
    /// the Mime and IsVideo values derived from the extension.
    /// </summary>
    public class ImageData
    {
        public bool IsVideo { get; set; }
        public string Name { get; set; }
        public byte[] Stream { get; set; }
        public string Mime { get; set; }
        public string Extension { get; set; }
        public IntPtr Byte { get; set; }
        public int Length { get; set; }
        public string Url { get; set; }
        public Bitmap MediaBitmap { get; set; }
        public string Title { get; set; }


        /// <summary>
        /// A null extension is passed on as "", which gives an empty Mime and IsVideo false.
        /// </summary>
        public ImageData(string name, byte[] stream, string extension, IntPtr bytePtr, int length, string url = "")
        {
            Url = url;
            Name = name;
            Stream = stream;
            Extension = extension;
            Byte = bytePtr;
            Length = length;
            SetMimeType(extension == null? "" : extension);
        }

        /// <summary>
        /// Removes every dot, then matches the whole remaining text, ignoring case. For example
        /// ".png" becomes "png" and gives image/png, while "jpg" gives an empty Mime because only
        /// "jpeg" is listed. Unlike SetMimeType, it leaves IsVideo unchanged.
        /// </summary>
        public void SetMimeTypeForExtension(string extensionStr)
        {
            string mime = string.Empty;
            string extension = string.Empty;
            if (extensionStr.Contains("."))
            {
                extension = extensionStr.Replace(".", "");
            }
            else
            {
                extension = extensionStr;
            }

            if (extension.Equals("jpeg", StringComparison.OrdinalIgnoreCase))
            {
                mime = "image/jpeg";
            }
            else if (extension.Equals("png", StringComparison.OrdinalIgnoreCase))
            {
                mime = "image/png";
            }
            else if (extension.Equals("gif", StringComparison.OrdinalIgnoreCase))
            {
                mime = "image/gif";
            }
            else if (extension.Equals("MOV", StringComparison.OrdinalIgnoreCase))
            {
                mime = "video/quicktime";
            }
            else if (extension.Equals("3gp", StringComparison.OrdinalIgnoreCase))
            {
                mime = "video/3gpp";
            }
            else if (extension.Equals("MP4", StringComparison.OrdinalIgnoreCase))
            {
                mime = "video/mp4";
            }
            else if (extension.Equals(".3gp", StringComparison.OrdinalIgnoreCase))
            {
                mime = "video/3gpp";
            }
            else if (extension.Equals(".asf", StringComparison.OrdinalIgnoreCase))
            {
                mime = "video/x-ms-asf";
            }
            else if (extension.Equals(".avi", StringComparison.OrdinalIgnoreCase))
            {
                mime = "video/x-msvideo";
            }
            else if (extension.Equals(".m4u", StringComparison.OrdinalIgnoreCase))
            {
                mime = "video/vnd.mpegurl";
            }
            else if (extension.Equals(".m4v", StringComparison.OrdinalIgnoreCase))
            {
                mime = "video/x-m4v";
            }
            else if (extension.Equals(".mov", StringComparison.OrdinalIgnoreCase))
            {
                mime = "video/quicktime";
            }
            else if (extension.Equals(".mpe", StringComparison.OrdinalIgnoreCase))
            {
                mime = "video/mpeg";
            }
            else if (extension.Equals(".mpeg", StringComparison.OrdinalIgnoreCase))
            {
                mime = "video/mpeg";
            }
            else if (extension.Equals(".mpg", StringComparison.OrdinalIgnoreCase))
            {
                mime = "video/mpeg";
            }
            else if (extension.Equals(".mpg4", StringComparison.OrdinalIgnoreCase))
            {
                mime = "video/mp4";
            }
            else if (extension.Equals(".mkv", StringComparison.OrdinalIgnoreCase))
            {
                mime = "video/x-matroska";
            }
            else if (extension.Equals(".webm", StringComparison.OrdinalIgnoreCase))
            {
                mime = "video/webm";
            }
            else if (extension.Equals(".wmv", StringComparison.OrdinalIgnoreCase))
            {
                mime = "video/x-ms-wmv";
            }
            Mime = mime;
        }
        /// <summary>
        /// The first five checks are substring matches on the lowercased text, so ".JPG" gives
        /// image/jpeg and "movie.mov" gives video/quicktime. The remaining checks need an exact
        /// dotted extension such as ".avi". The first match wins, and an extension that matches
        /// nothing gives an empty Mime. The argument must be non-null.
        /// </summary>
        public void SetMimeType(string extension)
        {
            string type = extension.ToLower();
            string mime = string.Empty;

            if (type.Contains("jpeg".ToLower()) || type.Contains("jpg".ToLower()))
            {
                mime = "image/jpeg";
            }
            else if (type.Contains("png".ToLower()))
            {
                mime = "image/png";
            }
            else if (type.Contains("gif".ToLower()))
            {
                mime = "image/gif";
            }
            else if (type.Contains("MOV".ToLower()))
            {
                mime = "video/quicktime";
            }
            else if (type.Contains("MP4".ToLower()))
            {
                mime = "video/mp4";
            }
            else if (extension.Equals(".3gp", StringComparison.OrdinalIgnoreCase))
            {
                mime = "video/3gpp";
            }
            else if (extension.Equals(".asf", StringComparison.OrdinalIgnoreCase))
            {
                mime = "video/x-ms-asf";
            }
            else if (extension.Equals(".avi", StringComparison.OrdinalIgnoreCase))
            {
                mime = "video/x-msvideo";
            }
            else if (extension.Equals(".m4u", StringComparison.OrdinalIgnoreCase))
            {
                mime = "video/vnd.mpegurl";
            }
            else if (extension.Equals(".m4v", StringComparison.OrdinalIgnoreCase))
            {
                mime = "video/x-m4v";
            }
            else if (extension.Equals(".mpe", StringComparison.OrdinalIgnoreCase))
            {
                mime = "video/mpeg";
            }
            else if (extension.Equals(".mpeg", StringComparison.OrdinalIgnoreCase))
            {
                mime = "video/mpeg";
            }
            else if (extension.Equals(".mpg", StringComparison.OrdinalIgnoreCase))
            {
                mime = "video/mpeg";
            }
            else if (extension.Equals(".mpg4", StringComparison.OrdinalIgnoreCase))
            {
                mime = "video/mp4";
            }
            else if (extension.Equals(".mkv", StringComparison.OrdinalIgnoreCase))
            {
                mime = "video/x-matroska";
            }
            else if (extension.Equals(".webm", StringComparison.OrdinalIgnoreCase))
            {
                mime = "video/webm";
            }
            else if (extension.Equals(".wmv", StringComparison.OrdinalIgnoreCase))
            {
                mime = "video/x-ms-wmv";
            }
            Mime = mime;
            // IsVideo is recomputed on every call, so any value set by hand earlier is overwritten
            // here.
            IsVideo = Mime.Contains("video");
            Console.WriteLine("Video-->"+ Mime);
        }

    }
}
