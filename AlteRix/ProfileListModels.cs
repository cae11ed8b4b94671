/*
 * Shapes profile-list and response data for both JSON and Realm storage: a list response wraps a
 * list model whose members each hold a field name, a value and profiles. Apart from the plain
 * ResponseModel, every class is a RealmObject that serializes only the members marked
 * JsonProperty.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using RestSharp;
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
	public class ResponseModel
	{
		public string ResultType { get; set; }
		public string Message { get; set; }
		public List<ErrorsModel> Errors { get; set; }
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class ProfileResponseModel : RealmObject
	{
		[JsonProperty]
		public string ResultType { get; set; }

		[JsonProperty]
		public string Message { get; set; }

		/// <summary>
		/// Getter-only because Realm manages list properties itself.
		/// </summary>
		[JsonProperty]
		public IList<ErrorsModel> Errors { get; }

		/// <summary>
		/// Tag is the Realm primary key but has no JsonProperty, so it is never read from a
		/// response; code must set it, and it identifies the stored object.
		/// </summary>
		[PrimaryKey]
		public string Tag { get; set; }
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class MemberList : RealmObject
	{
		[JsonProperty]
		public string Value { get; set; }

		[JsonProperty]
		public string FieldName { get; set; }

		[JsonProperty]
		public IList<ProfilesList> Profiles { get; }
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class ProfileListModel : RealmObject
	{
		[JsonProperty]
		public string SwitchProfileURL { get; set; }

		[JsonProperty]
		public IList<MemberList> Member { get; }
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class ProfileListResponse : RealmObject
	{
		[JsonProperty]
		public ProfileListModel ListModel { get; set; }

		[JsonProperty]
		public string ResultType { get; set; }

		[JsonProperty]
		public string Message { get; set; }

		[JsonProperty]
		public IList<ErrorsModel> Errors { get; }

		[PrimaryKey]
		public string Tag { get; set; }
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class ProfilesList : RealmObject
	{
		[JsonProperty]
		public string Id { get; set; }

		[JsonProperty]
		public string Title { get; set; }

		[JsonProperty]
		public string SubTitle { get; set; }

		[JsonProperty]
		public bool HasOpenItems { get; set; }

		[JsonProperty]
		public bool IsDefault { get; set; }

		[JsonProperty]
		public bool IsCurrentProfile { get; set; }
	}
}
