/*
 * Turns a location data field's stored value into a LocationFilterAPI by looking the location up
 * through the view model's LocationGetLocationDetailById and copying its Name, Id, ParentId and
 * Type. The Internal variants read the field's ValueList and return the first entry that resolves.
 * The External variants read the single ValueDict entry. Overloads for DetailFieldsModel and
 * AuditDatafield run the same logic, and every variant swallows lookup failures and returns null
 * when nothing resolves.
 */
using AlteRix;
using AlteRix.Models;
using System;

namespace SYDALIX
{
    public static class LocationsBreadCrumViewModel_Extension
    {
        /// <summary>
        /// Walks ValueList in order and returns on the first entry whose lookup succeeds, so a
        /// failing entry does not hide a later good one; an empty or missing list gives null.
        /// </summary>
        public static LocationFilterAPI GetInternalLocationValue(this LocationsBreadCrumViewModel ViewModel, CIndexPath indexPath, DetailFieldsModel _dataField)
        {
            var loc = _dataField.Value;
            if (loc != null && loc.ValueList != null)
            {
                foreach (var item in loc.ValueList)
                {
                    try
                    {
                        // Any exception inside the try is caught and the next entry is tried,
                        // whether it comes from reading Id.Value, from the lookup itself, or from
                        // reading members of a null result.
                        var locObj = ViewModel.LocationGetLocationDetailById(item.Id.Value);
                        return new LocationFilterAPI
                        {
                            Name = locObj.Name,
                            Id = locObj.Id,
                            ParentId = locObj.ParentId,
                            Type = locObj.Type
                        };
                    }
                    catch (Exception e) { }
                }
            }
            return null;
        }

        /// <summary>
        /// Resolves only the one ValueDict entry; a failure in the lookup or in the copy gives null
        /// instead of an exception.
        /// </summary>
        public static LocationFilterAPI GetExternalLocationValue(this LocationsBreadCrumViewModel ViewModel, CIndexPath indexPath, DetailFieldsModel _dataField)
        {
            var loc = _dataField.Value;
            if (loc != null && loc.ValueDict != null)
            {
                DataFieldDict item = loc.ValueDict;
                try
                {
                    var locObj = ViewModel.LocationGetLocationDetailById(item.Id.Value);
                    return new LocationFilterAPI
                    {
                        Name = locObj.Name,
                        Id = locObj.Id,
                        ParentId = locObj.ParentId,
                        Type = locObj.Type
                    };
                }
                catch (Exception e) { }
            }
            return null;
        }

        /// <summary>
        /// Same first-success walk as the DetailFieldsModel overload, applied to an audit field's
        /// value.
        /// </summary>
        public static LocationFilterAPI GetInternalLocationValue(this LocationsBreadCrumViewModel ViewModel, CIndexPath indexPath, AuditDatafield _dataField)
        {
            var loc = _dataField.Value;
            if (loc != null && loc.ValueList != null)
            {
                foreach (var item in loc.ValueList)
                {
                    try
                    {
                        var locObj = ViewModel.LocationGetLocationDetailById(item.Id.Value);
                        return new LocationFilterAPI
                        {
                            Name = locObj.Name,
                            Id = locObj.Id,
                            ParentId = locObj.ParentId,
                            Type = locObj.Type
                        };
                    }
                    catch (Exception e) { }
                }
            }
            return null;
        }

        /// <summary>
        /// Same single-entry resolution as the DetailFieldsModel overload, applied to an audit
        /// field's value.
        /// </summary>
        public static LocationFilterAPI GetExternalLocationValue(this LocationsBreadCrumViewModel ViewModel, CIndexPath indexPath, AuditDatafield _dataField)
        {
            var loc = _dataField.Value;
            if (loc != null && loc.ValueDict != null)
            {
                DataFieldDict item = loc.ValueDict;
                try
                {
                    var locObj = ViewModel.LocationGetLocationDetailById(item.Id.Value);
                    return new LocationFilterAPI
                    {
                        Name = locObj.Name,
                        Id = locObj.Id,
                        ParentId = locObj.ParentId,
                        Type = locObj.Type
                    };
                }
                catch (Exception e) { }
            }
            return null;
        }
    }
}
