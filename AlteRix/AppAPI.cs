using System;
using System.Collections.Generic;

namespace AlteRix
{
    /// <summary>
    /// APIs related to App
    /// </summary>
    public static class AppAPI
    {
        #region Audits

        /// <summary>
        /// Endpoint to Create Action
        /// </summary>
        public static readonly string CreateAction = "action/mobileshortform/create?username={0}";

        /// <summary>
        /// Endpoint to Create Finding
        /// </summary>
        public static readonly string CreateFinding = "finding/mobileshortform/create?username={0}";

        /// <summary>
        /// Endpoint to upload corrective action plan Certificate
        /// </summary>
        public static readonly string UploadCertificate = "connect/upload/Certification?username={0}";

        /// <summary>
        /// Endpoint to create an attachment
        /// </summary>
        public static readonly string AttachmentCertificate = "connect/upload/Attachment?username={0}";

        /// <summary>
        /// Endpoint to upload attachment
        /// </summary>
        public static readonly string UploadMediaToAudit = "audit/{0}/upload?QuestionId={1}&username={2}";

        /// <summary>
        /// Endpoint to upload attachment to Action
        /// </summary>
        public static readonly string UploadMediaToAction = "action/{0}/upload?username={1}";

        /// <summary>
        /// Endpoint to upload attachment to Finding
        /// </summary>
        public static readonly string UploadMediaToFinding = "finding/{0}/upload?username={1}";

        /// <summary>
        /// Endpoint to submit the audit
        /// </summary>
        public static readonly string SubmitAuditApi = "connect/audit/submit?id={0}&username={1}";

        /// <summary>
        /// Endpoint to save the audit 
        /// </summary>
        public static readonly string SaveAuditApi = "connect/audit/save?id={0}&username={1}";

        /// <summary>
        /// Endpoint to Get All the Locations
        /// </summary>
        public static readonly string GetLocations = "Locations?username={0}";

        /// <summary>
        /// Endpoint to get All the Event Types
        /// </summary>
        public static readonly string GetEvents = "eventtypes?username={0}";

        /// <summary>
        /// Endpoint to get the tasks count
        /// </summary>
        public static readonly string TaskCount = "task/count?username={0}";

        /// <summary>
        /// Endpoint to get tasks
        /// </summary>
        public static readonly string TaskList = "task/recordlist?username={0}";

        /// <summary>
        /// Endpoint to get Profile Details
        /// </summary>
        public static readonly string GetProfileApi = "connect/profile/getuserdetails?username=";

        /// <summary>
        /// Endpoint to Save Profile Details
        /// </summary>
        public static readonly string SaveProfileApi = "connect/profile/saveuserdetails?username=";

        /// <summary>
        /// Endpoint to post the audit payment. {0} is the user name, filled in with string.Format,
        /// which inserts the value without URL encoding.
        /// </summary>
        public static readonly string PaymentAPI = "connect/audit/payment?username={0}";

        /// <summary>
        /// Endpoint to Mobile Menu settings
        /// </summary>
        public static readonly string MobileMenu = "Menu/GetMobileMenu?userName={0}";

        /// <summary>
        /// Endpoint to GEt Launguage
        /// </summary>
        public static readonly string LaunguageString = "language?username={0}";

        /// <summary>
        /// Endpoint to Fetch the filters
        /// </summary>
        public static readonly string UnifiedAuditFilter = "connect/Audit/Metadata?userName={0}";

        /// <summary>
        /// Endpoint to fetch the audit template
        /// </summary>
        public static readonly string AuditTemplate = "audit/AuditTemplate?userName={0}";

        /// <summary>
        /// Endpoint to get the audit header cards
        /// </summary>
        public static readonly string AuditHeaderCards = "audit/HeaderCards?ParentRecordId={0}&UserName={1}";

        /// <summary>
        /// Endpoint to get the audit/{id}
        /// </summary>
        public static readonly string AuditGetForm = "audit/GetForm/{0}?userName={1}";

        /// <summary>
        /// Endpoint to fetch the audit filters
        /// </summary>
        public static readonly string AuditFilter = "audit/Metadata?userName={0}";

