/*
 * Stores a record type and its key as a Realm object; JSON reads and writes only these two
 * properties.
 */
using Realms;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;


namespace AlteRix
{
	[JsonObject(MemberSerialization.OptIn)]
    public class RecordTypeModel: RealmObject
    {
        [JsonProperty]
        public string RecordType { get; set; }

        [JsonProperty]
        public string RecordTypeKey { get; set; }
    }
}
