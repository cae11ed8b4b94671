/*
 * Maps a reply to an audit creation from JSON and stores it in Realm, keyed by Tag.
 */
using Newtonsoft.Json;
using Realms;
using System.Collections.Generic;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class AuditCreateResponse : RealmObject
    {
        [JsonProperty]
        public AuditCreateModel Entity { get; set; }

        [JsonProperty]
        public string ResultType { get; set; }

        [JsonProperty]
        public string Message { get; set; }

        [JsonProperty]
        public IList<ErrorsModel> Errors { get; }

        /// <summary>
        /// Tag and Username lack JsonProperty, so under opt-in mode JSON deserialization leaves
        /// them unset.
        /// </summary>
        [PrimaryKey]
        public string Tag { get; set; }

        public string Username { get; set; }
        
    }
}