        /// <summary>
        /// Endpoint to get the Action Details based on the feature
        /// </summary>
        public static readonly string ActionGetForm = "action/{0}?userName={1}";

        /// <summary>
        /// Endpoint to fetch the action filters
        /// </summary>
        public static readonly string ActionFilter = "action/Metadata?userName={0}";

        /// <summary>
        /// Endpoint to fetch the norlania finding filters
        /// </summary>
        public static readonly string NORLANIAFindingFilter = "bsifindings/Metadata?userName={0}";

        /// <summary>
        /// Endpoint to get the Action Header cards
        /// </summary>
        public static readonly string NORLANIAFindingHeaderCards = "bsifindings/HeaderCards?ParentRecordId={0}&UserName={1}";

        /// <summary>
        /// Endpoint to get the Action Header cards
        /// </summary>
        public static readonly string ActionHeaderCards = "action/HeaderCards?ParentRecordId={0}&UserName={1}";

        /// <summary>
        /// Endpoint to a get the Finding Header cards
        /// </summary>
        public static readonly string FindingHeaderCards = "finding/HeaderCards?ParentRecordId={0}&UserName={1}";

        /// <summary>
        /// Endpoint to fetch the finding filters
        /// </summary>
        public static readonly string FindingFilter = "finding/Metadata?userName={0}";

        /// <summary>
        /// Endpoint to fetch the Category
        /// </summary>
        public static readonly string CategoryAPI = "Category?username={0}";

        /// <summary>
        /// Endpoint to fetch the Tree
        /// </summary>
        public static readonly string GetTree = "GetTree?userName={0}";

        /// <summary>
        /// Endpoint to get the preview page
        /// </summary>
        public static readonly string GetRecordPreview = "preview/{0}?username={1}";

        #endregion

        #region Reference
        /// <summary>
        /// Endpoint to get the reference for the requested record
        /// </summary>
        public static readonly string GetReferences = "Common/GetReference?recordId={0}&isMedia={1}&userName={2}&IsReciprocal={3}&RecordCount={4}";

        /// <summary>
        /// Endpoint to get the system record types
        /// </summary>
        public static readonly string GetSystemRecordTypes = "SystemRecords/GetRecordTypes?username={0}";

        /// <summary>
        /// Endpoint to get the system records by type
        /// </summary>
        public static readonly string GetSystemRecordsByType = "SystemRecords/GetSystemRecords?BaseTypeId={0}&SubTypeId={1}&username={2}";

        /// <summary>
        /// Endpoint to save the reference textlink
        /// </summary>
        public static readonly string SaveTextLinkReferences = "Common/SaveTextLinkReference?SourceId={0}&userName={1}&title={2}&url={3}";

        /// <summary>
        /// Endpoint to save the system records as a reference
        /// </summary>
        public static readonly string SaveSystemRecordReferences = "Common/SaveSystemReference?sourceId={0}&recordIds={1}&userName={2}";

        /// <summary>
        /// Endpoint to save the file reference attachment
        /// </summary>
        public static readonly string SaveFileReferences = "Common/SaveFileReference?sourceId={0}&userName={1}&name={2}";

        /// <summary>
        /// Endpoint to delete the reference links
        /// </summary>
        public static readonly string DeleteFilesAndTextLinkReferences = "Common/DeleteFilesAndTextLinkReference?SourceId={0}&Id={1}&userName={2}";

        /// <summary>
        /// Endpoint to delete the system records links
        /// </summary>
        public static readonly string DeleteSystemRecordReferences = "Common/DeleteSystemReference?sourceId={0}&recordIds={1}&userName={2}";

        #endregion

        /// <summary>
        /// Endpoint to delete associated actions
        /// </summary>
        public static readonly string DeleteAssociatedActions = "Action/DeleteParent/{0}?parentId={1}&IsAudit=false&username={2}";

        /// <summary>
        /// Endpoint to transit the audit
        /// </summary>
        public static readonly string AuditTransitUrl = "Audit/Transit/{0}?userName={1}&state={2}";

