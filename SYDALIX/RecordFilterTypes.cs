/*
 * String constants naming record filter types. FlatList's value is "flatList" and hierarchicalList
 * is lower camel case, while Cards and String match their member names exactly.
 */
using System;

namespace SYDALIX
{
    /// <summary>
    /// Record filter types.
    /// </summary>
    public static class RecordFilterTypes
    {
        /// <summary>
        /// HierarchicalList
        /// </summary>
        public const string hierarchicalList = "hierarchicalList";

        public const string Cards = "Cards";

        public const string FlatList = "flatList";

        public const string String = "String";



    }
}
