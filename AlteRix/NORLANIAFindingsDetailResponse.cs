/*
 * Stores a finding-detail response from JSON in Realm, keeping the entity, result type, message
 * and error list together as one record.
 */
namespace AlteRix
{
    using System.Collections.Generic;
    using Realms;
    using Newtonsoft.Json;

    [JsonObject(MemberSerialization.OptIn)]
    public class NORLANIAFindingsDetailResponse: RealmObject
    {
        [JsonProperty] [Preserve] public NORLANIAFindingDetailModel Entity { get; set; }
        [JsonProperty] [Preserve] public string ResultType { get; set; }
        [JsonProperty] [Preserve] public string Message { get; set; }
        [JsonProperty] [Preserve] public IList<ErrorsModel> Errors { get; }
        /// <summary>
        /// Tag and Username lack JsonProperty, so under opt-in serialization JSON never fills them;
        /// Tag is the Realm key.
        /// </summary>
        [PrimaryKey][Preserve] public string Tag { get; set; }
        [Preserve] public string Username { get; set; }
    }
}
