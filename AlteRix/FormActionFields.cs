/*
 * Realm-stored form with a title, URL and lists of Fields and Actions; the lists have no setters,
 * so callers add to the existing lists instead of replacing them.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class FormActionFields : RealmObject
    {
        [Preserve]
        [JsonProperty]
        public string Title { get; set; }

        [Preserve]
        [JsonProperty]
        public string Url { get; set; }

        [Preserve]
        [JsonProperty]
        public IList<Fields> Fields { get; }

        [Preserve]
        [JsonProperty]
        public IList<Actions> Actions { get; }

        [Preserve]
        public FormActionFields()
        {

        }
    }
}