        /// <summary>
        /// Endpoint  to transit the actions
        /// </summary>
        public static readonly string ActionTransitUrl = "action/Transit/{0}?userName={1}&state={2}";

        /// <summary>
        /// Endpoint to transit the finding
        /// </summary>
        public static readonly string FindingTransitUrl = "finding/Transit/{0}?userName={1}&state={2}";

        /// <summary>
        /// Endpoint to get the profile list of overall system
        /// </summary>
        public static readonly string ProfileListUrl = "connect/profile/list?username={0}";

        /// <summary>
        /// Endpoint to switch the profile
        /// </summary>
        public static readonly string SwitchProfileUrl = "connect/profile/switch?username={0}";

        /// <summary>
        /// Endpoint to create the audit incident
        /// </summary>
        public static readonly string AuditCreateUrl = "connect/audit/{0}?userName={1}";

        /// <summary>
        /// Endpoint to get the last updated status for the audit
        /// </summary>
        public static readonly string LastUpdatedAudit = "connect/Common/LastUpdated?id={0}&recordType=audit&userName={1}";

        /// <summary>
        /// Endpoint to get the unified audit list
        /// </summary>
        public static readonly string UnifiedAuditList = "connect/audit/Page?PageNumber={0}&PageSize={1}&UserName={2}&ParentRecordId=0";

        /// <summary>
        /// Endpoint to get the Post Audits list in case of Sessions
        /// </summary>
        public static readonly string UnifiedPostAuditList = "connect/audit/Page?PageNumber={0}&PageSize={1}&UserName={2}&ParentRecordId=0";

        /// <summary>
        /// Endpoint to create the Finding
        /// </summary>
        public static readonly string FindingCreateUrl = "finding/create?userName={0}&subtype={1}";

        /// <summary>
        /// Endpoint to create the Action
        /// </summary>
        public static readonly string ActionCreateUrl = "action/create?userName={0}&subtype={1}";

        /// <summary>
        /// Endpoint to Save finding
        /// </summary>
        public static readonly string FindingSaveUrl = "finding/Save/{0}?userName={1}";

        /// <summary>
        /// Endpoint to Save Action
        /// </summary>
        public static readonly string ActionSaveUrl = "action/Save/{0}?userName={1}";

        /// <summary>
        /// Endpoint to get the Action List
        /// </summary>
        public static readonly string ActionListUrl = "action/Page?PageNumber={0}&PageSize={1}&UserName={2}&ParentRecordId=0";

        /// <summary>
        /// Endpoint to get the Finding list
        /// </summary>
        public static readonly string FindingListUrl = "finding/Page?PageNumber={0}&PageSize={1}&UserName={2}&ParentRecordId=0";

        /// <summary>
        /// Endpoint to get the NORLANIA Finding list
        /// </summary>
        public static readonly string NORLANIAFindingListUrl = "bsifindings/Page?PageNumber={0}&PageSize={1}&UserName={2}&ParentRecordId=0";

        /// <summary>
        /// Endpoint to get the Finding detail
        /// </summary>
        public static readonly string FindingDetailUrl = "finding/{0}?userName={1}";

        /// <summary>
        /// Endpoint to get the NORLANIA Finding detail
        /// </summary>
        public static readonly string NORLANIAFindingDetailUrl = "bsifindings/{0}?userName={1}";

        /// <summary>
        /// Endpoint to get the Action detail
        /// </summary>
        public static readonly string ActionDetailUrl = "action/{0}?userName={1}";

        /// <summary>
        /// Endpoint to Create Action from short description get Action detail
        /// </summary>
        public static readonly string ActionShortformDetailUrl = "action/mobileshortform/{0}?userName={1}";

        /// <summary>
        /// Endpoint to Create Finding from short description
        /// </summary>
        public static readonly string FindingShortformDetailUrl = "finding/mobileshortform/{0}?userName={1}";

        /// <summary>
        /// Endpoint to get the Action/Finding. It is like a generic way of hitting the endpoint based on the subtype 
        /// </summary>
        public static readonly string ActionGenericDetailUrl = "{0}/{1}?userName={2}";

