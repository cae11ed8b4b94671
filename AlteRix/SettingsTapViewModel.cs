/*
 * Backs the settings screen, whose rows come from Datasource: notifications, biometric login and
 * default location. SwitchViewModel builds each switch's state from the count of logged-in users,
 * the push-notification record and the TouchId table, and SwitchTapped writes a toggle back to the
 * same stores. Every switch is enabled only when at most one user is logged in. The location
 * helpers flatten a nested location tree into display order, and the default location is read,
 * replaced and stored per user name and license ID. Notification registration and location
 * ordering run on background tasks, then report through a callback.
 */
using AlteRix.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using AlteRix.Services;


namespace AlteRix
{
    /// <summary>
    /// This is a plain holder for one switch row: its label, whether it is on, and whether the user
    /// may change it.
    /// </summary>
    public class SettingsSwitchViewModel
    {
        public string Text;
        public bool Flag;
        public bool IsControlEnabled;

        public SettingsSwitchViewModel(string text, bool flag, bool iSEnabled)
        {
            Text = text;
            Flag = flag;
            IsControlEnabled = iSEnabled;
        }
    }

    public class SettingsTapViewModel
    {
        public SettingsTapViewModel ()
        {
        }
    }

    public class SettingsViewModel
    {
        /// <summary>
        /// CustomerLicId is set only by the three-argument constructor and is written into new
        /// TouchId rows; the parameterless constructor leaves it null.
        /// </summary>
        private string CustomerLicId;
        private LocationsDetailAPI locationDetail;
        /// <summary>
        /// This is fixed at construction. With the parameterless constructor it stays false, so the
        /// biometric switch always reads off.
        /// </summary>
        private readonly bool IsFingerprintLoginEnabled;
        /// <summary>
        /// OrderLocationList fills this on a background task, so it is only ready once that
        /// method's completion runs.
        /// </summary>
        public List<LocationFilterAPI> locationDetailsList;
        public int RowCount => Datasource.Count;

        private UserDefaultLocation userDefaultLocation = new UserDefaultLocation();

        /// <summary>
        /// The row order matters: SwitchViewModel and SwitchTapped treat index 0 as notifications
        /// and index 1 as biometrics.
        /// </summary>
        public List<string> Datasource = new List<string> { StringExtensionClass.Localised(DisplayStrings.Settings.Notification) , StringExtensionClass.Localised(DisplayStrings.Biometry.EnableTouch) , StringExtensionClass.Localised(DisplayStrings.Settings.DefaultLocation)};
        private LoginUserViewModel loginViewModel = new LoginUserViewModel();
        SQLiteHelper sQLiteHelper = SQLiteHelper.getObject;

        RegisterUserViewModel register = new RegisterUserViewModel();

        #region customConstructorMethods
        public SettingsViewModel()
        {

        }

        /// <summary>
        /// The caller's list replaces the default rows, so RowCount follows it, and it must keep
        /// the notification and biometric rows at indexes 0 and 1.
        /// </summary>
        public SettingsViewModel(bool fingerprintEnabled, string cusLicId, List<string> datasource)
        {
            IsFingerprintLoginEnabled = fingerprintEnabled;
            CustomerLicId = cusLicId;
            Datasource = datasource;
        }

        public UserDefaultLocation GetUserDefault(string userName, string customerLicenseId)
        {
            return userDefaultLocation.QueryData(userName, customerLicenseId);
        }

        public bool DeleteDefaultLocation(string userName, string customerLicenseId)
        {
            return userDefaultLocation.DeleteData(userName, customerLicenseId);
        }
        public bool UserDefaultLocationExists(string userName, string customerLicenseId)
        {
            return userDefaultLocation.UserDefaultLocationExists(userName, customerLicenseId);
        }
        #endregion
        /// <summary>
        /// Index 0 reads the notification state and index 1 the biometric state. Any other index,
        /// such as the default-location row 2, gets flag false. The enabled state is the same for
        /// every row; with two users logged in, for example, every switch is off and disabled.
        /// </summary>
        public SettingsSwitchViewModel SwitchViewModel(int index)
        {
            bool flag = false;

            switch (index)
            {
                case 0:
                    flag = IsNotificationOn();
                    break;
                case 1:
                    flag = EnableDisableTouchIdButton();
                    break;
                default:
                    break;
            }
            var viewmodel = new SettingsSwitchViewModel(Datasource[index], flag, IsSingleUserLogin());
            return viewmodel;
        }

        /// <summary>
        /// On is true only when exactly one user is logged in and the push setting stored for the
        /// current user name is enabled. Zero users, or a null list, give false.
        /// </summary>
        private bool IsNotificationOn()
        {           
            int usercount = 0;           
                List<UserLoggedInDetails> loggedInDetails = loginViewModel.UserLoggedInDetails();
                if (loggedInDetails != null)
                {
                    usercount = loggedInDetails.Count;
                }
            
            var notificationStatus = false;            
                // Because of the short-circuit, the push record is only looked up when the user
                // count is exactly 1. OR-ing into false acts as a plain assignment.
                notificationStatus |= ((usercount == 1) && PushNotification.IsPushNotificationEnabledInDB(SharedAppManager.Instance.UserName));
            
            return notificationStatus;
        }

