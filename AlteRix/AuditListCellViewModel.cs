/*
 * Builds the text, flags and counts shown in one record row of a list, from a list summary model
 * and an optional downloaded detail model. Most getters first ask the detail model, through
 * GetDisplayString or a type-specific call, and fall back to the list model. They swallow
 * exceptions and return empty text or a default instead. Counts add items already in the detail
 * model to objects saved locally by the upload managers, looked up by InternalID.
 * Download-in-progress state lives in a static list shared by all instances and keyed by
 * InternalGUID.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace AlteRix
{
    public class AuditListCellViewModel
    {
        private readonly RecordListModel ListModel;
        private readonly RecordDetailModel DetailModel;

        /// <summary>
        /// Shared across every instance, so a row rebuilt for the same record still sees the
        /// download as running. Because this is a list, adding the same GUID twice needs two
        /// removals before the record stops reporting in progress.
        /// </summary>
        private static List<string> CurrentlyDownloadingAuditIdArray = new List<string>();

        /// <summary>
        /// Downloaded means a detail model was supplied at construction.
        /// </summary>
        public bool IsAuditDownloaded
        {
            get => DetailModel != null;
        }

        public bool IsAuditDownloadInProgress
        {
            get => CurrentlyDownloadingAuditIdArray.Contains(InternalGUID);
        }

        public string DueDate
        {
            get
            {
                // NORLANIAFindingListModel rows use only CapDueDate and return "" when it is
                // absent.
                if (ListModel is NORLANIAFindingListModel)
                {
                    return GetNORLANIAFindingDueDate();
                }
                else {
                    //Temp Workaround until AuditListModel class is worked out
                    string strTempDuedate = GetDisplayString(DatafieldName.DueDate);
                    // With a detail due date, overdue is judged from the date string itself.
                    // Otherwise the list model's IsOverDue must equal "Yes" exactly. The result is
                    // the prefix, a space, then the date in DDMMYY form.
                    if (!string.IsNullOrEmpty(strTempDuedate))
                    {
                        string temp = strTempDuedate.IsOverdue() ? DisplayStrings.Audit.Overdue.Localised() : DisplayStrings.Audit.Due.Localised();
                        return temp + " " + strTempDuedate.DDMMYYFormattedDate();
                    }
                    else
                    {
                        // Returns null here, unlike the "" from the NORLANIAFindingListModel
                        // branch, when no due date exists anywhere.
                        if (string.IsNullOrEmpty(ListModel.DueDate))
                            return null;
                        string duePrefix = ListModel.IsOverDue == "Yes" ? DisplayStrings.Audit.Overdue.Localised() : DisplayStrings.Audit.Due.Localised();
                        return duePrefix + " " + ListModel.DueDate.DDMMYYFormattedDate();
                    }
                }


            }
        }

        /// <summary>
        /// Returns the prefixed CapDueDate for NORLANIAFindingListModel rows, and "" in every other
        /// case.
        /// </summary>
        public string GetNORLANIAFindingDueDate()
        {
            if (ListModel is NORLANIAFindingListModel)
            {
                if (!string.IsNullOrEmpty((ListModel as NORLANIAFindingListModel).CapDueDate))
                {
                    string temp = (ListModel as NORLANIAFindingListModel).IsOverDue == "Yes" ? DisplayStrings.Audit.Overdue.Localised() : DisplayStrings.Audit.Due.Localised();
                    return temp + " " + (ListModel as NORLANIAFindingListModel).CapDueDate.DDMMYYFormattedDate();
                }
            }
            return "";
        }

        /// <summary>
        /// NORLANIAFindingListModel rows hide the stack view; all other record types show it.
        /// </summary>
        public bool ShouldHideStackView()
        {
            if (ListModel is NORLANIAFindingListModel)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Title sources are tried in this order: FindingNumber for NORLANIAFindingListModel, a
        /// Form's Title, the Title data field of an AuditDetailModel, the list model title, then
        /// "". Each detail lookup is guarded, so a failure moves on to the next source.
        /// </summary>
        public string GetTitle()
        {
            if (ListModel is NORLANIAFindingListModel)
            {
                if (!string.IsNullOrEmpty((ListModel as NORLANIAFindingListModel).FindingNumber))
                {
                    return (ListModel as NORLANIAFindingListModel).FindingNumber;
                }
            }

            //Temp Workaround to display Title from Audit Datafields
            try
            {
                if (DetailModel is Form)
                {
                    var temp = DetailModel as Form;
                    if (!string.IsNullOrEmpty(temp.Title))
                    {
                        return temp.Title;
                    }
                }
            }
            catch (Exception) { }
            try
            {
                if (DetailModel is AuditDetailModel)
                {
                    var temp = DetailModel as AuditDetailModel;
                    // Takes the first data field whose name matches Title. Any null along the
                    // chain gives null, which falls through to the next source.
                    string title = temp?.DataFields?.FirstOrDefault((x) => x?.FieldName == DatafieldName.Title )?.Value?.ValueStr;
                    if (!string.IsNullOrEmpty(title))
                    {
                        return title;
                    }
                }
            }
            catch (Exception) { }

            if (!string.IsNullOrEmpty(ListModel.Title))
                return ListModel.Title;

            return "";
        }

        public string Location
        {
            get
            {
                try
                {
                    // Detail values are preferred. When they are empty or the lookup fails, the
                    // list model's locations are summarised with ToStringCount, and null is
                    // returned if the list model has none.
                    string temp = GetDisplayString(DatafieldName.OrganisationalScopeLocations);
                    if (!string.IsNullOrEmpty(temp))
                    {
                        return temp;
                    }

                }
                catch (Exception) { }

                if (ListModel.OrganisationalScopeLocations == null) { return null; }

                return ListModel.OrganisationalScopeLocations.ToStringCount();
            }
        }

        public string GetPeopleInvolved
        {
            get
            {
                try
                {
                    // Same pattern as Location: the detail Owner field first, then the list model,
                    // with "" if the list model lookup throws.
                    string temp = GetDisplayString(DatafieldName.Owner);
                    if (!string.IsNullOrEmpty(temp))
                    {
                        return temp;
                    }
                }
                catch (Exception) { }

                try
                {
                    return ListModel.GetPersonsInvolved;
                }
                catch
                {
                    return "";
                }
            }
        }

        public string GetMSCategories
        {
            get
            {
                try
                {
                    // Management system categories come from the detail first, else from the list
                    // model, else "".
                    string temp = GetDisplayString(DatafieldName.ManagementSystemCategories);
                    if (!string.IsNullOrEmpty(temp))
                    {
                        return temp;
                    }
                }
                catch (Exception) { }

                try
                {
                    return ListModel.GetMSCategories;
                }
                catch
                {
                    return "";
                }
            }
        }


        private bool GetIsOverDue()
        {
            try
            {
                // The detail due date string decides when present. Otherwise only the exact text
                // "Yes" in the list model counts as overdue.
                string temp = GetDisplayString(DatafieldName.DueDate);
                if (!string.IsNullOrEmpty(temp))
                {
                    return temp.IsOverdue();
                }
            }
            catch (Exception) { }

            return ListModel.IsOverDue == "Yes";
        }

        private string GetDisplayString(string fieldName)
        {
            //Till we have a unified view model, displayed value is generated from different model types
            //To be removed after we have a unified view model 
            try
            {
                // Only the first matching type test runs. If its field is empty, no other branch
                // is tried and "" is returned. Any non-empty value passes through ToStringCount. A
                // null DetailModel matches no branch and also yields "", and so does an exception
                // from a lookup.
                if (DetailModel is FindingsDetailModel)
                {
                    var temp = DetailModel as FindingsDetailModel;
                    string field = temp.GetFieldValue(fieldName);
                    if (!string.IsNullOrEmpty(field))
                    {
                        return field.ToStringCount();
                    }
                }
                else if (DetailModel is FindingCreateModel)
                {
                    var temp = DetailModel as FindingCreateModel;
                    string field = temp.GetFieldValue(fieldName);
                    if (!string.IsNullOrEmpty(field))
                    {
                        return field.ToStringCount();
                    }
                }
                else if (DetailModel is ActionsDetailModel)
                {
                    var temp = DetailModel as ActionsDetailModel;
                    string field = temp.GetFieldValue(fieldName);
                    if (!string.IsNullOrEmpty(field))
                    {
                        return field.ToStringCount();
                    }
                }
                else if (DetailModel is ActionCreateModel)
                {
                    var temp = DetailModel as ActionCreateModel;
                    string field = temp.GetFieldValue(fieldName);
                    if (!string.IsNullOrEmpty(field))
                    {
                        return field.ToStringCount();
                    }
                }
                else if (DetailModel is AuditDetailModel)
                {
                    var temp = DetailModel as AuditDetailModel;
                    string field = temp.GetFieldValue(fieldName);
                    if (!string.IsNullOrEmpty(field))
                    {
                        return field.ToStringCount();
                    }
                }
            }
            catch (Exception) { }
            return "";
        }


        public string GetRecordType
        {
            get
            {
                try
                {
                    // AuditDetailModel has no branch here, so audits always take their record type
                    // from the list model.
                    if (DetailModel is FindingsDetailModel)
                    {
                        var temp = DetailModel as FindingsDetailModel;
                        string field = temp.GetRecordType();
                        if (!string.IsNullOrEmpty(field))
                        {
                            return field;
                        }
                    }
                    else if (DetailModel is ActionsDetailModel)
                    {
                        var temp = DetailModel as ActionsDetailModel;
                        string field = temp.GetRecordType();
                        if (!string.IsNullOrEmpty(field))
                        {
                            return field;
                        }
                    }
                    else if (DetailModel is FindingCreateModel)
                    {
                        var temp = DetailModel as FindingCreateModel;
                        string field = temp.GetRecordType();
                        if (!string.IsNullOrEmpty(field))
                        {
                            return field;
                        }
                    }
                    else if (DetailModel is ActionCreateModel)
                    {
                        var temp = DetailModel as ActionCreateModel;
                        string field = temp.GetRecordType();
                        if (!string.IsNullOrEmpty(field))
                        {
                            return field;
                        }
                    }
                }
                catch (Exception) { }
                try
                {
                    return ListModel.GetRecordType;
                }
                catch
                {
                    return "";
                }
            }
        }

        public string Status
        {
            get
            {
                try
                {
                    // NORLANIAFindingListModel rows show CapStatus when it is set; otherwise the
                    // detail model's status is used. A null DetailModel throws into the catch
                    // below.
                    if (ListModel is NORLANIAFindingListModel)
                    {
                        if (!string.IsNullOrEmpty((ListModel as NORLANIAFindingListModel).CapStatus))
                        {
                            return (ListModel as NORLANIAFindingListModel).CapStatus;
                        }
                    }
                    return DetailModel.GetStatus();

                }
                catch
                {
                    // When the list state is empty and the detail is an ActionCreateModel or
                    // FindingCreateModel, the offline label is shown. Every other case shows the
                    // list model state.
                    if (string.IsNullOrEmpty(ListModel?.State) && (DetailModel is ActionCreateModel || DetailModel is FindingCreateModel))
                    {
                        return DisplayStrings.ActionFindings.OfflineState.Localised();
                    }
                    return ListModel.State;
                }
            }
        }

        public string SuperStatus
        {
            get
            {
                try
                {
                    // Empty text if the list model cannot be read.
                    return ListModel.SuperStatus;
                }
                catch
                {
                    return "";
                }
            }
        }

        public AuditStatus EStatus
        {
            get
            {
                try
                {
                    // Any failure, including a missing detail model, reports Draft.
                    var estatus = DetailModel.GetEStatus;
                    return (AuditStatus)estatus.Value;
                }
                catch
                {
                    return AuditStatus.Draft;
                }
            }
        }

        public string RecordInternalType
        {
            get
            {
                try
                {
                    return ListModel.RecordInternalType;
                }
                catch
                {
                    // Falls back to "Audit" only when reading the list model throws, such as when
                    // it is null.
                    return "Audit";
                }
            }
        }

        public bool IsNORLANIAFindings
        {
            get
            {
                try
                {
                    return (ListModel is NORLANIAFindingListModel);
                }
                catch
                {
                    return false;
                }
            }
        }

        public bool IsOverdue
        {
            get {
                return GetIsOverDue();
            }
        }

        public int FindingsCount
        {
            get {
                // Adds the server count to unsent local findings. For example, 2 in the detail and
                // 1 saved offline gives 3. Without a detail model only the local ones count.
                if (DetailModel != null)
                {
                    return DetailModel.FindingsCount + ActionFindingUploadManager.GetSavedObjectCount(ActionFindingType.Finding, InternalID);
                }
                else
                {
                    return ActionFindingUploadManager.GetSavedObjectCount(ActionFindingType.Finding, InternalID);
                }                
            }
        }

        public int ActionCount
        {
            get {
                if (DetailModel != null)
                {
                    return DetailModel.ActionsCount + ActionFindingUploadManager.GetSavedObjectCount(ActionFindingType.Action, InternalID);
                }
                else
                {
                    return ActionFindingUploadManager.GetSavedObjectCount(ActionFindingType.Action, InternalID);
                }     
            }
        }

        public int InternalID
        {
            get
            {
                // Parses the list model Id, so a non-numeric Id throws FormatException from
                // int.Parse. With no list model or no Id the result is 0, and the saved-object
                // lookups then use 0.
                if (ListModel != null && ListModel.Id != null)
                {
                    return int.Parse(ListModel.Id);
                }
                else {
                    return 0;
                }

            }
        }

        public string InternalGUID
        {
            get
            {
                // Prefers the list model GUID, then the Id text, then "". Records lacking both
                // share the "" key in the download list.
                if (ListModel != null && !string.IsNullOrEmpty(ListModel.InternalGUID))
                {
                    return ListModel.InternalGUID;
                }
                else if (ListModel != null && ListModel.Id != null)
                {
                    return ListModel.Id;
                }
                else
                {
                    return "";
                }
            }
        }

        public int AttachmentCount
        {
            get {
                if (DetailModel != null)
                {
                    // Sums system references, text references and documents from the detail.
                    // Locally saved items are not added, and 0 is returned when the record is not
                    // downloaded.
                    return DetailModel.SystemReferencesCount + DetailModel.TextReferencesCount + DetailModel.DocumentsCount;
                }
                else {
                    return 0;
                }
            }
        }

        public int CameraCount
        {
            get {
                if (DetailModel != null)
                {
                    // The media parent type follows the detail model's kind, so saved media are
                    // counted against the matching record type. With no detail model the record is
                    // treated as an audit.
                    if (DetailModel is FindingsDetailModel || DetailModel is FindingCreateModel)
                    {
                        return DetailModel.MediaAttachmentCount + MediaUploadManager.GetSavedObjectCount(MediaParentType.Finding, InternalID);
                    }
                    else if (DetailModel is ActionsDetailModel || DetailModel is ActionCreateModel)
                    {
                        return DetailModel.MediaAttachmentCount + MediaUploadManager.GetSavedObjectCount(MediaParentType.Action, InternalID);
                    }
                    else
                    {
                        return DetailModel.MediaAttachmentCount + MediaUploadManager.GetSavedObjectCount(MediaParentType.Audit, InternalID);
                    }
                }
                else
                {
                    return MediaUploadManager.GetSavedObjectCount(MediaParentType.Audit, InternalID);
                }
            }
        }
        public bool IsSelectedRecord;

        /// <summary>
        /// detailModel may be null, which marks the record as not downloaded; several getters also
        /// check the list model for null.
        /// </summary>
        public AuditListCellViewModel(RecordListModel model, RecordDetailModel detailModel)
        {
            ListModel = model;
            DetailModel = detailModel;
        }

        public void SetDownloadInProgressStatus(bool isInProgress)
        {
            // Callers must pair each true call with a false call for the same record. InternalGUID
            // must not change between the two calls, or the entry is never removed.
            if (isInProgress)
            {
                CurrentlyDownloadingAuditIdArray.Add(InternalGUID);
            }
            else
            {
                CurrentlyDownloadingAuditIdArray.Remove(InternalGUID);
            }
        }
    }
}
