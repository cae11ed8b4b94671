/*
 * Loads the detail of one action or finding from the server and exposes it to a detail screen as
 * counts, rows and cell view models. The constructor fixes the content type, and GetURL uses it to
 * pick the URL template. GetActionFindingDetails runs the blocking request on a background task,
 * stores the detail model in responseModel, then calls the completion. Every reader after that
 * reads responseModel and treats null as "not loaded yet", returning zero, null or an empty
 * wrapper.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AlteRix {
    public class ActionFindingDetailViewModel {

        #region Variables
        /// <summary>
        /// Stays null until a fetch succeeds; a failed fetch leaves the previous value in place
        /// rather than clearing it.
        /// </summary>
        private ActionFindingDetailModel responseModel;
        private ActionFindingType contentType;

        #endregion

        #region Public methods

        public ActionFindingDetailViewModel(ActionFindingType type) {
           
            contentType = type;
        }

        #region Service Methods
        
        /// <summary>
        /// Runs synchronously, so it must not be called on the UI thread; GetActionFindingDetails
        /// wraps it in a task for that reason.
        /// </summary>
        private ActionFindingDetailResponseModel CallActionFindingDetailApi(int identifier)
        {
            try
            {
                // The token, licence id and platform are read from the shared app state on each
                // call, so a token refreshed between calls is picked up.
                var additionalHeaders = new Dictionary<string, string>
                {
                    {"Authorization", SharedAppManager.Instance.AccessToken},
                    {"CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId},
                    { "Platform","Mobile"}
                    
                };

                var response = Services.RequestHelper.GetResponse<ActionFindingDetailResponseModel>(new Services.RequestParams()
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(GetURL(), identifier, SharedAppManager.Instance.UserName),

                    AdditionalHeaders = additionalHeaders,

                    Method = Services.eHttpMethod.GET,

                    ContentType = Services.eContentType.JSON,

                }, false);

                return response;
            }
            catch (Exception)
            {
                // Any failure (network, parsing, missing shared state) becomes null, which the
                // caller reads as "nothing to store".
                return null;
            }
        }
        
        #endregion
        
        /// <summary>
        /// ActionDetailUrl is only the fallback for content types other than Action and Finding.
        /// </summary>
        private string GetURL() {
            var url = AppAPI.ActionDetailUrl;
            switch(contentType) {
                case ActionFindingType.Action:
                    url = AppAPI.ActionShortformDetailUrl;
                    break;
                case ActionFindingType.Finding:
                    url = AppAPI.FindingShortformDetailUrl;
                    break;
            }
            return url;
        }

        /// <summary>
        /// Because this is async void, callers cannot await it or catch its exceptions; they learn
        /// of completion only through the callback.
        /// </summary>
        public async void GetActionFindingDetails(int identifier,  Action completion)
        {
            await Task.Factory.StartNew(() => {
                ActionFindingDetailResponseModel response = CallActionFindingDetailApi(identifier);
                // Both the response and its detail model must be present, so a response with an
                // empty body leaves responseModel unchanged.
                if (response != null && response.GetDetailModel() != null)
                {
                    
                    responseModel = response.GetDetailModel();
                }
            });
            // Runs after the background work finishes, on the context captured at the await, and
            // runs even when the request failed, so the callback must check the counts itself.
            completion();
        }

        public IList<AuditDatafield> GetDataFields() {
            return responseModel?.DataFields;
        }

        public AuditDetailActionFinding GetResponseModel() {
            // Wraps responseModel even when it is still null, so the result is never null but may
            // hold no data.
            return GetAuditDetailActionFinding(responseModel);
        }
        #endregion
        public AuditDetailActionFinding GetAuditDetailActionFinding(ActionFindingDetailModel actionFindingDetailModel)
        {
            AuditDetailActionFinding auditDetailActionFinding = new AuditDetailActionFinding(actionFindingDetailModel);

            return auditDetailActionFinding;
        }

        public AuditDatafield GetDataFieldAtIndex(int index)
        {
            // Returns null before loading or when index is past the end; index must not be
            // negative.
            if(responseModel != null && responseModel.DataFields != null) {
                if(index < responseModel.DataFields.Count) {
                    return responseModel.DataFields[index];
                }
            }
            return null;
        }

        public int RowCount() {
            return responseModel != null && responseModel.DataFields != null ? responseModel.DataFields.Count : 0;
        }

        public int GetActionsCount() {
            return responseModel != null && responseModel.Actions != null ? responseModel.Actions.Count : 0;
        }

        public int GetAttachmentCount() {
            return 0;
        }

        public int GetMediaCount() {
            return responseModel != null && responseModel.MediaAttachment != null ? responseModel.MediaAttachment.Count : 0;
        }

        public List<AuditDetailAttachments> GetMediaAttachments() {
            return responseModel?.MediaAttachment;
        }



        public ActionFindingDetailTVCellViewModel GetDetailCellViewModel(int index) {
            if (responseModel != null && responseModel.DataFields != null) {
                if (index < responseModel.DataFields.Count) {
                    AuditDatafield auditField = responseModel.DataFields[index];
                    // Fields without a value get no cell view model, so callers must handle null
                    // even for an in-range index.
                    if(auditField.Value != null) {                                   
                        return new ActionFindingDetailTVCellViewModel(auditField,true);
                    }
                }                
            }
            return null;
        }
    }



}
