/*
 * Realm-stored selectable list entry whose DisplayName maps to the JSON name Value; IsChecked
 * stays out of JSON because serialization is opt-in.
 */
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
	[JsonObject (MemberSerialization.OptIn)]
	[Preserve(AllMembers = true)]
    public class DataFieldListItem : RealmObject
    {
		[JsonProperty]
		public int? Id { get; set; }
		[JsonProperty("Value")]
		public string DisplayName { get; set; }
		[Preserve]
		public bool IsChecked { get; set; }

		public DataFieldListItem()
		{
		}

        /// <summary>
        /// Copies all three fields into a new unmanaged instance; a null item throws.
        /// </summary>
        public DataFieldListItem(DataFieldListItem item)
        {
			Id = item.Id;
			DisplayName = item.DisplayName;
			IsChecked = item.IsChecked;
        }
    }
}
