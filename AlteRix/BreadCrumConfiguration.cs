using System.Collections.Generic;

namespace AlteRix
{
    #region - Enumerations -

    /// <summary>
    /// Several names alias one value, so View and ViewOnly cannot both be switch labels, and
    /// ToString on an aliased value may return either name.
    /// </summary>
    public enum AccessType
    {
        ViewOnly = 0,
        Editable = 1,
        View = ViewOnly,
        Edit = Editable,
        Readonly = ViewOnly,
        Custom = Editable,
        Draft = ViewOnly,
    }

    public enum ActionFindingType
    {
        Action = 0,
        Finding = 1,
        Actions = Action,
        Findings = Finding,
    }

    public enum AttachmentOpType
    {
        ViewOnly = 0,
        Editable = 1
    }
    public enum AttachmentSection
    {
        AttachFiles = 0,
        AddURL = 1,
    }

    /// <summary>
    /// Aliases share values with Add, Edit and Delete. Value 4 is unused, so DownloadAttachment is
    /// 5.
    /// </summary>
    public enum AttachmentType
    {
        Add = 0,
        Edit = 1,
        Delete = 2,
        EditAttchment = Edit,
        DeleteAttachment = Delete,
        CertifcateView = Edit,
        DeleteCertifcateView = Delete,
        None = 3,
        ShowQuestion = Add,
        DownloadAttachment = 5
    }
    public enum AuditCheckListStatus
    {
        Draft = 0,
        Active = 1,
        Withdrawn = 2
    }
    
    /// <summary>
    /// Explicit, non-sequential numbers. Changing one changes what an already stored or exchanged
    /// number maps to.
    /// </summary>
    public enum AuditFindingStatus
    {
        Scheduled = 565,
        InProgress = 567,
        Completed = 8455,
        Archived = 589,
        Draft = 2007,
        Open = 2008,
    }

    /// <summary>
    /// AuditSection, AuditCreateSection and REGULAR all equal Section (5). Header and later members
    /// carry on from 8.
    /// </summary>
    public enum AuditItemType
    {
        Attachment = 0,
        Associations = 1,
        OptionalQuestion = 2,
        Progress = 3,
        Question = 4,
        Section = 5,
        Subsection = 6,
        CreateDetails = 7,
        AuditSection = Section,
        AuditSubsection = Subsection,
        AuditQuestion = Question,
        AuditCreateSection = Section,
        REGULAR = Section,
        AuditHeader = Associations,
        NestedSubheader = Subsection,
        Header = 8,
        Subheader = 9,
        BottomButtons = 10,
    }

    public enum AuditPreviewCell
    {
        Finding = 0,
        Action = 1,
        MediaAttachment = 2,
        Findings = Finding,
        Actions = Action,
        MediaAttachments = MediaAttachment,
        PHOTO = MediaAttachment,
        LOCATION = 3,
        SIGNATURE = 4
    }

    public enum AuditReferenceTypeEnum
    {
        Url = 0,
        File = 1,
        SystemRecord = 2,
        URL = Url,
        Link = Url,
        Attachment = File,
        Document = File,
        Record = SystemRecord
    }

    /// <summary>
    /// SystemRecordType matches the Type text that AuditSystemReferences returns.
    /// </summary>
    public static class AuditReferencesTypes
    {
        public const string TextType = "Text / Link";
        public const string DocumentType = "File";
        public const string SystemRecordType = "System Record";
    }

    /// <summary>
    /// Status enumeration.
    /// </summary>
    public enum AuditStatus
    {
        /// <summary>
        /// Draft item.
        /// </summary>
        Draft = 0,
        /// <summary>
        /// The item is scheduled to be accomplished.
        /// </summary>
        Scheduled = 1,
        /// <summary>
        /// Item is already in progress.
        /// </summary>
        InProgress,
        /// <summary>
        /// Item has already been completed.
        /// </summary>
        Completed,
        /// <summary>
        /// Item is waiting for its verification.
        /// </summary>
        InVerification,
        /// <summary>
        /// Item has been archived.
        /// </summary>
        Archived,
        /// <summary>
        /// The unnumbered members count up from Scheduled = 1, so InProgress is 2, Completed 3,
        /// InVerification 4 and Archived 5. Closed restarts explicit numbering at 6.
        /// </summary>
        Complete = Completed,
        Unfinished = InProgress,
        Closed = 6,
        Planned = 7,
        None = 8
    }

    #endregion 

    #region - Interfaces -

    /// <summary>
    /// Bread crum view controller data source.
    /// </summary>
    public interface BreadCrumViewControllerDataSource
    {
        /// <summary>
        /// Dismiss the modal view controller.
        /// </summary>
        /// <param name="animated">If set to <c>true</c> animated.</param>
        void DismissingModalViewController(bool animated);

        /// <summary>
        /// Gets the selected bread crum models.
        /// </summary>
        /// <returns>The selected bread crum models.</returns>
        List<BreadCrumModel> GetSelectedBreadCrumModels();

        /// <summary>
        /// Gets the bread crumsearch table view models.
        /// </summary>
        /// <returns>The bread crumsearch table view models.</returns>
        List<BreadCrumModel> GetBreadCrumsearchTableViewModels();

        /// <summary>
        /// Gets all bread crum models.
        /// </summary>
        /// <returns>The all bread crum models.</returns>
        List<BreadCrumModel> GetAllBreadCrumModels();

        /// <summary>
        /// Gets the bread crum collection models.
        /// </summary>
        /// <returns>The bread crum collection models.</returns>
        List<BreadCrumModel> GetBreadCrumCollectionModels();
    }
    #endregion 
}
