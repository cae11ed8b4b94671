/*
 * Stores text-question settings in Realm; with opt-in serialization, JSON maps only the
 * JsonProperty members.
 */
using Realms;
using Newtonsoft.Json;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class AuditQuestionTextConfig : RealmObject
    {
        /// <summary>
        /// Nullable members stay null when the JSON omits them.
        /// </summary>
        [JsonProperty]
		public int? Id { get; set; }

        [JsonProperty]
		public bool? MaxCharacterEnabled { get; set; }

        [JsonProperty]
		public int? MaxLenght { get; set; }

        [JsonProperty]
		public bool? ManualScoringEnabled { get; set; }

        [JsonProperty]
		public int? MaximumScore { get; set; }

        [JsonProperty]
		public int? ComplianceScore { get; set; }

    }
}
