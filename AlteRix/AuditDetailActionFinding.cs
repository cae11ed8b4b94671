/*
 * Holds one audit action or finding as a Realm-stored, JSON-serializable record, built from a
 * default finding, a detail model, an action subtype or another instance. Each constructor
 * rebuilds DataFields by wrapping every source field in a new AuditDatafield, and the copy
 * constructor also copies nested Actions and attachment lists. The read helpers search the named
 * data fields first and fall back to the plain Title and State properties.
 */
using Newtonsoft.Json;
using Realms;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    [Preserve(AllMembers = true)]
    public class AuditDetailActionFinding : RealmObject
    {
        [JsonProperty]
        public int? SubTypeId { get; set; }

        [JsonProperty]
        public string SubTypeName { get; set; }

        [JsonProperty]
        public int? QuestionId { get; set; }

        [JsonProperty]
        public int? ParentId { get; set; }

        [JsonProperty]
        public int QuestionOptionId { get; set; }

        [JsonProperty]
        public IList<AuditDatafield> DataFields { get; }

        [JsonProperty]
        public IList<AuditDetailActionFinding> Actions { get; }

        [JsonProperty]
        public int VersionItemId { get; set; }

        [JsonProperty]
        public int? InternalId { get; set; }

        [JsonProperty]
        public IList<ActionFileTextReferences> FileTextReferences { get; }

        [JsonProperty]
        public IList<AuditActionSystemReferences> SystemReferences { get; }

        [JsonProperty]
        public IList<AuditDetailAttachments> DocumentAttachment { get; }

        [JsonProperty]
        public IList<AuditDetailAttachments> TextReferences { get; }

        [JsonProperty]
        public IList<AuditDetailAttachments> MediaAttachment { get; }

        /// <summary>
        /// This has no JsonProperty attribute, and the class uses opt-in serialization, so it is
        /// left out of JSON while the other marked members are included.
        /// </summary>
        public string RecordAccessMode { get; set; }

        [JsonProperty]
        public string Title { get; set; }

        [JsonProperty]
        public string Type { get; set; }

        [JsonProperty]
        public string State { get; set; }

        public AuditDetailActionFinding()
        {
        }
        public AuditDetailActionFinding(AuditDefaultFinding data, int auditID)
        {
            SubTypeId = data.SubTypeId;
            SubTypeName = data.SubTypeName;
            QuestionId = data.QuestionId;
            // A new record starts with InternalId 0, and its ParentId is the audit it belongs to.
            InternalId = 0;
            ParentId = auditID;
            VersionItemId = data.VersionItemId;
            // The attachment list is assigned directly, without copying each item as is done for
            // DataFields.
            MediaAttachment = data.MediaAttachment;
            DataFields = new List<AuditDatafield>();

            foreach (var item in data.DataFields)
            {
                var childData = new AuditDatafield(item);
                DataFields.Add(childData);
            }
        }

        /// <summary>
        /// Only InternalId, MediaAttachment and DataFields are filled here, so SubTypeId,
        /// QuestionId and ParentId stay null and the strings stay null.
        /// </summary>
        public AuditDetailActionFinding(ActionFindingDetailModel data)
        {
            InternalId = data.InternalId;
            MediaAttachment = data.MediaAttachment;
            DataFields = new List<AuditDatafield>();
            foreach (var item in data.DataFields)
            {
                var childData = new AuditDatafield(item);
                DataFields.Add(childData);
            }
        }

        public AuditDetailActionFinding(AuditActionSubtypes data, int auditID, int questionID)
        {
            // The subtype's InternalId becomes this record's SubTypeId, while the record's own
            // InternalId is reset to 0.
            SubTypeId = data.InternalId;
            SubTypeName = data.SubTypeName;
            InternalId = 0;
            ParentId = auditID;
            QuestionId = questionID;
            VersionItemId = data.VersionItemId;

            DataFields = new List<AuditDatafield>();

            foreach (var item in data.DataFields)
            {
                var childData = new AuditDatafield(item);
                DataFields.Add(childData);
            }
        }

        /// <summary>
        /// Every collection on the source is iterated without a null check, so all of them must be
        /// non-null.
        /// </summary>
        public AuditDetailActionFinding(AuditDetailActionFinding data)
        {
            SubTypeId = data.SubTypeId;
            SubTypeName = data.SubTypeName;
            QuestionId = data.QuestionId;
            ParentId = data.ParentId;
            QuestionOptionId = data.QuestionOptionId;
            VersionItemId = data.VersionItemId;
            Type = data.Type;
            DataFields = new List<AuditDatafield>();

            foreach (var item in data.DataFields)
            {
                var childData = new AuditDatafield(item);
                DataFields.Add(childData);
            }

            this.Actions = new List<AuditDetailActionFinding>();

            // Nested actions are copied recursively through this same constructor, so the whole
            // tree is copied.
            foreach (var item in data.Actions)
            {
                var childData = new AuditDetailActionFinding(item);
                Actions.Add(childData);
            }

            InternalId = data.InternalId;
            RecordAccessMode = data.RecordAccessMode;

            MediaAttachment = new List<AuditDetailAttachments>();

            foreach (var item in data.MediaAttachment)
            {
                var childData = new AuditDetailAttachments(item);
                MediaAttachment.Add(childData);
            }

            DocumentAttachment = new List<AuditDetailAttachments>();

            foreach (var item in data.DocumentAttachment)
            {
                var childData = new AuditDetailAttachments(item);
                DocumentAttachment.Add(childData);
            }

            TextReferences = new List<AuditDetailAttachments>();

            foreach (var item in data.TextReferences)
            {
                var childData = new AuditDetailAttachments(item);
                TextReferences.Add(childData);
            }

            // These two lists are new lists holding the source's existing elements, not copies of
            // the elements themselves.
            FileTextReferences = new List<ActionFileTextReferences>(data.FileTextReferences);
            SystemReferences = new List<AuditActionSystemReferences>(data.SystemReferences);

            Title = data.Title;
            State = data.State;
        }

        /// <summary>
        /// Returns "" when DataFields is null or empty, but null when there are fields and none has
        /// this name or the match has no value. Only the first field with a matching name is used.
        /// </summary>
        string GetStringValueForKey(string key)
        {
            if (DataFields?.Count > 0)
            {
                var data = DataFields?.FirstOrDefault(item => (item.FieldName == key));
                return data?.Value?.ValueStr;
            }
            return "";
        }

        /// <summary>
        /// A missing or empty Title field, whether it returned "" or null, falls back to the Title
        /// property.
        /// </summary>
        public string GetTitle()
        {
            var title = GetStringValueForKey(DatafieldName.Title);

            if (!string.IsNullOrEmpty(title))
            {
                return title;
            }

            return Title;
        }

        public string DueDate()
        {
            return GetStringValueForKey(DatafieldName.DueDate);
        }

        /// <summary>
        /// A State field with a non-null Value wins, and its ValueStatusInfo is returned even if
        /// that is null. Otherwise a non-empty State string becomes a status with Id 0 and
        /// StatusCode 0, for example State "Open" gives Name "Open". With neither, the result is
        /// null.
        /// </summary>
        public DataFieldStatus Status()
        {
            if (DataFields?.Count > 0)
            {
                var data = DataFields?.FirstOrDefault(item => (item.FieldName == DatafieldName.State));
                if (data?.Value != null)
                {
                    return data?.Value?.ValueStatusInfo;
                }
            }

            if (!string.IsNullOrEmpty(State))
            {
                return new DataFieldStatus()
                {
                    Id = 0,
                    StatusCode = 0,
                    Name = this.State,
                };
            }

            return null;


        }
    }
}
