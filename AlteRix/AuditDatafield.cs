/*
 * Describes one audit form field as a Realm-stored object that Newtonsoft.Json reads and writes,
 * holding its settings, options, nested elements, child fields and answer. JSON carries only
 * members marked JsonProperty, and the Value member passes through a custom converter. A copy
 * constructor builds a new field from another's identity, flags, options and value. Two checks
 * walk the nested Elements to report whether they are answered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    /// <summary>
    /// OptIn means members without JsonProperty, such as ShowQuestion, IsFormModified and the two
    /// list fields, are left out of JSON.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AuditDatafield : RealmObject, DataField
    {
        [JsonProperty]
        public int? Id { get; set; }

        [JsonProperty]
        public bool ShowAttachments { get; set; } = false;

        [JsonProperty]
        public bool AttachmentsRequired { get; set; } = false;

        [JsonProperty]
        public IList<AuditDetailAttachments> Attachments { get; }

        [JsonProperty]
        public int? ParentElement_Id { get; set; }

        [JsonProperty]
        public IList<int?> ParentElementOption_Ids { get; }

        [JsonProperty]
        public string DataFieldGuid { get; set; }

        [JsonProperty]
        public int? DataFieldId { get; set; }

        [JsonProperty("FieldName")]
        public string FieldName { get; set; }

        [JsonProperty("FieldLabel")]
        public string FieldLabel { get; set; }

        [JsonProperty]
        public string FieldType { get; set; }

        [JsonProperty]
        public string PlaceHolder { get; set; }

        [JsonProperty]
        public int? MaximumCharLimit { get; set; }

        [JsonProperty]
        public bool IsMandatory { get; set; } = false;

        [JsonProperty]
        public bool IsEditable { get; set; } = false;

        [JsonProperty]
        public bool ReadOnly { get; set; } = false;

        [JsonProperty]
        public bool Confidential { get; set; } = false;

        [JsonProperty]
        public bool IsCore { get; set; } = false;

        [JsonProperty]
        public IList<CertificateOptions> SelectedCertifications { get; }

        [JsonProperty]
        public string SelectedPercentageOfTime { get; set; }

        [JsonProperty]
        public FormActionFields CertificationForm { get; set; }

        [JsonProperty]
        public ConsolidatedForm ConsolidatedForm { get; set; }

        [JsonProperty]
        public IList<ExternalCompanies> SelectedExternalCompanies { get; }

        [JsonProperty]
        public IList<Actions> GridActions { get; }

        [JsonProperty]
        public IList<Actions> RowActions { get; }

        [JsonProperty]
        public FormActionFields ManufacturingForm { get; set; }

        [JsonProperty]
        public FormActionFields TransportationForm { get; set; }

        [JsonProperty]
        public IList<AuditOptions> Options { get; }

        [JsonProperty]
        public StatusDataFieldDict Status { get; set; }

        [JsonProperty]
        public GeoLocationPlaceholder GeoLocationPlaceHolder { get; set; }

        public bool ShowQuestion { get; set; } = false;

        public bool IsFormModified { get; set; } = false;

        /// <summary>
        /// The answer goes to and from the JSON key "Value" through AuditDatafieldConverter rather
        /// than through default serialization.
        /// </summary>
        [JsonConverter(typeof(AuditDatafieldConverter))]
        [JsonProperty("Value")]
        public AuditDatafieldValues Value { get; set; }

        [JsonProperty]
        public bool IsAnswered { get; set; } = false;

        [JsonProperty]
        public bool IsHidden { get; set; } = false;
        /// <summary>
        /// Builds a new list on every read by casting each AuditOptions to RecordOptions, so adding
        /// to or removing from the result does not change Options.
        /// </summary>
        public IList<RecordOptions> _Options { get { return Options.ToList().ConvertAll(x => (RecordOptions)x); } }


        [JsonProperty]
        public IList<Element> Elements { get; }
        public List<Element> dammyElements = new List<Element>();

        [JsonProperty]
        public string InternalComments { get; set; }

        [JsonProperty]
        public string Comments { get; set; }

        [JsonProperty]
        public bool IsPendingAttachment { get; set; } = false;

        [JsonProperty]
        public string DisplayTitle { get; set; }

        [JsonProperty]
        public IList<AuditDatafield> Datafields { get; }
        public List<AuditDatafield> summarydammyElements = new List<AuditDatafield>();

        [JsonProperty]
        public bool AllowMultiple { get; set; } = false;

        [Preserve()]
        public AuditDatafield() : base()
        {
        }

        /// <summary>
        /// Copies only the field's id, name, label, type, the mandatory, editable and core flags,
        /// its options and its value; Id, Elements, Datafields, attachments and the other settings
        /// keep their defaults.
        /// </summary>
        public AuditDatafield(AuditDatafield field)
        {
            DataFieldId = field.DataFieldId;
            FieldName = field.FieldName;
            FieldLabel = field.FieldLabel;
            FieldType = field.FieldType;

            IsMandatory = field.IsMandatory;
            IsEditable = field.IsEditable;
            IsCore = field.IsCore;

            // Each option is rebuilt through the AuditOptions copy constructor rather than shared
            // with the source field.
            Options = new List<AuditOptions>();
            foreach (AuditOptions option in field.Options)
            {
                Options.Add(new AuditOptions(option));
            }
            // A null source value leaves Value null instead of building an empty one.
            if (field.Value != null)
                Value = new AuditDatafieldValues(field.Value);
        }

        /// <summary>
        /// Returns false at the first element whose own IsAllAnswered is false. An empty Elements
        /// list also gives false, because the flag starts false and is set only inside the loop;
        /// for example, one answered element gives true and zero elements give false.
        /// </summary>
        public Boolean IsAllAnswered()
        {
            var dammyStatus = false;
            foreach (var element in Elements)
            {
                if (element.IsAllAnswered())
                    dammyStatus = true;
                else
                    return false;
            }

            return dammyStatus;
        }

        /// <summary>
        /// Unlike IsAllAnswered, this checks only each element's IsAnswered flag, not its nested
        /// answers, and returns true for an empty Elements list.
        /// </summary>
        public Boolean IsAllFiledEntered()
        {
            foreach (var element in Elements)
            {
                if (!element.IsAnswered)
                    return false;
            }
            return true;
        }
    }
}
