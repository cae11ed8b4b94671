/*
 * Holds one audit record being created, as a Realm-persisted object that is also read from and
 * written to JSON. Only members marked with JsonProperty take part in JSON, while the remaining
 * members hold local state such as title, offline flags and timestamps. Section data is not stored
 * here but read through Form, and the status text is read through State. The count properties and
 * title flags return fixed values rather than anything derived from the lists.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Realms;

namespace AlteRix
{
    /// <summary>
    /// Opt-in serialization means unmarked members, from MediaAttachmentCount onward, are neither
    /// emitted nor filled when JSON is converted.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AuditCreateModel : RealmObject, IAuditCreateModel, IRecordDetailModel
    {
        #region - Public Var

        [JsonProperty]
        public ConfigurationModel Configuration { get; set; }

        [JsonProperty]
        public AuditFormModel Form { get; set; }

        [JsonProperty]
        public StateModel State { get; set; }

        /// <summary>
        /// A get-only IList on a RealmObject is supplied by Realm, so callers add or remove items
        /// on it rather than assigning a new list.
        /// </summary>
        [JsonProperty]
        public IList<Transition> Transitions { get; }

        [JsonProperty]
        public IList<UserActionsModel> Actions { get; }

        [JsonProperty]
        public int ParentVersionItemId { get; set; }

        [JsonProperty]
        public int ParentId { get; set; }

        /// <summary>
        /// Nullable, so a missing or null JSON value leaves it null instead of 0.
        /// </summary>
        [JsonProperty]
        public int? InternalId { get; set; }

        [JsonProperty]
        public int VersionItemId { get; set; }

        [JsonProperty]
        public bool RecordEditable { get; set; }

        [JsonProperty]
        public string InternalGUID { get; set; }

        [JsonProperty]
        public string InitialState { get; set; }

        [JsonProperty]
        public string SubType { get; set; }

        /// <summary>
        /// Fixed at 0 whatever MediaAttachments contains; the other count getters below behave the
        /// same way.
        /// </summary>
        public int MediaAttachmentCount
        {
            get
            {
                return 0;
            }
        }

        public int SystemReferencesCount
        {
            get
            {
                return 0;
            }
        }

        public int ActionsCount
        {
            get
            {
                return 0;
            }
        }

        public int FindingsCount
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Always 0, never null, despite the nullable type.
        /// </summary>
        public int? GetEStatus => 0;

        public int DocumentsCount
        {
            get
            {
                return 0;
            }
        }

        public int TextReferencesCount
        {
            get
            {
                return 0;
            }
        }

        public RecordLastUpdatedModel DetailLastUpdated { get; set; }

        public string LastDownloadedTime { get; set; }

        public string MobileUpdatedDateTime { get; set; }

        public long FileSizeLimitInBytes { get; set; }

        /// <summary>
        /// Returns State.DisplayName, or an empty string when that name is null; State itself must
        /// be set first.
        /// </summary>
        public string GetStatus()
        {
            return State.DisplayName ?? "";
        }

        public string Title { get; set; }

        public int OfflineInternalId { get; set; }

        public bool IsOfflineSaved { get; set; }

        /// <summary>
        /// Reads Form.Header, so Form must be assigned before this is used.
        /// </summary>
        public IList<DetailSectionModel> Headers
        {
            get
            {
                return Form.Header;
            }
        }

        /// <summary>
        /// Goes two levels deep, so both Form and Form.BodyList must be non-null.
        /// </summary>
        public IList<DetailSectionModel> Body
        {
            get
            {
                return Form.BodyList.AuditConfiguration;
            }
        }

        public IList<AuditSystemReferences> SystemReferences { get; }
        public IList<AuditDetailAttachments> DocumentAttachment { get; }
        public IList<AuditDetailAttachments> TextReferences { get; }
        public IList<AuditDetailAttachments> MediaAttachments { get; }
        public IList<AuditSystemReferences> AssociatedActions { get; }
        public IList<AuditSystemReferences> RemovedSystemReferences { get; }
        public IList<AuditDetailAttachments> RemovedDetailAttachments { get; }
        public IList<CorrectiveActionPlanModel> correctiveActionPlanHistory { get; }

        public bool IsReciprocalEnabled { get; set; }

        #endregion - Public Var

        #region - Public Methods

        /// <summary>
        /// Both title flags are constant false, so the title is always editable and never
        /// confidential.
        /// </summary>
        public bool IsTitleReadOnly => false;

        public bool IsTitleConfidentail => false;
        #endregion - Public Methods
    }
}
