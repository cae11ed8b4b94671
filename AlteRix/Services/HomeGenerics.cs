/*
 * Holds one static flag shared across the app, false until set.
 */
namespace AlteRix.Services
{
    public static class HomeGenerics
    {
        public static bool IsLogOutNotificationTriggered;
    }
}
