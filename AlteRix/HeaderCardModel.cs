/*
 * Card data is read from JSON into a Realm-stored object, and only members marked JsonProperty are
 * mapped because serialization is opt-in. GetTotalValue turns the card's total into text and takes
 * it from the nested multiValues only for pie-chart cards that have them.
 */
using Newtonsoft.Json;
using Realms;
using System.Collections.Generic;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    [Preserve(AllMembers = true)]
    public class HeaderCardModel : RealmObject
    {
        [JsonProperty]
        [Preserve]
        public string joinString { get; set; }

        [JsonProperty]
        [Preserve]
        public string imageClass { get; set; }

        [JsonProperty]
        [Preserve]
        public IList<string> filterKey { get; }

        [JsonProperty]
        [Preserve]
        public IList<string> alias { get; }

        [JsonProperty]
        [Preserve]
        public int value { get; set; }

        [JsonProperty]
        [Preserve]
        public int totalValue { get; set; }

        [JsonProperty]
        [Preserve]
        public string cardType { get; set; }

        [JsonProperty]
        [Preserve]
        public string displayName { get; set; }

        [JsonProperty]
        [Preserve]
        public string colorStyle { get; set; }

        [JsonProperty]
        [Preserve]
        public string cardName { get; set; }

        [JsonProperty]
        [Preserve]
        public HeaderCardMultiValues multiValues { get; set; }

        /// <summary>
        /// This property is read-only and not marked JsonProperty, so it never goes into JSON.
        /// </summary>
        public string GetTotalValue
        {
            get
            {
                // For example, cardType "TwoValuesPieChart" with multiValues.totalValue 12 gives
                // "12". Any other type, or a null multiValues, falls back to totalValue.
                if (cardType == "TwoValuesPieChart")
                {
                    if (multiValues != null)
                    {
                        return multiValues.totalValue.ToString();
                    }
                }
                return totalValue.ToString();
            }
        }
    }
}
