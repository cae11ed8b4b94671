/*
 * Passes the title and body extras of each received broadcast to
 * CommonFunctionality.alertDialogShow. The receiver is not exported, so broadcasts from other apps
 * do not reach it.
 */
using Android.App;
using Android.Content;
using Android.Media;
using Plugin.Connectivity;
using AlteRix;

namespace SYDALIX
{
    [BroadcastReceiver(Enabled = true, Exported = false)]

    public class NotificationReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            var contentTitle = intent.GetStringExtra("title");
            var contentText = intent.GetStringExtra("body");

            CommonFunctionality.alertDialogShow(context, contentTitle, contentText);

        }
    }
}
