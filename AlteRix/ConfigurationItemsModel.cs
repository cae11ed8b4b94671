using System.Collections.Generic;
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn), Preserve(AllMembers = true)]
    public class ConfigurationItemsModel : RealmObject
    {
        [JsonProperty]
        public string Priority { get; set; }

        [JsonProperty]
        public string Classification { get; set; }

        [JsonProperty]
        public IList<ActionsGridItemModels> ActionsGridItems { get; }

        [JsonProperty]
        public string AcceptancePeriodType { get; set; }

        [JsonProperty]
        public int AcceptancePeriod { get; set; }

        [JsonProperty]
        public string CompletionPeriodType { get; set; }

        [JsonProperty]
        public int CompletionPeriod { get; set; }

        [JsonProperty]
        public bool MandatoryAcceptance { get; set; }

        [JsonProperty]
        public bool MandatoryApprove { get; set; }

        [JsonProperty]
        public IList<Transition> Transitions { get; }
    }
}
