/*
 * Holds the reference list and its limits inside an audit reply, stored by Realm and filled from
 * JSON.
 */
using System.Collections.Generic;
using Realms;
using Newtonsoft.Json;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class RecordReferenceModel : RealmObject
    {
        /// <summary>
        /// Get-only, as Realm requires for list properties.
        /// </summary>
        [JsonProperty]
        public IList<AuditReferencesResponseModel> RecordReferences { get; }

        [JsonProperty]
		public int Count { get; set; }

        [JsonProperty]
		public bool IsResiprocal { get; set; }

        [JsonProperty]
		public long FileSizeLimitInBytes { get; set; }

    }
}
