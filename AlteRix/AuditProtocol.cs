/*
 * Stores an audit protocol in Realm and maps it to JSON: an id, a title and a description, plus
 * lists of default findings, default actions and top-level elements.
 */
using System.Collections.Generic;
using RestSharp;
using Newtonsoft.Json;
using Realms;
namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class AuditProtocol: RealmObject
    {
        [JsonProperty]
        public int? InternalId { get; set; }
        [JsonProperty]
        public string Title { get; set; }
        [JsonProperty]
        public string Description { get; set; }
        [JsonProperty]
        public IList<AuditDefaultFinding> DefaultFindings { get; }
        [JsonProperty]
        public IList<AuditDefaultFinding> DefaultActions { get; }
        [JsonProperty]
        public IList<AuditElement> Elements { get; }
        /// <summary>
        /// This is an explicit public parameterless constructor, which Realm needs to create
        /// instances.
        /// </summary>
        public AuditProtocol()
        {
        }
    }
}
