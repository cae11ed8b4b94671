/*
 * Describes one element inside a category (a question with its answer values, comments, options
 * and attachments) as a Realm object also mapped to JSON. Only members marked JsonProperty are
 * serialized, so ShowQuestion is stored in Realm but never appears in JSON. List members have no
 * setter, so their contents are changed in place rather than replaced.
 */
using System.Collections.Generic;
using Realms;
using Newtonsoft.Json;
using System.Xml.Serialization;
namespace AlteRix
{
	[JsonObject(MemberSerialization.OptIn)]
	public class CategoryElements : RealmObject
    {
		[JsonProperty, Realms.Preserve]
		public bool IsAnswered { get; set; }
		[JsonProperty, Realms.Preserve]
		public string ElementType { get; set; }
		[JsonProperty, Realms.Preserve]
		public int ElementId { get; set; }
		[JsonProperty, Realms.Preserve]
		public string DisplayTitle { get; set; }
		[JsonProperty, Realms.Preserve]
		public string QuestionType { get; set; }
		[JsonProperty, Realms.Preserve]
		public IList<DataFieldListItem> Value { get; }
		[JsonProperty, Realms.Preserve]
		public string Comments { get; set; }
		[JsonProperty, Realms.Preserve]
		public string InternalComments { get; set; }
		[JsonProperty, Realms.Preserve]
		public int OrderNumber { get; set; }
		[JsonProperty, Realms.Preserve]
		public int CommentsMaxLength { get; set; }
		[JsonProperty, Realms.Preserve]
		public int InternalCommentsMaxLength { get; set; }
		[JsonProperty, Realms.Preserve]
		public bool Mandatory { get; set; }
		[JsonProperty, Realms.Preserve]
		public bool ShowComments { get; set; }
		[JsonProperty, Realms.Preserve]
		public bool ShowInternalComments { get; set; }
		[JsonProperty, Realms.Preserve]
		public bool ShowAttachments { get; set; }
		[JsonProperty, Realms.Preserve]
		public string ParentQuestion_Id { get; set; }
		/// <summary>
		/// A Realm list of nullable ints, kept apart from ParentOption_Ids, which holds its data as
		/// one string.
		/// </summary>
		[JsonProperty, Realms.Preserve]
		public IList<int?> ParentElementOption_Ids { get; }
		[JsonProperty, Realms.Preserve]
		public string ParentOption_Ids { get; set; }
		[JsonProperty, Realms.Preserve]
		public IList<ElementsOption> Options { get; }
		[JsonProperty, Realms.Preserve]
		public IList<ElementsAttachment> Attachments { get; }
		/// <summary>
		/// Left out of JSON on purpose, so its value exists only in the local Realm copy.
		/// </summary>
		[Realms.Preserve]
		public bool ShowQuestion { get; set; }
	}
}
