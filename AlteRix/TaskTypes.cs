/*
 * Maps the TaskTypes SQLite table, which holds task title, record title and record subtype text
 * per user and licence id. User names are compared case-insensitively.
 */
using SQLite;

namespace AlteRix
{
    [Table("TaskTypes")]
    public class TaskTypes
    {
        [MaxLength(800)]
        public string TaskTitle { get; set; }

        [MaxLength(1000)]
        public string RecordTitle { get; set; }

        [MaxLength(1200)]
        public string RecordSubType { get; set; }

        [MaxLength(200)]
        [Collation("NOCASE")]
        public string UserName { get; set; }

        [MaxLength(200)]
        public string CustomerLicenseId { get; set; }
    }
}
