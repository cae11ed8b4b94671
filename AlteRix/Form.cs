using System.Collections.Generic;

namespace AlteRix {
    /// This Interface is the base interface for DetailViewModels of AuditDetail , Findings Detail, Action Detail
    public interface Form {
        /// <summary>
        /// FindingsDetailModel returns its Form.Header and Form.Body lists directly. Changes made
        /// through these lists therefore change the form itself.
        /// </summary>
        IList<DetailSectionModel> Headers { get; }
        IList<DetailSectionModel> Body { get; }

        /// This is to save the InternalID of Parent Model
        int? InternalId { get; set; }

        /// This property is to make the module editable or viewonly
        bool RecordEditable { get; set; }

        /// Title of the page
        string Title { get; set; }

        /// This property is used to store viewController detail O-Screen-Detail 1- Screen-Detail-Edit
        string InternalGUID { get; set; }

        /// This property is to determine whether the Title is ReadOnly to User or not
        bool IsTitleReadOnly { get; }

        /// This property is to determine whether the Title is Confidentail to User or not
        bool IsTitleConfidentail { get; }

        /// This property is to determine which version is used for particular module
        int VersionItemId { get; set; }

        /// State of the record (created, Published, .....)
        StateModel State { get; set; }

        /// If the form is in create mode, this field is stored with the initial state for further use
        string InitialState { get; set; }

        /// <summary>
        /// This is a byte count, so a 5 MB limit is stored as 5242880.
        /// </summary>
        long FileSizeLimitInBytes { get; set; }

        int OfflineInternalId { get; set; }

        bool IsOfflineSaved { get; set; }

        /// <summary>
        /// AssociatedActions feeds ActionsCount in FindingsDetailModel, together with the actions
        /// saved offline.
        /// </summary>
        IList<AuditSystemReferences> AssociatedActions { get; }

        IList<AuditSystemReferences> SystemReferences { get; }

        IList<AuditDetailAttachments> DocumentAttachment { get; }

        IList<AuditDetailAttachments> TextReferences { get; }

        IList<AuditDetailAttachments> MediaAttachments { get; }

        /// <summary>
        /// Removed items are tracked in their own lists, separate from the live SystemReferences
        /// and attachment lists.
        /// </summary>
        IList<AuditSystemReferences> RemovedSystemReferences { get; }

        IList<AuditDetailAttachments> RemovedDetailAttachments { get; }

        IList<CorrectiveActionPlanModel> correctiveActionPlanHistory { get; }

        /// <summary>
        /// Transitions and InitialState go with State to describe how a record moves between
        /// states.
        /// </summary>
        IList<Transition> Transitions { get; }

        bool IsReciprocalEnabled { get; set; }

        ConfigurationModel Configuration { get; set; }
    }

    ///These are the different models we currently have
    public enum FormTypes { CreateAudit, DetailAudit, CreateFindings, DetailFindings, CreateActions, DetailActions, DetailNORLANIAFindings, ActionNotCreated, ActionQuery, Add, Audit, Disclaimer, Edit, Incident, NORLANIAFindings, Observation, Request, Update, View, Action = DetailActions, Actions = DetailActions, ActionsCreate = CreateActions, Bsis = DetailNORLANIAFindings, Finding = DetailFindings, Findings = DetailFindings, FindingsCreate = CreateFindings, ActionsUpdate = DetailActions, FindingsUpdate = DetailFindings, NORLANIAFindingsUpdate = DetailNORLANIAFindings, NORLANIAFinding = DetailNORLANIAFindings }
}
