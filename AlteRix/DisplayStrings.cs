/*
 * Defines the lookup keys for every piece of text the mobile app shows, as string constants
 * grouped into nested static classes, one class per screen or feature. The keys follow one
 * pattern: "MobileApp:", then the nested class name, a colon and the constant name. For example,
 * Audit.DueDate is "MobileApp:Audit:DueDate". Common leaves out the class segment, so
 * Common.Cancel is "MobileApp:Cancel". Callers pass a constant to the localisation lookup rather
 * than writing the literal, so the text is resolved at run time. Because these are const fields,
 * C# copies each value into every assembly that uses it, so changing a key only takes effect after
 * those assemblies are rebuilt.
 */
namespace AlteRix
{
    /// <summary>
    /// Keys of the display strings; the text of each comes from the server's language strings
    /// or, failing that, from <see cref="DefaultLanguageStrings"/> (see StringExtensionClass.Localised).
    /// </summary>
    public static class DisplayStrings
    {
        #region Common

        /// <summary>
        /// Keys shared across screens. Unlike the other groups, a key here is "MobileApp:" plus the
        /// member name with no group segment, so Common.Save is "MobileApp:Save". Two members
        /// depart from that: NoSearchResults and Ok. Members are kept in alphabetical order,
        /// ignoring case, which is why NORLANIAContinue sits between NoRecordsDownloaded and
        /// NoSearchResults.
        /// </summary>
        public static class Common
        {
            /// <summary>
            /// Each value must match a key where the localised text is held, letter for letter. A
            /// constant whose key has no entry there gets no server text for that key.
            /// </summary>
            public const string Acknowledge = "MobileApp:Acknowledge";
            public const string Add = "MobileApp:Add";
            public const string AddCorrectivePlan = "MobileApp:AddCorrectivePlan";
            public const string Allow = "MobileApp:Allow";
            public const string AuditComepleteSucess = "MobileApp:AuditComepleteSucess";
            public const string CameraPermissionRequired = "MobileApp:CameraPermissionRequired";
            public const string Cancel = "MobileApp:Cancel";
            public const string CantOpenFile = "MobileApp:CantOpenFile";
            public const string ChangeStatus = "MobileApp:ChangeStatus";
            public const string Choose = "MobileApp:Choose";
            /// <summary>
            /// Not the same key as CheckList.ChooseAction ("MobileApp:CheckList:ChooseAction"). The
            /// two are looked up separately and may carry different wording.
            /// </summary>
            public const string ChooseAction = "MobileApp:ChooseAction";
            public const string ClearAll = "MobileApp:ClearAll";
            public const string Comment = "MobileApp:Comment";
            public const string ConditionalQuestion = "MobileApp:ConditionalQuestion";
            /// <summary>
            /// Confirm and MobileAppConfirm further down are separate keys, "MobileApp:Confirm" and
            /// "MobileApp:MobileAppConfirm". Rewording one leaves the other unchanged.
            /// </summary>
            public const string Confirm = "MobileApp:Confirm";
            public const string ConfirmExit = "MobileApp:ConfirmExit";
            public const string CustomerLicenceId = "MobileApp:CustomerLicenceId";
            public const string DataNotEntered = "MobileApp:DataNotEntered";
            public const string DateClearConfirmationMsg = "MobileApp:DateClearConfirmationMsg";
            public const string Done = "MobileApp:Done";
            public const string DontAllow = "MobileApp:DontAllow";
            public const string DownloadSuccessfully = "MobileApp:DownloadSuccessfully";
            /// <summary>
            /// Error, GeneralError, ServerConnectionError and SomthingWrong are four distinct keys,
            /// so each call site shows the wording of the one it names.
            /// </summary>
            public const string Error = "MobileApp:Error";
            public const string ExceededFileSize = "MobileApp:ExceededFileSize";
            public const string FeatureNotImplemented = "MobileApp:FeatureNotImplemented";
            public const string FileDelete = "MobileApp:FileDelete";
            public const string FileManagerPermissionRequired = "MobileApp:FileManagerPermissionRequired";
            public const string FileName = "MobileApp:FileName";
            public const string FileSaveError = "MobileApp:FileSaveError";
            public const string Filter = "MobileApp:Filter";
            public const string FilterBy = "MobileApp:FilterBy";
            public const string FilterQuick = "MobileApp:FilterQuick";
            public const string FormNotAvailable = "MobileApp:FormNotAvailable";
            public const string GallaryPermissionRequired = "MobileApp:GallaryPermissionRequired";
            public const string GeneralError = "MobileApp:GeneralError";
            public const string GenericSuccess = "MobileApp:GenericSuccess";
            public const string InternalComment = "MobileApp:InternalComment";
            public const string InvalidURL = "MobileApp:InvalidURL";
            public const string ItemConfirmationMsg = "MobileApp:ItemConfirmationMsg";
            public const string MobileAppConfirm = "MobileApp:MobileAppConfirm";
            public const string MobileAppDeleteSuccess = "MobileApp:MobileAppDeleteSuccess";
            public const string MobileAppNextCategory = "MobileApp:MobileAppNextCategory";
            public const string MobileAppNextSection = "MobileApp:MobileAppNextSection";
            public const string MobileAppPrevCategory = "MobileApp:MobileAppPrevCategory";
            public const string MobileAppPrevSection = "MobileApp:MobileAppPrevSection";
            public const string ModifySearch = "MobileApp:ModifySearch";
            public const string No = "MobileApp:No";
            public const string NoCertification = "MobileApp:NoCertification";
            public const string NoData = "MobileApp:NoData";
            public const string NoFileAttach = "MobileApp:NoFileAttach";
            public const string NoInternetConnection = "MobileApp:NoInternetConnection";
            /// <summary>
            /// NoRecord and NoRecords differ by one trailing letter but are separate keys,
            /// "MobileApp:NoRecord" and "MobileApp:NoRecords". Using the wrong one gives a
            /// different text.
            /// </summary>
            public const string NoRecord = "MobileApp:NoRecord";
            public const string NoRecords = "MobileApp:NoRecords";
            public const string NoRecordsDownloaded = "MobileApp:NoRecordsDownloaded";
            public const string NORLANIAContinue = "MobileApp:NORLANIAContinue";
            /// <summary>
            /// This is the one key in Common that carries a group segment,
            /// "MobileApp:Common:NoSearchResults", so it does not follow the two-part form of its
            /// neighbours.
            /// </summary>
            public const string NoSearchResults = "MobileApp:Common:NoSearchResults";
            public const string Of = "MobileApp:Of";
            public const string Offline = "MobileApp:Offline";
            public const string OfflineSaved = "MobileApp:OfflineSaved";
            /// <summary>
            /// The member name is Ok but the key ends in upper-case "OK". Key text is taken as
            /// written, so lookups use "MobileApp:OK".
            /// </summary>
            public const string Ok = "MobileApp:OK";
            /// <summary>
            /// Gallery.OpenCamera is a separate key, "MobileApp:Gallery:OpenCamera", used from the
            /// gallery group.
            /// </summary>
            public const string OpenCamera = "MobileApp:OpenCamera";
            public const string OpenFileManager = "MobileApp:OpenFileManager";
            public const string OpenGallery = "MobileApp:OpenGallery";
            public const string OptionsEmptyAlert = "MobileApp:OptionsEmptyAlert";
            public const string PleaseComplete = "MobileApp:PleaseComplete";
            public const string ProvideInEnglish = "MobileApp:ProvideInEnglish";
            public const string RawType = "MobileApp:RawType";
            public const string ReadMore = "MobileApp:ReadMore";
            public const string RecordAddActions = "MobileApp:RecordAddActions";
            public const string RecordAddPhotos = "MobileApp:RecordAddPhotos";
            public const string RecordAddReferences = "MobileApp:RecordAddReferences";
            public const string RecordChangeStatus = "MobileApp:RecordChangeStatus";
            public const string RecordNotExist = "MobileApp:RecordNotExist";
            public const string RecordShowReferences = "MobileApp:RecordShowReferences";
            public const string RecordTitlePlaceholder = "MobileApp:RecordTitlePlaceholder";
            public const string Remove = "MobileApp:Remove";
            public const string RemoveRecords = "MobileApp:RemoveRecords";
            public const string Save = "MobileApp:Save";
            public const string SaveAlert = "MobileApp:SaveAlert";
            public const string SaveChangesAndStatusMsg = "MobileApp:SaveChangesAndStatusMsg";
            public const string SaveChangesAndStatusTitle = "MobileApp:SaveChangesAndStatusTitle";
            public const string SavedSuccessfully = "MobileApp:SavedSuccessfully";
            public const string SaveOffline = "MobileApp:SaveOffline";
            public const string SaveOnlyMsg = "MobileApp:SaveOnlyMsg";
            public const string SaveOnlyTitle = "MobileApp:SaveOnlyTitle";
            /// <summary>
            /// Three constants are named SaveToRemote: this one, Audit.SaveToRemote and
            /// OfflineSync.SaveToRemote. Their keys are "MobileApp:SaveToRemote",
            /// "MobileApp:Audit:SaveToRemote" and "MobileApp:OfflineSync:SaveToRemote", so the
            /// class prefix a caller writes decides which text appears.
            /// </summary>
            public const string SaveToRemote = "MobileApp:SaveToRemote";
            public const string Select = "MobileApp:Select";
            public const string SelectAll = "MobileApp:SelectAll";
            public const string SelectOrType = "MobileApp:SelectOrType";
            public const string SelectRecordType = "MobileApp:SelectRecordType";
            public const string ServerConnectionError = "MobileApp:ServerConnectionError";
            public const string SomthingWrong = "MobileApp:SomthingWrong";
            public const string Sort = "MobileApp:Sort";
            public const string SortBy = "MobileApp:SortBy";
            public const string Submit = "MobileApp:Submit";
            public const string Success = "MobileApp:Success";
            public const string ToProceed = "MobileApp:ToProceed";
            public const string TypeHere = "MobileApp:TypeHere";
            public const string Warning = "MobileApp:Warning";
            public const string Yes = "MobileApp:Yes";
        }

