/*
 * Two location kinds; the longer names are aliases, with Internal equal to 0 and External equal to
 * 1.
 */
namespace SYDALIX
{
    public enum LocationType
    {
        Internal,
        External,
        InternalLocations = Internal, ExternalLocations = External, LocationTypeInternal = Internal, LocationTypeExternal = External
    }
}
