/*
 * Persists an audit detail reply in Realm, keyed by Tag, and reports mandatory fields left empty.
 * CheckIfMandatoryFieldsFilled wraps the newline-separated labels from GetUnfilledMandatoryFields
 * in a localised prompt.
 */
using static AlteRix.DisplayStrings;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Realms;
using Newtonsoft.Json;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn), Preserve(AllMembers = true)]
    public class AuditDetailResponse : RealmObject
    {
        [JsonProperty]
        public AuditDetailModel AuditModel { get; set; }

        [JsonProperty]
        public string ResultType { get; set; }

        [JsonProperty]
        public string Message { get; set; }

        [JsonProperty]
        public IList<ErrorsModel> Errors { get; }

        /// <summary>
        /// Tag lacks JsonProperty, so deserialization leaves it unset; it is the Realm primary key.
        /// </summary>
        [PrimaryKey]
        public string Tag { get; set; }

        [JsonProperty]
        public string Username { get; set; }

        public string GetUnfilledMandatoryFields()
        {       
            var unFilledMandatoryFields = new StringBuilder();

            var mandatoryFields = new List<AuditDatafield>();

            // Only fields that are mandatory, editable and not hidden, and whose value fails
            // IsNotNullOrEmpty, are kept; this throws if AuditModel or DataFields is null.
            mandatoryFields = AuditModel.DataFields.Where(item => item.IsMandatory && item.IsEditable && !item.IsHidden && !AuditDatafieldValues.IsNotNullOrEmpty(item.Value)).ToList();
            
            foreach (var item in mandatoryFields)
            {
                unFilledMandatoryFields.AppendLine(item.FieldLabel);
            }

            return unFilledMandatoryFields.ToString();
        }

        public string CheckIfMandatoryFieldsFilled()
        {
            var unfilledMandatoryFields = GetUnfilledMandatoryFields();

            // An empty string means no field is unfilled, so null signals success.
            if (!string.IsNullOrEmpty(unfilledMandatoryFields))
            {
                string returnString = string.Format("{0}\n {1} {2}", Common.PleaseComplete.Localised(), unfilledMandatoryFields, Common.ToProceed.Localised());
                return returnString;
            }
            return null;
        }
    }
}
