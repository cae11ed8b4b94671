/*
 * Downloads the localised interface strings for the current user, hands them to SharedAppManager
 * and keeps a copy in SQLite keyed by user name and licence id. FetchAndUpdateLanguageStrings
 * passes the response list straight on and writes the rows itself. GetProfileLanguageStrings turns
 * the list into a key-to-text dictionary and leaves the write to its completion callback, which
 * gets the user name and licence id and matches InsertIntoTable's signature. Both delete the
 * user's old rows first and skip the write when that delete reports failure. The blocking request
 * runs on a thread-pool task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlteRix.Models;
using AlteRix.Services;
using System.Threading.Tasks;

namespace AlteRix
{
    public class LanguageStringsViewModel
    {
        private SharedAppManager sharedObject = SharedAppManager.Instance;
        private LanguageStrings languageStrings = new LanguageStrings();
        private SQLiteHelper sQLiteHelper = SQLiteHelper.getObject;
        public string UserName { get; set; }

        public LanguageStringsResponseModel GetLanguageStrings()
        {
            try
            {
                // The Platform header marks the request as coming from the mobile app; token and
                // licence id are read from SharedAppManager at call time.
                Dictionary<string, string> requestHeaders = new Dictionary<string, string> { { "Authorization", SharedAppManager.Instance.AccessToken }, { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId }, { "Platform", "Mobile" } };
                LanguageStringsResponseModel LanguageStrings = RequestHelper.GetResponse<LanguageStringsResponseModel>
                    (new RequestParams
                    {
                        Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.LaunguageString, SharedAppManager.Instance.UserName),
                        AdditionalHeaders = requestHeaders,
                        Method = eHttpMethod.GET,
                        ContentType = eContentType.JSON
                    }, false);
                return LanguageStrings;
            }
            catch (Exception e)
            {
                // Exceptions reach the caller; FetchAndUpdateLanguageStrings lets them escape,
                // while GetProfileLanguageStrings catches them.
                throw e;
            }
        }

        public async Task<LanguageStringsResponseModel> FetchAndUpdateLanguageStrings()
        {
            LanguageStringsResponseModel response = null;
            // The synchronous request runs on a worker thread so the caller's thread is not
            // blocked; the result comes back through the captured variable.
            await Task.Factory.StartNew(() =>
            {
                response = GetLanguageStrings();
            });
            // A null or empty string list leaves both the shared strings and the stored rows as
            // they were, but the response is still returned.
            if (response != null && response.LanguageStrings != null && response.LanguageStrings.Count > 0)
            {
                SharedAppManager.Instance.SetLangStrings(response.LanguageStrings);
                // Delete then insert, so stored strings exactly match the latest download instead
                // of merging with old keys.
                bool isUserExisted = languageStrings.IsLanguageStringsExist(SharedAppManager.Instance.UserName, SharedAppManager.Instance.CustomerLicenseId);
                if (isUserExisted)
                {
                    bool Deleted = languageStrings.DeleteLanguageStrings(SharedAppManager.Instance.UserName, SharedAppManager.Instance.CustomerLicenseId);
                    if (Deleted)
                    {
                        InsertIntoTable(SharedAppManager.Instance.UserName, SharedAppManager.Instance.CustomerLicenseId);
                    }
                }
                else
                {
                    InsertIntoTable(SharedAppManager.Instance.UserName, SharedAppManager.Instance.CustomerLicenseId);
                }
            }
            return response;
        }

        public List<LoginData> FetchLoginInfoFromDB(string username, string customerLicenseId)
        {
            List<LoginData> objLoginData = new List<LoginData>();

            if (sQLiteHelper.TableExists<LoginData>("LoginData"))
            {
                // Gives an empty list when the LoginData table does not exist yet.
                objLoginData = sQLiteHelper.QueryDatabase<LoginData>(string.Format("Select * from LoginData where UserName='{0}' and CustomerLicenseId='{1}'", EscapeSql(username), EscapeSql(customerLicenseId)));
            }

            return objLoginData;
        }

        public void InsertIntoTable(string userName, string customerLicenseId)
        {
            // Reads SharedAppManager.LangStrings rather than a parameter, so it must run after
            // SetLangStrings; each pair becomes one row stamped with local time.
            foreach (KeyValuePair<string, string> lang in SharedAppManager.Instance.LangStrings)
            {
                LanguageStrings Curent = new LanguageStrings()
                {
                    UserName = userName,
                    CustomerLicenseId = customerLicenseId,
                    Key = lang.Key,
                    Text = lang.Value,
                    DateTime = System.DateTime.Now
                };
                sQLiteHelper.InsertOrReplace<LanguageStrings>(Curent);
            }
        }

        public async Task<bool> GetProfileLanguageStrings(Action<string, string> completionBlock)
        {
            bool success = false;
            var response = new LanguageStringsResponseModel();
            try
            {
                // With no access token nothing is requested and the method returns false.
                if (!String.IsNullOrEmpty(sharedObject.AccessToken))
                {
                    await Task.Factory.StartNew(() =>
                    {
                        response = GetLanguageStrings();
                    });
                    System.Console.Write(response);
                    // An error list from the server means false, and the current strings are left
                    // unchanged.
                    if (response.Errors != null && response.Errors.Count != 0)
                    {
                        success = false;
                    }
                    else
                    {
                        if (response.LanguageStrings != null && response.LanguageStrings.Count > 0)
                        {
                            // ToDictionary throws if two entries share a key; the catch below then
                            // turns that into false before the callback runs.
                            sharedObject.SetLangStrings(response.LanguageStrings.ToDictionary(key => key.Key, value => value.Text));
                            bool isUserExisted = languageStrings.IsLanguageStringsExist(sharedObject.UserName, sharedObject.CustomerLicenseId);
                            if (isUserExisted)
                            {
                                bool Deleted = languageStrings.DeleteLanguageStrings(sharedObject.UserName, sharedObject.CustomerLicenseId);
                                if (Deleted)
                                {
                                    completionBlock?.Invoke(sharedObject.UserName, sharedObject.CustomerLicenseId);
                                }
                            }
                            else
                            {
                                completionBlock?.Invoke(sharedObject.UserName, sharedObject.CustomerLicenseId);
                            }

                        }
                        // True even when the server sent no strings at all; only reported errors
                        // or exceptions give false.
                        success = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is written to the console and becomes false.
                System.Console.Write(ex);
                success = false;
                return success;
            }
            return success;
        }

        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }
    }
}
