/*
 * Keeps media attachments captured offline in one Realm list per audit and later posts them to the
 * server, alongside direct uploads of certificate and category attachments. SaveLocally creates
 * the audit's list on first use and appends to it; UploadLocalMedia walks the list in order,
 * posting each item through CallUploadMediaAPIAsync to a path from GetAPIPath and removing only
 * the items that were accepted. Query helpers filter saved attachments by parent type, question
 * and action or finding ID. Every request carries authorization, license and user name headers
 * plus any tracking headers from AppSettings.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RestSharp;
using System.Collections.Generic;
using System.Linq;

namespace AlteRix
{
    public class MediaUploadManager
    {
        /// <summary>
        /// Stamps the question and action or finding IDs onto the caller's attachment object
        /// itself; GetAPIPath and GetSavedObjects later read these fields back.
        /// </summary>
        public static void SaveLocally(int auditID, int questionID, int auditFindingID, AuditDetailAttachments media, MediaParentType type)
        {
            AuditDetailMedia localMedia = new AuditDetailMedia
            {
                MediaAttachment = media,
                MediaTypeEnum = type
            };
            localMedia.MediaAttachment.QuestionId = questionID;
            localMedia.MediaAttachment.ReferencedEntityId = auditFindingID;

            AuditDetailMediaList list = GetLocalListForAuditID(auditID);

            // The list is created only for an audit's first saved item; later saves append to the
            // same list.
            if (list == null)
            {
                list = CreateListInDatabase(auditID);
            }

            // Adding to a managed Realm list must happen inside a write transaction, so the add
            // runs through RealmManager.Update.
            RealmManager.Update(() => list.MediaList.Add(localMedia));
        }

        /// <summary>
        /// Completion is called on every path that returns normally, including the early exit, and
        /// it reports neither success nor failure.
        /// </summary>
        public static async Task UploadLocalMedia(int auditID, Action completion)
        {
            AuditDetailMediaList list = GetLocalListForAuditID(auditID);

            // A missing list or one holding zero items ends at once.
            if (list == null || list.MediaList?.Count <= 0)
            {
                completion();
                return;
            }

            // Uploaded items are collected and removed after the loop, because removing from
            // MediaList while the foreach enumerates it would break the enumeration.
            List<AuditDetailMedia> removeList = new List<AuditDetailMedia>();

            foreach (var item in list.MediaList)
            {
                string apiPath = GetAPIPath(item.MediaTypeEnum, auditID, item.MediaAttachment.QuestionId, item.MediaAttachment.ReferencedEntityId);

                MediaAttachmentResponse response = await CallUploadMediaAPIAsync(item.MediaAttachment, apiPath);

                // A null response (any exception or an empty body) or any returned error stops the
                // loop. For three items where the second fails, only the first is removed; the
                // second and third stay saved for a later run.
                if (response == null || response.Errors?.Count > 0)
                {
                    break;
                }

                removeList.Add(item);
            }

            foreach (var item in removeList)
            {
                // Each removal runs in its own write transaction.
                RealmManager.Update(() => list.MediaList.Remove(item));
            }

            completion();
        }

        /// <summary>
        /// The tag is parsed as an integer audit ID; a non-numeric tag throws, the empty catch
        /// swallows it, and nothing is deleted. Otherwise the audit's whole list object is deleted
        /// by its primary key.
        /// </summary>
        public static void DeleteDataWithAuditTag(string auditTag)
        {
            try
            {
                AuditDetailMediaList mediaList = GetLocalListForAuditID(int.Parse(auditTag));
                if (mediaList == null)
                {
                    return;
                }

                RealmManager.DeleteObject<AuditDetailMediaList>(GetMediaTagWithAuditID(int.Parse(auditTag)));
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Only items whose parent type is Audit are searched, and only the first item matching
        /// file name, size and title is removed.
        /// </summary>
        public static void DeleteDataWithAuditTag(int auditID, AuditDetailAttachments attachment)
        {
            AuditDetailMediaList mediaList = GetLocalListForAuditID(auditID);
            if (mediaList == null)
            {
                return;
            }

            AuditDetailMedia exits = mediaList.MediaList.Where(item => item.MediaTypeEnum == MediaParentType.Audit).ToList().Find(x => x.MediaAttachment.FileName == attachment.FileName && x.MediaAttachment.FileSize == attachment.FileSize && x.MediaAttachment.Title == attachment.Title);
            if (exits != null)
            {
                RealmManager.Update(() => mediaList.MediaList.Remove(exits));
            }
        }

        /// <summary>
        /// Returns null when the audit has no saved list, but an empty list when a list exists and
        /// nothing matches.
        /// </summary>
        public static List<AuditDetailAttachments> GetSavedObjects(MediaParentType type, int auditID, int questionID = 0, int actionFindingID = 0)
        {
            AuditDetailMediaList mediaList = GetLocalListForAuditID(auditID);
            if (mediaList == null)
            {
                return null;
            }

            List<AuditDetailAttachments> attachmentList = new List<AuditDetailAttachments>();

            List<AuditDetailMedia> actionTypeItems = new List<AuditDetailMedia>();
            actionTypeItems = mediaList.MediaList.Where(item => item.MediaTypeEnum == type).ToList();

            foreach (var item in actionTypeItems)
            {
                attachmentList.Add(item.MediaAttachment);
            }

            // Action and Finding filter on ReferencedEntityId, so the default actionFindingID of 0
            // matches items saved with 0. Other types apply a question filter only when questionID
            // is non-zero: Audit with questionID 5 returns only attachments whose QuestionId is 5.
            switch (type)
            {
                case MediaParentType.Action:
                    return attachmentList.Where(item => item.ReferencedEntityId == actionFindingID).ToList();
                case MediaParentType.Finding:
                    return attachmentList.Where(item => item.ReferencedEntityId == actionFindingID).ToList();
                default:
                    if (questionID != 0)
                    {
                        return attachmentList.Where(item => item.QuestionId == questionID).ToList();
                    }

                    return attachmentList;
            }
        }

        /// <summary>
        /// Maps the null result for an audit with no list to 0.
        /// </summary>
        public static int GetSavedObjectCount(MediaParentType type, int auditID, int questionID = 0, int actionFindingID = 0)
        {
            List<AuditDetailAttachments> attachmentList = GetSavedObjects(type, auditID, questionID, actionFindingID);

            if (attachmentList != null)
            {
                return attachmentList.Count;
            }

            return 0;
        }

        /// <summary>
        /// The Audit path is formatted with the audit ID, question ID and user name; Action and
        /// Finding use the reference ID and user name. Any other type gives an empty string with no
        /// base URL.
        /// </summary>
        public static string GetAPIPath(MediaParentType type, int auditID, int qId, int referenceID)
        {
            switch (type)
            {
                case MediaParentType.Audit:
                    return SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.UploadMediaToAudit, auditID, qId, SharedAppManager.Instance.UserName);
                case MediaParentType.Action:
                    return SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.UploadMediaToAction, referenceID, SharedAppManager.Instance.UserName);
                case MediaParentType.Finding:
                    return SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.UploadMediaToFinding, referenceID, SharedAppManager.Instance.UserName);
                default:
                    return "";
            }
        }

        /// <summary>
        /// Posts one attachment as a multipart body and deserializes the reply. Redirects are not
        /// followed and the HTTP status is never checked, so failure shows only through the body's
        /// Errors, or through null when anything throws, including JSON that cannot be parsed.
        /// </summary>
        public static async Task<MediaAttachmentResponse> CallUploadMediaAPIAsync(AuditDetailAttachments attachment, string path)
        {
            try
            {
                HttpResponseMessage response = new HttpResponseMessage();
                string title = attachment.Title;
                // A null, empty or whitespace-only title is replaced by the localized image viewer
                // title.
                if (string.IsNullOrEmpty(title) || string.IsNullOrWhiteSpace(title))
                { title = StringExtensionClass.Localised(DisplayStrings.ImageViewer.Title); }
                var handler = new HttpClientHandler() { AllowAutoRedirect = false };
                HttpClient httpClient = new HttpClient(handler);
                HttpClient client = httpClient;
                var content = new MultipartFormDataContent();
                var contentByte = new ByteArrayContent(attachment.MediaData);
                string mime = GettMimeTypeFromExtension(attachment.FileName);
                contentByte.Headers.ContentType = MediaTypeHeaderValue.Parse(mime);
                contentByte.Headers.ContentLength = attachment.MediaData.Length;
                // The part is marked inline with the file name, and its form name is the title
                // wrapped in literal quote characters.
                contentByte.Headers.ContentDisposition = new ContentDispositionHeaderValue("inline")
                {
                    FileName = attachment.FileName,
                    Name = "\"" + title + "\""
                };
                content.Add(contentByte);
                // The client is created fresh for each call, so these default headers never pile
                // up across uploads.
                client.DefaultRequestHeaders.Add("CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId);
                client.DefaultRequestHeaders.Add("Authorization", SharedAppManager.Instance.AccessToken);
                client.DefaultRequestHeaders.Add("Username", SharedAppManager.Instance.UserName);
                if (AppSettings.TrackingHeaders != null && AppSettings.TrackingHeaders.Count() > 0) {
                    foreach (KeyValuePair<string, string> header in AppSettings.TrackingHeaders)
                    client.DefaultRequestHeaders.Add(header.Key, header.Value);
                }

                response = await client.PostAsync(path, content);
                var modelS = await response.Content.ReadAsStringAsync();

                MediaAttachmentResponse model = JsonConvert.DeserializeObject<MediaAttachmentResponse>(modelS);
                return model;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Builds a synchronous certificate upload and returns null on any exception, including
        /// those thrown from GetCertificateAttachmentResponse.
        /// </summary>
        public static CertificateAttachmentResponse CallUploadDataAPIAsync(CertificateOptions options)
        {
            var url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.UploadCertificate, SharedAppManager.Instance.UserName);
            try
            {
                var client = new RestClient(url);
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);
                request.AddHeader("Authorization", SharedAppManager.Instance.AccessToken);
                request.AddHeader("CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId);
                request.AddHeader("Username", SharedAppManager.Instance.UserName);
                if (AppSettings.TrackingHeaders != null && AppSettings.TrackingHeaders.Count() > 0)
                {
                    foreach (KeyValuePair<string, string> header in AppSettings.TrackingHeaders)
                        request.AddHeader(header.Key, header.Value);
                }

                // In-memory file bytes are used first. Without them, the file is downloaded from
                // options.Url. With neither, no file is attached, but the form parameters are
                // still sent as multipart. A null options object throws at options.Url and ends in
                // null.
                if (options?.Attachment?.FileData != null)
                {
                    request.AddFile("File", options.Attachment.FileData, options.Attachment.FileName, GettMimeTypeFromExtension(options.Attachment.FileName));
                }
                else
                {
                    if (options.Url != null)
                    {
                        // Blocking on Result holds the calling thread until the download
                        // completes; a failed download surfaces as an exception that the catch
                        // turns into null.
                        byte[] data = DownloadAttachment(options.Url).Result;
                        request.AddFile("File", data, options.Attachment.FileName, GettMimeTypeFromExtension(options.Attachment.FileName));
                    }
                    else
                    {
                        request.AlwaysMultipartFormData = true;
                    }
                }

                return GetCertificateAttachmentResponse(request, client, options);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Adds any tracking headers, then returns the bytes that the DownloadDataCompleted handler
        /// stored, not the value of the awaited task.
        /// </summary>
        public static async Task<byte[]> DownloadAttachment(string Url)
        {
            byte[] data = null;
            WebClient webClient = new WebClient();
            if (AppSettings.TrackingHeaders != null && AppSettings.TrackingHeaders.Count() > 0)
            {
                foreach (KeyValuePair<string, string> header in AppSettings.TrackingHeaders)
                    webClient.Headers.Add(header.Key, header.Value);
            }
            webClient.DownloadDataCompleted += (s, e) =>
             {
                 data = e.Result;
             };
            var uri = new Uri(Url);
            await webClient.DownloadDataTaskAsync(uri);
            return data;
        }

        /// <summary>
        /// Sends the three certification IDs as strings, with Audit_Id and CertificationNumber as
        /// given, then executes the request synchronously and deserializes its body. Exceptions
        /// propagate to the caller's catch.
        /// </summary>
        private static CertificateAttachmentResponse GetCertificateAttachmentResponse(RestRequest request, RestClient client, CertificateOptions options)
        {
            request.AddParameter("Audit_Id", options.UploadParams.Audit_Id);
            request.AddParameter("BusinessVariable_Id", options.UploadParams.BusinessVariable_Id.ToString());
            request.AddParameter("BusinessProfileAnswerCertification_Id", options.UploadParams.BusinessProfileAnswerCertification_Id.ToString());
            request.AddParameter("Certification_Id", options.UploadParams.Certification_Id.ToString());
            request.AddParameter("CertificationNumber", options.UploadParams.CertificationNumber);

            IRestResponse response = client.Execute(request);
            CertificateAttachmentResponse responseObj = JsonConvert.DeserializeObject<CertificateAttachmentResponse>(response.Content);
            return responseObj;
        }

        /// <summary>
        /// Unlike CallUploadDataAPIAsync, this always attaches the supplied bytes and always forces
        /// multipart. A null file name makes the MIME lookup throw, which ends in null.
        /// </summary>
        public static CertificateAttachmentResponse CallUploadDataAPIAsyncEdit(byte[] data, CertificateOptions certificateOptions)
        {
            var url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.UploadCertificate, SharedAppManager.Instance.UserName);
            try
            {
                var client = new RestClient(url);
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);
                request.AddHeader("Authorization", SharedAppManager.Instance.AccessToken);
                request.AddHeader("CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId);
                request.AddHeader("Username", SharedAppManager.Instance.UserName);
                if (AppSettings.TrackingHeaders != null && AppSettings.TrackingHeaders.Count() > 0)
                {
                    foreach (KeyValuePair<string, string> header in AppSettings.TrackingHeaders)
                        request.AddHeader(header.Key, header.Value);
                }

                request.AddFile("File", data, certificateOptions?.Attachment?.FileName, GettMimeTypeFromExtension(certificateOptions?.Attachment?.FileName));
                request.AlwaysMultipartFormData = true;

                return GetCertificateAttachmentResponse(request, client, certificateOptions);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Chooses the file source in the same order as the certificate upload, then adds the
        /// audit, entity type and entity ID parameters and posts to the AddAttachment URL.
        /// </summary>
        public static CategoryAttachmentResponse CallAttachmentDataAPIAsync(AttachmentUpload uploadParams, AuditDetailAttachments attachment)
        {
            var url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.AddAttachment, SharedAppManager.Instance.UserName);
            try
            {
                var client = new RestClient(url);
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);
                request.AddHeader("Authorization", SharedAppManager.Instance.AccessToken);
                request.AddHeader("CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId);
                request.AddHeader("Username", SharedAppManager.Instance.UserName);
                if (AppSettings.TrackingHeaders != null && AppSettings.TrackingHeaders.Count() > 0)
                {
                    foreach (KeyValuePair<string, string> header in AppSettings.TrackingHeaders)
                        request.AddHeader(header.Key, header.Value);
                }

                if (attachment?.FileData != null)
                {
                    request.AddFile("File", attachment?.FileData, attachment.FileName, GettMimeTypeFromExtension(attachment.FileName));
                }
                else
                {
                    // A null attachment passes the null-conditional check above but throws here,
                    // so the method returns null.
                    if (attachment.Url != null)
                    {
                        byte[] data = DownloadAttachment(attachment.Url).Result;
                        request.AddFile("File", data, attachment.FileName, GettMimeTypeFromExtension(attachment.FileName));
                    }
                    else
                    {
                        request.AlwaysMultipartFormData = true;
                    }
                }
                request.AddParameter("Audit_Id", uploadParams.Audit_Id);
                request.AddParameter("EntityType", uploadParams.EntityType);
                request.AddParameter("Entity_Id", uploadParams.Entity_Id.ToString());
                IRestResponse response = client.Execute(request);
                CategoryAttachmentResponse responseObj = JsonConvert.DeserializeObject<CategoryAttachmentResponse>(response.Content);
                return responseObj;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null when no list object is stored under the audit's tag.
        /// </summary>
        private static AuditDetailMediaList GetLocalListForAuditID(int auditID)
        {
            AuditDetailMediaList list = RealmManager.GetObject<AuditDetailMediaList>(GetMediaTagWithAuditID(auditID));
            return list;
        }

        /// <summary>
        /// RealmManager.Add writes with update enabled, so an existing list under the same tag
        /// would be replaced by this empty one.
        /// </summary>
        private static AuditDetailMediaList CreateListInDatabase(int auditID)
        {
            AuditDetailMediaList list = new AuditDetailMediaList
            {
                Tag = GetMediaTagWithAuditID(auditID)
            };

            RealmManager.Add(list);

            return list;
        }

        /// <summary>
        /// This tag is the primary key shared by every lookup, creation and deletion of an audit's
        /// media list.
        /// </summary>
        private static string GetMediaTagWithAuditID(int auditID)
        {
            return Constants.LocallySavedMediaTag + SharedAppManager.Instance.GetDatabaseTag(auditID);
        }
        /// <summary>
        /// Matching is case-insensitive and defaults to image/jpeg: "clip.mov" gives
        /// video/quicktime, while "scan.jpg", "doc.pdf" and a name without an extension all give
        /// image/jpeg.
        /// </summary>
        public static string GettMimeTypeFromExtension(string fileName)
        {
            string extension = Path.GetExtension(fileName);
            if (extension.Equals(".jpeg", StringComparison.OrdinalIgnoreCase))
            {
                return "image/jpeg";
            }

            if (extension.Equals(".png", StringComparison.OrdinalIgnoreCase))
            {
                return "image/png";
            }

            if (extension.Equals(".MOV", StringComparison.OrdinalIgnoreCase))
            {
                return "video/quicktime";
            }

            return extension.Equals(".MP4", StringComparison.OrdinalIgnoreCase) ? "video/mp4" : "image/jpeg";
        }
    }
}
