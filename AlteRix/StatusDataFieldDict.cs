/*
 * Realm-stored status entry pairing a Value with its SuperStatus, both mapped to JSON by property
 * name.
 */
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
	[JsonObject (MemberSerialization.OptIn)]
	[Preserve(AllMembers = true)]
    public class StatusDataFieldDict: RealmObject
	{
		[JsonProperty]
		public string SuperStatus { get; set; }
		[JsonProperty]
		public string Value { get; set; }
	}
}
