using Android.App;
using AlteRix;
using Firebase.Iid;

namespace SYDALIX
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class FirebaseIDInstance : FirebaseInstanceIdService
    {
        // Called if InstanceID token is updated. This may occur if the security of
        // the previous token had been compromised. Note that this is called when the InstanceID token
        // is initially generated so this is where you would retrieve the token.
        public override void OnTokenRefresh()
        {
            // Get updated InstanceID token.
            var refreshedToken = FirebaseInstanceId.Instance.Token;

            // The refreshed token is not stored locally unless the server registration below
            // succeeds.
            SendTokenToServer(refreshedToken);
        }
        void SendTokenToServer(string refreshedToken)
        {
            string userName = SharedAppManager.Instance.UserName;
            // Registration happens only when the current user and license have a valid access
            // token and push is enabled in the local database; otherwise the new token is dropped.
            if (SharedAppManager.Instance.IsValidAccessToken(userName, SharedAppManager.Instance.CustomerLicenseId) && PushNotification.IsPushNotificationEnabledInDB(userName))
            {
                NotificationAPI.CallRegisterNotificationAPI(new NotificationModel { PNRegistrationId = refreshedToken, UserName = userName, Platform = "android" }, (success, response) =>
                {
                    if (success)
                    {
                        // The database is updated only after the server accepts the token, so a
                        // failed call leaves the previous token recorded and nothing here retries
                        // it.
                        PushNotification.UpdateTokenFromDB(userName, refreshedToken, true);
                    }
                });
            }
        }
    }
}
