/*
 * Pairs a PNRegistrationId with a user name and platform string for notification requests.
 */
using System;

namespace AlteRix
{
    public class NotificationModel
    {
        #region Property

        public String PNRegistrationId { get; set; }

        public String UserName { get; set; }

        public string Platform { get; set; }

        #endregion
    }
}
