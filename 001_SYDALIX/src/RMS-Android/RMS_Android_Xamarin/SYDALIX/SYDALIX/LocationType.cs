namespace SYDALIX
{
    public enum LocationType
    {
        Internal,
        External
    }
}
