/*
 * Stores a create-action reply in Realm, keeping its JSON fields alongside locally set metadata.
 */
using Realms;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace AlteRix
{
    /// <summary>
    /// Opt-in serialization maps only the JsonProperty members to JSON, so SubTypeKey, Tag and
    /// Username never come from the payload.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    [Preserve(AllMembers = true)]
    public class ActionCreateResponse : RealmObject
    {
        [JsonProperty]
        public ActionCreateModel Entity { get; set; }

        [JsonProperty]
        public string ResultType { get; set; }

        [JsonProperty]
        public string Message { get; set; }

        [JsonProperty]
        public IList<ErrorsModel> Errors { get; }

        public string SubTypeKey { get; set; }

        /// <summary>
        /// As the Realm primary key, Tag must be unique among stored responses.
        /// </summary>
        [PrimaryKey]
        public string Tag { get; set; }

        public string Username { get; set; }
    }
}
