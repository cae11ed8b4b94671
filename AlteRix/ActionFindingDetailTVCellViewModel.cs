/*
 * Wraps one DataField so its label, flags, attachments and typed Value can be read as display
 * text, booleans or lists, and lets its date value be written back. The constructor that takes a
 * segment and field type runs SetData, which stamps the value's FieldTypeEnum;
 * GetDisplayStringFromValue later switches on that same enum to choose a formatter, so the two
 * must agree. In the edit segment, and in the date update, writes go through RealmManager.Update.
 * The date update calls its completion callback on every path, including when an update throws.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace AlteRix
{
    public class ActionFindingDetailTVCellViewModel
    {
        public readonly DataField Datafield;
        private readonly Fields Field;
        /// <summary>
        /// Chooses which flag IsReadOnly consults: when true the field's IsEditable (negated),
        /// otherwise its ReadOnly flag.
        /// </summary>
        private bool fromisEditable;
        public string FieldTitle { get { return Datafield?.FieldLabel; } }
        public bool IsMandatory { get { return (bool)Datafield?.IsMandatory; } }
        public bool ReadOnly { get { return (bool)Datafield?.ReadOnly; } }
        public bool IsFieldConfidentail = false;
        public FormTypes formTypes;
        public bool IsEditable { get { return (bool)Datafield?.IsEditable; } }

        public string FieldType { get { return Datafield?.FieldType; } }

        public string FieldName { get { return Datafield?.FieldName; } }
        public string PlaceHolder { get { return Datafield?.PlaceHolder; } }
        public bool IsAttachmentsRequired { get { return (bool)Datafield?.AttachmentsRequired; } }

        public bool IsShowAttachments { get { return (bool)Datafield?.ShowAttachments; } }

        public IList<AuditDetailAttachments> AttachmentList { get { return Datafield?.Attachments; } }
        /// <summary>
        /// When set, IsReadOnly returns true before either field flag is looked at.
        /// </summary>
        public bool manualReadOnly = false;
        public ActionFindingDetailTVCellViewModel(DataField dataField, bool fromIsEditable = false)
        {

            Datafield = dataField;

            fromisEditable = fromIsEditable;
        }

        public ActionFindingDetailTVCellViewModel(Fields fields)
        {
            Field = fields;
        }

        /// <summary>
        /// The field is kept as is when it has no Value but has a label, and goes through SetData
        /// when it has a Value. A null dataField, or one with neither Value nor label, leaves
        /// Datafield null, so the Get methods fall back to their empty results.
        /// </summary>
        public ActionFindingDetailTVCellViewModel(DataField dataField, SegementedType segType, DataFieldTypeEnum fieldType, bool fromIsEditable = true)
        {
            if (dataField?.Value == null && dataField?.FieldLabel != null)
            {
                Datafield = dataField;
            }
            else if (dataField?.Value != null)
            {
                Datafield = SetData(dataField, segType, fieldType);
            }
            fromisEditable = fromIsEditable;
        }

        private bool IsReadOnly()
        {
            if (manualReadOnly) { return true; }
            else if (fromisEditable) { return !Datafield.IsEditable; }
            else { return (bool)Datafield?.ReadOnly; }
        }

        /// <summary>
        /// Returns the same object it was given, not a copy, after setting Value.FieldTypeEnum to
        /// fieldType. In the Edit segment the assignment is wrapped in RealmManager.Update;
        /// otherwise it is assigned directly. Types not listed, such as eFTBool, leave the enum
        /// unchanged.
        /// </summary>
        private DataField SetData(DataField data, SegementedType segType, DataFieldTypeEnum fieldType)
        {
            var updatedData = data;
            switch (fieldType)
            {

                case DataFieldTypeEnum.eFTString:
                    if (segType == SegementedType.Edit)
                        RealmManager.Update(() => updatedData.Value.FieldTypeEnum = DataFieldTypeEnum.eFTString);
                    else
                        updatedData.Value.FieldTypeEnum = DataFieldTypeEnum.eFTString;
                    break;
                case DataFieldTypeEnum.eFTMeasureUnit:
                    if (segType == SegementedType.Edit)
                        RealmManager.Update(() => updatedData.Value.FieldTypeEnum = DataFieldTypeEnum.eFTMeasureUnit);
                    else
                        updatedData.Value.FieldTypeEnum = DataFieldTypeEnum.eFTMeasureUnit;

                    break;

                case DataFieldTypeEnum.eFTFloat:
                    if (segType == SegementedType.Edit)
                        RealmManager.Update(() => updatedData.Value.FieldTypeEnum = DataFieldTypeEnum.eFTFloat);
                    else
                        updatedData.Value.FieldTypeEnum = DataFieldTypeEnum.eFTFloat;

                    break;

                case DataFieldTypeEnum.eFTSTatusInfo:
                    if (segType == SegementedType.Edit)
                        RealmManager.Update(() => updatedData.Value.FieldTypeEnum = DataFieldTypeEnum.eFTSTatusInfo);
                    else
                        updatedData.Value.FieldTypeEnum = DataFieldTypeEnum.eFTSTatusInfo;

                    break;
                case DataFieldTypeEnum.eFTDict:
                    if (segType == SegementedType.Edit)
                        RealmManager.Update(() => updatedData.Value.FieldTypeEnum = DataFieldTypeEnum.eFTDict);
                    else
                        updatedData.Value.FieldTypeEnum = DataFieldTypeEnum.eFTDict;

                    break;
                case DataFieldTypeEnum.eFTInt:
                    if (segType == SegementedType.Edit)
                        RealmManager.Update(() => updatedData.Value.FieldTypeEnum = DataFieldTypeEnum.eFTInt);
                    else
                        updatedData.Value.FieldTypeEnum = DataFieldTypeEnum.eFTInt;
                    break;
                case DataFieldTypeEnum.eFTList:
                    if (segType == SegementedType.Edit)
                        RealmManager.Update(() => updatedData.Value.FieldTypeEnum = DataFieldTypeEnum.eFTList);
                    else
                        updatedData.Value.FieldTypeEnum = DataFieldTypeEnum.eFTList;

                    // Marks as checked each of the field's options whose Id appears in the chosen
                    // ValueList. For example, options with Ids 1, 2 and 3 and a ValueList holding
                    // Id 2 check only option 2. Unlike the enum assignment, this always runs
                    // inside RealmManager.Update, whatever the segment.
                    if (updatedData.Value.ValueList != null)
                    {
                        var filterList = updatedData._Options.Where(y => updatedData.Value.ValueList.Any(z => z.Id == y.Id)).ToList();
                        RealmManager.Update(() => filterList.ForEach(x => x.IsChecked = true));
                    }
                    break;
            }

            return updatedData;
        }

        /// <summary>
        /// Returns an empty string when there is no field or no Value. Otherwise it picks a
        /// formatter by the value's FieldTypeEnum. Types without a case fall back to ValueStr,
        /// which may itself be null.
        /// </summary>
        public string GetDisplayStringFromValue()
        {
            var originalValue = "";
            if (Datafield != null && Datafield.Value != null)
            {
                var type = Datafield.Value?.FieldTypeEnum;
                switch (type)
                {
                    case DataFieldTypeEnum.eFTList:
                        originalValue = GetDisplayStringForArray(Datafield.Value.ValueList.ToList());
                        break;
                    case DataFieldTypeEnum.eFTDict:
                        originalValue = GetDisplayStringForPickList(Datafield.Value.ValueDict);
                        break;
                    case DataFieldTypeEnum.eFTMeasureUnit:
                        originalValue = GetDisplayStringForMesaureUnit(Datafield.Value.DataFieldUnit);
                        break;
                    case DataFieldTypeEnum.eFTFloat:
                        originalValue = Datafield.Value.ValueFloat.ToString();
                        break;
                    case DataFieldTypeEnum.eFTInt:
                        originalValue = Datafield.Value.ValueInt.ToString();
                        break;
                    case DataFieldTypeEnum.eFTSTatusInfo:
                        originalValue = GetDisplayStringForDisplayState(Datafield.Value.ValueStatusInfo);
                        break;
                    case DataFieldTypeEnum.eFTStringList:
                        originalValue = GetDisplayStringForStringArray(Datafield.Value.StringList.ToList());
                        break;
                    case DataFieldTypeEnum.eFTMSCategoryList:
                        originalValue = GetDisplayStringForOptionModelArray(Datafield.Value.MSCategoryList.ToList());
                        break;
                    default:
                        originalValue = Datafield?.Value?.ValueStr;
                        break;
                }
            }
            return originalValue;
        }

        /// <summary>
        /// Only a measure-unit value yields text here, through GetDisplayUnitString; every other
        /// type returns an empty string.
        /// </summary>
        public string GetUOMUnitValue()
        {
            var originalValue = "";
            if (Datafield != null && Datafield.Value != null)
            {
                var type = Datafield.Value?.FieldTypeEnum;
                switch (type)
                {
                    case DataFieldTypeEnum.eFTMeasureUnit:
                        originalValue = GetDisplayUnitString(Datafield.Value.DataFieldUnit);
                        break;
                }
            }
            return originalValue;
        }

        public DataFieldChecklistDict GetCheckListDisplayData()
        {
            return Datafield.Value.ValueChecklistDict;
        }

        /// <summary>
        /// Any exception while reading the list, for example a missing Value, is turned into an
        /// empty list, so callers always get a list back.
        /// </summary>
        public List<DataFieldCAPAttachmentListItem> GetCAPAttachmentListData()
        {
            try
            {
                return Datafield.Value.CAPAttachmentList.ToList();
            }
            catch (Exception)
            {
                return new List<DataFieldCAPAttachmentListItem>();
            }
        }

        public string GetTickBoxTitle()
        {
            return Datafield.FieldLabel;
        }

        /// <summary>
        /// True only when the value's type is eFTBool and ValueBool is true. A null ValueBool,
        /// another type or a missing Value all give false.
        /// </summary>
        public bool GetDisplayBoolFromValue()
        {
            bool originalValue = false;
            if (Datafield != null && Datafield.Value != null)
            {
                var type = Datafield.Value?.FieldTypeEnum;
                switch (type)
                {
                    case DataFieldTypeEnum.eFTBool:
                        originalValue = (Datafield.Value?.ValueBool) ?? false;
                        break;
                    default:
                        originalValue = false;
                        break;
                }
            }
            return originalValue;
        }

        public bool IsRichText()
        {
            bool originalValue = false;
            if (Datafield != null && Datafield.FieldType != null)
            {
                originalValue = (Datafield.FieldType.Equals("DataFieldHtml")) || (Datafield.FieldType.Equals("DataFieldHtml"));
            }
            return originalValue;
        }

        /// <summary>
        /// Prefixes each DisplayName with ", ", then strips the leading comma and surrounding
        /// spaces. For items "A" and "B": ", A, B" becomes " A, B" and then "A, B". A null or empty
        /// list gives "".
        /// </summary>
        private string GetDisplayStringForArray(List<DataFieldListItem> output)
        {
            string OriginalString = "";
            if (output != null)
            {
                foreach (var item in output)
                {
                    OriginalString += ", " + item.DisplayName;
                }
                OriginalString = OriginalString.TrimStart(',');
                OriginalString = OriginalString.Trim();
            }
            return OriginalString;
        }


        /// <summary>
        /// Same joining as GetDisplayStringForArray, applied to plain strings; for example, "x" and
        /// "y" give "x, y".
        /// </summary>
        private string GetDisplayStringForStringArray(List<string> output)
        {
            string OriginalString = "";
            if (output != null)
            {
                foreach (var item in output)
                {
                    OriginalString += ", " + item;
                }
                OriginalString = OriginalString.TrimStart(',');
                OriginalString = OriginalString.Trim();
            }
            return OriginalString;
        }

        /// <summary>
        /// Joins each option's Value the same way, with ", " between entries.
        /// </summary>
        private string GetDisplayStringForOptionModelArray(List<DetailFieldOptionsModel> output)
        {
            string OriginalString = "";
            if (output != null)
            {
                foreach (var item in output)
                {
                    OriginalString += ", " + item.Value;
                }
                OriginalString = OriginalString.TrimStart(',');
                OriginalString = OriginalString.Trim();
            }
            return OriginalString;
        }


        /// <summary>
        /// Gives the picked entry's DisplayName, or "" when the entry or its name is null.
        /// </summary>
        private string GetDisplayStringForPickList(DataFieldDict output)
        {
            string OriginalString = "";
            if (output != null && output.DisplayName != null)
            {
                OriginalString = output.DisplayName;
            }
            return OriginalString;
        }

        /// <summary>
        /// Appends the unit after a space when both are present: Value 5 with MeasureUnit "kg"
        /// gives "5 kg". With no MeasureUnit it gives "5", and with no Value it gives "".
        /// </summary>
        private string GetDisplayStringForMesaureUnit(DataFieldMeasureUnit output)
        {
            string OriginalString = "";
            if (output != null && output.Value != null && output.MeasureUnit != null)
            {
                OriginalString = output.Value.ToString() + " " + output.MeasureUnit;
            }
            else if (output != null && output.Value != null)
            {

                OriginalString = output.Value.ToString();
            }
            return OriginalString;
        }

        /// <summary>
        /// Returns the text of Unit.Value only when Unit and its Id are both set; otherwise it
        /// returns "".
        /// </summary>
        private string GetDisplayUnitString(DataFieldMeasureUnit output)
        {
            string OriginalString = "";
            if (output != null && output.Unit != null && output.Unit.Id != null)
            {
                OriginalString = output.Unit.Value.ToString();
            }
            return OriginalString;
        }

        /// <summary>
        /// Gives the status Name, or "" when the status or its name is null.
        /// </summary>
        private string GetDisplayStringForDisplayState(DataFieldStatus output)
        {
            string OriginalString = "";
            if (output != null && output.Name != null)
            {
                OriginalString = output.Name;
            }
            return OriginalString;
        }

        /// <summary>
        /// A missing Value is first created from the picker string, so the later ValueStr write has
        /// an object to set. A null picker string then clears Value altogether, even one just
        /// created. Any exception is swallowed, and the completion callback still runs.
        /// </summary>
        public void UpdateValuesForDateField(CIndexPath indexPath,string datePickerValue, Action completion)
        {
            try
            {
                if (Datafield.Value == null)
                {
                    var auditValues = new AuditDatafieldValues(datePickerValue);
                    RealmManager.Update(() => Datafield.Value = auditValues);
                }


                if (datePickerValue == null)
                {
                    RealmManager.Update(() => Datafield.Value = null);
                    completion();
                }
                else
                {
                    RealmManager.Update(() => Datafield.Value.ValueStr = datePickerValue);
                    completion();
                }
            }

            catch
            {
                completion();
            }
        }
    }
}
