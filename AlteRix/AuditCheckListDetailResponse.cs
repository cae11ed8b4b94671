/*
 * Stores one audit checklist detail reply, read from JSON, as a Realm object.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class AuditCheckListDetailResponse : RealmObject
    {
        [JsonProperty]
        public AuditCheckListDetailModel Entity { get; set; }

        [JsonProperty]
        public string ResultType { get; set; }

        [JsonProperty]
        public string Message { get; set; }

        [JsonProperty]
        public IList<ErrorsModel> Errors { get; }

        /// <summary>
        /// With OptIn serialization, Tag and Username have no JsonProperty, so JSON never fills
        /// them; Tag is the Realm primary key.
        /// </summary>
        [PrimaryKey]
        public string Tag { get; set; }

        public string Username { get; set; }
    }
}
