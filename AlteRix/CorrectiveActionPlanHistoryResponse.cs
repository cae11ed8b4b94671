/*
 * Holds one page of corrective action plan history from a JSON reply and stores it in Realm.
 * Because serialization is opt-in, only members marked JsonProperty are read from or written to
 * JSON.
 */
using System.Collections.Generic;

using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    [Preserve(AllMembers = true)]
    public class CorrectiveActionPlanHistoryResponse : RealmObject
    {
        [JsonProperty]
        [Preserve]
        public string ResultType { get; set; }
        [JsonProperty]
        [Preserve]
        public string Message { get; set; }
        /// <summary>
        /// These lists have no setter, so JSON content is added to the existing list and the list
        /// is never replaced.
        /// </summary>
        [JsonProperty]
        [Preserve]
        public IList<ErrorsModel> Errors { get; }
        [JsonProperty]
        [Preserve]
        public IList<CorrectiveActionPlanModel> rows { get; }

        [JsonProperty]
        [Preserve]
        public int RecordCount { get; set; }
        [JsonProperty]
        [Preserve]
        public int rowCount { get; set; }
        [JsonProperty]
        [Preserve]
        public int pageSize { get; set; }
        [JsonProperty]
        [Preserve]
        public int pageCount { get; set; }
        [JsonProperty]
        [Preserve]
        public int currentPage { get; set; }
        [JsonProperty]
        [Preserve]
        public int startRow { get; set; }
        [JsonProperty]
        [Preserve]
        public int endRow { get; set; }

        /// <summary>
        /// This is the primary key, so Realm keeps at most one response per Tag. It is not in the
        /// JSON, so it must be set in code.
        /// </summary>
        [Preserve]
        [PrimaryKey]
        public string Tag { get; set; }
        [Preserve]
        public string Username { get; set; }
    }
}
