/*
 * Backs an editable form of audit data fields, reading values by row index and writing user edits
 * back into the same field objects. The caller's list is stored by reference, so every edit here
 * shows up in the caller's list too. Each write goes through RealmManager.Update so the persisted
 * field objects are changed inside its update call. Most setters share one pattern: check the
 * index, create a Value holder if there is none, then set the typed member. Category and location
 * readers turn stored ids back into breadcrumb models by looking them up in cached responses read
 * through RealmManager. A ViewOnly details type turns off selection and marks every cell
 * read-only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlteRix.Models;

namespace AlteRix {
    public class AuditAssociationViewModel {

        #region Variables

        /// <summary>
        /// Held by reference from the constructor; most indexed methods below treat a row index as
        /// a position in this list.
        /// </summary>
        public List<AuditDatafield> AuditDatafields;
        private DetailsType type;
        private int versionItemId;
        public int tag = -1;
        public List<LocationsDetailAPI> InternalLocationList = new List<LocationsDetailAPI>();
        public List<LocationsDetailAPI> ExternalLocationList = new List<LocationsDetailAPI>();

        #endregion
        #region Public Methods

        public AuditAssociationViewModel(List<AuditDatafield> auditDatafields, DetailsType type, int versionItemId)
        {
            AuditDatafields = auditDatafields;
            this.type = type;
            this.versionItemId = versionItemId;
        }

        /// <summary>
        /// Every type except ViewOnly allows selection; GetCellViewModel also uses this to set the
        /// read-only flag.
        /// </summary>
        public bool GetTableViewSelection() {
            return type != DetailsType.ViewOnly;
        }

        public int GetDataFieldsCount()
        {
            // Throws if the list was passed in as null, unlike the guarded readers below.
            return AuditDatafields.Count;
        }
        
        public int GetVersionItemId()
        {
            return versionItemId;
        }

        public AuditDatafield GetDataField(int index)
        {
            // No bounds check: an index outside the list throws.
            return AuditDatafields[index];
        }

        /// <summary>
        /// Returns an empty string when the row is out of range or has no value, but returns
        /// whatever ValueStr holds, null included, when a value exists.
        /// </summary>
        public string GetSelectedDateForPicker(int index)
        {
            var currentValue = "";

            if (AuditDatafields != null)
            {
               if (AuditDatafields != null)
                {
                    if (index < AuditDatafields.Count)
                    {
                        AuditDatafield dataField = AuditDatafields[index];

                        if (dataField != null)
                        {
                            if (dataField.Value != null)
                            {
                                currentValue = dataField.Value.ValueStr;
                            }
                        }
                    }
                }
            }
            return currentValue;
        }

        public ActionFindingDetailTVCellViewModel GetCellViewModel(int index) {
            // Out-of-range rows give null instead of throwing, so a table can ask for any row.
            if(AuditDatafields == null || index >= AuditDatafields.Count) {
                return null;
            }
            var field = AuditDatafields[index];
                     
                             
            var viewModel = new ActionFindingDetailTVCellViewModel(field, true);
            viewModel.IsFieldConfidentail = field.Confidential;
            // ViewOnly gives manualReadOnly = true; every other type leaves the cell editable.
            viewModel.manualReadOnly = !GetTableViewSelection();

            return viewModel;


        }

        #region ActionDetail 
        
         /// <summary>
         /// index picks the field and rowIndex picks one of its options; neither is bounds-checked.
         /// </summary>
         public string GetPickListNames(int index, int rowIndex)
        {
            string value = "";
            AuditOptions option = AuditDatafields[index].Options[rowIndex];
            value = option.DisplayValue;
            return value;
        }
        
        public int GetPickListNamesCount(int index)
        {
            return AuditDatafields[index].Options.Count;
        }
        
        /// <summary>
        /// Removes one entry from a multi-select value and clears IsChecked on any option with the
        /// same id, so the list and the option ticks stay in step.
        /// </summary>
        public void DeleteSelectedValue(int index,int cellIndex, Action completion)
        {

            try
            {
                if (AuditDatafields != null)
                {
                    if (AuditDatafields != null)
                    {
                        if (index < AuditDatafields.Count)
                        {
                            AuditDatafield dataField = AuditDatafields[index];
                            if (dataField.Value.ValueList.Count > cellIndex)
                            {
                                // The id is read before RemoveAt because removal shifts later
                                // entries; a null Id throws here and the catch skips the whole
                                // removal.
                                int Id = dataField.Value.ValueList[cellIndex].Id.Value;
                                RealmManager.Update(() => dataField.Value.ValueList.RemoveAt(cellIndex));
                                
                                
                                foreach (AuditOptions item in dataField.Options)
                                {
                                    if (item.Id == Id)
                                    {
                                        RealmManager.Update(() => item.IsChecked = false);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Called on every path, including out-of-range input and swallowed errors, so the
            // caller cannot tell whether anything was removed.
            completion?.Invoke();
        }
        
        public void UpdateSelectedCostAuditField(int index, string selectedValues)
        {
            if (AuditDatafields != null && AuditDatafields!= null)
            {
                if (index < AuditDatafields.Count)
                {
                    AuditDatafield dataField = AuditDatafields[index];
                    // Parsing uses the current culture; "12.5" stores 12.5f as the measure value,
                    // while text that fails to parse, such as an empty string, clears the field's
                    // value to null.
                    if(double.TryParse(selectedValues, out double costValue)) {
                        // The parsed double is narrowed to float to fit the measure unit.
                        DataFieldMeasureUnit  cost = new DataFieldMeasureUnit {Value = (float)costValue};
                        var fieldValues = new AuditDatafieldValues(cost);
                        RealmManager.Update(() => dataField.Value = fieldValues);
                    } else {
                        RealmManager.Update(() => dataField.Value = null);
                    }
                }
            }
        }
        
        public void UpdateSelectedFloatField(int index, string selectedValues)
        {
            if (AuditDatafields != null && AuditDatafields != null)
            {
                if (index < AuditDatafields.Count)
                {
                    AuditDatafield dataField = AuditDatafields[index];
                    // Same rule as the cost field: a parsable number replaces the value and
                    // anything else sets it to null.
                    if(float.TryParse(selectedValues, out float value)) {
                        var fieldValues = new AuditDatafieldValues(value);
                        RealmManager.Update(() => dataField.Value = fieldValues);
                    } else {
                        RealmManager.Update(() => dataField.Value = null);
                    }
                }
            }
        }

        public void UpdateSelectedStringField(int index, string selectedValues)
        {
            if (AuditDatafields != null && AuditDatafields != null)
            {
                if (index < AuditDatafields.Count)
                {
                    AuditDatafield dataField = AuditDatafields[index];

                    try {
                        // Fields of type DataFieldHtml are stored as HTML; if the conversion
                        // throws, the plain text is stored instead.
                        if(dataField.FieldType == "DataFieldHtml") {
                            selectedValues = selectedValues.ConvertPlainTextToHtml();
                        }
                    }catch(Exception) {

                    }

                    // The holder is created first so the ValueStr assignment that follows never
                    // dereferences null.
                    if (dataField.Value == null) {
                        var auditValues = new AuditDatafieldValues(selectedValues);
                        RealmManager.Update(() => dataField.Value = auditValues);
                    }
                    RealmManager.Update(() => dataField.Value.ValueStr = selectedValues);
                }
            }
        }
        
        /// <summary>
        /// Unlike UpdateValuesForDateField with an empty string, this keeps the Value object and
        /// only sets its ValueStr to null.
        /// </summary>
        public void ClearSelectedDateField(int index)
        {
            if (AuditDatafields != null && AuditDatafields != null)
            {
                if (index < AuditDatafields.Count)
                {
                    AuditDatafield dataField = AuditDatafields[index];
                    if (dataField.Value == null) {
                        var auditValues = new AuditDatafieldValues("");
                        RealmManager.Update(() => dataField.Value = auditValues);
                        RealmManager.Update(() => dataField.Value.ValueStr = null);
                    }
                    RealmManager.Update(() => dataField.Value.ValueStr = null);
                }
            }
        }
        
        public void UpdateSelectedBoolField(int index, bool isSelected)
        {
            if (AuditDatafields != null && AuditDatafields != null)
            {
                if (index < AuditDatafields.Count)
                {
                    AuditDatafield dataField = AuditDatafields[index];
                    // Same pattern as the other typed setters: create a holder when missing, then
                    // set the typed member.
                    if (dataField.Value == null) {
                        var auditValues = new AuditDatafieldValues(isSelected);
                        RealmManager.Update(() => dataField.Value = auditValues);
                    }
                    RealmManager.Update(() => dataField.Value.ValueBool = isSelected);
                }
            }
        }

        public void UpdateSelectedDecimalField(int index, float floatValue)
        {
            if (AuditDatafields != null && AuditDatafields != null)
            {
                if (index < AuditDatafields.Count)
                {
                    AuditDatafield dataField = AuditDatafields[index];
                    if (dataField.Value == null) {
                        var auditValues = new AuditDatafieldValues(floatValue);
                        RealmManager.Update(() => dataField.Value = auditValues);
                    }
                    RealmManager.Update(() => dataField.Value.ValueFloat = floatValue);
                }
            }
        }

        public void UpdateSelectedWholeNumberField(int index, int intValue)
        {
            if (AuditDatafields != null && AuditDatafields != null)
            {
                if (index < AuditDatafields.Count)
                {
                    AuditDatafield dataField = AuditDatafields[index];
                    if (dataField.Value == null) {
                        var auditValues = new AuditDatafieldValues(intValue);
                        RealmManager.Update(() => dataField.Value = auditValues);
                    }
                    RealmManager.Update(() => dataField.Value.ValueInt = intValue);
                }
            }
        }


        /// <summary>
        /// Replaces any earlier selection wholesale; an empty list stores a value with an empty
        /// list, not null, and a null list throws.
        /// </summary>
        public void UpdateSelectedAuditField(int index, List<AuditOptions> selectedValues)
        {
            if (AuditDatafields != null && AuditDatafields != null)
            {
                if (index < AuditDatafields.Count)
                {
                    AuditDatafield dataField = AuditDatafields[index];

                    IList<DataFieldListItem> options = new List<DataFieldListItem>();
                    foreach (var values in selectedValues)
                    {
                        var item = new DataFieldListItem { DisplayName = values.DisplayValue, Id = values.Id };
                        options.Add(item);

                    }

                    // ToList gives the holder a List rather than the IList built above.
                    var fieldValues = new AuditDatafieldValues(options.ToList());

                    RealmManager.Update(() => dataField.Value = fieldValues);
                }
            }
        }

        /// <summary>
        /// The first argument is the option position and the second the field position, the
        /// opposite order from most methods here.
        /// </summary>
        public void UpdatePickListValues(int selectedIndexPath, int dataTypeIndex)
        {
            if (AuditDatafields != null && AuditDatafields != null)
            {
                if (dataTypeIndex < AuditDatafields.Count)
                {
                    AuditDatafield dataField = AuditDatafields[dataTypeIndex];
                    // Stores a single id/name pair, the single-choice form, unlike the list that
                    // UpdateSelectedAuditField stores.
                    var option = new DataFieldDict { Id = dataField.Options[selectedIndexPath].Id , DisplayName =  dataField.Options[selectedIndexPath].DisplayValue};
                    var fieldValues = new AuditDatafieldValues(option);
                    RealmManager.Update(() => dataField.Value = fieldValues);
                }
            }
        }
        
        /// <summary>
        /// Each breadcrumb id goes through Convert.ToInt32; if any conversion or the field lookup
        /// throws, nothing is written and the field keeps its old value.
        /// </summary>
        public void UpdateCategoryValues(List<BreadCrumModel> breadCrumModels, int index)
        {
            try
        	{
                IList<DataFieldListItem> options = new List<DataFieldListItem>();
                AuditDatafield dataField = GetDataField(index);

                foreach (BreadCrumModel response in breadCrumModels) {
                    int actualId = Convert.ToInt32(response.Id);

                    var item = new DataFieldListItem { Id = actualId, DisplayName = response.Name};
                    options.Add(item);
                }

                var fieldValues = new AuditDatafieldValues(options.ToList());

                RealmManager.Update(() => dataField.Value = fieldValues);
        	}
        	catch
        	{
        	}
        }
        
        /// <summary>
        /// Uses only the Row of the index path, otherwise the same as the integer overload.
        /// </summary>
        public void UpdateCategoryValues(List<BreadCrumModel> breadCrumModels, CIndexPath indexPath)
        {
            try
        	{
                IList<DataFieldListItem> options = new List<DataFieldListItem>();
                AuditDatafield dataField = GetDataField(indexPath.Row);

                foreach (BreadCrumModel response in breadCrumModels) {
                    int actualId = Convert.ToInt32(response.Id);

                    var item = new DataFieldListItem { Id = actualId, DisplayName = response.Name};
                    options.Add(item);
                }

                var fieldValues = new AuditDatafieldValues(options.ToList());

                RealmManager.Update(() => dataField.Value = fieldValues);
        	}
        	catch
        	{
        	}
        }

        /// <summary>
        /// Looks each stored id up in the cached category tree; ids missing from the cache give a
        /// null from Find, the property read throws, and that entry is dropped.
        /// </summary>
        public List<BreadCrumModel> GetCategoriesValue(int index)
        {
            var returnList = new List<BreadCrumModel> ();
            AuditDatafield dataField = AuditDatafields[index];
            AuditDatafieldValues values = dataField.Value;
            if (values != null && values.ValueList != null) {
                IList<DataFieldListItem> options = values.ValueList;
                // With no cached category response the result is an empty list even when the field
                // holds ids.
                var dbModel = RealmManager.GetObject<CategoryResponse> (SharedAppManager.Instance.GetDatabaseTag (Constants.CategoriesTag));
                if (dbModel != null) {
                    var locationList = dbModel.ConvertTolocationsDetail ();
                    foreach (var _item in options) {
                        try {
                            var r = locationList.Find (x => x.Id == _item.Id);
                            var breadModel = new BreadCrumModel {
                                Name = r.Name,
                                Id = r.Id,
                                ParentId = r.ParentId,
                                Type = r.Type,
                                IsSelectable = true
                            };
                            returnList.Add (breadModel);
                        } catch (Exception) {

                        }
                    }
                }
            }
            return returnList;
        }
        
        /// <summary>
        /// Same lookup as the integer overload, with the field chosen by the Row of the index path.
        /// </summary>
        public List<BreadCrumModel> GetCategoriesValue(CIndexPath indexPath)
        {
            var returnList = new List<BreadCrumModel> ();
            AuditDatafield dataField = GetDataField(indexPath.Row);
            AuditDatafieldValues values = dataField.Value;
            if (values != null && values.ValueList != null) {
                IList<DataFieldListItem> options = values.ValueList;
                var dbModel = RealmManager.GetObject<CategoryResponse> (SharedAppManager.Instance.GetDatabaseTag (Constants.CategoriesTag));
                if (dbModel != null) {
                    var locationList = dbModel.ConvertTolocationsDetail ();
                    foreach (var _item in options) {
                        try {
                            var r = locationList.Find (x => x.Id == _item.Id);
                            var breadModel = new BreadCrumModel {
                                Name = r.Name,
                                Id = r.Id,
                                ParentId = r.ParentId,
                                Type = r.Type,
                                IsSelectable = true
                            };
                            returnList.Add (breadModel);
                        } catch (Exception) {

                        }
                    }
                }
            }
            return returnList;
        }
        
        /// <summary>
        /// Same mapping, but against the cached tree response filtered by nodeType, so ids of
        /// another node type are dropped.
        /// </summary>
        public List<BreadCrumModel> GetSelectedValues(CIndexPath indexPath, string nodeType)
        {
            var returnList = new List<BreadCrumModel> ();
            AuditDatafield dataField = GetDataField(indexPath.Row);
            AuditDatafieldValues values = dataField.Value;
            if (values != null && values.ValueList != null) {
                IList<DataFieldListItem> options = values.ValueList;
                var dbModel = RealmManager.GetObject<GetTreeResponse> (SharedAppManager.Instance.GetDatabaseTag (Constants.GetTreeTag));
                if (dbModel != null) {
                    var locationList = dbModel.ConvertTolocationsDetail(nodeType);
                    foreach (var _item in options) {
                        try {
                            var r = locationList.Find (x => x.Id == _item.Id);
                            var breadModel = new BreadCrumModel {
                                Name = r.Name,
                                Id = r.Id,
                                ParentId = r.ParentId,
                                Type = r.Type,
                                IsSelectable = true
                            };
                            returnList.Add (breadModel);
                        } catch (Exception) {

                        }
                    }
                }
            }
            return returnList;
        }

        /// <summary>
        /// An internal location is stored as a one-item list, the list form the multi-select fields
        /// use.
        /// </summary>
        public void UpdateInternalLocationValues(LocationFilterAPI internalLocation, int index)
        {
            try
        	{
                IList<DataFieldListItem> options = new List<DataFieldListItem>();
                AuditDatafield dataField = GetDataField(index);
                var item = new DataFieldListItem { Id = internalLocation.Id, DisplayName = internalLocation.Name};
                options.Add(item);

                var fieldValues = new AuditDatafieldValues(options.ToList());

                RealmManager.Update(() => dataField.Value = fieldValues);
        	}
        	catch
        	{
        	}
        }

        /// <summary>
        /// An external location is stored as a single id/name value instead of a list.
        /// </summary>
        public void UpdateExternalLocationValues(LocationFilterAPI externalLocation, int index)
        {
            try
        	{
                AuditDatafield dataField = GetDataField(index);
                DataFieldDict item = new DataFieldDict { Id = externalLocation.Id, DisplayName = externalLocation.Name};
                var fieldValues = new AuditDatafieldValues(item);

                RealmManager.Update(() => dataField.Value = fieldValues);
        	}
        	catch
        	{
        	}
        }
        
        /// <summary>
        /// Null or empty text clears the whole value to null; any other text is stored in ValueStr.
        /// </summary>
        public void UpdateValuesForDateField(
            int index,
            string datePickerValue,
            Action completion)
        {
            if (AuditDatafields != null && AuditDatafields != null)
            {
                if (index < AuditDatafields.Count)
                {
                    AuditDatafield dataField = AuditDatafields[index];
                    // A holder is made first so the ValueStr branch never hits null, even though
                    // the empty-text branch then discards it.
                    if (dataField.Value == null) {
                        var auditValues = new AuditDatafieldValues(datePickerValue);
                        RealmManager.Update(() => dataField.Value = auditValues);
                    }
                    
                    if(String.IsNullOrEmpty(datePickerValue)) {
                        RealmManager.Update(() => dataField.Value = null);
                    }else {
                        RealmManager.Update(() => dataField.Value.ValueStr = datePickerValue);
                    }
                    
                    // Called only when the index is in range; out-of-range input never calls the
                    // callback.
                    completion();
                }
            }
        }
        
        /// <summary>
        /// Flattens the location tree depth-first, each parent followed by all its descendants, and
        /// writes each node's depth into Level on the objects passed in.
        /// </summary>
        public IList<LocationsDetailAPI> GetOrderedLocationList(List<LocationsDetailAPI> locationsList,int level) {
            List<LocationsDetailAPI> orderedList = new List<LocationsDetailAPI>();
            foreach(LocationsDetailAPI location in locationsList) {
                RealmManager.Update(() => location.Level = level);
                orderedList.Add(location);
                if(location.SubLocations.Count > 0) {
                    // For a top list [A, D] where A has child B and B has child C, the result is
                    // A(0), B(1), C(2), D(0).
                    orderedList.AddRange(GetOrderedLocationList(location.SubLocations.ToList(),level+1));
                }
            }
            return orderedList;
        }
        #endregion
        #endregion

    }
}
