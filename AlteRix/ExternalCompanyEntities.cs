/*
 * Realm-stored models that Json.NET fills from JSON with opt-in serialization, so only members
 * marked JsonProperty are read or written. ExternalCompanies holds a list of Fields, each field
 * can hold a list of CertificateOptions, and each option can build an AuditDetailAttachments from
 * its own file name and size.
 */
using Newtonsoft.Json;
using Realms;
using System;
using System.Collections.Generic;

namespace AlteRix
{
	[JsonObjectAttribute(MemberSerialization.OptIn)]
	public class Fields : RealmObject
	{
		[JsonProperty("DisplayName")]
		public string DisplayName { get; set; }

		[JsonProperty("Value")]
		[JsonConverter(typeof(AuditDatafieldConverter))]
		public AuditDatafieldValues Value { get; set; }

		[JsonProperty("Name")]
		public string Name { get; set; }

		[JsonProperty("FieldType")]
		public string FieldType { get; set; }

		[JsonProperty("Mandatory")]
		public bool Mandatory { get; set; }

		[JsonProperty("ReadOnly")]
		public bool ReadOnly { get; set; }

		[JsonProperty("PlaceHolder")]
		public string PlaceHolder { get; set; }

		/// <summary>
		/// Stays null when the JSON omits the key or sends null, so callers must check before using
		/// it as a limit.
		/// </summary>
		[JsonProperty("MaximumCharLimit")]
		public int? MaximumCharLimit { get; set; }

		[JsonProperty("Range")]
		public Range Range { get; set; }

		[JsonProperty("IsAnswered")]
		public bool IsAnswered { get; set; }

        /// <summary>
        /// Get-only, so Json.NET adds items into the list instance the getter returns instead of
        /// assigning a new list.
        /// </summary>
        [JsonProperty("Options")]
        public IList<CertificateOptions> Options { get; }

        /// <summary>
        /// Has no JsonProperty, so JSON never reads or writes it and only code sets it.
        /// </summary>
        public AuditDetailAttachments Attachment { get; set; }

    }
    [JsonObjectAttribute(MemberSerialization.OptIn)]
	public class CertificateOptions : RealmObject
	{
        /// <summary>
        /// Also has no JsonProperty and is never part of the JSON.
        /// </summary>
        public IList<Fields> tempFields { get; }

        [JsonProperty("Id")]
        public int Id { get; set; }

        [JsonProperty("CertificateId")]
        public int CertificateId { get; set; }

        [JsonProperty("CertificateName")]
        public string CertificateName { get; set; }

        [JsonProperty("CertificateNumber")]
        public string CertificateNumber { get; set; }

        [JsonProperty("CertificateFileName")]
        public string CertificateFileName { get; set; }

        [JsonProperty("Status")]
        public string Status { get; set; }

        [JsonProperty("Superstatus")]
        public string Superstatus { get; set; }

        [JsonProperty("Size")]
        public string Size { get; set; }

        [JsonProperty("CanBypassAudit")]
        public bool CanBypassAudit { get; set; }

        [JsonProperty("AttachmentRequired")]
        public bool AttachmentRequired { get; set; }

        [JsonProperty("IsOffline")]
        public bool IsOffline { get; set; }

        [JsonProperty("Attachment")]
        public AuditDetailAttachments Attachment { get; set; }

        [JsonProperty("UploadParams")]
        public CertificateUpload UploadParams { get; set; }

        [JsonProperty("Url")]
        public string Url { get; set; }

        /// <summary>
        /// The display name joins file name and size with two spaces, so "cert.pdf" and "2 MB" give
        /// "cert.pdf  2 MB"; a null part becomes empty text.
        /// </summary>
        public AuditDetailAttachments toAuditDetailAttachments()
        {
            var attachments = new AuditDetailAttachments();
            attachments.FileName = CertificateFileName;
            attachments.Size = Size;
            attachments.DisplayNameAttribute = CertificateFileName + "  " + Size;
            return attachments;
        }

    }

	[JsonObjectAttribute(MemberSerialization.OptIn)]
	public class ExternalCompanies : RealmObject
	{
		[JsonProperty("DataFieldId")]
		public int DataFieldId { get; set; }

		/// <summary>
		/// Get-only like Options and filled by Json.NET the same way.
		/// </summary>
		[JsonProperty("Fields")]
		public IList<Fields> Fields { get; }
    }
}