        #endregion

        #region ActionFindings

        /// <summary>
        /// From here on, every key has the form "MobileApp:&lt;class name&gt;:&lt;member name&gt;".
        /// For example, ActionFindings.New is "MobileApp:ActionFindings:New".
        /// </summary>
        public static class ActionFindings
        {
            public const string ActionType = "MobileApp:ActionFindings:ActionType";
            /// <summary>
            /// Not the same key as SwithProfile.Default. The class segment keeps
            /// "MobileApp:ActionFindings:Default" apart from "MobileApp:SwithProfile:Default".
            /// </summary>
            public const string Default = "MobileApp:ActionFindings:Default";
            public const string FindingType = "MobileApp:ActionFindings:FindingType";
            public const string ManagementSystemViewActivity = "MobileApp:ActionFindings:ManagementSystemViewActivity";
            public const string New = "MobileApp:ActionFindings:New";
            public const string OfflineState = "MobileApp:ActionFindings:OfflineState";
            public const string ViewAllActions = "MobileApp:ActionFindings:ViewAllActions";
            public const string ViewAllFindings = "MobileApp:ActionFindings:ViewAllFindings";
        }

        #endregion

        #region Actions

        /// <summary>
        /// Inside Audit, the name Actions means the string constant Audit.Actions. Code written
        /// inside Audit must write DisplayStrings.Actions to reach this class.
        /// </summary>
        public static class Actions
        {
            /// <summary>
            /// Actions, Audit and Findings each declare a CannotDelete with its own key, for
            /// example "MobileApp:Actions:CannotDelete" as against
            /// "MobileApp:Findings:CannotDelete".
            /// </summary>
            public const string CannotDelete = "MobileApp:Actions:CannotDelete";
            /// <summary>
            /// Findings.Delete is a separate key, "MobileApp:Findings:Delete".
            /// </summary>
            public const string Delete = "MobileApp:Actions:Delete";
            public const string MobileAppDelete = "MobileApp:Actions:MobileAppDelete";
            public const string MobileAppEdit = "MobileApp:Actions:MobileAppEdit";
        }