        /// <summary>
        /// Unlike the notification check, zero logged-in users passes this test; only more than one
        /// user, or fingerprint login being disabled at construction, forces false.
        /// </summary>
        private bool EnableDisableTouchIdButton()
        {
                int usercount = 0;
                List<UserLoggedInDetails> loggedInDetails = loginViewModel.UserLoggedInDetails();
                if (loggedInDetails != null)
                {
                    usercount = loggedInDetails.Count;
                }
                if (usercount > 1 || !IsFingerprintLoginEnabled)
                {
                    return false;
                }
                return IsFingerPrintLoginEnabled();
            }
        /// <summary>
        /// This returns false when the TouchId table does not exist or holds no qualifying row.
        /// </summary>
        public bool IsFingerPrintLoginEnabled()
        {   
            var isTouchON = false;
            if (sQLiteHelper.TableExists<TouchId>("TouchId"))
            {
                // The query has no user filter, so the IsTouchEnabled of the first row with both a
                // user name and a license ID decides the result.
                List<TouchId> listTouch = sQLiteHelper.QueryDatabase<TouchId>("Select * from TouchId where UserName is not null and CustomerLicenseId is not null");
                if (listTouch != null && listTouch.Count > 0)
                {
                    isTouchON = listTouch[0].IsTouchEnabled;
                }
            }            
            return isTouchON;
        }

        /// <summary>
        /// This is true for zero or one logged-in users, and a null list counts as zero.
        /// </summary>
        private bool IsSingleUserLogin()
        {
                int usercount = 0;
                List<UserLoggedInDetails> loggedInDetails = loginViewModel.UserLoggedInDetails();
                if (loggedInDetails != null)
                {
                    usercount = loggedInDetails.Count;
                }
                if (usercount > 1)
                {
                    return false;
                }
            return true;
        }

        /// <summary>
        /// Only index 1 toggles biometrics; every other index, including 2, is routed to the
        /// notification toggle.
        /// </summary>
        public void SwitchTapped(bool flag, int index, Action<string, string> completion)
        {
            if (index == 1)
            {
                ToggleTouchId(flag, completion);
            }
            else
            {
                ToggleNotification(flag, completion);
            }
        }

        /// <summary>
        /// Turning biometrics on inserts a TouchId row for the current user. Turning it off, or
        /// turning it on when the table is missing, deletes the stored user instead. Completion is
        /// called only on an exception, with a localized error title and message.
        /// </summary>
        private void ToggleTouchId(bool flag , Action<string, string> completion)
        {
            try
            {
                if (flag && sQLiteHelper.TableExists<TouchId>("TouchId"))
                {

                    TouchId touch = new TouchId()
                    {
                        UserName = SharedAppManager.Instance.UserName,
                        CustomerLicenseId = CustomerLicId,
                        IsTouchEnabled = flag,
                        EnableDateTime = DateTime.Now
                    };
                    touch.InsertIntoDatabase();

                }
                else
                {
                    TouchId.DeleteUser();
                }
            }
            catch (Exception)
            {
                completion.Invoke(StringExtensionClass.Localised(DisplayStrings.Common.Error), StringExtensionClass.Localised(DisplayStrings.Common.GeneralError));
            }
        }
        
        /// <summary>
        /// The device token already stored for the user is re-saved with the new enabled flag. As
        /// with biometrics, completion runs only on failure.
        /// </summary>
        private void ToggleNotification(bool flag, Action<string, string> completion)
        {
            try
            {
                PushNotification.UpdateTokenFromDB(SharedAppManager.Instance.UserName, PushNotification.CheckDeviceTokenFromDB(SharedAppManager.Instance.UserName), flag);
            }
            catch (Exception)
            {
                completion.Invoke(StringExtensionClass.Localised(DisplayStrings.Common.Error) , StringExtensionClass.Localised(DisplayStrings.Common.GeneralError));
            }
        }

        public void ViewWillApperCode()
        {
        }

        #region Methods
        //This method is used to arrange locations in hierarchical order. level is nothing but Tabs (_ _) to represent the location hierarchy.
        public IList<LocationFilterAPI> GetOrderedLocationList ( List<LocationsDetailAPI> locationsList, int level) 
        {
            // The walk is depth-first: each location is followed by all its descendants, and each
            // nesting step adds 2 to the level. For example, A with child B and grandchild C
            // becomes A(1), B(3), C(5) when started at level 1.
            var orderedLocationList = new List<LocationFilterAPI>();
            foreach (var location in locationsList)
            {
                var locationDetails = new LocationFilterAPI(location);
                locationDetails.Level = level;
                orderedLocationList.Add(locationDetails);
                if (location.SubLocations.Count > 0)
                {
                    orderedLocationList.AddRange(GetOrderedLocationList(location.SubLocations.ToList(), level + 2));                   
                }
            }           
            return orderedLocationList;
        }

