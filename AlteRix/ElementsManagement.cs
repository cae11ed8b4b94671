/*
 * Defines the data models for audit sections, element options, attachments, categories and a paged
 * audit list, plus a helper that writes a timestamp onto a stored audit record.
 * UnifiedAuditSectionsModel and CategoryDomainModel are plain in-memory classes that form a tree:
 * a section holds categories, and a category holds CategoryElements. ElementsOption,
 * ElementsAttachment and UnifiedAuditList derive from RealmObject and use opt-in JSON mapping.
 * UpdateMobileDateTime keeps an ID from its constructor. Each of its methods looks up the matching
 * audit record and writes one value into two of its date fields.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using Realms;
namespace AlteRix
{
    /// <summary>
    /// Top level of the section tree. Sections starts empty in the constructor and has no setter,
    /// so callers add categories to the existing list rather than replacing it.
    /// </summary>
    public class UnifiedAuditSectionsModel  
    {

        public string SectionID { get; set; }

        public string DisplayName { get; set; }

        public IList<CategoryDomainModel> Sections { get; }

        public UnifiedAuditSectionsModel(string displayName, string sectionId)
        {
            DisplayName = displayName;
            SectionID = sectionId;
            Sections = new List<CategoryDomainModel>();
        }
    }

    /// <summary>
    /// With MemberSerialization.OptIn, Json.NET reads and writes only members marked JsonProperty,
    /// and every property in this class carries that mark.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn), Preserve(AllMembers = true)]
    public class ElementsOption : RealmObject
    {
        [JsonProperty]
        [Preserve]
        public int InternalId
        {
            get;
            set;
        }


        [JsonProperty]
        [Preserve]
        public string DisplayText
        {
            get;
            set;
        }

        [JsonProperty]
        [Preserve]
        public bool IsDefault
        {
            get;
            set;
        }


        [JsonProperty]
        [Preserve]
        public bool CommentsRequired
        {
            get;
            set;
        }

        [JsonProperty]
        [Preserve]
        public bool AttachmentsRequired
        {
            get;
            set;
        }

    }

    /**
    * This model will hold the attachment objects for Offline capability.
    */
    [JsonObject(MemberSerialization.OptIn), Preserve(AllMembers = true)]
    public class ElementsAttachment : RealmObject
    {
        [JsonProperty]
        [Preserve]
        public int ReferencedEntityId
        {
            get;
            set;
        }

        [JsonProperty]
        [Preserve]
        public string Title
        {
            get;
            set;
        }

        [JsonProperty]
        [Preserve]
        public string FileName
        {
            get;
            set;
        }


        [JsonProperty]
        [Preserve]
        public string Url

        {
            get;
            set;
        }

        [JsonProperty]
        [Preserve]
        public string ThumbnailUrl

        {
            get;
            set;
        }


        [JsonProperty]
        [Preserve]
        public string Type

        {
            get;
            set;
        }


        [JsonProperty]
        [Preserve]
        public string FileType

        {
            get;
            set;
        }

        [JsonProperty]
        [Preserve]
        public string Size

        {
            get;
            set;
        }

    }

    /// <summary>
    /// Middle level of the section tree. Elements begins empty and is get-only, so its entries are
    /// added through the list itself.
    /// </summary>
    public class CategoryDomainModel
    {
        public string ElementType { get; set; }

        public int ElementId { get; set; }

        public string DisplayTitle { get; set; }

        public IList<CategoryElements> Elements { get; }

        public string FieldType { get; set; }


        public CategoryDomainModel(int elementId, string elementType, string displayTitle, string fieldType)
        {
            ElementType = elementType;
            ElementId = elementId;
            DisplayTitle = displayTitle;
            this.FieldType = fieldType;
            Elements = new List<CategoryElements>();
        }
    }

    /// <summary>
    /// Writes a timestamp onto the stored audit record that belongs to one audit ID, using either a
    /// caller-supplied string or the current UTC time.
    /// </summary>
    public class UpdateMobileDateTime
    {
        /// <summary>
        /// Set once by the constructor and passed to GetUnifiedDatabaseTag on every call, so one
        /// instance always targets the same record.
        /// </summary>
        string ID;

        public UpdateMobileDateTime(string ID)
        {
            this.ID = ID;
        }


        /// <summary>
        /// This Function updates MobileUpdatedDateTime to the given Dateand time.
        /// </summary>
        /// <param name="dateTime">Date time.</param>
        public void UpdateLocalMobileDateTime(string dateTime)
        {
            try
            {
                // The lookup runs on each call, so the record is fetched fresh rather than cached
                // on the instance.
                var auditModel = RealmManager.GetObject<UnifiedAuditCreateResponse>(SharedAppManager.Instance.GetUnifiedDatabaseTag(ID));
                // Both assignments sit inside one Update callback, so the two fields are written
                // together with the same value.
                RealmManager.Update(() =>
                {
                    // DetailLastUpdated may be absent. In that case only MobileUpdatedDateTime is
                    // written.
                    if (auditModel.AuditModel.DetailLastUpdated != null )
                    {
                        auditModel.AuditModel.DetailLastUpdated.AuditLastUpdated = dateTime;
                    }
                    auditModel.AuditModel.MobileUpdatedDateTime = dateTime;
                });
            }
            catch (Exception)
            {
                // Any exception raised in the try block is only printed, so callers cannot tell
                // whether the timestamp was stored.
                Console.WriteLine("Can not update MobileUpdatedDateTime");
            }
        }

        /// <summary>
        /// This Function updates MobileUpdatedDateTime with the current UTC Dateand time.
        /// </summary>
        public void UpdateLocalMobileDateTime()
        {
            try
            {
                // The literal T separates date from time, and the pattern adds no offset or Z
                // suffix, so the stored text does not itself mark the value as UTC.
                var dateFormat = "yyyy-MM-ddTHH:mm:sss";
                var now = DateTime.UtcNow.ToString(dateFormat);
                // Same lookup and write as the overload that takes a string, but the value comes
                // from the clock at call time.
                var auditModel = RealmManager.GetObject<UnifiedAuditCreateResponse>(SharedAppManager.Instance.GetUnifiedDatabaseTag(ID));
                RealmManager.Update(() =>
                {
                    if (auditModel.AuditModel.DetailLastUpdated != null )
                    {
                        auditModel.AuditModel.DetailLastUpdated.AuditLastUpdated = now;
                    }
                    auditModel.AuditModel.MobileUpdatedDateTime = now;
                });
            }
            catch(Exception)
            {
                Console.WriteLine("Can not update MobileUpdatedDateTime");
            }
        }
    }

    /// <summary>
    /// Unified audit list. It contains all audit list.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn),Preserve(AllMembers =true)]
    public class UnifiedAuditList: RealmObject
    {
        /// <summary>
        /// Page of audit rows as mapped from JSON. The get-only rows list is filled in place, not
        /// assigned.
        /// </summary>
        [JsonProperty]
        [Preserve]
        public IList<UnifiedAuditListModel> rows { get; }

        /// <summary>
        /// The paging counters here are stored as received. No code in this class computes them or
        /// checks them against each other or against rows.
        /// </summary>
        [JsonProperty]
        [Preserve]
        public int rowCount { get; set; }

        [JsonProperty]
        [Preserve]
        public int pageSize { get; set; }

        [JsonProperty]
        [Preserve]
        public int pageCount { get; set; }

        [JsonProperty]
        [Preserve]
        public int currentPage { get; set; }

        [JsonProperty]
        [Preserve]
        public int startRow { get; set; }

        [JsonProperty]
        [Preserve]
        public int endRow { get; set; }


    }








}
