/*
 * Backs a screen that creates, edits or shows one action or finding of an audit. It keeps a single
 * draft record, DrafActionFinding, which is built in one of three ways chosen by SegmentType: from
 * a default finding, from the selected action or finding subtype, or by taking an existing record
 * from a list for editing. Cell view models, pickers and media handlers all read and write that
 * draft's DataFields, MediaAttachment and Actions by index. Edits to existing records go through
 * RealmManager.Update, while new drafts are assigned directly, and most mutators set
 * IsFormModified so the screen can warn before the user leaves. Saving either stores the draft
 * locally through ActionFindingUploadManager or uploads it: the record is posted first, then its
 * media, then, for findings, each attached action with its own media. Nested callbacks make sure
 * the caller's completion runs once, at the end of that chain. A draft must be set before any
 * index-based accessor is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using AlteRix.Models;
using AlteRix.Services;
using Newtonsoft.Json;

namespace AlteRix
{
    public class ActionFindingsViewModel
    {
        /// <summary>
        /// Backing store for IsFormModified. The field setters, media handlers and save paths set
        /// it to true, and ShouldShowWarningAlert reads it.
        /// </summary>
        private bool isFormModified = false;


        /// <summary>
        /// Assigned only by the constructor that takes an identifier as its first argument.
        /// </summary>
        public int Identifier;

        /// <summary>
        /// When true, the draft is an action being attached to a finding. AddNewActionFinding and
        /// SaveNewActionFindingLocally then send it to that finding, or to the unsaved-finding
        /// delegate, instead of the audit's own Actions list.
        /// </summary>
        public bool IsActionAddedToFindings = false;
        /// <summary>
        /// Parent finding id, copied from a non-zero parentID in SetDrafActionFinding. A value of
        /// zero while IsActionAddedToFindings is true means the parent finding has no id yet, so
        /// the draft goes to AddActionToUnsavedFindingDelegate.
        /// </summary>
        public int RefernceFindingID;

        public List<AuditDetailActionFinding> DraftActions;

        /// <summary>
        /// Receives actions meant for a finding that has not been saved yet. It is used when
        /// RefernceFindingID is zero.
        /// </summary>
        public IAddActionToUnsavedFindingDelegate AddActionToUnsavedFindingDelegate;

        /// <summary>
        /// Chooses how SetDrafActionFinding builds the draft: Default uses DefaultFinding, New uses
        /// the selected subtype, Edit uses AuditFindingModel. It also decides whether field writes
        /// are wrapped in RealmManager.Update.
        /// </summary>
        public SegementedType SegmentType = SegementedType.New;

        /// <summary>
        /// The whole audit. It supplies the subtype lists, the audit id, the file size limit and
        /// the protocol defaults, plus the Actions and Findings lists that uploaded records are
        /// inserted into.
        /// </summary>
        public readonly AuditDetailModel responseModel;
        /// <summary>
        /// Action or Finding. It picks the subtype list, the upload API path, the header title, the
        /// media parent type and the detail URL.
        /// </summary>
        private ActionFindingType contentType;
        private AccessType accessType = AccessType.Editable;
        /// <summary>
        /// Setting this index rebuilds the draft at once through SetDrafActionFinding, so the form
        /// shows the newly picked subtype or existing record. The constructors write the backing
        /// field directly, so constructing the view model never builds a draft.
        /// </summary>
        public int SelectedActionTypeIndex
        {
            get
            {
                return this._SelectedActionTypeIndex;
            }
            set
            {
                this._SelectedActionTypeIndex = value;
                SetDrafActionFinding();
            }
        }


        /// <summary>
        /// Existing records used in Edit mode. The draft is the entry at _SelectedActionTypeIndex.
        /// </summary>
        public readonly IList<AuditDetailActionFinding> AuditFindingModel;
        /// <summary>
        /// Zero means the screen is not tied to one question. ActionFindingsList then returns every
        /// action or finding of the audit rather than filtering by QuestionId.
        /// </summary>
        private readonly int SelectedQuestionID = 0;

        /// <summary>
        /// The record the form is editing. It stays null until SetDrafActionFinding or
        /// SetActionFinding assigns it, and the index-based accessors read its DataFields.
        /// </summary>
        public AuditDetailActionFinding DrafActionFinding;

        public readonly AuditDefaultFinding DefaultFinding;

        private int _SelectedActionTypeIndex;
        /// <summary>
        /// Falls back to 0 when no audit model was supplied.
        /// </summary>
        public long GetFileSizeLimitInBytes { get { return responseModel?.FileSizeLimitInBytes ?? 0; } }

        public int AFAuditID { get { return responseModel?.InternalId ?? 0; } }
        public int AFQuestionID { get { return SelectedQuestionID; } }
        /// <summary>
        /// Zero both when no draft exists and when the draft has not been saved on the server.
        /// IsCreateForm and ShouldShowWarningAlert test InternalId == 0 on the draft for the same
        /// reason.
        /// </summary>
        public int AFActionFindingID { get { return DrafActionFinding?.InternalId ?? 0; } }
        public ActionFindingType AFContentType { get { return this.contentType; } }
        public AccessType AFAccessType { get { return this.accessType; } }


        /// <summary>
        /// ItemTapped invokes this directly, so it has to be assigned before any media item can be
        /// tapped.
        /// </summary>
        public delegate void GoToImageViewerController(ImageViewerViewModel imageViewerViewModel, int index);
        public GoToImageViewerController NavigateToImageViewerController;
        public List<AlteRix.Models.LocationsDetailAPI> InternalLocationList = new List<AlteRix.Models.LocationsDetailAPI>();
        public List<AlteRix.Models.LocationsDetailAPI> ExternalLocationList = new List<AlteRix.Models.LocationsDetailAPI>();

        public bool IsFormModified
        {
            get
            {
                return isFormModified;
            }
            set
            {
                this.isFormModified = value;
            }
        }

        /// <summary>
        /// Used for creating a record, either from subtypes (New) or from a default finding
        /// (Default). accessType keeps its Editable default and AuditFindingModel stays null. The
        /// draft is not built here; setting SelectedActionTypeIndex or calling SetDrafActionFinding
        /// builds it.
        /// </summary>
        public ActionFindingsViewModel(ActionFindingType type, SegementedType opType, AuditDetailModel completeAuditdetail, int questionID, int selectedIndex = 0, AuditDefaultFinding defaultAction = null)
        {
            this.contentType = type;
            this.responseModel = completeAuditdetail;
            this.SelectedQuestionID = questionID;
            this.SegmentType = opType;
            this._SelectedActionTypeIndex = selectedIndex;
            this.DefaultFinding = defaultAction;
        }

        public ActionFindingsViewModel()
        {

        }

        /// <summary>
        /// Used when a list of existing records is available, typically in Edit mode with
        /// selectedIndex pointing into that list. accessType controls whether the cell view models
        /// are read-only.
        /// </summary>
        public ActionFindingsViewModel(ActionFindingType type, SegementedType opType, AuditDetailModel completeAuditdetail, IList<AuditDetailActionFinding> actionFindingModelResponse, int questionID, int selectedIndex, AccessType accessType)
        {
            this.contentType = type;
            this.AuditFindingModel = actionFindingModelResponse;
            this.SelectedQuestionID = questionID;
            this.SegmentType = opType;
            this._SelectedActionTypeIndex = selectedIndex;
            this.accessType = accessType;

            this.responseModel = completeAuditdetail;
        }

        /// <summary>
        /// Same as the list constructor, but it also stores Identifier.
        /// </summary>
        public ActionFindingsViewModel(int Identifier, ActionFindingType type, SegementedType opType, AuditDetailModel completeAuditdetail, IList<AuditDetailActionFinding> actionFindingModelResponse, int questionID, int selectedIndex, AccessType accessType)
        {
            this.contentType = type;
            this.Identifier = Identifier;
            this.AuditFindingModel = actionFindingModelResponse;
            this.SelectedQuestionID = questionID;
            this.SegmentType = opType;
            this._SelectedActionTypeIndex = selectedIndex;
            this.accessType = accessType;

            this.responseModel = completeAuditdetail;
        }

        /// <summary>
        /// Sets the draft directly. It skips the SegmentType logic, the parentID handling and the
        /// media clearing that SetDrafActionFinding performs.
        /// </summary>
        public void SetActionFinding(AuditDetailActionFinding drafActionFinding)
        {
            this.DrafActionFinding = drafActionFinding;
        }

        /// <summary>
        /// Builds the draft for the current SegmentType and, if parentID is non-zero, links it to a
        /// parent finding. Default and New create fresh records, mark them with the localised
        /// offline state and empty their media. Edit takes the existing record without resetting
        /// anything. Any exception is caught and ignored, so the draft keeps whatever had been
        /// assigned before the failing step; an out-of-range Edit index, for example, leaves the
        /// previous draft in place.
        /// </summary>
        public void SetDrafActionFinding(int parentID = 0)
        {
            try
            {
                if (SegmentType == SegementedType.Default)
                {
                    //Default Findings
                    if (DefaultFinding != null)
                    {
                        // GetValueOrDefault passes 0 as the audit id when the audit has no
                        // InternalId.
                        this.DrafActionFinding = new AuditDetailActionFinding(DefaultFinding, responseModel.InternalId.GetValueOrDefault());
                        this.DrafActionFinding.State = DisplayStrings.ActionFindings.OfflineState.Localised();
                        ClearMediaAttachements();
                    }
                }
                else if (SegmentType == SegementedType.New)
                {
                    //Sub Types
                    DrafActionFinding = GetSelectedActionOrFindingSubtype();

                    if (DrafActionFinding != null)
                    DrafActionFinding.State = DisplayStrings.ActionFindings.OfflineState.Localised();
                    ClearMediaAttachements();
                }
                else if (SegmentType == SegementedType.Edit)
                {
                    // Unlike the other two branches, this keeps the record's own state and media,
                    // because it already exists.
                    DrafActionFinding = AuditFindingModel?[this._SelectedActionTypeIndex];
                }
                
                // Calls made through the SelectedActionTypeIndex setter pass 0, so an earlier
                // RefernceFindingID survives a subtype change. RefernceFindingID is set even when
                // no draft could be built.
                if (parentID != 0)
                {
                    if (DrafActionFinding != null)
                    {
                        DrafActionFinding.ParentId = parentID;
                    }
                    RefernceFindingID = parentID;
                }
            }
            catch (Exception e)
            {

            }
          

        }

        /// <summary>
        /// Returns a new record built from the subtype at _SelectedActionTypeIndex in
        /// ActionSubtypes or FindingSubtypes, depending on contentType. It returns null when the
        /// list is missing, empty or too short. For example, with three finding subtypes, index 2
        /// builds a record from the third subtype and index 3 returns null.
        /// </summary>
        private AuditDetailActionFinding GetSelectedActionOrFindingSubtype()
        {
            if (contentType == ActionFindingType.Action)
            {
                var actionSubtypesCount = responseModel?.ActionSubtypes?.Count ?? 0;

                if (actionSubtypesCount > 0 && this._SelectedActionTypeIndex < actionSubtypesCount)
                {
                    AuditActionSubtypes actionSubtype = responseModel.ActionSubtypes[this._SelectedActionTypeIndex];
                    return new AuditDetailActionFinding(actionSubtype, responseModel.InternalId ?? 0, SelectedQuestionID);
                }
            }
            else
            {
                var actionSubtypesCount = responseModel?.FindingSubtypes?.Count ?? 0;

                if (actionSubtypesCount > 0 && this._SelectedActionTypeIndex < actionSubtypesCount)
                {
                    AuditActionSubtypes actionSubtype = responseModel.FindingSubtypes[this._SelectedActionTypeIndex];
                    return new AuditDetailActionFinding(actionSubtype, responseModel.InternalId ?? 0, SelectedQuestionID);
                }
            }
            return null;
        }

        /// <summary>
        /// True only for a draft not yet on the server (InternalId 0) that has been modified,
        /// outside Edit mode. With no draft, the lifted comparison null == 0 is false, so no
        /// warning is shown.
        /// </summary>
        public bool ShouldShowWarningAlert()
        {
            if (DrafActionFinding?.InternalId == 0 && isFormModified && SegmentType != SegementedType.Edit)
            {
                return true;
            }
            return false;
        }

        public void SetIsFormModified(bool modified)
        {
            IsFormModified = modified;
        }

        /// <summary>
        /// Empties the draft's media list inside RealmManager.Update. New and Default drafts call
        /// it so they start with no attachments.
        /// </summary>
        public void ClearMediaAttachements()
        {
            RealmManager.Update(() =>
            {
                DrafActionFinding?.MediaAttachment?.Clear();
            });
        }

        /// <summary>
        /// The number of subtype rows in the picker: zero in Edit mode, where the subtype is fixed.
        /// Otherwise an enum value of 0 counts ActionSubtypes and any other value counts
        /// FindingSubtypes. responseModel and the chosen list must be non-null here.
        /// </summary>
        public int GetSubNameRowsCount()
        {
            if (this.SegmentType == SegementedType.Edit)
            {
                return 0;
            }
            else
            {
                return ((int)contentType == 0 ? responseModel.ActionSubtypes.Count : responseModel.FindingSubtypes.Count);
            }
        }


        public AuditDetailModel GetAuditModel()
        {
            return this.responseModel;
        }


        /// <summary>
        /// Stamps the audit's MobileUpdatedDateTime with the current local time converted to UTC. A
        /// failure inside the update is ignored, but IsFormModified is still set because that
        /// assignment sits after the try block.
        /// </summary>
        public void UpdateMobileUpdatedDateTime()
        {
            try
            {
                RealmManager.Update(() => responseModel.MobileUpdatedDateTime = DateTime.Now.ConvertLocalTimeToUTCD());
            }
            catch (Exception e)
            {

            }
            IsFormModified = true;
        }


        public IList<AuditDetailActionFinding> GetAuditReponseModel()
        {
            return this.AuditFindingModel;
        }

        /// <summary>
        /// Subtype name at index for the current content type. Any other content type yields an
        /// empty string. The index is not range-checked.
        /// </summary>
        public string GetSubName(int index)
        {
            string name = "";
            switch (this.contentType)
            {
                case ActionFindingType.Action:
                    name = responseModel.ActionSubtypes[index].SubTypeName;
                    break;
                case ActionFindingType.Finding:
                    name = responseModel.FindingSubtypes[index].SubTypeName;
                    break;
                default:
                    break;
            }
            return name;
        }

        /// <summary>
        /// Display text of option rowIndex in the pick list of data field index.
        /// </summary>
        public string GetPickListNames(int index, int rowIndex)
        {
            AuditOptions auditOptions = DrafActionFinding.DataFields[index].Options[rowIndex];
            string valueString = auditOptions.DisplayValue;
            return valueString;
        }

        /// <summary>
        /// True when the draft has not been saved on the server (InternalId 0). A null draft gives
        /// false through the lifted comparison. The cell factories use this to hide confidentiality
        /// on new records.
        /// </summary>
        public bool IsCreateForm()
        {
            try
            {
                if (this.DrafActionFinding?.InternalId == 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                return false;

            }
        }

        public int GetPickListNamesCount(int index)
        {
            return DrafActionFinding.DataFields[index].Options.Count;
        }

        /// <summary>
        /// Stores one pick-list choice as a dictionary value (option id and display text),
        /// replacing any previous value. Edit mode writes through RealmManager.Update and other
        /// modes assign directly. With no draft, the null-conditional index yields null and nothing
        /// is written, though the form is still flagged as modified.
        /// </summary>
        public void UpdatePickListValues(int selectedIndexPath, int dataTypeIndex)
        {
            IsFormModified = true;

            AuditDatafield dataField = DrafActionFinding?.DataFields[dataTypeIndex];
            if (dataField != null)
            {
                var dict = new DataFieldDict
                {
                    Id = dataField.Options[selectedIndexPath].Id,
                    DisplayName = dataField.Options[selectedIndexPath].DisplayValue,
                };
                var fieldValues = new AuditDatafieldValues(dict);

                if (SegmentType == SegementedType.Edit)
                {
                    RealmManager.Update(() => dataField.Value = fieldValues);
                }
                else
                {
                    dataField.Value = fieldValues;
                }
            }
        }

        /// <summary>
        /// Returns the draft's fields as a new list, so adding to or removing from the result does
        /// not change the draft. An empty list is returned when the mode has nothing to show:
        /// Default with no protocol default findings or actions or no draft, Edit with an empty
        /// AuditFindingModel, or New with an empty subtype list for the current type.
        /// </summary>
        public List<AuditDatafield> GetDataFields()
        {
            if (SegmentType == SegementedType.Default)
            {
                if ((responseModel.Protocol.DefaultFindings?.Count > 0 || responseModel.Protocol.DefaultActions?.Count > 0) && DrafActionFinding != null)
                {
                    return DrafActionFinding?.DataFields.ToList();
                }

                return new List<AuditDatafield>();
            }
            else if (SegmentType == SegementedType.Edit)
            {
                return AuditFindingModel.Count > 0 ? DrafActionFinding.DataFields.ToList() : new List<AuditDatafield>();
            }

            //Sub Type
            if (contentType == ActionFindingType.Action)
            {
                return (responseModel != null && responseModel.ActionSubtypes.Count > 0) ? DrafActionFinding.DataFields.ToList() : new List<AuditDatafield>();
            }
            else
            {
                return (responseModel != null && responseModel.FindingSubtypes.Count > 0) ? DrafActionFinding.DataFields.ToList() : new List<AuditDatafield>();
            }
        }

        /// <summary>
        /// Inserts at position 0, so every existing field moves down one place and the indexes used
        /// by the accessors below shift by one.
        /// </summary>
        public void AddHeaderData(AuditDatafield auditDatafield)
        {
            this.DrafActionFinding.DataFields.Insert(0, auditDatafield);
        }

        /// <summary>
        /// Same as AddHeaderData: the new field goes first and shifts the others.
        /// </summary>
        public void AddOptionsData(AuditDatafield auditDatafield)
        {
            this.DrafActionFinding.DataFields.Insert(0, auditDatafield);
        }

        /// <summary>
        /// Turns the ids stored in field index into breadcrumb entries by looking them up in the
        /// cached CategoryResponse read from RealmManager under the categories tag. An id missing
        /// from the cache makes model null; the resulting exception is caught, so that id is
        /// dropped and the rest are kept. A field with no value list yields an empty list.
        /// </summary>
        public List<BreadCrumModel> GetCategoriesValue(int index)
        {
            var list = new List<BreadCrumModel>();
            var data = GetDataField(index);

            AuditDatafieldValues valueList = data.Value;
            if (valueList != null && valueList.ValueList != null)
            {
                var images = valueList.ValueList;

                CategoryResponse obj = RealmManager.GetObject<CategoryResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.CategoriesTag));
                if (obj != null)
                {
                    List<AlteRix.Models.LocationsDetailAPI> saveObj = obj?.ConvertTolocationsDetail();
                    foreach (var _item in images)
                    {
                        try
                        {
                            var model = saveObj.Find(x => x.Id == _item.Id);
                            var crooView = new BreadCrumModel { Name = model.Name, Id = model.Id, ParentId = model.ParentId, Type = model.Type, IsSelectable = true };
                            list.Add(crooView);
                        }
                        catch (Exception e)
                        {

                        }

                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Options of the first draft field whose FieldName matches. It returns null when no field
        /// matches or there is no draft, because dereferencing the null result throws and the catch
        /// returns null.
        /// </summary>
        public IList<AuditOptions> GetOptions(string fieldName)
        {
            try
            {
                AuditDatafield data = DrafActionFinding?.DataFields.ToList().Find(x => x.FieldName == fieldName);
                return data.Options;
            }
            catch 
            {
                return null;
            }
        }

        /// <summary>
        /// Wraps field index in a cell view model of string type. The field is cast to DataField
        /// and given the SegmentType, and it is read-only unless the access type is Editable.
        /// Confidentiality is always off while creating a record and otherwise follows the field's
        /// Confidential flag. Returns null when there is no draft. The factories below follow the
        /// same pattern and differ only in the DataFieldTypeEnum they pass.
        /// </summary>
        public ActionFindingDetailTVCellViewModel GetDetailCellViewModel(int index)
        {
            var cell = DrafActionFinding?.DataFields[index];
            if (cell != null)
            {
                ActionFindingDetailTVCellViewModel viewModel = new ActionFindingDetailTVCellViewModel((DataField)cell, this.SegmentType, DataFieldTypeEnum.eFTString);
                viewModel.manualReadOnly = !(AFAccessType == AccessType.Editable);
                viewModel.IsFieldConfidentail = this.IsCreateForm() ? false : cell.Confidential;
                return viewModel;
            }

            return null;
        }

        /// <summary>
        /// The stored date text of field index, or an empty string when the field or its value is
        /// missing. After ClearSelectedDateField, ValueStr is null, so this returns null.
        /// </summary>
        public string GetSelectedDateForPicker(int index)
        {
            string dateString = "";
            var cell = DrafActionFinding?.DataFields[index];
            if (cell != null)
            {
                if (cell.Value != null)
                {
                    dateString = cell.Value.ValueStr;
                }
            }
            return dateString;
        }

        /// <summary>
        /// Status-info variant of the cell factory.
        /// </summary>
        public ActionFindingDetailTVCellViewModel GetDetailCellViewModelForDisplayState(int index)
        {
            var cell = DrafActionFinding?.DataFields[index];
            if (cell != null)
            {
                ActionFindingDetailTVCellViewModel viewModel = new ActionFindingDetailTVCellViewModel((DataField)cell, this.SegmentType, DataFieldTypeEnum.eFTSTatusInfo);
                viewModel.IsFieldConfidentail = this.IsCreateForm() ? false : cell.Confidential;
                viewModel.manualReadOnly = !(AFAccessType == AccessType.Editable);

                return viewModel;
            }

            return null;
        }

        /// <summary>
        /// Measure-unit variant, used for values such as the cost field written by
        /// UpdateSelectedCostAuditField.
        /// </summary>
        public ActionFindingDetailTVCellViewModel GetUnitMesureValuesModel(int index)
        {
            var cell = DrafActionFinding?.DataFields[index];
            if (cell != null)
            {
                ActionFindingDetailTVCellViewModel viewModel = new ActionFindingDetailTVCellViewModel((DataField)cell, this.SegmentType, DataFieldTypeEnum.eFTMeasureUnit);
                viewModel.IsFieldConfidentail = this.IsCreateForm() ? false : cell.Confidential;
                viewModel.manualReadOnly = !(AFAccessType == AccessType.Editable);
                return viewModel;
            }
            return null;
        }

        /// <summary>
        /// Float variant of the cell factory.
        /// </summary>
        public ActionFindingDetailTVCellViewModel GetFloatValuesModel(int index)
        {
            var cell = DrafActionFinding?.DataFields[index];
            if (cell != null)
            {
                ActionFindingDetailTVCellViewModel viewModel = new ActionFindingDetailTVCellViewModel((DataField)cell, this.SegmentType, DataFieldTypeEnum.eFTFloat);
                viewModel.IsFieldConfidentail = this.IsCreateForm() ? false : cell.Confidential;
                viewModel.manualReadOnly = !(AFAccessType == AccessType.Editable);

                return viewModel;
            }
            return null;
        }

        /// <summary>
        /// Whole-number variant of the cell factory.
        /// </summary>
        public ActionFindingDetailTVCellViewModel GetIntValuesModel(int index)
        {
            var cell = DrafActionFinding?.DataFields[index];
            if (cell != null)
            {
                ActionFindingDetailTVCellViewModel viewModel = new ActionFindingDetailTVCellViewModel((DataField)cell, this.SegmentType, DataFieldTypeEnum.eFTInt);
                viewModel.manualReadOnly = !(AFAccessType == AccessType.Editable);
                viewModel.IsFieldConfidentail = this.IsCreateForm() ? false : cell.Confidential;
                return viewModel;
            }
            return null;
        }

        /// <summary>
        /// Bool variant of the cell factory.
        /// </summary>
        public ActionFindingDetailTVCellViewModel GetBoolValuesModel(int index)
        {
            var cell = DrafActionFinding?.DataFields[index];
            if (cell != null)
            {
                ActionFindingDetailTVCellViewModel viewModel = new ActionFindingDetailTVCellViewModel((DataField)cell, this.SegmentType, DataFieldTypeEnum.eFTBool);
                viewModel.IsFieldConfidentail = this.IsCreateForm() ? false : cell.Confidential;
                viewModel.manualReadOnly = !(AFAccessType == AccessType.Editable);
                return viewModel;
            }
            return null;
        }

        /// <summary>
        /// Field at index, or null when there is no draft or the index is out of range, since the
        /// indexer's exception is caught.
        /// </summary>
        public AuditDatafield GetDataField(int index)
        {
            try
            {
                var cell = DrafActionFinding?.DataFields[index];
                return cell;
            }
            catch 
            {
                return null;
            }
        }

        /// <summary>
        /// String-type cell factory, identical in output to GetDetailCellViewModel.
        /// </summary>
        public ActionFindingDetailTVCellViewModel GetUnitTitleValuesModel(int index)
        {
            var cell = DrafActionFinding?.DataFields[index];
            if (cell != null)
            {
                ActionFindingDetailTVCellViewModel viewModel = new ActionFindingDetailTVCellViewModel((DataField)cell, this.SegmentType, DataFieldTypeEnum.eFTString);
                viewModel.IsFieldConfidentail = this.IsCreateForm() ? false : cell.Confidential;
                viewModel.manualReadOnly = !(AFAccessType == AccessType.Editable);
                return viewModel;
            }
            return null;
        }



        /// <summary>
        /// Header row for the form. Edit mode shows an empty title and subtitle. Otherwise the
        /// title is the localised action-type or finding-type label and the subtitle is the draft's
        /// subtype name, which is null when there is no draft.
        /// </summary>
        public ActionFindingsHeaderCellViewModel GetHeaderValues()
        {
            string title = "";
            if (this.SegmentType == SegementedType.Edit)
            {
                return new ActionFindingsHeaderCellViewModel(title, "");
            }
            else
            {
                if (contentType == ActionFindingType.Action)
                {
                    title = DisplayStrings.ActionFindings.ActionType.Localised();
                    return new ActionFindingsHeaderCellViewModel(title, DrafActionFinding?.SubTypeName);
                }
                else
                {
                    title = DisplayStrings.ActionFindings.FindingType.Localised();
                    return new ActionFindingsHeaderCellViewModel(title, DrafActionFinding?.SubTypeName);
                }
            }
        }

        public ActionFindingDetailTVCellViewModel GetPickListValues(int index)
        {
            var cell = DrafActionFinding?.DataFields[index];
            if (cell != null)
            {
                ActionFindingDetailTVCellViewModel viewModel = new ActionFindingDetailTVCellViewModel((DataField)cell, this.SegmentType, DataFieldTypeEnum.eFTDict);
                viewModel.IsFieldConfidentail = this.IsCreateForm() ? false : cell.Confidential;
                viewModel.manualReadOnly = !(AFAccessType == AccessType.Editable);

                return viewModel;
            }
            return null;
        }

        /// <summary>
        /// List-type cell. Unlike the other factories, it always marks the field confidential,
        /// whether or not the record is new.
        /// </summary>
        public ActionFindingDetailTVCellViewModel GetArrayValues(int index)
        {
            var cell = DrafActionFinding?.DataFields[index];
            if (cell != null)
            {
                ActionFindingDetailTVCellViewModel viewModel = new ActionFindingDetailTVCellViewModel((DataField)cell, this.SegmentType, DataFieldTypeEnum.eFTList);
                viewModel.IsFieldConfidentail = true;
                viewModel.manualReadOnly = !(AFAccessType == AccessType.Editable);
                return viewModel;
            }
            return null;
        }

        /// <summary>
        /// Enum value 0 gets the "view all actions" title and any other value gets the "view all
        /// findings" title, matching the test in GetSubNameRowsCount.
        /// </summary>
        public string TitleActionFindings()
        {
            return (int)contentType == 0 ? DisplayStrings.ActionFindings.ViewAllActions.Localised() : DisplayStrings.ActionFindings.ViewAllFindings.Localised();
        }

        /// <summary>
        /// Shared writer for field values: it sets IsFormModified, then replaces the value at
        /// index. Edit mode goes through RealmManager.Update and other modes assign directly.
        /// Passing null clears the value, which the string-based setters below do for empty input.
        /// </summary>
        private void SaveAuditDatafieldValues(int index, AuditDatafieldValues fieldValues)
        {
            IsFormModified = true;

            AuditDatafield dataField = DrafActionFinding?.DataFields[index];
            if (dataField != null)
            {
                if (SegmentType == SegementedType.Edit)
                {
                    RealmManager.Update(() => dataField.Value = fieldValues);
                }
                else
                {
                    dataField.Value = fieldValues;
                }
            }
        }
        /// <summary>
        /// Replaces field index's value with a one-item list holding the chosen location's id and
        /// name, so any earlier selection is lost. The write always goes through
        /// RealmManager.Update, whatever the SegmentType. Any exception, including one from a
        /// missing field, is ignored.
        /// </summary>
        public void UpdateInternalLocationValues(AlteRix.Models.LocationFilterAPI internalLocation, int index)
        {
            IsFormModified = true;

            try
            {
                IList<DataFieldListItem> SaveValue = new List<DataFieldListItem>();
                var dataField = GetDataField(index);
                var LocationItem = new DataFieldListItem
                {
                    Id = internalLocation.Id,
                    DisplayName = internalLocation.Name,
                };
                SaveValue.Add(LocationItem);
                var fieldValues = new AuditDatafieldValues(SaveValue.ToList());
                RealmManager.Update(() => dataField.Value = fieldValues);
            }
            catch 
            {

            }
        }

        /// <summary>
        /// Same as UpdateInternalLocationValues, applied to an external location.
        /// </summary>
        public void UpdateExternalLocationValues(AlteRix.Models.LocationFilterAPI externalLocation, int index)
        {
            IsFormModified = true;

            try
            {
                IList<DataFieldListItem> SaveValue = new List<DataFieldListItem>();

                var dataField = GetDataField(index);
                var LocationItem = new DataFieldListItem
                {
                    Id = externalLocation.Id,
                    DisplayName = externalLocation.Name,
                };
                SaveValue.Add(LocationItem);
                var fieldValues = new AuditDatafieldValues(SaveValue.ToList());
                RealmManager.Update(() => dataField.Value = fieldValues);

            }
            catch 
            {
            }
        }

        /// <summary>
        /// Stores every breadcrumb as a list item, converting each Id with Convert.ToInt32. If one
        /// conversion throws, the catch skips the whole update and the old value stays. This
        /// overload always writes through RealmManager.Update; the CIndexPath overload goes through
        /// SaveAuditDatafieldValues instead.
        /// </summary>
        public void UpdateCategoryValues(List<BreadCrumModel> breadCrumModels, int index)
        {
            IsFormModified = true;

            try
            {
                IList<DataFieldListItem> SaveValue = new List<DataFieldListItem>();

                var dataField = GetDataField(index);
                foreach (var val in breadCrumModels)
                {
                    int id1 = Convert.ToInt32(val.Id);

                    var LocationItem = new DataFieldListItem { Id = id1, DisplayName = val.Name, };
                    SaveValue.Add(LocationItem);
                }
                var fieldValues = new AuditDatafieldValues(SaveValue.ToList());
                RealmManager.Update(() => dataField.Value = fieldValues);

            }
            catch 
            {
            }
        }

        /// <summary>
        /// Stores a multi-select result as a list of option ids and display values. An empty
        /// selection stores an empty list rather than clearing the value.
        /// </summary>
        public void UpdateSelectedAuditField(int index, List<AuditOptions> selectedValues)
        {
            List<DataFieldListItem> fieldValueList = new List<DataFieldListItem>();
            foreach (var m in selectedValues)
            {
                var listItem = new DataFieldListItem { DisplayName = m.DisplayValue, Id = m.Id };
                fieldValueList.Add(listItem);
            }

            var fieldValues = new AuditDatafieldValues(fieldValueList);
            SaveAuditDatafieldValues(index, fieldValues);
        }

        /// <summary>
        /// Creates a bool value if the field has none, assigning it both through
        /// RealmManager.Update and through SaveAuditDatafieldValues. It then sets ValueBool inside
        /// RealmManager.Update, which covers both the new value and one that already existed.
        /// </summary>
        public void UpdateSelectedBoolField(int index, bool isSelected)
        {
            IsFormModified = true;

            var dataField = DrafActionFinding?.DataFields[index];
            if (dataField.Value == null)
            {
                var auditValues = new AuditDatafieldValues(isSelected);
                RealmManager.Update(() => dataField.Value = auditValues);
                SaveAuditDatafieldValues(index, auditValues);
            }
            RealmManager.Update(() => dataField.Value.ValueBool = isSelected);
        }

        /// <summary>
        /// Same sequence as UpdateSelectedBoolField, writing ValueFloat.
        /// </summary>
        public void UpdateSelectedDecimalField(int index, float floatValue)
        {
            IsFormModified = true;

            var dataField = DrafActionFinding?.DataFields[index];
            if (dataField.Value == null)
            {
                var auditValues = new AuditDatafieldValues(floatValue);
                RealmManager.Update(() => dataField.Value = auditValues);
                SaveAuditDatafieldValues(index, auditValues);
            }
            RealmManager.Update(() => dataField.Value.ValueFloat = floatValue);
        }

        /// <summary>
        /// Same sequence as UpdateSelectedBoolField, writing ValueInt.
        /// </summary>
        public void UpdateSelectedWholeNumberField(int index, int intValue)
        {
            IsFormModified = true;

            var dataField = DrafActionFinding?.DataFields[index];
            if (dataField.Value == null)
            {
                var auditValues = new AuditDatafieldValues(intValue);
                RealmManager.Update(() => dataField.Value = auditValues);
                SaveAuditDatafieldValues(index, auditValues);
            }
            RealmManager.Update(() => dataField.Value.ValueInt = intValue);
        }

        /// <summary>
        /// Parses cost text with double.TryParse under the current culture and stores it as the
        /// float Value of a measure unit. For example, "12.5" is stored as 12.5f in a culture that
        /// uses a dot as the decimal separator. Null or empty text clears the value. Text that does
        /// not parse changes nothing and does not set IsFormModified.
        /// </summary>
        public void UpdateSelectedCostAuditField(int index, string selectedValues)
        {
            if (selectedValues != null && selectedValues != "")
            {
                if (double.TryParse(selectedValues, out var value))
                {
                    var measureUnit = new DataFieldMeasureUnit();
                    measureUnit.Value = (float)value;
                    var fieldValues = new AuditDatafieldValues(measureUnit);
                    SaveAuditDatafieldValues(index, fieldValues);
                }
            }
            else
            {
                SaveAuditDatafieldValues(index, null);
            }
        }

        /// <summary>
        /// Parses float text with float.TryParse and stores it. Empty text clears the value, and
        /// unparsable text is ignored without setting IsFormModified.
        /// </summary>
        public void UpdateSelectedFloatField(int index, string selectedValues)
        {
            if (selectedValues != null && selectedValues != "")
            {
                if (float.TryParse(selectedValues, out var value))
                {
                    var fieldValues = new AuditDatafieldValues(value);
                    SaveAuditDatafieldValues(index, fieldValues);
                }
            }
            else
            {
                SaveAuditDatafieldValues(index, null);
            }
        }

        /// <summary>
        /// Writes a string value, creating the value object when the field has none. It does not
        /// set IsFormModified itself. completion runs only when the field exists, so a missing
        /// draft means the callback is never called.
        /// </summary>
        public void UpdateSelectedStringField(int index, string selectedValues, Action completion = null)
        {
            var dataField = DrafActionFinding?.DataFields[index];
            if (dataField != null)
            {
                var auditValues = new AuditDatafieldValues(selectedValues);
                if (SegmentType == SegementedType.Edit)
                {
                    if (dataField.Value == null)
                    {
                        RealmManager.Update(() => dataField.Value = auditValues);
                    }
                    RealmManager.Update(() => dataField.Value.ValueStr = selectedValues);
                }
                else
                {
                    if (dataField.Value == null)
                    {
                        dataField.Value = auditValues;
                    }
                    dataField.Value.ValueStr = selectedValues;
                }

                completion?.Invoke();
            }
        }

        /// <summary>
        /// Always writes through RealmManager.Update: first a value built from an empty string,
        /// then ValueStr set to null. The field ends up with a value object whose ValueStr is null
        /// rather than a null Value.
        /// </summary>
        public void ClearSelectedDateField(int index)
        {
            var emptyValue = new AuditDatafieldValues("");
            var dataField = DrafActionFinding?.DataFields[index];
            if (dataField != null)
            {
                RealmManager.Update(() => dataField.Value = emptyValue);
                RealmManager.Update(() => dataField.Value.ValueStr = null);
            }
        }

        /// <summary>
        /// Removes entry index from the field's selected list and unchecks every option with the
        /// same id, so the picker does not show it as still chosen. For example, with two selected
        /// entries, index 1 removes the second one and index 2 returns at once. On early returns
        /// completion is not called.
        /// </summary>
        public void DeleteSelectedValue(int cellIndex, int index, Action completion)
        {
            IsFormModified = true;

            var dataField = DrafActionFinding?.DataFields[cellIndex];
            if (dataField == null)
            {
                return;
            }

            if (dataField.Value.ValueList.Count <= index)
            {
                return;
            }
            // Id is read before removal because RemoveAt discards the entry that holds it.
            var id = dataField.Value.ValueList[index].Id.Value;
            if (SegmentType == SegementedType.Edit)
            {
                RealmManager.Update(() => dataField.Value.ValueList.RemoveAt(index));
                foreach (var item in dataField.Options)
                {
                    if (item.Id == id)
                    {
                        RealmManager.Update(() => item.IsChecked = false);
                    }
                }
            }
            else
            {
                dataField.Value.ValueList.RemoveAt(index);
                foreach (var item in dataField.Options)
                {
                    if (item.Id == id)
                    {
                        item.IsChecked = false;
                    }
                }
            }

            completion();
        }

        /// <summary>
        /// Row-based overload of GetCategoriesValue. Row - 1 maps table rows to field indexes, so
        /// row 1 reads field 0.
        /// </summary>
        public List<BreadCrumModel> GetCategoriesValue(CIndexPath indexPath)
        {
            var list = new List<BreadCrumModel>();
            var data = DrafActionFinding?.DataFields[indexPath.Row - 1];

            AuditDatafieldValues valueList = data.Value;
            if (valueList != null && valueList.ValueList != null)
            {
                var images = valueList.ValueList;

                CategoryResponse obj = RealmManager.GetObject<CategoryResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.CategoriesTag));
                if (obj != null)
                {
                    List<AlteRix.Models.LocationsDetailAPI> saveObj = obj?.ConvertTolocationsDetail();
                    foreach (var _item in images)
                    {
                        try
                        {
                            var model = saveObj.Find(x => x.Id == _item.Id);
                            var crooView = new BreadCrumModel { Name = model.Name, Id = model.Id, ParentId = model.ParentId, Type = model.Type, IsSelectable = true };
                            list.Add(crooView);
                        }
                        catch (Exception e)
                        {

                        }

                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Like GetCategoriesValue, but ids are looked up in the cached tree response read under
        /// the tree tag and filtered by nodeType. Ids that are not found are skipped through the
        /// caught exception.
        /// </summary>
        public List<BreadCrumModel> GetSelectedValues(CIndexPath indexPath, string nodeType)
        {
            var list = new List<BreadCrumModel>();
            var data = DrafActionFinding?.DataFields[indexPath.Row - 1];

            AuditDatafieldValues valueList = data.Value;
            if (valueList != null && valueList.ValueList != null)
            {
                var items = valueList.ValueList;

                GetTreeResponse obj = RealmManager.GetObject<GetTreeResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.GetTreeTag));
                if (obj != null)
                {
                    List<AlteRix.Models.LocationsDetailAPI> saveObj = obj?.ConvertTolocationsDetail(nodeType);
                    foreach (var _item in items)
                    {
                        try
                        {
                            var model = saveObj.Find(x => x.Id == _item.Id);
                            var crooView = new BreadCrumModel { Name = model.Name, Id = model.Id, ParentId = model.ParentId, Type = model.Type, IsSelectable = true };
                            list.Add(crooView);
                        }
                        catch
                        {

                        }

                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Row-based overload that writes through SaveAuditDatafieldValues, so it follows
        /// SegmentType and sets IsFormModified. Row 1 maps to field 0, and a failed id conversion
        /// abandons the whole update.
        /// </summary>
        public void UpdateCategoryValues(List<BreadCrumModel> breadCrumModels, CIndexPath indexPath)
        {
            try
            {
                IList<DataFieldListItem> SaveValue = new List<DataFieldListItem>();

                var dataField = DrafActionFinding?.DataFields[indexPath.Row - 1];
                foreach (var val in breadCrumModels)
                {
                    int id1 = Convert.ToInt32(val.Id);

                    var LocationItem = new DataFieldListItem { Id = id1, DisplayName = val.Name, };
                    SaveValue.Add(LocationItem);
                }
                var fieldValues = new AuditDatafieldValues(SaveValue.ToList());

                SaveAuditDatafieldValues(indexPath.Row - 1, fieldValues);

            }
            catch { }

        }

        /// <summary>
        /// For findingID 0, returns the draft's own actions, or null when there is no draft.
        /// Otherwise it finds the finding in the audit, then joins the actions already on it with
        /// the locally stored actions whose ParentId equals findingID, in that order. It returns
        /// null when the audit has no finding with that id, and an empty list is possible when the
        /// finding has no actions.
        /// </summary>
        public List<AuditDetailActionFinding> ActionsForFinding(int findingID)
        {
            List<AuditDetailActionFinding> savedActions = new List<AuditDetailActionFinding>();
            if (findingID == 0)
            {
                return DrafActionFinding?.Actions.ToList();
            }
            var unsavedArray = responseModel?.Findings?.Where(item => item.InternalId == findingID).ToList();
            if (unsavedArray != null && unsavedArray.Count > 0)
            {
                var singleFindingFromUnsavedFindings = unsavedArray.FirstOrDefault();
                try
                {
                    savedActions.AddRange(singleFindingFromUnsavedFindings?.Actions);
                    savedActions.AddRange(GetActionsForFinding(findingID, AFAuditID));
                }
                catch (Exception e)
                {

                }
                return savedActions;
            }
            return null;
        }

        /// <summary>
        /// Reads the locally saved ActionFindingList kept under the audit's tag and returns the
        /// detail records whose ParentId equals findingID. The result is empty when nothing is
        /// stored.
        /// </summary>
        public List<AuditDetailActionFinding> GetActionsForFinding(int findingID, int auditID)
        {
            List<AuditDetailActionFinding> actionsArray = new List<AuditDetailActionFinding>();

            ActionFindingList savedObjects = RealmManager.GetObject<ActionFindingList>(ActionFindingUploadManager.GetActionFindingTagWithAuditID(auditID));
            if (savedObjects != null && savedObjects?.ActionFindings != null)
            {
                var objects = savedObjects?.ActionFindings.ToList().FindAll(x => x.DetailActionFinding?.ParentId == findingID);
                foreach (var _object in objects)
                {
                    actionsArray.Add(_object?.DetailActionFinding);
                }
            }
            return actionsArray;
        }

        /// <summary>
        /// Uses the draft's own id as the parent. For an unsaved draft that id is 0, so it counts
        /// stored records whose ParentId is 0.
        /// </summary>
        public int GetOfflineActionsCount()
        {
            return GetActionsForFinding(AFActionFindingID, AFAuditID).Count;
        }


        /// <summary>
        /// Builds the list for the "view all" screen. It takes the audit's actions or findings,
        /// either all of them when SelectedQuestionID is 0 or only those with a matching
        /// QuestionId, then appends the locally saved records for the same type, audit and
        /// question. If the list is null and the question id is 0, the else branch runs on the null
        /// list and contributes nothing.
        /// </summary>
        public List<AuditDetailActionFinding> ActionFindingsList()
        {
            var data = new List<AuditDetailActionFinding>();
            var auditID = AFAuditID;
            if (contentType == ActionFindingType.Action)
            {
                //For Actions
                if (SelectedQuestionID == 0 && responseModel.Actions != null)
                {
                    data.AddRange(responseModel.Actions.ToList());
                }
                else
                {
                    var actionsWithQuestionID = responseModel?.Actions?.Where(item => item.QuestionId == SelectedQuestionID).ToList();
                    if (actionsWithQuestionID != null && actionsWithQuestionID.Count > 0)
                    {
                        data.AddRange(actionsWithQuestionID);
                    }
                }
            }
            else
            {
                //For Findings
                if (SelectedQuestionID == 0 && responseModel.Findings != null)
                {
                    data.AddRange(responseModel.Findings.ToList());
                }
                else
                {
                    var findingsWithQuestionID = responseModel?.Findings?.Where(item => item.QuestionId == SelectedQuestionID).ToList();
                    if (findingsWithQuestionID != null && findingsWithQuestionID.Count > 0)
                    {
                        data.AddRange(findingsWithQuestionID);
                    }
                }
            }

            var savedObjects = ActionFindingUploadManager.GetSavedObjects(contentType, auditID, SelectedQuestionID);
            if (savedObjects != null)
            {
                data.AddRange(savedObjects);
            }

            return data;
        }

        /// <summary>
        /// Flattens a location tree depth-first and writes each node's Level inside
        /// RealmManager.Update. For example, A with children B and C, where B has child D, gives
        /// A(0), B(1), D(2), C(1). It also flags the form as modified.
        /// </summary>
        public IList<AlteRix.Models.LocationsDetailAPI> GetOrderedLocationList(List<AlteRix.Models.LocationsDetailAPI> locationsList, int level)
        {
            IsFormModified = true;

            var detailLocationsList = new List<AlteRix.Models.LocationsDetailAPI>();

            foreach (var location in locationsList)
            {
                RealmManager.Update(() => location.Level = level);
                detailLocationsList.Add(location);
                if (location.SubLocations.Count > 0)
                {
                    detailLocationsList.AddRange(GetOrderedLocationList(location.SubLocations.ToList(), level + 1));
                }
            }
            return detailLocationsList;
        }

        /// <summary>
        /// An action for a finding that has no id yet is handed to the delegate, and completion
        /// reports success at once without any network call. Every other draft is uploaded through
        /// CreateNewActionFinding, and on success the response is inserted into the audit model
        /// before completion receives the result.
        /// </summary>
        public void AddNewActionFinding(Action<bool, string> completion)
        {
            if (IsActionAddedToFindings && RefernceFindingID == 0)
            {
                AddActionToUnsavedFindingDelegate?.AddNewActionToUnsavedFinding(DrafActionFinding);
                completion(true, null);
            }
            else
            {
                CreateNewActionFinding((isSucess, errorMessage, obj) => 
                {
                    if (isSucess && responseModel != null)
                    {
                        InsertAPIResponse(obj);
                    }
                    completion(isSucess, errorMessage);
                });
            }
        }

        /// <summary>
        /// Wraps media item index of the draft. The index is not range-checked.
        /// </summary>
        public AuditQuestionMediaCellViewModel GetCellViewModel(int index)
        {
            var cellViewModel = new AuditQuestionMediaCellViewModel(DrafActionFinding.MediaAttachment[index]);
            return cellViewModel;
        }

        public int GetMediaRowCount()
        {
            return DrafActionFinding?.MediaAttachment?.Count ?? 0;
        }

        /// <summary>
        /// Removes media item pos inside RealmManager.Update, then runs action. If the removal
        /// throws, for example because pos is out of range, the exception is ignored and action is
        /// not run.
        /// </summary>
        public void DeleteMediaRow(int pos, Action action)
        {
            IsFormModified = true;
            try
            {
                if (DrafActionFinding?.MediaAttachment != null && DrafActionFinding?.MediaAttachment.Count > 0)
                {
                    RealmManager.Update(() =>
                    {
                        DrafActionFinding?.MediaAttachment?.RemoveAt(pos);
                    });
                }
                action();
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Sets the value of every mandatory, editable field that has one back to null, using one
        /// RealmManager.Update per field. Fields that are not mandatory keep their values.
        /// </summary>
        public void ClearFilledMandatoryFields()
        {
            IsFormModified = true;
            try
            {
                List<AuditDatafield> mandatoryFields = DrafActionFinding.DataFields.Where(item => item.IsMandatory && item.IsEditable && item.Value != null).ToList();
                foreach (var item in mandatoryFields)
                {
                    RealmManager.Update(() =>
                    {
                        item.Value = null;
                    });
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Replaces the draft's fields with items. The clear happens before the null check, so a
        /// null items argument leaves the draft with no fields.
        /// </summary>
        public void UpdateDataFields(List<AuditDatafield> items)
        {
            DrafActionFinding?.DataFields.Clear();
            if (DrafActionFinding != null && items != null)
            {
                foreach (var item in items)
                {
                    DrafActionFinding.DataFields.Add(item);
                }
            }
        }

        /// <summary>
        /// First upload step. It posts the draft to the path for its content type, then uploads its
        /// media against the new id, then, for findings only, uploads the attached actions.
        /// completion fires once at the end of whichever branch runs. A success with a zero id
        /// skips media and actions.
        /// </summary>
        private void CreateNewActionFinding(Action<bool, string, ActionFindingResponseModel> completion)
        {
            string path = ActionFindingUploadManager.GetAPIPath(contentType);
            this.UploadRecord(DrafActionFinding, path, (isSucess, errorMessage, obj) =>
            {
                if (isSucess)
                {
                    int refrenceID = obj.GetDetailModel().InternalId ?? 0;
                    if (refrenceID != 0)
                    {
                        UploadAttachedMediaFiles(refrenceID, DrafActionFinding, obj, () =>
                        {
                            if (this.contentType == ActionFindingType.Finding)
                            {
                                // The result of the action uploads is not passed on: completion
                                // gets the finding's own success and message.
                                this.UploadAttachedActionsWithFindingID(refrenceID, obj, (actionsSuccess, actionsMessage) => completion(isSucess, errorMessage, obj));
                            }
                            else
                            {
                                completion(isSucess, errorMessage, obj);
                            }
                        });
                    }
                    else
                    {
                        completion(isSucess, errorMessage, obj);
                    }
                }
                else
                {
                    completion(isSucess, errorMessage, obj);
                }
            });
        }

        /// <summary>
        /// Posts each of the draft's actions with ParentId set to the new finding id, then uploads
        /// each action's media. A counter shared by all the callbacks is decremented once per
        /// action, and CompletionBlock reports when it reaches zero. For example, with three
        /// actions the counter goes 2, 1, 0, and only the third callback to arrive calls
        /// completion. With no actions, completion runs at once with success.
        /// </summary>
        private void UploadAttachedActionsWithFindingID(int findingInternalID, ActionFindingResponseModel parentResponseObject, Action<bool, string> completion)
        {
            IsFormModified = true;

            if (DrafActionFinding.Actions.Count <= 0)
            {
                completion(true, null);
                return;
            }

            int actionsCount = DrafActionFinding.Actions.Count;

            Dictionary<bool, string> MsgDictionary = new Dictionary<bool, string>();
            MsgDictionary[true] = "";
            MsgDictionary[false] = "";

            foreach (var item in DrafActionFinding.Actions)
            {
                // ParentId must be set before UploadRecord serializes the item, so the server
                // links the action to the finding just created.
                item.ParentId = findingInternalID;
                var path = ActionFindingUploadManager.GetAPIPath(ActionFindingType.Action);
                this.UploadRecord(item, path, (isSucess, errorMessage, obj) =>
                {
                    if (isSucess)
                    {
                        int refrenceID = obj.GetDetailModel().InternalId ?? 0;
                        if (refrenceID != 0)
                        {
                            UploadAttachedMediaFiles(refrenceID, item, obj, () =>
                            {
                                if (this.responseModel != null)
                                {
                                    try
                                    {
                                        // Adds the uploaded action to the parent response. If the
                                        // direct add throws, it is retried inside
                                        // RealmManager.Update.
                                        parentResponseObject?.GetDetailModel()?.Actions?.Add(obj.GetDetailModel());
                                    }
                                    catch (Exception e)
                                    {
                                        RealmManager.Update(() =>
                                        {
                                            parentResponseObject?.GetDetailModel()?.Actions?.Add(obj.GetDetailModel());
                                        });
                                    }
                                }
                                CompletionBlock(--actionsCount, MsgDictionary, isSucess, errorMessage, completion);
                            });

                        }
                        else
                        {
                            CompletionBlock(--actionsCount, MsgDictionary, isSucess, errorMessage, completion);
                        }
                    }
                    else
                    {
                        CompletionBlock(--actionsCount, MsgDictionary, isSucess, errorMessage, completion);
                    }
                });
            }
        }

        /// <summary>
        /// Keeps the latest message for each outcome and acts only when count reaches zero. A
        /// non-empty failure message then wins over any success. For example, with two actions, one
        /// failing with "X" and one succeeding, dic[false] is "X", so completion(false, "X") is
        /// called. A failure with an empty message is reported as success.
        /// </summary>
        private void CompletionBlock(int count, Dictionary<bool, string> dic, bool isSuccess, string message, Action<bool, string> completion)
        {
            dic[isSuccess] = message;
            if (count == 0)
            {
                if (!string.IsNullOrEmpty(dic[false]))
                {
                    completion(false, dic[false]);
                }
                else
                {
                    completion(true, dic[true]);
                }
            }
        }

        /// <summary>
        /// Serializes the record with Json.NET and calls the create API on a separate task. A null
        /// response or an exception gives the localised server-connection error. Server errors are
        /// joined one per line, each followed by a newline, so errors "A" and "B" give "A\nB\n".
        /// Otherwise completion gets success and the response.
        /// </summary>
        private async void UploadRecord(AuditDetailActionFinding item, string path, Action<bool, string, ActionFindingResponseModel> completion)
        {
            try
            {
                string sData = JsonConvert.SerializeObject(item, Formatting.None);
                ActionFindingResponseModel obj = null;
                await Task.Factory.StartNew(() =>
                {
                    obj = ActionFindingUploadManager.CallCreateActionFindingApi(sData, path);
                });
                if (obj == null)
                {
                    completion(false, DisplayStrings.Common.ServerConnectionError.Localised(), obj);
                    return;
                }
                else if (obj?.Errors?.Count > 0)
                {
                    string errorList = "";
                    foreach (var error in obj.Errors)
                    {
                        errorList = errorList + error.Message + "\n";
                    }
                    completion(false, errorList, obj);
                    return;
                }
                completion(true, null, obj);
            }
            catch (Exception e)
            {
                completion(false, DisplayStrings.Common.ServerConnectionError.Localised(), null);
            }
        }

        /// <summary>
        /// Uploads attachments one at a time, awaiting each, and adds each returned attachment to
        /// the parent response's media list. It stops at the first response that is null, has
        /// errors, or carries a message without an attachment. completion is still called in that
        /// case, so the caller cannot tell a partial upload from a full one.
        /// </summary>
        private async void UploadAttachedMediaFiles(int actionFindingID, AuditDetailActionFinding ActionFindingToBeCreated, ActionFindingResponseModel parentObj, Action completion)
        {
            foreach (var item in ActionFindingToBeCreated.MediaAttachment)
            {
                var type = ActionFindingUploadManager.GetMediaParentType(this.contentType);
                var path = MediaUploadManager.GetAPIPath(type, AFAuditID, AFQuestionID, actionFindingID);
                var obj = await MediaUploadManager.CallUploadMediaAPIAsync(item, path);
                if (obj == null || obj?.Errors?.Count > 0 || (obj?.ReferenceAttachmentModel == null) && !string.IsNullOrEmpty(obj?.Message))
                {
                    completion();
                    return;
                }
                else if (obj?.ReferenceAttachmentModel != null)
                {
                    parentObj?.GetDetailModel()?.MediaAttachment?.Add(obj.ReferenceAttachmentModel);
                }
            }
            completion();
        }

        /// <summary>
        /// Local-save path for an action attached to a finding. With a known finding id, the draft
        /// is added to that finding's Actions inside RealmManager.Update; if the audit has no such
        /// finding, nothing is added. With id 0, the draft goes to the unsaved-finding delegate.
        /// </summary>
        private void AddActionToFindingDataSource()
        {
            IsFormModified = true;
            if (RefernceFindingID != 0)
            {
                var unsavedArray = responseModel?.Findings?.Where(item => item.InternalId == RefernceFindingID).ToList();
                var finidng = unsavedArray != null && unsavedArray.Count > 0 ? unsavedArray.FirstOrDefault() : null;
                if (finidng != null)
                {
                    RealmManager.Update(() =>
                    {
                        finidng?.Actions?.Add(DrafActionFinding);
                    });
                }
            }
            else
            {
                AddActionToUnsavedFindingDelegate?.AddNewActionToUnsavedFinding(DrafActionFinding);
            }
        }



        /// <summary>
        /// Puts an uploaded record where it belongs: under its parent finding when it is an action
        /// attached to a saved finding, otherwise in the audit's top-level lists.
        /// </summary>
        private void InsertAPIResponse(ActionFindingResponseModel obj)
        {
            if (IsActionAddedToFindings && RefernceFindingID != 0)
            {
                InsertNewActionForFinding(obj, RefernceFindingID);
            }
            else
            {
                InsertNewActionFinding(obj);
            }
        }

        /// <summary>
        /// Adds the uploaded record to the audit's Actions or Findings. Any entry with the same
        /// non-zero InternalId is removed first, so a record that is uploaded again replaces its
        /// old copy instead of appearing twice.
        /// </summary>
        private void InsertNewActionFinding(ActionFindingResponseModel obj)
        {
            IsFormModified = true;
            switch (contentType)
            {
                case ActionFindingType.Action:
                    var removeDuplicateItem = responseModel.Actions.ToList().Find(x => x.InternalId == obj.GetDetailModel().InternalId);
                    if (removeDuplicateItem != null && obj.GetDetailModel().InternalId != 0)
                    {
                        RealmManager.Update(() => responseModel.Actions.Remove(removeDuplicateItem));
                    }
                    RealmManager.Update(() => responseModel.Actions.Add(obj.GetDetailModel()));
                    break;

                case ActionFindingType.Finding:
                    var removeDuplicateFindingItem = responseModel.Findings.ToList().Find(x => x.InternalId == obj.GetDetailModel().InternalId);
                    if (removeDuplicateFindingItem != null && obj.GetDetailModel().InternalId != 0)
                    {
                        RealmManager.Update(() => responseModel.Findings.Remove(removeDuplicateFindingItem));
                    }
                    RealmManager.Update(() => responseModel.Findings.Add(obj.GetDetailModel()));
                    break;
            }
        }

        /// <summary>
        /// Adds the uploaded action to the matching finding's Actions inside RealmManager.Update.
        /// Nothing happens when the audit has no finding with that id.
        /// </summary>
        public void InsertNewActionForFinding(ActionFindingResponseModel obj, int referenceFindingID)
        {
            IsFormModified = true;

            var unsavedArray = responseModel?.Findings?.Where(item => item.InternalId == referenceFindingID).ToList();
            var finidng = unsavedArray != null && unsavedArray.Count > 0 ? unsavedArray.FirstOrDefault() : null;
            if (finidng != null)
            {
                RealmManager.Update(() =>
                {
                    finidng?.Actions?.Add(obj.GetDetailModel());
                });
            }
        }

        /// <summary>
        /// Opens the draft's media in view-only mode at the tapped index, tagging the viewer with
        /// the audit, question and record ids so it can place the media.
        /// </summary>
        public void ItemTapped(int index)
        {
            var model = new ImageViewerViewModel(DrafActionFinding.MediaAttachment.ToList(), ImageAccessType.ViewOnly, contentType == ActionFindingType.Action ? ScreenType.ScreenTypeActionFinding : ScreenType.ScreenTypeFinding, AFAuditID, AFQuestionID, AFActionFindingID, index);
            NavigateToImageViewerController(model, index);
        }

        public bool IsUserInteractionEnabled()
        {
            return accessType == AccessType.Editable;

        }

        /// <summary>
        /// Fetches the short-form detail on a separate task and passes the result to completion.
        /// The result is null when the request fails. The local variable named responseModel hides
        /// the field of the same name inside this method.
        /// </summary>
        public async void GetActionFindingDetails(int identifier, Action<ActionFindingDetailResponseModel> completion)
        {
            ActionFindingDetailResponseModel responseModel = null;
            await Task.Factory.StartNew(() =>
            {
                var obj = CallActionFindingDetailApi(identifier);
                responseModel = obj;
            });
            completion(responseModel);
        }

        /// <summary>
        /// Picks the short-form detail URL for the content type. ActionDetailUrl is kept only when
        /// the type is neither Action nor Finding.
        /// </summary>
        private string GetURL()
        {
            var url = AppAPI.ActionDetailUrl;
            switch (contentType)
            {
                case ActionFindingType.Action:
                    url = AppAPI.ActionShortformDetailUrl;
                    break;
                case ActionFindingType.Finding:
                    url = AppAPI.FindingShortformDetailUrl;
                    break;
            }
            return url;
        }

        /// <summary>
        /// Sends a GET request with the access token, customer licence id and platform headers. The
        /// URL template is filled with the identifier as its first argument and the user name as
        /// its second. Any exception returns null.
        /// </summary>
        private ActionFindingDetailResponseModel CallActionFindingDetailApi(int identifier)
        {
            try
            {
                var header = new Dictionary<string, string> { { "Authorization", SharedAppManager.Instance.AccessToken }, { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId }, { "Platform", "Mobile" } };
                var pass = new RequestParams() { Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(GetURL(), identifier, SharedAppManager.Instance.UserName), AdditionalHeaders = header, Method = eHttpMethod.GET, ContentType = eContentType.JSON };
                var response = RequestHelper.GetResponse<ActionFindingDetailResponseModel>(pass);
                return response;

            }
            catch (Exception e)
            {
                return null;
            }
        }

        public AuditDetailActionFinding GetResponseModel(ActionFindingDetailModel responseModel)
        {
            return GetAuditDetailActionFinding(responseModel);
        }

        /// <summary>
        /// Converts a fetched detail model into the draft record type used by this form.
        /// </summary>
        public AuditDetailActionFinding GetAuditDetailActionFinding(ActionFindingDetailModel actionFindingDetailModel)
        {
            var actionFinding = new AuditDetailActionFinding(actionFindingDetailModel);
            return actionFinding;
        }

        /// <summary>
        /// Lists, one per line, the labels of fields that are mandatory, editable, not hidden and
        /// have no value. An empty string means every such field is filled.
        /// </summary>
        public static string GetUnfilledMandatoryFields(IList<AuditDatafield> datafields)
        {
            StringBuilder bulletPoints = new StringBuilder();
            List<AuditDatafield> mandatoryFields = new List<AuditDatafield>();
            mandatoryFields = datafields.Where(item => item.IsMandatory && item.IsEditable && !item.IsHidden && !AuditDatafieldValues.IsNotNullOrEmpty(item.Value)).ToList();
            foreach (var item in mandatoryFields)
            {
                bulletPoints.AppendLine(item.FieldLabel);
            }

            string returnString = bulletPoints.ToString();
            return returnString;
        }
        /// <summary>
        /// Wraps the unfilled labels in the localised "please complete" and "to proceed" text, or
        /// returns null when nothing is missing.
        /// </summary>
        public static string CheckIfMandatoryFieldsFilled(IList<AuditDatafield> datafields)
        {
            var mandatoryFieldsString = GetUnfilledMandatoryFields(datafields);
            if (!string.IsNullOrEmpty(mandatoryFieldsString))
            {
                var returnString = string.Format("{0}\n {1} {2}", DisplayStrings.Common.PleaseComplete.Localised(), mandatoryFieldsString, DisplayStrings.Common.ToProceed.Localised());
                return returnString;
            }
            return null;
        }


        /// <summary>
        /// Instance version for the draft. Unlike the static one, it does not skip hidden fields.
        /// It also lists any DataFieldHtml field whose value exists but whose text is empty, even
        /// if that field is not mandatory.
        /// </summary>
        public string GetUnfilledMandatoryFields()
        {
            StringBuilder bulletPoints = new StringBuilder();


            List<AuditDatafield> mandatoryFields = new List<AuditDatafield>();
            mandatoryFields = DrafActionFinding.DataFields.Where(item => (item.IsMandatory && item.IsEditable && !AuditDatafieldValues.IsNotNullOrEmpty(item.Value)) || (item.FieldType == "DataFieldHtml" && item.Value != null && item.Value.ValueStr == string.Empty)).ToList();
            foreach (var item in mandatoryFields)
            {
                bulletPoints.AppendLine(item.FieldLabel);
            }

            string returnString = bulletPoints.ToString();
            return returnString;
        }


        /// <summary>
        /// Same wrapping as the static overload, but its format string has no spaces between the
        /// parts.
        /// </summary>
        public string CheckIfMandatoryFieldsFilled()
        {
            var mandatoryFieldsString = GetUnfilledMandatoryFields();
            if (!string.IsNullOrEmpty(mandatoryFieldsString))
            {
                var returnString = string.Format("{0}\n{1}{2}", DisplayStrings.Common.PleaseComplete.Localised(), mandatoryFieldsString, DisplayStrings.Common.ToProceed.Localised());
                return returnString;
            }
            return null;
        }

        /// <summary>
        /// Removes media item index inside RealmManager.Update. An invalid index or a missing media
        /// list causes an exception that is ignored.
        /// </summary>
        public void RemoveMedia(int index)
        {
            try
            {
                RealmManager.Update(() =>
                {
                    DrafActionFinding?.MediaAttachment.RemoveAt(index);
                });
            }
            catch (Exception e)
            {

            }
        }

        public IList<AuditDetailAttachments> GetMediaList()
        {
            return DrafActionFinding?.MediaAttachment;
        }

        /// <summary>
        /// Adds an attachment and flags the form. Edit mode writes through RealmManager.Update.
        /// Other modes add directly and retry inside RealmManager.Update if the direct add throws.
        /// </summary>
        public void AddMedia(AuditDetailAttachments obj)
        {
            IsFormModified = true;
            if (SegmentType == SegementedType.Edit)
            {
                RealmManager.Update(() =>
                {
                    DrafActionFinding?.MediaAttachment?.Add(obj);
                });
            }
            else
            {
                try
                {
                    DrafActionFinding?.MediaAttachment?.Add(obj);
                }
                catch (Exception e)
                {
                    RealmManager.Update(() =>
                    {
                        DrafActionFinding?.MediaAttachment?.Add(obj);
                    });
                }
            }
        }

        /// <summary>
        /// Counts the actions already on the draft plus the locally stored actions whose parent id
        /// is the draft's id.
        /// </summary>
        public int GetActionsCount()
        {
            return (DrafActionFinding?.Actions?.Count ?? 0) + GetOfflineActionsCount();
        }

        /// <summary>
        /// Saves without uploading. An attached action goes to its finding or to the delegate. Any
        /// other draft is stored through ActionFindingUploadManager under this audit, and the
        /// audit's mobile update time is stamped.
        /// </summary>
        public void SaveNewActionFindingLocally()
        {
            if (IsActionAddedToFindings)
            {
                AddActionToFindingDataSource();
            }
            else
            {
                ActionFindingUploadManager.SaveActionFindingLocally(AFAuditID, DrafActionFinding, contentType);
                UpdateMobileUpdatedDateTime();
            }
        }

        /// <summary>
        /// Adds an action to the draft. If the direct add throws, it is retried inside
        /// RealmManager.Update.
        /// </summary>
        public void AddAction(AuditDetailActionFinding action)
        {
            try
            {
                DrafActionFinding?.Actions?.Add(action);
            }
            catch(Exception e)
            {
                RealmManager.Update(() =>
                {
                    DrafActionFinding?.Actions?.Add(action);
                });
            }
        }
    }
}
