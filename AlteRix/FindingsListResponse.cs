/*
 * Holds a findings list reply: result status, errors, rows and paging counters read from JSON. It
 * also holds a Tag primary key and a Username, which are stored in Realm but skipped by opt-in
 * JSON.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    [Preserve(AllMembers = true)]
    public class FindingsListResponse : RealmObject
    {
        [JsonProperty] public string ResultType { get; set; }
        [JsonProperty] public string Message { get; set; }
        /// <summary>
        /// Getter-only, as Realm requires for list properties, so entries are added to the existing
        /// list rather than assigned.
        /// </summary>
        [JsonProperty] public IList<ErrorsModel> Errors { get; }
        [JsonProperty] public IList<FindingsListModel> rows { get; }
        [JsonProperty] public int RecordCount { get; set; }
        [JsonProperty] public int rowCount { get; set; }
        [JsonProperty] public int pageSize { get; set; }
        [JsonProperty] public int pageCount { get; set; }
        [JsonProperty] public int currentPage { get; set; }
        [JsonProperty] public int startRow { get; set; }
        [JsonProperty] public int endRow { get; set; }
        //currently added tag.
        [PrimaryKey] public string Tag { get; set; }
        //added username so that we have access to username here too
        public string Username { get; set; }
    }
}
