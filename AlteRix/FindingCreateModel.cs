/*
 * Holds a finding record that is stored through Realm and exchanged as JSON, with helpers that
 * read values out of its detail form. The count properties report the sizes of its attachment and
 * reference lists. `Headers`, `Body`, `GetFieldValue` and `GetRecordType` all read through `Form`.
 * `GetStatus` reads through `State`. The field lookups turn any failure into an empty string
 * instead of throwing.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Realms;

namespace AlteRix
{
    /// <summary>
    /// Because of OptIn, only members marked `[JsonProperty]` are written to or read from JSON. The
    /// offline, attachment and count members below stay out of it.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    [Realms.Preserve(true, false)]
    public class FindingCreateModel : RealmObject, RecordDetailModel, Form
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
        /// These lists are get-only, so callers change them by adding or removing items rather than
        /// assigning a new list.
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

        /// <summary>
        /// These counts are read live from the list sizes each time and are never stored
        /// separately.
        /// </summary>
        public int MediaAttachmentCount
        {
            get
            {
                return MediaAttachments.Count;
            }
        }

        public int SystemReferencesCount
        {
            get
            {
                return SystemReferences.Count;
            }
        }

        public int ActionsCount
        {
            get
            {
                return AssociatedActions.Count;
            }
        }


        /// <summary>
        /// `FindingsCount` and `GetEStatus` are fixed at 0 whatever the record holds.
        /// </summary>
        public int FindingsCount => 0;


        public int? GetEStatus
        {
            get { return 0; }
        }

        public int DocumentsCount
        {
            get { return DocumentAttachment.Count; }
        }

        public int TextReferencesCount
        {
            get { return TextReferences.Count; }
        }

        [Realms.Preserve]
        public RecordLastUpdatedModel? DetailLastUpdated { get; set; }

        [Realms.Preserve]
        public string? LastDownloadedTime { get; set; }

        [Realms.Preserve]
        public string? MobileUpdatedDateTime { get; set; }

        [Realms.Preserve]
        public long FileSizeLimitInBytes { get; set; }

        [Realms.Preserve]
        public string? Title { get; set; }

        public string GetStatus()
        {
            // A missing `DisplayName` yields "", but a null `State` throws here.
            return State.DisplayName ?? "";
        }



        public bool IsTitleReadOnly => false;

        public bool IsTitleConfidentail => false;

        [Realms.Preserve]
        public int OfflineInternalId { get; set; }

        [Realms.Preserve]
        public bool IsOfflineSaved { get; set; }

        /// <summary>
        /// `Headers` and `Body` pass `Form`'s lists through unchanged, so a null `Form` throws here
        /// rather than returning null.
        /// </summary>
        public IList<DetailSectionModel>? Headers
        {
            get
            {
                return this.Form.Header;
            }
        }

        public IList<DetailSectionModel>? Body
        {
            get
            {
                return this.Form.Body;
            }
        }

        [Realms.Preserve]
        public IList<AuditSystemReferences> SystemReferences { get; }

        [Realms.Preserve]
        public IList<AuditDetailAttachments> DocumentAttachment { get; }

        [Realms.Preserve]
        public IList<AuditDetailAttachments> TextReferences { get; }

        [Realms.Preserve]
        public IList<AuditDetailAttachments> MediaAttachments { get; }

        [Realms.Preserve]
        public IList<AuditSystemReferences> AssociatedActions { get; }

        [Realms.Preserve]
        public IList<AuditSystemReferences> RemovedSystemReferences { get; }

        [Realms.Preserve]
        public IList<AuditDetailAttachments> RemovedDetailAttachments { get; }

        [Realms.Preserve]
        public IList<CorrectiveActionPlanModel> correctiveActionPlanHistory { get; }

        [Realms.Preserve]
        public bool IsReciprocalEnabled { get; set; }

        /// <summary>
        /// Scans `Body` sections in order and returns the value of the first field whose `Name`
        /// matches exactly. If no field matches, or any step throws (for example a null `Form` or
        /// `Fields`), the result is "".
        /// </summary>
        public string GetFieldValue(string fieldName)
        {
            try
            {
                foreach (DetailSectionModel section in this.Form.Body)
                {
                    foreach (DetailFieldsModel field in section.Fields)
                    {
                        string fieldValue = "";
                        if (field.Name == fieldName)
                        {
                            // A non-empty `ValueList` takes precedence over `ValueStr`. If both
                            // are empty, the matching field still returns "".
                            if (field.Value != null && (field?.Value?.ValueList.Count) > 0)
                            {
                                // `fieldCount` works as a first-item flag, so a comma goes before
                                // every item except the first. For example, items "A", "B", "C"
                                // give "A,B,C".
                                int fieldCount = 0;
                                foreach (var listItr in field.Value.ValueList)
                                {
                                    if (fieldCount != 0)
                                    {
                                        fieldValue += ",";
                                    }
                                    fieldValue += listItr.DisplayName;
                                    fieldCount = 1;
                                }

                            }
                            else if (field.Value != null && !string.IsNullOrEmpty(field.Value.ValueStr))
                            {
                                fieldValue = field.Value.ValueStr;
                            }
                            return fieldValue;
                        }
                    }
                }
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
                // `Find` returns null when there is no "TopLayout" section or no "RecordType"
                // field. Reading `.Fields` or `.Value` on that null then throws, and the catch
                // below turns it into "".
                var fieldModel = this.Form.Header.ToList().Find(x => x.Name == "TopLayout").Fields.ToList().Find(x => x.Name == "RecordType").Value;
                if (fieldModel != null && !string.IsNullOrEmpty(fieldModel.ValueStr))
                {
                    return fieldModel.ValueStr;
                }
            }
            catch (Exception ex)
            {
            }
            // Reached when the record type value is null or empty, or when the lookup threw.
            return "";
        }
    }
}
