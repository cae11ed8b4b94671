/*
 * Holds an audit record's detail as a Realm-stored object that also maps to JSON. Because
 * serialization is opt-in, only members marked JsonProperty take part in it. The server-shaped
 * data sits in Configuration, Form, State, the transitions and actions, and the id fields. The
 * members marked only Preserve, such as timestamps, offline flags and attachment lists, stay out
 * of JSON. Several interface members return fixed values or read through Form instead of holding
 * their own data.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    /// <summary>
    /// With opt-in serialization, any new property needs JsonProperty before it is read from or
    /// written to JSON.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    [Preserve(AllMembers = true, Conditional = false)]
    public class AuditFormDetailModel : RealmObject, RecordDetailModel, Form
    {

        [JsonProperty]
        [Preserve]
        public ConfigurationModel Configuration { get; set; }

        [JsonProperty]
        [Preserve]
        public AuditFormModel Form { get; set; }

        [JsonProperty]
        [Preserve]
        public StateModel State { get; set; }

        [JsonProperty]
        [Preserve]
        public IList<Transition> Transitions { get; }

        [JsonProperty]
        [Preserve]
        public IList<UserActionsModel> Actions { get; }

        [JsonProperty]
        [Preserve]
        public int ParentVersionItemId { get; set; }

        [JsonProperty]
        [Preserve]
        public int ParentId { get; set; }

        [JsonProperty]
        [Preserve]
        public int? InternalId { get; set; }

        [JsonProperty]
        [Preserve]
        public string InternalGUID { get; set; }

        [JsonProperty]
        [Preserve]
        public int VersionItemId { get; set; }

        [JsonProperty]
        [Preserve]
        public bool RecordEditable { get; set; }

        [JsonProperty]
        [Preserve]
        public string InitialState { get; set; }

        [JsonProperty]
        [Preserve]
        public string SubType { get; set; }

        /// <summary>
        /// Each of these counts always returns 0 and has no setter, so it does not follow the
        /// attachment or reference lists below.
        /// </summary>
        public int MediaAttachmentCount => 0;
        public int SystemReferencesCount => 0;
        public int ActionsCount => 0;
        public int FindingsCount => 0;
        public int? GetEStatus => 0;
        public int DocumentsCount => 0;
        public int TextReferencesCount => 0;

        [Preserve]
        public RecordLastUpdatedModel DetailLastUpdated { get; set; }

        [Preserve]
        public string LastDownloadedTime { get; set; }
        [Preserve]
        public string MobileUpdatedDateTime { get; set; }

        [Preserve]
        public long FileSizeLimitInBytes { get; set; }

        /// <summary>
        /// Returns the state's display name, or an empty string when that name is null.
        /// </summary>
        public string GetStatus()
        {
            return State.DisplayName ?? "";
        }

        [Preserve]
        public string Title { get; set; }

        /// <summary>
        /// Both title flags are fixed at false, so the title is always shown as editable and not
        /// confidential.
        /// </summary>
        public bool IsTitleReadOnly => false;

        public bool IsTitleConfidentail => false;

        [Preserve]
        public int OfflineInternalId { get; set; }
        [Preserve]
        public bool IsOfflineSaved { get; set; }

        /// <summary>
        /// Headers and Body read straight through Form, so they change whenever Form or its lists
        /// are replaced.
        /// </summary>
        public IList<DetailSectionModel> Headers => this.Form.Header;

        public IList<DetailSectionModel> Body => this.Form.BodyList.AuditConfiguration;

        /// <summary>
        /// These get-only lists have no JsonProperty, so JSON never fills or writes them.
        /// </summary>
        [Preserve]
        public IList<AuditSystemReferences> SystemReferences { get; }

        [Preserve]
        public IList<AuditDetailAttachments> DocumentAttachment { get; }

        [Preserve]
        public IList<AuditDetailAttachments> TextReferences { get; }

        [Preserve]
        public IList<AuditDetailAttachments> MediaAttachments { get; }

        [Preserve]
        public IList<AuditSystemReferences> AssociatedActions { get; }


        [Preserve]
        public IList<AuditSystemReferences> RemovedSystemReferences { get; }

        [Preserve]
        public IList<AuditDetailAttachments> RemovedDetailAttachments { get; }
        [Preserve]
        public IList<CorrectiveActionPlanModel> correctiveActionPlanHistory { get; }

        [Preserve]
        public bool IsReciprocalEnabled { get; set; }
    }
}
