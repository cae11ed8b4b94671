/*
 * Realm-stored colours payload whose primary key is Tag. Under opt-in serialization only Colors is
 * mapped from JSON, so Errors, ResultType, Message and Tag must be set in code.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Realms;
#pragma warning disable CA2227 // Collection properties should be read only
namespace AlteRix
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    [Preserve(AllMembers = true)]
    public class ColorsInternalModel : RealmObject
    {
        [JsonProperty(PropertyName = "colors")]
        public ColorsDicModel Colors { get; set; }
        public System.Collections.Generic.IList<ErrorsModel> Errors { get; }
        public string ResultType { get; set; }
        public string Message { get; set; }
        [PrimaryKey]
        public string Tag { get; set; }

       
    }
}
