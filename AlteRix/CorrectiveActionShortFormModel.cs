/*
 * Holds the body of a corrective action short form: fields, attachments, transitions and actions
 * as Realm lists, plus title, state, properties, IDs and an editable flag.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    [Preserve(AllMembers = true)]
    public class CorrectiveActionShortFormModel : RealmObject
    {
        /// <summary>
        /// These lists have no setter because Realm manages them, so Json.NET fills them by adding
        /// to the existing list instead of assigning a new one.
        /// </summary>
        [JsonProperty]
        public IList<DetailFieldsModel> Fields { get; }

        [JsonProperty]
        public IList<AuditDetailAttachments> Attachments { get; }

        [JsonProperty]
        public IList<Transition> Transitions { get; }

        [JsonProperty]
        public IList<ActionsGridItemModels> Actions { get; }

        [JsonProperty]
        public PropertiesModel Properties { get; set; }

        [JsonProperty]
        public string Title { get; set; }

        [JsonProperty]
        public StateModel State { get; set; }

        [JsonProperty]
        public int VersionItemId { get; set; }

        [JsonProperty]
        public int InternalId { get; set; }

        [JsonProperty]
        public string SubType { get; set; }

        [JsonProperty]
        public bool RecordEditable { get; set; }
    }
}
