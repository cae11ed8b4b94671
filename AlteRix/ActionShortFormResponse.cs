/*
 * Realm-stored wrapper for a server reply about an action short form. The entity, result type,
 * message and errors come from JSON. Tag, which is the primary key, and the finding, offline,
 * subtype and user fields are set locally.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ActionShortFormResponse : RealmObject
    {
        [JsonProperty]
        public ActionShortFormModel Entity { get; set; }

        [JsonProperty]
        public string ResultType { get; set; }

        [JsonProperty]
        public string Message { get; set; }

        [JsonProperty]
        public IList<ErrorsModel> Errors { get; }

        [PrimaryKey]
        public string Tag { get; set; }
        public string FindingsId { get; set; }
        public string offlineId { get; set; }
        public string subTypeName { get; set; }
        public string Username { get; set; }
    }
}
