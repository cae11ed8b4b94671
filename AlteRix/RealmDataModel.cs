using System.Collections.Generic;
using Realms;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;


namespace AlteRix
{
    /// <summary>
    /// Only members marked JsonProperty take part in JSON. Preserve keeps every member from being
    /// stripped by the linker, because Realm and Json.NET reach them by reflection.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    [Preserve(AllMembers = true)]
    public class UnifiedAuditSections : RealmObject
    {
        [JsonProperty]
        public string SectionID { get; set; }

        [JsonProperty]
        public string DisplayName { get; set; }

        /// <summary>
        /// Datafield is a merge of AuditFormFieldMapper.ItemID and ResponseHeader.ResponseHeaderID
        /// </summary>
        [JsonProperty]
        public IList<AuditDatafield> DataFields { get; }

        /// <summary>
        /// The list of secions in the current audit
        /// </summary>
        /// <value>The sections.</value>
        [JsonProperty]
        public IList<AuditDatafield> Sections { get; }

        /// <summary>
        /// This has no JsonProperty, so under opt-in serialization Realm stores it but JSON never
        /// reads or writes it. Null means no value was set, which a plain bool like IsCompleted
        /// cannot express.
        /// </summary>
        public bool? sectionCompleted { get; set; }

        [JsonProperty]
        public bool IsCompleted { get; set; }

        /// <summary>
        /// Gets or sets the payment.
        /// </summary>
        /// <value>The payment.</value>
        [JsonProperty]
        public Payment Payment { get; set; }

        /// <summary>
        /// Realm creates instances through this parameterless constructor when it reads objects
        /// back, so it has to stay.
        /// </summary>
        public UnifiedAuditSections() { }

        /// <summary>
        /// The parameters share the property names, so the this. prefix is what makes these
        /// assignments reach the properties instead of the parameters themselves.
        /// </summary>
        public UnifiedAuditSections(string SectionID, string DisplayName)
        {
            this.SectionID = SectionID;
            this.DisplayName = DisplayName;
        }
    }

    /// <summary>
    /// Errors, like the other Realm lists here, has no setter, so entries are added to the list it
    /// returns rather than replacing it.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    [Preserve(AllMembers=true)]
    public class PaymentDetail : RealmObject
    {

        /// <summary>
        /// Gets or sets the type of the result.
        /// </summary>
        /// <value>The type of the result.</value>
        [JsonProperty]
        public string ResultType { get; set; }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>The message.</value>
        [JsonProperty]
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the payment.
        /// </summary>
        /// <value>The payment.</value>

        [JsonProperty]
        public Payment Payment { get; set; }

        /// <summary>
        /// Gets or sets the payment message.
        /// </summary>
        /// <value>The payment message.</value>

        [JsonProperty]
        public string PaymentMessage { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [payment done at web].
        /// </summary>
        /// <value><c>true</c> if [payment done at web]; otherwise, <c>false</c>.</value>

        [JsonProperty]
        public bool PaymentDoneAtWeb { get; set; }

        /// <summary>
        /// Gets or sets the errors.
        /// </summary>
        /// <value>The errors.</value>
        [JsonProperty]
        public IList<ErrorsModel> Errors { get; }
    }

    /// <summary>
    /// Both UnifiedAuditSections and PaymentDetail hold this as a link. Amount and AmountText are
    /// separate fields, and nothing here keeps them in step.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    [Preserve(AllMembers = true)]
    public class Payment : RealmObject
    {
        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>The status.</value>
        [JsonProperty]
        public string Status { get; set; }

        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        /// <value>The display name.</value>
        [JsonProperty]
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the amount text.
        /// </summary>
        /// <value>The amount text.</value>
        [JsonProperty]
        public string AmountText { get; set; }

        /// <summary>
        /// Gets or sets the currency code.
        /// </summary>
        /// <value>The currency code.</value>
        [JsonProperty]
        public string CurrencyCode { get; set; }

        /// <summary>
        /// Gets or sets the amount.
        /// </summary>
        /// <value>The amount.</value>
        [JsonProperty]
        public double Amount { get; set; }

        /// <summary>
        /// Gets or sets the client token.
        /// </summary>
        /// <value>The client token.</value>
        [JsonProperty]
        public string ClientToken { get; set; }

        /// <summary>
        /// Gets or sets the fields.
        /// </summary>
        /// <value>The fields.</value>
        [JsonProperty]
        public IList<Field> Fields { get; }
    }

    [JsonObject(MemberSerialization.OptIn)]
    [Preserve(AllMembers = true)]
    public class PaymentFields : RealmObject
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        [JsonProperty]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        [JsonProperty]
        public string Value { get; set; }
    }
}
