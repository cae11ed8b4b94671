/*
 * Shows the signed-in user's profiles, grouped by member list, and lets the user switch to another
 * profile. initialize wires the views, then loads the groups from the view model's local
 * GetProfileListResponse when offline or through CallAPIAsync when online; both hand the groups to
 * SetTab, which builds tabs and binds rows through SetProfiles. Tapping a row runs SelectedItem,
 * which asks for confirmation and then either sends the switch to the server with
 * SendSwitchRequest or, offline, stores the new profile id locally. Both paths end in
 * ProfileSwitchAlert, whose OK button refreshes language strings and opens HomeActivity. Error
 * text is shown in errormessage and HideErrorMessage clears it four seconds later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Text;
using AndroidX.RecyclerView.Widget;
using SYDALIX.Controller.BaseActivity;
using SYDALIX.Controller.HomeActivity;
using SYDALIX.ReusableListAdapter;
using SYDALIX.UnifiedAudit.AuditListing;
using SYDALIX.UnifiedAudit.SwitchProfile;
using AlteRix;
using Google.Android.Material.Tabs;
using Plugin.Connectivity;

namespace SYDALIX.SwitchProfile
{
    /// <summary>
    /// Portrait-only activity; it registers itself as the TabLayout listener, so tab clicks arrive
    /// in the explicit interface methods below.
    /// </summary>
    [Activity(Label = "SwitchProfile", Theme = "@style/AppTheme.Launcher", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class SwitchProfile : BaseActivity, TabLayout.IOnTabSelectedListener
    {
        ImageView home;
        TextView title;
        TextView errormessage;
        TextView noDataFound;
        SwitchProfileViewModel switchProfileViewModel = new SwitchProfileViewModel();
        AlteRix.Models.SwitchProfile.SwitchProfileResponseModel switchProfileResponseModel;
        UIStyles uIStyles = new UIStyles();
        /// <summary>
        /// Rows bound to the current adapter; SelectedItem indexes it with the clicked position, so
        /// it must always be replaced together with the adapter, as SetProfiles does.
        /// </summary>
        List<ProfilesList> profileList = new List<ProfilesList>();
        /// <summary>
        /// Groups that have at least one profile, in tab order; OnTabSelected reads indexes 0 and 1
        /// from it.
        /// </summary>
        List<MemberList> memberList = new List<MemberList>();
        TabLayout tab;
        ProgressBar progressbar;
        RecyclerView recyclerview;
        UserLoggedInDetails userLoggedIn = new UserLoggedInDetails();
        LanguageStringsViewModel languageStringsViewModel = new LanguageStringsViewModel();
        /// <summary>
        /// Rebuilt by every SetProfiles call rather than updated in place.
        /// </summary>
        ListAdapter<ProfilesList, SwitchProfileViewHolder> switchProfileAdapter;
        RecyclerView.LayoutManager recyclerviewManager;
        /// <summary>
        /// Counts tabs added by SetTab; a count of exactly 2 makes the tab bar visible.
        /// </summary>
        int pos = 0;
        View viewOne, viewTwo;
        CShowProgress cSProgress;
        RelativeLayout mainLayout;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            initialize();
        }
        public void initialize()
        {
            // The layout must be set before the FindViewById calls below, or those lookups return
            // null.
            SetContentView(Resource.Layout.SwitchProfileLayout);
            cSProgress = CShowProgress.getInstance();
            recyclerview = FindViewById<RecyclerView>(Resource.Id.listprofile);
            recyclerviewManager = new LinearLayoutManager(this);
            recyclerview.SetLayoutManager(recyclerviewManager);
            viewOne = FindViewById<View>(Resource.Id.iv_selectedView_Zero);
            viewTwo = FindViewById<View>(Resource.Id.iv_selectedView_One);

            this.home = (ImageView)FindViewById(Resource.Id.home);
            this.home.Click += OnHomeClick;
            this.title = (TextView)FindViewById(Resource.Id.title);
            this.title.Text = DisplayStrings.SwithProfile.SwithProfileTitle.Localised();
            tab = FindViewById<TabLayout>(Resource.Id.tablayout);
            tab.AddOnTabSelectedListener(this);
            progressbar = FindViewById<ProgressBar>(Resource.Id.progress_bar);
            errormessage = (TextView)FindViewById(Resource.Id.error_message);
            noDataFound = (TextView)FindViewById(Resource.Id.noContentTv);
            noDataFound.Text = AlteRix.DisplayStrings.Common.NoData.Localised();
            mainLayout = FindViewById<RelativeLayout>(Resource.Id.switchprofilelayout);

            try
            {
                // Offline path: the groups come from the view model rather than the server,
                // starting from the current profile id stored in SharedAppManager.
                if (!CrossConnectivity.Current.IsConnected)
                {
                    this.cSProgress.showProgress(this);
                    switchProfileViewModel.LastId = SharedAppManager.Instance.GetCurrentProfileId();
                    // The completion callback is empty, so nothing here depends on this check
                    // finishing.
                    switchProfileViewModel.CheckCurrentProfileId(() =>
                         {
                             return;
                         });
                    switchProfileViewModel.GetProfileListResponse((List<MemberList> data) =>
                    {
                        if (data != null)
                        {
                            // Data counts as present only if some group holds at least one
                            // non-null profile; otherwise the no-data text replaces the main
                            // layout without an error message.
                            if (data.Any(x => x.Profiles.Any(y => y != null)))
                            {
                                cSProgress.hideProgress();
                                SetTab(data);
                                mainLayout.Visibility = Android.Views.ViewStates.Visible;
                                noDataFound.Visibility = Android.Views.ViewStates.Gone;
                            }
                            else
                            {
                                cSProgress.hideProgress();
                                mainLayout.Visibility = Android.Views.ViewStates.Gone;
                                noDataFound.Visibility = Android.Views.ViewStates.Visible;
                            }
                        }
                        else
                        {
                            // A null result is treated as a failure: the error message is shown
                            // for four seconds and the main layout is hidden behind the no-data
                            // text.
                            cSProgress.hideProgress();
                            errormessage.Visibility = Android.Views.ViewStates.Visible;
                            // When the response model carries no error message, the key
                            // MobileApp:SwitchProfile:Error is passed to AddLangStringsMessage
                            // instead.
                            errormessage.Text = uIStyles.AddLangStringsMessage(switchProfileResponseModel?.Errors?.FirstOrDefault()?.Message ?? "MobileApp:SwitchProfile:Error");
                            HideErrorMessage();
                            mainLayout.Visibility = Android.Views.ViewStates.Gone;
                            noDataFound.Visibility = Android.Views.ViewStates.Visible;
                        }
                    });
                }
                else
                {
                    // Online path; the returned Task is not awaited, so initialize returns before
                    // the list loads.
                    CallAPIAsync();
                }
            }
            catch (Exception)
            {
                // Any exception while starting the load hides the spinner and shows the no-data
                // text.
                cSProgress?.hideProgress();
                noDataFound.Visibility = Android.Views.ViewStates.Visible;
            }
        }
        public void OnHomeClick(object sender, EventArgs e)
        {
            Intent intent = new Intent(this, typeof(HomeActivity));
            StartActivity(intent);
        }
        /// <summary>
        /// base.OnBackPressed is not called, so back opens HomeActivity instead of finishing this
        /// activity.
        /// </summary>
        public override void OnBackPressed()
        {
            Intent intent = new Intent(this, typeof(HomeActivity));
            StartActivity(intent);
        }
        /// <summary>
        /// The method contains no await; the try covers the call to GetProfileList, while all UI
        /// updates happen in the callback it is given.
        /// </summary>
        public async Task CallAPIAsync()
        {
            try
            {
            cSProgress.showProgress(this);
                switchProfileViewModel.GetProfileList(() =>
                  {
            // An empty responseMemberList is handled as an error: the error text and the no-data
            // text are both shown.
            if (switchProfileViewModel.responseMemberList.Count() > 0)
            {
                cSProgress.hideProgress();
                SetTab(switchProfileViewModel.responseMemberList);
                mainLayout.Visibility = Android.Views.ViewStates.Visible;
                noDataFound.Visibility = Android.Views.ViewStates.Gone;
            }
            else
            {
                cSProgress.hideProgress();
                errormessage.Visibility = Android.Views.ViewStates.Visible;
                errormessage.Text = uIStyles.AddLangStringsMessage(switchProfileResponseModel?.Errors?.FirstOrDefault()?.Message ?? "MobileApp:SwitchProfile:Error");
                HideErrorMessage();
                mainLayout.Visibility = Android.Views.ViewStates.Gone;
                noDataFound.Visibility = Android.Views.ViewStates.Visible;
            }
                  });
            }
            catch(Exception)
            {
                cSProgress.hideProgress();
                errormessage.Visibility = Android.Views.ViewStates.Visible;
                errormessage.Text = uIStyles.AddLangStringsMessage("MobileApp:SwitchProfile:Error");
                HideErrorMessage();
            }              
        }
        /// <summary>
        /// Filters out groups whose profile list is null or empty, adds one tab per remaining group
        /// titled with its Value, and binds each group's profiles in turn, so after the loop the
        /// list shows the last group.
        /// </summary>
        private void SetTab(List<MemberList> responseMemberList)
        {
            memberList = responseMemberList.Where(x => x.Profiles?.Count() > 0).ToList();
            for (int i = 0; i < memberList.Count(); i++)
            {
                var val = memberList.ElementAt(i);
                if (val.Profiles?.Count() > 0)
                {
                    var newtab = tab.NewTab().SetText(val.Value);
                    tab.AddTab(newtab);
                    SetProfiles(val.Profiles);
                    pos++;
                }
            }
            if (pos == 2)
            {
                tab.Visibility = Android.Views.ViewStates.Visible;
                // With two tabs the first group is bound again so the rows match the first tab;
                // e.g. groups A (2 profiles), B (none), C (3) give tabs A and C, pos 2, and A's
                // rows on screen.
                SetProfiles(memberList[0].Profiles);
            }
            else
            {
                // With one tab, or with any count other than 2, the bar is hidden and the last
                // group bound in the loop stays on screen.
                tab.Visibility = Android.Views.ViewStates.Gone;
            }
        }
        /// <summary>
        /// Copies the profiles into profileList and binds a new adapter over it, so later row
        /// positions refer to this list.
        /// </summary>
        private void SetProfiles(IList<ProfilesList> profiles)
        {
            profileList = profiles.ToList();
            switchProfileAdapter = new ListAdapter<ProfilesList, SwitchProfileViewHolder>(
                  (profileList),
                  (item, holder) => holder.SetData(item),
                  Resource.Layout.SwitchProfileItemLayout,
                  SelectedItem);
            recyclerview.SetAdapter(switchProfileAdapter);
        }

        /// <summary>
        /// The Handler binds to the calling thread's looper; the posted action runs 4000 ms later
        /// and hides the text only if it is still visible, so overlapping calls just hide it once.
        /// </summary>
        public void HideErrorMessage()
        {
            var handler = new Handler();
            Action action = () =>
            {
                if (errormessage != null)
                {
                    if (errormessage.Visibility == Android.Views.ViewStates.Visible)
                    {
                        errormessage.Visibility = Android.Views.ViewStates.Gone;
                    }
                }
            };
            handler.PostDelayed(action, 4000);
        }
        #region OnTabSelected and Reselected and UNSelected Event methods
        void TabLayout.IOnTabSelectedListener.OnTabReselected(TabLayout.Tab tab)
        {
        }
        /// <summary>
        /// Tab positions 0 and 1 map to memberList entries at the same index; any other position
        /// leaves the list unchanged.
        /// </summary>
        void TabLayout.IOnTabSelectedListener.OnTabSelected(TabLayout.Tab tab)
        {
            switch (tab.Position)
            {
                case 0:
                    SetProfiles(memberList[0].Profiles);
                    break;
                case 1:
                    SetProfiles(memberList[1].Profiles);
                    break;
            }
        }
        void TabLayout.IOnTabSelectedListener.OnTabUnselected(TabLayout.Tab tab)
        {
        }
        #endregion
        /// <summary>
        /// Sends the switch to the server; success is judged by the view model's
        /// switchResponseModel being non-null, not by the callback argument.
        /// </summary>
        public void SendSwitchRequest(string id)
        {
            try
            {
                cSProgress.showProgress(this);
                switchProfileViewModel.CallSwitchProfile(id, (ProfileResponseModel responeModel) =>
                {
                    if (switchProfileViewModel.switchResponseModel != null)
                    {
                        cSProgress.hideProgress();
                        // The new id is stored in SharedAppManager and in the logged-in user
                        // record before the confirmation alert shows the server's message.
                        SharedAppManager.Instance.SetCurrentProfileId(id);
                        userLoggedIn.UpadateProfileId(SharedAppManager.Instance.UserName, SharedAppManager.Instance.CustomerLicenseId, id);
                        ProfileSwitchAlert(switchProfileViewModel.switchResponseModel.Message);
                    }
                    else
                    {
                        cSProgress.hideProgress();
                        errormessage.Visibility = Android.Views.ViewStates.Visible;
                        errormessage.Text = uIStyles.AddLangStringsMessage("MobileApp:SwitchProfile:Error");
                        HideErrorMessage();
                        return;
                    }
                });
            }
            catch (Exception ex)
            {
                Console.Write(ex);
                cSProgress.hideProgress();
                // The catch also hides the separate progress bar view before showing the error
                // text.
                progressbar.Visibility = Android.Views.ViewStates.Gone;
                errormessage.Visibility = Android.Views.ViewStates.Visible;
                errormessage.Text = uIStyles.AddLangStringsMessage("MobileApp:SwitchProfile:Error");
                HideErrorMessage();
            }
        }
        /// <summary>
        /// The alert cannot be cancelled, so OK is the only way out.
        /// </summary>
        public void ProfileSwitchAlert(String msg)
        {
            UIStyles uistyles = new UIStyles();
            Android.App.AlertDialog.Builder builder = new AlertDialog.Builder(this);
            builder.SetTitle(uistyles.AddLangStringsMessageTimeout(DisplayStrings.SwithProfile.SwithProfileTitle)).SetMessage(uistyles.AddLangStringsMessage(msg)).SetCancelable(false).SetPositiveButton(uistyles.AddLangStringsMessageTimeout("MobileApp:OK"), (senderAlert, args) =>
            {
                // A null result from refreshing language strings shows a generic error, but
                // HomeActivity is opened in either case.
                if (languageStringsViewModel.FetchAndUpdateLanguageStrings() == null)
                {
                    errormessage.Text = DisplayStrings.Common.Error.Localised();
                    errormessage.Visibility = Android.Views.ViewStates.Visible;
                    HideErrorMessage();
                }
                Intent intent = new Intent(this, typeof(HomeActivity));
                StartActivity(intent);
            });

            builder.Create().Show();
        }

        internal void SelectedItem(object sender, ListAdapterClickEventArgs arg2)
        {
            // The clicked position indexes profileList, which holds the rows of the group
            // currently bound.
            ProfilesList newProfile = profileList[arg2.Position];
            // Tapping the profile that is already current does nothing.
            if (SharedAppManager.Instance.GetCurrentProfileId() != newProfile.Id)
            {
                UIStyles uIStyles = new UIStyles();
                AlertDialog.Builder builder = new AlertDialog.Builder(this);
                // Declared before the builder so the No handler can close over it; it is assigned
                // by Create before the dialog can be shown or clicked.
                AlertDialog alert = null;
                // The title is formatted into the localized alert text, and the Yes label is
                // rendered through HtmlCompat so it shows in the font colour given in the tag.
                builder.SetTitle(uIStyles.AddLangStringsMessageTimeout(DisplayStrings.SwithProfile.SwithProfileTitle)).SetMessage(string.Format(DisplayStrings.SwithProfile.AlertTitle.Localised(), newProfile.Title)).SetCancelable(false).SetPositiveButton(HtmlCompat.FromHtml("<font color='#00A3AD'>" + DisplayStrings.Common.Yes.Localised() + "</font>", HtmlCompat.FromHtmlModeLegacy), (senderAlert, args) =>
                {
                    // Online switches go through SendSwitchRequest; offline switches update
                    // SharedAppManager, the view model and the logged-in user record locally, then
                    // show the localized success message.
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        SendSwitchRequest(newProfile.Id);
                    }
                    else
                    {
                        SharedAppManager.Instance.SetCurrentProfileId(newProfile.Id);
                        switchProfileViewModel.UpdateCurrentProfileId(newProfile.Id, () =>
                        {
                            return;
                        });
                        userLoggedIn.UpadateProfileId(SharedAppManager.Instance.UserName, SharedAppManager.Instance.CustomerLicenseId, newProfile.Id);
                        ProfileSwitchAlert(DisplayStrings.SwithProfile.SwithProfileSuccessMessage);
                    }
                    }).SetNegativeButton(DisplayStrings.Common.No.Localised(), (senderAlert, args) =>
                    {
                        alert.Dismiss();
                    });
                alert = builder.Create();
                alert.Show();
            }
        }
    }
}
