/*
 * Holds a Realm-stored finding record that Newtonsoft serializes in opt-in mode, so only the
 * members marked JsonProperty reach JSON and the counts, title and offline fields stay out. The
 * title, read-only flag and confidential flag all come from the "Finding" field of the header
 * section named "MidLayout", and a title set on the record takes precedence over that field.
 * Attachment and reference counts read the matching lists, while the actions, findings and EStatus
 * values are fixed at zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Realms;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class NORLANIAFindingDetailModel : RealmObject, RecordDetailModel, Form
    {
        [JsonProperty]
        public ConfigurationModel Configuration { get; set; }
        [JsonProperty]
        public DetailFormModel Form { get; set; }
        [JsonProperty]
        public StateModel State { get; set; }
        [JsonProperty]
        public string InitialState { get; set; }
        [JsonProperty]
        public IList<Transition> Transitions { get; }
        [JsonProperty]
        public IList<UserActionsModel> Actions { get; }
        [JsonProperty]
        public int? InternalId { get; set; }
        [JsonProperty]
        public string InternalGUID { get; set; }
        [JsonProperty]
        public int VersionItemId { get; set; }
        [JsonProperty]
        public bool RecordEditable { get; set; }
        [JsonProperty]
        public string SubType { get; set; }
        public int MediaAttachmentCount
        {
            get
            {
                return this.MediaAttachments.Count;
            }
        }
        public int SystemReferencesCount
        {
            get
            {
                return this.SystemReferences.Count;
            }
        }
        /// <summary>
        /// Returns zero whatever AssociatedActions holds.
        /// </summary>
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
        public int? GetEStatus
        {
            get => 0;
        }
        public int DocumentsCount
        {
            get
            {
                return this.DocumentAttachment.Count;
            }
        }
        public int TextReferencesCount
        {
            get
            {
                return this.TextReferences.Count;
            }
        }
        public RecordLastUpdatedModel DetailLastUpdated { get; set; }
        public string LastDownloadedTime { get; set; }
        public string MobileUpdatedDateTime { get; set; }
        public long FileSizeLimitInBytes { get; set; }
        /// <summary>
        /// Falls back to an empty string when the current state has no display name.
        /// </summary>
        public string GetStatus()
        {
            return this.State.DisplayName ?? "";
        }
        public string TitleModified
        {
            get;
            set;
        }
        /// <summary>
        /// Setting the title writes only to TitleModified and leaves the form field unchanged.
        /// Assigning null or an empty string makes the getter fall back to the form's value again.
        /// </summary>
        public string Title
        {
            get { return GetTitle(); }
            set { this.TitleModified = value; }
        }

        /// <summary>
        /// The order of checks is: a non-empty TitleModified first, then the form field's ValueStr,
        /// then an empty string.
        /// </summary>
        private string GetTitle()
        {
            try
            {
                if (!string.IsNullOrEmpty(TitleModified)) return TitleModified;

                // Find returns null when no "MidLayout" section exists, so the Fields access
                // throws and the catch turns that into an empty title. A missing "Finding" field
                // throws at field.Value and ends the same way.
                DetailFieldsModel field = this.Form.Header.ToList().Find(x => x.Name == "MidLayout").Fields.ToList().Find(x => x.Name == "Finding");
                AuditDatafieldValues value = field.Value;
                if (value != null && !string.IsNullOrEmpty(value.ValueStr))
                    return value.ValueStr;
            }
            catch (Exception e)
            {

            }
            return "";
        }

        /// <summary>
        /// Defaults to true when the field is absent or the lookup throws, so a title that cannot
        /// be located is treated as not editable.
        /// </summary>
        public bool IsTitleReadOnly
        {
            get
            {
                try
                {
                    DetailFieldsModel field = this.Form.Header.ToList().Find(x => x.Name == "MidLayout").Fields.ToList().Find(x => x.Name == "Finding");
                    if (field != null)
                        return field.ReadOnly;
                }
                catch (Exception e)
                {

                }
                return true;
            }
        }
        /// <summary>
        /// Defaults to false on the same failures, so a title that cannot be located is treated as
        /// not confidential.
        /// </summary>
        public bool IsTitleConfidentail
        {
            get
            {
                try
                {
                    DetailFieldsModel field = this.Form.Header.ToList().Find(x => x.Name == "MidLayout").Fields.ToList().Find(x => x.Name == "Finding");
                    if (field != null)
                        return field.Confidential;
                }
                catch (Exception e)
                {

                }
                return false;
            }
        }

        public int OfflineInternalId { get; set; }
        public bool IsOfflineSaved { get; set; }
        /// <summary>
        /// Headers and Body expose Form's own lists rather than copies, so changes made through
        /// them reach Form.
        /// </summary>
        public IList<DetailSectionModel> Headers
        {
            get
            {
                return this.Form.Header;
            }
        }
        public IList<DetailSectionModel> Body
        {
            get
            {
                return this.Form.Body;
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
    }
}
