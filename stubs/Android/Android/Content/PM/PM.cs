// Stand-in for Android (Mono.Android): Android.Content.PM (PackageManager, Permission, ScreenOrientation...).
using System;
using System.Collections.Generic;

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
        User = 2,
        Behind = 3,
        Sensor = 4,
        Nosensor = 5,
        SensorLandscape = 6,
        SensorPortrait = 7,
        ReverseLandscape = 8,
        ReversePortrait = 9,
        FullSensor = 10,
        UserLandscape = 11,
        UserPortrait = 12,
        FullUser = 13,
        Locked = 14
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1,
        Receivers = 2,
        Services = 4,
        Providers = 8,
        Instrumentation = 16,
        Signatures = 64,
        MetaData = 128,
        Permissions = 4096,
        Configurations = 16384
    }

    [Flags]
    public enum ApplicationInfoFlags
    {
        System = 1,
        Debuggable = 2
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }

        public string DataDir { get; set; }

        public ApplicationInfoFlags Flags { get; set; }
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }

        public string VersionName { get; set; }

        public int VersionCode { get; set; }

        public ApplicationInfo ApplicationInfo { get; set; }
    }

    /// <summary>Package facts come from the statics below (the Device fills them from the manifest); permissions from the granted set.</summary>
    public class PackageManager : Java.Lang.Object
    {
        public const string FeatureMicrophone = "android.hardware.microphone";
        public const string FeatureCamera = "android.hardware.camera";
        public const string FeatureCameraAny = "android.hardware.camera.any";
        public const string FeatureFingerprint = "android.hardware.fingerprint";
        public const string FeatureLocation = "android.hardware.location";

        internal static readonly PackageManager Instance = new PackageManager();

        public static string PackageNameValue { get; set; } = "com.sydalix.app";

        public static string VersionName { get; set; } = "1.0";

        public static int VersionCode { get; set; } = 1;

        /// <summary>True: every permission is granted (the default). False: only those in <see cref="GrantedPermissions"/>.</summary>
        public static bool GrantAllPermissions { get; set; } = true;

        public static readonly HashSet<string> GrantedPermissions = new HashSet<string>();

        public static readonly HashSet<string> SystemFeatures = new HashSet<string> { FeatureMicrophone, FeatureCamera, FeatureCameraAny, FeatureFingerprint, FeatureLocation };

        public static Permission PermissionState(string permission)
        {
            lock (GrantedPermissions)
            {
                return GrantAllPermissions || GrantedPermissions.Contains(permission) ? Permission.Granted : Permission.Denied;
            }
        }

        /// <summary>
        /// The package name is ignored and the answer comes from the static settings, which grant
        /// every permission by default. Android checks the grant held by the named package.
        /// </summary>
        public Permission CheckPermission(string permName, string pkgName)
        {
            return PermissionState(permName);
        }

        public bool HasSystemFeature(string name)
        {
            lock (SystemFeatures)
            {
                return SystemFeatures.Contains(name);
            }
        }

        /// <summary>
        /// The flags are ignored and no package lookup is made. Any name, even one not installed,
        /// gets the static version values, where Android throws
        /// PackageManager.NameNotFoundException.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            return new PackageInfo
            {
                PackageName = packageName,
                VersionName = VersionName,
                VersionCode = VersionCode,
                ApplicationInfo = new ApplicationInfo { PackageName = packageName, DataDir = Android.App.Application.DataFolder }
            };
        }

        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            return GetPackageInfo(packageName, (PackageInfoFlags)flags);
        }
    }
}
