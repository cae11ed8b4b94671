/*
 * Handles network tasks scheduled through the Google Play services GCM network manager. It reports
 * success for the one-off and periodic log tags and does no other work for them.
 */
using Android.App;
using Android.Content;
using Android.Gms.Gcm;
using Android.OS;
using AlteRix;
using Realms;

namespace SYDALIX
{
    [Service(Exported = true, Permission = "com.google.android.gms.permission.BIND_NETWORK_TASK_SERVICE")]
    [IntentFilter(new[] { GcmTaskService.ServiceActionExecuteTask })]
    public class EMAService : GcmTaskService
    {
        // Called when Google Play Service calls the OneOffTask
        public override int OnRunTask(TaskParams taskParams)
        {
            switch (taskParams.Tag)
            {
                case "TAG_TASK_ONEOFF_LOG":
                    return GcmNetworkManager.ResultSuccess;
                case "TAG_TASK_PERIODIC_LOG":
                    return GcmNetworkManager.ResultSuccess;
                // Any tag other than these two is reported as a failure.
                default:
                    return GcmNetworkManager.ResultFailure;
            }
        }
    }
}
