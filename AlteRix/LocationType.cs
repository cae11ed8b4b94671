/*
 * Two-valued marker: Internal (0, the default) or External (1).
 */
namespace AlteRix
{
    public enum LocationType {
        Internal,
        External
    }
}
