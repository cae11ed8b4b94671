/*
 * Holds a PNRegistrationId and platform, like NotificationModel but without the user name.
 */
using System;

namespace AlteRix
{
    public class NotificationUnRegisterModel
    {
        #region Property

        public String PNRegistrationId { get; set; }

        public string Platform { get; set; }

        #endregion
    }
}