        /// <summary>
        /// This gives the same pre-order walk without levels. It also marks every visited location
        /// selectable, and each change is wrapped in RealmManager.Update.
        /// </summary>
        public List<LocationsDetailAPI> GetOrderedLocationList(List<LocationsDetailAPI> locationsList)
        {
            var orderedLocationList = new List<LocationsDetailAPI>();
            foreach (var location in locationsList)
            {
                RealmManager.Update(() => {
                    location.selectable = true;
                });
                orderedLocationList.Add(location);
                if (location.SubLocations.Count > 0)
                {
                    orderedLocationList.AddRange(GetOrderedLocationList(location.SubLocations.ToList()));
                }
            }
            return orderedLocationList;
        }

        /// <summary>
        /// As an async void method, it cannot be awaited. The caller learns the list is ready only
        /// when completion runs after the background ordering, which starts at level 1.
        /// </summary>
        public async void OrderLocationList(IList<LocationsDetailAPI> locationsList, Action completion)
        {
                await System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    this.locationDetailsList = GetOrderedLocationList(locationsList.ToList(), 1).ToList();
                });
            completion.Invoke();
        }        
        public string GetUserDefaultLocation()
        {
            string locationName = "";
            var locValue = GetUserDefault(SharedAppManager.Instance.UserName, SharedAppManager.Instance.CustomerLicenseId);
            // This assumes GetUserDefault returns an object. An empty Name returns "" and leaves
            // any previously cached locationDetail in place.
            if(!String.IsNullOrEmpty(locValue.Name))
            {
                locationName = locValue.Name;
                locationDetail = new LocationsDetailAPI() { Id = locValue.LocId, Type = locValue.Type, Name= locValue.Name, ParentId = locValue.ParentId, selectable = true };
            }
            return locationName;
        }

        //This method will give parameters required for Location detail view.
        public LocationsDetailAPI GetUserDefaultLocationAPI()
        {
            // When no name is stored, this returns whatever locationDetail an earlier call cached,
            // which may be null.
            var locValue = GetUserDefault(SharedAppManager.Instance.UserName, SharedAppManager.Instance.CustomerLicenseId);
            if (!String.IsNullOrEmpty(locValue.Name))
            {
                locationDetail = new LocationsDetailAPI() { Id = locValue.LocId, Type = locValue.Type, Name = locValue.Name, ParentId = locValue.ParentId, selectable=true };
            }
            return locationDetail;
        }
        #endregion
        /// <summary>
        /// The API call runs on a background task, and completion then receives the message and a
        /// success flag. On failure the message stays null.
        /// </summary>
        public async void CallRegisterNotificationAPI(NotificationModel model, Action<string, bool> completion)
        {
            var apiSuccess = false;
            string message = null;
            await System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                var response  = NotificationAPI.RegisterNotification(model);
                
                // Success needs a non-null response whose Errors list exists and is empty. For
                // example, a null Errors makes the comparison false and reports failure.
                if(response != null && response.Errors?.Count == 0)
                {
                    apiSuccess = true;
                    message = (response?.Message);
                    if(response?.Errors.Count > 0)
                        {
                            message = response?.Errors?[0].Message;
                        } 
                }
            });
            completion.Invoke(message, apiSuccess);
        }
        /// <summary>
        /// Nothing happens unless the user name, license ID and access token are all non-empty.
        /// Insertion goes through the RegisterUserViewModel instance.
        /// </summary>
        public void LocationViewSource_SelectedLocation(LocationFilterAPI loc)
        {
            if(!(String.IsNullOrEmpty(SharedAppManager.Instance.UserName)) && !(String.IsNullOrEmpty(SharedAppManager.Instance.CustomerLicenseId)) && !(String.IsNullOrEmpty(SharedAppManager.Instance.AccessToken)))
            {
                bool locationstatus = UserDefaultLocationExists(SharedAppManager.Instance.UserName, SharedAppManager.Instance.CustomerLicenseId);
                // An existing default is deleted before the new one is inserted. If that delete
                // reports false, no insert happens and the old default remains.
                if (locationstatus)
                {
                    bool isLocationDeleted = DeleteDefaultLocation(SharedAppManager.Instance.UserName, SharedAppManager.Instance.CustomerLicenseId);
                    if (isLocationDeleted)
                    {
                        UserDefaultLocation userDefault = new UserDefaultLocation()
                        {
                            UserName = SharedAppManager.Instance.UserName,
                            CustomerLicenseId = SharedAppManager.Instance.CustomerLicenseId,
                            Name = loc.Name,
                            LocId = loc.Id,
                            ParentId = loc.ParentId,
                            Type = loc.Type,
                            DateTime = DateTime.Now,
                        };
                        register.InsertUserDefaultLocation(userDefault);
                    }
                }
                else
                {
                    UserDefaultLocation userDefault = new UserDefaultLocation()
                    {
                        UserName = SharedAppManager.Instance.UserName,
                        CustomerLicenseId = SharedAppManager.Instance.CustomerLicenseId,
                        Name = loc.Name,
                        LocId = loc.Id,
                        ParentId = loc.ParentId,
                        Type = loc.Type,
                        DateTime = DateTime.Now,
                    };
                    register.InsertUserDefaultLocation(userDefault);
                }
            }
        }
    }
}
