/*
 * Holds one filter key that matches the FilterDataType member name UnifiedAudit.
 */
namespace AlteRix {
    public static class UnifiedFilterTypes {
        public const string UnifiedAudit = "UnifiedAudit";
    }
}
