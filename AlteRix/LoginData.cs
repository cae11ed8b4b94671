/*
 * Describes one row of the LoginData table, holding a signed-in user's license, status, language,
 * time zone, name, email and current profile id.
 */
using SQLite;

namespace AlteRix
{
    [Table("LoginData")]
    public class LoginData
    {
        /// <summary>
        /// NOCASE collation makes UserName comparisons ignore ASCII letter case.
        /// </summary>
        [MaxLength(200), Collation("NOCASE")]
        public string UserName { get; set; }
        /// <summary>
        /// No property carries a PrimaryKey attribute, so sqlite-net maps no key for this table and
        /// rows are told apart only by their column values.
        /// </summary>
        [MaxLength(100)]
        public string CustomerLicenseId { get; set; }
        [MaxLength(50)]
        public string Status { get; set; }
        [MaxLength(50)]
        public string DefaultLanguage { get; set; }
        [MaxLength(100)]
        public string TimezoneOffset { get; set; }
        [MaxLength(100)]
        public string EntropyVersion { get; set; }
        [MaxLength(100)]
        public string EntropyInstanceName { get; set; }
        [MaxLength(100)]
        public string FirstName { get; set; }
        [MaxLength(100)]
        public string LastName { get; set; }
        [MaxLength(100)]
        public string Email { get; set; }

        [MaxLength(100)]
        public string CurrentProfileId { get; set; }

    }
}
