/*
 * Stores one node of an audit protocol as a Realm object that Json.NET can also read and write.
 * With the opt-in setting, only members marked as JSON properties are serialized. A node can carry
 * answer options, an answer and child nodes of its own type, so elements form a tree.
 */
using Realms;
using Newtonsoft.Json;
using System.Collections.Generic;

using RestSharp;
namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class AuditElement : RealmObject
    {
        [JsonProperty]
        public string Title { get; set; }
        [JsonProperty]
        public string DisplayTitle { get; set; }
        [JsonProperty]
        public int? InternalId { get; set; }
        [JsonProperty]
        public int? OrderNumber { get; set; }
        [JsonProperty]
        public string QuestionType { get; set; }
        [JsonProperty]
        public bool NotApplicableEnabled { get; set; }
        /// <summary>
        /// The property has only a getter, so the list can't be replaced: options are added to or
        /// removed from the existing collection.
        /// </summary>
        [JsonProperty]
        public IList<AuditQuestionOptions> QuestionOptions { get; }
        [JsonProperty]
        public bool RemarksEnabled { get; set; }
        [JsonProperty]
        public string RemarksTitle { get; set; }
        [JsonProperty]
        public AuditAnswer Answer { get; set; }
        [JsonProperty]
        public string Guidance { get; set; }
        [JsonProperty]
        public bool GuidanceEnabled { get; set; }
        [JsonProperty]
        public string Notes { get; set; }
        [JsonProperty]
        public bool NotesEnabled { get; set; }
        /// <summary>
        /// This is nullable, so a length missing from the JSON stays null instead of becoming zero.
        /// </summary>
        [JsonProperty]
        public int? MaxLenght { get; set; }
        [JsonProperty]
        public bool MaxCharacterEnabled { get; set; }
        [JsonProperty]
        public string Description { get; set; }
        [JsonProperty]
        public string ElementType { get; set; }
        /// <summary>
        /// Child nodes are of this same type, so an element can nest to any depth.
        /// </summary>
        [JsonProperty]
        public IList<AuditElement> Elements { get; }
    }
}
