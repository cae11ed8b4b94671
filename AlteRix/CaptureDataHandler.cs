/*
 * Gets the list of event types for the current user from the server and keeps a copy in SQLite,
 * keyed by the user name and customer licence id from SharedAppManager. GetEvents makes the
 * request, InsertData replaces the cached rows with the response, and FetchEventsData reads the
 * cache back. LocationViewModel.GetEventsAPI calls these in that order and reads the cache when
 * the request gives nothing.
 */
using System;
using System.Collections.Generic;
using AlteRix.Models;
using AlteRix.Services;

namespace AlteRix
{
    public class CaptureDataHandler
    {
        public EventTypes selectedEvent;
        private SQLiteHelper sQLiteHelper = SQLiteHelper.getObject;


        public IncidenceResponseModel GetEvents()
        {
            // Any exception from the request is caught and turned into null, so callers must treat
            // null as "no data" rather than expect an error.
            try
            {
                Dictionary<string, string> requestHeaders = new Dictionary<string, string> { { "Authorization", SharedAppManager.Instance.AccessToken }, { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId } };
                var incidenceResponse = RequestHelper.GetResponse<IncidenceResponseModel>
                (new RequestParams
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.GetEvents, SharedAppManager.Instance.UserName),
                    AdditionalHeaders = requestHeaders,
                    Method = eHttpMethod.GET,
                    ContentType = eContentType.JSON
                }, false);
                return incidenceResponse;

            }
            catch (Exception)
            {
                return null;
            }
        }

        public List<EventTypes> InsertData(IncidenceResponseModel IncidenceResponseModel)
        {
            List<EventTypes> additionalEventArray = new List<EventTypes>();

            // A null or empty response leaves the cache untouched and returns an empty list, so a
            // failed fetch never wipes the stored event types.
            if (IncidenceResponseModel != null && IncidenceResponseModel.EventTypes != null && IncidenceResponseModel.EventTypes.Count > 0)
            {
                // Only this user's and licence's rows are removed before reinserting, so types
                // dropped on the server disappear while other users' rows stay.
                if (sQLiteHelper.TableExists<EventTypes>("EventTypes"))
                {
                    sQLiteHelper.DeleteDataByQuery<EventTypes>(string.Format("Delete from EventTypes where UserName='{0}' and CustomerLicenseId='{1}'", EscapeSql(SharedAppManager.Instance.UserName), EscapeSql(SharedAppManager.Instance.CustomerLicenseId)));
                }

                foreach (IncidenceDetailsModel incidence in IncidenceResponseModel.EventTypes)
                {
                    var eventType = new EventTypes()
                    {
                        Key = incidence.Key,
                        Name = incidence.Name,
                        CustomerLicenseId = SharedAppManager.Instance.CustomerLicenseId,
                        UserName = SharedAppManager.Instance.UserName
                    };

                    sQLiteHelper.InsertOrReplace(eventType);
                    additionalEventArray.Add(eventType);

                }
            }

     
            return additionalEventArray;
        }


        public List<EventTypes> FetchEventsData()
        {
            List<EventTypes> event2Array = new List<EventTypes>();

            if (sQLiteHelper.TableExists<EventTypes>("EventTypes"))
            {
                // Only Key and Name are selected, so UserName and CustomerLicenseId on the
                // returned objects keep their default values; a missing table gives an empty list.
                event2Array = sQLiteHelper.QueryDatabase<EventTypes>(string.Format("Select Key,Name from EventTypes where UserName = '{0}' and CustomerLicenseId = '{1}'", EscapeSql(SharedAppManager.Instance.UserName), EscapeSql(SharedAppManager.Instance.CustomerLicenseId)));
            }

            return event2Array;
        }

        private static string EscapeSql(string value)
        {
            // Doubles single quotes so the value fits inside a quoted SQL literal, e.g. O'Neil
            // becomes O''Neil; null stays null, and string.Format writes that as an empty string.
            return value?.Replace("'", "''");
        }
    }
}
