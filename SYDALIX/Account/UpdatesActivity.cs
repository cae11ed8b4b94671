/*
 * Shows updates one per page in a pager and tells the server when each one is opened, closed or
 * acknowledged. Only updates with a thumbnail or image text are kept, and the launch position
 * indexes that filtered list. Open and close calls go through a HomeUpdatesViewModel, rebuilt
 * around the current update when the page changes by button, and every server call is skipped when
 * offline. An item chosen in the pager adapter is acknowledged through SaveUpdateReadToServer. If
 * its CTA value is a web link, that link is then opened with an ActionView intent; otherwise the
 * server's messages are shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using SYDALIX.Controller.BaseActivity;
using SYDALIX.Views.Home;
using AlteRix;
using Plugin.Connectivity;
using LinearLayout = Android.Widget.LinearLayout;
using Android.Content;
using SYDALIX.ReusableListAdapter;

namespace SYDALIX.Account
{
    [Activity(Label = "UpdatesActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    class UpdatesActivity : BaseActivity, ViewPager.IOnPageChangeListener
    {

        private List<AlteRix.UpdatesModel> updatesModelsList;

        private ImageButton HomeButton;
        private LinearLayout Previous,Next;
        private TextView PreviousTextView, NextTextView;
        private ViewPager viewPager;
        private HomeUpdatesResponse homeUpdatesResponse;
        private UpdatesModel updatesModel;
        /// <summary>
        /// Index received at launch. It is not updated on later page changes, and SetPage, called
        /// once from OnCreate, uses it.
        /// </summary>
        private int position;
        private HomeUpdatesViewModel viewModel;
        public HomeUpdatesViewModel ViewModel 
        { 
            get 
            { 
                return viewModel;
            }
            set 
            { 
                viewModel = value;
            }
        }
        private HomeViewModel HomeViewModel = new HomeViewModel();
        private UpdatesPagerAdapter updatesPagerAdapter;
        private TextView Heading;

        /// <summary>
        /// pos must be a valid index into the filtered update list built in GetIntentData and
        /// OnCreate.
        /// </summary>
        public static Intent getIntent(Context context, int pos)
        {

            var intent = new Intent(context, typeof(UpdatesActivity));
            intent.PutExtra("position", pos);
            return intent;
        }

        private void GetIntentData()
        {
            position = Intent.GetIntExtra("position", 0);
            homeUpdatesResponse = HomeViewModel.GetHomeUpdatesResponse();
            // OnCreate applies the same thumbnail-or-image-text filter in the same order, so
            // position means the same item in both lists. An index past the end throws.
            updatesModel = homeUpdatesResponse.Updates.Where(u => u.Thumbnail != null || u.ImageText != null).ToList()[position];
            viewModel = new HomeUpdatesViewModel(updatesModel);
            OpenUpdate();
        }
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.updates_layout);
            GetIntentData();

            Heading = FindViewById<TextView>(Resource.Id.featureHeading);
            Heading.Text = DisplayStrings.Home.HomeUpdatesTitle.Localised();

            HomeButton = FindViewById<ImageButton>(Resource.Id.buttonNavigateBack);
            HomeButton.Click += HomeButton_Click;
            HomeButton.ContentDescription = "btnBack";


            Previous = FindViewById<LinearLayout>(Resource.Id.previous_text);
            Previous.Click += Previous_Click;

            Next = FindViewById<LinearLayout>(Resource.Id.next_text);
            Next.Click += Next_Click;

            PreviousTextView = Previous.FindViewById<TextView>(Resource.Id.previous);
            NextTextView = Next.FindViewById<TextView>(Resource.Id.next);

            PreviousTextView.SetText(DisplayStrings.HomeUpdates.Prev.Localised(), TextView.BufferType.Normal);
            NextTextView.SetText(DisplayStrings.HomeUpdates.Next.Localised(), TextView.BufferType.Normal);

            viewPager = FindViewById<ViewPager>(Resource.Id.view_pager);

            updatesModelsList = new List<UpdatesModel>();
            homeUpdatesResponse?.Updates.ToList().ForEach(updatesModel =>
            {
                if (updatesModel.Thumbnail != null || updatesModel.ImageText != null)
                {
                    updatesModelsList.Add(updatesModel);
                }
            });
            // ItemSelected is given to the adapter as the callback that acknowledges an item.
            updatesPagerAdapter = new UpdatesPagerAdapter(this, (position), updatesModelsList, ItemSelected);
            viewPager.Adapter = updatesPagerAdapter;
            viewPager.CurrentItem = position;

            // Converts 10 dp to pixels for the gap between pages; at a density of 2.0 this gives a
            // 20-pixel margin.
            int offscreenViewsNumber = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, 10, Resources.DisplayMetrics);
            viewPager.PageMargin = offscreenViewsNumber;
            viewPager.AddOnPageChangeListener(this);

            SetPage();

        }

        private bool IsReadMore(UpdatesModel updatesModel)
        {
            var url = updatesModel.CTAButton;
            if (!string.IsNullOrEmpty(url) && (url.StartsWith("https://") || url.StartsWith("http://")) == true)
            {
                return true;
            }
            else
            {
                return false;
            }
            
        }

        /// <summary>
        /// Points the view model at the tapped update first, so CallAcknowledgeAPI and IsReadMore
        /// work on that item.
        /// </summary>
        public void ItemSelected(UpdatesModel updatesModel)
        {
            this.updatesModel= updatesModel;
            viewModel = new HomeUpdatesViewModel(this.updatesModel);

            CallAcknowledgeAPI();
        }

        private void CallAcknowledgeAPI() 
        {
            // When offline, an error dialog is shown and no loading indicator appears.
            if (!CrossConnectivity.Current.IsConnected)
            {
                CommonFunctionality.alertDialogWithOkButtonShow(this, DisplayStrings.Common.Error.Localised(), DisplayStrings.Common.NoInternetConnection.Localised(), null);                
                return;
            }
            RunOnUiThread(() =>
            {
                ShowLoading();
            });


            // Every branch of the callback hides the indicator through RunOnUiThread. A null
            // errorList is treated as a failed call and shows a general error.
            viewModel.SaveUpdateReadToServer((Message, errorList) =>
            {
                if (errorList != null)
                {
                    // For a web CTA link, the link opens no matter how many errors came back; only
                    // a null errorList prevents it.
                    if (!IsReadMore())
                    {
                        if (errorList.Count <= 0)
                        {
                            RunOnUiThread(() =>
                            {
                                HideLoading();
                            });
                            // With no errors and an empty message, nothing is shown once the
                            // indicator hides.
                            if (!string.IsNullOrEmpty(Message))
                            {
                                CommonFunctionality.alertDialogWithOkButtonShow(this, DisplayStrings.Common.Success.Localised(), Message, null);
                                return;
                            }
                        }
                        else
                        {
                            var message = "";
                            // Numbers each error on its own line: errors A and B become "1. A", a
                            // newline, then "2. B", with no trailing newline.
                            for (int i = 0; i < errorList.Count; i++)
                            {
                                message += (i + 1).ToString() + ". " + errorList[i].Message;
                                if (i < errorList.Count - 1)
                                {
                                    message += "\n";
                                }
                            }
                            RunOnUiThread(() =>
                        {
                            HideLoading();
                        });
                            CommonFunctionality.alertDialogWithOkButtonShow(this, DisplayStrings.Common.Error.Localised(), message, null);
                            return;
                        }
                    }
                    else 
                    {
                        RunOnUiThread(() =>
                        {
                            HideLoading();
                        });
                        // GetUpdateUrl calls StartsWith on the CTA value, so the value must be
                        // non-null. IsReadMore returning true already guarantees that.
                        Android.Net.Uri uri = Android.Net.Uri.Parse(GetUpdateUrl(ViewModel?.Model?.CTAButton));
                        Intent intent = new Intent(Intent.ActionView, uri);
                        StartActivity(intent);
                        return;
                    }

                }
                else
                {
                    RunOnUiThread(() =>
                    {
                        HideLoading();
                    });
                    CommonFunctionality.alertDialogWithOkButtonShow(this, DisplayStrings.Common.Error.Localised(), DisplayStrings.Common.GeneralError.Localised(), null);
                    return;
                }


            });
        }

        private bool IsReadMore()
        {

            var url = ViewModel?.Model.CTAButton;
            if (!string.IsNullOrEmpty(url) && (url.StartsWith("https://") || url.StartsWith("http://")) == true)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Removes one leading occurrence of what: for s = abc and what = ab it returns c;
        /// otherwise s is returned unchanged.
        /// </summary>
        public string CutStart(string s, string what)
        {
            if (s.StartsWith(what))
            {
                return s.Substring(what.Length);
            }
            else
            {
                return s;
            }
        }

        public string GetDynamicUrl(string s)
        {
            // Strips a leading {Evmeria}/ first and then a leading {EWA}/. So {Evmeria}/{EWA}/x
            // becomes x, while {EWA}/{Evmeria}/x becomes {Evmeria}/x.
            var str = CutStart(s, "{Evmeria}/");
            str = CutStart(str, "{EWA}/");
            return str;
        }

        /// <summary>
        /// Absolute http or https links are returned unchanged. Anything else has its placeholder
        /// prefixes stripped and the result of GetMSABaseURL prepended, so {EWA}/news becomes that
        /// base followed by news.
        /// </summary>
        public string GetUpdateUrl(string url)
        {
            if (url.StartsWith("https://") || url.StartsWith("http://"))
            {
                return url;
            }
            else
            {
                return SharedAppManager.Instance.GetMSABaseURL() + GetDynamicUrl(url);
            }
           
        }

        public void OnPageScrollStateChanged(int state)
        {
        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
        }

        /// <summary>
        /// Sets the button state for the starting page. With one update, position 0 is also the
        /// last index, so both buttons end up disabled at half opacity.
        /// </summary>
        private void SetPage()
        {
            if (position == updatesModelsList.Count - 1)
            {
                Next.Enabled = false;
                Next.Alpha = 0.5f;
            }
            else
            {
                Previous.Enabled = true;
                Next.Enabled = true;
                Next.Alpha = 1.0f;
                Previous.Alpha = 1.0f;
            }           
            // Runs after the first branch so that, at index 0, it overrides the Previous enabling
            // done there.
            if (position == 0)
            {
                Previous.Enabled = false;
                Previous.Alpha = 0.5f;
            }
        }

        /// <summary>
        /// Works from the pager's selected index, not the position field. A single-item list is
        /// checked inside the index-0 branch, because index 0 is then also the last page.
        /// </summary>
        public void OnPageSelected(int position)
        {
            if (position == 0)
            {
                Previous.Enabled = false;
                Previous.Alpha = 0.5f;

                Next.Enabled = true;
                Next.Alpha = 1.0f;               
                if (updatesModelsList.Count == 1) 
                {
                    Next.Enabled = false;
                    Next.Alpha = 0.5f;
                }
                
            }
            else if (position == updatesModelsList.Count - 1)
            {
                Next.Enabled = false;
                Next.Alpha = 0.5f;
                
                Previous.Enabled = true;
                Previous.Alpha = 1.0f;
                
                

            }
            else
            {
                Previous.Enabled = true;
                Previous.Alpha = 1.0f;

                Next.Enabled = true;
                Next.Alpha = 1.0f;
                
            }           

        }

        /// <summary>
        /// Online, the back button goes through OnBackButtonPressed. Offline, it goes through
        /// OnBackPressed, which then takes the base path without closing the update.
        /// </summary>
        void HomeButton_Click(object sender, EventArgs e)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                OnBackButtonPressed();
            }
            else
            {
                OnBackPressed();
            }
        }

        /// <summary>
        /// Reports the update on the current page as closed, moves back one page, then reports the
        /// new page's update as opened. Previous is disabled on the first page, so the index cannot
        /// drop below 0 from here.
        /// </summary>
        void Previous_Click(object sender, EventArgs e)
        {
            ClosePreviousUdpate(viewPager.CurrentItem);
            viewPager.CurrentItem = viewPager.CurrentItem - 1;
            OpenCurrentUdpate(viewPager.CurrentItem);
        }

        void Next_Click(object sender, EventArgs e)
        {
            // Same sequence as Previous_Click, one page forward; Next is disabled on the last
            // page.
            ClosePreviousUdpate(viewPager.CurrentItem);
            viewPager.CurrentItem = viewPager.CurrentItem + 1;
            OpenCurrentUdpate(viewPager.CurrentItem);
        }

        private void OpenCurrentUdpate(int currentItem)
        {
            // Rebuilding the view model here means later acknowledgements and the close sent on
            // back press refer to this page's update.
            updatesModel = updatesModelsList[currentItem];
            viewModel = new HomeUpdatesViewModel(this.updatesModel);
            OpenUpdate();
        }

        private void ClosePreviousUdpate(int currentItem)
        {
            updatesModel = updatesModelsList[currentItem];
            viewModel = new HomeUpdatesViewModel(this.updatesModel);
            CloseUpdate();
        }

        internal void SelectedItem(int position, ListAdapterClickEventArgs args)
        {
            SelectedCarousal(args);
        }

        private void SelectedCarousal(ListAdapterClickEventArgs args)
        {
            // For any position other than 1, a new UpdatesActivity starts without a position
            // extra, so GetIntentData falls back to index 0.
            if (args.Position != 1)
            {
                Intent intent = new Intent(this, typeof(UpdatesActivity));
                StartActivity(intent);
            }
        }

        public override void OnBackPressed()
        {
            // Online, the current update is reported closed and Result.Ok is returned to the
            // caller before finishing. Offline, the default back handling runs with no close call
            // and no result.
            if (CrossConnectivity.Current.IsConnected)
            {
                CloseUpdate();
                Intent returnIntent = new Intent();
                SetResult(Result.Ok, returnIntent);
                this.Finish();
            }
            else
            {
                base.OnBackPressed();
            }
           
        }


        /// <summary>
        /// OpenUpdate and CloseUpdate both send nothing while offline, so an update viewed offline
        /// is never reported as opened or closed.
        /// </summary>
        public void OpenUpdate() 
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                viewModel.OpenUpdateToServer();
            }           
        }

        public void CloseUpdate()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                viewModel.CloseUpdateToServer();
            }
        }

    }

    
}
