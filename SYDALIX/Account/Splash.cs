/*
 * Shows the launch screen, then opens the login screen after a fixed delay. OnCreate sets the
 * layout and background, clears a temporary download folder through SharedAppManager, and loads
 * language strings. It then shows the logo drawable named in the configuration and starts the
 * timer.
 */
using Android.App;
using Android.Content;
using Android.Widget;
using Android.OS;
using Android.Content.PM;
using Android;
using System;
using SYDALIX.Controller.HomeActivity;
using SYDALIX.Configuration;
using AlteRix;
using System.Collections.Generic;

namespace SYDALIX.Account
{
    [Activity(MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait)]
    public class Splash : Activity
    {
        /// <summary>
        /// Built from the static mContext, which the runtime sets before any instance field, so it
        /// receives the application context.
        /// </summary>
        CommonFunctionality common = new CommonFunctionality(mContext);
		public static Context mContext = global::Android.App.Application.Context;
		private RelativeLayout splashLayout;
        private ImageView logoImage;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.splash);

            splashLayout = FindViewById<RelativeLayout>(Resource.Id.rel);
            splashLayout.SetBackgroundResource(Resource.Color.backgroundGradientDark);
            SharedAppManager.Instance.DeleteTempServiceRequestDownloadFolder();

            InsertLangStrings();
            logoImage = FindViewById<ImageView>(Resource.Id.imageView1);
            string logoImageName = ConfigurationManager.Instance.Configuration.SplashScreenBackground;
            // Finds the drawable id by reflection on the generated Resource.Drawable class. The
            // configured name must match a field there; otherwise GetField returns null and
            // GetValue throws.
            int logoImageId = (int)typeof(Resource.Drawable).GetField(logoImageName).GetValue(null);
            logoImage.SetImageResource(logoImageId);

            startLoginActivityTimer();
        }

		public void startLoginActivityTimer()
		{
			Android.OS.Handler secondLoginHandler = new Android.OS.Handler();
			Action secondNextLoginScreen = new Action(() =>
			{
				launchLoginActivity();
			});
			// The handler is bound to the looper of the thread running OnCreate, so
			// launchLoginActivity runs on the UI thread 3000 ms later.
			secondLoginHandler.PostDelayed(secondNextLoginScreen, 3000);
		}

        public void InsertLangStrings()
        {
            SQLiteHelper db = SQLiteHelper.getObject;
            Dictionary<string, string> langStrings = DefaultLanguageStrings.LangStrings;
            // The defaults always go to the in-memory store. The database is seeded only when the
            // LocalizedStrings table exists and the query finds no rows.
            SharedAppManager.Instance.SetLangStrings(langStrings);

            if (db.TableExists<LanguageStrings>("LocalizedStrings"))
            {
                List<LanguageStrings> list = db.QueryDatabase<LanguageStrings>(string.Format(AppSettings.QueryForUserNameNull));
                if (list == null || list.Count == 0)
                {
                    foreach (var strs in DefaultLanguageStrings.LangStrings)
                    {
                        // Rows are stored with a null UserName and CustomerLicenseId, stamped with
                        // the local time of seeding.
                        LanguageStrings lanstring = new LanguageStrings { UserName = null, CustomerLicenseId = null, Key = strs.Key, Text = strs.Value, DateTime = DateTime.Now };
                        db.InsertOrReplace(lanstring);
                    }
                }
            }
        }

        public void OnBackButtonPressed()
        {
            OnBackPressed();
            Finish();
        }


        public void launchLoginActivity()
        {
            try
            {               
                Intent intent = new Intent(this.ApplicationContext, typeof(Login));
                // A failure to start Login is only written to the console and is not rethrown.
                intent.SetFlags(ActivityFlags.NewTask);
                this.StartActivity(intent);
                
            }
            catch (System.Exception ex)
            {
                System.Console.Write(ex);
            }
        }

        public void RedirectingToIncidence()
        {
            try
            {
                var incidenceIntent = new Intent(this, typeof(HomeActivity));
                this.StartActivity(incidenceIntent);
            }
            catch (Exception ex)
            {
                string Error = ex.Message;
            }
        }
    }
}
