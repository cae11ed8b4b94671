/*
 * Defines the detail-screen data that is both parsed from JSON and stored as Realm objects: a
 * section holds fields, and a field may carry grid actions, options and a value. Because
 * serialization is opt-in, only members tagged with JsonProperty are read or written. The field
 * model also exposes alias properties, used through DataField, that read and write the same stored
 * values under other names.
 */
using Newtonsoft.Json;
using Realms;
using System.Collections.Generic;
using System.Linq;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    [Preserve(AllMembers = true)]
    public class UserActionsModel : RealmObject
    {
        [JsonProperty]
        public string Identifier { get; set; }

        [JsonProperty]
        public string DisplayName { get; set; }

        [JsonProperty]
        public string Url { get; set; }
    }


    [JsonObject(MemberSerialization.OptIn)]
    [Preserve(AllMembers = true)]
    public class DetailSectionModel : RealmObject
    {
        [JsonProperty]
        public string Name { get; set; }

        [JsonProperty]
        public string DisplayName { get; set; }

        [JsonProperty]
        public bool SectionDisabled { get; set; }

        [JsonProperty]
        public string SectionInfo { get; set; }

        [JsonProperty]
        public string Type { get; set; }

        /// <summary>
        /// There is no setter, so Json.NET adds the parsed items into the existing list rather than
        /// assigning a new one.
        /// </summary>
        [JsonProperty]
        public IList<DetailFieldsModel> Fields { get; }
    }

    [JsonObject(MemberSerialization.OptIn)]
    [Preserve(AllMembers = true)]
    public class DetailFieldsModel : RealmObject, DataField
    {
        [JsonProperty]
        public bool ShowAttachments { get; set; }

        [JsonProperty]
        public bool AttachmentsRequired { get; set; }

        [JsonProperty]
        public string DisplayName { get; set; }

        [JsonProperty]
        public string FieldType { get; set; }

        [JsonProperty]
        public bool Mandatory { get; set; }

        [JsonProperty]
        public string Name { get; set; }

        [JsonProperty]
        public bool Confidential { get; set; }

        [JsonProperty]
        public bool ReadOnly { get; set; }

        [JsonProperty]
        public string Type { get; set; }

        [JsonProperty]
        public string NodeType { get; set; }

        [JsonProperty]
        public string PlaceHolder { get; set; }

        [JsonProperty]
        public bool AllowMultiple { get; set; }

        [JsonProperty]
        public string PlainValue { get; set; }

        [JsonProperty]
        public IList<UserActionsModel> GridActions { get; }

        [JsonProperty]
        public bool IsGridEditable { get; set; }

        /// <summary>
        /// Options and Value are built from the raw JSON by their named converters, not by default
        /// mapping.
        /// </summary>
        [JsonProperty("Options")]
        [JsonConverter(typeof(AuditDatafieldOptionsConverter))]
        public AuditDatafieldValues Options { get; set; }

        [JsonProperty("Value")]
        [JsonConverter(typeof(AuditDatafieldConverter))]
        public AuditDatafieldValues Value { get; set; }

        /// <summary>
        /// Always reports Name, and values assigned here are discarded.
        /// </summary>
        public string FieldName { get { return this.Name; } set { } }

        /// <summary>
        /// It has no JsonProperty tag, so JSON never fills it.
        /// </summary>
        public bool IsHidden { get; set; }

        /// <summary>
        /// Both this and DisplayName are bound from JSON and share one stored value, so whichever
        /// key Json.NET reads last wins.
        /// </summary>
        [JsonProperty]
        public string FieldLabel { get { return DisplayName; } set { DisplayName = value; } }

        public bool IsMandatory { get { return Mandatory; } set { Mandatory = value; } }

        /// <summary>
        /// Inverse of ReadOnly: setting this to true stores ReadOnly as false.
        /// </summary>
        public bool IsEditable { get { return !ReadOnly; } set { ReadOnly = !value; } }

        public bool IsShowAttachments { get { return ShowAttachments; } set { ShowAttachments = value; } }

        public bool IsAttachmentsRequired { get { return AttachmentsRequired; } set { AttachmentsRequired = value; } }

        /// <summary>
        /// Builds a fresh list on every read by converting each MSCategoryList item to
        /// RecordOptions, so Options must be non-null.
        /// </summary>
        public IList<RecordOptions> _Options { get { return this.Options.MSCategoryList.ToList().ConvertAll<RecordOptions>(x => x); } }

        /// <summary>
        /// Starts empty and is not bound to JSON, so it fills only when code adds to Attachments.
        /// </summary>
        private IList<AuditDetailAttachments> attachments = new List<AuditDetailAttachments>();

        public IList<AuditDetailAttachments> Attachments { get { return this.attachments; } }
    }
}
