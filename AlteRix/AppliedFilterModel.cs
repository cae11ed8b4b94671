/*
 * Realm-persisted filter record mapped from JSON, holding an operation, two scalar values and a
 * string list.
 */
using System.Collections.Generic;
using Realms;
using Newtonsoft.Json;

namespace AlteRix
{
    public class AppliedFilterModel : RealmObject
    {
        [JsonProperty]
        public string operation { get; set; }

        [JsonProperty]
        public string value { get; set; }

        [JsonProperty]
        public string value2 { get; set; }

        /// <summary>
        /// Getter-only, so its entries are changed but the list is never replaced.
        /// </summary>
        [JsonProperty]
        public IList<string> arrValue { get; }
    }
}
