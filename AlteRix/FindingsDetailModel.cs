/*
 * Holds a finding record that is stored in Realm and partly serialized to JSON, along with the
 * form that describes it. The title, record type and field values are read from that form by
 * finding a section by name and then a field within it. Reading the title prefers TitleModified,
 * and setting the title updates both TitleModified and the form field. The count properties
 * measure the attached lists, and ActionsCount also counts offline actions queried from Realm for
 * the current user and this record's InternalId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    /// <summary>
    /// Because serialization is opt-in, only members marked JsonProperty reach JSON, so the
    /// computed counts, attachment lists and offline flags are left out.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class FindingsDetailModel : RealmObject, RecordDetailModel,Form
    {
        [JsonProperty]
        public ConfigurationModel Configuration { get; set; }
        [JsonProperty]
        public DetailFormModel Form { get; set; }
        [JsonProperty]
        public StateModel State { get; set; }
        [JsonProperty]
        public string InitialState { get; set; }
        [JsonProperty]
        public IList<Transition> Transitions { get; }
        [JsonProperty]
        public IList<UserActionsModel> Actions { get; }
        [JsonProperty]
        public int? InternalId { get; set; }
        [JsonProperty]
        public string InternalGUID { get; set; }
        [JsonProperty]
        public int VersionItemId { get; set; }
        [JsonProperty]
        public bool RecordEditable { get; set; }
        [JsonProperty]
        public string SubType { get; set; }
        public int MediaAttachmentCount { get { return MediaAttachments.Count; } }

        public int SystemReferencesCount { get { return SystemReferences.Count; } }

        public int ActionsCount
        {
            get
            {
                // Adds the offline actions stored for this finding to the associated ones, so 2
                // associated and 1 offline action give 3.
                return AssociatedActions.Count + GetOfflineActionsCount();
            }
        }

        public int FindingsCount { get { return 0; } }

        public int? GetEStatus => 0;
        public int DocumentsCount { get { return DocumentAttachment.Count; } }

        public int TextReferencesCount { get { return TextReferences.Count; } }
        public RecordLastUpdatedModel DetailLastUpdated { get; set; }

        public string LastDownloadedTime { get; set; }
        public string MobileUpdatedDateTime { get; set; }
        public long FileSizeLimitInBytes { get; set; }

        /// <summary>
        /// Holds a title assigned through Title; when it is non-empty, GetTitle returns it instead
        /// of the form field.
        /// </summary>
        public string TitleModified { get; set; }

        public string Title
        {
            get
            {
                return GetTitle();
            }
            set
            {
                // The override is recorded first, then copied into the DataFieldTitle field of the
                // MidLayout header so the form carries the same title; if that field is absent,
                // only TitleModified changes.
                TitleModified = value;
                DetailFieldsModel dataFieldTitle = this.Form.Header.ToList().Find(x => x.Name == "MidLayout")?.Fields.ToList().Find(x => x.FieldType == "DataFieldTitle");
                if (dataFieldTitle != null)
                {
                    dataFieldTitle.Value = new AuditDatafieldValues(value);
                }
            }
        }

        public int OfflineInternalId { get; set; }

        public bool IsOfflineSaved { get; set; }

        public IList<DetailSectionModel> Headers { get { return this.Form.Header; } }
        public IList<DetailSectionModel> Body { get { return this.Form.Body; } }
        public IList<AuditSystemReferences> SystemReferences { get; }
        public IList<AuditDetailAttachments> DocumentAttachment { get; }
        public IList<AuditDetailAttachments> TextReferences { get; }
        public IList<AuditDetailAttachments> MediaAttachments { get; }
        public IList<AuditSystemReferences> AssociatedActions { get; }
        public IList<AuditSystemReferences> RemovedSystemReferences { get; }
        public IList<AuditDetailAttachments> RemovedDetailAttachments { get; }
        public IList<CorrectiveActionPlanModel> correctiveActionPlanHistory { get; }

        public bool IsReciprocalEnabled { get; set; }
        
        private string GetTitle()
        {
            try
            {
                // An empty or null override counts as unset and falls through to the form field.
                if (!string.IsNullOrEmpty(TitleModified))
                {
                    return TitleModified;
                }

                // The null-conditional chain yields null when either the MidLayout section or its
                // DataFieldTitle field is missing, which leads to the empty-string fallback.
                AuditDatafieldValues dataFieldTitle = this.Form.Header.ToList().Find(x => x.Name == "MidLayout")?.Fields.ToList().Find(x => x.FieldType == "DataFieldTitle")?.Value;
                if (dataFieldTitle != null && !string.IsNullOrEmpty(dataFieldTitle.ValueStr))
                {
                    return dataFieldTitle.ValueStr;
                }
            }
            catch (Exception)
            {
            }
            // Reached when neither source has text, or when the lookup throws, for example because
            // Form or Header is null.
            return "";
        }

        public string GetRecordType()
        {
            try
            {
                // The record type is matched by field Name in the TopLayout section, whereas the
                // title field is matched by FieldType.
                AuditDatafieldValues recordTypeField = this.Form.Header.ToList().Find(x => x.Name == "TopLayout")?.Fields.ToList().Find(x => x.Name == "RecordType")?.Value;
                if (recordTypeField != null && !string.IsNullOrEmpty(recordTypeField.ValueStr))
                {
                    return recordTypeField.ValueStr;
                }
            }
            catch (Exception)
            {
               return "";
            }
            return "";
        }

        /// <summary>
        /// Searches only the Body sections and stops at the first field whose Name matches; a
        /// multi-value field gives its DisplayNames joined by commas, otherwise its ValueStr is
        /// used, and a match without a value gives "".
        /// </summary>
        public string GetFieldValue(string fieldName)
        {
            try
            {
                foreach (DetailSectionModel section in this.Form.Body)
                {
                    foreach (DetailFieldsModel field in section.Fields)
                    {
                        string data = "";
                        if (field.Name == fieldName)
                        {
                            if (field.Value != null && field?.Value?.ValueList.Count > 0)
                            {
                                // The counter marks the first item so that commas go only between
                                // items: A, then B gives "A" and then "A,B".
                                int count = 0;
                                foreach (var item in field.Value.ValueList)
                                {
                                    if(count != 0)
                                    {
                                        data = data +","+ item.DisplayName;
                                    }
                                    else
                                    {
                                        data = data + item.DisplayName;
                                    }
                                    count = count + 1;
                                }
                            }
                            else if (field.Value != null && !string.IsNullOrEmpty(field.Value.ValueStr))
                            {
                                data = field.Value.ValueStr;
                            }
                            // Returns on the first match even when data is empty, so later fields
                            // with the same name are never examined.
                            return data;
                        }
                    }
                }
            }
            catch (Exception)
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
                    DetailFieldsModel dataFieldTitle = this.Form.Header.ToList().Find(x => x.Name == "MidLayout")?.Fields.ToList().Find(x => x.FieldType == "DataFieldTitle");
                    if (dataFieldTitle != null)
                    {
                        return dataFieldTitle.ReadOnly;
                    }
                }
                catch (Exception)
                {
                }
                // When there is no title field, or the lookup throws, the title is reported as
                // read-only.
                return true;
            }
        }

        public bool IsTitleConfidentail
        {
            get
            {
                try
                {
                    DetailFieldsModel dataFieldTitle = this.Form.Header.ToList().Find(x => x.Name == "MidLayout")?.Fields.ToList().Find(x => x.FieldType == "DataFieldTitle");
                    if (dataFieldTitle != null)
                    {
                        return dataFieldTitle.Confidential;
                    }
                }
                catch (Exception)
                {
                }
                // When there is no title field, or the lookup throws, the title is reported as not
                // confidential.
                return false;
            }
        }

        public string GetStatus()
        {
            // The ?? operator covers only a null DisplayName; State itself must be set.
            return State.DisplayName ?? "";
        }

        private int GetOfflineActionsCount()
        {
            try
            {
                // Filters stored ActionShortFormResponse records by the current user and by
                // FindingsId equal to InternalId as text; a null InternalId turns into "", so only
                // records with an empty FindingsId match.
                var offlineActions = RealmManager.GetList<ActionShortFormResponse>().Where(x => x.Username == SharedAppManager.Instance.UserName && x.FindingsId == InternalId.ToString());
                if (offlineActions != null && offlineActions.Count() > 0)
                {
                    return offlineActions.Count();
                }
            }
            catch { }
            // Zero covers both no matching records and any exception raised by the Realm query.
            return 0;
        }
    }
}
