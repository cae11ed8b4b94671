/*
 * Lists data-field key strings as constants, each value equal to its identifier. Seven of them
 * share their values with DataFieldTypes.Key: Title, UnitOfMeasure, Cause, Category, DateTime,
 * Html and PickList. Keys from either class therefore compare equal under ordinary string
 * equality.
 */
namespace AlteRix
{
    /// <summary>
    /// Field types (keys) of the data fields of audits, actions and findings
    /// </summary>
    public static class DatafieldKey
    {
        public const string DataFieldSequence = "DataFieldSequence";
        public const string DataFieldTitle = "DataFieldTitle";
        public const string DataFieldUnitOfMeasure = "DataFieldUnitOfMeasure";
        public const string DataFieldCause = "DataFieldCause";
        public const string DataFieldCategory = "DataFieldCategory";
        /// <summary>
        /// These two values differ only by the Private prefix, so a test for the substring
        /// "OrganisationUnit" matches both.
        /// </summary>
        public const string DataFieldOrganisationUnit = "DataFieldOrganisationUnit";
        public const string DataFieldPrivateOrganisationUnit = "DataFieldPrivateOrganisationUnit";
        public const string DataFieldManagementSystemCategory = "DataFieldManagementSystemCategory";
        public const string DataFieldDateTime = "DataFieldDateTime";
        public const string DataFieldHtml = "DataFieldHtml";
        public const string DataFieldPickList = "DataFieldPickList";
    }
}
