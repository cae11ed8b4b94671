/*
 * Stores a finding-create response from JSON in a Realm database, with extra local fields that are
 * not read from the JSON.
 */
using Newtonsoft.Json;
using Realms;
using System.Collections.Generic;

namespace AlteRix
{
    /// <summary>
    /// Opt-in means only members marked JsonProperty are read from or written to JSON.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class FindingCreateResponse : RealmObject
    {
        [JsonProperty]
        public FindingCreateModel Entity { get; set; }

        [JsonProperty]
        public string ResultType { get; set; }

        [JsonProperty]
        public string Message { get; set; }

        [JsonProperty]
        public IList<ErrorsModel> Errors { get; }

        public string SubTypeKey { get; set; }

        /// <summary>
        /// Realm primary key, so each stored response needs a unique Tag.
        /// </summary>
        [PrimaryKey]
        public string Tag { get; set; }

        public string Username { get; set; }
    }
}