        #endregion

        #region AllActionFindings

        /// <summary>
        /// The member names here are fully spelled out, for example
        /// "MobileApp:AllActionFindings:ActionDetails". They do not overlap with the keys in
        /// ActionFindings.
        /// </summary>
        public static class AllActionFindings
        {
            public const string ActionDetails = "MobileApp:AllActionFindings:ActionDetails";
            public const string AllActions = "MobileApp:AllActionFindings:AllActions";
            public const string AllFindings = "MobileApp:AllActionFindings:AllFindings";
            public const string FindingDetails = "MobileApp:AllActionFindings:FindingDetails";
        }

        #endregion

        #region Attachments

        /// <summary>
        /// Several groups declare a Title: Attachments, Audit, CheckList, ImageViewer and
        /// MediaAttachments. Each resolves to its own key, for example
        /// "MobileApp:Attachments:Title".
        /// </summary>
        public static class Attachments
        {
            public const string Attach = "MobileApp:Attachments:Attach";
            /// <summary>
            /// UnifiedAudit.EditCertificate has the same member name but a different key,
            /// "MobileApp:UnifiedAudit:EditCertificate".
            /// </summary>
            public const string EditCertificate = "MobileApp:Attachments:EditCertificate";
            public const string FileError = "MobileApp:Attachments:FileError";
            public const string PhotosAttached = "MobileApp:Attachments:PhotosAttached";
            public const string SizeError = "MobileApp:Attachments:SizeError";
            public const string SizeTypeError = "MobileApp:Attachments:SizeTypeError";
            public const string Title = "MobileApp:Attachments:Title";
        }

