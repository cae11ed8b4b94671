/*
 * Shows an information screen with two swipeable tabs, Guidance and Notes, whose text comes from
 * the static ViewModel. The caller must set ViewModel before starting the activity, and OnCreate
 * closes the screen at once if it is null. Initialize wires the header, the pager and the tab
 * strip, then AddTabs builds the pages and assigns the adapter. The header text comes from the
 * "Title" and "TitleQ" intent extras.
 */
#region

using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using SYDALIX.Controller.BaseActivity;
using SYDALIX.Views.Audit;
using AlteRix;
using Google.Android.Material.Tabs;
using System;
using View = Android.Views.View;

#endregion

namespace SYDALIX.Controller.InfoActivity
{
    [Activity(Label = "InfoPageActivity",ScreenOrientation =Android.Content.PM.ScreenOrientation.Portrait )]
    public class InfoPageActivity : BaseActivity.BaseActivity
    {
        private ViewPager ViewPager;
        private TabLayout TabLayout;
        private TextView HeadingQ;

        /// <summary>
        /// Static, so it is shared by every instance and survives after this activity finishes
        /// until something replaces it.
        /// </summary>
        public static InfoPageViewModel ViewModel;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Returning before SetContentView means no layout is inflated and AddTabs never
            // dereferences a null model.
            if (ViewModel == null)
            {
                Finish();
                return;
            }
            SetContentView(Resource.Layout.InfoPageStaticActivity);
            Initialize();
            AddTabs();
        }

        private void Initialize()
        {
            var header = FindViewById(Resource.Id.Header);
            var tvTitle = header.FindViewById<TextView>(Resource.Id.tvInfoPageTitle);
            var toolbar = header.FindViewById<LinearLayout>(Resource.Id.linearLayout4);
            toolbar.LayoutParameters = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.MatchParent,
                RelativeLayout.LayoutParams.WrapContent);

            // Lets a long title wrap onto as many lines as it needs.
            tvTitle.SetMaxLines(int.MaxValue);

            HeadingQ = FindViewById<TextView>(Resource.Id.tvInfoPageHeadingQ);

            ViewPager = FindViewById<ViewPager>(Resource.Id.viewpager);
            TabLayout = FindViewById<TabLayout>(Resource.Id.tab_layout);
            var displayMetrics = Resources.DisplayMetrics;
            // The tab strip gets half the screen width. For example, a 1080 px wide display gives
            // 540 px.
            var width = displayMetrics.WidthPixels / 2;
            TabLayout.LayoutParameters = new LinearLayout.LayoutParams(width, ViewGroup.LayoutParams.WrapContent);
            // Links the tabs to the pager so they take their titles from the adapter that AddTabs
            // assigns.
            TabLayout.SetupWithViewPager(ViewPager);
           

            var backbutton = header.FindViewById<ImageButton>(Resource.Id.imgBtnInfoPageBack);
            var imgBtn = header.FindViewById<ImageButton>(Resource.Id.imgBtnInfopagerInfo);

            tvTitle.Text = Intent.GetStringExtra("Title");

            var titleQ = Intent.GetStringExtra("TitleQ");

            // A null or empty extra hides the second heading, and Gone frees its space.
            if (titleQ != null && titleQ != "")
            {
                HeadingQ.Visibility = ViewStates.Visible;
                HeadingQ.Text = titleQ;
            }
            else
            {
                HeadingQ.Visibility = ViewStates.Gone;
                HeadingQ.Text = "";
            }

            // Invisible hides the info button but keeps its space, so the header layout does not
            // shift.
            imgBtn.Visibility = ViewStates.Invisible;
            backbutton.Click += BackButton_Click;
            backbutton.ContentDescription = "btnBack";
        }

        private void BackButton_Click(object sender, EventArgs e)
        {
            OnBackButtonPressed();
        }

        private void AddTabs()
        {
            var adapter = new ViewPageAdapter(SupportFragmentManager);
            // The order of the addFragment calls sets the tab order: the First description becomes
            // Guidance and the Second becomes Notes.
            var guidance = new PageChildViewModel(ViewModel.GetDescription((int)InfoPageChildEnum.First));
            var notes = new PageChildViewModel(ViewModel.GetDescription((int)InfoPageChildEnum.Second));
            adapter.addFragment(InfoFragment.NewInstance(guidance),
                new Java.Lang.String(DisplayStrings.InfoSection.Guidance.Localised()));
            adapter.addFragment(InfoFragment.NewInstance(notes),
                new Java.Lang.String(DisplayStrings.InfoSection.Notes.Localised()));
            ViewPager.Adapter = adapter;
        }
    }
}
