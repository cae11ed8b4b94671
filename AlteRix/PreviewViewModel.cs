/*
 * Backs an editable record form whose fields are the data source's list of DetailFieldsModel
 * entries, addressed by list index or by the Row of a CIndexPath. Most field update methods build
 * an AuditDatafieldValues of the shape the field uses, write it inside RealmManager.Update and
 * then set IsFormModified, whose setter tells both the data source and Delegate to refresh their
 * mobile update time. Read helpers turn stored ids back into BreadCrumModel lists by looking them
 * up in cached Realm responses. UploadMediaAttachments sends offline media files and deletes
 * removed attachments one request at a time, then updates local attachment state only for the
 * requests that succeeded.
 */
using AlteRix.Models;
using AlteRix.Services;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Realms;
using RestSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace AlteRix
{
    /// <summary>
    /// View model that sits between a form screen and a PreviewViewModelDataSource; it holds little
    /// state of its own and passes most reads and writes through to the data source.
    /// </summary>
    public class PreviewViewModel
    {
        /// <summary>
        /// Source of the form's fields, media lists, ids and titles. Members that call it without
        /// the null-conditional operator, such as GetDataFields, throw NullReferenceException when
        /// it is null, while members using ?. fall back to null or 0.
        /// </summary>
        public PreviewViewModelDataSource dataSource;
        /// <summary>
        /// Receives UpdateMobileUpdateDateTime on every IsFormModified assignment; left null by the
        /// two-argument constructor, in which case that notification is skipped.
        /// </summary>
        public PreviewViewModelDelegate Delegate;
        /// <summary>
        /// Target for ShowAction; when null, ShowAction does nothing.
        /// </summary>
        public PreviewViewModelPopUpDelegate PreviewViewModelPopUpDelegate;
        /// <summary>
        /// Passed into the cell view models built by GetUnitTitleValuesModel.
        /// </summary>
        public SegementedType segementedType;
        public delegate void GoToImageViewerController(ImageViewerViewModel imageViewerViewModel,int index);
        public PreviewViewModel.GoToImageViewerController NavigateToImageViewerController;
        public string SubTypeName;
        public string ParentRecordId;
        /// <summary>
        /// Copied into manualReadOnly of every cell view model built by GetUnitTitleValuesModel and
        /// GetCellViewModel.
        /// </summary>
        public bool IsReadOnly;
        public bool IsNotEditable;
        public string RecordId;

        private bool _isFormModified;
        /// <summary>
        /// Title applied to the choose-action view model; set by UpdateChooseActiontitle and null
        /// until then, so a GetChooseActionViewModel call made first gives the view model a null
        /// title.
        /// </summary>
        private string chooseActionTitle;
        public bool IsFormModified {
            get
            {
                return _isFormModified;
            }
            // The setter notifies on every assignment, including false and including a value equal
            // to the current one, so each field update also refreshes the update time in the data
            // source and the delegate.
            set
            {
                _isFormModified = value;
                dataSource?.UpdateMobileUpdateDateTime();
                Delegate?.UpdateMobileUpdateDateTime(this);
            }
        }

        /// <summary>
        /// Readonly and not assigned by either constructor, so IsUserInteractionEnabled returns
        /// true for every instance.
        /// </summary>
        private readonly AccessType accessType = AccessType.Editable;
        /// <summary>
        /// Cached result of the last GetChooseActionViewModel call; ShowAction passes whatever is
        /// cached, which is null before any build.
        /// </summary>
        private ChooseActionViewModel chooseActionViewModel;

        public List<AuditDetailAttachments> MediaAttachments
        {
            get => dataSource?.GetMediaAttachments();
        }

        public List<AuditDetailAttachments> RemovedMediaAttachemnts
        {
            get => dataSource?.GetRemovedMediaAttachments();
        }
        public int AFActionFindingID
        {
            // Returns 0 when there is no data source.
            get => dataSource?.GetIntenalId() ?? 0;
        }

        public ActionFindingType AFContentType
        {
            // Fixed to Action regardless of the data source.
            get => ActionFindingType.Action;
        }

        /// <summary>
        /// Second condition for ShouldShowWarningAlert on forms that are not create forms; it only
        /// counts together with IsFormModified and a live connection.
        /// </summary>
        public bool ShouldShowBackButtonAlert = false;

        /// <summary>
        /// Leaves Delegate null, so IsFormModified changes only reach the data source.
        /// </summary>
        public PreviewViewModel(PreviewViewModelDataSource _dataSource, SegementedType _segementedType)
        {
            dataSource = _dataSource;
            segementedType = _segementedType;
        }

        public PreviewViewModel(PreviewViewModelDataSource _dataSource, PreviewViewModelDelegate _delegate, SegementedType _segementedType)
        {
            dataSource = _dataSource;
            Delegate = _delegate;
            segementedType = _segementedType;
        }

        /// <summary>
        /// Returns the data source's list as given; the index-based members below read entries from
        /// it directly.
        /// </summary>
        public List<DetailFieldsModel> GetDataFields()
        {
            return dataSource.GetRecordDataFields();
        }

        public string GetRecordType()
        {
            // Find returns null when no field is named RecordType, and reading PlainValue then
            // throws; the catch turns that, or a null data source, into a null result.
            try
            {
                return dataSource.GetRecordDataFields().Find(x => x.Name == DatafieldName.RecordType).PlainValue;

            }
            catch
            {
                return null;
            }
        }

        public List<AuditDetailAttachments> GetMediaList()
        {
            return dataSource.GetMediaAttachments();
        }

        /// <summary>
        /// A null or empty title falls back to the localised choose-action text; the view model is
        /// then rebuilt at once so the new title is applied to it.
        /// </summary>
        public void UpdateChooseActiontitle(string title, int result,bool isThreeOptions)
        {
            if (string.IsNullOrEmpty(title))
            {
                chooseActionTitle = DisplayStrings.Common.ChooseAction.Localised();
            }
            else
            {
                chooseActionTitle = title;
            }
            GetChooseActionViewModel(result, isThreeOptions);
        }

        /// <summary>
        /// Asks the data source for a fresh view model each call, passing result and isThreeOptions
        /// through unchanged, then stamps the stored title onto it when one came back.
        /// </summary>
        public ChooseActionViewModel GetChooseActionViewModel(int result,bool isThreeOptions)
        {
            chooseActionViewModel = dataSource?.GetChooseActionViewModel(result,isThreeOptions);
            if (chooseActionViewModel != null) {
                chooseActionViewModel.Title = chooseActionTitle;
            }
            return chooseActionViewModel;
        }
        public void ShowAction(bool showDetailScreen)
        {
            // Uses the view model built by the latest GetChooseActionViewModel call, so
            // UpdateChooseActiontitle or GetChooseActionViewModel must run first for the popup to
            // get one.
            PreviewViewModelPopUpDelegate?.ShowActionView(chooseActionViewModel, dataSource?.GetChooseActionSource(), showDetailScreen);
        }

        public bool IsImagesViewVisible()
        {
            return dataSource.IsImagesViewVisible();
        }
        public bool IsCorrectiveActionPlan()
        {
            // A type test on the data source object itself, unlike IsFindingActionForm, which
            // tests the data source's model.
            if (dataSource is CorrectiveActionPlanShortFormViewModel)
            {
                return true;
            }
            return false;
        }

        public string GetUnfilledMandatoryFields() {

            // Collects the labels of required fields that the user can still fill, one per line.
            StringBuilder stringBuilder = new StringBuilder();
            List<DetailFieldsModel> unfilledMandatoryFields = new List<DetailFieldsModel>();
            // A field counts only when it is mandatory, editable, visible and its value fails
            // AuditDatafieldValues.IsNotNullOrEmpty; a mandatory but hidden or read-only empty
            // field is left out.
            unfilledMandatoryFields = GetDataFields().Where(item=>item.IsMandatory && !item.ReadOnly && !item.IsHidden && !AuditDatafieldValues.IsNotNullOrEmpty(item.Value)).ToList();
            foreach (var item in unfilledMandatoryFields)
            {
                stringBuilder.AppendLine(item.FieldLabel);
            }
            // AppendLine ends each label with a newline, so two missing fields "Owner" and "Due"
            // give "Owner\nDue\n"; with none missing the result is an empty string.
            var missingNameFields = stringBuilder.ToString();
            return missingNameFields;
        }

        public string CheckIfMandatoryFieldsFilled() {
            // Returns null when every required field is filled; otherwise returns the prompt text
            // built around the missing labels.
            var missingNameFields = GetUnfilledMandatoryFields();
            if (!string.IsNullOrEmpty(missingNameFields)) {

                // The label block sits between the localised "please complete" and "to proceed"
                // texts, so callers can show it directly as an alert message.
                string missedFieldsListMessage = $"{DisplayStrings.Common.PleaseComplete.Localised()}\n {missingNameFields} {DisplayStrings.Common.ToProceed.Localised()}";
                return missedFieldsListMessage;

            }
            return null;
        }

        public bool ShouldShowWarningAlert()
        {
            // Because && binds tighter than ||, this is true for a modified create form, or for a
            // modified form with ShouldShowBackButtonAlert set while a network connection is
            // present. A modified edit form with the flag set but offline returns false.
            if ((dataSource?.IsCreateForm() ?? false) && IsFormModified ||
                (IsFormModified && ShouldShowBackButtonAlert && CrossConnectivity.Current.IsConnected))

            {
                return true;
            }
            return false;
        }

        public void ClearMediaAttachements()
        {
        }

        /// <summary>
        /// Loads the cached ActionShortFormResponse for this record's internal id and compares its
        /// mobile update time, the server's last update time and its last download time. Any
        /// exception, including a missing cached object or entity, yields -1; other values come
        /// straight from CompareModifiedRecordDateWithUpdateDate.
        /// </summary>
        public int CheckOptionsConditions(RecordLastUpdatedModel recordLastUpdatedModel)

        {
            // Assigned on both the success and failure paths.
            int compareResult;
            try
            {
                ActionShortFormResponse actionShortForm = RealmManager.GetObject<ActionShortFormResponse>
                    (SharedAppManager.Instance.GetDatabaseTag(dataSource?.GetIntenalId().ToString()));
               compareResult = String_Extension.CompareModifiedRecordDateWithUpdateDate(actionShortForm.Entity.MobileUpdatedDateTime, recordLastUpdatedModel.RecordLastUpdated.LastUpdatedDateTime,actionShortForm.Entity.LastDownloadedTime);
            }
            catch (Exception)
            {
                compareResult = -1;
            }
            return compareResult;
        }
        public bool IsUserInteractionEnabled()
        {
            return (accessType == AccessType.Editable);
        }
        /// <summary>
        /// Builds a cell view model from the field at the given list index; an index outside the
        /// list throws ArgumentOutOfRangeException from the list indexer, not a null result.
        /// </summary>
        public ActionFindingDetailTVCellViewModel GetUnitTitleValuesModel(int index)
        {
            DetailFieldsModel dataField = GetDataFields()[index];
            if (dataField != null)
            {
                var cellViewModel = new ActionFindingDetailTVCellViewModel((DataField)dataField, segementedType,
                        DataFieldTypeEnum.eFTString, true);
                cellViewModel.manualReadOnly = IsReadOnly;
                // Confidentiality is only shown on existing records; on a create form it is always
                // false whatever the field says.
                cellViewModel.IsFieldConfidentail=!dataSource.IsCreateForm() && dataField.Confidential;
                return cellViewModel;
            }
            else return null;
        }
        /// <summary>
        /// Same as GetUnitTitleValuesModel but uses the other cell view model constructor and takes
        /// the row from a CIndexPath.
        /// </summary>
        public ActionFindingDetailTVCellViewModel GetCellViewModel(CIndexPath indexPath)
        {
            DetailFieldsModel dataField = GetDataFields()[indexPath.Row];
            if(dataField == null)
            {
                return null;
            }
            else
            {
                var cellViewModel = new ActionFindingDetailTVCellViewModel((DataField)dataField, false);
                cellViewModel.manualReadOnly = IsReadOnly;
                cellViewModel.IsFieldConfidentail=!dataSource.IsCreateForm() && dataField.Confidential;
                return cellViewModel;
            }
            
        }
        /// <summary>
        /// Number of options in the field's MSCategoryList, used as the picker's row count.
        /// </summary>
        public int GetPickListNamesCount(int index)
        {
            var cellViewModel = GetDataFields()[index].Options.MSCategoryList.Count;
            return cellViewModel;
        }

        /// <summary>
        /// rowIndex indexes that same MSCategoryList, so it must be below
        /// GetPickListNamesCount(index).
        /// </summary>
        public string GetPickListNames(int index, int rowIndex)
        {
            DetailFieldOptionsModel bovalue = GetDataFields()[index].Options.MSCategoryList[rowIndex];
            var displayValue = bovalue.DisplayValue;
            return displayValue;
        }

        public void AddMedia(AuditDetailAttachments obj) {

            // The data source owns the attachment list; this only forwards the item.
            dataSource?.AddImage(obj);
        }

        public void RemoveMedia(AuditDetailAttachments obj, bool isOffline)
        {
            // isOffline is passed through so the data source can treat items that exist only
            // locally differently from uploaded ones.
            dataSource?.RemoveImage(obj, isOffline);
        }

        public bool IsFindingActionForm()
        {
            // Tests the model returned by the data source, not the data source itself.
            if (dataSource?.GetModel() is ActionShortFormModel)
            {
                return true;
            }
            return false;
        }
        public string GetTitle()
        {
            return dataSource?.GetTitle();
        }
        public int GetVersionItemId()
        {
            // Returns 0 when there is no data source.
            return dataSource?.GetVersionItemId() ?? 0;
        }

        public int GetInternalId()
        {
            return dataSource?.GetIntenalId() ?? 0;
        }
        /// <summary>
        /// Stores a number as a measure-unit value without a unit, replacing whatever the field
        /// held before.
        /// </summary>
        public void UpdateSelectedCostAuditField(CIndexPath indexPath, string selectedValues)
        {
            try
            {
                DetailFieldsModel dataField = GetDataFields()[indexPath.Row];

                // Convert.ToSingle parses with the current culture, so "12.5" gives 12.5 in a
                // culture with a dot as decimal separator; non-numeric text throws
                // FormatException, which the empty catch swallows, leaving the field unchanged and
                // the form not marked modified.
                var datafieldMeasureUnitValue = new DataFieldMeasureUnit()
                                        { Value = Convert.ToSingle(selectedValues) };
                var fieldValues = new AuditDatafieldValues(datafieldMeasureUnitValue);
                RealmManager.Update(() =>
                {
                    dataField.Value = fieldValues;
                });
                IsFormModified = true;
            }
            catch
            {
            }

        }
        /// <summary>
        /// Unlike the cost field, text that does not parse is not ignored: it clears the field.
        /// </summary>
        public void UpdateSelectedFloatField(CIndexPath indexPath, string selectedValues)
        {

            try
            {
                DetailFieldsModel dataField = GetDataFields()[indexPath.Row];
                float floatValue;
                // TryParse uses the current culture; an empty string or "abc" returns false.
                bool isFloatParse = float.TryParse(selectedValues, out floatValue);
                if (isFloatParse)
                {
                    var fieldValues = new AuditDatafieldValues(floatValue);

                    RealmManager.Update(() =>
                    {
                        dataField.Value = fieldValues;
                    });
                    IsFormModified = true;
                }
                else {
                    // The failed-parse branch still marks the form modified, so clearing a number
                    // counts as an edit.
                    RealmManager.Update(() =>
                    {
                        dataField.Value = null;
                    });
                    IsFormModified = true;
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Creates the value container first when the field has none, because the later ValueStr
        /// write needs a non-null Value.
        /// </summary>
        public void UpdateSelectedStringField(CIndexPath indexPath, string selectedValues)
        {
            try
            {
                DetailFieldsModel dataField = GetDataFields()[indexPath.Row];

                if (dataField.Value == null)
                {
                    var auditValues = new AuditDatafieldValues(selectedValues);
                    RealmManager.Update(() =>
                    {
                        dataField.Value = auditValues;
                    });
                    IsFormModified = true;
                }
                // Runs in both cases; for a new container it writes the same string a second time.
                RealmManager.Update(() =>
                {
                    dataField.Value.ValueStr = selectedValues;
                });
                IsFormModified = true;
            }
            catch
            {
            }
        }
        public DetailFieldsModel GetDataField(CIndexPath indexPath)
        {
            try
            {
                return GetDataFields()[indexPath.Row];
            }
            catch
            {
                return null;
            }
        }
        public void SetFormModified()
        {
            IsFormModified = true;
        }
        public void UpdateSelectedBoolField(CIndexPath indexPath, bool isSelected)
        {
            try
            {
                // Same pattern as the string field: make sure a Value exists, then set ValueBool.
                DetailFieldsModel dataField = GetDataFields()[indexPath.Row];

                if (dataField.Value == null)
                {
                    var auditValues = new AuditDatafieldValues(isSelected);
                    RealmManager.Update(() =>
                    {
                        dataField.Value = auditValues;
                    });
                    IsFormModified = true;
                }
                RealmManager.Update(() =>
                {
                    dataField.Value.ValueBool = isSelected;
                });
                IsFormModified = true;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Adds one attachment to a CAP attachment list field, creating the list on first use.
        /// completion is invoked after the try block, so it runs whether the update succeeded or an
        /// exception was swallowed.
        /// </summary>
        public void UpdateSelectedCAPAttachment(CIndexPath indexPath, AuditDetailAttachments certificateAttachment, Action completion)
        {
            try
            {
                DataFieldCAPAttachmentListItem
                        CAPAttachmentListItem = new DataFieldCAPAttachmentListItem();
                // Convert.ToBase64String throws ArgumentNullException when FileData is null; the
                // catch absorbs it and nothing is stored.
                CAPAttachmentListItem.FileContent = Convert.ToBase64String(certificateAttachment.FileData);
                CAPAttachmentListItem.Description = certificateAttachment.FileName;
                CAPAttachmentListItem.AttachmentURI = certificateAttachment.Url;
                DetailFieldsModel dataField = GetDataFields()[indexPath.Row];

                if (dataField.Value == null)
                {

                    var auditValues = new AuditDatafieldValues(new List<DataFieldCAPAttachmentListItem>() { CAPAttachmentListItem });
                    RealmManager.Update(() =>
                    {
                        dataField.Value = auditValues;
                    });
                    IsFormModified = true;
                }
                else
                {
                    // Duplicates are detected by Description, which holds the file name, so a
                    // second file with the same name is not added; ToList gives a plain list so
                    // Find can be used.
                    var atttachmentAlreadyExists = dataField.Value.CAPAttachmentList.ToList().Find(x => x.Description == CAPAttachmentListItem.Description);

                    if (atttachmentAlreadyExists == null)
                    {
                        RealmManager.Update(() =>
                        {
                            dataField.Value.CAPAttachmentList.Add(CAPAttachmentListItem);
                        });
                    }
                }
                // Set even when the attachment already existed and nothing changed.
                IsFormModified = true;

            }
            catch
            {

            }
            completion.Invoke();
        }
        public void DeleteSelectedCAPAttachment(CIndexPath indexPath, DataFieldCAPAttachmentListItem certificateAttachment, Action completion)
        {
            try
            {
                DetailFieldsModel dataField = GetDataFields()[indexPath.Row];
                // Pairs each list item with its position so a match can be removed by index; items
                // are matched on Description only.
                foreach (var item in dataField?.Value?.CAPAttachmentList.Select((value, i) => new {value, i}))
                {
                    var value =  item.value;
                    var index = item.i;
                    if (value.Description == certificateAttachment.Description)
                    {
                        RealmManager.Update(() =>
                        {
                            dataField.Value.CAPAttachmentList.RemoveAt(index);

                        });
                    }
                }
                IsFormModified = true;
            }
            catch
            {
            }
            // Invoked after the try block, so the caller is notified on success and after a
            // swallowed exception alike.
            completion.Invoke();
        }
        public void UpdateSelectedDecimalField(CIndexPath indexPath, float floatValue)
        {
            try
            {
                // Same create-then-assign pattern as the string field, writing ValueFloat.
                DetailFieldsModel dataField = GetDataFields()[indexPath.Row];

                if (dataField.Value == null)
                {
                    var auditValues = new AuditDatafieldValues(floatValue);
                    RealmManager.Update(() =>
                    {
                        dataField.Value = auditValues;
                    });
                    IsFormModified = true;
                }
                RealmManager.Update(() =>
                {
                    dataField.Value.ValueFloat = floatValue;
                });
                IsFormModified = true;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Sets the number part of a unit-of-measure field while keeping its chosen unit.
        /// </summary>
        public void UpdateUOMValue(CIndexPath indexPath, float floatValue)
        {
            try
            {
                DetailFieldsModel dataField = GetDataFields()[indexPath.Row];

                // With no value or no unit part yet, a fresh measure value is created with a
                // placeholder unit of Id 0 and an empty name, so a unit picked later replaces only
                // the unit.
                if (dataField.Value == null || dataField.Value?.DataFieldUnit == null)
                {
                    var unitValue = new UnitDict() { Id = 0, Value = "" };
                    var datafieldMeasureUnitValue = new DataFieldMeasureUnit() { Unit = unitValue, Value = floatValue};
                    var fieldValues = new AuditDatafieldValues(datafieldMeasureUnitValue);
                    RealmManager.Update(() =>
                    {
                        dataField.Value = fieldValues;
                    });
                }
                else
                {

                    // Otherwise the existing container is changed in place and then assigned back
                    // to the field in a second write.
                    var auditDataFieldValue = dataField.Value;
                    RealmManager.Update(() =>
                    {
                        auditDataFieldValue.DataFieldUnit.Value = floatValue;
                    });
                    RealmManager.Update(() =>
                    {
                        dataField.Value = auditDataFieldValue;
                    });
                }
                IsFormModified = true;
            }
            catch
            {
            }
        }
        public void UpdateSelectedWholeNumberField(CIndexPath indexPath, int intValue)
        {
            try
            {
                // Same create-then-assign pattern as the string field, writing ValueInt.
                DetailFieldsModel dataField = GetDataFields()[indexPath.Row];

                if (dataField.Value == null)
                {
                    var auditValues = new AuditDatafieldValues(intValue);
                    RealmManager.Update(() =>
                    {
                        dataField.Value = auditValues;
                    });
                    IsFormModified = true;
                }
                RealmManager.Update(() =>
                {
                    dataField.Value.ValueInt = intValue;
                });
                IsFormModified = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Removes the selected entry at cellIndex from a multi-select field and clears the
        /// matching option's check mark. An out-of-range cellIndex does nothing and leaves
        /// IsFormModified untouched.
        /// </summary>
        public void DeleteSelectedValue(CIndexPath indexPath, int cellIndex,Action completion)
        {
            try
            {
                DetailFieldsModel dataField = GetDataFields()[indexPath.Row];
                if (dataField.Value.ValueList.Count > cellIndex)
                {
                    // The id is read before removal because the entry is gone afterwards.
                    int ChoiceId = dataField.Value.ValueList[cellIndex].Id.Value; // Value from details 
                    RealmManager.Update(() =>
                    {
                        dataField.Value.ValueList.RemoveAt(cellIndex);
                    });

                    // Unchecks every option whose Id equals the removed choice, so the picker no
                    // longer shows it as selected.
                    foreach (DetailFieldOptionsModel item in dataField.Options.MSCategoryList)
                    {
                        if (item.Id == ChoiceId)
                        {
                            RealmManager.Update(() => { item.IsChecked = false; });
                        }
                    }
                    IsFormModified = true;
                }

            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Replaces the field with a one-item list holding the chosen checklist.
        /// </summary>
        public void UpdateChecklistField(CIndexPath indexPath, AuditCheckListModel checklist)
        {
            try
            {
                DetailFieldsModel dataField = GetDataFields()[indexPath.Row];
                IList<DataFieldListItem> selectedValueList = new List<DataFieldListItem>();
                // The string id is parsed as long and then cast to int; "42" gives 42, and a
                // non-numeric id throws, which is caught so the field keeps its old value.
                DataFieldListItem dataFieldDict = new DataFieldListItem { DisplayName = checklist.Title, Id = (int)long.Parse(checklist.Id) };
                selectedValueList.Add(dataFieldDict);
                var fieldValues = new AuditDatafieldValues(selectedValueList.ToList());
                RealmManager.Update(() =>
                {
                    dataField.Value = fieldValues;
                });
                IsFormModified = true;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Leaves the field with a non-null value whose ValueStr is null, so
        /// GetSelectedDateForPicker returns null for it afterwards.
        /// </summary>
        public void ClearDateField(CIndexPath indexPath)
        {
            try
            {
                AuditDatafieldValues emptyValue = new AuditDatafieldValues("");               
                DetailFieldsModel dataField = GetDataFields()[indexPath.Row];
                if(dataField!=null)
                {
                    RealmManager.Update(() =>
                    {
                        dataField.Value = emptyValue;
                    });
                    RealmManager.Update(() =>
                    {
                        dataField.Value.ValueStr = null;
                    });
                }                
                // Set even when the field entry was null and nothing was written.
                IsFormModified = true;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Replaces the field with every selected option as an id and display value pair; an empty
        /// selection stores an empty list and still marks the form modified.
        /// </summary>
        public void UpdateSelectedAuditField(CIndexPath indexPath, List<DetailFieldOptionsModel> selectedValues)
        {
            try
            {

                DetailFieldsModel dataField = GetDataFields()[indexPath.Row];
                IList<DataFieldListItem> selectedValueList = new List<DataFieldListItem>();
                foreach (DetailFieldOptionsModel selectValue in selectedValues)
                {
                    DataFieldListItem dataFieldDict = new DataFieldListItem { DisplayName = selectValue.DisplayValue, Id = selectValue.Id };
                    selectedValueList.Add(dataFieldDict);
                }
                var fieldValues = new AuditDatafieldValues(selectedValueList.ToList());
                RealmManager.Update(() =>
                {
                    dataField.Value = fieldValues;
                });
                IsFormModified = true;


            }
            catch
            {
            }
        }
        /// <summary>
        /// Stores one option as a single DataFieldDict, unlike multi-select fields, which store a
        /// list. selectedIndexPath indexes the field's MSCategoryList, and the option's Value, not
        /// its DisplayValue, becomes the display name.
        /// </summary>
        public void UpdatePickListValues(int selectedIndexPath, CIndexPath indexPath)
        {
            try
            {

                DetailFieldsModel dataField = GetDataFields()[indexPath.Row];
                Console.WriteLine(dataField);
                DataFieldDict dataFieldDict = new DataFieldDict { Id = dataField.Options.MSCategoryList[selectedIndexPath].Id, DisplayName = dataField.Options.MSCategoryList[selectedIndexPath].Value };
                var fieldValues = new AuditDatafieldValues(dataFieldDict);
                RealmManager.Update(() =>
                {
                    dataField.Value = fieldValues;
                });
                IsFormModified = true;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Sets the unit part of a unit-of-measure field from the option at selectedIndexPath while
        /// keeping any number already entered.
        /// </summary>
        public void UpdateUOMListValues(int selectedIndexPath, CIndexPath indexPath)
        {
            try
            {
                DetailFieldsModel dataField = GetDataFields()[indexPath.Row];

                // Without a value or unit part, a new measure value is created with only the unit
                // set; the number stays at its default until UpdateUOMValue runs.
                if (dataField.Value == null || dataField.Value?.DataFieldUnit == null)
                {
                    var unitValue = new UnitDict() 
                                           { Id = dataField.Options.MSCategoryList[selectedIndexPath].Id, 
                                             Value = dataField.Options.MSCategoryList[selectedIndexPath].Value 
                                          };
                    var dataFieldUnitValue = new DataFieldMeasureUnit() { Unit = unitValue };
                    var fieldValues = new AuditDatafieldValues(dataFieldUnitValue);
                    RealmManager.Update(() =>
                    {
                        dataField.Value = fieldValues;
                    });
                }
                else
                {

                    // The existing container is changed in place and then assigned back to the
                    // field, the same as in UpdateUOMValue.
                    var auditDataFieldValue = dataField.Value;
                    var unitValue = new UnitDict() { Id = dataField.Options.MSCategoryList[selectedIndexPath].Id,
                                                     Value = dataField.Options.MSCategoryList[selectedIndexPath].Value 
                                                    };
                    RealmManager.Update(() =>
                    {
                        auditDataFieldValue.DataFieldUnit.Unit = unitValue;
                    });
                    RealmManager.Update(() =>
                    {
                        dataField.Value = auditDataFieldValue;
                    });
                }
                IsFormModified = true;

            }
            catch
            {
            }
        }

        /// <summary>
        /// Internal locations are stored as a one-item list, while external locations below are
        /// stored as a single DataFieldDict.
        /// </summary>
        public void UpdateInternalLocationValues(LocationFilterAPI internalLocation, CIndexPath indexPath)
        {
            try
            {
                IList<DataFieldListItem> selectedValueList = new List<DataFieldListItem>();
                DetailFieldsModel dataField = GetDataFields()[indexPath.Row];
                DataFieldListItem dataFieldDict = new DataFieldListItem { Id = internalLocation.Id, DisplayName = internalLocation.Name };
                selectedValueList.Add(dataFieldDict);
                var fieldValues = new AuditDatafieldValues(selectedValueList.ToList());
                RealmManager.Update(() =>
                {
                    dataField.Value = fieldValues;
                });
                IsFormModified = true;
            }
            catch
            {
            }
        }

        public void UpdateExternalLocationValues(LocationFilterAPI externalLocation, CIndexPath indexPath)
        {
            try
            {
                DetailFieldsModel dataField = GetDataFields()[indexPath.Row];
                DataFieldDict dataFieldDict = new DataFieldDict { Id = externalLocation.Id, DisplayName = externalLocation.Name };
                var fieldValues = new AuditDatafieldValues(dataFieldDict);
                RealmManager.Update(() =>
                {
                    dataField.Value = fieldValues;
                });
                IsFormModified = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Replaces the field with the whole breadcrumb path, one list entry per level, in the
        /// order given.
        /// </summary>
        public void UpdateCategoryValues(List<BreadCrumModel> breadCrumModels, CIndexPath indexPath)
        {
            try
            {
                IList<DataFieldListItem> selectedValueList = new List<DataFieldListItem>();
                DetailFieldsModel dataField = GetDataFields()[indexPath.Row];
                foreach (BreadCrumModel breadCrumModel in breadCrumModels)
                {
                    // An id that cannot be converted throws, and the catch then drops the whole
                    // update, not just that entry.
                    int id = System.Convert.ToInt32(breadCrumModel.Id);
                    DataFieldListItem dataFieldDict = new DataFieldListItem { Id = id, DisplayName = breadCrumModel.Name };
                    selectedValueList.Add(dataFieldDict);
                }
                var fieldValues = new AuditDatafieldValues(selectedValueList.ToList());
                RealmManager.Update(() =>
                {
                    dataField.Value = fieldValues;
                });
                IsFormModified = true;


            }
            catch
            {
            }
        }



        /// <summary>
        /// completion is invoked on both the success and the exception path, so the caller is
        /// notified either way.
        /// </summary>
        public void UpdateValuesForDateField(CIndexPath indexPath, string datePickerValue, Action completion)
        {
            try
            {
                DetailFieldsModel dataField = GetDataFields()[indexPath.Row];

                if (dataField.Value == null)
                {
                    var auditValues = new AuditDatafieldValues(datePickerValue);
                    RealmManager.Update(() =>
                    {
                        dataField.Value = auditValues;
                    });
                    IsFormModified = true;
                }
                RealmManager.Update(() =>
                {
                    dataField.Value.ValueStr = datePickerValue;
                });
                IsFormModified = true;

                completion.Invoke();
            }
            catch
            {
                completion.Invoke();

            }
        }
        /// <summary>
        /// Returns an empty string when the field or its value is null, and whatever ValueStr holds
        /// otherwise, which can be null after ClearDateField. A row outside the list throws,
        /// because there is no try here.
        /// </summary>
        public string GetSelectedDateForPicker(CIndexPath indexPath)
        {
            string selectedDate = "";

            DetailFieldsModel dataField = GetDataFields()[indexPath.Row];
            if (dataField != null) {
                if (dataField.Value != null) {
                    selectedDate = dataField.Value.ValueStr;
                }

            }

            return selectedDate;
        }

        /// <summary>
        /// Turns the stored category ids back into breadcrumbs using the cached category response.
        /// The result is empty when the field has no list value or nothing is cached.
        /// </summary>
        public List<BreadCrumModel> GetCategoriesValue(CIndexPath indexPath)
        {
            List<BreadCrumModel> breadCrumModels = new List<BreadCrumModel>();
            DetailFieldsModel dataField = GetDataFields()[indexPath.Row];
            var datafieldValues = dataField.Value;
            if (datafieldValues != null && datafieldValues.ValueList != null)
            {
                var valuesList = datafieldValues.ValueList;
                CategoryResponse categoryResponse = RealmManager.GetObject<CategoryResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.CategoriesTag));
                if (categoryResponse != null)
                {
                    List<LocationsDetailAPI> localizedcopyData = categoryResponse.ConvertTolocationsDetail();
                    foreach (var _item in valuesList)
                    {
                        try
                        {
                            // An id missing from the cached data gives a null itemFound, and
                            // reading its Name throws, so that entry is silently skipped while the
                            // others are kept in stored order.
                            LocationsDetailAPI itemFound = localizedcopyData.Find(x => x.Id == _item.Id);
                            var breadCrumModel = new BreadCrumModel() { Name = itemFound.Name, Id = itemFound.Id, ParentId = itemFound.ParentId, Type = itemFound.Type, IsSelectable = true };
                            breadCrumModels.Add(breadCrumModel);
                        }
                        catch (Exception)
                        {
                            // Do nothing as there is not translation to propagate the translation
                        }
                    }
                }
            }
            return breadCrumModels;
        }

        /// <summary>
        /// Same lookup as GetCategoriesValue, but against the cached causes data.
        /// </summary>
        public List<BreadCrumModel> GetCausesValue(CIndexPath indexPath)
        {
            List<BreadCrumModel> breadCrumModels = new List<BreadCrumModel>();
            DetailFieldsModel dataField = GetDataFields()[indexPath.Row];
            var datafieldValues = dataField.Value;
            if (datafieldValues != null && datafieldValues.ValueList != null)
            {
                var valuesList = datafieldValues.ValueList;
                CausesModel causesModel = RealmManager.GetObject<CausesModel>(SharedAppManager.Instance.GetDatabaseTag(Constants.CausesTag));

                if (causesModel != null)
                {
                    List<LocationsDetailAPI> localizedcopyData = causesModel.ConvertTolocationsDetail();
                    foreach (var _item in valuesList)
                    {
                        try
                        {
                            LocationsDetailAPI itemFound = localizedcopyData.Find(x => x.Id == _item.Id);
                            var breadCrumModel = new BreadCrumModel() { Name = itemFound.Name, Id = itemFound.Id, ParentId = itemFound.ParentId, Type = itemFound.Type, IsSelectable = true };
                            breadCrumModels.Add(breadCrumModel);
                        }
                        catch (Exception)
                        {
                            // Do nothing as there is not translation to propagate the translation
                        }
                    }
                }
            }
            return breadCrumModels;
        }

        /// <summary>
        /// Same lookup against the cached organisation tree, limited to nodes of nodeType;
        /// IsSelectable comes from each tree node instead of being forced to true.
        /// </summary>
        public List<BreadCrumModel> GetOrganisationstructureValues(CIndexPath indexPath, string nodeType)
        {
            List<BreadCrumModel> breadCrumModels = new List<BreadCrumModel>();
            DetailFieldsModel dataField = GetDataFields()[indexPath.Row];
            var datafieldValues = dataField.Value;
            if (datafieldValues != null && datafieldValues.ValueList != null)
            {
                var valuesList = datafieldValues.ValueList;
                GetTreeResponse getTreeResponse = RealmManager.GetObject<GetTreeResponse>(SharedAppManager.Instance.GetDatabaseTag(Constants.GetTreeTag));
                if (getTreeResponse != null)
                {
                    List<LocationsDetailAPI> localizedcopyData = getTreeResponse.ConvertTolocationsDetail(nodeType);
                    foreach (var _item in valuesList)
                    {
                        try
                        {
                            LocationsDetailAPI itemFound = localizedcopyData.Find(x => x.Id == _item.Id);
                            var breadCrumModel = new BreadCrumModel() { Name = itemFound.Name, Id = itemFound.Id, ParentId = itemFound.ParentId, Type = itemFound.Type, IsSelectable = itemFound.selectable };
                            breadCrumModels.Add(breadCrumModel);
                        }
                        catch (Exception)
                        {
                            // Do nothing as there is not translation to propagate the translation
                        }
                    }
                }
            }
            return breadCrumModels;
        }

        /// <summary>
        /// Convenience overload that uploads and removes using the data source's current media
        /// lists.
        /// </summary>
        public async Task UploadMediaAttachments(int recordId, bool IsCreateForm = false, Action<bool, string> completion = null)
        {
            await UploadMediaAttachments(recordId, IsCreateForm, dataSource?.GetMediaAttachments(), dataSource?.GetRemovedMediaAttachments(), completion);
        }

        /// <summary>
        /// Uploads each offline attachment whose local file can be found, then deletes each removed
        /// attachment with a non-zero id, awaiting each request before starting the next. Only
        /// attachments whose request succeeded are then updated locally.
        /// </summary>
        public async Task UploadMediaAttachments(int recordId, bool IsCreateForm, List<AuditDetailAttachments> uploadMediaAttachments ,
                                                 List<AuditDetailAttachments> removeMediaAttachments, Action<bool, string> completion)
        {
            // Store all download tasks in the list
            List<Task> allTasks = new List<Task>();
            // Collects only the removals the server confirmed; used after both loops to update the
            // local list.
            List<AuditDetailAttachments> RemovedDetailattachments = new List<AuditDetailAttachments>();
            List<AuditDetailAttachments> UploadedDetailattachments = new List<AuditDetailAttachments>();


            // Call upload api
            foreach (var attachment in uploadMediaAttachments)
            {
                // Attachments that are not offline are skipped.
                if (attachment.IsOffline)
                {
                    string fileName = attachment.FileName;
                    string documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                    string localFilename = fileName ?? "";
                    // Create forms keep files under a shared temporary folder instead of the
                    // record id folder; for record 57 the path is
                    // Documents/AttachmentsLocDir/57/fileName.
                    string RecordIdStr = IsCreateForm ? Constants.RecordTempAttachmentsDir : recordId.ToString() ;
                    string docPath = Path.Combine(documentsPath, Constants.AttachmentsLocDir, RecordIdStr, localFilename);

                    // If the file is not in the first folder, a create form tries the folder named
                    // after the internal id, which is used once the form has been saved as a
                    // draft.
                    if (!File.Exists(docPath))
                    {
                        // Case when form is saved as draft his folder is stored with internalId compare with tempID.
                        if(IsCreateForm && GetInternalId() != 0) RecordIdStr = GetInternalId().ToString();

                        docPath = Path.Combine(documentsPath, Constants.AttachmentsLocDir, RecordIdStr, localFilename);

                        if (!File.Exists(docPath))
                        {
                            // A file found in neither folder is skipped without error and keeps
                            // its offline flag.
                            continue;
                        }
                    }
    
                    string fileData  = docPath;
                    string fileTitle = attachment.Title;
                    // The callback runs inside the background task before the await returns, so
                    // the success list is filled before the next attachment starts.
                    await uploadFileReferences(recordId, fileData, fileTitle, (success) =>
                    {
                        if (success)
                        {
                            UploadedDetailattachments.Add(attachment);                            
                        }
                    },true);
                }
            }
            // Call delete api

            List<object> removeReferences = new List<object>();
            removeReferences.AddRange(removeMediaAttachments);

            foreach (var removeAttachments in removeReferences)
            {
                
                if (removeAttachments is AuditDetailAttachments)
                {
                    try
                    {
                        // Uses the Detail id when Detail is present and falls back to ID
                        // otherwise; an id of 0 is skipped and the attachment stays in the removed
                        // list.
                        int removeReferenceId = ((AuditDetailAttachments)removeAttachments)?.Detail?.Id ?? ((AuditDetailAttachments)removeAttachments).ID;
                        if (removeReferenceId != 0)
                        {
                            await DeleteTextAndFileReferences(recordId, removeReferenceId, (success) =>
                            {
                                if (success)
                                {
                                    RemovedDetailattachments.Add(removeAttachments as AuditDetailAttachments);
                                }
                            });
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
              
            }

            await Task.WhenAll(allTasks);

            // Only confirmed deletions are taken out of the removed list, so failed ones remain in
            // it.
            foreach(var rmvDetailattachment in RemovedDetailattachments)
            {
                if (removeMediaAttachments != null)
                {
                    RealmManager.Update(() =>
                    {
                        removeMediaAttachments.Remove(rmvDetailattachment);
                    });
                }
            }

            // Confirmed uploads lose their offline flag, so a later run does not send them again.
            foreach (var uploadDoc in UploadedDetailattachments)
            {
                RealmManager.Update(() =>
                {
                    uploadDoc.IsOffline = false;
                });
            }
            RemovedDetailattachments.Clear();
            UploadedDetailattachments.Clear();

            // Reports true with "Success" once both loops end, whatever the outcome of individual
            // requests.
            completion?.Invoke(true, "Success");
        }

        /// <summary>
        /// Runs the blocking HTTP call on a task started with Task.Factory.StartNew, so completion
        /// is invoked on that task's thread.
        /// </summary>
        public static async Task DeleteTextAndFileReferences(int auditID, int fileReferenceId, Action<bool> completion)
        {
            await Task.Factory.StartNew(() =>
            {
                CallDeleteTextAndFileReferenceAPI(auditID, fileReferenceId, completion);
            });
        }

        /// <summary>
        /// Posts a delete request for one file or text reference of a record and reports success
        /// through completion. If an exception is thrown, the method returns null and completion is
        /// not invoked, so the caller records no success.
        /// </summary>
        private static HeaderCardResponse CallDeleteTextAndFileReferenceAPI(int auditID, int fileReferenceId, Action<bool> completion)
        {
            try
            {
                var headers = new Dictionary<string, string>
                {
                    {"Authorization", SharedAppManager.Instance.AccessToken },
                    {"CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId },
                    {"Platform", "Mobile" }
                };
                RequestParams reqParam = new RequestParams();
                // The URL is the base address plus the delete template filled with the record id,
                // the reference id and the current user name, in that order.
                reqParam.Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.DeleteFilesAndTextLinkReferences, auditID, fileReferenceId, SharedAppManager.Instance.UserName);
                reqParam.AdditionalHeaders = headers;
                reqParam.Method = eHttpMethod.POST;


                // The POST body is an empty dictionary sent as JSON; all parameters travel in the
                // URL.
                var data = new Dictionary<string, string>();

                reqParam.PostData = data;
                reqParam.ContentType = eContentType.JSON;

                HeaderCardResponse user = RequestHelper.GetResponse<HeaderCardResponse>(reqParam, false, null);

                // Success needs a parsed response with no entries in Errors; if Errors is null,
                // reading Count throws and the catch skips completion.
                completion?.Invoke(user != null && user?.Errors.Count <= 0);
                return user;
            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// Runs the blocking upload on a task started with Task.Factory.StartNew; the caller learns
        /// the outcome only through completion.
        /// </summary>
        public async static Task uploadFileReferences(int auditID, string fileData, string fileTitle, Action<bool> completion, bool isMedia = false)
        {
            string response = null;
            await Task.Factory.StartNew(() =>
            {
                response = CallUploadFileReferenceAPIAsync(auditID, fileData, fileTitle, completion, isMedia);
            });
        }

        /// <summary>
        /// Builds a multipart POST that carries the file as the "bridge" part, adds the session and
        /// tracking headers, and sends it synchronously. Any exception, such as a missing file or a
        /// path that is not a valid Uri, returns null without invoking completion.
        /// </summary>
        private static string CallUploadFileReferenceAPIAsync(int auditID, string fileData, string fileTitle, Action<bool> completion, bool isMedia = false)
        {
            try
            {

                string Platform = "Mobile";
                // The record id, user name and title are formatted into the URL, so fileTitle
                // reaches the server in the address.
                string url = SharedAppManager.Instance.GetMSABaseURL() +
                    string.Format(AppAPI.SaveFileReferences, auditID, SharedAppManager.Instance.UserName, fileTitle);
                var client = new RestClient(url);//Pass the url through this contructor
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);
                if (isMedia)
                {
                    var fileName = fileTitle;
                    // For media, fileData is a local path; its last segment, taken from the Uri's
                    // AbsolutePath, is used to pick the MIME type, and the title is used when no
                    // path is given.
                    if(!string.IsNullOrEmpty(fileData))
                    {
                        fileName = Path.GetFileName(new Uri(fileData).AbsolutePath);
                    }
                    request.AddHeader("Content-Disposition", $"inline");
                    request.AddFile("bridge", fileData, MediaUploadManager.GettMimeTypeFromExtension(fileName));
                }
                else
                {
                    // Other uploads send a fixed Content-Disposition and no content type.
                    request.AddHeader("Content-Disposition", "title=\"titlehere\";filename=\"file.png\"");
                    request.AddFile("bridge", fileData, null);
                }
                request.AddHeader("CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId);
                request.AddHeader("Authorization", SharedAppManager.Instance.AccessToken);
                request.AddHeader("Username", SharedAppManager.Instance.UserName);
                request.AddHeader("Platform", Platform);

                // Extra tracking headers from AppSettings are added to every upload when any are
                // configured.
                if (AppSettings.TrackingHeaders != null && AppSettings.TrackingHeaders.Count() > 0)
                {
                    foreach (KeyValuePair<string, string> pair in AppSettings.TrackingHeaders)
                        request.AddHeader(pair.Key, pair.Value );
                }

                IRestResponse response = client.Execute(request);

                // Success needs a completed transfer and a 2xx status, so 204 counts as success
                // while 302 and 400 do not.
                completion?.Invoke(response != null && response.ResponseStatus == ResponseStatus.Completed && (int)response.StatusCode >= 200 && (int)response.StatusCode < 300);
                return response.Content;

            }
            catch (Exception)
            {
                return null;
            }
        }

       


    }
    
}
