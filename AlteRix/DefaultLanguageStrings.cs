/*
 * Holds a static English fallback table that maps display-string keys to their text. Most keys are
 * constants of the nested DisplayStrings classes, grouped by screen in regions. The Login region
 * also holds two literal string keys. Most values are plain text, but some carry a {0} placeholder
 * and are composite format strings. The table is built once, when the class is first used, and
 * every read of LangStrings returns that same Dictionary instance.
 */
using System.Collections.Generic;

namespace AlteRix
{
    /// <summary>
    /// English text of each display string key, used until the server's language strings are loaded.
    /// </summary>
    public static class DefaultLanguageStrings
    {
        /// <summary>
        /// The collection initializer turns each entry into an Add call. If two keys had the same
        /// string value, Add would throw ArgumentException while the type initializes, and every
        /// later use of the class would throw TypeInitializationException. Keys use the default
        /// string comparer, so lookup is ordinal and case-sensitive. The indexer throws
        /// KeyNotFoundException for a missing key, while TryGetValue returns false. The property
        /// has no setter, but the dictionary is mutable, so an entry a caller adds or changes is
        /// seen by every reader. Values such as "Change the status to {0}?" expect one format
        /// argument.
        /// </summary>
        public static Dictionary<string, string> LangStrings { get; } = new Dictionary<string, string>
        {
            #region Common

            { DisplayStrings.Common.Acknowledge, "Acknowledge" },
            { DisplayStrings.Common.Add, "Add" },
            { DisplayStrings.Common.AddCorrectivePlan, "Add corrective plan" },
            { DisplayStrings.Common.Allow, "Allow" },
            { DisplayStrings.Common.AuditComepleteSucess, "Audit comeplete sucess" },
            { DisplayStrings.Common.CameraPermissionRequired, "Camera permission required" },
            { DisplayStrings.Common.Cancel, "Cancel" },
            { DisplayStrings.Common.CantOpenFile, "This file cannot be opened." },
            { DisplayStrings.Common.ChangeStatus, "Change status" },
            { DisplayStrings.Common.Choose, "Choose" },
            { DisplayStrings.Common.ChooseAction, "Choose action" },
            { DisplayStrings.Common.ClearAll, "Clear all" },
            { DisplayStrings.Common.Comment, "Comment" },
            { DisplayStrings.Common.ConditionalQuestion, "Conditional question" },
            { DisplayStrings.Common.Confirm, "Confirm" },
            { DisplayStrings.Common.ConfirmExit, "Are you sure you want to exit?" },
            { DisplayStrings.Common.CustomerLicenceId, "Customer licence ID" },
            { DisplayStrings.Common.DataNotEntered, "Data not entered" },
            { DisplayStrings.Common.DateClearConfirmationMsg, "Date clear confirmation msg" },
            { DisplayStrings.Common.Done, "Done" },
            { DisplayStrings.Common.DontAllow, "Dont allow" },
            { DisplayStrings.Common.DownloadSuccessfully, "Downloaded successfully." },
            { DisplayStrings.Common.Error, "Error" },
            { DisplayStrings.Common.ExceededFileSize, "The file exceeds the maximum size of {0}." },
            { DisplayStrings.Common.FeatureNotImplemented, "This feature is not available yet." },
            { DisplayStrings.Common.FileDelete, "File delete" },
            { DisplayStrings.Common.FileManagerPermissionRequired, "File manager permission required" },
            { DisplayStrings.Common.FileName, "File name" },
            { DisplayStrings.Common.FileSaveError, "File save error" },
            { DisplayStrings.Common.Filter, "Filter" },
            { DisplayStrings.Common.FilterBy, "Filter by" },
            { DisplayStrings.Common.FilterQuick, "Filter quick" },
            { DisplayStrings.Common.FormNotAvailable, "Form not available" },
            { DisplayStrings.Common.GallaryPermissionRequired, "Gallary permission required" },
            { DisplayStrings.Common.GeneralError, "Something went wrong. Please try again." },
            { DisplayStrings.Common.GenericSuccess, "Generic success" },
            { DisplayStrings.Common.InternalComment, "Internal comment" },
            { DisplayStrings.Common.InvalidURL, "The URL is not valid." },
            { DisplayStrings.Common.ItemConfirmationMsg, "Are you sure you want to delete this item?" },
            { DisplayStrings.Common.MobileAppConfirm, "Mobile app confirm" },
            { DisplayStrings.Common.MobileAppDeleteSuccess, "Mobile app delete success" },
            { DisplayStrings.Common.MobileAppNextCategory, "Mobile app next category" },
            { DisplayStrings.Common.MobileAppNextSection, "Mobile app next section" },
            { DisplayStrings.Common.MobileAppPrevCategory, "Mobile app prev category" },
            { DisplayStrings.Common.MobileAppPrevSection, "Mobile app prev section" },
            { DisplayStrings.Common.ModifySearch, "Modify search" },
            { DisplayStrings.Common.No, "No" },
            { DisplayStrings.Common.NoCertification, "No certification" },
            { DisplayStrings.Common.NoData, "No data" },
            { DisplayStrings.Common.NoFileAttach, "No file attach" },
            { DisplayStrings.Common.NoInternetConnection, "No internet connection." },
            { DisplayStrings.Common.NoRecord, "No record" },
            { DisplayStrings.Common.NoRecords, "No records" },
            { DisplayStrings.Common.NoRecordsDownloaded, "No records downloaded" },
            { DisplayStrings.Common.NORLANIAContinue, "Norlania continue" },
            { DisplayStrings.Common.NoSearchResults, "No search results." },
            { DisplayStrings.Common.Of, "Of" },
            { DisplayStrings.Common.Offline, "You are offline. Please check your internet connection." },
            { DisplayStrings.Common.OfflineSaved, "Offline saved" },
            { DisplayStrings.Common.Ok, "OK" },
            { DisplayStrings.Common.OpenCamera, "Open camera" },
            { DisplayStrings.Common.OpenFileManager, "Open file manager" },
            { DisplayStrings.Common.OpenGallery, "Open gallery" },
            { DisplayStrings.Common.OptionsEmptyAlert, "Options empty alert" },
            { DisplayStrings.Common.PleaseComplete, "Please complete the mandatory fields:" },
            { DisplayStrings.Common.ProvideInEnglish, "Provide in english" },
            { DisplayStrings.Common.RawType, "Raw type" },
            { DisplayStrings.Common.ReadMore, "Read more" },
            { DisplayStrings.Common.RecordAddActions, "Record add actions" },
            { DisplayStrings.Common.RecordAddPhotos, "Record add photos" },
            { DisplayStrings.Common.RecordAddReferences, "Record add references" },
            { DisplayStrings.Common.RecordChangeStatus, "Change the status to {0}?" },
            { DisplayStrings.Common.RecordNotExist, "Record not exist" },
            { DisplayStrings.Common.RecordShowReferences, "Record show references" },
            { DisplayStrings.Common.RecordTitlePlaceholder, "Record title placeholder" },
            { DisplayStrings.Common.Remove, "Remove" },
            { DisplayStrings.Common.RemoveRecords, "Remove records" },
            { DisplayStrings.Common.Save, "Save" },
            { DisplayStrings.Common.SaveAlert, "Save alert" },
            { DisplayStrings.Common.SaveChangesAndStatusMsg, "Save changes and status msg" },
            { DisplayStrings.Common.SaveChangesAndStatusTitle, "Save changes and status title" },
            { DisplayStrings.Common.SavedSuccessfully, "Saved successfully." },
            { DisplayStrings.Common.SaveOffline, "Save offline" },
            { DisplayStrings.Common.SaveOnlyMsg, "Save only msg" },
            { DisplayStrings.Common.SaveOnlyTitle, "Save only title" },
            { DisplayStrings.Common.SaveToRemote, "Save to remote" },
            { DisplayStrings.Common.Select, "Select" },
            { DisplayStrings.Common.SelectAll, "Select all" },
            { DisplayStrings.Common.SelectOrType, "Select or type" },
            { DisplayStrings.Common.SelectRecordType, "Select record type" },
            { DisplayStrings.Common.ServerConnectionError, "Unable to connect to the server. Please try again later." },
            { DisplayStrings.Common.SomthingWrong, "Something went wrong." },
            { DisplayStrings.Common.Sort, "Sort" },
            { DisplayStrings.Common.SortBy, "Sort by" },
            { DisplayStrings.Common.Submit, "Submit" },
            { DisplayStrings.Common.Success, "Success" },
            { DisplayStrings.Common.ToProceed, "to proceed." },
            { DisplayStrings.Common.TypeHere, "Type here" },
            { DisplayStrings.Common.Warning, "Warning" },
            { DisplayStrings.Common.Yes, "Yes" },

            #endregion
            #region ActionFindings

            { DisplayStrings.ActionFindings.ActionType, "Action type" },
            { DisplayStrings.ActionFindings.Default, "Default" },
            { DisplayStrings.ActionFindings.FindingType, "Finding type" },
            { DisplayStrings.ActionFindings.ManagementSystemViewActivity, "Management system view activity" },
            { DisplayStrings.ActionFindings.New, "New" },
            { DisplayStrings.ActionFindings.OfflineState, "Offline state" },
            { DisplayStrings.ActionFindings.ViewAllActions, "View all actions" },
            { DisplayStrings.ActionFindings.ViewAllFindings, "View all findings" },

            #endregion
            #region Actions

            { DisplayStrings.Actions.CannotDelete, "Cannot delete" },
            { DisplayStrings.Actions.Delete, "Delete" },
            { DisplayStrings.Actions.MobileAppDelete, "Mobile app delete" },
            { DisplayStrings.Actions.MobileAppEdit, "Mobile app edit" },

            #endregion
            #region AllActionFindings

            { DisplayStrings.AllActionFindings.ActionDetails, "Action details" },
            { DisplayStrings.AllActionFindings.AllActions, "All actions" },
            { DisplayStrings.AllActionFindings.AllFindings, "All findings" },
            { DisplayStrings.AllActionFindings.FindingDetails, "Finding details" },

            #endregion
            #region Attachments

            { DisplayStrings.Attachments.Attach, "Attach" },
            { DisplayStrings.Attachments.EditCertificate, "Edit certificate" },
            { DisplayStrings.Attachments.FileError, "The file could not be attached." },
            { DisplayStrings.Attachments.PhotosAttached, "Photos attached" },
            { DisplayStrings.Attachments.SizeError, "The file is too large." },
            { DisplayStrings.Attachments.SizeTypeError, "The file type or size is not allowed." },
            { DisplayStrings.Attachments.Title, "Title" },

            #endregion
            #region Audit

            { DisplayStrings.Audit.Actions, "Actions" },
            { DisplayStrings.Audit.AllQuestions, "All questions" },
            { DisplayStrings.Audit.AllSections, "All sections" },
            { DisplayStrings.Audit.Answer, "Answer" },
            { DisplayStrings.Audit.AnsweredQuestions, "Answered questions" },
            { DisplayStrings.Audit.Ascending, "Ascending" },
            { DisplayStrings.Audit.AuditActionFindingError, "Audit action finding error" },
            { DisplayStrings.Audit.AuditCreateUpdateTitle, "Audit create update title" },
            { DisplayStrings.Audit.AuditDelete, "Audit delete" },
            { DisplayStrings.Audit.Back, "Back" },
            { DisplayStrings.Audit.By, "By" },
            { DisplayStrings.Audit.BypassCertificateNote, "Bypass certificate note" },
            { DisplayStrings.Audit.CannotDelete, "Cannot delete" },
            { DisplayStrings.Audit.Complete, "Complete" },
            { DisplayStrings.Audit.CreateNew, "Create new" },
            { DisplayStrings.Audit.Decending, "Decending" },
            { DisplayStrings.Audit.DownloadFromRemote, "Download from remote" },
            { DisplayStrings.Audit.Draft, "Draft" },
            { DisplayStrings.Audit.Due, "Due" },
            { DisplayStrings.Audit.DueDate, "Due date" },
            { DisplayStrings.Audit.EndedOn, "Ended on" },
            { DisplayStrings.Audit.FetchFromServer, "Fetch from server" },
            { DisplayStrings.Audit.FetchFromServerDef, "Fetch from server def" },
            { DisplayStrings.Audit.Findings, "Findings" },
            { DisplayStrings.Audit.InProgress, "In progress" },
            { DisplayStrings.Audit.LocalToServerDef, "Local to server def" },
            { DisplayStrings.Audit.Location, "Location" },
            { DisplayStrings.Audit.MobileAppAllQuestions, "Mobile app all questions" },
            { DisplayStrings.Audit.MobileAppAnsQuestions, "Mobile app ans questions" },
            { DisplayStrings.Audit.MobileAppNotAnsQuestions, "Mobile app not ans questions" },
            { DisplayStrings.Audit.Next, "Next" },
            { DisplayStrings.Audit.NORLANIAFindingDelete, "Norlania finding delete" },
            { DisplayStrings.Audit.NORLANIAFindingsCannotDelete, "Norlania findings cannot delete" },
            { DisplayStrings.Audit.NotApplicable, "Not applicable" },
            { DisplayStrings.Audit.NoUpdate, "No update" },
            { DisplayStrings.Audit.OpenLocal, "Open local" },
            { DisplayStrings.Audit.OpenLocalMobileApp, "Open local mobile app" },
            { DisplayStrings.Audit.OverDue, "Over due" },
            { DisplayStrings.Audit.Overdue, "Overdue" },
            { DisplayStrings.Audit.PreviewAndSubmit, "Preview and submit" },
            { DisplayStrings.Audit.ProgressStatus, "Progress status" },
            { DisplayStrings.Audit.QuestionNotApplicable, "Question not applicable" },
            { DisplayStrings.Audit.QuestionsAnswered, "Questions answered" },
            { DisplayStrings.Audit.RecordList, "Record list" },
            { DisplayStrings.Audit.Remark, "Remark" },
            { DisplayStrings.Audit.RemoveAudit, "Remove audit" },
            { DisplayStrings.Audit.ReportPreview, "Report preview" },
            { DisplayStrings.Audit.SaveAsDraft, "Save as draft" },
            { DisplayStrings.Audit.SaveToRemote, "Save to remote" },
            { DisplayStrings.Audit.Scheduled, "Scheduled" },
            { DisplayStrings.Audit.Section, "Section" },
            { DisplayStrings.Audit.StartedOn, "Started on" },
            { DisplayStrings.Audit.SubmitConfirm, "Submit confirm" },
            { DisplayStrings.Audit.SubmitConfirmTitle, "Submit confirm title" },
            { DisplayStrings.Audit.Title, "Title" },
            { DisplayStrings.Audit.UnansweredQuestions, "Unanswered questions" },
            { DisplayStrings.Audit.UpdateConfirm, "Update confirm" },

            #endregion
            #region AuditDetailsSection

            { DisplayStrings.AuditDetailsSection.AuditDetails, "Audit details" },
            { DisplayStrings.AuditDetailsSection.Details, "Details" },
            { DisplayStrings.AuditDetailsSection.GeneralInformation, "General information" },
            { DisplayStrings.AuditDetailsSection.ToolTipText, "Tool tip text" },

            #endregion
            #region Biometry

            { DisplayStrings.Biometry.EnableFace, "Enable face" },
            { DisplayStrings.Biometry.EnableTouch, "Enable touch" },
            { DisplayStrings.Biometry.ShouldEnableTouchID, "Should enable touch id" },

            #endregion
            #region Capture

            { DisplayStrings.Capture.PeopleInvolved, "People involved" },
            { DisplayStrings.Capture.ReportEvent, "Report event" },
            { DisplayStrings.Capture.SelectLocation, "Select location" },

            #endregion
            #region ChangePassword

            { DisplayStrings.ChangePassword.ConfirmNewPwd, "Confirm new pwd" },
            { DisplayStrings.ChangePassword.ConfirmPwd, "Confirm pwd" },
            { DisplayStrings.ChangePassword.CurrentPwd, "Current pwd" },
            { DisplayStrings.ChangePassword.Description, "Description" },
            { DisplayStrings.ChangePassword.instructions, "Instructions" },
            { DisplayStrings.ChangePassword.MismatchError, "The passwords do not match." },

            #endregion
            #region CheckList

            { DisplayStrings.CheckList.ChooseAction, "Choose action" },
            { DisplayStrings.CheckList.DeleteAlert, "Delete alert" },
            { DisplayStrings.CheckList.Title, "Title" },

            #endregion
            #region Findings

            { DisplayStrings.Findings.CannotDelete, "Cannot delete" },
            { DisplayStrings.Findings.Delete, "Delete" },

            #endregion
            #region ForgotPassword

            { DisplayStrings.ForgotPassword.ResetPassword, "Reset password" },

            #endregion
            #region Gallery

            { DisplayStrings.Gallery.ChooseFromGallery, "Choose from gallery" },
            { DisplayStrings.Gallery.iCloud, "I cloud" },
            { DisplayStrings.Gallery.NoMedia, "No media" },
            { DisplayStrings.Gallery.OpenCamera, "Open camera" },

            #endregion
            #region Home

            { DisplayStrings.Home.audit, "Audit" },
            { DisplayStrings.Home.capture, "Capture" },
            { DisplayStrings.Home.HomeUpdatesTitle, "Home updates title" },
            { DisplayStrings.Home.task, "Task" },
            { DisplayStrings.Home.WelcomeBack, "Welcome back" },

            #endregion
            #region HomeUpdates

            { DisplayStrings.HomeUpdates.Next, "Next" },
            { DisplayStrings.HomeUpdates.NoUpdatesAvailable, "No updates available" },
            { DisplayStrings.HomeUpdates.Prev, "Prev" },

            #endregion
            #region ImageViewer

            { DisplayStrings.ImageViewer.Title, "Title" },

            #endregion
            #region InfoSection

            { DisplayStrings.InfoSection.Guidance, "Guidance" },
            { DisplayStrings.InfoSection.Notes, "Notes" },

            #endregion
            #region Login

            { DisplayStrings.Login.Failure, "Login failed. Please check your username, password and customer licence ID." },
            { DisplayStrings.Login.forgotPassword, "Forgot password?" },
            { DisplayStrings.Login.InstructionSent, "Instructions to reset your password have been sent." },
            { DisplayStrings.Login.login, "Login" },
            { DisplayStrings.Login.NewUserRegister, "New user register" },
            { DisplayStrings.Login.Password, "Password" },
            { DisplayStrings.Login.ProceedToAuthenticate, "Proceed to authenticate" },
            { DisplayStrings.Login.RememberMe, "Remember me" },
            { DisplayStrings.Login.SCMTitle, "Scm title" },
            { DisplayStrings.Login.UnlockUsingTouchId, "Unlock using touch id" },
            { DisplayStrings.Login.Username, "Username" },
            { "Mobile:EntropyVersionComapatibility:Fail", "This version of the app cannot work with your organisation's server. Please contact your administrator." },
            { "Mobile:MobileAPIResponse:InvalidServiceUserCredentials", "The username, password or customer licence ID is incorrect." },

            #endregion
            #region Logout

            { DisplayStrings.Logout.LogoutTitle, "Logout title" },

            #endregion
            #region MediaAttachments

            { DisplayStrings.MediaAttachments.Title, "Title" },

            #endregion
            #region MicroPhone

            { DisplayStrings.MicroPhone.NoMicrophone, "No microphone" },

            #endregion
            #region More

            { DisplayStrings.More.changePassword, "Change password" },
            { DisplayStrings.More.Logout, "Logout" },
            { DisplayStrings.More.LogoutPopup, "Are you sure you want to log out?" },
            { DisplayStrings.More.Profile, "Profile" },
            { DisplayStrings.More.settings, "Settings" },

            #endregion
            #region MyProfile

            { DisplayStrings.MyProfile.Profile, "Profile" },

            #endregion
            #region NotificationConfirmation

            { DisplayStrings.NotificationConfirmation.CompatableIssue, "Compatibility issue" },
            { DisplayStrings.NotificationConfirmation.DeviceNotSupported, "This device is not supported." },
            { DisplayStrings.NotificationConfirmation.GoogleAPIUnavailable, "Google Play services are not available:" },
            { DisplayStrings.NotificationConfirmation.NotificationConfirm, "Notification confirm" },

            #endregion
            #region OfflineSync

            { DisplayStrings.OfflineSync.ContinueAndReplaceWeb, "Continue and replace web" },
            { DisplayStrings.OfflineSync.DownloadAndReplaceLocal, "Download and replace local" },
            { DisplayStrings.OfflineSync.DownloadFromRemote, "Download from server" },
            { DisplayStrings.OfflineSync.LocalChooseOption, "This record has local changes. Choose an option." },
            { DisplayStrings.OfflineSync.NoLocalUpdates, "No local updates" },
            { DisplayStrings.OfflineSync.OpenLocal, "Open local copy" },
            { DisplayStrings.OfflineSync.RemoteChooseOption, "This record has updates on the server. Choose an option." },
            { DisplayStrings.OfflineSync.RemoteHasUpdates, "Remote has updates" },
            { DisplayStrings.OfflineSync.SaveConfirmation, "Save confirmation" },
            { DisplayStrings.OfflineSync.SaveToRemote, "Save to server" },

            #endregion
            #region PaymentSection

            { DisplayStrings.PaymentSection.MakePayment, "Make payment" },
            { DisplayStrings.PaymentSection.PaymenatReceiptMessage, "Paymenat receipt message" },
            { DisplayStrings.PaymentSection.TransactionID, "Transaction id" },
            { DisplayStrings.PaymentSection.TransactionSuceessful, "Transaction suceessful" },

            #endregion
            #region PushNotification

            { DisplayStrings.PushNotification.PermissionMessage, "Permission message" },
            { DisplayStrings.PushNotification.PermissionTitle, "Permission title" },

            #endregion
            #region References

            { DisplayStrings.References.AddURL, "Add url" },
            { DisplayStrings.References.FileTitleMandatory, "File title mandatory" },
            { DisplayStrings.References.NoFileAdded, "No file added" },
            { DisplayStrings.References.NoRecordAdded, "No record added" },
            { DisplayStrings.References.NoURLAdded, "No url added" },
            { DisplayStrings.References.ReferenceTitle, "Reference title" },
            { DisplayStrings.References.SelectType, "Select type" },
            { DisplayStrings.References.SystemRecord, "System record" },
            { DisplayStrings.References.Text, "Text" },
            { DisplayStrings.References.UploadFile, "Upload file" },

            #endregion
            #region Search

            { DisplayStrings.Search.Placeholder, "Search" },
            { DisplayStrings.Search.RecentSearch, "Recent search" },
            { DisplayStrings.Search.SearchResults, "Search results" },

            #endregion
            #region SessionTimeout

            { DisplayStrings.SessionTimeout.SessionTimeoutMessage, "Your session has expired. Please log in again." },
            { DisplayStrings.SessionTimeout.SessionTimeoutTitle, "Session expired" },

            #endregion
            #region Settings

            { DisplayStrings.Settings.DefaultLocation, "Default location" },
            { DisplayStrings.Settings.NORLANIAConnectNotification, "Norlania connect notification" },
            { DisplayStrings.Settings.Notification, "Notification" },

            #endregion
            #region SubmitIncident

            { DisplayStrings.SubmitIncident.IncidentUploadConfirmation, "Do you want to submit this incident?" },
            { DisplayStrings.SubmitIncident.UnableToUpload, "Unable to upload" },

            #endregion
            #region SwithProfile

            { DisplayStrings.SwithProfile.AlertTitle, "Alert title" },
            { DisplayStrings.SwithProfile.Default, "Default" },
            { DisplayStrings.SwithProfile.SwithProfileSuccessMessage, "Swith profile success message" },
            { DisplayStrings.SwithProfile.SwithProfileTitle, "Swith profile title" },

            #endregion
            #region Task

            { DisplayStrings.Task.Activity, "Activity" },
            { DisplayStrings.Task.DownloadPermission, "Download permission" },
            { DisplayStrings.Task.Information, "Information" },
            { DisplayStrings.Task.Mobile, "Mobile" },
            { DisplayStrings.Task.MobileAppNotSupportedAlert, "Mobile app not supported alert" },
            { DisplayStrings.Task.Newest, "Newest" },
            { DisplayStrings.Task.Oldest, "Oldest" },
            { DisplayStrings.Task.Run, "Run" },
            { DisplayStrings.Task.SupportedSystem, "Supported system" },
            { DisplayStrings.Task.TaskType, "Task type" },
            { DisplayStrings.Task.Web, "Web" },
            { DisplayStrings.Task.WhenAll, "When all" },

            #endregion
            #region TouchScreen

            { DisplayStrings.TouchScreen.TouchTitle, "Touch title" },

            #endregion
            #region UnifiedAudit

            { DisplayStrings.UnifiedAudit.Change, "Change" },
            { DisplayStrings.UnifiedAudit.EditCertificate, "Edit certificate" },
            { DisplayStrings.UnifiedAudit.EditCompany, "Edit company" },

            #endregion
            #region UnifiedAuditFilterCategory

            { DisplayStrings.UnifiedAuditFilterCategory.AllQuestions, "All questions" },
            { DisplayStrings.UnifiedAuditFilterCategory.QuestionsAnswered, "Questions answered" },
            { DisplayStrings.UnifiedAuditFilterCategory.QuestionsNotAnswered, "Questions not answered" },

            #endregion
            #region UnifiedAuditQuestion

            { DisplayStrings.UnifiedAuditQuestion.AllCategory, "All category" },
            { DisplayStrings.UnifiedAuditQuestion.Completed, "Completed" },
            { DisplayStrings.UnifiedAuditQuestion.NotCompleted, "Not completed" },

            #endregion
        };
    }
}
