/*
 * Shows an audit's associations in two swipeable tabs, general information and details. OnCreate
 * inflates the layout, points Delegate at the activity itself, then Initialize reads the title,
 * audit id and tag from the launching intent and AddTabs builds one fragment per tab from the
 * shared view model. Fragments report edits back through ValueChanged, which stamps the stored
 * audit record's mobile update time and refreshes the action-bar title. The view model is held in
 * a static field, so it is only deserialized from the intent when no earlier instance has already
 * set it.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using SYDALIX.Controller.BaseActivity;
using SYDALIX.Utility;
using SYDALIX.Views.Audit;
using AlteRix;
using Google.Android.Material.Tabs;
using Newtonsoft.Json;

namespace SYDALIX.Controller.Audit
{
    [Activity(Label = "AuditAssociationPageActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class AuditAssociationPageActivity : BaseActivity.BaseActivity, AuditAssociationDelegate
    {
        ViewPager ViewPager;
        TabLayout TabLayout;
        /// <summary>
        /// Static, so it outlives this activity and is shared by every instance; Initialize
        /// overwrites its RecordId on each launch.
        /// </summary>
        public static AuditAssociationsPageViewModel ViewModel;
        public AuditAssociationDelegate Delegate;
        AuditAssociationViewModel detailInfo;
        AuditAssociationViewModel generalInfo;
        string Tag = "";
        string AuditID = "";
        TextView TitleText;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.AuditAssociationPageActivity);
            // Must be assigned before AddTabs, because each fragment is handed this delegate when
            // it is created.
            Delegate = this;
            Initialize();
            AddTabs();
        }

        void Initialize()
        {
            // Loader and Parameters are not declared in this class, so they come from the base
            // activity.
            FindViewById<RelativeLayout>(Resource.Id.AuditAssociationParentLayout).AddView(Loader, Parameters);
            var TitleView = FindViewById(Resource.Id.actionbar);
            TitleView.LayoutParameters = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

            TitleText = TitleView.FindViewById<TextView>(Resource.Id.titleText);

            TitleText.TextAlignment = TextAlignment.ViewStart;

            TitleText.Gravity = GravityFlags.Start;
            TitleView.FindViewById<LinearLayout>(Resource.Id.titleLayout).LayoutParameters = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

            // Lets a long title wrap onto as many lines as it needs instead of being cut off.
            TitleText.SetMaxLines(int.MaxValue);
            ImageButton SettingsButton = TitleView.FindViewById<ImageButton>(Resource.Id.settingsButton);
            View BackButtonView = TitleView.FindViewById<ImageButton>(Resource.Id.backButton);
            ViewPager = FindViewById<ViewPager>(Resource.Id.mapsViewPager);
            TabLayout = FindViewById<TabLayout>(Resource.Id.tabLayout);
            TabLayout.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            TabLayout.SetupWithViewPager(ViewPager);
            TitleText.Text = Intent.GetStringExtra("Title");
            AuditID = Intent.GetStringExtra("AuditID");
            Tag = Intent.GetStringExtra("Tag");
            // The intent's JSON is read only when the static field is empty; a view model left
            // over from an earlier launch is kept.
            if (ViewModel is null)
            {
                ViewModel = JsonConvert.DeserializeObject<AuditAssociationsPageViewModel>(Intent.GetStringExtra("AuditAssociationsPageViewModel"));
            }
            ViewModel.RecordId = AuditID;
            SettingsButton.Visibility = ViewStates.Invisible;
            BackButtonView.Click += BackButton_Click;
            RealmManager.GetObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(AuditID));
            BackButtonView.ContentDescription = "btnBack";
            // A confidential title is replaced by a mask and the view disabled, after the real
            // title was set from the intent.
            if (ViewModel.IsTitleConfidentail())
            {
                TitleText.Text = "*****";
                TitleText.Enabled = false;
            }
        }
        void BackButton_Click(object sender, EventArgs e)
        {
            OnBackButtonPressed();
        }
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
        }



        private void AddTabs()
        {
            var adapter = new ViewPageAdapter(SupportFragmentManager);
            // Index 0 selects the general-information fields and index 1 the detail fields; both
            // tabs share the same details type and version item id.
            generalInfo = new AuditAssociationViewModel(ViewModel.GetAuditDataFieldsList(0), ViewModel.GetDetailsType(), ViewModel.GetVersionItemId());
            detailInfo = new AuditAssociationViewModel(ViewModel.GetAuditDataFieldsList(1), ViewModel.GetDetailsType(), ViewModel.GetVersionItemId());
            adapter.addFragment(AuditAssociationFragment.NewInstance(generalInfo, Delegate, Tag), new Java.Lang.String(DisplayStrings.AuditDetailsSection.GeneralInformation.Localised()));
            adapter.addFragment(AuditAssociationFragment.NewInstance(detailInfo, Delegate, Tag), new Java.Lang.String(DisplayStrings.AuditDetailsSection.Details.Localised()));
            ViewPager.Adapter = adapter;
        }
        void UpdateLocalChangesTime()
        {
            // With no record id there is nothing to look up in the local store, so only the title
            // refresh below runs.
            if (!string.IsNullOrEmpty(ViewModel.RecordId))
            {
                var detailResponse = RealmManager.GetObject<AuditDetailResponse>(SharedAppManager.Instance.GetDatabaseTag(ViewModel.RecordId));
                if (detailResponse != null)
                {
                    try
                    {
                        // Any exception from the store update is swallowed so the title refresh
                        // still happens.
                        RealmManager.Update(() => detailResponse.AuditModel.MobileUpdatedDateTime = System.DateTime.Now.ConvertLocalTimeToUTCD());
                    }
                    catch (Exception)
                    {

                    }
                }
            }


            // Re-reads the title so edits made in a fragment appear in the action bar; this
            // overwrites any earlier mask, so confidentiality is checked again below.
            TitleText.Text = ViewModel.GetAuditTitle();
            ViewModel.SetAuditTitle(TitleText.Text);
            if (ViewModel.IsTitleConfidentail())
            {
                TitleText.Text = "*****";
                TitleText.Enabled = false;
            }
        }

        /// <summary>
        /// Callback from the fragments through the delegate whenever a field value changes.
        /// </summary>
        public void ValueChanged()
        {
            UpdateLocalChangesTime();
        }
    }
}
