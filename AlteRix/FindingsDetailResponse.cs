using System.Collections.Generic;
using Realms;
using Newtonsoft.Json;

namespace AlteRix
{
    /// <summary>
    /// Opt-in mode means only members marked JsonProperty are read from or written to JSON.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class FindingsDetailResponse : RealmObject
    {
        [JsonProperty]
        public FindingsDetailModel Entity { get; set; }

        [JsonProperty]
        public string ResultType { get; set; }

        [JsonProperty]
        public string Message { get; set; }

        [JsonProperty]
        public IList<ErrorsModel> Errors { get; }

        /// <summary>
        /// Tag is the Realm primary key, so stored responses need distinct Tag values.
        /// </summary>
        [PrimaryKey]
        [JsonProperty]
        public string Tag { get; set; }

        /// <summary>
        /// Lacking JsonProperty, Username never appears in JSON.
        /// </summary>
        public string Username { get; set; }
    }
}
