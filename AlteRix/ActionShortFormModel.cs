/*
 * Stores an action's short form in Realm and exchanges it as JSON. Only the members marked
 * [JsonProperty] are serialized, because the class opts in. The unmarked members (offline id,
 * attachments, timestamps) live only in the local store. GetErrorTitle builds a numbered,
 * localised error message headed by the record type and title. GetFieldValue turns a named field
 * into display text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ActionShortFormModel : RealmObject
    {
        [JsonProperty]
        public IList<DetailFieldsModel> Fields { get; }

        [JsonProperty]
        public IList<Transition> Transitions { get; }

        [JsonProperty]
        public IList<ActionsGridItemModels> Actions { get; }

        [JsonProperty]
        public PropertiesModel Properties { get; set; }

        [JsonProperty]
        public StateModel State { get; set; }

        [JsonProperty]
        public int VersionItemId { get; set; }

        /// <summary>
        /// These members have no [JsonProperty], so OptIn serialization skips them and they are
        /// never read from or written to JSON.
        /// </summary>
        public string offlineId { get; set; }
        public string InternalId { get; set; }
        public IList<AuditDetailAttachments> MediaAttachments { get; }
        public IList<AuditDetailAttachments> RemovedMediaAttachments { get; }
        public RecordLastUpdatedModel DetailLastUpdated { get; set; }
        public string LastDownloadedTime { get; set; }
        public string MobileUpdatedDateTime { get; set; }

        public string GetErrorTitle(List<ErrorsModel> errorList)
        {
            // PlainValue is read first; ValueStr below is used only when PlainValue is null or
            // empty.
            string type = Fields.ToList().Find(x => x.Name == DatafieldName.Title)?.PlainValue;
            string recordType = Fields.ToList().Find(x => x.Name == DatafieldName.RecordType)?.PlainValue;

            if (string.IsNullOrEmpty(type))
            {
                // The empty catch covers a matching field whose Value is null, which the ?. does
                // not guard; type then stays as it was.
                try
                {
                    type = Fields.ToList().Find(x => x.Name == DatafieldName.Title)?.Value.ValueStr;
                }
                catch { }
            }
            if (string.IsNullOrEmpty(recordType))
            {
                try
                {
                    recordType = Fields.ToList().Find(x => x.Name == DatafieldName.RecordType)?.Value.ValueStr;
                }
                catch { }
            }
            string messageString = "";
            // A missing record type is passed as empty text; a null type is rendered by
            // string.Format as empty too.
            messageString += string.Format(DisplayStrings.Audit.AuditActionFindingError.Localised(), recordType ?? "", type);
            messageString += "\n";
            // Two errors with messages A and B give the header, then "1. A", a newline and "2. B",
            // with no newline at the end.
            for (var i = 0; i < errorList.Count; i++)
            {
                // A null message leaves only the number and the dot.
                messageString += (i + 1) + ". " + errorList[i].Message?.Localised();
                if (i < (errorList.Count - 1))
                {
                    messageString += "\n";
                }
            }
            return messageString;
        }

        public string GetFieldValue(string fieldName)
        {
			try
			{
                // Only the first field whose name matches is used; later fields with the same name
                // are ignored.
                foreach (var item in Fields)
                {
                    string returnString = "";
                    if (item.Name == fieldName)
                    {
                        // A non-empty ValueList takes precedence over ValueStr; display names X
                        // and Y give "X,Y" with no space.
                        if (item.Value != null && item?.Value?.ValueList.Count > 0)                        
                        {
                            int i = 0;
                            foreach (var detail in item.Value.ValueList)
                            {
                                if (i != 0)
                                {
                                    returnString += ",";
                                }
                                returnString += detail.DisplayName;
                                // After the first item i stays 1, so every later item is preceded
                                // by a comma.
                                i = 1;
                            }
                        }
                        else if (item.Value != null && !string.IsNullOrEmpty(item.Value.ValueStr))
                        {
                            returnString = item.Value.ValueStr;
                        }
                        // A matching field with neither a list nor a string value returns an empty
                        // string.
                        return returnString;
                    }
                }
            }
			catch(Exception)
			{
                
			}
            // Reached when no field matches, or when an exception was swallowed, such as one from
            // a null ValueList.
            return "";
        }
    }
}
