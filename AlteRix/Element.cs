/*
 * Represents one element of a form as a Realm-persisted object that is also serialized with
 * Json.NET. Only members marked JsonProperty are serialized, because the class opts in. The
 * element carries display flags, comment limits, options, attachments and links to a parent
 * element. It also exposes its options converted to RecordOptions, and an answered check.
 */
using System.Collections.Generic;
using System.Linq;
using Realms;
using Newtonsoft.Json;


namespace AlteRix
{
    /// <summary>
    /// OptIn leaves out every member without JsonProperty, so _Options is never written to JSON.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    [Preserve(AllMembers = true)]
    public class Element : RealmObject, DataField
    {
        [JsonProperty]
        public bool ShowQuestion { get; set; }

        [JsonProperty]
        public bool IsPendingAttachment { get; set; }

        [JsonProperty]
        public bool IsAnswered{ get; set; }

        /// <summary>
        /// This is a public field rather than a property, but the JsonProperty attribute still
        /// brings it into serialization.
        /// </summary>
        [JsonProperty]
        public string ElementType;

        [JsonProperty]
        public int ElementId { get; set; }

        [JsonProperty]
        public string DisplayTitle { get; set; }

        [JsonProperty]
        public string QuestionType { get; set; }

        [JsonProperty]
        public string Comments { get; set; }

        [JsonProperty]
        public string InternalComments { get; set; }

        /// <summary>
        /// The collections have getters only, so callers add to or remove from the returned list
        /// instead of assigning a new one.
        /// </summary>
        [JsonProperty]
        public IList<DataFieldListItem> Value { get; }

        [JsonProperty]
        public int OrderNumber { get; set; }

        [JsonProperty]
        public int CommentsMaxLength { get; set; }

        [JsonProperty]
        public int InternalCommentsMaxLength { get; set; }

        [JsonProperty]
        public bool ShowComments { get; set; }

        [JsonProperty]
        public bool ShowInternalComments { get; set; }

        [JsonProperty]
        public bool IsCategoryCompleted { get; set; }

        [JsonProperty]
        public bool ShowAttachments { get; set; }

        [JsonProperty]
        public bool AttachmentsRequired { get; set; }

        [JsonProperty]
        public IList<AuditOptions> Options { get; }

        [JsonProperty]
        public IList<AuditDetailAttachments> Attachments { get; }

        /// <summary>
        /// This explicit DataField implementation always returns the default value and discards
        /// anything set, so code holding the interface sees no value here.
        /// </summary>
        AuditDatafieldValues DataField.Value { get { return default(AuditDatafieldValues); } set { } }
        [JsonProperty]
        public IList<int?> ParentElementOption_Ids { get; }

        [JsonProperty]
        public int? ParentElement_Id { get; set; }

        [JsonProperty]
        public string PlaceHolder { get; set; }

        [JsonProperty]
        public int? MaximumCharLimit { get; set; }

        [JsonProperty]
        public bool IsMandatory { get; set; }

        [JsonProperty]
        public bool IsEditable { get; set; }

        [JsonProperty]
        public bool ReadOnly { get; set; }

        [JsonProperty]
        public bool Confidential { get; set; }

        [JsonProperty]
        public bool IsHidden { get; set; }

        [JsonProperty("FieldLabel")]
        public string FieldLabel { get; set; }

        [JsonProperty]
        public string FieldType { get; set; }

        [JsonProperty]
        public string FieldName { get; set; }

        /// <summary>
        /// Each read builds a new list with a cast per item, so edits to it never reach Options,
        /// and an item that is not a RecordOptions throws InvalidCastException.
        /// </summary>
        public IList<RecordOptions> _Options
        {
            get
            {
                return this.Options.ToList().ConvertAll(x => (RecordOptions)x);
            }
        }

        /// <summary>
        /// The result is just IsAnswered.
        /// </summary>
        public bool IsAllAnswered()
        {
            if (IsAnswered)
                return true;
            return false;
        }
    }
}
