/*
 * Defines Realm-backed audit record models that Newtonsoft.Json reads and writes only through
 * members marked JsonProperty. The unmarked members, such as the removed lists, timestamps and
 * file size limit, stay out of JSON. The Count properties turn absent collections into zero.
 * GetEStatus, GetStatus and GetFieldValue search DataFields to pull out the state code, the state
 * name or a display string for a named field.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using Realms;
using RestSharp.Deserializers;

namespace AlteRix
{
    /// <summary>
    /// Opt-in serialization means a property without JsonProperty is neither read from nor written
    /// to JSON, even though it is public.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn), Preserve(AllMembers = true)]
    public class AuditDetailModel : RealmObject, RecordDetailModel
    {
        [JsonProperty]
        public ConfigurationModel Configuration { get; set; }

        [JsonProperty]
        public IList<AuditDatafield> DataFields { get; }

        [JsonProperty]
        public IList<Transition> Transitions { get; }

        [JsonProperty]
        public int? InternalId { get; set; }

        [JsonProperty]
        public int VersionItemId { get; set; }

        [JsonProperty]
        public AuditProtocol Protocol { get; set; }

        [JsonProperty]
        public IList<AuditDetailActionFinding> Actions { get; }

        [JsonProperty]
        public IList<AuditDetailActionFinding> Findings { get; }

        [JsonProperty]
        public IList<AuditActionSubtypes> ActionSubtypes { get; }

        [JsonProperty]
        public IList<AuditActionSubtypes> FindingSubtypes { get; }

        [JsonProperty]
        public IList<AuditSystemReferences> SystemReferences { get; }

        [JsonProperty]
        public IList<AuditDetailAttachments> DocumentAttachment { get; }

        [JsonProperty]
        public IList<AuditDetailAttachments> TextReferences { get; }

        [JsonProperty]
        public IList<AuditDetailAttachments> MediaAttachment { get; }

        /// <summary>
        /// Each Count property uses the null-conditional operator, so a null collection reports 0
        /// instead of throwing; for example, no MediaAttachment list gives 0.
        /// </summary>
        public int MediaAttachmentCount
        {
            get
            {
                return MediaAttachment?.Count ?? 0;
            }
        }

        public int SystemReferencesCount
        {
            get
            {
                return SystemReferences?.Count ?? 0;
            }
        }

        public int ActionsCount
        {
            get
            {
                return Actions?.Count ?? 0;
            }
        }

        public int FindingsCount
        {
            get
            {
                return Findings?.Count ?? 0;
            }
        }

        public int? GetEStatus
        {
            get
            {
                // First throws when no field has FieldName equal to DatafieldName.State, and a
                // null Value or ValueStatusInfo throws too; nothing here catches either case,
                // unlike GetStatus.
                var value = DataFields.First(item => item.FieldName == DatafieldName.State).Value;
                return value.ValueStatusInfo.StatusCode;
            }
        }

        public int DocumentsCount
        {
            get
            {
                return DocumentAttachment?.Count ?? 0;
            }
        }

        public int TextReferencesCount
        {
            get
            {
                return TextReferences?.Count ?? 0;
            }
        }

        /// <summary>
        /// This and the members below lack JsonProperty, so under opt-in serialization they are
        /// excluded from JSON.
        /// </summary>
        [Preserve(AllMembers = true)]
        public IList<AuditSystemReferences> RemovedSystemReferences { get; }

        [Preserve(AllMembers = true)]
        public IList<AuditDetailAttachments> RemovedDetailAttachments { get; }

        [Preserve(AllMembers = true)]
        public RecordLastUpdatedModel DetailLastUpdated { get; set; }

        [Preserve(AllMembers = true)]
        public string LastDownloadedTime { get; set; }

        [Preserve(AllMembers = true)]
        public string MobileUpdatedDateTime { get; set; }

        [Preserve(AllMembers = true)]
        public long FileSizeLimitInBytes { get; set; }

        /// <summary>
        /// Returns the Name from the State field's ValueStatusInfo; any failure is rethrown as
        /// ArgumentException, so callers see one exception type.
        /// </summary>
        public string GetStatus()
        {
            string originalStatus;

            try
            {
                var value = DataFields.First(item => item.FieldName == DatafieldName.State).Value;
                originalStatus = value.ValueStatusInfo.Name;
            }
            catch (Exception)
            {
                throw new ArgumentException("Parameter cannot be null", "original");
            }

            return originalStatus;
        }

        /// <summary>
        /// Only the first field whose FieldName matches is used. A non-empty ValueList is joined by
        /// DisplayName with commas; otherwise ValueStr is used. A match with neither value yields
        /// an empty string.
        /// </summary>
        public string GetFieldValue(string fieldName)
        {
            try
            {
                foreach (var item in DataFields)
                {
                    string selectdList = "";
                    if (item.FieldName == fieldName)
                    {
                        if (item.Value != null && item?.Value?.ValueList.Count > 0)
                        {
                            // count acts as a flag: it is 0 only before the first entry, so a
                            // comma goes between entries and never in front; for example, entries
                            // "A" and "B" give "A,B".
                            int count = 0;
                            foreach (var listitem in item.Value.ValueList)
                            {
                                if (count != 0)
                                {
                                    selectdList += ",";
                                }
                                selectdList += listitem.DisplayName;
                                count = 1;
                            }
                        }
                        else if (item.Value != null && !string.IsNullOrEmpty(item.Value.ValueStr))
                        {
                            selectdList = item.Value.ValueStr;
                        }
                        return selectdList;
                    }
                }
            }

            catch (Exception)
            {
            }

            // Reached when no field matches or when an exception inside the loop was swallowed, so
            // those cases also yield an empty string.
            return "";
        }
    }

    /// <summary>
    /// Holds the configuration attached to an audit, filled from JSON under the same opt-in rule.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn), Preserve(AllMembers = true)]
    public class ConfigurationModel : RealmObject
    {
        [JsonProperty]
        public IList<ConfigurationItemsModel> Items { get; }

        [JsonProperty]
        public IList<string> AcceptanceFields { get; }

        [JsonProperty]
        public IList<string> ApprovalFields { get; }

        [JsonProperty]
        public string ShowAcceptance { get; set; }

        [JsonProperty]
        public string ShowApproval { get; set; }

        [JsonProperty]
        public string ShowCompletionPeriod { get; set; }
    }
}
