/*
 * Runs the home screen: it finds and styles the views, starts the session timer from app
 * configuration, asks the view model for the home menu and binds it to a recycler view adapter,
 * and stores a fresh Firebase push token for the user. The adapter reports taps as a section
 * position plus a row, and the activity turns these into intents for other screens or into a
 * sorting bottom sheet. Once the menu and the audit and task counts have loaded, it may ask once
 * about fingerprint login and push notifications, saving the answers in user defaults. Results
 * returned from the updates and settings screens refresh the updates and counts, and a small list
 * adapter draws the overflow popup.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Extensions;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Hardware.Fingerprint;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using SYDALIX.Account;
using SYDALIX.Controller.ActionFindings;
using SYDALIX.Controller.BaseActivity;
using SYDALIX.Controller.DownloadActivity;
using SYDALIX.Controller.Incident;
using SYDALIX.Controller.TaskList;
using SYDALIX.ReusableListAdapter;
using SYDALIX.Utility;
using Firebase;
using Firebase.Iid;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using SYDALIX.UnifiedAudit.AuditListing;
using SYDALIX.UnifiedAudit;
using SYDALIX.Configuration;
using AlteRix;
using AlteRix.Models.Home;
using static AlteRix.RealmManager;
using Android.Graphics;
using SYDALIX.Views.Home;
using Android.Locations;

namespace SYDALIX.Controller.HomeActivity
{
    /// <summary>
    /// Every menu callback below reads the shared viewModel and homeAdapter fields, so they must be
    /// set by LoadMenu and CallHomeAPI before any tap or activity result arrives.
    /// </summary>
    [Activity(Label = "HomeActivity", ScreenOrientation = ScreenOrientation.Portrait, Theme = "@style/AppTheme.Launcher")]
    public class HomeActivity : BaseActivity.BaseActivity
    {
        /// <summary>
        /// Singleton that supplies the user name and customer license id for keys and records, and
        /// receives the session length.
        /// </summary>
        private SharedAppManager sharedObject = SharedAppManager.Instance;
        private ImageButton search, OptionsMenu;
        private RecyclerView homeRecyclerView;
        private RecyclerView.LayoutManager homeLayoutManager;
        private HomeViewModel viewModel;
        RelativeLayout locationLayout;
        ImageView backgroundimg;
        private View viewOne, viewTwo;
        private TextView companyname;
        private List<MenuItem> itemList;
        private AndroidX.AppCompat.Widget.ListPopupWindow popupWindow;
        UIStyles uIStyles = new UIStyles();
        /// <summary>
        /// Bottom sheet kept in a field so a second tap can dismiss the sheet already showing
        /// before a new one replaces it.
        /// </summary>
        BottomSheetFragment<FilterOption, ListAdapterViewHolder> DialogFragment;
        /// <summary>
        /// Filter model behind the current bottom sheet; SelectedOption reads it after a row is
        /// chosen, so it must belong to the same sheet as DialogFragment.
        /// </summary>
        FilterTabViewModel tabViewModel;
        /// <summary>
        /// Static fields are initialised before instance fields, so mContext already holds the
        /// application context when this helper is built.
        /// </summary>
        CommonFunctionality common = new CommonFunctionality(mContext);
        SQLiteHelper sQLiteHelper;
        /// <summary>
        /// Element key that SelectedMedia compares against to choose the downloads screen over
        /// incident capture.
        /// </summary>
        private const string Downloads = "Mobile:Downloads";
        /// <summary>
        /// Application context, not this activity, so it stays valid after the activity is
        /// destroyed.
        /// </summary>
        public static Android.Content.Context mContext = global::Android.App.Application.Context;
        AndroidX.AppCompat.Widget.PopupMenu popupmenu;
        IList<HomePageMenuModel> Elements;
        HomeViewAdapter homeAdapter;
        /// <summary>
        /// The order matters: the layout must be set before Initialize looks up views, and
        /// Initialize must run before LoadMenu because CallHomeAPI attaches its adapter to
        /// homeRecyclerView.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.HomeActivity);
            Initialize();
            GetAppConfigAsync();
            LoadMenu();
            UpdateFireBaseId();
            this.GetAppConfigAsync();
            CrossConnectivity.Current.ConnectivityChanged += Current_ConnectivityChanged;
        }

        /// <summary>
        /// When the connection comes back, the adapter item at position 1 (the section SelectedItem
        /// treats as the carousel) is rebound, provided the menu has already produced an adapter; a
        /// lost connection changes nothing.
        /// </summary>
        private void Current_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            if (e.IsConnected)
            {
                if (homeAdapter != null)
                {
                   homeAdapter.NotifyItemChanged(1);
                }
            }
        }

        /// <summary>
        /// Offline it starts the session from the sessionExpireTime the view model already holds,
        /// without fetching. Online it fetches the settings first and starts the session only when
        /// the time is above zero. Any exception is swallowed, so a failed fetch leaves the session
        /// timer unchanged, and because the method is async void the caller cannot await it.
        /// </summary>
        public async void GetAppConfigAsync()
        {
            try
            {
                if (!CrossConnectivity.Current.IsConnected)
                {
                    sharedObject.SetSessionTime(Convert.ToInt32(this.viewModel.sessionExpireTime));
                    this.StartSession();
                    return;
                }
                await viewModel.GetConfigSettingsAsync();
                if (viewModel.sessionExpireTime > 0)
                {
                    sharedObject.SetSessionTime(Convert.ToInt32(this.viewModel.sessionExpireTime));
                    this.StartSession();
                }
            }
            catch (Exception e)
            {

            }

        }

        /// <summary>
        /// Checks only for fingerprint hardware, not for enrolled fingerprints, so a device with a
        /// sensor but no enrolled finger still returns true.
        /// </summary>
        public bool devicehasFringerprint()
        {
            FingerprintManagerCompat fingerphrint = FingerprintManagerCompat.From(this);
            if (!fingerphrint.IsHardwareDetected)
                return false; //avoid asking to enable if not able
            return true;
        }

        /// <summary>
        /// Shows two independent prompts, so both can appear on one load. The fingerprint prompt
        /// needs hardware, no "tgpref" flag, the static first-time flag unset, and no stored
        /// refusal under the per-user key. Accepting sets both flags and saves a TouchId row.
        /// Refusing stores only the per-user key, so that user is not asked again.
        /// </summary>
        void EnableNotification()
        {
            if (devicehasFringerprint() &&
                !common.GetBoolfromUserDefaults("tgpref") &&
                !AlteRix.Constants.IsFirstTimeDialogFaceId &&
                !common.GetBoolfromUserDefaults(GetTouchIDUserDefaultsKey()))
            {
                string titleToDisplay = "", messageToDisplay = "";

                titleToDisplay = "";
                messageToDisplay = AlteRix.DisplayStrings.Biometry.ShouldEnableTouchID.Localised();

                CommonFunctionality.alertDialogShowWithYesNo(this, titleToDisplay, messageToDisplay, AlteRix.DisplayStrings.Common.Ok.Localised(), AlteRix.DisplayStrings.Common.Cancel.Localised(), delegate (bool res)
                   {
                       if (res)
                       {
                           try
                           {
                               common.AddBooltoUserDefaults1("tgpref", true);
                               AlteRix.Constants.IsFirstTimeDialogFaceId = true;
                               sQLiteHelper = SQLiteHelper.getObject;
                               // Records that touch login was enabled for this user and license,
                               // stamped with local device time.
                               TouchId touchId = new AlteRix.TouchId
                               {
                                   UserName = sharedObject.UserName,
                                   CustomerLicenseId = sharedObject.CustomerLicenseId,
                                   IsTouchEnabled = true,
                                   EnableDateTime = System.DateTime.Now
                               };
                               touchId.InsertIntoDatabase();
                           }
                           catch (Exception)
                           {
                           }
                       }
                       else
                       {
                           common.AddBooltoUserDefaults1(GetTouchIDUserDefaultsKey(), true);
                       }
                   });
            }
           
            // The notification prompt needs the "notification" flag unset, the static first-time
            // flag unset, and (just below) no stored per-user refusal.
            if (!common.GetBoolfromUserDefaults("notification") &&
                !AlteRix.Constants.IsFirstTimeDialogNotification)
            {
                string titleToDisplay = "", messageToDisplay1 = "", messageToDisplay2 = "";
                // Despite their names, titleToDisplay holds the Allow label and messageToDisplay1
                // the Don't Allow label; they become the yes and no button texts of the dialog
                // below.
                titleToDisplay = AlteRix.DisplayStrings.Common.Allow.Localised();
                messageToDisplay1 = AlteRix.DisplayStrings.Common.DontAllow.Localised();
                messageToDisplay2 = AlteRix.DisplayStrings.Settings.NORLANIAConnectNotification.Localised();
                
                if (!common.GetBoolfromUserDefaults(GetNotificationUserDefaultsKey()))
                {
                    CommonFunctionality.alertDialogShowWithYesNo(this, messageToDisplay2, AlteRix.DisplayStrings.NotificationConfirmation.NotificationConfirm.Localised(), titleToDisplay, messageToDisplay1, delegate (bool res)
                    {
                        if (res)
                        {
                            if (IsNotificationServiceAvailable())
                            {
                                // If the system has notifications turned off for the app, an alert
                                // is shown instead, and its confirm action opens this app's
                                // details page in system settings.
                                if (NotificationManagerCompat.From(Application.Context).AreNotificationsEnabled())
                                {
                                    // The token comes from the row that UpdateFireBaseId stores.
                                    // If it is empty or the device is offline, nothing happens and
                                    // no flag is set, so the prompt can appear again on a later
                                    // load.
                                    if (!string.IsNullOrEmpty(PushNotification.CheckDeviceTokenFromDB(SharedAppManager.Instance.UserName)))
                                    {
                                        string deviceToken = PushNotification.CheckDeviceTokenFromDB(SharedAppManager.Instance.UserName);
                                        NotificationModel model = new NotificationModel { PNRegistrationId = deviceToken, UserName = SharedAppManager.Instance.UserName, Platform = "android" };
                                        if (CrossConnectivity.Current.IsConnected)
                                        {
                                            CShowProgress cShowProgress = CShowProgress.getInstance();
                                            cShowProgress.showProgress(this);
                                            // The progress indicator is hidden in both the success
                                            // and failure callbacks, so it never outlives the
                                            // registration call.
                                            NotificationAPI.CallRegisterNotificationAPI(model,
                                                         (bool success, ResponseModel response) =>
                                                         {
                                                             if (success)
                                                             {
                                                                 cShowProgress.hideProgress();
                                                                 // Marks the stored token for this user as registered
                                                                 // with the server.
                                                                 PushNotification.UpdateTokenFromDB(SharedAppManager.Instance.UserName, deviceToken, true);
                                                                 // The flags are set only on success with a non-null
                                                                 // response; a success without a body leaves the
                                                                 // prompt able to show again.
                                                                 if (response != null)
                                                                 {
                                                                     common.AddBooltoUserDefaults1("notification", true);
                                                                     AlteRix.Constants.IsFirstTimeDialogNotification = true;
                                                                 }
                                                             }
                                                             else
                                                             {
                                                                 cShowProgress.hideProgress();
                                                             }
                                                         });
                                        }
                                    }
                                }
                                else
                                {
                                    CommonFunctionality.alertDialogShow(this, AlteRix.DisplayStrings.PushNotification.PermissionTitle.Localised(), AlteRix.DisplayStrings.PushNotification.PermissionMessage.Localised(), () =>
                                    {
                                        // The "package" URI built from PackageName points the
                                        // settings screen at this app's own details.
                                        StartActivity(new Intent(Android.Provider.Settings.ActionApplicationDetailsSettings, Android.Net.Uri.FromParts("package", PackageName, null)));
                                    }, null, true, null, null);
                                }

                            }
                        }
                        else
                        {
                            common.AddBooltoUserDefaults1(GetNotificationUserDefaultsKey(), true);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Builds the per-user refusal key by plain concatenation, for example user "u1" and
        /// license "7" give "u17TouchId".
        /// </summary>
        string GetTouchIDUserDefaultsKey()
        {
            return SharedAppManager.Instance.UserName+ SharedAppManager.Instance.CustomerLicenseId+"TouchId";
        }

        /// <summary>
        /// Same scheme as the touch key, for example "u17Notification".
        /// </summary>
        string GetNotificationUserDefaultsKey()
        {
            return SharedAppManager.Instance.UserName + SharedAppManager.Instance.CustomerLicenseId + "Notification";
        }

        /// <summary>
        /// Deletes the user's stored token row, then inserts a row with a freshly fetched token, so
        /// the table keeps only the latest token for that user. Errors are swallowed, and a failure
        /// after the delete leaves no token, which makes the notification prompt register nothing.
        /// </summary>
        async void UpdateFireBaseId()
        {
            try
            {
                if (PushNotification.IsTableExists(SharedAppManager.Instance.UserName))
                {
                    PushNotification.DeleteUser(SharedAppManager.Instance.UserName);
                }
                PushNotification pushNotification = new PushNotification();
                FirebaseApp.InitializeApp(ApplicationContext);
                // GetInstanceId returns a Google Play task, and AsAsync turns it into an awaitable
                // so the token can be read once it completes.
                string deviceToken = (await FirebaseInstanceId.Instance.GetInstanceId().AsAsync<IInstanceIdResult>()).Token;
                pushNotification.DeviceToken = deviceToken;
                pushNotification.UserName = SharedAppManager.Instance.UserName;
                pushNotification.InsertIntoDatabase();

            }
            catch (System.Exception)
            {

            }
        }
        /// <summary>
        /// Shows the loader and requests the menu. On errors it alerts, and the alert's action
        /// retries through LoadMenu when online, or logs out and sends the user to the launcher
        /// when offline. On success it builds the adapter, and the loader is hidden only when the
        /// counts callback runs. When no model comes back, the cached model from Realm is stored on
        /// the view model but no adapter is created on that path.
        /// </summary>
        void CallHomeAPI()
        {
            ShowLoading();
            viewModel.GetHomeMenu((List<string> errorList) =>
            {
                if (errorList != null && errorList.Any())
                {
                    HideLoading();
                    CommonFunctionality.alertDialogWithOkButtonShow(this, DisplayStrings.Common.Error.Localised(), CommonFunctionality.ExtractErrorMessage(errorList), () =>
                    {
                        if (CrossConnectivity.Current.IsConnected)
                        {
                            LoadMenu();
                        }
                        else
                        {
                            Logout();
                            Intent intent = new Intent(Intent.ActionMain);
                            intent.AddCategory(Intent.CategoryHome);
                            intent.SetFlags(Intent.Flags);
                            StartActivity(intent);
                        }
                       
                    });
                    return;
                }

                if (viewModel.homeModel != null)
                {
                    // The two zeros are initial audit and task counts; GetAuditAndTaskCount
                    // replaces them once its callback runs.
                    homeAdapter = new HomeViewAdapter(viewModel.homeModel, SelectedItem, 0, 0,viewModel.GetHomeUpdatesResponse());
                    homeRecyclerView.SetAdapter(homeAdapter);
                    viewModel.GetAuditAndTaskCount((int auditCount, int taskCount) =>
                    {
                        HideLoading();
                        homeAdapter.SetAuditAndTaskCount(auditCount, taskCount);
                        // The company label is filled only after the counts return, together with
                        // the hidden loader, so both appear at the same moment.
                        companyname.Text = viewModel.GetCompanyLocation();

                        try
                        {
                            homeRecyclerView.GetLayoutManager().RemoveViewAt(2);
                        }
                        catch (System.Exception ex)
                        {
                            //To remove cached view of tasks and audits while second time refresh progress bar being shown
                        }

                        homeAdapter.NotifyDataSetChanged();
                        // The permission prompts wait until the menu and counts are on screen, so
                        // the dialogs open over a loaded page.
                        EnableNotification();
                    });
                }
                else
                {
                    HideLoading();
                    viewModel.homeModel = AlteRix.RealmManager.GetObject<AlteRix.Models.Home.HomeModel>(SharedAppManager.Instance.GetDatabaseTag(Constants.HomeMenuTag));
                    return;
                }
            });
        }
        /// <summary>
        /// Takes a fresh view model from CreateInstance on every call, including the retry from the
        /// error alert, then asks it for the required APIs before loading the menu.
        /// </summary>
        void LoadMenu()
        {
            viewModel = HomeViewModel.CreateInstance;
            viewModel.GetRequiredAPIs();
            CallHomeAPI();
        }
        /// <summary>
        /// Handles rows of menu section 0: the downloads key opens the downloads screen titled with
        /// the row's display name, and any other key opens incident capture.
        /// </summary>
        void SelectedMedia(ListAdapterClickEventArgs args)
        {
            var elementKey = this.viewModel.homeModel.MenuModel.Elements[0].Elements[args.Position].ElementKey;
            var displayName = this.viewModel.homeModel.MenuModel.Elements[0].Elements[args.Position].DisplayName;
            if (elementKey == Downloads)
            {
                Intent downloadIntent = new Intent(this, typeof(DownloadsActivity));
                downloadIntent.PutExtra("title", displayName);
                StartActivity(downloadIntent);
            }
            else
            {
                Intent captureincidentIntent = new Intent(this, typeof(CaptureIncidentActivity));
                StartActivity(captureincidentIntent);
            }
        }
        /// <summary>
        /// Passes the tapped carousel position to the updates screen; request code 2 is what makes
        /// OnActivityResult reload updates and counts.
        /// </summary>
        void SelectedCarousal(ListAdapterClickEventArgs args)
        {
            var intent = UpdatesActivity.getIntent(this, args.Position);
            StartActivityForResult(intent, 2);
        }
        /// <summary>
        /// Adapter section 2 maps to MenuModel.Elements[2], and args.Position indexes the row
        /// inside that section; for example the third grid tile reads Elements[2].Elements[2].
        /// </summary>
        void GridSelectedMedia(ListAdapterClickEventArgs args)
        {
            string displayName = "";
            var elementKey = this.viewModel.homeModel.MenuModel.Elements[2].Elements[args.Position].ElementKey;
            displayName = this.viewModel.homeModel.MenuModel.Elements[2].Elements[args.Position].DisplayName;

            switch (elementKey)
            {
                case "Mobile:Task":
                    Intent taskIntent = new Intent(this, typeof(TaskActivity));
                    taskIntent.PutExtra("displayName", displayName);
                    StartActivity(taskIntent);
                    break;
                case "Mobile:Auditing":
                    Intent auditintent = new Intent(this, typeof(FindingsHomeActivity));
                    auditintent.PutExtra("displayName", displayName);
                    StartActivity(auditintent);
                    break;
                case "Mobile:AllActions":
                    Intent actionintent = new Intent(this, typeof(ActionsOverview));
                    actionintent.PutExtra("Title", "Mobile:AllActions");
                    actionintent.PutExtra("displayName", displayName);
                    StartActivity(actionintent);
                    break;
                case "Mobile:AllFindings":
                    // With more than one option a sorting bottom sheet is shown; otherwise it
                    // opens the all-findings list directly, the same as choosing that option
                    // would.
                    if (viewModel.IsMoreThanOneOptionExist(elementKey))
                    {
                        if (DialogFragment != null)
                            DialogFragment.Dismiss();
                        tabViewModel = null;
                        // A new filter model is built for this key on each tap, and its
                        // ApplyFilterDelegate points at ApplySelectedFilterList, which receives
                        // the chosen options.
                        tabViewModel = new FilterTabViewModel(elementKey, FilterOperationType.Sorting, null, true);
                        tabViewModel.DialogTile = displayName;
                        tabViewModel.ApplyFilterDelegate = ApplySelectedFilterList;
                        // The same option list backs both the sheet and its adapter, so the row
                        // position SelectedOption receives indexes this list.
                        var filterOptions = tabViewModel.DataSource.First().Filters;
                        DialogFragment = new BottomSheetFragment<FilterOption, ListAdapterViewHolder>(filterOptions, Resource.Layout.SortingItemView, displayName, DisplayStrings.Common.Cancel.Localised(), "", 1, true);
                        DialogFragment.ApplyChanges = DismissOptions;
                        DialogFragment.removeIremDecoration();
                        DialogFragment.SetVisibilityGone();
                        DialogFragment.Adapter = new ListAdapter<FilterOption, ListAdapterViewHolder>(filterOptions, (item, holder) =>
                        {
                            holder.genericText.Text = item.Name;
                        }, Resource.Layout.PopUpLayout, SelectedOption);
                        DialogFragment.Show(this.SupportFragmentManager, DialogFragment.Tag);
                    }
                    else
                    {
                        Intent intent = new Intent(this, typeof(ActionsOverview));
                        intent.PutExtra("Title", "Mobile:AllFindings");
                        intent.PutExtra("displayName", displayName);
                        StartActivity(intent);
                    }
                    break;
                default:
                    // Any other key gets a not-implemented alert with no title.
                    CommonFunctionality.alertDialogShow(this, "", DisplayStrings.Common.FeatureNotImplemented.Localised(), null, null, true, null, null);
                    break;
            }
        }

        /// <summary>
        /// Uses only the first selected option: its StatusString is treated as the element key and
        /// its Name as the title, so at least one option must be passed.
        /// </summary>
        void ApplySelectedFilterList(FilterOperationType operationType, List<FilterOption> selectedKeywords)
        {
            this.ShowRecordDetails(selectedKeywords[0].StatusString, selectedKeywords[0].Name);
        }

        #region ActionDelegationListener
        /// <summary>
        /// Maps an element key to the ActionsOverview screen, passing the key itself as the "Title"
        /// extra and the display name; an unknown key shows the not-implemented alert.
        /// </summary>
        void ShowRecordDetails(string ElementKey, string displayName)
        {
            switch (ElementKey)
            {
                case "Mobile:AllFindings":
                    Intent intent = new Intent(this, typeof(ActionsOverview));
                    intent.PutExtra("Title", "Mobile:AllFindings");
                    intent.PutExtra("displayName", displayName);
                    StartActivity(intent);
                    break;
                case "Mobile:NORLANIAFindings:ViewNORLANIAFindings":
                    Intent findingintent = new Intent(this, typeof(ActionsOverview));
                    findingintent.PutExtra("Title", "Mobile:NORLANIAFindings:ViewNORLANIAFindings");
                    findingintent.PutExtra("displayName", displayName);
                    StartActivity(findingintent);
                    break;
                case "Mobile:AllActions":
                    Intent actionintent = new Intent(this, typeof(ActionsOverview));
                    actionintent.PutExtra("Title", "Mobile:AllActions");
                    actionintent.PutExtra("displayName", displayName);
                    StartActivity(actionintent);
                    break;
                default:
                    CommonFunctionality.alertDialogShow(this, "", DisplayStrings.Common.FeatureNotImplemented.Localised(), null, null, true, null, null);
                    break;
            }
        }
        /// <summary>
        /// Serves as the sheet's ApplyChanges callback and does nothing.
        /// </summary>
        void DismissOptions()
        {
            
        }

        /// <summary>
        /// Dismisses the sheet first, marks the tapped row as checked in filter group 0, then
        /// applies the sort, which leads to ApplySelectedFilterList.
        /// </summary>
        void SelectedOption(FilterOption option, ListAdapterClickEventArgs args)
        {
            DialogFragment.Dismiss();
            tabViewModel.filterModelArray.First().UpdateCheckedState(0, args.Position);
            tabViewModel.ApplySelectedFilterSortList();
        }

        #endregion
       
        /// <summary>
        /// The position is the adapter section, not a row: 1 goes to the carousel, 2 to the grid,
        /// and every other value, including 0, to the media section.
        /// </summary>
        internal void SelectedItem(int position, ListAdapterClickEventArgs args)
        {
            switch (position)
            {
                case 1:
                    SelectedCarousal(args);
                    break;
                case 2:
                    GridSelectedMedia(args);
                    break;
                default:
                    SelectedMedia(args);
                    break;
            }
        }
        private void Initialize()
        {
            // A vertical linear layout manager is set before any adapter exists, because
            // CallHomeAPI only calls SetAdapter later.
            homeRecyclerView = FindViewById<RecyclerView>(Resource.Id.homeRecyclerView);
            homeLayoutManager = new LinearLayoutManager(this);
            homeRecyclerView.SetLayoutManager(homeLayoutManager);
            FindViewById<RelativeLayout>(Resource.Id.loaderLayout).AddView(Loader, Parameters);

            backgroundimg = (ImageView)FindViewById(Resource.Id.hometoolbarbackground);
            search = (ImageButton)FindViewById(Resource.Id.home_toolbarSearch);
            OptionsMenu = (ImageButton)FindViewById(Resource.Id.home_toolbarMenu);
            locationLayout = (RelativeLayout)FindViewById(Resource.Id.location);
            search.SetImageResource(Resource.Drawable.search);
            viewOne = this.FindViewById(Resource.Id.viewone);
            viewTwo = this.FindViewById(Resource.Id.viewtwo);
            companyname = (TextView)this.FindViewById(Resource.Id.companyname);
            String logoImg = ConfigurationManager.Instance.Configuration.Logo;
            // Looks up a drawable id by name through reflection, for example a configured Logo of
            // "logo_main" reads the Resource.Drawable.logo_main field. A name with no matching
            // field makes GetField return null, and the call then throws.
            int logoResourceId = (int)typeof(Resource.Drawable).GetField(logoImg).GetValue(null);
            backgroundimg.SetImageResource(logoResourceId);
            // The divider views, location row and search button are hidden on this screen even
            // though they are wired up above.
            viewOne.Visibility = ViewStates.Gone;
            viewTwo.Visibility = ViewStates.Gone;
            locationLayout.Visibility = ViewStates.Gone;
            search.Visibility = ViewStates.Gone;

            OptionsMenu.SetImageResource(Resource.Drawable.ic_more);

            OptionsMenu.Click += OptionsMenu_Click;
            SetAutomationId();
            // Stores the app-specific external files directory globally so other screens build
            // file paths from it.
            Constants.storagePath = Application.Context.GetExternalFilesDir(null).ToString();
        }

        /// <summary>
        /// Fixed ContentDescription strings give each view a stable identifier that UI automation
        /// can find.
        /// </summary>
        void SetAutomationId()
        {
            homeRecyclerView.ContentDescription = "rvHomeRecyclerView";
            backgroundimg.ContentDescription = "imgLogo";
            search.ContentDescription = "btnSearch";
            OptionsMenu.ContentDescription = "btnOptionsMenu";
            companyname.ContentDescription = "lblCompanyName";
        }

        private void OptionsMenu_Click(object sender, EventArgs e)
        {
            showListPopupWindow(OptionsMenu);
        }

        void Popupmenu_MenuItemClick(object sender, AndroidX.AppCompat.Widget.PopupMenu.MenuItemClickEventArgs e)
        {
            switch (e.Item.ItemId)
            {
                case Resource.Id.profile:
                    Intent moreintent2 = new Intent(this, typeof(MyProfileScreen));
                    StartActivity(moreintent2);
                    break;
                case Resource.Id.settings:
                    Intent moreintent3 = new Intent(this, typeof(Settings));
                    StartActivity(moreintent3);
                    break;
                case Resource.Id.logout:

                    CommonFunctionality.alertDialogShowWithYesNo(this, AlteRix.DisplayStrings.Common.Error.Localised(), DisplayStrings.More.LogoutPopup.Localised(), AlteRix.DisplayStrings.Common.Yes.Localised(), AlteRix.DisplayStrings.Common.No.Localised(), delegate (bool logout)
                    {
                        if (logout)
                        {
                            Finish();
                            Intent intent = new Intent(this, typeof(Login));
                            StartActivity(intent);
                        }
                    });
                    break;

            }
        }


        void LogoutAlertSupplier()
        {
            CommonFunctionality.alertDialogShow(this, AlteRix.DisplayStrings.Common.Confirm.Localised(), DisplayStrings.Logout.LogoutTitle.Localised(), () =>
            {
                Logout();
                Intent intent = new Intent(this, typeof(Login));
                StartActivity(intent);
            }, null, true, DisplayStrings.Common.Yes.Localised(), DisplayStrings.Common.No.Localised());
        }
        /// <summary>
        /// Back never closes the screen directly: it asks for confirmation, then logs out and opens
        /// the launcher home screen, leaving the user there.
        /// </summary>
        public override void OnBackPressed()
        {
            CommonFunctionality.alertDialogShow(this, AlteRix.DisplayStrings.Common.Confirm.Localised(), AlteRix.DisplayStrings.Common.ConfirmExit.Localised(), () =>
            {
                Logout();
                Intent intent = new Intent(Intent.ActionMain);
                intent.AddCategory(Intent.CategoryHome);
                intent.SetFlags(Intent.Flags);
                StartActivity(intent);
            }, null, true, null, null);
        }
        /// <summary>
        /// Builds a new popup on every tap. Its three items are added in a fixed order that must
        /// match the positions OnItemClick switches on: 0 profile, 1 settings, 2 logout.
        /// </summary>
        void showListPopupWindow(View anchor)
        {
            popupWindow = new AndroidX.AppCompat.Widget.ListPopupWindow(this);
            itemList = new List<MenuItem>();
            itemList.Add(new MenuItem(DisplayStrings.More.Profile.Localised(), Resource.Drawable.more_profile, Utility.Helper.GetColorString(this, Resource.Color.GrayText)));
            itemList.Add(new MenuItem(DisplayStrings.More.settings.Localised(), Resource.Drawable.more_settings, Utility.Helper.GetColorString(this, Resource.Color.GrayText)));
            itemList.Add(new MenuItem(DisplayStrings.More.Logout.Localised(), Resource.Drawable.more_logout, Utility.Helper.GetColorString(this, Resource.Color.GrayCall)));

            ListPopupWindowAdapter adapter = new ListPopupWindowAdapter(this, itemList);
            adapter.ItemClick += OnItemClick;
            popupWindow.AnchorView = anchor;
            popupWindow.SetAdapter(adapter);
            DisplayMetrics displayMetrics = new DisplayMetrics();
            this.GetSystemService("window").JavaCast<IWindowManager>().DefaultDisplay.GetMetrics(displayMetrics);
            // The value is used as the popup width: half the screen width minus 24 pixels, for
            // example a 1080 pixel wide screen gives 540 − 24 = 516.
            int height = displayMetrics.WidthPixels / 2;
            height = height - 24;
            popupWindow.Width = height;
            popupWindow.Show();
            popupWindow.PerformItemClick(-1);
        }

        /// <summary>
        /// Dismisses the popup before acting. Position 0 opens MoreActivity, position 1 opens
        /// Settings with request code 1 so that a result of Ok refreshes the counts, and position 2
        /// asks for confirmation, then finishes this screen and opens Login.
        /// </summary>
        void OnItemClick(object sender, int position)
        {
            popupWindow.Dismiss();

            switch (position)
            {
                case 0:
                    Intent moreintent = new Intent(this, typeof(MoreActivity));
                    StartActivity(moreintent);

                    break;
                case 1:
                    Intent moreintent3 = new Intent(this, typeof(Settings));
                    StartActivityForResult(moreintent3, 1); 
                    break;
                case 2:

                    CommonFunctionality.alertDialogShowWithYesNo(this, AlteRix.DisplayStrings.Common.Confirm.Localised(), DisplayStrings.More.LogoutPopup.Localised(), AlteRix.DisplayStrings.Common.Yes.Localised(), AlteRix.DisplayStrings.Common.No.Localised(), delegate (bool logout)
                    {
                        if (logout)
                        {
                            Finish();
                            Intent intent = new Intent(this, typeof(Login));
                            StartActivity(intent); 
                            }
                    });
                    break;
            }

        }

        /// <summary>
        /// Awaits the updates request and ignores its errors. It then always hands the adapter
        /// whatever response the view model holds and clears isLoading, so the updates section
        /// stops showing its progress state even when the request failed.
        /// </summary>
        protected async void CallUpdatesApi()
        {
            try
            {
                await viewModel.GetHomeUpdates();
            }
            catch (Exception e)
            {

            }
            homeAdapter.SetUpdates(viewModel.GetHomeUpdatesResponse());
            homeAdapter.isLoading = false;
            try
            {
                // Removes the attached child at index 1 so the updates row is rebuilt on the next
                // layout instead of reusing its loading view.
                homeRecyclerView.GetLayoutManager().RemoveViewAt(1);
            }
            catch (System.Exception ex)
            {
                //To remove cached view of tasks and audits while second time refresh progress bar being shown
            }
            homeAdapter.NotifyDataSetChanged();
        }


        /// <summary>
        /// Request code 2 (updates screen) puts the adapter into loading state, clears the updates,
        /// and reloads both updates and counts. Request code 1 (settings) reloads counts only.
        /// Results other than Ok are ignored.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (requestCode == 2)
            {
                if (resultCode == Result.Ok)
                {
                    homeAdapter.isLoading = true;
                    homeAdapter.SetUpdates(null);
                    try
                    {
                        homeRecyclerView.GetLayoutManager().RemoveViewAt(1);
                    }
                    catch (System.Exception ex)
                    {
                        //To remove cached view of updates while second time refresh progress bar being shown
                    }
                    // CallUpdatesApi is async void, so the counts request below starts without
                    // waiting for the updates to arrive.
                    CallUpdatesApi();
                    viewModel.GetAuditAndTaskCount((int auditCount, int taskCount) =>
                    {
                        homeAdapter.SetAuditAndTaskCount(auditCount, taskCount);
                        try
                        {
                            homeRecyclerView.GetLayoutManager().RemoveViewAt(2);
                        }
                        catch (System.Exception ex)
                        {
                            //To remove cached view of tasks and audits while second time refresh progress bar being shown
                        }
                        homeAdapter.NotifyDataSetChanged();
                    });
                }
            }
            else if (requestCode == 1)
            {
                if (resultCode == Result.Ok)
                {
                    viewModel.GetAuditAndTaskCount((int auditCount, int taskCount) =>
                    {
                        homeAdapter.SetAuditAndTaskCount(auditCount, taskCount);
                        try
                        {
                            homeRecyclerView.GetLayoutManager().RemoveViewAt(2);
                        }
                        catch (System.Exception ex)
                        {
                            //To remove cached view of tasks and audits while second time refresh progress bar being shown
                        }
                        homeAdapter.NotifyDataSetChanged();
                    });
                }
            }
        }
    }

    /// <summary>
    /// List adapter for the overflow popup. It draws one row per MenuItem and raises ItemClick with
    /// the row position when a row is tapped.
    /// </summary>
    class ListPopupWindowAdapter : BaseAdapter
    {
        LayoutInflater mLayoutInflater;
        List<MenuItem> mItemList;
        private Context context;
        public event EventHandler<int> ItemClick;

        public ListPopupWindowAdapter(Context context,
                                      List<MenuItem> itemList)
        {
            mLayoutInflater = LayoutInflater.From(context);
            mItemList = itemList;
            this.context = context;
        }

        public override int Count
        {
            get { return mItemList.Count; }
        }

        /// <summary>
        /// Returns the position itself, converted to a Java object, rather than the MenuItem;
        /// callers only need the position.
        /// </summary>
        public override Java.Lang.Object GetItem(int position)
        {
            return position;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Reuses convertView when one is given, otherwise inflates the row layout without a
        /// parent. It then binds the title (also used for the hint and the content description),
        /// the text color and the icon for the row at this position.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            if (view == null)
            {
                view = mLayoutInflater.Inflate(Resource.Layout.popup_menu, null);
            } 
                view.Click += (sender, e) => OnClick(position);


                var textView = view.FindViewById<TextView>(Resource.Id.itemTextview);
                textView.Hint = "txt"+mItemList[position].title;
                textView.Text = mItemList[position].title;
                // Color.ParseColor accepts strings such as "#RRGGBB" or "#AARRGGBB" and throws on
                // anything else, so each item's color string must be in one of those forms.
                textView.SetTextColor(Android.Graphics.Color.ParseColor(mItemList[position].color));
                view.FindViewById<ImageView>(Resource.Id.itemImage)
                          .SetImageResource(mItemList[position].imageRes);
            view.ContentDescription = "popup" + mItemList[position].title;
            try
            {
                View.GenerateViewId();
            }
            catch (Exception ex)
            {                
            }
            return view;
        }

        /// <summary>
        /// Raises ItemClick only when something has subscribed, so a popup with no listener ignores
        /// taps.
        /// </summary>
        private void OnClick(int position)
        {
            if (ItemClick != null)
                ItemClick(this, position);
        }
    }
}
