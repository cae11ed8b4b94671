/*
 * Groups data-field type identifiers as string constants, for comparison against a field's type.
 * The outer class holds four values directly, and the nested Key class repeats those four among
 * its thirteen. So DataFieldTypes.DataFieldTitle and DataFieldTypes.Key.Title are equal strings,
 * and either can be used.
 */
namespace AlteRix
{
    /// <summary>
    /// Field types of the data fields of audits, actions and findings
    /// </summary>
    public static class DataFieldTypes
    {
        /// <summary>
        /// Const values are copied into every assembly that uses them, so a changed value reaches
        /// those callers only once they are rebuilt.
        /// </summary>
        public const string DataFieldTitle = "DataFieldTitle";
        public const string DataFieldDecimal = "DataFieldDecimal";
        public const string DataFieldLongString = "DataFieldLongString";
        public const string DataFieldHtml = "DataFieldHtml";

        /// <summary>
        /// Field types by short name
        /// </summary>
        public static class Key
        {
            public const string Boolean = "DataFieldBoolean";
            public const string Category = "DataFieldCategory";
            public const string Cause = "DataFieldCause";
            public const string DateTime = "DataFieldDateTime";
            public const string Decimal = "DataFieldDecimal";
            public const string Email = "DataFieldEmail";
            public const string Html = "DataFieldHtml";
            public const string LongString = "DataFieldLongString";
            public const string PickList = "DataFieldPickList";
            public const string Section = "DataFieldSection";
            /// <summary>
            /// Inside Key, the unqualified names String and DateTime resolve to these constants,
            /// not to System.String and System.DateTime.
            /// </summary>
            public const string String = "DataFieldString";
            public const string Title = "DataFieldTitle";
            public const string UnitOfMeasure = "DataFieldUnitOfMeasure";
        }
    }
}
