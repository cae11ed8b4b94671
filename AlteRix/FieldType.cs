/*
 * Holds string identifiers compared against field type or section values; the first group uses
 * DataField-prefixed codes, while the second uses plain labels and screen section names. Many
 * values match DatafieldType, but DisplayState, Id, Operation and the other finding labels differ.
 */
namespace AlteRix
{
    public static class FieldType {
        //Actions and Audits
        public const string UnitOfMeasure = "DataFieldUnitOfMeasure";
        public const string PickList = "DataFieldPickList";
        public const string LongText = "DataFieldLongString";
        public const string RichText = "DataFieldHtml";
        public const string Date = "DataFieldDateTime";
        public const string ShortText = "DataFieldString";
        public const string Title = "DataFieldTitle";
        public const string TickBox = "DataFieldBoolean";
        public const string EMail = "DataFieldEmail";
        public const string WholeNumber = "DataFieldInteger";
        public const string Decimal = "DataFieldDecimal";
        public const string Duration = "DataFieldDuration";
        /// <summary>
        /// DisplayState is the spaced label, and DataFieldDisplayState below holds the code that
        /// DatafieldType.DisplayState uses.
        /// </summary>
        public const string DisplayState = "Display State";
        public const string DataFieldDisplayState = "DataFieldDisplayState";
        public const string DataFieldSequence = "DataFieldSequence";
        public const string ManagementSystem = "DataFieldManagementSystemCategory";
        public const string CausesField = "DataFieldCause";
        public const string OrgUnitList = "DataFieldOrganisationUnit";
        public const string OrgPrivateUnitList = "DataFieldPrivateOrganisationUnit";
        /// <summary>
        /// Id is the literal ID, not the sequence code, which is held in DataFieldSequence.
        /// </summary>
        public const string Id = "ID";
        public const string Category = "DataFieldCategory";

        //Findings
        public const string Operation = "Operation";
        /// <summary>
        /// Finding labels carry spaces, e.g. Overdue Status, unlike DatafieldType.OverdueStatus, so
        /// comparisons must use the matching class.
        /// </summary>
        public const string OverdueStatus = "Overdue Status";
        public const string ParentLink = "Parent Link";
        public const string PrivateGroup = "Private Group";
        public const string Cause = "Cause";
        public const string Photos = "Photos";
        public const string References = "References";
        public const string CheckList      = "CheckList";
        public const string AssociatedRecords = "AssociatedRecords";
        public const string CorrectiveActionPlanHistory = "CorrectiveActionPlanHistory";
        public const string Reviews                      = "Reviews";
        public const string Actions = "Actions";
        public const string SummaryVC = "SummaryVC";
        /// <summary>
        /// Only this constant in the class uses the DataFieldCAPAttachment code.
        /// </summary>
        public const string SupportingAttachment = "DataFieldCAPAttachment";
    }
}
