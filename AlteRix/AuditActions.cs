/*
 * Realm-stored audit action record. With opt-in serialization, only properties marked JsonProperty
 * go to or from JSON; the proposed resolution date stays a plain string.
 */
using System;

using Newtonsoft.Json;
using AlteRix;

using Realms;


namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class AuditActions : RealmObject
    {
        [JsonProperty] public int? InternalId { get; set; }
        [JsonProperty] public string Id { get; set; }
        [JsonProperty] public string Title { get; set; }
        [JsonProperty] public string Type { get; set; }
        [JsonProperty] public string ProposedResolutionDate { get; set; }
        [JsonProperty] public string State { get; set; }
    }
}
