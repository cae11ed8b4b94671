namespace AlteRix
{
    //This are to only used for sorting that is used in Filters
    public static class SortTypes
    {
        /// <summary>
        /// Same strings as OrderType.Asc and OrderType.Desc; there is no None value here.
        /// </summary>
        public const string Asc = "Asc";
        public const string Desc = "Desc";
    }
}
