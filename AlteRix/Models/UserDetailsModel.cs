/*
 * Data shapes for account and configuration replies. Several extend ResponseModel with one nested
 * payload: a BasedAtModel, a session-expiry setting or an app version pair. UserDetailsModel,
 * SessionExpireModel and EntropyVersion are plain holders without the common result fields.
 */
namespace AlteRix.Models
{
    public class ChangePasswordModel : ResponseModel
    {
        public BasedAtModel BasedAt { get; set; }
    }

    public class RegisterResponseModel : ResponseModel
    {
        public BasedAtModel BasedAt { get; set; }
    }

    public class UserDetailsModel
    {
        public string UserName { get; set; }
        public string Status { get; set; }
        public string LicenceLevel { get; set; }
        public string DefaultLanguage { get; set; }
        public string TimezoneOffset { get; set; }
        public string EntropyVersion { get; set; }
        public string EntropyInstanceName { get; set; }
    }

    public class ConfigResponseModel : ResponseModel
    {
        public SessionExpireModel SessionExpire { get; set; }
    }

    public class SessionExpireModel
    {
        public long AppSessionExpireTime { get; set; }
    }

    public class EntropyVersionResponseModel : ResponseModel
    {
        public EntropyVersion EntropyVersion { get; set; }
    }

    public class EntropyVersion
    {
        public string MobileAppVersion { get; set; }
        /// <summary>
        /// Both versions are kept as strings, so comparing them needs parsing by whoever reads
        /// them.
        /// </summary>
        public string MinCompSourceAppVersion { get; set; }
    }
}
