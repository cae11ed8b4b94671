/*
 * Defines Realm-stored classes that are also filled from JSON. With opt-in serialization, only
 * members marked JsonProperty are read or written, so Tag and Username stay local to storage.
 */
using Newtonsoft.Json;
using Realms;
using System.Collections.Generic;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class RecordSaveFields : RealmObject
    {
        [JsonProperty]
        [Preserve]
        public string Name { get; set; }
        /// <summary>
        /// Goes through AuditDatafieldConverter instead of default deserialization.
        /// </summary>
        [JsonProperty("Value")]
        [JsonConverter(typeof(AuditDatafieldConverter))]
        [Preserve]
        public AuditDatafieldValues Value { get; set; }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class ActionsDetailResponse : RealmObject
    {
        [JsonProperty]
        [Preserve]
        public ActionsDetailModel Entity { get; set; }
        [JsonProperty]
        [Preserve]
        public string ResultType { get; set; }
        [JsonProperty]
        [Preserve]
        public string Message { get; set; }
        [JsonProperty]
        [Preserve]
        public IList<ErrorsModel> Errors { get; }
        /// <summary>
        /// Primary key: each stored response needs a distinct Tag, set by the caller.
        /// </summary>
        [PrimaryKey]
        [Preserve]
        public string Tag { get; set; }
        [Preserve]
        public string Username { get; set; }
    }
}