        #endregion

        #region Audit

        /// <summary>
        /// The largest group. Two of its members, Actions and Findings, share names with sibling
        /// classes. Within Audit those names refer to the string constants, so code added here must
        /// qualify the classes as DisplayStrings.Actions and DisplayStrings.Findings.
        /// </summary>
        public static class Audit
        {
            /// <summary>
            /// Resolves to "MobileApp:Audit:Actions". This is text, not the Actions group of keys.
            /// </summary>
            public const string Actions = "MobileApp:Audit:Actions";
            /// <summary>
            /// AllQuestions, MobileAppAllQuestions and UnifiedAuditFilterCategory.AllQuestions are
            /// three separate keys. They end "Audit:AllQuestions", "Audit:MobileAppAllQuestions"
            /// and "UnifiedAuditFilterCategory:AllQuestions".
            /// </summary>
            public const string AllQuestions = "MobileApp:Audit:AllQuestions";
            public const string AllSections = "MobileApp:Audit:AllSections";
            public const string Answer = "MobileApp:Audit:Answer";
            public const string AnsweredQuestions = "MobileApp:Audit:AnsweredQuestions";
            public const string Ascending = "MobileApp:Audit:Ascending";
            public const string AuditActionFindingError = "MobileApp:Audit:AuditActionFindingError";
            public const string AuditCreateUpdateTitle = "MobileApp:Audit:AuditCreateUpdateTitle";
            public const string AuditDelete = "MobileApp:Audit:AuditDelete";
            public const string Back = "MobileApp:Audit:Back";
            public const string By = "MobileApp:Audit:By";
            public const string BypassCertificateNote = "MobileApp:Audit:BypassCertificateNote";
            public const string CannotDelete = "MobileApp:Audit:CannotDelete";
            public const string Complete = "MobileApp:Audit:Complete";
            public const string CreateNew = "MobileApp:Audit:CreateNew";
            public const string Decending = "MobileApp:Audit:Decending";
            /// <summary>
            /// OfflineSync.DownloadFromRemote is a separate key,
            /// "MobileApp:OfflineSync:DownloadFromRemote".
            /// </summary>
            public const string DownloadFromRemote = "MobileApp:Audit:DownloadFromRemote";
            public const string Draft = "MobileApp:Audit:Draft";
            public const string Due = "MobileApp:Audit:Due";
            public const string DueDate = "MobileApp:Audit:DueDate";
            public const string EndedOn = "MobileApp:Audit:EndedOn";
            public const string FetchFromServer = "MobileApp:Audit:FetchFromServer";
            public const string FetchFromServerDef = "MobileApp:Audit:FetchFromServerDef";
            /// <summary>
            /// Resolves to "MobileApp:Audit:Findings". This is text, not the Findings group of
            /// keys.
            /// </summary>
            public const string Findings = "MobileApp:Audit:Findings";
            public const string InProgress = "MobileApp:Audit:InProgress";
            public const string LocalToServerDef = "MobileApp:Audit:LocalToServerDef";
            public const string Location = "MobileApp:Audit:Location";
            public const string MobileAppAllQuestions = "MobileApp:Audit:MobileAppAllQuestions";
            public const string MobileAppAnsQuestions = "MobileApp:Audit:MobileAppAnsQuestions";
            public const string MobileAppNotAnsQuestions = "MobileApp:Audit:MobileAppNotAnsQuestions";
            /// <summary>
            /// HomeUpdates.Next is a separate key, "MobileApp:HomeUpdates:Next".
            /// </summary>
            public const string Next = "MobileApp:Audit:Next";
            public const string NORLANIAFindingDelete = "MobileApp:Audit:NORLANIAFindingDelete";
            public const string NORLANIAFindingsCannotDelete = "MobileApp:Audit:NORLANIAFindingsCannotDelete";
            public const string NotApplicable = "MobileApp:Audit:NotApplicable";
            public const string NoUpdate = "MobileApp:Audit:NoUpdate";
            /// <summary>
            /// OpenLocal and OpenLocalMobileApp are separate keys. OfflineSync.OpenLocal is a
            /// third, "MobileApp:OfflineSync:OpenLocal".
            /// </summary>
            public const string OpenLocal = "MobileApp:Audit:OpenLocal";
            public const string OpenLocalMobileApp = "MobileApp:Audit:OpenLocalMobileApp";
            /// <summary>
            /// OverDue and the Overdue below differ only in the case of one letter,
            /// "MobileApp:Audit:OverDue" and "MobileApp:Audit:Overdue". They remain two keys only
            /// where keys are compared case-sensitively.
            /// </summary>
            public const string OverDue = "MobileApp:Audit:OverDue";
            public const string Overdue = "MobileApp:Audit:Overdue";
            public const string PreviewAndSubmit = "MobileApp:Audit:PreviewAndSubmit";
            public const string ProgressStatus = "MobileApp:Audit:ProgressStatus";
            public const string QuestionNotApplicable = "MobileApp:Audit:QuestionNotApplicable";
            /// <summary>
            /// UnifiedAuditFilterCategory.QuestionsAnswered has the same member name but the key
            /// "MobileApp:UnifiedAuditFilterCategory:QuestionsAnswered".
            /// </summary>
            public const string QuestionsAnswered = "MobileApp:Audit:QuestionsAnswered";
            public const string RecordList = "MobileApp:Audit:RecordList";
            public const string Remark = "MobileApp:Audit:Remark";
            public const string RemoveAudit = "MobileApp:Audit:RemoveAudit";
            public const string ReportPreview = "MobileApp:Audit:ReportPreview";
            public const string SaveAsDraft = "MobileApp:Audit:SaveAsDraft";
            /// <summary>
            /// Key "MobileApp:Audit:SaveToRemote", distinct from Common.SaveToRemote and
            /// OfflineSync.SaveToRemote.
            /// </summary>
            public const string SaveToRemote = "MobileApp:Audit:SaveToRemote";
            public const string Scheduled = "MobileApp:Audit:Scheduled";
            public const string Section = "MobileApp:Audit:Section";
            public const string StartedOn = "MobileApp:Audit:StartedOn";
            public const string SubmitConfirm = "MobileApp:Audit:SubmitConfirm";
            public const string SubmitConfirmTitle = "MobileApp:Audit:SubmitConfirmTitle";
            public const string Title = "MobileApp:Audit:Title";
            public const string UnansweredQuestions = "MobileApp:Audit:UnansweredQuestions";
            public const string UpdateConfirm = "MobileApp:Audit:UpdateConfirm";
        }

