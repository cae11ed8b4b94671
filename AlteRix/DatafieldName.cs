/*
 * Holds the names of data fields as string constants, used to match a field by its name rather
 * than by its type. Each value equals its identifier except PrivateGroup. The identifiers run in
 * alphabetical order. Comparison with == on these names is ordinal and case-sensitive, so
 * "duedate" does not match DueDate.
 */
namespace AlteRix
{
    /// <summary>
    /// Names of the data fields of audits, actions and findings (DataField.Name / FieldName)
    /// </summary>
    public static class DatafieldName
    {
        public const string AcceptanceDueDate = "AcceptanceDueDate";
        public const string AuditScheduleTeam = "AuditScheduleTeam";
        public const string AuditScheduleType = "AuditScheduleType";
        public const string Auditor = "Auditor";
        public const string Categories = "Categories";
        public const string Checklist = "Checklist";
        public const string Classification = "Classification";
        public const string Cost = "Cost";
        public const string CreatedFrom = "CreatedFrom";
        public const string Creator = "Creator";
        /// <summary>
        /// Compare exactly: "AcceptanceDueDate" ends with "DueDate", so an EndsWith or Contains
        /// test for DueDate also matches the acceptance field.
        /// </summary>
        public const string DueDate = "DueDate";
        public const string EndDate = "EndDate";
        public const string ExecutiveSummary = "ExecutiveSummary";
        public const string Introduction = "Introduction";
        public const string LastUpdated = "LastUpdated";
        public const string ManagementSystemCategories = "ManagementSystemCategories";
        public const string OrganisationalScopeLocations = "OrganisationalScopeLocations";
        /// <summary>
        /// "OrganisationalScopeLocations" is a prefix of this name and of the Internal one, so a
        /// StartsWith test on it matches all three names.
        /// </summary>
        public const string OrganisationalScopeLocationsExternal = "OrganisationalScopeLocationsExternal";
        public const string OrganisationalScopeLocationsInternal = "OrganisationalScopeLocationsInternal";
        public const string OrganisationalScopeOthers = "OrganisationalScopeOthers";
        public const string Owner = "Owner";
        public const string Priority = "Priority";
        /// <summary>
        /// The value is "Private Group" with a space, so it does not equal the identifier's text;
        /// lookups must use this constant.
        /// </summary>
        public const string PrivateGroup = "Private Group";
        public const string RecordType = "RecordType";
        public const string ScheduledDate = "ScheduledDate";
        public const string ScopeDescription = "ScopeDescription";
        public const string Sequence = "Sequence";
        public const string StartDate = "StartDate";
        public const string State = "State";
        public const string Title = "Title";
        public const string VerifiedDate = "VerifiedDate";
        public const string Verifier = "Verifier";
    }
}
