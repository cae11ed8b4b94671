/*
 * Realm-persisted models that cache deserialized server responses for offline use: three response
 * envelopes, each pairing a payload with ResultType, Message and Errors, plus two payload types.
 * With opt-in serialization only members marked JsonProperty are read from or written to JSON, so
 * Tag and Username never come from the payload and are set in code. Tag is each envelope's primary
 * key, so every stored response of one type needs its own Tag.
 */
using Newtonsoft.Json;
using Realms;
using System.Collections.Generic;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    [Preserve(AllMembers = true)]
    public class RecordPreviewDetailResponse : RealmObject
    {
        [JsonProperty]
        public RecordPreviewDetailModel Entity { get; set; }

        [JsonProperty]
        public string ResultType { get; set; }

        [JsonProperty]
        public string Message { get; set; }

        /// <summary>
        /// Get-only list: Realm supplies the list instance, and Json.NET fills a read-only
        /// collection property by adding items to the list the getter returns.
        /// </summary>
        [JsonProperty]
        public IList<ErrorsModel> Errors { get; }

        // Serialization of this value can/would be added if it were needed.
        [PrimaryKey]
        [Preserve(AllMembers = true)]
        public string Tag { get; set; }

        /// <summary>
        /// Without JsonProperty this is skipped by serialization, so it stays null unless assigned
        /// in code.
        /// </summary>
        [Preserve(AllMembers = true)]
        public string Username { get; set; }
    }

    [JsonObject(MemberSerialization.OptIn)]
    [Preserve(AllMembers = true)]
    public class RecordPreviewDetailModel : RealmObject
    {
        /// <summary>
        /// The four lists together form one record's detail payload; each is populated through its
        /// getter.
        /// </summary>
        [JsonProperty]
        public IList<DetailFieldsModel> Fields { get; }

        [JsonProperty]
        public IList<Transition> Transitions { get; }

        [JsonProperty]
        public IList<UserActionsModel> Actions { get; }

        [JsonProperty]
        public IList<AuditDetailAttachments> Attachments { get; }
    }

    [JsonObject(MemberSerialization.OptIn)]
    [Preserve(AllMembers = true)]
    public class SystemRecordsResponse : RealmObject
    {
        /// <summary>
        /// The record list is mapped from a JSON key of the same name as this property.
        /// </summary>
        [JsonProperty]
        public IList<SystemRecords> JSON { get; }

        [JsonProperty]
        public string ResultType { get; set; }

        [JsonProperty]
        public string Message { get; set; }

        [JsonProperty]
        public IList<ErrorsModel> Errors { get; }

        // Serialization of this value can/would be added if it were needed.
        [PrimaryKey]
        [Preserve(AllMembers = true)]
        public string Tag { get; set; }

        [Preserve(AllMembers = true)]
        public string Username { get; set; }
    }

    [JsonObject(MemberSerialization.OptIn)]
    [Preserve(AllMembers = true)]
    public class SystemRecords : RealmObject
    {
        [JsonProperty]
        [Preserve(AllMembers = true)]
        public string prefixNumber { get; set; }

        /// <summary>
        /// Declared as int, so the matching JSON value must be numeric for deserialization to
        /// succeed.
        /// </summary>
        [JsonProperty]
        [Preserve(AllMembers = true)]
        public int id { get; set; }

        [JsonProperty]
        [Preserve(AllMembers = true)]
        public string ImageClassName { get; set; }

        [JsonProperty]
        [Preserve(AllMembers = true)]
        public string name { get; set; }
    }

    [JsonObject(MemberSerialization.OptIn)]
    [Preserve(AllMembers = true)]
    public class SystemRecordTypeResponse : RealmObject
    {
        /// <summary>
        /// Holds the record-type payload; this envelope otherwise mirrors the other two response
        /// types.
        /// </summary>
        [JsonProperty]
        public IList<RecordTypeModel> RecordTypesModel { get; }

        [JsonProperty]
        public string ResultType { get; set; }

        [JsonProperty]
        public string Message { get; set; }

        [JsonProperty]
        public IList<ErrorsModel> Errors { get; }

        // Serialization of this value can/would be added if it were needed.
        [PrimaryKey]
        [Preserve(AllMembers = true)]
        public string Tag { get; set; }

        [Preserve(AllMembers = true)]
        public string Username { get; set; }
    }
}
