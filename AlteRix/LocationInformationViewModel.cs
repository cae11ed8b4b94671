/*
 * Edits the data fields of one audit section, held in LocationAuditSectionModel and addressed by
 * their index in its DataFields list: pick-list choices, free text, and latitude and longitude
 * strings. Each change is written through RealmManager.Update. UpdateLocalMobileDateTime on the
 * injected updateMobileDateTime is called when a value is created or changed, so edits mark the
 * record as touched locally. The update, search and add methods for pick lists catch every
 * exception, so a failure such as a bad index is silently dropped. The text and coordinate setters
 * let exceptions pass to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlteRix;

namespace AlteRix
{
    public class LocationInformationViewModel
    {

        public UnifiedAuditSections LocationAuditSectionModel;
        UpdateMobileDateTime updateMobileDateTime;

        public LocationInformationViewModel(UpdateMobileDateTime updateMobileDateTime, UnifiedAuditSections _viewModel)
        {
            LocationAuditSectionModel = _viewModel;
            this.updateMobileDateTime = updateMobileDateTime;
        }

        /// <summary>
        /// Returns an edit-mode cell model of dictionary type only when the entry at index is an
        /// AuditDatafield; any other entry gives null.
        /// </summary>
        public ActionFindingDetailTVCellViewModel GetPickListValues(int index)
        {
            if (LocationAuditSectionModel.DataFields[index] is AuditDatafield dataField)
            {
                return new ActionFindingDetailTVCellViewModel((DataField)dataField, SegementedType.Edit, DataFieldTypeEnum.eFTDict);
            }
            else
                return null;
        }

        /// <summary>
        /// selectedIndexPath picks an option of the field at indexPath, and that option's Id and
        /// DisplayValue are copied into a new value that replaces the field's value. The timestamp
        /// is refreshed even when the same option was already chosen.
        /// </summary>
        public void UpdatePickListValues(int selectedIndexPath, int indexPath)
        {
            try
            {
                var dataField = LocationAuditSectionModel?.DataFields[indexPath];
                DataFieldDict dataFieldDict = new DataFieldDict
                {
                    Id = dataField.Options[selectedIndexPath].Id,
                    DisplayValue = dataField.Options[selectedIndexPath].DisplayValue
                };
                var fieldValues = new AuditDatafieldValues(dataFieldDict);
                RealmManager.Update(() => dataField.Value = fieldValues);
                
                updateMobileDateTime.UpdateLocalMobileDateTime();
            }
            catch { }
        }

        /// <summary>
        /// Creates the field's value from selectedValues when none exists, and otherwise overwrites
        /// ValueStr. The timestamp is refreshed on creation and whenever the new text differs from
        /// the stored text, so re-entering the same text leaves it alone.
        /// </summary>
        public void UpdateSelectedStringField(int index, string selectedValues)
        {
            var dataField = LocationAuditSectionModel.DataFields[index];
            if (dataField.Value == null)
            {
                var auditValues = new AuditDatafieldValues(selectedValues);
                RealmManager.Update(()=> dataField.Value = auditValues);
                updateMobileDateTime.UpdateLocalMobileDateTime();
            }
            if (!selectedValues.Equals(dataField.Value.ValueStr))
            {
                updateMobileDateTime.UpdateLocalMobileDateTime();
            }
            RealmManager.Update(()=> dataField.Value.ValueStr = selectedValues);
        }
        /// <summary>
        /// Latitude and longitude share one GeoLocation on the field's value. When the field has no
        /// value or no geolocation, a new value is built that holds only this coordinate. Otherwise
        /// the existing GeoLocation is edited in place, so the other coordinate is kept. A changed
        /// latitude refreshes the timestamp; an equal one does not.
        /// </summary>
        public void UpdateLatStringField(int index, string selectedValues)
        {
            var dataField = LocationAuditSectionModel.DataFields[index];
            if (dataField.Value?.ValueGeoLocation == null)
            {
                var geoLocation = new GeoLocation();
                RealmManager.Update(()=> geoLocation.Latitude = selectedValues);
                var auditValues = new AuditDatafieldValues(geoLocation);
                RealmManager.Update(()=> dataField.Value = auditValues);
                updateMobileDateTime.UpdateLocalMobileDateTime();
            }
            else
            {
                var geoLocation = dataField.Value.ValueGeoLocation;
                if (!selectedValues.Equals(geoLocation.Latitude))
                {
                    updateMobileDateTime.UpdateLocalMobileDateTime();
                }
                RealmManager.Update(()=> geoLocation.Latitude = selectedValues);
                RealmManager.Update(()=>dataField.Value.ValueGeoLocation = geoLocation);
            }
        }
        /// <summary>
        /// Mirrors UpdateLatStringField for Longitude, with the same rules for creation, the kept
        /// coordinate and the timestamp.
        /// </summary>
        public void UpdateLongStringField(int index, string selectedValues)
        {
            var dataField = LocationAuditSectionModel.DataFields[index];
            if (dataField.Value?.ValueGeoLocation == null)
            {
                var geoLocation = new GeoLocation();
                RealmManager.Update(()=> geoLocation.Longitude= selectedValues);
                var auditValues = new AuditDatafieldValues(geoLocation);
                RealmManager.Update(()=> dataField.Value = auditValues);
                updateMobileDateTime.UpdateLocalMobileDateTime();
            }
            else
            {
                var geoLocation = dataField.Value.ValueGeoLocation;
                if (!selectedValues.Equals(geoLocation.Longitude))
                {
                    updateMobileDateTime.UpdateLocalMobileDateTime();
                }
                RealmManager.Update(()=> geoLocation.Longitude = selectedValues);
                RealmManager.Update(()=> dataField.Value.ValueGeoLocation = geoLocation);
            }
        }

        /// <summary>
        /// Matches data as a case-sensitive substring of each option's DisplayValue. For example,
        /// with options North and South, data th matches both, while data north matches neither. No
        /// match and any exception both give null, never an empty list.
        /// </summary>
        public IList<AuditOptions> GetOptionSearchResult(int indexPath, string data)
        {
            try
            {
                var dataField = LocationAuditSectionModel?.DataFields[indexPath];
                var filtered = dataField.Options.ToList().FindAll(x => x.DisplayValue.Contains(data));

                if (filtered.Count > 0)
                {
                    return filtered;
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Adds data as a new option with a random Id and selects it, all inside one
        /// RealmManager.Update call. Text equal to an existing option's DisplayValue changes
        /// nothing, not even the selection. Empty text adds no option; instead, the field's value
        /// becomes an entry with Id -1 and empty display text.
        /// </summary>
        public void AddPickListValues(int indexPath, string data)
        {
            try
            {
                var dataField = LocationAuditSectionModel?.DataFields[indexPath];
                var options = new AuditOptions();
                // The Id is generated before the duplicate check, so it is discarded when the
                // option is not added.
                options.Id = Utilities.GenerateRandomNumber();
                options.DisplayValue = data;
                
                RealmManager.Update(() =>
                { if (data != "" && !dataField.Options.Any(x => x.DisplayValue == data))
                    {
                        dataField.Options.Add(options);
                        var dataFieldDict = new DataFieldDict
                        {
                            Id = options.Id,
                            DisplayValue = options.DisplayValue
                        };
                        var fieldValues = new AuditDatafieldValues(dataFieldDict);
                        dataField.Value = fieldValues;
                        updateMobileDateTime.UpdateLocalMobileDateTime();

                    }
                  });
                if (data == "")
                {
                    RealmManager.Update(() =>
                    {
                        var dataFieldDict = new DataFieldDict
                        {
                            Id = -1,
                            DisplayValue = data
                        };
                        var fieldValues = new AuditDatafieldValues(dataFieldDict);
                        dataField.Value = fieldValues;
                        updateMobileDateTime.UpdateLocalMobileDateTime();
                    });
                }
            }
            catch
            {
            }
        }
    }
}
