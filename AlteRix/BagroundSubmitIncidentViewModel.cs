/*
 * Sends locally stored incidents to the server in the background. It reads the pending incident
 * rows and gets one access token from the first row's user name and decrypted stored password. For
 * each row it turns the saved JSON back into a SubmitIncidentViewModel and posts it, then records
 * the server's incident id against the local row. It then uploads that incident's attached files
 * one request at a time and finally deletes the local file rows and, if that works, the incident
 * row. The SubmitIncident, IncidentFile and media upload objects are fields, reused across every
 * row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using System.IO;
using AlteRix.Models;


namespace AlteRix
{
    public class BagroundSubmitIncidentViewModel
    {
        private readonly SubmitIncident submitIncident = new SubmitIncident();
        private AccessTokenResponseModel accessTokenResponseModel;
        private AccessTokenViewModel accessTokenViewModel = new AccessTokenViewModel();
        private SubmitIncidenceMediaViewModel submitIncidenceMediaViewModel = new SubmitIncidenceMediaViewModel();
        private IncidentFile incidentFile = new IncidentFile();
        private ResponseModel responseModel;

        public async void BagroundSubmitIncidentWithFiles()
        {
            var incidentId = 0;

            var incidents = submitIncident.GetIncidents();
            if (incidents != null && incidents.Count > 0)
            {
                // Only the first pending row's credentials are used, so every row is sent under
                // this single token, while each row's own user name and licence id still go to the
                // submit and upload calls.
                accessTokenViewModel = new AccessTokenViewModel()
                {
                    grant_type = "password",
                    username = incidents[0].UserName,
                    password = EMA.CryptLib.Crypto.Decrypt(accessTokenViewModel.GetUserPassword(incidents[0].UserName, incidents[0].CustomerLicenseId)),
                    customerLicenseId = incidents[0].CustomerLicenseId
                };

                // With no token nothing is submitted, and all rows stay stored for a later run.
                accessTokenResponseModel = accessTokenViewModel.FetchAccessToken(accessTokenViewModel);
                if (accessTokenResponseModel != null)
                {
                    for (int i = 0; i < incidents.Count; i++)
                    {
                        // IncidentData holds the JSON written by
                        // SubmitIncidentViewModel.InsertIncident, so it turns back into the same
                        // view model type.
                        var submitIncidentViewModel = JsonConvert.DeserializeObject<SubmitIncidentViewModel>(incidents[i].IncidentData);
                        var incidentResponse = submitIncidentViewModel.SubmitIncident("Bearer " + accessTokenResponseModel.access_token, incidents[i].CustomerLicenseId, incidents[i].UserName);

                        // A null response or missing details skips the file uploads, but the local
                        // cleanup below the block still runs for this row.
                        if (incidentResponse?.IncidentDetails != null)
                        {
                            incidentId = incidentResponse?.IncidentDetails.Id ?? 0;
                            // Stores the server id on the local row, linking the local ID to the
                            // incident it became on the server.
                            submitIncident.UpdateIncident(incidents[i].ID, incidentId); //To keep track which record we have updated in db. 
                            var incidentFileData = incidentFile.QueryData(incidents[i].ID);
                            if (incidentFileData != null && incidentFileData.Count > 0)
                            {
                                for (int j = 0; j < incidentFileData.Count; j++)
                                {
                                    //Send multipart.
                                    ImageData objImageData = new ImageData()
                                    {
                                        Name = incidentFileData[j].Name,
                                        Stream = incidentFileData[j].Stream,
                                        Mime = incidentFileData[j].Mime,
                                        Extension = incidentFileData[j].Extension,
                                    };
                                    // UploadMedia sends only Images[0], so the list is replaced
                                    // with a one-item list and each file goes in its own request.
                                    submitIncidenceMediaViewModel.Images = new List<ImageData>() { objImageData };
                                    // Awaited, so one incident's files upload strictly in order
                                    // and the next file starts only after the previous response
                                    // has been parsed.
                                    responseModel = await submitIncidenceMediaViewModel.UploadMedia(incidentId,incidents[i].UserName, incidents[i].CustomerLicenseId, "Bearer " + accessTokenResponseModel.access_token);
                                   
                                    // Only files whose response lists no errors are marked as
                                    // uploaded; a failed file keeps its unmarked state.
                                    if (!responseModel.Errors.Any()) //No errors
                                    {
                                        incidentFile.UpdateIncidentFile(incidentFileData[j].ID);
                                    }

                                }
                            }
                        }

                        // Removal is keyed on the local incident ID, and the incident row is
                        // deleted only when the file deletion reports true.
                        var incdeleted = incidentFile.DeleteIncidentFile(incidents[i].ID);// IncidentId from DB.
                        if (incdeleted == true)
                        {
                            submitIncident.DeleteIncident(incidents[i].ID, incidentId);
                        }
                    }
                }
            }
        }
    }
}
