/*
 * An updates response is stored in Realm and mapped from JSON through its JsonProperty members.
 * Tag and Username have no JsonProperty, so JSON never fills them.
 */
using System.Collections.Generic;
using Realms;
using Newtonsoft.Json;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    [Preserve(AllMembers = true)]
    public class HomeUpdatesResponse : RealmObject
    {
        [JsonProperty]
        [Preserve]
        public IList<UpdatesModel> Updates { get; }

        [JsonProperty]
        [Preserve]
        public string ResultType { get; set; }

        [JsonProperty]
        [Preserve]
        public string Message { get; set; }

        [JsonProperty]
        [Preserve]
        public IList<ErrorsModel> Errors { get; }

        /// <summary>
        /// Tag is the primary key, so each stored response needs its own Tag.
        /// </summary>
        [PrimaryKey]
        [Preserve]
        public string Tag { get; set; }

        [Preserve]
        public string Username { get; set; }
    }
}
