/*
 * Realm-persisted reference to a system record tied to a question id, optionally holding that
 * record's full AuditReferencesResponseModel in Detail.
 */
using System;
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    public class AuditSystemReferences : RealmObject
    {
        public string InternalId { get; set; }
        public string RecordType { get; set; }
        public string State { get; set; }
        public string? Title { get; set; }
        public string LastUpdated { get; set; }
        public int QuestionId { get; set; }
        public string? ImageClassName { get; set; }
        /// <summary>
        /// Newtonsoft.Json leaves this out when it is null on write and skips null values on read.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string? PrefixNumber { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public AuditReferencesResponseModel? Detail { get; set; }
        public bool IsOffline { get; set; }
        public bool AlreadyAdded { get; set; }
        public bool IsRemoved { get; set; }
        /// <summary>
        /// Has no setter and returns fixed text, so Realm does not store it.
        /// </summary>
        public string Type {
            get{
                return "System Record";
            }
        }
    }
}
