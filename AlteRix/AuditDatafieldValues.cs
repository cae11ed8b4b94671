/*
 * Defines the Realm-stored value of an audit data field as a tagged union, along with the
 * attachment and location types it can carry. The integer kind tag in AuditDatafieldValues says
 * which of its many value members holds the data. Each single-argument constructor sets that tag
 * and fills the matching member, and the copy constructors duplicate an existing value.
 * IsNotNullOrEmpty reads the tag to pick which member to test for content. Under the opt-in JSON
 * setting, Newtonsoft.Json writes only members marked JsonProperty.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    [JsonObject(MemberSerialization.OptIn)]
    public class DataFieldCAPAttachmentListItem : RealmObject
    {
        [JsonProperty]
        public int? DocumentAttachmentID { get; set; }
        [JsonProperty]
        public string Description { get; set; }
        [JsonProperty]
        public string AttachmentURI { get; set; }
        [JsonProperty]
        public string FileContent { get; set; }
        /// <summary>
        /// These two flags have no JsonProperty, so opt-in serialization leaves them out of the
        /// JSON and they live only in the Realm record. Both start false.
        /// </summary>
        public bool IsOffline { get; set; } = false;
        public bool IsDeleted { get; set; } = false;

        public DataFieldCAPAttachmentListItem()
        { }

        /// <summary>
        /// Copies member by member, including the local IsOffline and IsDeleted flags. The strings
        /// are shared references, which is harmless because strings are immutable.
        /// </summary>
        public DataFieldCAPAttachmentListItem(DataFieldCAPAttachmentListItem item)
        {
            this.DocumentAttachmentID = item.DocumentAttachmentID;
            this.Description = item.Description;
            this.AttachmentURI = item.AttachmentURI;
            this.FileContent = item.FileContent;
            this.IsOffline = item.IsOffline;
            this.IsDeleted = item.IsDeleted;
        }
    }
    [JsonObject(MemberSerialization.OptIn)]
    public class GeoLocation : RealmObject
    {
        /// <summary>
        /// Coordinates are held as text, not numbers, and both are serialized.
        /// </summary>
        [JsonProperty]
        public string Latitude {  get; set; }
        [JsonProperty]
        public string Longitude { get; set; }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class AuditDatafieldValues : RealmObject
    {
        /// <summary>
        /// The kind tag is stored as a plain int, and Preserve keeps members from being stripped by
        /// the linker. Read and write the tag through FieldTypeEnum.
        /// </summary>
        [Preserve(AllMembers = true)]
        public int FieldTypeEnumRaw { get; set; }

        /// <summary>
        /// Casts both ways with no range check, so a raw number with no matching enum member reads
        /// back unchanged.
        /// </summary>
        public DataFieldTypeEnum FieldTypeEnum {
            get => (DataFieldTypeEnum) FieldTypeEnumRaw;
            set => FieldTypeEnumRaw = (int) value;
        }

        [Preserve(AllMembers = true)]
        public DataFieldMeasureUnit DataFieldUnit { get; set; }
        [Preserve(AllMembers = true)]
        public DataFieldStatus ValueStatusInfo { get; set; }
        [Preserve(AllMembers = true)]
        public DataFieldDict ValueDict { get; set; }
        [Preserve(AllMembers = true)]
        public DataFieldChecklistDict ValueChecklistDict { get; set; }
        [Preserve(AllMembers = true)]
        public IList<DataFieldListItem> ValueList { get; }
        [Preserve(AllMembers = true)]
        public string ValueStr { get; set; }
        [Preserve(AllMembers = true)]
        public int ValueInt { get; set; }
        [Preserve(AllMembers = true)]
        public float ValueFloat { get; set; }
        [Preserve(AllMembers = true)]
        public bool ValueBool { get; set; }
        [Preserve(AllMembers = true)]
        public IList<string> StringList { get; }
        [Preserve(AllMembers = true)]
        public IList<int> IntList { get; }
        [Preserve(AllMembers = true)]
        public IList<DetailFieldOptionsModel> MSCategoryList { get; }
        [Preserve(AllMembers = true)]
        public IList<DataFieldCAPAttachmentListItem> CAPAttachmentList { get; }
        [Preserve(AllMembers = true)]
        public GeoLocation ValueGeoLocation { get; set; }
        /// <summary>
        /// These plain latitude and longitude strings are separate from ValueGeoLocation. The
        /// eFTLocation constructor fills only ValueGeoLocation.
        /// </summary>
        [Preserve(AllMembers = true)]
        public string ValueLatitude { get; set; }
        [Preserve(AllMembers = true)]
        public string ValueLongitude { get; set; }


        public AuditDatafieldValues()
        {
        }

        /// <summary>
        /// Copies the kind tag and every value member. Only ValueList gets new items, each cloned
        /// through the DataFieldListItem copy constructor, and only ValueStr gets a new string. The
        /// unit, status, dictionaries, location and the other lists end up as the same objects as
        /// in the source, so a change made through one is visible through the other. The source's
        /// ValueList must be non-null for the loop.
        /// </summary>
        public AuditDatafieldValues(AuditDatafieldValues value)
        {
            this.FieldTypeEnumRaw = value.FieldTypeEnumRaw;
            this.FieldTypeEnum = value.FieldTypeEnum;
            this.DataFieldUnit = new DataFieldMeasureUnit();
            this.DataFieldUnit = value.DataFieldUnit;
            this.ValueStatusInfo = new DataFieldStatus();
            this.ValueStatusInfo = value.ValueStatusInfo;
            this.ValueDict = new DataFieldDict();
            this.ValueDict = value.ValueDict;
            this.ValueChecklistDict = value.ValueChecklistDict;
            this.ValueGeoLocation = value.ValueGeoLocation;
            this.ValueList = new List<DataFieldListItem>();
            foreach (var item in value.ValueList)
            {
                DataFieldListItem _item = new DataFieldListItem(item);
                this.ValueList.Add(_item);
            }
            // string.Copy throws on null, so a null source string leaves ValueStr null.
            if (value.ValueStr != null)
            {
                this.ValueStr = string.Copy(value.ValueStr);
            }
            this.ValueInt = value.ValueInt;
            this.ValueFloat = value.ValueFloat;
            this.StringList = value.StringList;
            this.IntList = value.IntList;
            this.MSCategoryList = value.MSCategoryList;
            this.ValueBool = value.ValueBool;
            this.ValueLatitude = value.ValueLatitude;
            this.ValueLongitude = value.ValueLongitude;
            this.CAPAttachmentList = value.CAPAttachmentList;
        }

        /// <summary>
        /// The list-taking constructors keep the caller's list itself, not a copy.
        /// </summary>
        public AuditDatafieldValues(List<DataFieldListItem> list)
        {
            this.FieldTypeEnumRaw = (int)DataFieldTypeEnum.eFTList;
            this.ValueList = list;
        }

        public AuditDatafieldValues(List<DataFieldCAPAttachmentListItem> list)
        {
            this.FieldTypeEnumRaw = (int)DataFieldTypeEnum.eFTCAPAttachmentList;
            this.CAPAttachmentList = list;
        }

        public AuditDatafieldValues(string value)
        {
            this.FieldTypeEnumRaw = (int)DataFieldTypeEnum.eFTString;
            this.ValueStr = value;
        }

        public AuditDatafieldValues(int value)
        {
            this.FieldTypeEnumRaw = (int)DataFieldTypeEnum.eFTInt;
            this.ValueInt = value;
        }

        public AuditDatafieldValues(float value)
        {
            this.FieldTypeEnumRaw = (int)DataFieldTypeEnum.eFTFloat;
            this.ValueFloat = value;
        }

        public AuditDatafieldValues(bool value)
        {
            this.FieldTypeEnumRaw = (int)DataFieldTypeEnum.eFTBool;
            this.ValueBool = value;
        }

        public AuditDatafieldValues(DataFieldMeasureUnit value)
        {
            this.FieldTypeEnumRaw = (int)DataFieldTypeEnum.eFTMeasureUnit;
            this.DataFieldUnit = value;
        }

        public AuditDatafieldValues(DataFieldDict value)
        {
            this.FieldTypeEnumRaw = (int)DataFieldTypeEnum.eFTDict;
            this.ValueDict = value;
        }

        public AuditDatafieldValues(GeoLocation value)
        {
            this.FieldTypeEnumRaw = (int)DataFieldTypeEnum.eFTLocation;
            this.ValueGeoLocation = value;
        }

        /// <summary>
        /// Tagged eFTDict like the DataFieldDict constructor, so the tag alone cannot tell the two
        /// dictionary kinds apart. This is why IsNotNullOrEmpty accepts either dictionary member.
        /// </summary>
        public AuditDatafieldValues(DataFieldChecklistDict value)
        {
            this.FieldTypeEnumRaw = (int)DataFieldTypeEnum.eFTDict;
            this.ValueChecklistDict = value;
        }

        public AuditDatafieldValues(DataFieldStatus value)
        {
            this.FieldTypeEnumRaw = (int)DataFieldTypeEnum.eFTStatusInfo;
            this.ValueStatusInfo = value;
        }

        public AuditDatafieldValues(IList<string> value)
        {
            this.FieldTypeEnumRaw = (int)DataFieldTypeEnum.eFTStringList;
            this.StringList = value;
        }

        public AuditDatafieldValues(IList<int> value)
        {
            this.FieldTypeEnumRaw = (int)DataFieldTypeEnum.eFTIntList;
            this.IntList = value;
        }

        public AuditDatafieldValues(List<DetailFieldOptionsModel> value)
        {
            this.FieldTypeEnumRaw = (int)DataFieldTypeEnum.eFTMSCategoryList;
            this.MSCategoryList = value;
        }

        /// <summary>
        /// Decides whether a value has content by checking only the member that its kind tag
        /// selects. For example, new AuditDatafieldValues("") gives false, and new
        /// AuditDatafieldValues(new List&lt;string&gt;()) gives false because the count is zero.
        /// new AuditDatafieldValues(0) gives true.
        /// </summary>
        public static bool IsNotNullOrEmpty(AuditDatafieldValues value)
        {
            if (value == null)
            {
                return false;
            }
            switch (value.FieldTypeEnum)
            {
                case DataFieldTypeEnum.eFTList:
                    return value.ValueList != null && value.ValueList.Count > 0;
                case DataFieldTypeEnum.eFTStringList:
                    return value.StringList != null && value.StringList.Count > 0;
                case DataFieldTypeEnum.eFTIntList:
                    return value.IntList != null && value.IntList.Count > 0;
                case DataFieldTypeEnum.eFTMSCategoryList:
                    return value.MSCategoryList != null && value.MSCategoryList.Count > 0;
                case DataFieldTypeEnum.eFTCAPAttachmentList:
                    return value.CAPAttachmentList != null && value.CAPAttachmentList.Count > 0;
                case DataFieldTypeEnum.eFTString:
                    return !string.IsNullOrEmpty(value.ValueStr);
                case DataFieldTypeEnum.eFTDict:
                    // A dictionary kind counts as filled when either dictionary member is set.
                    // Their entries are not inspected.
                    return value.ValueDict != null || value.ValueChecklistDict != null;
                // Int, float, bool, measure unit, location, status and any other kind count as
                // filled whatever their value, so zero, false or a null unit still return true.
                default:
                    return true;
            }
        }
    }
}
