/*
 * Describes one row of a record list as strings: id, title, state, dates, owner, scope, status and
 * certification details, plus getter-only values that implementers derive, such as record type and
 * persons involved.
 */
namespace AlteRix {
    public interface RecordListModel {
        string Id { get; set; }
        string Title { get; set; }
        string State { get; set; }
        string DueDate { get; set; }
        /// <summary>
        /// IsOverDue is a string here, not a bool as in UnifiedRecordListModel.
        /// </summary>
        string IsOverDue { get; set; }
        string OrganisationalScopeLocations { get; set; }
        string SuperStatus { get; set; }
        string Owner { get; set; }
        /// <summary>
        /// Getter-only members are computed by implementers, while the others are plain settable
        /// strings.
        /// </summary>
        string GetPersonsInvolved { get; }
        string GetMSCategories { get; }
        string GetRecordType { get; }
        string RecordInternalType { get; }
        string InternalGUID { get; set; }
        string AssessmentStartDate { get; set; }
        string CalendarDate { get; set; }
        string CapDueDate { get; set; }
        string CapStatus { get; set; }
        string CapSuperStatus { get; set; }
        string Certificate { get; set; }
        string FindingNumber { get; set; }
        string FindingRaised { get; set; }
        string HoverButton { get; set; }
        string Standard { get; set; }
        string TargetDate { get; set; }
    }
}
