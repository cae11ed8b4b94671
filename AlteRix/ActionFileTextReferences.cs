using Newtonsoft.Json;
using AlteRix;


using Realms;


namespace AlteRix
{
    /// <summary>
    /// For media attchment. File name, type and base string file content
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ActionFileTextReferences : RealmObject
    {
        /// <summary>
        /// FileContent holds the file body as a string, so the whole attachment travels inside the
        /// JSON.
        /// </summary>
        [JsonProperty] public string FileName { get; set; }
        [JsonProperty] public string FileType { get; set; }
        [JsonProperty] public string FileContent { get; set; }
        [JsonProperty] public string Title { get; set; }
        [JsonProperty] public string LastUpdated { get; set; }

        [JsonProperty] public bool FromQuestion { get; set; }    // is media attachment from question

        /// <summary>
        /// Nullable, so an attachment with no question keeps null here rather than 0.
        /// </summary>
        [JsonProperty] public int? QuestionId { get; set; }     // the id of question this attachment belongs to
    }
}
