/*
 * Result of saving an audit, stored through Realm and mapped to JSON by Json.NET, which under
 * opt-in mode maps only the members marked JsonProperty.
 */
using AlteRix;
using Newtonsoft.Json;
using Realms;
using System.Collections.Generic;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class UnifiedAuditSaveResponse : RealmObject
    {
        [JsonProperty] [Realms.Preserve] public string ResultType { get; set; }
        [JsonProperty][Realms.Preserve] public string Message { get; set; }
        /// <summary>
        /// Has no setter, as Realm requires for list properties, so Json.NET fills the existing
        /// list instead of assigning a new one.
        /// </summary>
        [JsonProperty][Realms.Preserve] public IList<ErrorsModel> Errors { get; }
        [JsonProperty][Realms.Preserve] public Payment Payment { get; set; }
        [JsonProperty] [Realms.Preserve] public string LastUpdatedDateTime { get; set; }
        [JsonProperty][Realms.Preserve] public string PaymentMessage { get; set; }
        [JsonProperty][Realms.Preserve] public bool PaymentDoneAtWeb { get; set; }
        [JsonProperty][Realms.Preserve] public string AuditLastUpdated { get; set; }
    }
}
