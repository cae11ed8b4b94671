using System.Collections.Generic;
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    /// <summary>
    /// Short forms of the action sub types, kept for creating actions offline
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ActionSubTypeResponse : RealmObject
    {
        /// <summary>
        /// Realm lists are get-only. Json.NET fills the existing list instead of assigning a new
        /// one.
        /// </summary>
        [JsonProperty]
        public IList<ActionShortFormModel> SubTypes { get; }

        /// <summary>
        /// One stored response per Tag.
        /// </summary>
        [PrimaryKey]
        public string Tag { get; set; }
    }
}
