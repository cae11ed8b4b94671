/*
 * Realm-stored option exposed through RecordOptions; DisplayValue is an alias for Value, and
 * IsChecked is left out of JSON.
 */
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
	[JsonObject (MemberSerialization.OptIn)]
	[Preserve(AllMembers = true)]
	public class DetailFieldOptionsModel : RealmObject, RecordOptions
    {
		[JsonProperty]
		public int Id { get; set; }
		[JsonProperty]
		public string Value { get; set; }
		[JsonProperty]
        public string InnerValue { get; set; }
		[Preserve]
		public bool IsChecked { get; set; }
		public string DisplayValue { get { return Value; } set { Value = value; } }
		/// <summary>
		/// Forwards to the public Id, so both views read and write one stored value.
		/// </summary>
		int RecordOptions.Id { get => this.Id; set => this.Id = value; }
	}
}
