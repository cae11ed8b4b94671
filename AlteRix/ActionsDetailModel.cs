/*
 * Holds an action record's detail as a Realm object that is also serialised to JSON, with its form
 * layout, state, transitions and attachment lists. Title, record type and field values are read by
 * walking the form's header and body sections by name. Setting Title only stores TitleModified,
 * which reads then prefer over the form's title field. The lookup members catch every exception
 * and return a fixed default, so a missing Form, section or field gives "" or a preset bool
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    /// <summary>
    /// With opt-in serialisation only members marked JsonProperty reach JSON, so the counts, Title,
    /// the offline flags and the attachment and reference lists are left out.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ActionsDetailModel : RealmObject, RecordDetailModel, Form
    {
        [JsonProperty] public ConfigurationModel Configuration { get; set; }
        [JsonProperty] public DetailFormModel Form { get; set; }
        [JsonProperty] public StateModel State { get; set; }
        [JsonProperty] public string InitialState { get; set; }
        /// <summary>
        /// Get-only, as Realm requires for list properties, so callers change the list's contents
        /// instead of replacing it.
        /// </summary>
        [JsonProperty] public IList<Transition> Transitions { get; }
        [JsonProperty] public IList<UserActionsModel> Actions { get; }
        [JsonProperty] public int? InternalId { get; set; }

        [JsonProperty] public string InternalGUID { get; set; }
        [JsonProperty] public int VersionItemId { get; set; }
        [JsonProperty] public bool RecordEditable { get; set; }
        [JsonProperty] public string SubType { get; set; }
        public int MediaAttachmentCount { get { return MediaAttachments.Count; } }
        public int SystemReferencesCount { get { return SystemReferences.Count; } }
        /// <summary>
        /// Actions and findings always report zero whatever the Actions list holds.
        /// </summary>
        public int ActionsCount { get { return 0; } }
        public int FindingsCount { get { return 0; } }

        public int? GetEStatus => 0;

        public int DocumentsCount { get { return DocumentAttachment.Count; } }
        public int TextReferencesCount { get { return TextReferences.Count; } }
        public RecordLastUpdatedModel DetailLastUpdated { get; set; }
        public string LastDownloadedTime { get; set; }
        public string MobileUpdatedDateTime { get; set; }

        public string TitleModified { get; set; }
        public long FileSizeLimitInBytes { get; set; }

        public string GetStatus()
        {
            // An absent display name gives "", but State must be non-null because nothing here
            // catches that access.
            return State.DisplayName ?? "";
        }

        public string Title
        {
            get
            {
                return GetTitle();
            }
            set
            {
                TitleModified = value;
            }
        }

        private String GetTitle()
        {
            try
            {
                // A non-empty TitleModified wins; the form's title field is read again only once
                // TitleModified is null or empty.
                if (!String.IsNullOrEmpty(TitleModified))
                    return TitleModified;

                // If no "MidLayout" section or no "DataFieldTitle" field exists, Find returns null
                // and the chained access throws, which the catch turns into "".
                var fieldsValue = Form.Header
                .ToList()
                    .Find(x => x.Name == "MidLayout")
                    .Fields.ToList()
                                .Find(y => y.FieldType == "DataFieldTitle").Value;
                if (fieldsValue != null && !String.IsNullOrEmpty(fieldsValue.ValueStr))
                    return fieldsValue.ValueStr;
            }
            catch (Exception ex)
            {
            }
            return "";
        }

        public string GetRecordType()
        {
            try
            {
                // Same walk as the title, but in the "TopLayout" section and matching the field by
                // Name "RecordType" instead of by FieldType.
                var typeEntry = Form.Header
                .ToList()
                    .Find(x => x.Name == "TopLayout")
                    .Fields.ToList()
                                .Find(y => y.Name == "RecordType").Value;

                if (typeEntry != null && !String.IsNullOrEmpty(typeEntry.ValueStr))
                    return typeEntry.ValueStr;
            }
            catch (Exception ex)
            {
            }
            return "";
        }

        public string GetFieldValue(string fieldName)
        {
            try
            {
                // Sections and fields are searched in order and the first field whose name matches
                // decides the result, even when its value is empty.
                foreach (var body in Form.Body)
                {
                    foreach (var field in body.Fields)
                    {
                        // Reset for each field, so only the matching field's value is returned.
                        String returntype = "";
                        if (field.Name == fieldName)
                        {
                            // A multi-value field wins over ValueStr; its item display names are
                            // joined with commas, so items "High" and "Low" give "High,Low".
                            if (field.Value != null && field?.Value?.ValueList.Count > 0)
                            {
                                // Works as a first-item flag, so a comma is written only between
                                // items and never before the first.
                                int i = 0;
                                foreach (var listItem in field.Value.ValueList)
                                {
                                    if (i != 0)
                                    {
                                        returntype += ",";
                                    }
                                    returntype += listItem.DisplayName;
                                    i = 1;
                                }
                            }
                            else if (field.Value != null && !String.IsNullOrEmpty(field.Value.ValueStr))
                            {
                                returntype = field.Value.ValueStr;
                            }

                            // A matched field with neither list items nor text returns "" here; a
                            // name matched nowhere falls through to the same "".
                            return returntype;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
            }
            return "";
        }

        public bool IsTitleReadOnly
        {
            get
            {
                try
                {
                    var fieldsValue = Form.Header
                    .ToList()
                        .Find(x => x.Name == "MidLayout")
                        .Fields.ToList()
                                    .Find(y => y.FieldType == "DataFieldTitle");
                    if (fieldsValue != null)
                        return fieldsValue.ReadOnly;
                }
                catch (Exception ex)
                {
                }
                // When the title field cannot be found the title is treated as read-only, so it
                // can't be edited.
                return true;
            }
        }

        public bool IsTitleConfidentail
        {
            get
            {
                try
                {
                    var fieldsValue = Form.Header
                    .ToList()
                        .Find(x => x.Name == "MidLayout")
                        .Fields.ToList()
                                    .Find(y => y.FieldType == "DataFieldTitle");
                    if (fieldsValue != null)
                        return fieldsValue.Confidential;
                }
                catch (Exception ex)
                {
                }
                // When the title field cannot be found it is treated as not confidential.
                return false;
            }
        }
        public int OfflineInternalId { get; set; }
        public bool IsOfflineSaved { get; set; }
        /// <summary>
        /// Headers and Body pass straight through to Form and throw when Form is null.
        /// </summary>
        public IList<DetailSectionModel> Headers {
            get
            {
                return this.Form.Header;
            }
        }
        public IList<DetailSectionModel> Body
        {
            get
            {
                return this.Form.Body;
            }
        }
        public IList<AuditSystemReferences> SystemReferences { get; }
        public IList<AuditDetailAttachments> DocumentAttachment { get; }
        public IList<AuditDetailAttachments> TextReferences { get; }
        public IList<AuditDetailAttachments> MediaAttachments { get; }
        public IList<AuditSystemReferences> AssociatedActions { get; }
        public IList<AuditSystemReferences> RemovedSystemReferences { get; }
        public IList<AuditDetailAttachments> RemovedDetailAttachments { get; }
        public IList<CorrectiveActionPlanModel> correctiveActionPlanHistory { get; }
        public bool IsReciprocalEnabled { get; set; }
    }
}
