/*
 * Maps rows of the SQLite EventTypes table; UserName uses NOCASE collation, so comparisons on it
 * ignore ASCII letter case.
 */
using SQLite;

namespace AlteRix
{
    [Table("EventTypes")]
    public class EventTypes
    {
        [MaxLength(200)]
        public string Key { get; set; }

        [MaxLength(500)]
        public string Name { get; set; }

        [MaxLength(200), Collation("NOCASE")]
        public string UserName { get; set; }

        [MaxLength(200)]
        public string CustomerLicenseId { get; set; }
    }

}
