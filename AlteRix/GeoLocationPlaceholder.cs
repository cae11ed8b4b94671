/*
 * Realm-stored latitude and longitude pair, held as strings and mapped to JSON under their
 * property names.
 */
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
	[JsonObject (MemberSerialization.OptIn)]
	[Preserve(AllMembers = true)]
	public class GeoLocationPlaceholder : RealmObject
	{
		
		[JsonProperty]
		public string Latitude { get; set; }
		[JsonProperty]
		public string Longitude { get; set; }
	}
}
