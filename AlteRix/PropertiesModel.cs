/*
 * Realm-stored properties of an action; all three values are read from and written to JSON.
 */
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
	[JsonObject(MemberSerialization.OptIn)]
	public class PropertiesModel : RealmObject
	{
		[JsonProperty]
		public int InternalId { get; set; }

		[JsonProperty]
		public int parentId { get; set; }

		[JsonProperty]
		public int CountActionsToAnswer { get; set; }


    }
}
