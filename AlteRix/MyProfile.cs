/*
 * Defines a profile reply as Realm objects in which ProfileDetailResponse wraps a ProfileModel
 * together with a result type, message and errors. ProfileModel holds a list of AuditDatafield
 * entries.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ProfileDetailResponse : RealmObject
    {
        #region Property

        [JsonProperty] public ProfileModel ProfileModel { get; set; }

        [JsonProperty] public String ResultType { get; set; }

        [JsonProperty] public String Message { get; set; }

        /// <summary>
        /// Has no setter, so JSON items must be added to the existing list.
        /// </summary>
        [JsonProperty] public IList<ErrorsModel> Errors { get; }

        #endregion
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class ProfileModel : RealmObject
    {
        #region Property

        /// <summary>
        /// Also get-only, so it is filled in place in the same way as Errors.
        /// </summary>
        [JsonProperty]
        public IList<AuditDatafield> DataFields { get; }

        #endregion
    }
}
