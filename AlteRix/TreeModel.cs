/*
 * Realm-stored, JSON-deserialised tree node; only the attributed properties are read from JSON,
 * and children nests further TreeModel nodes to any depth.
 */
using System.Collections.Generic;

using Newtonsoft;
using Newtonsoft.Json;
using Realms;


namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class TreeModel : RealmObject
    {
        [JsonProperty]
        public IList<TreeModel> children { get; }
        [JsonProperty]
        public int id { get; set; }
        [JsonProperty]
        public string name { get; set; }
        [JsonProperty]
        public string nodeType { get; set; }
        [JsonProperty]
        public bool selectable { get; set; }
    }
}