        #endregion

        #region AuditDetailsSection

        /// <summary>
        /// The key segment matches the class name, for example
        /// "MobileApp:AuditDetailsSection:ToolTipText".
        /// </summary>
        public static class AuditDetailsSection
        {
            public const string AuditDetails = "MobileApp:AuditDetailsSection:AuditDetails";
            public const string Details = "MobileApp:AuditDetailsSection:Details";
            public const string GeneralInformation = "MobileApp:AuditDetailsSection:GeneralInformation";
            public const string ToolTipText = "MobileApp:AuditDetailsSection:ToolTipText";
        }

        #endregion

        #region Biometry

        /// <summary>
        /// Three keys, each ending in its member name, for example "MobileApp:Biometry:EnableFace".
        /// </summary>
        public static class Biometry
        {
            public const string EnableFace = "MobileApp:Biometry:EnableFace";
            public const string EnableTouch = "MobileApp:Biometry:EnableTouch";
            public const string ShouldEnableTouchID = "MobileApp:Biometry:ShouldEnableTouchID";
        }

        #endregion

        #region Capture

        public static class Capture
        {
            public const string PeopleInvolved = "MobileApp:Capture:PeopleInvolved";
            public const string ReportEvent = "MobileApp:Capture:ReportEvent";
            public const string SelectLocation = "MobileApp:Capture:SelectLocation";
        }

        #endregion

        #region ChangePassword

        /// <summary>
        /// Member names keep their case in the keys, so instructions resolves to
        /// "MobileApp:ChangePassword:instructions" with a lower-case last segment.
        /// </summary>
        public static class ChangePassword
        {
            public const string ConfirmNewPwd = "MobileApp:ChangePassword:ConfirmNewPwd";
            public const string ConfirmPwd = "MobileApp:ChangePassword:ConfirmPwd";
            public const string CurrentPwd = "MobileApp:ChangePassword:CurrentPwd";
            public const string Description = "MobileApp:ChangePassword:Description";
            /// <summary>
            /// The lower-case name appears as written in the key,
            /// "MobileApp:ChangePassword:instructions".
            /// </summary>
            public const string instructions = "MobileApp:ChangePassword:instructions";
            public const string MismatchError = "MobileApp:ChangePassword:MismatchError";
        }

        #endregion

        #region CheckList

        /// <summary>
        /// Its ChooseAction is not Common.ChooseAction. The keys are
        /// "MobileApp:CheckList:ChooseAction" and "MobileApp:ChooseAction".
        /// </summary>
        public static class CheckList
        {
            public const string ChooseAction = "MobileApp:CheckList:ChooseAction";
            public const string DeleteAlert = "MobileApp:CheckList:DeleteAlert";
            public const string Title = "MobileApp:CheckList:Title";
        }

