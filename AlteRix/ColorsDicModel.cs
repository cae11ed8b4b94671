/*
 * Holds a flat set of named string values that the Realm database stores and Json.NET reads and
 * writes as a single JSON object. No method or check runs on them, so anything assigned here is
 * stored and serialized as it is.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using Realms;

namespace AlteRix

{
    /// <summary>
    /// With opt-in serialization, Json.NET handles only members marked with JsonProperty. Every
    /// property below carries the attribute, so all 36 take part. No names are given, so each JSON
    /// key is exactly the property name, underscores and casing included: the first property maps
    /// to the key "Text_Primary", not "textPrimary".
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ColorsDicModel : RealmObject
    {

        /// <summary>
        /// Because the class derives from RealmObject, Realm persists these public get/set string
        /// properties. A string may be null, so a JSON object that lacks a key leaves that property
        /// null.
        /// </summary>
        [JsonProperty]
        public string Text_Primary { get; set; }

        [JsonProperty]
        public string Page_Background { get; set; }

        [JsonProperty]
        public string Page_Background1 { get; set; }

        [JsonProperty]
        public string Input_Border { get; set; }

        [JsonProperty]
        public string Placeholder_Text { get; set; }

        [JsonProperty]
        public string Text_Secondary { get; set; }

        [JsonProperty]
        public string Accordion_Header_Background { get; set; }

        [JsonProperty]
        public string Accordion_Header_Border { get; set; }

        [JsonProperty]
        public string Home_Menu_Background { get; set; }

        [JsonProperty]
        public string Active_Icon { get; set; }

        [JsonProperty]
        public string Due_Record { get; set; }

        [JsonProperty]
        public string Overdue_Card_Icon { get; set; }

        [JsonProperty]
        public string Overdue_Text { get; set; }

        [JsonProperty]
        public string Mic_Background_Mobile { get; set; }

        [JsonProperty]
        public string Success_Color { get; set; }

        [JsonProperty]
        public string Section_Shortcut_Background { get; set; }

        [JsonProperty]
        public string Filter_Bar_Background { get; set; }

        [JsonProperty]
        public string Table_Header_Background { get; set; }

        [JsonProperty]
        public string CTA_Text1 { get; set; }

        [JsonProperty]
        public string CTA_Text2 { get; set; }

        [JsonProperty]
        public string CTA_Text3 { get; set; }

        [JsonProperty]
        public string CTA_Text4 { get; set; }

        [JsonProperty]
        public string CTA_Primary { get; set; }

        [JsonProperty]
        public string CTA_Secondary { get; set; }

        [JsonProperty]
        public string CTA_Supportive { get; set; }

        [JsonProperty]
        public string CTA_Mobile { get; set; }

        [JsonProperty]
        public string CTA_Border { get; set; }

        /// <summary>
        /// The properties are plain strings with no format rule. An empty or malformed value is
        /// accepted and stored unchanged, so code that reads these values must handle it.
        /// </summary>
        [JsonProperty]
        public string Status_Preliminary { get; set; }

        [JsonProperty]
        public string Status_InDecision { get; set; }

        [JsonProperty]
        public string Status_Completing { get; set; }

        [JsonProperty]
        public string Status_Live { get; set; }

        [JsonProperty]
        public string Status_Finished { get; set; }

        [JsonProperty]
        public string Status_Terminated { get; set; }

        [JsonProperty]
        public string Status_Archived { get; set; }

        [JsonProperty]
        public string Status_Border { get; set; }

        /// <summary>
        /// Numbered suffixes such as Text1 and Text2 are separate properties and separate JSON
        /// keys. Renaming any property changes its JSON key, so payloads that use the old name stop
        /// filling it.
        /// </summary>
        [JsonProperty]
        public string Status_Text1 { get; set; }

        [JsonProperty]
        public string Status_Text2 { get; set; }
    }
}
