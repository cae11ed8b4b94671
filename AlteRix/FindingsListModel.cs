/*
 * Stores one finding record in Realm as plain string fields and exposes it through the
 * RecordListModel contract, with a few read-only accessors built from those fields. Every value,
 * including the dates and the overdue flag, is kept as text, so any parsing or comparison is left
 * to the code that reads it.
 */
using System;
using RestSharp;
using Realms;

namespace AlteRix
{
    /// <summary>
    /// Model for Finding Items
    /// </summary>
    public class FindingsListModel : RealmObject, RecordListModel
    {
        
        #region Model Variables

        public string Id { get; set; }                    //ID field coming back from Rec
        public string Title { get; set; }                 //Title
        public string LastUpdatedDate { get; set; }       //Last Changed On
        public string DueDate { get; set; }
        public string State { get; set; }                 //State
        public string SuperStatus { get; set; }           //Super Status
        public string CreatedFrom { get; set; }           //Created From
        public string ManagementSystemCategories { get; set; } // Management System Categories
        public string OrganisationalScopeLocations { get; set; } //Organisation Scope/Locations
        public string IsOverDue { get; set; }             //OverDue      
        public string RecordType { get; set; }            // "Record Type"
        public string Actions { get; set; }               //Actions
        public string References { get; set; }            //References
        public string ParentEntityId { get; set; }
        public string MediaReferences { get; set; }       //Resource(s)
        public string PersonInvolved { get; set; }        //Person Involved
        public string Type { get; set; }                  //Type               eg. Record Type: Audit_Internal
        public string Owner { get; set; }
        
        /// <summary>
        /// Returns an empty string when Owner is null, so the persons-involved value shown comes
        /// from Owner rather than from PersonInvolved.
        /// </summary>
        public string GetPersonsInvolved => (Owner?.ToStringCount()) ?? "";
        /// <summary>
        /// Formatted through the same ToStringCount extension as the owner value above.
        /// </summary>
        public string GetMSCategories => ManagementSystemCategories.ToStringCount();
        public string GetRecordType => RecordType;

        #endregion

        /// <summary>
        /// Fixed text that marks this model as a finding, whatever the stored RecordType and Type
        /// values hold.
        /// </summary>
        public string RecordInternalType
        {
            get => "Finding";
        }
        #region Further Data

        //Extended Details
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

        #endregion
    }
}
