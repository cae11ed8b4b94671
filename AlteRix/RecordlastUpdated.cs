/*
 * Stores a last-updated reply as Realm objects in which RecordLastUpdatedModel holds a nested
 * RecordUpdatedModel, an AuditLastUpdated string and errors. RecordUpdatedModel records who made
 * the update and when.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class RecordLastUpdatedModel : RealmObject
    {

        #region Property

        [JsonProperty] public RecordUpdatedModel RecordLastUpdated { get; set; }

        [JsonProperty] public String AuditLastUpdated { get; set; }

        [JsonProperty] public IList<ErrorsModel> Errors { get; }

        #endregion
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class RecordUpdatedModel : RealmObject
    {
        #region Property

        /// <summary>
        /// Kept as a plain string, so no date parsing or time zone handling happens here.
        /// </summary>
        [JsonProperty] public String LastUpdatedDateTime { get; set; }

        [JsonProperty] public int PersonId { get; set; }

        [JsonProperty] public String PersonName { get; set; }

        #endregion
    }
}