        #endregion

        #region Findings

        /// <summary>
        /// Inside Audit, the name Findings means the constant Audit.Findings rather than this
        /// class.
        /// </summary>
        public static class Findings
        {
            public const string CannotDelete = "MobileApp:Findings:CannotDelete";
            public const string Delete = "MobileApp:Findings:Delete";
        }

        #endregion

        #region ForgotPassword

        public static class ForgotPassword
        {
            public const string ResetPassword = "MobileApp:ForgotPassword:ResetPassword";
        }

        #endregion

        #region Gallery

        /// <summary>
        /// Key case follows the member name, so iCloud resolves to "MobileApp:Gallery:iCloud".
        /// </summary>
        public static class Gallery
        {
            public const string ChooseFromGallery = "MobileApp:Gallery:ChooseFromGallery";
            public const string iCloud = "MobileApp:Gallery:iCloud";
            public const string NoMedia = "MobileApp:Gallery:NoMedia";
            public const string OpenCamera = "MobileApp:Gallery:OpenCamera";
        }

        #endregion

        #region Home

        /// <summary>
        /// The lower-case members audit, capture and task carry their lower case into the keys, for
        /// example "MobileApp:Home:audit".
        /// </summary>
        public static class Home
        {
            public const string audit = "MobileApp:Home:audit";
            public const string capture = "MobileApp:Home:capture";
            public const string HomeUpdatesTitle = "MobileApp:Home:HomeUpdatesTitle";
            public const string task = "MobileApp:Home:task";
            public const string WelcomeBack = "MobileApp:Home:WelcomeBack";
        }

        #endregion

        #region HomeUpdates

        /// <summary>
        /// Next and Prev here resolve under "MobileApp:HomeUpdates:", separate from Audit.Next.
        /// </summary>
        public static class HomeUpdates
        {
            public const string Next = "MobileApp:HomeUpdates:Next";
            public const string NoUpdatesAvailable = "MobileApp:HomeUpdates:NoUpdatesAvailable";
            public const string Prev = "MobileApp:HomeUpdates:Prev";
        }

        #endregion

        #region ImageViewer

        public static class ImageViewer
        {
            public const string Title = "MobileApp:ImageViewer:Title";
        }

        #endregion

        #region InfoSection

        public static class InfoSection
        {
            public const string Guidance = "MobileApp:InfoSection:Guidance";
            public const string Notes = "MobileApp:InfoSection:Notes";
        }

        #endregion

        #region Login

        /// <summary>
        /// Lower-case members such as login and forgotPassword keep their case in the keys, for
        /// example "MobileApp:Login:login".
        /// </summary>
        public static class Login
        {
            public const string Failure = "MobileApp:Login:Failure";
            public const string forgotPassword = "MobileApp:Login:forgotPassword";
            public const string InstructionSent = "MobileApp:Login:InstructionSent";
            public const string login = "MobileApp:Login:login";
            public const string NewUserRegister = "MobileApp:Login:NewUserRegister";
            public const string Password = "MobileApp:Login:Password";
            public const string ProceedToAuthenticate = "MobileApp:Login:ProceedToAuthenticate";
            public const string RememberMe = "MobileApp:Login:RememberMe";
            public const string SCMTitle = "MobileApp:Login:SCMTitle";
            public const string UnlockUsingTouchId = "MobileApp:Login:UnlockUsingTouchId";
            public const string Username = "MobileApp:Login:Username";
        }

        #endregion

        #region Logout

        /// <summary>
        /// A class named Logout sits beside the constant More.Logout. Writing DisplayStrings.Logout
        /// names this class, and DisplayStrings.More.Logout is the string "MobileApp:More:Logout".
        /// </summary>
        public static class Logout
        {
            public const string LogoutTitle = "MobileApp:Logout:LogoutTitle";
        }

        #endregion

        #region MediaAttachments

        public static class MediaAttachments
        {
            public const string Title = "MobileApp:MediaAttachments:Title";
        }

        #endregion

        #region MicroPhone

        public static class MicroPhone
        {
            public const string NoMicrophone = "MobileApp:MicroPhone:NoMicrophone";
        }

        #endregion

        #region More

