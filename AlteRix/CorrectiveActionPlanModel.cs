/*
 * Defines a Realm-stored record for one corrective action plan, whose JSON-mapped fields are all
 * held as strings, including both due dates.
 */
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    [Preserve(AllMembers = true)]
    public class CorrectiveActionPlanModel : RealmObject
    {
        [JsonProperty]
        public string Title { get; set; }

        [JsonProperty]
        public string Status { get; set; }

        [JsonProperty]
        public string SuperType { get; set; }

        /// <summary>
        /// Dates are raw strings, so sorting or comparing them needs parsing first, and nothing
        /// here checks their format.
        /// </summary>
        [JsonProperty]
        public string DueDate { get; set; }

        [JsonProperty]
        public string CapDueDate { get; set; }

        [JsonProperty]
        public string CAPID { get; set; }

        [JsonProperty]
        public string ImageClassName { get; set; }

        [JsonProperty]
        public string Submited { get; set; }

        [JsonProperty]
        public string Assessor { get; set; }

        [JsonProperty]
        public string Reviewed { get; set; }

        [JsonProperty]
        public string HoverButton { get; set; }
    }
}
