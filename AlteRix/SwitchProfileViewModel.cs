/*
 * Loads the profile list and switches the active profile over HTTP, falling back to Realm-cached
 * copies under SharedAppManager tags when the device is offline. GetProfileList fills
 * responseMemberList, which FilterSearchResults then indexes to build filteredProfileList.
 * CallSwitchProfile stores its result in switchResponseModel and, after a successful online
 * switch, refreshes the language strings. CheckCurrentProfileId and UpdateCurrentProfileId rewrite
 * the IsCurrentProfile flags in the cached list. The public fetch methods are async void, so
 * callers learn that work has finished only through the completion callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlteRix;
using AlteRix.Models;
using AlteRix.Services;
using Plugin.Connectivity;
namespace AlteRix

{
    public class SwitchProfileViewModel
    {

        #region variables

        /// <summary>
        /// Set on every offline switch, even to null, but online only when the server returned a
        /// response.
        /// </summary>
        public ProfileResponseModel switchResponseModel;
        /// <summary>
        /// Filled only by an online GetProfileList and then holds only groups that have at least
        /// one profile.
        /// </summary>
        public List<MemberList> responseMemberList = new List<MemberList>();
        public List<ProfilesList> filteredProfileList = new List<ProfilesList>();
        /// <summary>
        /// Compared against every cached profile Id by CheckCurrentProfileId.
        /// </summary>
        public string LastId;

        #endregion

        #region Constructor

        public SwitchProfileViewModel()
        {

        }

        #endregion

        #region CallProfileListAPI

        public async void GetProfileList(Action completion)
        {


            ProfileListResponse response = null;

            // Offline, the cached list is read back, but responseMemberList is left unchanged.
            if (!CrossConnectivity.Current.IsConnected)
            {
                response = RealmManager.GetObject<ProfileListResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.ProfileListAPITag.ToString()));
            }
            else
            {
                await Task.Factory.StartNew(() =>
                {
                    // The request runs synchronously inside the background task;
                    // CallProfileListAPI turns any exception into null.
                    response = CallProfileListAPI();
                    try
                    {
                        if (response?.ListModel != null)
                        {
                            // Groups with a null Profiles list are dropped as well, since
                            // null?.Count > 0 evaluates to false.
                            responseMemberList = response.ListModel.Member.ToList<MemberList>().Where(x => x.Profiles?.Count > 0).Select(y => y).ToList();
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                });
            }

            // Any non-null response is written to Realm, including one just read from the cache
            // while offline.
            if (response != null)
            {
                RealmManager.Add(response);
            }

            // Called on every path, so a failed fetch still completes, with the state from the
            // previous call.
            completion();
        }

        #endregion

        #region CallSwitchProfileAPI

        public async void CallSwitchProfile(string profileId, Action<ProfileResponseModel> completion)
        {

            ProfileResponseModel response = null;

            if (!CrossConnectivity.Current.IsConnected)
            {
                response = RealmManager.GetObject<ProfileResponseModel>(SharedAppManager.Instance.GetDatabaseTag(profileId));
                switchResponseModel = response;
            }
            else
            {
                await Task.Factory.StartNew(() =>
                {
                    response = CallSwitchProfileAPI(profileId);
                });
                // Language strings are fetched only after a successful online switch; the offline
                // path skips this.
                if (response != null)
                {
                    switchResponseModel = response;
                    RealmManager.Add(response);
                    LanguageStringsViewModel languageStringsViewModel = new LanguageStringsViewModel();
                    LanguageStringsResponseModel languageResponse = await languageStringsViewModel.FetchAndUpdateLanguageStrings();
                    if (languageResponse != null)
                    {
                        SharedAppManager.Instance.SetLangStrings(languageResponse.LanguageStrings);
                    }
                }
            }


            // Receives null when neither the cache nor the server produced a response.
            completion(response);
        }

        public void FilterSearchResults(int index, string text, Action completion)
        {
            // The comparison ignores case by upper-casing both sides, so text "ab" matches the
            // title "Lab Test"; index must be within responseMemberList.
            filteredProfileList = responseMemberList[index].Profiles.Where(q => q.Title.ToUpper().Contains(text.ToUpper())).ToList();
            completion();
        }

        public void CheckCurrentProfileId(Action action)
        {
            // Expects the list to be cached already, because response and ListModel are
            // dereferenced without null checks.
            ProfileListResponse response = RealmManager.GetObject<ProfileListResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.ProfileListAPITag));

            var memberList = response.ListModel.Member.ToList<MemberList>().Where(x => x.Profiles?.Count > 0).Select(y => y).ToList();
            foreach (var yearItem in memberList)
            {
                foreach (var monthItem in yearItem.Profiles)
                {
                    if (monthItem.Id == LastId)
                    {
                        // Every profile goes through its own RealmManager.Update call, so n
                        // profiles mean n update calls.
                        RealmManager.Update(() => monthItem.IsCurrentProfile = true);
                    }
                    else
                    {
                        RealmManager.Update(() => monthItem.IsCurrentProfile = false);
                    }
                }
            }
            action();
        }
        #endregion

        #region Private Methods

        private ProfileListResponse CallProfileListAPI()
        {
            try
            {
                Dictionary<string, string> additionalHeaders = new Dictionary<string, string>
                {
                    { "Authorization", SharedAppManager.Instance.AccessToken},
                    {"CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId}
                };

                // The GET carries the access token and the customer licence id as headers; the
                // user name is formatted into the URL.
                var response = RequestHelper.GetResponse<ProfileListResponse>(new RequestParams()
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + String.Format(AppAPI.ProfileListUrl, SharedAppManager.Instance.UserName),
                    AdditionalHeaders = additionalHeaders,
                    Method = eHttpMethod.GET,
                    ContentType = eContentType.JSON
                }, false, null);
                // This tag is the same key that the offline branch of GetProfileList and the cache
                // readers use.
                response.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.ProfileListAPITag.ToString());
                return response;
            }
            catch (Exception ex)
            {
                return null;
            }

        }

        #endregion


        #region UpdateCurrentProfileID
        /// <summary>
        /// Works like CheckCurrentProfileId but matches against the given id instead of LastId;
        /// profiles with that Id are marked current, and all others are cleared.
        /// </summary>
        public void UpdateCurrentProfileId(string id, Action action)
        {
            ProfileListResponse response = RealmManager.GetObject<ProfileListResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.ProfileListAPITag));

            var memberList = response.ListModel.Member.ToList<MemberList>().Where(x => x.Profiles?.Count > 0).Select(y => y).ToList();
            foreach (var yearItem in memberList)
            {
                foreach (var monthItem in yearItem.Profiles)
                {
                    if (monthItem.Id == id)
                    {
                        RealmManager.Update(() => monthItem.IsCurrentProfile = true);
                    }
                    else
                    {
                        RealmManager.Update(() => monthItem.IsCurrentProfile = false);
                    }
                }
            }
            action();
        }
        #endregion

        #region GetProfileListResponse
        /// <summary>
        /// Builds fresh MemberList copies that keep only profiles with a stored
        /// UnifiedAuditListDownloaded entry. For example, a group of three profiles with one
        /// downloaded yields a copy holding one profile. Groups with no downloaded profiles are
        /// still added, with no profiles.
        /// </summary>
        public void GetProfileListResponse(Action<List<MemberList>> action)
        {
            List<MemberList> memberLists = new List<MemberList>();
            var response = RealmManager.GetObject<ProfileListResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.ProfileListAPITag.ToString()));
            // With nothing cached, memberList is null and the callback receives an empty list.
            var memberList = response?.ListModel.Member.ToList<MemberList>().Where(x => x.Profiles?.Count > 0).Select(y => y).ToList();
            if (memberList != null)
            {
                foreach (var item in memberList)
                {
                    var member = new MemberList();
                    member.Value = item.Value;
                    member.FieldName = item.FieldName;

                    foreach (var profile in item.Profiles)
                    {
                        UnifiedAuditListDownloaded unifiedAuditListDownloaded = RealmManager.GetObject<UnifiedAuditListDownloaded>(SharedAppManager.Instance.GetProfileIdTag(profile.Id));
                        if (unifiedAuditListDownloaded != null)
                        {
                            member.Profiles.Add(profile);
                        }
                    }
                    memberLists.Add(member);
                }
            }
            action(memberLists);
        }

        #endregion

        #region Switch Profile

        private ProfileResponseModel CallSwitchProfileAPI(string profileId)
        {
            // Repeats the connectivity check, so a connection that drops after the caller's own
            // check still falls back to the cache.
            if (!CrossConnectivity.Current.IsConnected)
            {
                return RealmManager.GetObject<ProfileResponseModel>(SharedAppManager.Instance.GetDatabaseTag(profileId));
            }
            else
            {
                try
                {
                    Dictionary<string, string> additionalHeaders = new Dictionary<string, string>
                {
                    { "Authorization", SharedAppManager.Instance.AccessToken},
                    {"CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId}
                };

                    // The profile id is sent as POST data, while the user name is formatted into
                    // the URL.
                    Dictionary<string, string> postData = new Dictionary<string, string>{
                { "ProfileId", profileId}
            };
                    var response = RequestHelper.GetResponse<ProfileResponseModel>(new RequestParams()
                    {
                        Url = SharedAppManager.Instance.GetMSABaseURL() + String.Format(AppAPI.SwitchProfileUrl, SharedAppManager.Instance.UserName),
                        AdditionalHeaders = additionalHeaders,
                        Method = eHttpMethod.POST,
                        PostData = postData
                    }, false, null);
                    // Keyed by the profile id, matching the offline lookup in CallSwitchProfile.
                    response.Tag = SharedAppManager.Instance.GetDatabaseTag(profileId);
                    return response;
                }
                catch (Exception ex)
                {
                    // Any failure, including a null response before its Tag is set, comes back as
                    // null.
                    return null;
                }
            }
        }

        #endregion
    }
}
