/*
 * Holds a certificate-attachment reply as a Realm object, and with MemberSerialization.OptIn only
 * members marked JsonProperty are read from or written to JSON.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CertificateAttachmentResponse : RealmObject
    {
        [JsonProperty] public CertificateOptions CertificateDetails { get; set; }

        [JsonProperty] public String ResultType { get; set; }

        [JsonProperty] public String Message { get; set; }

        /// <summary>
        /// With no setter, Json.NET can only add items to the list instance the getter returns.
        /// </summary>
        [JsonProperty] public IList<ErrorsModel> Errors { get; }
    }
}
