/*
 * Defines a Realm-stored list entry for a finding that satisfies RecordListModel, with every
 * stored field held as a string. A few read-only members are computed from those fields on each
 * read, and FindingNumber is an alias for FindingReference.
 */
using Realms;
using System;

namespace AlteRix
{
    public class NORLANIAFindingListModel : RealmObject, RecordListModel
    {

        public string Id { get; set; }
        public string Title { get; set; }
        public string LastUpdatedDate { get; set; }
        public string DueDate { get; set; }
        public string State { get; set; }
        public string SuperStatus { get; set; }
        public string CreatedFrom { get; set; }
        public string MSCategories { get; set; }
        public string OrganisationalScopeLocations { get; set; }
        /// <summary>
        /// The overdue flag is kept as a string, so callers must compare its text rather than read
        /// a bool.
        /// </summary>
        public string IsOverDue { get; set; }
        public string RecordType { get; set; }
        public string Actions { get; set; }
        public string References { get; set; }
        public string ParentEntityId { get; set; }
        public string MediaReferences { get; set; }
        public string ParentTitle { get; set; }
        public string PersonInvolved { get; set; }
        public string SubType { get; set; }
        public string Type { get; set; }
        public string EditUrl { get; set; }
        public string Owner { get; set; }
        public string InternalGUID { get; set; }  
        public string AssessmentStartDate { get; set; }
        public string CalendarDate { get; set; }
        public string CapDueDate { get; set; }
        public string CapStatus { get; set; }
        public string CapSuperStatus { get; set; }
        public string Certificate { get; set; }
        public string FindingReference { get; set; }
        /// <summary>
        /// Reads always return FindingReference, and the empty setter discards assigned values, so
        /// FindingReference is the field to change.
        /// </summary>
        public string FindingNumber 
        { 
            get { return FindingReference; } 
            set { } 
        }
        public string FindingRaised { get; set; }
        public string HoverButton { get; set; }
        public string Standard { get; set; }
        public string TargetDate { get; set; }
        /// <summary>
        /// Computed on each read by passing PersonInvolved through ToStringCount, so it reflects
        /// the current field value.
        /// </summary>
        public string GetPersonsInvolved => PersonInvolved.ToStringCount();
        /// <summary>
        /// Although named for MS categories, this reads Standard, not MSCategories.
        /// </summary>
        public string GetMSCategories => Standard.ToStringCount();
        public string GetRecordType => RecordType;
        /// <summary>
        /// Every instance returns the same fixed type tag.
        /// </summary>
        public string RecordInternalType => "NORLANIAFinding";
       
    }
}
