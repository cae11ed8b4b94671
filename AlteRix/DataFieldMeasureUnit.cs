/*
 * Realm-stored measured value whose unit is carried three ways: as text, as a nullable id and as a
 * linked UnitDict.
 */
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
	[JsonObject (MemberSerialization.OptIn)]
	[Preserve(AllMembers = true)]
    public class DataFieldMeasureUnit : RealmObject
    {
		[JsonProperty]
		public double? Value { get; set; }
		[JsonProperty]
		public string MeasureUnit { get; set; }
		[JsonProperty]
		public int? MeasureUnitId { get; set; }
		[JsonProperty]
		public UnitDict Unit { get; set; }
    }
}
