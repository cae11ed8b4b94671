/*
 * Defines Realm-stored records for statuses, audit options and data-field lookups, filled from
 * JSON by Json.NET. Every class uses opt-in serialization, so only members marked JsonProperty are
 * read from or written to JSON. Realm creates instances through the preserved parameterless
 * constructors. Status and AuditOptions also have copy constructors that take values from another
 * instance.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Realms;
using System.ComponentModel;

namespace AlteRix
{
	[JsonObject(MemberSerialization.OptIn)]
	public class Status : RealmObject

	{
		[JsonProperty]
		public String Value { get; set; }

		[JsonProperty]
		public String SuperStatus { get; set; }

		/// <summary>
		/// Realm creates instances through this parameterless constructor; Preserve keeps it from
		/// being trimmed away as unused.
		/// </summary>
		[Preserve]
		public Status ()
		{
		}

		/// <summary>
		/// Copies both properties from options; a null options throws NullReferenceException.
		/// </summary>
		public Status(Status options)
		{
			Value = options.Value;
			SuperStatus = options.SuperStatus;

		}
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class AuditOptions : RealmObject
		, RecordOptions
	{

		[JsonProperty]
		public int Id { get; set; }

		[JsonProperty]
		public int? InternalId { get; set; }

		[JsonProperty]
		public String DisplayValue { get; set; }

		[JsonProperty]
		public String DisplayText { get; set; }

		[JsonProperty]
		public Boolean IsChecked { get; set; }

		[JsonProperty]
		public Boolean IsDefault { get; set; }

		[JsonProperty]
		public Boolean ActionRequired { get; set; }

		[JsonProperty]
		public Boolean CommentsRequired { get; set; }

		[JsonProperty]
		public Boolean AttachmentsRequired { get; set; }

		/// <summary>
		/// Has no JsonProperty, so under opt-in serialization neither this list nor
		/// ChildCategoryIndex is ever read from or written to JSON. Being getter-only, each can be
		/// assigned only in a constructor.
		/// </summary>
		[Preserve]
		public IList<int> ChildQuestionIndex { get; }

		[Preserve]
		public IList<int> ChildCategoryIndex { get; }

		[JsonProperty]
		public int CertificateId { get; set; }

		[JsonProperty]
		public String CertificateName { get; set; }

		[JsonProperty]
		public String CertificateNumber { get; set; }

		[JsonProperty]
		public String CertificateFileName { get; set; }

		/// <summary>
		/// These are plain strings, not the Status class defined above.
		/// </summary>
		[JsonProperty]
		public String Status { get; set; }

		[JsonProperty]
		public String Superstatus { get; set; }

		[JsonProperty]
		public String Size { get; set; }

		[JsonProperty]
		public Boolean CanBypassAudit { get; set; }

		[JsonProperty]
		public Boolean AttachmentRequired { get; set; }

		[JsonProperty]
		public string Url { get; set; }

     [Preserve]
		public AuditOptions ()
		{}

		public CertificateOptions ToCertificateOptions ()
		{
			var options = new CertificateOptions ();

			return options;
		}

		/// <summary>
		/// Copies only Id, DisplayValue, IsChecked and the two index lists. Every other property
		/// keeps its default, e.g. CertificateId stays 0 and Url stays null.
		/// </summary>
		public AuditOptions (AuditOptions options)
		{
			Id = options.Id;
			DisplayValue = options.DisplayValue;
			IsChecked = options.IsChecked;
			ChildCategoryIndex = options.ChildCategoryIndex;
			ChildQuestionIndex = options.ChildQuestionIndex;
		}

	}

	[JsonObject(MemberSerialization.OptIn)]
	public class DataFieldStatus : RealmObject
  {
	  /// <summary>
	  /// Id and StatusCode are nullable, so a missing JSON key leaves them null rather than 0.
	  /// </summary>
	  [JsonProperty]
    public int? Id { get; set; }
	  [JsonProperty]
    public string Name { get; set; }
    [JsonProperty]
    public int? StatusCode { get; set; }

    [Preserve]
    public DataFieldStatus()
    {
    }
  }

  [JsonObject(MemberSerialization.OptIn)]
  public class DataFieldDict : RealmObject
  {
    [JsonProperty]
    public int? Id { get; set; }
    /// <summary>
    /// Held as DisplayName in code but mapped to the JSON key Value.
    /// </summary>
    [JsonProperty("Value")]
    public string DisplayName { get; set; }
    [JsonProperty]
    public string DisplayValue { get; set; }

    [Preserve]
    public DataFieldDict()
    {
    }
  }

}
