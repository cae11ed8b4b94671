/*
 * Shows the user's profile as a list of data fields and lets the user switch it into an edit mode
 * and save. OnCreate builds the views and starts a load. OnProfileload fetches the profile on a
 * background thread and binds DataFieldsMyprof to a read-only adapter. The edit button toggles
 * isEditable: the first tap rebinds the same fields with edit view holders, and the second calls
 * SaveProfile. A successful save shows an alert whose OK reloads language strings and then the
 * profile, and only then is the progress indicator hidden. Failures show errormessage, which
 * HideErrorMessage clears after four seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Widget;
using Android.OS;
using AndroidX.RecyclerView.Widget;
using AlteRix;
using SYDALIX.UnifiedAudit;
using SYDALIX.ReusableListAdapter;
using SYDALIX.UnifiedAudit.MyProfile;
using SYDALIX.Controller.BaseActivity;
using SYDALIX.UnifiedAudit.AuditListing;
using Android.Content;
using SYDALIX.Controller.HomeActivity;
using Plugin.Connectivity;
using Android.App;
using SYDALIX.Configuration;
using Android.Views;
using Android.Views.InputMethods;

namespace SYDALIX.Account
{
    [Activity(Label = "MyProfileScreen", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class MyProfileScreen : BaseActivity
    {
        UIStyles uiStyles = new UIStyles();
        private RecyclerView clidRecyclerView_my_profile;
        private RecyclerView.LayoutManager clidLayoutManager_myprofile;
        private MyProfileViewModel myProfileViewModel;
        /// <summary>
        /// Replaced by each load and save. It is written inside the background task and read after
        /// the await, so it holds the latest server reply.
        /// </summary>
        private ProfileDetailResponse profileDetailResponse = new ProfileDetailResponse();
        private ListAdapter<AuditDatafield, MyProfileViewHolder> MyProfileListApadterobj;
        private RelativeLayout layout_myprof;
        private RelativeLayout mainRL;
        private ProgressBar progressBar;
        ImageView imageViewprof;
        ImageView editbtn_myprof;
        ImageView settingsbackbtn_myprof;
        View viewmyprof1;
        View viewmyprof2;
        TextView myProfileTitle,errormessage,myProfChangePassword;
        Android.App.AlertDialog.Builder builder;
        LanguageStringsViewModel languageStringsViewModel = new LanguageStringsViewModel();
        LoginUserViewModel loginViewModel = new LoginUserViewModel();
        /// <summary>
        /// False in view mode. Each edit-button tap flips it to choose between entering edit mode
        /// and saving.
        /// </summary>
        private bool isEditable;
        private CShowProgress cSProgress;

        /// <summary>
        /// Fields from the last profile load. The view adapter and the edit adapter both bind this
        /// same list, so edit mode shows whatever the last load left here.
        /// </summary>
        public List<AuditDatafield> DataFieldsMyprof;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.my_profile);
            initialize();
        }

        /// <summary>
        /// Looks up every view, wires click handlers and localised text, then starts the first
        /// load. The views must be found before LoadMyProfileAPI, because OnProfileload writes to
        /// them.
        /// </summary>
        private void initialize()
        {
            myProfileViewModel = new MyProfileViewModel();
            cSProgress = new CShowProgress();

            myProfileTitle = FindViewById<TextView>(Resource.Id.myprofile_title);
            myProfChangePassword = FindViewById<TextView>(Resource.Id.myprof_child_textView);
            errormessage = FindViewById<TextView>(Resource.Id.errorMessageMyProfile);
            progressBar = FindViewById<ProgressBar>(Resource.Id.progressBarMyProfile);

            mainRL = FindViewById<RelativeLayout>(Resource.Id.baselinear_layout);
            // Tapping the page background hides the soft keyboard.
            mainRL.Click += onHideKeyBoard;
            clidRecyclerView_my_profile = FindViewById<RecyclerView>(Resource.Id.recycler_view_my_profile);
            clidLayoutManager_myprofile = new LinearLayoutManager(this);
            clidRecyclerView_my_profile.SetLayoutManager(clidLayoutManager_myprofile);

            settingsbackbtn_myprof = FindViewById<ImageView>(Resource.Id.settings_backbtn);
            var resourceId = ConfigurationManager.Instance.Configuration.SettingBackButton;
            // The configured back-button image is a drawable name, resolved by reflection to its
            // Resource.Drawable id. A name with no matching field makes GetField return null, and
            // this line then throws.
            int drawableId = (int)typeof(Resource.Drawable).GetField(resourceId).GetValue(null);
            settingsbackbtn_myprof.SetImageResource(drawableId);
            settingsbackbtn_myprof.Click += MyprofileBackButtonClick;

            editbtn_myprof = FindViewById<ImageView>(Resource.Id.editbutton);
            editbtn_myprof.SetImageResource(Resource.Drawable.EditA);
            editbtn_myprof.Click += MyprofileEditButtonClick;

            imageViewprof = FindViewById<ImageView>(Resource.Id.userid);
            imageViewprof.SetImageResource(Resource.Drawable.IconUser48x);
            viewmyprof1 = FindViewById(Resource.Id.myprofview);
            viewmyprof2 = FindViewById(Resource.Id.myprofview2);
            layout_myprof = FindViewById<RelativeLayout>(Resource.Id.myprof_linearlayout);
            layout_myprof.Click += ChangePassword_Click;
            AddDefaultString();
            LoadMyProfileAPI();

        }
        /// <summary>
        /// Hides the soft keyboard for the focused view. When nothing has focus, CurrentFocus is
        /// null, and the resulting exception is caught and written to the console.
        /// </summary>
        public void onHideKeyBoard(object sender, EventArgs e)
        {
            try
            {
                InputMethodManager imm = (InputMethodManager)GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.NotAlways);
            }
            catch (System.Exception ex)
            {
                System.Console.Write(ex);
            }
        }
        private void AddDefaultString()
        {
            myProfileTitle.Text = DisplayStrings.MyProfile.Profile.Localised();
            myProfChangePassword.Text = DisplayStrings.More.changePassword.Localised();

        }
        /// <summary>
        /// Shows the progress indicator and starts OnProfileload. OnProfileload is async void, so
        /// this returns before the data arrives, and OnProfileload hides the indicator itself.
        /// </summary>
        private void LoadMyProfileAPI()
        {
            try
            {
                cSProgress.showProgress(this);
                OnProfileload();
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Opens HomeActivity as a new activity; this activity is not finished here.
        /// </summary>
        private void MyprofileBackButtonClick(object sender, EventArgs e)
        {
            Intent intent = new Intent(this, typeof(HomeActivity));
            StartActivity(intent);
        }
        /// <summary>
        /// On the first tap it hides the header views, shows the save icon and rebinds
        /// DataFieldsMyprof with holders that receive SetMyProfileDetailEdit and the shared view
        /// model. On the second tap it restores the edit icon and saves.
        /// </summary>
        private void MyprofileEditButtonClick(object sender, EventArgs e)
        {

            if (isEditable == false)
            {
                isEditable = true;
                layout_myprof.Visibility = ViewStates.Invisible;
                imageViewprof.Visibility = ViewStates.Invisible;
                viewmyprof1.Visibility = ViewStates.Invisible;
                viewmyprof2.Visibility = ViewStates.Invisible;
                editbtn_myprof.SetImageResource(Resource.Drawable.SaveA);

                MyProfileListApadterobj = new ListAdapter<AuditDatafield, MyProfileViewHolder>(DataFieldsMyprof,
                 (myprof_result, holder) =>
                 {
                     holder.SetContext(this);
                     holder.SetMyProfileDetailEdit(myprof_result, myProfileViewModel);
                 }, Resource.Layout.my_profile_child, SelectedItem, false);

                clidRecyclerView_my_profile.SetAdapter(MyProfileListApadterobj);
            }
            else
            {
                isEditable = false;
                editbtn_myprof.SetImageResource(Resource.Drawable.EditA);
                // Not awaited, and isEditable is already false, so another tap during the save
                // enters edit mode again.
                SaveProfile();
            }

        }

        /// <summary>
        /// base.OnBackPressed is not called, so back opens HomeActivity instead of closing this
        /// screen.
        /// </summary>
        public override void OnBackPressed()
        {
            Intent intent = new Intent(this, typeof(HomeActivity));
            StartActivity(intent);
        }


        /// <summary>
        /// EditMyProfileApi takes no arguments, so it works from myProfileViewModel's own state,
        /// which the edit-mode holders were given. On "OK" the progress indicator stays up until
        /// GetLanguageStrings or OnProfileload hides it.
        /// </summary>
        private async Task SaveProfile()
        {
            try
            {
                cSProgress.showProgress(this);
                if (CrossConnectivity.Current.IsConnected == true)
                {

                    // The API call runs off the UI thread. The await resumes on the UI thread's
                    // context, so the views below can be updated.
                    await Task.Factory.StartNew(() =>
                    {
                        profileDetailResponse = myProfileViewModel.EditMyProfileApi();
                    });


                    // Called as an instance Equals, so a null ResultType throws and lands in the
                    // catch below.
                    if (profileDetailResponse.ResultType.Equals("OK"))
                    {
                        SuccessAlert(profileDetailResponse.Message);
                    }
                    else
                    {

                        {
                            cSProgress.hideProgress();
                            // This path sets no text, so errormessage shows whatever text it last
                            // had.
                            errormessage.Visibility = ViewStates.Visible;
                            HideErrorMessage();

                        }
                    }
                }
                else
                {
                    cSProgress.hideProgress();
                    errormessage.Text = DisplayStrings.Common.Offline.Localised();
                    errormessage.Visibility = ViewStates.Visible;
                    HideErrorMessage();
                }


            }
            catch (Exception ex)
            {
                cSProgress.hideProgress();
                System.Console.Write(ex);
                errormessage.Visibility = ViewStates.Visible;
                HideErrorMessage();
            }
        }

        /// <summary>
        /// Success dialog whose OK button reloads language strings and then the profile.
        /// </summary>
        public void SuccessAlert(string message)
        {
            builder = new Android.App.AlertDialog.Builder(this);
            builder.SetTitle(DisplayStrings.Common.Success.Localised());
            builder.SetMessage(message);
            builder.SetPositiveButton(DisplayStrings.Common.Ok.Localised(), async delegate (object senderAlert, DialogClickEventArgs args)
            {
                await GetLanguageStrings();

            });

            builder.Create().Show();
        }

        /// <summary>
        /// Fetches profile language strings, passing a callback that stores a user name and
        /// customer licence id through loginViewModel. On success it reloads the profile; otherwise
        /// it hides progress and shows a fixed error text.
        /// </summary>
        private async Task GetLanguageStrings()
        {
            Action<string, string> updateDatabase = delegate (string UserName, string CustomerLicenseId)
            {
                loginViewModel.InsertIntoTable(UserName, CustomerLicenseId);
            };

            bool isLanguageLoaded = await languageStringsViewModel.GetProfileLanguageStrings(updateDatabase);

            if (isLanguageLoaded)
            {
                OnProfileload();
            }
            else
            {
                cSProgress.hideProgress();
                errormessage.Text = "Language Error";
                errormessage.Visibility = ViewStates.Visible;
                HideErrorMessage();
            }
        }

        /// <summary>
        /// Schedules errormessage to be hidden after 4000 ms on the calling thread's looper; the
        /// check skips it if it is already hidden. Each call posts its own delayed action, so
        /// repeated errors each schedule one.
        /// </summary>
        public void HideErrorMessage()
        {
            var handler = new Handler();
            Action myAction = () =>
            {
                if (errormessage != null && errormessage.Visibility == Android.Views.ViewStates.Visible)
                {
                    errormessage.Visibility = Android.Views.ViewStates.Gone;
                }
            };

            handler.PostDelayed(myAction, 4000);
        }
        private void ChangePassword_Click(object sender, EventArgs e)
        {
            Intent intent = new Intent(this, typeof(ChangePassword));
            StartActivity(intent);
        }

        /// <summary>
        /// Because it is async void, callers cannot await it or see its exceptions, and any
        /// exception only hides the progress indicator.
        /// </summary>
        private async void OnProfileload()
        {

            try
            {

                if (CrossConnectivity.Current.IsConnected == true)
                {

                    await Task.Factory.StartNew(() =>
                    {
                        profileDetailResponse = myProfileViewModel.MyProfileApi();

                    });

                    // Copies the response fields into DataFieldsMyprof, which edit mode later
                    // rebinds.
                    DataFieldsMyprof = profileDetailResponse.ProfileModel.DataFields.ToList();
                    MyProfileListApadterobj = new ListAdapter<AuditDatafield, MyProfileViewHolder>(DataFieldsMyprof,
                      (myprof_r, holder) =>
                      {
                          holder.SetContext(this);
                          holder.SetMyProfileDetails(myprof_r, myProfileViewModel);
                      }, Resource.Layout.my_profile_child, SelectedItem, false);
                    clidRecyclerView_my_profile.SetAdapter(MyProfileListApadterobj);
                    // Restores the header views that edit mode made invisible.
                    layout_myprof.Visibility = ViewStates.Visible;
                    imageViewprof.Visibility = ViewStates.Visible;
                    viewmyprof1.Visibility = ViewStates.Visible;
                    viewmyprof2.Visibility = ViewStates.Visible;
                    mainRL.Visibility = ViewStates.Visible;
                    cSProgress.hideProgress();
                    // Sets the title and change-password text again after each load, including the
                    // reload that follows GetLanguageStrings.
                    AddDefaultString();
                }
                else
                {
                    cSProgress.hideProgress();
                    errormessage.Text = DisplayStrings.Common.Offline.Localised();
                    errormessage.Visibility = ViewStates.Visible;
                    HideErrorMessage();
                }


            }
            catch (Exception ex)
            {
                cSProgress.hideProgress();
            }
        }
        /// <summary>
        /// Row click handler passed to both adapters; its body is empty.
        /// </summary>
        internal void SelectedItem(object sender, ListAdapterClickEventArgs arg2)
        {
        }
    }
}
