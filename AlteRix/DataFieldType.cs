/*
 * Maps field kinds two ways: an enum of numeric field-type codes with alias names, and a static
 * class of string constants that identify a field's type or label by exact text. The enum's
 * primary members are numbered 0 to 13 in declaration order, and every later member is an alias
 * sharing one of those numbers. The string class overlaps the constants in FieldType for many
 * names but not all, so the two sets cannot be swapped freely.
 */
namespace AlteRix
{
    /// <summary>
    /// Values follow declaration order, e.g. eFTString is 4 and eFTCAPAttachmentList is 13;
    /// inserting a member above another shifts every later number.
    /// </summary>
    public enum DataFieldTypeEnum {
        eFTGeoLocation,
        eFTDict,
        eFTMeasureUnit,
        eFTList,
        eFTString,
        eRichtext,
        eFTInt,
        eFTBool,
        eFTSTatusInfo,
        eFTFloat,
        eFTStringList,
        eFTIntList,
        eFTMSCategoryList,
        eFTCAPAttachmentList,
        /// <summary>
        /// Aliases reuse existing numbers, so eFTLocation equals eFTGeoLocation (0) and Status
        /// equals eFTSTatusInfo (8); ToString on such a value may return either name.
        /// </summary>
        eFTLocation = eFTGeoLocation,
        eFTStatusInfo = eFTSTatusInfo,
        Array = eFTList,
        Dict = eFTDict,
        Measure = eFTMeasureUnit,
        Double = eFTFloat,
        Int = eFTInt,
        Status = eFTSTatusInfo,
        StringList = eFTStringList,
        RelatedDocuments = eFTMSCategoryList
    }

    public static class DatafieldType {
        public const string PickList = "DataFieldPickList";
        public const string ShortText = "DataFieldString";
        public const string UnitOfMeasure = "DataFieldUnitOfMeasure";
        public const string LongText = "DataFieldLongString";
        public const string RichText = "DataFieldHtml";
        public const string Date = "DataFieldDateTime";
        public const string Title = "DataFieldTitle";
        public const string TickBox = "DataFieldBoolean";
        public const string EMail = "DataFieldEmail";
        public const string WholeNumber = "DataFieldInteger";
        public const string Decimal = "DataFieldDecimal";
        public const string Duration = "DataFieldDuration";
        public const string DisplayState = "DataFieldDisplayState";
        public const string ManagementSystem = "DataFieldManagementSystemCategory";
        public const string OrgUnitList = "DataFieldOrganisationUnit";
        /// <summary>
        /// Id here is DataFieldSequence, whereas FieldType.Id is ID.
        /// </summary>
        public const string Id = "DataFieldSequence";
        public const string Category = "DataFieldCategory";
        public const string CategoryList = "DataFieldCategoryList";
        public const string Operation = "DataFieldOperation";
        public const string OverdueStatus = "DataFieldOverdueStatus";
        public const string ParentLink = "DataFieldParentLink";
        public const string PrivateGroup = "DataFieldPrivateOrganisationUnit";
        public const string Cause = "DataFieldCause";
        public const string Photos = "Photos";
        public const string References = "References";
        public const string ShortTextWithStatus = "ShortTextWithStatus";
        /// <summary>
        /// Several values contain spaces, and string equality is exact and case-sensitive, so Drop
        /// Down never matches DropDown.
        /// </summary>
        public const string DropDown = "Drop Down";
        public const string PhoneNumber = "PhoneNumber";
        public const string EmailAddress = "EmailAddress";
        public const string AuditName = "AuditName";
        public const string Certification = "Certification";
        public const string CertificationNumber = "CertificationNumber";
        public const string PercentageOfTime = "PercentageOfTime";
        public const string Consolidated = "Consolidated";
        public const string Numeric = "Numeric";
        public const string FreeText = "Free Text";
        public const string SingleResponse = "Single Response";
        public const string MultipleChoice = "Multiple Choice";
        public const string OutsourceServices = "OutsourceServices";
        public const string PickText = "Pick Text";
        public const string GeoLocation = "Geo Location";
        /// <summary>
        /// Differs from GeoLocation by spacing and case, so matching either form needs both checks.
        /// </summary>
        public const string GeoLocationStr = "Geolocation";
        public const string Phone1 = "Phone1";
        public const string OtherPhone = "OtherPhone";
        public const string Attachment = "Attachment";
        public const string Latitude = "Latitude";
        public const string Longitude = "Longitude";
        /// <summary>
        /// Equals MultipleChoice, so a switch cannot list both as case labels.
        /// </summary>
        public const string MultiChoice = "Multiple Choice";

        public const string Summary = "Longitude";
    }
}
