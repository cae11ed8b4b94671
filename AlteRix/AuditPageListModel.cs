/*
 * Defines an audit row stored as a Realm object, with string fields marked for JSON mapping,
 * read-only getters used for list display, and a static helper that renames one downloaded audit.
 * The helper loads the downloaded-audits list by its database tag, searches its rows by Id and
 * changes only that row's title. If the list or a matching row is missing, it does nothing.
 */
using System.Linq;
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    public class AuditPageListModel : RealmObject, RecordListModel
    {
        [JsonProperty]
        public string Id { get; set; }

        [JsonProperty]
        public string IsOverDue { get; set; }

        [JsonProperty]
        public string Title { get; set; }

        [JsonProperty]
        public string DueDate { get; set; }

        [JsonProperty]
        public string State { get; set; }

        [JsonProperty]
        public string Owner { get; set; }

        [JsonProperty]
        public string SuperStatus { get; set; }

        [JsonProperty]
        public string OrganisationalScopeLocations { get; set; }

        [JsonProperty]
        public string RecordType { get; set; }

        [JsonProperty]
        public string AuditMSCategories { get; set; }

        [JsonProperty]
        public string AuditAssociation { get; set; }

        [JsonProperty]
        public string Findings { get; set; }

        [JsonProperty]
        public string FindingImgClassName { get; set; }

        [JsonProperty]
        public string Actions { get; set; }

        [JsonProperty]
        public string ActionImgClassName { get; set; }

        [JsonProperty]
        public string References { get; set; }

        [JsonProperty]
        public string ReferenceImgClassName { get; set; }

        [JsonProperty]
        public string MediaReferences { get; set; }

        [JsonProperty]
        public string MediaImgClassName { get; set; }

        [JsonProperty]
        public string PersonInvolved { get; set; }

        /// <summary>
        /// The raw PersonInvolved string is passed unchanged to StringExtensionClass.ToStringCount,
        /// and its result is returned each time the property is read.
        /// </summary>
        public string GetPersonsInvolved => StringExtensionClass.ToStringCount(PersonInvolved);

        public string GetMSCategories => StringExtensionClass.ToStringCount(AuditMSCategories);

        public string GetRecordType => RecordType;

        /// <summary>
        /// Fixed to "Audit" whatever RecordType holds, so code can tell audit rows apart from other
        /// record list models.
        /// </summary>
        public string RecordInternalType => "Audit";

        public string InternalGUID { get; set; }

        public string AssessmentStartDate { get; set; }

        public string CalendarDate { get; set; }

        public string CapDueDate { get; set; }

        public string CapStatus { get; set; }

        public string CapSuperStatus { get; set; }

        public string Certificate { get; set; }

        public string FindingNumber { get; set; }

        public string FindingRaised { get; set; }

        public string HoverButton { get; set; }

        public string Standard { get; set; }

        public string TargetDate { get; set; }

        public static void UpdateAuditTitle(string RecordId, string title)
        {
            // The key comes from SharedAppManager for the AuditsDownloadedList constant, so it
            // must match the tag used when the list was saved.
            var auditDownloadedList = RealmManager.GetObject<AuditListDownloaded>(SharedAppManager.Instance.GetDatabaseTag(Constants.AuditsDownloadedList));
            if (auditDownloadedList is not null)
            {
                var listt = auditDownloadedList.rows.ToList();
                if (listt is not null)
                {
                    // Find returns the first row whose Id matches, or null when none does.
                    var record = listt.Find(x => x.Id == RecordId);
                    if (record is not null)
                    {
                        // Realm requires a write transaction to change a stored object, so the
                        // title is set inside the callback given to RealmManager.Update rather
                        // than directly.
                        RealmManager.Update(() =>
                        {
                            record.Title = title;
                        });
                    }
                }
            }
        }
    }
}
