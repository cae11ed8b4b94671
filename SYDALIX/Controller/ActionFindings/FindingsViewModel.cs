/*
 * Gives the form code named constants for the data field types it handles separately, each one
 * copied from the server's DatafieldType values, so type checks compare against the same strings.
 */
using AlteRix;

namespace SYDALIX.Controller.ActionFindings
{
    /// <summary>
    /// The data field types that the short form treats apart (the server's FieldType values).
    /// </summary>
    public static class FindingsViewModel
    {
        public const string DataFieldDateTime = DatafieldType.Date;
        public const string DataFieldUnitOfMeasure = DatafieldType.UnitOfMeasure;
        public const string DataFieldHtml = DatafieldType.RichText;
        public const string DataFieldPickList = DatafieldType.PickList;
        public const string DataFieldCategory = DatafieldType.Category;
        public const string DataFieldCause = DatafieldType.Cause;
        public const string DataFieldOrganisationUnit = DatafieldType.OrgUnitList;
        public const string DataFieldManagementSystemCategory = DatafieldType.ManagementSystem;
        /// <summary>
        /// Unlike the others, this value is a literal equal to the constant's own name rather than
        /// a DatafieldType value.
        /// </summary>
        public const string DataFieldCAPAttachment = "DataFieldCAPAttachment";
    }
}
