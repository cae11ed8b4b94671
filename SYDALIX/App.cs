/*
 * Sets up app-wide services for the Android application: the constructor obtains the Realm manager
 * instance, OnCreate registers the Syncfusion license, records version and build number, and
 * starts Firebase and Fabric Crashlytics, and OnTerminate disposes Realm and closes the SQLite
 * connection.
 */
using System;
using Android.App;
using Android.Runtime;
using Crashlytics;
using AlteRix;
using Fabric;
using Firebase;
using Syncfusion.Licensing;

namespace SYDALIX
{
    [Application(Theme = "@style/AppTheme.Launcher", Label = "@string/app_name")]
    public class App : Application
    {
        public App(IntPtr javaReference, JniHandleOwnership transfer)
           : base(javaReference, transfer)
        {
            // The runtime calls this constructor when it builds the application object, so the
            // shared Realm manager exists before OnCreate and before any activity runs.
            RealmManager.GetInstance();
        }

        public override void OnCreate()
        {
            // The license is registered first, ahead of the base call and the other setup steps.
            SyncfusionLicenseProvider.RegisterLicense(AppSettings.SyncfusionLicens);
            base.OnCreate();
            try
            {
                // Version info is stored before Firebase and Crashlytics start, and an exception
                // in any of these three steps skips the ones after it.
                SetupSharedInstance();
                FirebaseApp.InitializeApp(this);
                global::Fabric.Fabric.With(this, new Kit[] {
                new Crashlytics.Crashlytics() });
            }
            catch (Exception ex)
            {
            }

        }


        /// <summary>
        /// Access to the Version number and Build number
        /// </summary>
        private void SetupSharedInstance()
        {
            try
            {
                var contet = Application.Context;
                // Flags 0 asks only for the basic package info, which is enough for the version
                // name and version code.
                var info = contet.PackageManager.GetPackageInfo(contet.PackageName, 0);
                SharedAppManager.Instance.SetAppVersion(info.VersionName);
                SharedAppManager.Instance.SetBuildNumber(info.VersionCode.ToString());
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// This function called when the App closed completely or forced closed by the user
        /// </summary>
        public override void OnTerminate()
        {
            // Dispose manually for the Realm instance
            try
            {
                // Both stores are released here, Realm first and then the shared SQLite
                // connection.
                RealmManager.GetInstance().Dispose();
                SQLiteHelper.getObject.CloseConnection();
            }
            catch (Exception ex)
            {
            }
            base.OnTerminate();
        }
    }
}
