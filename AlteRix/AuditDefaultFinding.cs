/*
 * Stores an audit finding as a Realm object, and Json.NET serializes only the properties marked
 * with JsonProperty.
 */
using Newtonsoft.Json;
using Realms;
using System.Collections.Generic;

namespace AlteRix
{
    /// <summary>
    /// With opt-in serialization, a new property without JsonProperty is skipped by Json.NET.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AuditDefaultFinding : RealmObject
    {
        //AUDIT FINDING DETAIL
        [JsonProperty]
        public int? SubTypeId { get; set; }
        [JsonProperty]
        public string SubTypeName { get; set; }
        [JsonProperty]
        public int? QuestionId { get; set; }
        [JsonProperty]
        public int? QuestionOptionId { get; set; }
        /// <summary>
        /// The collection has no setter, so callers add items to the existing list rather than
        /// assign a new one.
        /// </summary>
        [JsonProperty]
        public IList<AuditDatafield> DataFields { get; }   
        [JsonProperty]
        public int? InternalId { get; set; }
        /// <summary>
        /// This is not nullable like the ids above, so a missing value reads as zero.
        /// </summary>
        [JsonProperty]
        public int VersionItemId { get; set; }
        [JsonProperty]
        public IList<AuditActionSystemReferences> SystemReferences { get; }
        [JsonProperty]
        public IList<AuditDetailAttachments> DocumentAttachment { get; }
        [JsonProperty]
        public IList<AuditDetailAttachments> TextReferences { get; }
        [JsonProperty]
        public IList<AuditDetailAttachments> MediaAttachment { get; }
    }
}
