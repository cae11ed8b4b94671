/*
 * Realm-stored unit entry with nullable Id and text Value; DataFieldMeasureUnit links to it
 * through Unit.
 */
using Newtonsoft.Json;
using Realms;
using AlteRix;

namespace AlteRix
{
	[JsonObject (MemberSerialization.OptIn)]
	[Preserve(AllMembers = true)]
    public class UnitDict : RealmObject
	{
		[JsonProperty]
		public int? Id { get; set; }
		[JsonProperty]
		public string Value { get; set; }
    }
}
