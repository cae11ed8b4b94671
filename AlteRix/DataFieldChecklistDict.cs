/*
 * Realm-stored checklist entry whose Id, DisplayName and Sequence are its only JSON-mapped
 * members, all held as text.
 */
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
	[JsonObject (MemberSerialization.OptIn)]
	[Preserve(AllMembers = true)]
    public class DataFieldChecklistDict : RealmObject
    {
		[JsonProperty]
		public string Id { get; set; }
		[JsonProperty]
		public string DisplayName { get; set; }
		[JsonProperty]
		public string Sequence { get; set; }
    }
}
