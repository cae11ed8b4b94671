/*
 * Realm object for a checklist detail; only InternalId comes from JSON, and DetailLastUpdated is
 * kept locally.
 */
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class AuditCheckListDetailModel : RealmObject
    {
        [JsonProperty]
        public int InternalId { get; set; }

        public RecordLastUpdatedModel DetailLastUpdated { get; set; }
    }
}
