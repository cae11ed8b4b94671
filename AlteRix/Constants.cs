using System.Collections.Generic;

namespace AlteRix
{
    /// <summary>
    /// Constants of the App: tags under which records are kept in the local database, folders and field types
    /// </summary>
    public static class Constants
    {
        #region Database tags

        public const int ActionFilterTag = 1;
        public const int ActionForms = 2;
        public const int ActionHeaderCardTag = 3;
        public const int ActionSubTypeTag = 4;
        public const int ActionsDownloadedList = 5;
        public const int ActionsListTag = 6;
        public const int ActionsToFindings = 7;
        public const int AuditCheckListTag = 8;
        public const int AuditFilterTag = 9;
        public const int AuditForms = 10;
        public const int AuditHeaderCardTag = 11;
        public const int AuditListCountTag = 12;
        public const int AuditListTag = 13;
        public const int AuditSearchCheckListTag = 14;
        public const int AuditTaskCountTag = 15;
        public const int AuditsDownloadedList = 16;
        public const int CategoriesTag = 17;
        public const int CategoryTag = 18;
        public const int CausesTag = 19;
        public const int CurrencyTag = 20;
        public const int DeptProcessTag = 21;
        public const int FidingsListTag = 22;
        public const int FindingFilterTag = 23;
        public const int FindingForms = 24;
        public const int FindingsDownloadedList = 25;
        public const int FindingsHeaderCardTag = 26;
        public const int GetTreeTag = 27;
        public const int HomeMenuTag = 28;
        public const int HomeUpdatesTag = 29;
        public const int LocallySavedActionFindingTag = 30;
        public const int LocallySavedMediaTag = 31;
        public const int LocationTag = 32;
        public const int ManagementTag = 33;
        public const int NORLANIAActionsFilterTag = 34;
        public const int NORLANIAFidingsListTag = 35;
        public const int NORLANIAFindingFilterTag = 36;
        public const int NORLANIAFindingsDownloadedList = 37;
        public const int NORLANIAFindingsHeaderCardTag = 38;
        public const int OfflineActionsToFinding = 39;
        public const int ProfileListAPITag = 40;
        public const int SystemRecordResultsTag = 41;
        public const int SystemRecordTypesTag = 42;
        public const int TaskFilterTag = 43;
        public const int TaskListCountTag = 44;
        public const int TaskListTag = 45;
        public const int UnifiedAuditFilterTag = 46;
        public const int UnifiedAuditListTag = 47;

        #endregion

        #region Files

        /// <summary>
        /// Folder (under the app's files) that holds the attachments of a record, one sub-folder per record id
        /// </summary>
        public const string AttachmentsLocDir = "Attachments";

        /// <summary>
        /// Sub-folder of <see cref="AttachmentsLocDir"/> for the attachments of a record that is not saved yet
        /// </summary>
        public const string RecordTempAttachmentsDir = "TempRecord";

        /// <summary>
        /// Authority of the app's file provider
        /// </summary>
        public const string FileProvider = "com.norlania.connect.provider";

        /// <summary>
        /// External files folder of the app, set when Home starts
        /// </summary>
        public static string storagePath;

        #endregion

        #region Session

        /// <summary>
        /// Customer licence ids the user has logged in with
        /// </summary>
        public static List<string> AllCustomerLicenseIds => SharedAppManager.Instance.AllCustomerLicenseIds;

        /// <summary>
        /// Whether the face id dialog was shown in this run
        /// </summary>
        public static bool IsFirstTimeDialogFaceId;

        /// <summary>
        /// Whether the notification dialog was shown in this run
        /// </summary>
        public static bool IsFirstTimeDialogNotification;

        #endregion

        #region Status and field types

        /// <summary>
        /// Status names of actions and findings
        /// </summary>
        public static class ActionFindingStatus
        {
            public const string OPEN = "Open";
            public const string INPROGRESS = "In Progress";
            public const string COMPLETE = "Complete";
            public const string DELETED = "Deleted";
        }

        /// <summary>
        /// Field types of the data fields of audits, actions and findings
        /// </summary>
        public static class AuditDataFieldType
        {
            public const string DataFieldSequence = "DataFieldSequence";
            public const string DataFieldTitle = "DataFieldTitle";
            public const string DataFieldDisplayState = "DataFieldDisplayState";
            public const string DataFieldUnitOfMeasure = "DataFieldUnitOfMeasure";
            public const string DataFieldCause = "DataFieldCause";
            public const string DataFieldCategory = "DataFieldCategory";
            public const string DataFieldOrganisationUnit = "DataFieldOrganisationUnit";
            public const string DataFieldPrivateOrganisationUnit = "DataFieldPrivateOrganisationUnit";
            public const string DataFieldManagementSystemCategory = "DataFieldManagementSystemCategory";
            public const string DataFieldPickList = "DataFieldPickList";
            public const string DataFieldHtml = "DataFieldHtml";
            public const string DataFieldlongString = "DataFieldLongString";
        }

        #endregion
    }
}
