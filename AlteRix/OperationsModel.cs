/*
 * Realm-persisted operation entry that pairs an operation with its display name and child
 * operations, which are held as one string.
 */
using Realms;
using Newtonsoft.Json;

namespace AlteRix
{
    public class OperationsModel : RealmObject
    {
        [JsonProperty]
        public string operation { get; set; }

        [JsonProperty]
        public string displayName { get; set; }

        [JsonProperty]
        public string childOperations { get; set; }
    }
}
