/*
 * A Realm-persisted action record that is being created, holding its configuration, form layout,
 * workflow state and transitions, plus lists of attachments and references. The JSON attributes
 * serialize only the marked members, so the offline bookkeeping properties stay local. Count
 * properties are derived from the attachment and reference lists. GetFieldValue and GetRecordType
 * read text out of the Form's body and header sections, and both return an empty string when
 * nothing matches or an exception is caught.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    /// <summary>
    /// Opt-in serialization means only members tagged with JsonProperty appear in JSON; fields such
    /// as LastDownloadedTime and IsOfflineSaved are never written.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class ActionCreateModel : RealmObject, RecordDetailModel, Form
    {
        [JsonProperty]
        public ConfigurationModel Configuration { get; set; }

        [JsonProperty]
        public DetailFormModel Form { get; set; }

        [JsonProperty]
        public StateModel State { get; set; }

        [JsonProperty]
        public string InitialState { get; set; }

        /// <summary>
        /// Get-only lists: callers change them by adding or removing items on the returned list,
        /// not by assigning a new one.
        /// </summary>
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

        public int MediaAttachmentCount => MediaAttachments.Count;
        public int SystemReferencesCount => SystemReferences.Count;
        /// <summary>
        /// ActionsCount, FindingsCount and GetEStatus are fixed at zero whatever the record
        /// contains.
        /// </summary>
        public int ActionsCount => 0;
        public int FindingsCount => 0;
        public int? GetEStatus => 0;

        public int DocumentsCount => DocumentAttachment.Count;
        public int TextReferencesCount => TextReferences.Count;

        public RecordLastUpdatedModel DetailLastUpdated { get; set; }

        public string LastDownloadedTime { get; set; }

        public string MobileUpdatedDateTime { get; set; }

        public long FileSizeLimitInBytes { get; set; }

        public string GetStatus()
        {
            // State must be set before this is called; a missing DisplayName yields an empty
            // string.
            return State.DisplayName ?? "";
        }

        public string Title { get; set; }

        public bool IsTitleReadOnly => false;

        public bool IsTitleConfidentail => false;

        public int OfflineInternalId { get; set; }

        public bool IsOfflineSaved { get; set; }

        /// <summary>
        /// Headers and Body pass straight through to Form, so they show its current sections and
        /// fail if Form is unset.
        /// </summary>
        public IList<DetailSectionModel> Headers => Form.Header;

        public IList<DetailSectionModel> Body => Form.Body;

        public IList<AuditSystemReferences> SystemReferences { get; }

        public IList<AuditDetailAttachments> DocumentAttachment { get; }

        public IList<AuditDetailAttachments> TextReferences { get; }

        public IList<AuditDetailAttachments> MediaAttachments { get; }

        public IList<AuditSystemReferences> AssociatedActions { get; }
        /// <summary>
        /// Used to for saving the deleted System/Text references offline
        /// </summary>
        public IList<AuditSystemReferences> RemovedSystemReferences { get; }
        /// <summary>
        /// Used to for saving the deleted docs and media offline
        /// </summary>
        public IList<AuditDetailAttachments> RemovedDetailAttachments { get; }


        public IList<CorrectiveActionPlanModel> correctiveActionPlanHistory { get; }

        public bool IsReciprocalEnabled { get; set; }

        /// <summary>
        /// Scans body sections in order and stops at the first field whose Name matches exactly. A
        /// multi-value list is joined with commas, so DisplayNames "A" and "B" give "A,B".
        /// Otherwise ValueStr is used. A matching field with no value returns "" at once, without
        /// checking any later duplicates.
        /// </summary>
        public string GetFieldValue(string fieldName)
        {
            try
            {
                foreach (var section in Form.Body)
                {
                    foreach (var field in section.Fields)
                    {
                        var value = "";
                        if (field.Name == fieldName)
                        {
                            if (field.Value != null && field?.Value?.ValueList.Count > 0)
                            {
                                // The index flag puts a comma before every item except the first,
                                // so there is no leading or trailing separator.
                                var index = 0;
                                foreach (var obj in field.Value.ValueList)
                                {
                                    if (index != 0)
                                    {
                                        value += ",";
                                    }

                                    value = value + obj.DisplayName;
                                    index = 1;
                                }
                            }
                            else if (field.Value != null && !string.IsNullOrEmpty(field.Value.ValueStr))
                            {
                                value = field.Value.ValueStr;
                            }

                            return value;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error only goes to debug output, so callers get "" and cannot tell a failure
                // from an empty value.
                Debug.WriteLine(ex.StackTrace);
            }

            return "";
        }

        public string GetRecordType()
        {
            try
            {
                // If the TopLayout section or its RecordType field is absent, Find returns null
                // and the next dereference throws. The catch below turns that into an empty
                // result.
                var topLayout = Form.Header.ToList().Find(x => x.Name == "TopLayout");
                var recordType = topLayout.Fields.ToList().Find(x => x.Name == "RecordType");
                var value = recordType.Value;
                if (value != null && !string.IsNullOrEmpty(value.ValueStr))
                {
                    return value.ValueStr;
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.StackTrace);
            }

            return "";
        }
    }
}
