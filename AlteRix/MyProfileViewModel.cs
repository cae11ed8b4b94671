/*
 * Loads and saves the signed-in user's profile over HTTP through RequestHelper, and edits the
 * profile's data fields for a table view. Every request targets the MSA base URL plus an endpoint
 * plus the current user name, and sends the shared access token in the Authorization header.
 * MyProfileApi caches the response in profileresult. The table-view helpers then read and change
 * that cached ProfileModel by data-field index. SaveMyProfile serializes the edited ProfileModel,
 * posts it, and replaces the cache with the server's reply. EditMyProfileApi posts the same
 * payload but returns the reply without caching it.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using RestSharp;
using Xamarin.Auth;
using AlteRix.Services;

namespace AlteRix
{
    public class MyProfileViewModel
    {
        public ProfileDetailResponse profileresult = new ProfileDetailResponse();
        private string TimeZone;
        private string Language;
       
        public MyProfileViewModel()
        {
           
        }

        /// <summary>
        /// The setter ignores null, so this property can never clear the cache. The API methods
        /// assign the field directly, so they bypass this guard.
        /// </summary>
        public ProfileDetailResponse profileResult
        {
            get { return this.profileresult; }
            set
            {
                if (value != null)
                {
                    this.profileresult = value;
                }
            }
        }

        public ProfileDetailResponse MyProfileApi()
        {
            try
            {
                var headers = new Dictionary<string, string>() {
                    {"CustomerLicenseId","CUSTOMER_LICENSE_ID" },
                    {"Authorization",SharedAppManager.Instance.AccessToken},
                };

                // Nothing is added between the parts, so the endpoint constant must end exactly
                // where the user name should begin.
                var address = SharedAppManager.Instance.GetMSABaseURL() + AppAPI.GetProfileApi +  SharedAppManager.Instance.UserName;
                ProfileDetailResponse model = RequestHelper.GetResponse<ProfileDetailResponse>(new RequestParams { Url = address, AdditionalHeaders = headers, Method = eHttpMethod.GET, ContentType = eContentType.JSON});
                // The response is cached so that the table-view helpers below index into the
                // freshly loaded data fields.
                profileresult = model;
                return profileresult;
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        public ProfileDetailResponse SaveMyProfile()
        {
            try
            {
                var headers = new Dictionary<string, string>() {
                    {"CustomerLicenseId","CUSTOMER_LICENSE_ID"},
                    {"Authorization",SharedAppManager.Instance.AccessToken},
                };
                // Only ProfileModel is sent, as compact JSON. It includes any values changed
                // through UpdatePickListValues or UpdateSelectedStringField since the profile was
                // loaded.
                var postData = JsonConvert.SerializeObject(profileResult.ProfileModel, Newtonsoft.Json.Formatting.None);
                var address = SharedAppManager.Instance.GetMSABaseURL() + AppAPI.SaveProfileApi + SharedAppManager.Instance.UserName;
                ProfileDetailResponse model = RequestHelper.GetResponse<ProfileDetailResponse>(new RequestParams { Url = address, AdditionalHeaders = headers, Method = eHttpMethod.POST, PostData = postData, ContentType = eContentType.JSON });
                // Replacing the cache with the reply means later index lookups see the server's
                // saved state, not the local edits.
                profileresult = model;
                return profileresult;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// This sends the same POST to the save endpoint as SaveMyProfile, but profileresult is
        /// left holding the local edits rather than the reply.
        /// </summary>
        public ProfileDetailResponse EditMyProfileApi()
        {
            try
            {
                var headers = new Dictionary<string, string>() {
                    {"CustomerLicenseId","CUSTOMER_LICENSE_ID"},
                    {"Authorization",SharedAppManager.Instance.AccessToken},
                 };

                var postData = JsonConvert.SerializeObject(profileresult.ProfileModel, Newtonsoft.Json.Formatting.None);

                var address = SharedAppManager.Instance.GetMSABaseURL() + AppAPI.SaveProfileApi + SharedAppManager.Instance.UserName;
                ProfileDetailResponse model = RequestHelper.GetResponse<ProfileDetailResponse>(new RequestParams { Url = address, AdditionalHeaders = headers, Method = eHttpMethod.POST, PostData = postData, ContentType = eContentType.JSON });
                return model;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The result depends only on the private TimeZone and Language fields; it is true only
        /// when both are non-empty.
        /// </summary>
        public bool Validation(MyProfileViewModel myProfileViewModel)
        {
            bool valid = false;
            if (!String.IsNullOrEmpty(TimeZone) && !String.IsNullOrEmpty(Language))
            {
                valid = true;
            }
            return valid;
        }


        #region Tableview

        public ActionFindingDetailTVCellViewModel GetPickListValues ( int index ) 
        {
            // The null-conditional only covers a missing ProfileModel, which yields null here. The
            // index itself is not range-checked.
            var datafield = profileresult.ProfileModel?.DataFields[index];
            if (datafield != null)
            {
                var viewModel = new ActionFindingDetailTVCellViewModel(datafield, SegementedType.Default, DataFieldTypeEnum.eFTDict, false);
                return viewModel;
            }
            return null;
        }

        public bool GetEditableStatus ( int index ) 
        {
            bool isEditable = false;
            // When no ProfileModel is loaded the result is false; otherwise the field's ReadOnly
            // flag is returned as-is.
            var datafield = profileresult.ProfileModel?.DataFields[index];
            if (datafield != null)
            {
                return datafield.ReadOnly;
            }
            return isEditable;
        }

        /// <summary>
        /// selectedIndexPath picks the option within the field and indexPath picks the field. The
        /// option's Id and DisplayValue become a dictionary value that replaces the field's value.
        /// Any exception, such as a missing model or a bad index, is swallowed before the
        /// assignment, so the old value stays.
        /// </summary>
        public void UpdatePickListValues ( int selectedIndexPath, int indexPath ) 
        {
            try
            {
                var datafield = profileresult.ProfileModel?.DataFields[indexPath];
                DataFieldDict dict = new DataFieldDict();
                dict.Id = datafield.Options[selectedIndexPath].Id;
                dict.DisplayName = datafield.Options[selectedIndexPath].DisplayValue;
                AuditDatafieldValues val = new AuditDatafieldValues(dict);
                datafield.Value = val;
            }
            catch {
            }
        }
        /// <summary>
        /// This requires a loaded ProfileModel, because a null datafield is dereferenced without a
        /// check. A missing value is created first, and ValueStr is then set in both cases.
        /// </summary>
        public void UpdateSelectedStringField ( int index, string selectedValues ) 
        {
            var datafield = profileresult.ProfileModel?.DataFields[index];
            if (datafield.Value == null)
            {
                var val = new AuditDatafieldValues(selectedValues);
                datafield.Value = val;
            }
            datafield.Value.ValueStr = selectedValues;
        }
        #endregion
    }
}
