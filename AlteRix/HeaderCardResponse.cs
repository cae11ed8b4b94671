/*
 * Holds a header cards reply with result status and errors, stored in Realm under the Tag primary
 * key; it also implements HeaderCards.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    [Preserve(AllMembers = true)]
    public class HeaderCardResponse : RealmObject, HeaderCards
    {
        [JsonProperty] public IList<HeaderCardModel> headerCards { get; }
        [JsonProperty] public string ResultType { get; set; }
        [JsonProperty] public string Message { get; set; }
        [JsonProperty] public IList<ErrorsModel> Errors { get; }
        /// <summary>
        /// Tag and Username fall outside opt-in JSON mapping, so they must be set in code.
        /// </summary>
        [PrimaryKey] public string Tag { get; set; }
        public string Username { get; set; }
    }
}