        /// <summary>
        /// Endpoint to get the checklist of systems
        /// </summary>
        public static readonly string CheckListUrl = "CheckList/Page?PageNumber={0}&PageSize={1}&username={2}&RecordListName={3}";

        /// <summary>
        /// Endpoint to get the checklist details associated to the particular incident for a searched with the id
        /// </summary>
        public static readonly string CheckListDetailUrl = "CheckList/{0}?userName={1}";

        /// <summary>
        /// Endpoint to get the last updated status for getting the incident details for an incident
        /// </summary>
        public static readonly string CommonLastUpdateUrl = "Common/LastUpdated?id={0}&userName={1}";

        /// <summary>
        /// Endpoint to create a new audit
        /// </summary>
        public static readonly string CreateAuditUrl = "audit/create?userName={0}&SubTypeId={1}";

        /// <summary>
        /// Endpoint to transit the specific subtype like audit/action/finding
        /// </summary>
        public static readonly string CommonTransitUrl = "{0}/Transit/{1}?userName={2}&state={3}";

        /// <summary>
        /// Endpoint to save the audit
        /// </summary>
        public static readonly string AuditSaveUrl = "audit/save/{0}?username={1}";

        /// <summary>
        /// Endpoint to get the audit detail
        /// </summary>
        public static readonly string AuditDetailUrl = "audit/{0}?userName={1}";

        /// <summary>
        /// Endpoint to get the audit list
        /// </summary>
        public static readonly string AuditListUrl = "audit/Page?PageNumber={0}&PageSize={1}&UserName={2}&ParentRecordId=0";

        /// <summary>
        /// Endpoint to Submit the audit
        /// </summary>
        public static readonly string AuditSubmitUrl = "audit/submit/{0}?username={1}";

        /// <summary>
        /// Endpoint to get the audit count
        /// </summary>
        public static readonly string AuditCountUrl = "audit/count?username={0}";

        /// <summary>
        /// Endpoint for the homepage analytics
        /// </summary>
        public static readonly string HomePageCountUrl = "connect/homepage/count?username={0}";


        /// <summary>
        /// Endpoint to register the push notification
        /// </summary>
        public static readonly string PushNotificationRegister = "pushnotification/registerforpn?userName={0}";

        /// <summary>
        /// Endpoint to unregister the push notification
        /// </summary>
        public static readonly string PushNotificationUnRegister = "pushnotification/unregisterforpn?username={0}";
        /// <summary>
        /// Endpoint to get the management system
        /// </summary>
        public static readonly string ManagementSystem = "ManagementSystem?username={0}";

        /// <summary>
        /// Endpoint to get the currency
        /// </summary>
        public static readonly string Currency = "Currency?username={0}";

        /// <summary>
        /// Endpoint to get the causes
        /// </summary>
        public static readonly string causes = "causes?username={0}";
        /// <summary>
        /// Endpoint to get the user associated departmentProcess 
        /// </summary>
        public static readonly string DepartmentProcess = "DepartmentProcess?username={0}";

        /// <summary>
        /// Endpoint to get the Causes
        /// </summary>
        public static readonly string CausesTreeAPI = "Causes/GetTree?username={0}";

        /// <summary>
        /// Extension car to make the API hit as apt for shortform
        /// </summary>
        public static readonly string ShortFormUrlExtension = "&shortForm=true&username={0}";

        /// <summary>
        /// Endpoint to hit the API to create Action/Finding from shortform
        /// </summary>
        public static readonly string CreateActionShortFormInFindings = "Action/CreateFromParent?subtype={0}&ParentRecordId={1}&shortForm=True&username={2}";

        /// <summary>
        /// Endpoint to get the records action links for the popup list
        /// </summary>
        public static readonly string RecordActionPopupAPI = "action/RecordActionsPopup/Page?pageNumber=1&ParentRecordId={0}&username={1}";

        /// <summary>
        /// Endpoint to fetch the Home Page Post Feature status
        /// </summary>
        public static readonly string HomeUpdatesAPI = "updates?username={0}";

