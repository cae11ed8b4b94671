namespace AlteRix
{
    public enum ImageAccessType
    {
        ViewOnly,
        CanAddNew,
        CanEdit
    }
}