        /// <summary>
        /// Lower-case changePassword and settings keep that case in their keys, for example
        /// "MobileApp:More:settings".
        /// </summary>
        public static class More
        {
            public const string changePassword = "MobileApp:More:changePassword";
            public const string Logout = "MobileApp:More:Logout";
            public const string LogoutPopup = "MobileApp:More:LogoutPopup";
            /// <summary>
            /// MyProfile.Profile is a separate key, "MobileApp:MyProfile:Profile".
            /// </summary>
            public const string Profile = "MobileApp:More:Profile";
            public const string settings = "MobileApp:More:settings";
        }

        #endregion

        #region MyProfile

        public static class MyProfile
        {
            public const string Profile = "MobileApp:MyProfile:Profile";
        }

        #endregion

        #region NotificationConfirmation

        public static class NotificationConfirmation
        {
            public const string CompatableIssue = "MobileApp:NotificationConfirmation:CompatableIssue";
            public const string DeviceNotSupported = "MobileApp:NotificationConfirmation:DeviceNotSupported";
            public const string GoogleAPIUnavailable = "MobileApp:NotificationConfirmation:GoogleAPIUnavailable";
            public const string NotificationConfirm = "MobileApp:NotificationConfirmation:NotificationConfirm";
        }

        #endregion

        #region OfflineSync

        /// <summary>
        /// Several member names here recur in other groups, such as DownloadFromRemote, OpenLocal
        /// and SaveToRemote. The "OfflineSync" segment keeps these keys distinct from the Audit and
        /// Common ones.
        /// </summary>
        public static class OfflineSync
        {
            public const string ContinueAndReplaceWeb = "MobileApp:OfflineSync:ContinueAndReplaceWeb";
            public const string DownloadAndReplaceLocal = "MobileApp:OfflineSync:DownloadAndReplaceLocal";
            public const string DownloadFromRemote = "MobileApp:OfflineSync:DownloadFromRemote";
            public const string LocalChooseOption = "MobileApp:OfflineSync:LocalChooseOption";
            public const string NoLocalUpdates = "MobileApp:OfflineSync:NoLocalUpdates";
            public const string OpenLocal = "MobileApp:OfflineSync:OpenLocal";
            public const string RemoteChooseOption = "MobileApp:OfflineSync:RemoteChooseOption";
            public const string RemoteHasUpdates = "MobileApp:OfflineSync:RemoteHasUpdates";
            public const string SaveConfirmation = "MobileApp:OfflineSync:SaveConfirmation";
            public const string SaveToRemote = "MobileApp:OfflineSync:SaveToRemote";
        }

        #endregion

        #region PaymentSection

        /// <summary>
        /// Key segments match the member names exactly as spelled, for example
        /// "MobileApp:PaymentSection:TransactionSuceessful".
        /// </summary>
        public static class PaymentSection
        {
            public const string MakePayment = "MobileApp:PaymentSection:MakePayment";
            public const string PaymenatReceiptMessage = "MobileApp:PaymentSection:PaymenatReceiptMessage";
            public const string TransactionID = "MobileApp:PaymentSection:TransactionID";
            public const string TransactionSuceessful = "MobileApp:PaymentSection:TransactionSuceessful";
        }

        #endregion

        #region PushNotification

        public static class PushNotification
        {
            public const string PermissionMessage = "MobileApp:PushNotification:PermissionMessage";
            public const string PermissionTitle = "MobileApp:PushNotification:PermissionTitle";
        }

        #endregion

        #region References

        /// <summary>
        /// Ten keys under "MobileApp:References:", each ending in its member name.
        /// </summary>
        public static class References
        {
            public const string AddURL = "MobileApp:References:AddURL";
            public const string FileTitleMandatory = "MobileApp:References:FileTitleMandatory";
            public const string NoFileAdded = "MobileApp:References:NoFileAdded";
            public const string NoRecordAdded = "MobileApp:References:NoRecordAdded";
            public const string NoURLAdded = "MobileApp:References:NoURLAdded";
            public const string ReferenceTitle = "MobileApp:References:ReferenceTitle";
            public const string SelectType = "MobileApp:References:SelectType";
            public const string SystemRecord = "MobileApp:References:SystemRecord";
            public const string Text = "MobileApp:References:Text";
            public const string UploadFile = "MobileApp:References:UploadFile";
        }

        #endregion

        #region Search

        public static class Search
        {
            public const string Placeholder = "MobileApp:Search:Placeholder";
            public const string RecentSearch = "MobileApp:Search:RecentSearch";
            public const string SearchResults = "MobileApp:Search:SearchResults";
        }

        #endregion

        #region SessionTimeout

        public static class SessionTimeout
        {
            public const string SessionTimeoutMessage = "MobileApp:SessionTimeout:SessionTimeoutMessage";
            public const string SessionTimeoutTitle = "MobileApp:SessionTimeout:SessionTimeoutTitle";
        }

