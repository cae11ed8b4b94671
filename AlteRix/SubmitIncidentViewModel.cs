/*
 * Holds one captured incident and handles sending it. Its public members form the JSON payload.
 * SubmitIncident posts the object itself, and InsertIncident stores it as JSON in a SubmitIncident
 * row, which BagroundSubmitIncidentViewModel later turns back into this type and posts.
 * SetPeopleInvolved stamps creation date and user and builds the people list. mediaAttachments is
 * edited by index through RemovePhotos and UpdatePhotos.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlteRix.Models;
using AlteRix.Services;
using Newtonsoft.Json;
using Plugin.Connectivity;


namespace AlteRix
{
    public class SubmitIncidentViewModel
    {
        /// <summary>
        /// Private, so Json.NET leaves it out of the stored incident JSON.
        /// </summary>
        private SQLiteHelper sQLiteHelper = SQLiteHelper.getObject;
        public string EventTypeKey { get; set; }
        public string Description { get; set; }
        public string CreatedDate { get; set; }
        public string CreatedBy { get; set; }
        public GeoDataModel GeoData { get; set; }
        public string OccurrenceDateTime { get; set; }
        public PeopleInvolvedModel PeopleInvolved { get; set; }
        public List<LocationFilterAPI> Locations { get; set; }


        public LocationResponseModel GetLocations(string username)
        {
            try
            {
                Dictionary<string, string> requestHeaders = new Dictionary<string, string> { { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId }, { "Authorization", SharedAppManager.Instance.AccessToken } };
                LocationResponseModel locationResponse = RequestHelper.GetResponse<LocationResponseModel>(
                    new RequestParams
                    {
                        Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.GetLocations, username),
                        AdditionalHeaders = requestHeaders,
                        Method = eHttpMethod.GET,
                        ContentType = eContentType.JSON
                    }, false);
                return locationResponse;

            }
            catch (Exception e)
            {
                // Exceptions reach the caller instead of becoming null.
                throw e;
            }
        }

        public IncidentResponseModel SubmitIncident(string accessToken, string customerLicenseId, string username)
        {
            try
            {
                // The token is sent exactly as passed, so the background submitter includes
                // "Bearer " itself.
                Dictionary<string, string> requestHeaders = new Dictionary<string, string> { { "CustomerLicenseId", customerLicenseId }, { "Authorization", accessToken }, { "Platform", "Mobile" } };
                var incidentResponse = RequestHelper.GetResponse<IncidentResponseModel>
                (new RequestParams
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.CapturAPI, username),
                    AdditionalHeaders = requestHeaders,
                    Method = eHttpMethod.POST,
                    PostData = this,
                    ContentType = eContentType.JSON
                }, false);
                return incidentResponse;
            }
            catch (Exception)
            {
                // Any exception becomes null; the background submitter then skips file uploads for
                // that incident.
                return null;
            }
        }
        public void SetPeopleInvolved(List<string> peopleInvolved)
        {
            // Local time to the minute in yyyy-MM-dd HH:mm format; this method is what sets
            // CreatedDate and CreatedBy.
            CreatedDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
            CreatedBy = SharedAppManager.Instance.UserName;

            // Null or empty input gives an empty list, so PeopleInvolved is never null after this
            // call; each name becomes one entry with only FullName set.
            if (peopleInvolved != null && peopleInvolved.Any())
            {
                var outorgStructure = new List<OutOrgStructureModel>();

                foreach (string name in peopleInvolved)
                {
                    var outorgModel = new OutOrgStructureModel()
                    {
                        FullName = name
                    };
                    outorgStructure.Add(outorgModel);
                }

                PeopleInvolved = new PeopleInvolvedModel()
                {
                    OutOrgStructure = outorgStructure
                };
            }
            else
            {
                PeopleInvolved = new PeopleInvolvedModel()
                {
                    OutOrgStructure = new List<OutOrgStructureModel>()
                };
            }
        }

        /// <summary>
        /// A public field, which Json.NET serialises by default, so the attachment list is part of
        /// the stored incident JSON.
        /// </summary>
        public List<AuditDetailAttachments> mediaAttachments = new List<AuditDetailAttachments>();

        public int InsertIncident()
        {
            // Stored as not uploaded with server id 0; the background submitter fills in the
            // server id after a successful post.
            var submitIncident = new SubmitIncident()
            {
                UserName = SharedAppManager.Instance.UserName,
                CustomerLicenseId = SharedAppManager.Instance.CustomerLicenseId,
                IncidentData = JsonConvert.SerializeObject(this), // Covert Model Data To String.
                IsUploaded = false,
                CreatedOn = DateTime.Now,
                ModifiedOn = DateTime.Now,
                EntropyIncidentId = 0
            };

            return submitIncident.InsertData(submitIncident);
        }

        public void RemovePhotos(int photoIndex, System.Action completion)
        {
            // Throws if photoIndex is out of range; completion runs only after the removal.
            mediaAttachments.RemoveAt(photoIndex);
            completion();
        }

        public void UpdatePhotos(int photoIndex, AuditDetailAttachments attachmentData, System.Action completion)
        {
            // Replaces the entry at photoIndex, which must already exist; completion runs
            // afterwards.
            mediaAttachments[photoIndex] = attachmentData;
            var _attachmentData = mediaAttachments[photoIndex];
            _attachmentData.MediaData = attachmentData.MediaData;
            _attachmentData.ThumbnailData = attachmentData.ThumbnailData;
            completion();
        }
    }
}
