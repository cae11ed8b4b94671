/*
 * Stores one category as a Realm object that is also read from and written to JSON. With opt-in
 * serialization, only members marked JsonProperty take part in JSON, so IsCollapsed is saved in
 * Realm but left out of JSON.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Realms;
using Newtonsoft.Json;
using System.Xml.Serialization;
namespace AlteRix
{
	[JsonObject(MemberSerialization.OptIn)]
	public class Category : RealmObject
    {
		[JsonProperty, Realms.Preserve]
		public string ElementType { get; set; }
		[JsonProperty, Realms.Preserve]
		public int ElementId { get; set; }
		[JsonProperty, Realms.Preserve]
		public string DisplayTitle { get; set; }
		[JsonProperty, Realms.Preserve]
		public IList<CategoryElements> Elements { get; }
		/// <summary>
		/// No JsonProperty here, so this flag is stored locally and never sent or read as JSON.
		/// </summary>
		[Realms.Preserve]
		public bool IsCollapsed { get; set; }
		[JsonProperty, Realms.Preserve]
		public bool IsCompleted { get; set; }
		[JsonProperty, Realms.Preserve]
		public int Id { get; set; }
		[JsonProperty, Realms.Preserve]
		public string DisplayName { get; set; }
		[JsonProperty, Realms.Preserve]
		public string FieldType { get; set; }
		[JsonProperty, Realms.Preserve]
		public IList<AuditDatafield> DataFields { get; }
	}
}
