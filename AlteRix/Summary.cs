/*
 * Holds Realm-persisted models that serialize to JSON on an opt-in basis (fields, actions, value
 * ranges, upper-case file type labels) and a view model that edits one stored audit. The view
 * model reads the audit from Realm by the database tag for its ID, then steps down by index
 * through sections and data fields, caching each level in a field. Calls must run in order:
 * GetUnifiedAuditCreateResponse, GetUnifiedAuditSections, ConstructCustomSections, GetDataFields,
 * GetDataFieldsElements, then GetDataFieldsElement. Edits to attachments and comments go through
 * RealmManager.Update callbacks, and most of them then stamp the local mobile modification time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Realms;
using System.ComponentModel;
using RestSharp;

namespace AlteRix
{
    /// <summary>
    /// Upper-case file type labels held as compile-time constants, so they can be used in switch
    /// cases and attribute arguments.
    /// </summary>
    public class FileTypesValue
    {
        public const string pdf = "PDF";
        public const string png = "PNG";
        public const string jpg = "JPG";
        public const string jpeg = "JPEG";
        public const string doc = "DOC";
        public const string docx = "DOCX";
        public const string xls = "XLS";
        public const string xlsx = "XLSX";
        public const string gif = "GIF";
        public const string zip = "ZIP";
        public const string txt = "TXT";
        public const string bmp = "BMP";
        public const string ppt = "PPT";
        public const string pptx = "PPTX";

        public FileTypesValue()
        {

        }

    }
    /// <summary>
    /// With MemberSerialization.OptIn, Json.NET serializes only members marked [JsonProperty];
    /// [Preserve] keeps members and constructors from being stripped by the linker.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Actions : RealmObject
    {
        [JsonProperty]
        [Preserve]
        public string DisplayName { get; set; }

        [JsonProperty]
        [Preserve]
        public string DisplayDescription { get; set; }

        [JsonProperty]
        [Preserve]
        public string Identifier { get; set; }

        [JsonProperty]
        [Preserve]
        public string Url { get; set; }

        /// <summary>
        /// Realm and Json.NET both need this parameterless constructor to create instances.
        /// </summary>
        [Preserve]
        public Actions()
        {
    
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class ConsolidatedForm : RealmObject
    {
        [JsonProperty]
        [Preserve]
        public Field Field { get; set; }

        [Preserve]
        public ConsolidatedForm()
        {

        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class Field : RealmObject
    {
        [JsonProperty]
        [Preserve]
        public string DisplayName { get; set; }

        [JsonProperty]
        [Preserve]
        public string Value { get; set; }

        [JsonProperty]
        [Preserve]
        public string Name { get; set; }

        [JsonProperty]
        [Preserve]
        public string FieldType { get; set; }

        [JsonProperty]
        [Preserve]
        public bool Mandatory { get; set; }

        [JsonProperty]
        [Preserve]
        public string PlaceHolder { get; set; }

        [JsonProperty]
        [Preserve]
        public bool ReadOnly { get; set; }

        /// <summary>
        /// Optional bounds for the field's value, held as its own Realm object.
        /// </summary>
        [JsonProperty]
        [Preserve]
        public Range Range { get; set; }

        [Preserve]
        public Field()
        {

        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class Range : RealmObject
    {
        [JsonProperty]
        [Preserve]
        public int Min { get; set; }

        [JsonProperty]
        [Preserve]
        public int Max { get; set; }

        [Preserve]
        public Range() { }

        
    }

    /// <summary>
    /// Index-based view model over one stored audit; each getter caches its result in a field that
    /// the next getter reads, so calling them out of order dereferences an unset field.
    /// </summary>
    public class SummaryViewModel
    {
        UnifiedAuditCreateResponse Response;
        public IList<AuditDatafield> auditDatafields;
        public UnifiedAuditSections unifiedAuditSections;
        /// <summary>
        /// Set only by ConstructCustomSections, and read by GetDataFields.
        /// </summary>
        public UnifiedAuditSections customeSections;
        IList<AuditDatafield> elements;
        AuditDatafield element;
        private string ID;
        UpdateMobileDateTime updateMobileDateTime;
        public SummaryViewModel(UpdateMobileDateTime updateMobileDateTime, string ID)
        {
            this.updateMobileDateTime = updateMobileDateTime;
            this.ID = ID;
        }
        public UnifiedAuditCreateResponse GetUnifiedAuditCreateResponse()
        {
            // Reloads from Realm on every call and replaces the cached Response, which
            // GetUnifiedAuditSections reads.
            Response = RealmManager.GetObject<UnifiedAuditCreateResponse>(SharedAppManager.Instance.GetUnifiedDatabaseTag(ID));
            return Response;
        }

        public IList<AuditDatafield> GetDataFields()
        {
            // Requires ConstructCustomSections to have run first, since customeSections is null
            // until then.
            auditDatafields = customeSections.Sections;
            return auditDatafields;
        }

        public IList<AuditDatafield> GetDataFieldsElements(int pos)
        {
            // Caches the chosen section's data fields so that GetDataFieldsElement can index into
            // them.
            elements = auditDatafields[pos].Datafields;
            return elements;
        }

        public AuditDatafield GetDataFieldsElement(int pos)
        {
            element = elements[pos];
            return element;
        }

        /// <summary>
        /// Sets the section that ConstructCustomSections and every update method below work on.
        /// </summary>
        public UnifiedAuditSections GetUnifiedAuditSections(int pos)
        {
            unifiedAuditSections = Response.AuditModel.Sections[pos];
            return unifiedAuditSections;
        }

        /// <summary>
        /// Sends the attachment as a multipart POST with auth headers, any tracking headers and the
        /// audit and entity IDs as form parameters. Returns the parsed response, or null when any
        /// exception is thrown.
        /// </summary>
        public async Task<CategoryAttachmentResponse> UploadAttachment(AttachmentUpload uploadParams, AuditDetailAttachments attachment)
        {
            string path = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.AddAttachment, SharedAppManager.Instance.UserName);

            try
            {
                var client = new RestClient(path);
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);

                request.AddHeader("Authorization", SharedAppManager.Instance.AccessToken);
                request.AddHeader("CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId);
                request.AddHeader("Username", SharedAppManager.Instance.UserName);

                request.AddFile("File", attachment.FileData, attachment.FileName, MediaUploadManager.GettMimeTypeFromExtension(attachment.FileName));
                if (AppSettings.TrackingHeaders != null && AppSettings.TrackingHeaders.Count() > 0)
                {
                    foreach (KeyValuePair<string, string> header in AppSettings.TrackingHeaders)
                        request.AddHeader(header.Key, header.Value);
                }

                request.AddParameter("Audit_Id", uploadParams.Audit_Id);
                request.AddParameter("EntityType", uploadParams.EntityType);
                request.AddParameter("Entity_Id", uploadParams.Entity_Id.ToString());


                // The synchronous Post runs on a thread-pool task, so awaiting it does not block
                // the caller's thread.
                IRestResponse response = await Task.Run(() => client.Post(request));
                // Json.NET returns null for empty content, so a body-less reply also yields null.
                CategoryAttachmentResponse model = JsonConvert.DeserializeObject<CategoryAttachmentResponse>(response.Content);
                return model;
            }
            catch (Exception)
            {

                return null;
            }
        }

        /// <summary>
        /// completion is invoked without a null check, so callers must pass a delegate. It runs
        /// after the removal and the timestamp update.
        /// </summary>
        public void DeleteAttachmentDetails(int index,AuditDatafield dataField, Action completion)
        {
            RealmManager.Update(() =>
            {
                dataField.Attachments.RemoveAt(index);
            });
            updateMobileDateTime.UpdateLocalMobileDateTime();
            completion();
        }

        /// <summary>
        /// Works on unifiedAuditSections, so GetUnifiedAuditSections must have selected a section
        /// first.
        /// </summary>
        public void UpdateAttachmentValue(int categoryPos, int index, AuditDetailAttachments attachment)
        {
            AuditDatafield categoryDetails = unifiedAuditSections?.Sections[categoryPos];
            AuditDatafield auditDatafield = categoryDetails.Datafields[index];

            if (auditDatafield.Attachments == null && auditDatafield.Attachments.Count == 0)
            {
                RealmManager.Update(() =>
                {
                    auditDatafield.Attachments.Add(attachment);
                });
            }
            else
            {
                // Clearing before adding leaves the field holding just this attachment.
                RealmManager.Update(() =>
                {
                    auditDatafield.Attachments.Clear();
                    auditDatafield.Attachments.Add(attachment);
                });
            }
            updateMobileDateTime.UpdateLocalMobileDateTime();
        }

        /// <summary>
        /// Same path as UpdateAttachmentValue, except that it also sets IsPendingAttachment so the
        /// attachment is marked as still to be uploaded.
        /// </summary>
        public void UpdateAttachmentOfflineValue(int categoryPos, int index, AuditDetailAttachments attachment)
        {
            AuditDatafield categoryDetails = unifiedAuditSections?.Sections[categoryPos];
            AuditDatafield auditDatafield = categoryDetails.Datafields[index];
            if (auditDatafield.Attachments == null && auditDatafield.Attachments.Count == 0)
            {
                RealmManager.Update(() =>
                {
                    auditDatafield.IsPendingAttachment = true;
                    auditDatafield.Attachments.Add(attachment);
                });
            }
            else
            {
                RealmManager.Update(() =>
                {
                    auditDatafield.Attachments.Clear();
                    auditDatafield.IsPendingAttachment = true;
                    auditDatafield.Attachments.Add(attachment);
                });
            }
            updateMobileDateTime.UpdateLocalMobileDateTime();
        }

        public void UpdateLocalMobileDateTime()
        {
            updateMobileDateTime.UpdateLocalMobileDateTime();
        }

        /// <summary>
        /// Appends the new text to the stored comment and recomputes IsAnswered.
        /// </summary>
        public void UpdateCommentValue(int categoryPos, int subPos, string value)
        {
            AuditDatafield categoryDetails = unifiedAuditSections?.Sections[categoryPos];
            AuditDatafield auditDatafield = categoryDetails.Datafields[subPos];
            // A field with no value object gets one built from the new text before any comparison.
            if(auditDatafield.Value == null)
            {
                AuditDatafieldValues auditValues = new AuditDatafieldValues(value);
                RealmManager.Update(() => auditDatafield.Value = auditValues);
                updateMobileDateTime.UpdateLocalMobileDateTime();
            }
            
            // The timestamp is bumped only when the text differs from what is stored.
            if (!value.Equals(auditDatafield.Value.ValueStr))
            {
                updateMobileDateTime.UpdateLocalMobileDateTime();
            }
            // Example: stored "Leak" with value "found" gives "Leak found". Stored "Leak" with
            // value "Leak" stays "Leak". Stored empty or null with value "found" gives "found".
            RealmManager.Update(() => auditDatafield.Value.ValueStr = string.IsNullOrEmpty(auditDatafield.Value.ValueStr) || auditDatafield.Value.ValueStr == value
                ? value : auditDatafield.Value.ValueStr + " " + value);
            // Example: value "  " on a mandatory field gives false, while the same value on an
            // optional field gives true.
            RealmManager.Update(() => auditDatafield.IsAnswered = value.Trim().Length > 0 || !auditDatafield.IsMandatory);
        }

        /// <summary>
        /// Copies the selected section reference rather than cloning it, so edits made through
        /// customeSections also change unifiedAuditSections. A null completion is skipped.
        /// </summary>
        public void ConstructCustomSections(Action completion)
        {
            customeSections = unifiedAuditSections;
            if(completion != null)
            completion();
        }
    }

    
}
