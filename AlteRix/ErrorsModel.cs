/*
 * Stores API error entries in Realm and adds two helpers over error lists: one checks whether the
 * first entry reports HTTP No Content, the other joins all messages into numbered, line-separated
 * text. Each helper has a List and an IList overload, so it binds on either static type.
 */
using Newtonsoft.Json;
using AlteRix;
using System.Net;
using System.Collections.Generic;

using Realms;





namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ErrorsModel: RealmObject
    {
        [JsonProperty]
        public string Code { get; set; 
        }
        [JsonProperty] 
        public string Message { get; set; 
        }
    }
    public static class ErrorModel_Extension
    {
        /// <summary>
        /// True only when the list is non-null and non-empty and its first code equals the enum
        /// name "NoContent", not the number 204; later entries are ignored.
        /// </summary>
        public static bool IsNoContentError(this List<ErrorsModel> list)
        {
            if (list !=null && list.Count > 0 && list[0].Code == HttpStatusCode.NoContent.ToString())
            {
                return true;
            }
            else
                return false;
        }
        public static bool IsNoContentError(this IList<ErrorsModel> list)
        {
            if (list != null && list.Count > 0 && list[0].Code == HttpStatusCode.NoContent.ToString())
            {
                return true;
            }
            else
                return false;
        }
        public static string GetErrorMessageWithNum(this List<ErrorsModel> errorList)
        {
            if (errorList == null)
            {
                return "";
            }
            else
            {
                string msg = "";
                // Example: messages A and B give "1. A\n2. B", with no newline after the last
                // entry. A null Message leaves only the number and period, and an empty list gives
                // "".
                for (int i = 0; i < errorList.Count; i++)
                {
                    msg = msg + (i + 1) + ". " + errorList[i].Message?.Localised();
                    if (i < errorList.Count - 1)
                    {
                        msg += "\n";
                    }
                }
                return msg;

            }
        }
        public static string GetErrorMessageWithNum(this IList<ErrorsModel> errorList)
        {
            if (errorList == null)
            {
                return "";
            }
            else
            {
                string msg = "";
                for (int i = 0; i < errorList.Count; i++)
                {
                    msg = msg + (i + 1) + ". " + errorList[i].Message?.Localised();
                    if (i < errorList.Count - 1)
                    {
                        msg += "\n";
                    }
                }
                return msg;

            }
        }
    }
}