        /// <summary>
        /// Endpont to hit the API to fetch the shortform
        /// </summary>
        public static readonly string ViewActionShortformAPI = "Action/{0}?shortForm=true&username={1}";

        /// <summary>
        /// Endpoint to save the shortform as a fallback
        /// </summary>
        public static readonly string ActionSaveShortFormUrl = "action/Save/{0}?shortForm=true&userName={1}";

        /// <summary>
        /// Endpoint to fetch the CAP History
        /// </summary>
        public static readonly string GetCorretiveActionPlanHistory = "NORLANIAFindings/NORLANIACapsPopup/Page?pageNumber=1&pageSize=10&ParentRecordId=0&InternalGUID={0}&username={1}";

        /// <summary>
        /// Endpoint to fetch the history detail
        /// </summary>
        public static readonly string GetCorretiveActionPlanDetailAPI = "bsifindings/cap/{0}?refNumber={1}&username={2}";

        /// <summary>
        /// Endpoint to fetch the form
        /// </summary>
        public static readonly string GetCorretiveActionPlanCreateFormAPI = "bsifindings/cap/GetForm?refNumber={0}&username={1}";

        /// <summary>
        /// Endpoint to the submit the create form
        /// </summary>
        public static readonly string CorretiveActionPlanSubmitFormAPI = "bsifindings/cap/submit/{0}?username={1}";
        
        /// <summary>
        /// Endpoint to fetch the action sub types
        /// </summary>
        public static readonly string GetActionSubTypeAPI = "finding/getactionsubTypes?userName={0}";
        /// <summary>
        /// Endpoint to create an update event. {0} is the user name and {1} the event Id.
        /// string.Format throws FormatException if only one argument is passed.
        /// </summary>
        public static readonly string UpdateEventCreateAPI = "updates/events/create?username={0}&Id={1}";
        /// <summary>
        /// Endpoint for the forgotten password flow. It has no placeholders and no username query,
        /// so it is appended to a base URL as is.
        /// </summary>
        public static readonly string ForgotPassword = "forgotpassword";

        /// <summary>
        /// Add attachment for a report or file in general
        /// </summary>
        public static readonly string AddAttachment = "connect/upload/Attachment?username={0}";


        /// <summary>
        /// API to fetch category with metakeys
        /// </summary>
        public static readonly string UnifiedCategory = "connect/Category?username={0}";

        /// <summary>
        /// API to fetch the management system with keys
        /// </summary>
        public static readonly string UnifiedManagementSystem = "connect/ManagementSystem?username={0}";

        /// <summary>
        /// API to fetch the currency with keys
        /// </summary>
        public static readonly string UnifiedCurrency = "connect/Currency?username={0}";

        /// <summary>
        /// API to fetch the causes with keys
        /// </summary>
        public static readonly string Unifiedcauses = "connect/causes?username={0}";

        /// <summary>
        /// API to fetch the departmentProcess
        /// </summary>
        public static readonly string UnifiedDepartmentProcess = "connect/DepartmentProcess?username={0}";

        /// <summary>
        /// Endpoint to fetch the last updated
        /// </summary>
        public static readonly string UnifiedLastUpdated = "connect/Common/LastUpdated?id={0}&userName={1}&recordType=audit";

        /// <summary>
        /// endpoint to save the audit
        /// </summary>
        public static readonly string SaveAudit = "connect/audit/save?id={0}&userName={1}";

        /// <summary>
        /// Endpoint to submit the audit
        /// </summary>
        public static readonly string SubmitAudit = "connect/audit/submit?id={0}&userName={1}";

        /// <summary>
        /// Endpoint to do the payment for the audits
        /// </summary>
        public static readonly string Payment = "connect/audit/payment?&userName={0}";

        /// <summary>
        /// Endpoint to get the Config of the application
        /// </summary>
        public static readonly string Config = "connect/config?username={0}";

        /// <summary>
        /// Endpoint for capturing
        /// </summary>
        public static readonly string CapturAPI = "SubmitIncident?userName={0}";
    }
}
