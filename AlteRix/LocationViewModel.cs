/*
 * Loads event types and locations for the current user, using the server when the device is online
 * and stored copies otherwise. Event types go through CaptureDataHandler (request, SQLite replace,
 * cached read), and results reach the caller through a completion callback. Locations are fetched
 * with a per-user database tag, stored through RealmManager and read back by the same tag.
 * SearchLocation filters a location list by space-separated terms.
 */
using System.Collections.Generic;
using AlteRix.Services;
using AlteRix.Models;
using System;
using System.Linq;
using Plugin.Connectivity;
using System.Threading.Tasks;

namespace AlteRix
{
    public class LocationViewModel
    {
        public LocationsDetailAPI headLocation;
        public LocationsInternalModel locationsModel;
        public List<EventTypes> eventData;


        /// <summary>
        /// async void, so the caller cannot await this; completion may fire after the method has
        /// already returned.
        /// </summary>
        public async void GetEventsAPI(Action<List<EventTypes>> completion)
        {
            IncidenceResponseModel IncidenceResponseModel = new IncidenceResponseModel();
            CaptureDataHandler captureEventHandler = new CaptureDataHandler();
            if (CrossConnectivity.Current.IsConnected)
            {
                await Task.Factory.StartNew(() =>
                {
                    IncidenceResponseModel = captureEventHandler.GetEvents();
                });

                // A fresh, non-empty server list replaces the SQLite cache and is passed on.
                if (IncidenceResponseModel != null && IncidenceResponseModel.EventTypes != null && IncidenceResponseModel.EventTypes.Count > 0)
                {
                    eventData = captureEventHandler.InsertData(IncidenceResponseModel);
                    completion(eventData);
                }
                else
                {
                    // Online but with a failed or empty fetch, the cache is used; if it is empty
                    // too, completion is never called.
                    var cachedEvents = captureEventHandler.FetchEventsData();
                    if (cachedEvents != null && cachedEvents.Count > 0)
                        completion(cachedEvents);
                }
            }
            else
            {
                // Offline, completion is always called, possibly with an empty list.
                completion(captureEventHandler.FetchEventsData());
            }


        }

        public async void GetLocationsApi()
        {
            // Offline does nothing, so earlier stored locations stay available through
            // GetLocationFromDB.
            if (CrossConnectivity.Current.IsConnected)
            {
                await Task.Factory.StartNew(() =>
                {
                    locationsModel = CallLocationsInternalApi();
                });
                RealmManager.Add<LocationsInternalModel>(locationsModel);
            }
        }

        public static LocationsInternalModel GetLocationFromDB()
        {
            // Looks up the record by the same tag CallLocationsInternalApi stamps on it.
            LocationsInternalModel locationsModel = RealmManager.GetObject<LocationsInternalModel>(SharedAppManager.Instance.GetDatabaseTag(Constants.LocationTag));
            return locationsModel;
        }

        private LocationsInternalModel CallLocationsInternalApi()
        {
            try
            {
                Dictionary<string, string> requestHeaders = new Dictionary<string, string> { { "Authorization", SharedAppManager.Instance.AccessToken }, { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId }, { "Platform", "Mobile" } };
                LocationsInternalModel locationsInternalModel = RequestHelper.GetResponse<LocationsInternalModel>(
                    new RequestParams
                    {
                        Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format("Locations?userName={0}", SharedAppManager.Instance.UserName),
                        AdditionalHeaders = requestHeaders,
                        Method = eHttpMethod.GET,
                        ContentType = eContentType.JSON
                    }, false);
                // The tag ties the stored record to the current user, so GetLocationFromDB can
                // find it again; any exception here or in the request returns null.
                locationsInternalModel.Tag = SharedAppManager.Instance.GetDatabaseTag(Constants.LocationTag);
                return locationsInternalModel;
            }
            catch (Exception)
            {
                return null;
            }
        }
        public static List<LocationsDetailAPI> SearchLocation(string searchString, List<LocationsDetailAPI> SubLocations)
        {
            // A blank or whitespace-only search gives no terms and so an empty result.
            searchString = searchString.Trim();
            string[] searchStrings = string.IsNullOrEmpty(searchString) ? new string[] { } : searchString.Split(new Char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            List<LocationsDetailAPI> resultSet = new List<LocationsDetailAPI>();
            if (SubLocations != null)
            {
                // Changes the caller's list in place: entries without a name are removed
                // permanently, which keeps the IndexOf below from meeting null.
                SubLocations.RemoveAll(item => item.Name == null);
                foreach (string item in searchStrings)
                {
                    // Case-insensitive substring match per term, with results added one after
                    // another: "main hall" against a location named "Main Hall" matches both terms
                    // and adds it twice.
                    IEnumerable<LocationsDetailAPI> results = SubLocations.Where(p => p.Name.IndexOf(item, StringComparison.OrdinalIgnoreCase) >= 0);
                    resultSet.AddRange(results);
                }
            }
            return resultSet.ToList();
        }
    }
}
