/*
 * Realm-stored response holding a profile list along with a result type, message and errors.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Realms;
namespace AlteRix.Models.SwitchProfile
{
    /// <summary>
    /// Switch profile response model.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    [Preserve(AllMembers = true)]
    public class SwitchProfileResponseModel : RealmObject
    {
        /// <summary>
        /// With OptIn serialization only JsonProperty members map to JSON, and listModel's key is
        /// its own name.
        /// </summary>
        [JsonProperty]
        public ProfileListModel listModel { get; set; }
        [JsonProperty]
        public string ResultType { get; set; }
        [JsonProperty]
        public string Message { get; set; }
        [JsonProperty]
        public IList<ErrorsModel> Errors { get; }
    }
}
