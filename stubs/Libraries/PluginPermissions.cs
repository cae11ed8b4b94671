// Stand-in for the Plugin.Permissions package (Plugin.Permissions, Plugin.Permissions.Abstractions):
// every permission is granted unless the Device or a test sets another status with PermissionsImplementation.SetStatus.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Unknown,
        Calendar,
        Camera,
        Contacts,
        Location,
        Microphone,
        Phone,
        Photos,
        Reminders,
        Sensors,
        Sms,
        Storage,
        Speech,
        LocationAlways,
        LocationWhenInUse,
        MediaLibrary
    }

    public enum PermissionStatus
    {
        Denied,
        Disabled,
        Granted,
        Restricted,
        Unknown
    }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);

        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
    }
}

namespace Plugin.Permissions
{
    using Plugin.Permissions.Abstractions;

    /// <summary>
    /// The plug-in's Android implementation: answers from a table of statuses, granted by default.
    /// </summary>
    public class PermissionsImplementation : IPermissions
    {
        private static readonly PermissionsImplementation current = new PermissionsImplementation();
        private static readonly Dictionary<Permission, PermissionStatus> statuses = new Dictionary<Permission, PermissionStatus>();

        public static PermissionsImplementation Current
        {
            get
            {
                return current;
            }
        }

        /// <summary>
        /// Sets what the device answers for a permission (used by the Device and the tests).
        /// </summary>
        public static void SetStatus(Permission permission, PermissionStatus status)
        {
            lock (statuses)
            {
                statuses[permission] = status;
            }
        }

        public static PermissionStatus GetStatus(Permission permission)
        {
            lock (statuses)
            {
                PermissionStatus status;
                return statuses.TryGetValue(permission, out status) ? status : PermissionStatus.Granted;
            }
        }

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            return Task.FromResult(GetStatus(permission));
        }

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var result = new Dictionary<Permission, PermissionStatus>();
            foreach (var permission in permissions)
            {
                result[permission] = GetStatus(permission);
            }
            return Task.FromResult(result);
        }

        /// <summary>
        /// The plug-in completes its pending requests here; the stand-in answers at once, so has none.
        /// </summary>
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }
    }
}
