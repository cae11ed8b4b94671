/*
 * Stores an audit action subtype in Realm; with opt-in serialization, only properties marked
 * JsonProperty are read from or written to JSON.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using AlteRix;

using Realms;


namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class AuditActionSubtypes : RealmObject
    {
        [JsonProperty]
        public int? InternalId { get; set; }

        [JsonProperty]
        public string SubTypeName { get; set; }

        /// <summary>
        /// Getter-only list, so it is filled in place rather than assigned.
        /// </summary>
        [JsonProperty]
        public IList<AlteRix.AuditDatafield> DataFields { get; }

        [JsonProperty]
        public int VersionItemId { get; set; }
    }
}
