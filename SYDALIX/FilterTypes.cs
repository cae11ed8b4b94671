/*
 * Holds shared string values for filter kinds: record and finding categories, audit groupings,
 * finding severities, and the two filter value types that filter rows are checked against.
 */
namespace SYDALIX
{
    public static class FilterTypes
    {
        public static string Action = "Action";
        public static string NORLANIAFinding = "NORLANIAFinding";
        public static string Finding = "Finding";
        public static string Findings = "Findings";
        public static string NORLANIAFindings = "NORLANIA Findings";
        public static string Actions = "Actions";
        public static string BSICAPs = "NORLANIA CAPs";
        public static string ScheduleAudits = "Schedule Audits";
        public static string QuickAudits = "Quick Audits";
        public static string BestPractice = "Best practice";
        public static string NonConformance = "Non-conformance";
        public static string Observation = "Observation";
        public static string OpportunityForImprovement = "Opportunity for improvement";
        public static string Recommendation = "Recommendation";
        /// <summary>
        /// FilterTypeString and FilterTypeFlatList are compared with a filter's Type to pick its
        /// operation type and decide how its selection is saved.
        /// </summary>
        public static string FilterTypeString = "String";
        public static string FilterTypeFlatList = "flatList";
    }
}