        #endregion

        #region Settings

        public static class Settings
        {
            public const string DefaultLocation = "MobileApp:Settings:DefaultLocation";
            public const string NORLANIAConnectNotification = "MobileApp:Settings:NORLANIAConnectNotification";
            public const string Notification = "MobileApp:Settings:Notification";
        }

        #endregion

        #region SubmitIncident

        public static class SubmitIncident
        {
            public const string IncidentUploadConfirmation = "MobileApp:SubmitIncident:IncidentUploadConfirmation";
            public const string UnableToUpload = "MobileApp:SubmitIncident:UnableToUpload";
        }

        #endregion

        #region SwithProfile

        /// <summary>
        /// Both the class segment and the member segments are taken as written, for example
        /// "MobileApp:SwithProfile:SwithProfileTitle".
        /// </summary>
        public static class SwithProfile
        {
            public const string AlertTitle = "MobileApp:SwithProfile:AlertTitle";
            public const string Default = "MobileApp:SwithProfile:Default";
            public const string SwithProfileSuccessMessage = "MobileApp:SwithProfile:SwithProfileSuccessMessage";
            public const string SwithProfileTitle = "MobileApp:SwithProfile:SwithProfileTitle";
        }

        #endregion

        #region Task

        /// <summary>
        /// Inside DisplayStrings, this nested class hides System.Threading.Tasks.Task, so code
        /// written within DisplayStrings that needs the threading type must qualify it fully.
        /// </summary>
        public static class Task
        {
            public const string Activity = "MobileApp:Task:Activity";
            public const string DownloadPermission = "MobileApp:Task:DownloadPermission";
            public const string Information = "MobileApp:Task:Information";
            public const string Mobile = "MobileApp:Task:Mobile";
            public const string MobileAppNotSupportedAlert = "MobileApp:Task:MobileAppNotSupportedAlert";
            public const string Newest = "MobileApp:Task:Newest";
            public const string Oldest = "MobileApp:Task:Oldest";
            public const string Run = "MobileApp:Task:Run";
            public const string SupportedSystem = "MobileApp:Task:SupportedSystem";
            public const string TaskType = "MobileApp:Task:TaskType";
            public const string Web = "MobileApp:Task:Web";
            /// <summary>
            /// DisplayStrings.Task.WhenAll is the string "MobileApp:Task:WhenAll", not the
            /// threading method of the same name.
            /// </summary>
            public const string WhenAll = "MobileApp:Task:WhenAll";
        }

        #endregion

        #region TouchScreen

        public static class TouchScreen
        {
            public const string TouchTitle = "MobileApp:TouchScreen:TouchTitle";
        }

        #endregion

        #region UnifiedAudit

        /// <summary>
        /// The UnifiedAudit, UnifiedAuditFilterCategory and UnifiedAuditQuestion classes each use
        /// their own class name as the key segment, so their keys never collide.
        /// </summary>
        public static class UnifiedAudit
        {
            public const string Change = "MobileApp:UnifiedAudit:Change";
            /// <summary>
            /// Not Attachments.EditCertificate. This key is
            /// "MobileApp:UnifiedAudit:EditCertificate".
            /// </summary>
            public const string EditCertificate = "MobileApp:UnifiedAudit:EditCertificate";
            public const string EditCompany = "MobileApp:UnifiedAudit:EditCompany";
        }

        #endregion

        #region UnifiedAuditFilterCategory

        /// <summary>
        /// These keys are kept apart from Audit's by the class segment, so AllQuestions here is
        /// "MobileApp:UnifiedAuditFilterCategory:AllQuestions".
        /// </summary>
        public static class UnifiedAuditFilterCategory
        {
            public const string AllQuestions = "MobileApp:UnifiedAuditFilterCategory:AllQuestions";
            public const string QuestionsAnswered = "MobileApp:UnifiedAuditFilterCategory:QuestionsAnswered";
            public const string QuestionsNotAnswered = "MobileApp:UnifiedAuditFilterCategory:QuestionsNotAnswered";
        }

        #endregion

        #region UnifiedAuditQuestion

        /// <summary>
        /// Three keys, for example "MobileApp:UnifiedAuditQuestion:Completed".
        /// </summary>
        public static class UnifiedAuditQuestion
        {
            public const string AllCategory = "MobileApp:UnifiedAuditQuestion:AllCategory";
            public const string Completed = "MobileApp:UnifiedAuditQuestion:Completed";
            public const string NotCompleted = "MobileApp:UnifiedAuditQuestion:NotCompleted";
        }

        #endregion
    }
}
