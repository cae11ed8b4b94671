/*
 * Hosts a location picker screen. OnCreate sets up the header and the buttons, then LoadLocation
 * adds a LocationFragment built from the locations stored in the database. Done serializes the
 * fragment's chosen location to JSON and returns it as the activity result. Back closes the screen
 * without setting a result.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using SYDALIX.Controller.BaseActivity;
using SYDALIX.Incident;
using SYDALIX.ReusableListAdapter;
using AlteRix;
using FFImageLoading;
using Newtonsoft.Json;
using static Android.Widget.TextView;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;

namespace SYDALIX.Controller.LocationsActivity
{
    [Activity(Label = "LocationsActivity", Theme = "@style/AppTheme.Launcher",ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class LocationsActivity : BaseActivity.BaseActivity
    {
        ImageButton back;
        ImageButton done;
        LocationFragment locationFragment;
        TextView HeaderText;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.LocationsAct);
            back = FindViewById<ImageButton>(Resource.Id.back);
            done = FindViewById<ImageButton>(Resource.Id.done);
            HeaderText = FindViewById<TextView>(Resource.Id.title);
            HeaderText.Text = DisplayStrings.Capture.SelectLocation.Localised();
            back.Click += Back_Click;
            done.Click += Done_Click;
            back.ContentDescription = "btnBack";
            LoadLocation();
        }


        private void BackPressed()
        {
            base.OnBackPressed();
            Finish();
        }

        /// <summary>
        /// The caller reads the selection as JSON from the LocationDetail extra. locationFragment
        /// is assigned by LoadLocation during OnCreate, so it exists by the time this button can be
        /// tapped.
        /// </summary>
        void Done_Click(object sender, EventArgs e)
        {
            var intent = new Intent();
            intent.PutExtra("LocationDetail", JsonConvert.SerializeObject(locationFragment.location).ToString());
            SetResult(Result.Ok, intent);
            BackPressed();
        }

        void Back_Click(object sender, EventArgs e)
        {
            BackPressed();
        }

        /// <summary>
        /// Builds the fragment from the locations in the database and adds it to
        /// locationsFrameLayout. The reference is kept in a field so Done_Click can read the chosen
        /// location.
        /// </summary>
        public void LoadLocation()
        {
            locationFragment = LocationFragment.NewInstance(LocationViewModel.GetLocationFromDB());
            SupportFragmentManager.BeginTransaction()
                     .Add(Resource.Id.locationsFrameLayout, locationFragment)
                     .Commit();
        }
    }
}
