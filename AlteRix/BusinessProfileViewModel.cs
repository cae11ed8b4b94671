/*
 * Drives a business-profile section of an audit: it keeps the original section and a working copy,
 * CustomSections, which the field-index getters and updates read. Cell view models are built from
 * the field at a given index, and the update methods write answers into that field through
 * RealmManager.Update, set IsAnswered and usually refresh the local mobile timestamp through the
 * injected UpdateMobileDateTime. ConstructCustomSections rebuilds CustomSections to hold only
 * top-level fields and the fields whose parent option id matches some field's chosen integer
 * value, so indexes must refer to the rebuilt list once it has run. IsAllAnswered checks the
 * mandatory fields in the current list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlteRix
{
    public class BusinessProfileViewModel
	{
        /// <summary>
        /// Original section passed in; ConstructCustomSections reads its full field list and
        /// GetTitle reads its name.
        /// </summary>
        UnifiedAuditSections sections;
        /// <summary>
        /// Working set of fields; it starts as the same object as sections and is replaced by a new
        /// filtered UnifiedAuditSections in ConstructCustomSections.
        /// </summary>
        public UnifiedAuditSections CustomSections;
        string AuditId;
        /// <summary>
        /// Injected dependency whose UpdateLocalMobileDateTime is called after most answer changes.
        /// </summary>
        UpdateMobileDateTime updateMobileDateTime;

        public BusinessProfileViewModel(UpdateMobileDateTime updateMobileDateTime, UnifiedAuditSections sections)
        {
            this.updateMobileDateTime = updateMobileDateTime;
            this.sections = sections;
            CustomSections = sections;
        }

        void ChangeIsCheckedState()
        {
            sections.DataFields.ToList().ForEach((x) =>
            {
                
                x.Options.ToList().ForEach((y) =>
                {
                    if (y.Id == x.Value?.ValueInt)
                    {
                        RealmManager.Update(() => y.IsDefault = true
                        );
                    }
                });
            });
        }

        public string GetTitle()
        {
            return sections.DisplayName;
        }

        /// <summary>
        /// Returns a new list copy of the working fields, or null when CustomSections is null.
        /// </summary>
        public List<AuditDatafield> GetAuditFields()
        {
            return CustomSections?.DataFields.ToList();
        }

        public AuditDatafield GetAuditDatafield(int index)
        {
            // Copies the whole list before indexing, so an index outside the list throws instead
            // of returning null.
            return CustomSections?.DataFields.ToList()[index];
        }

        #region DetailsPage

        /// <summary>
        /// Each builder below looks up the working field at index and wraps it in the matching cell
        /// view model, returning null when the section or the field is missing.
        /// </summary>
        public ActionFindingDetailTVCellViewModel GetDetailCellViewModel(int index)
        {
            var dataField = CustomSections?.DataFields[index];

            if (dataField != null)
            {
                return new ActionFindingDetailTVCellViewModel(dataField, false);
            }
            return null;
        }

        public ActionFindingDetailTVCellViewModel GetPickListValues(int index)
        {
            var dataField = CustomSections?.DataFields[index];

            if (dataField != null)
            {
                // Builds the picker variant with default segmentation and the dictionary field
                // type, unlike the plain detail cell.
                return new ActionFindingDetailTVCellViewModel(dataField, SegementedType.Default, DataFieldTypeEnum.eFTDict, false);
            }
            return null;
        }

        public ActionFindingDetailTVCellViewModel GetRichTextValues(int index)
        {
            var dataField = CustomSections?.DataFields[index];

            if (dataField != null)
            {
                return new ActionFindingDetailTVCellViewModel(dataField, false);
            }
            return null;
        }

        public ConsolidatedTableViewModel GetConsolidatedValues(int index)
        {
            var dataField = CustomSections?.DataFields[index];
             
            if (dataField != null)
            {
                return new ConsolidatedTableViewModel(dataField);
            }
            return null;
        }

        public OutServiceTableViewCellModel GetOutSourceServiceValues(int index)
        {
            var dataField = CustomSections?.DataFields[index];

            if (dataField != null)
            {
                return new OutServiceTableViewCellModel(dataField);
            }
            return null;
        }

        public SingleResponseTableViewCellModel GetSingleResponseValues(int index)
        {
            var dataField = CustomSections?.DataFields[index];

            if (dataField != null)
            {
                return new SingleResponseTableViewCellModel(dataField);
            }
            return null;
        }

        
        // updating the mobileDateTime value

        public void UpdateRadioButtonValue(int index, int value, Action completion)
        {
            // Stores the chosen option as the field's integer value, creating the value object
            // first when it is absent, then walks every option: the option flagged IsDefault
            // decides IsAnswered, and for Single Response fields each option shows or hides its
            // child questions according to whether it is the default. The timestamp is refreshed
            // and completion runs after the loop.
            var dataField = CustomSections?.DataFields[index];


            if (dataField.Value == null)
            {
                var auditValues = new AuditDatafieldValues(value);
                RealmManager.Update(() => dataField.Value = auditValues);
            }
            RealmManager.Update(() => dataField.Value.ValueInt = value);

            foreach (var optionItem in dataField.Options)
            {
                if (optionItem.IsDefault)
                {
                    ValidateIsAnswered(dataField, optionItem);
                }

                // Runs for every option, so non-default options hide their children and the
                // default option shows its own; where two options list the same child, the later
                // option in the list decides.
                if (dataField.FieldType == "Single Response")
                {
                    RadioButtonValuesValidation(optionItem, optionItem.IsDefault);
                }
            }
            updateMobileDateTime.UpdateLocalMobileDateTime();
            completion();
        }        

        /// <summary>
        /// An option needing follow-up action counts as answered only when its field type has
        /// collected data: at least one certification, at least one external company, or a non-null
        /// consolidated percentage; any other type is marked unanswered. An option without
        /// ActionRequired answers the field at once.
        /// </summary>
        void ValidateIsAnswered(AuditDatafield dataField, AuditOptions optionItem)
        {
            if (optionItem.ActionRequired)
            {
               
                if(dataField.FieldType == "Certification" && dataField.SelectedCertifications.Count > 0)
                {
                    RealmManager.Update(() => dataField.IsAnswered = true);
                }
                else if(dataField.FieldType == "OutsourceServices" && dataField.SelectedExternalCompanies.Count > 0)
                {
                    RealmManager.Update(() => dataField.IsAnswered = true);
                }
                else if(dataField.FieldType == "Consolidated" && dataField.SelectedPercentageOfTime != null)
                {
                    RealmManager.Update(() => dataField.IsAnswered = true);
                }
                else
                {
                    RealmManager.Update(() => dataField.IsAnswered = false);
                }
            }
            else
            {
                RealmManager.Update(() => dataField.IsAnswered = true);
            }
        }

        /// <summary>
        /// ChildQuestionIndex holds positions into the working field list; each child's
        /// ShowQuestion is set to the flag, and when hiding, the child's own children are hidden
        /// recursively through UpdateChildQuestions.
        /// </summary>
        void RadioButtonValuesValidation(AuditOptions option, bool shouldShowQuestion)
        {
            foreach (var parent in option.ChildQuestionIndex.Select((parentQuestion, i) => new { i, parentQuestion }))
            {
                var dataField = CustomSections.DataFields[parent.parentQuestion];
                RealmManager.Update(() => dataField.ShowQuestion = shouldShowQuestion);

                if (dataField.Options != null && !shouldShowQuestion)
                {
                    UpdateChildQuestions(dataField, false);
                }
            }
        }

        /// <summary>
        /// Hides, recursively, the child questions of every option when the field is Single
        /// Response; other field types are left unchanged.
        /// </summary>
        public void UpdateChildQuestions(AuditDatafield dataField, bool shouldShowQuestion)
        {
            foreach (var optionItem in dataField.Options)
            {
                if (dataField.FieldType == "Single Response")
                {
                    RadioButtonValuesValidation(optionItem, false);
                }
            }
        }

        /// <summary>
        /// Creates the value object with the new number when it is absent, refreshes the timestamp
        /// only if the number differs from the stored one, then writes it; any exception is
        /// swallowed.
        /// </summary>
        public void UpateNumericValue(int index, int Value)
        {
            try
            {
                var dataField = CustomSections?.DataFields[index];

                if (dataField.Value == null)
                {
                    var auditValues = new AuditDatafieldValues(Value);
                    RealmManager.Update(() => dataField.Value = auditValues);
                }
                if (Value != dataField.Value.ValueInt)
                {
                    updateMobileDateTime.UpdateLocalMobileDateTime();
                }
                
                RealmManager.Update(() => dataField.Value.ValueInt = Value);
            }
            catch (Exception e)
            {
                // ignored
            }
        }

        /// <summary>
        /// Refreshes the timestamp only when the text differs from the stored percentage, e.g. "40"
        /// over null refreshes, "40" over "40" does not.
        /// </summary>
        public void UpdateValuesForConsolidate(int index, string value)
        {
            var dataField = CustomSections?.DataFields[index];
            if (!value.Equals(dataField.SelectedPercentageOfTime))
            {
                updateMobileDateTime.UpdateLocalMobileDateTime();
            }
            RealmManager.Update(() => dataField.SelectedPercentageOfTime = value);
        }

        /// <summary>
        /// Numeric fields store the text parsed as an int in ValueInt, other types store it in
        /// ValueStr. Empty text resets the stored value to 0 or "" and clears IsAnswered, otherwise
        /// IsAnswered is set. Non-numeric text for a Numeric field makes int.Parse throw, and the
        /// catch swallows that.
        /// </summary>
        public void UpdateDescriptionValue(int index, string selectedValue)
        {
            try
            {
                var dataField = CustomSections?.DataFields[index];

                if (dataField.FieldType == "Numeric")
                {
                    if (dataField.Value == null && !string.IsNullOrEmpty(selectedValue))
                    {
                        var auditValues = new AuditDatafieldValues(int.Parse(selectedValue));
                        RealmManager.Update(() => dataField.Value = auditValues);
                    }
                    if (string.IsNullOrEmpty(selectedValue))
                    {
                        RealmManager.Update(() => dataField.Value.ValueInt = 0);
                        RealmManager.Update(() => dataField.IsAnswered = false);
                    }
                    else
                    {
                        RealmManager.Update(() => dataField.Value.ValueInt = int.Parse(selectedValue));
                        RealmManager.Update(() => dataField.IsAnswered = true);
                    }
                } 
                else
                {
                    if (dataField.Value == null && !string.IsNullOrEmpty(selectedValue))
                    {
                        var auditValues = new AuditDatafieldValues(selectedValue);
                        RealmManager.Update(() => dataField.Value = auditValues);
                    }
                  
                    if (string.IsNullOrEmpty(selectedValue))
                    {
                        RealmManager.Update(() => dataField.Value.ValueStr = "");
                        RealmManager.Update(() => dataField.IsAnswered = false);
                    }
                    else
                    {
                        RealmManager.Update(() => dataField.Value.ValueStr = selectedValue);
                        RealmManager.Update(() => dataField.IsAnswered = true);
                    }
                }
            }
            catch (Exception e)
            {
                // ignored
            }
        }

        public void UpdateConsolidateValue()
        {
        }

        /// <summary>
        /// Returns the stored date text at index, or an empty string when index is not below the
        /// count, the section is missing or the field has no value; a null ValueStr is returned as
        /// null.
        /// </summary>
        public string GetSelectedDateForPicker(int index)
        {
            string selectedValue = "";
            if(index < CustomSections?.DataFields?.Count)
            if (CustomSections?.DataFields[index] != null)
            {
                if (CustomSections?.DataFields[index].Value != null)
                {
                    selectedValue = CustomSections?.DataFields[index].Value.ValueStr;
                }
            }

            return selectedValue;
        }

        public void UpdateRecordModificationDate()
        {
        }

        /// <summary>
        /// Does nothing for an index past the end of the list, and completion is then not called.
        /// Otherwise the date text is stored, the timestamp refreshed when the text changed, and
        /// IsAnswered set from whether the text is non-empty.
        /// </summary>
        public void UpdateValuesForDateField(int index, string datePickerValue, Action completion)
        {
            if(index < CustomSections?.DataFields.Count)
            {
                var dataField = CustomSections?.DataFields[index];

                if (dataField.Value == null)
                {
                    var auditValues = new AuditDatafieldValues(datePickerValue);
                    RealmManager.Update(() => dataField.Value = auditValues);
                }
                if (!datePickerValue.Equals(dataField.Value.ValueStr))
                {
                    updateMobileDateTime.UpdateLocalMobileDateTime();
                }
                RealmManager.Update(() => dataField.Value.ValueStr = datePickerValue);

                RealmManager.Update(() => dataField.IsAnswered = !string.IsNullOrEmpty(datePickerValue));
                completion();
            }
        }

        #endregion

        /// <summary>
        /// Rebuilds the working list from the original section: fields with no parent option ids
        /// are kept, and a dependent field is added once for each of its parent ids that equals
        /// some field's stored integer value, so a field with two matching parents is added twice.
        /// Replacing CustomSections shifts the positions used by the index-based methods.
        /// </summary>
        public void ConstructCustomSections(Action completion)
        {
            CustomSections = new UnifiedAuditSections();

            foreach (var datafields in sections.DataFields)
            {
                if (datafields?.ParentElementOption_Ids?.Count == 0)
                {
                    CustomSections.DataFields.Add(datafields);
                }
                else
                {
                    foreach (var parentId in datafields.ParentElementOption_Ids.ToList())
                    {
                        var valString = sections.DataFields.Any(x => x.Value?.ValueInt == parentId);
                        if (valString)
                        {
                            CustomSections.DataFields.Add(datafields);
                        }
                    }
                }
            }
            completion?.Invoke();
        }

      
      
        /// <summary>
        /// Acts only in Add mode: outsourced transportation and manufacturing entries add a company
        /// built from their own form, while Certification and any other field name do nothing here.
        /// </summary>
        public void DoneButtonValidation(AttachmentType attachmentType, AuditDatafield auditDatafield)
        {
            switch (attachmentType)
            {
                case AttachmentType.Add:
                    switch (auditDatafield.FieldName)
                    {
                        case "Certification":
                            break;
                        case "OutsourceTransportationServices":
                            AddOutSourceServices(auditDatafield.TransportationForm, auditDatafield);

                            break;
                        case "OutsourceManufacturingServices":
                            AddOutSourceServices(auditDatafield.ManufacturingForm, auditDatafield);
                            break;

                    }
                    break;
            }
        }

        /// <summary>
        /// Adds each field of the form to a new ExternalCompanies entry, appends that entry to the
        /// field's selected companies and refreshes the timestamp.
        /// </summary>
        void AddOutSourceServices(FormActionFields outSourceServicesForm, AuditDatafield auditDatafield)
        {
            var company = new ExternalCompanies();
            foreach (var field in outSourceServicesForm.Fields)
            {
                company.Fields.Add(field);
            }
            RealmManager.Update(() => auditDatafield.SelectedExternalCompanies.Add(company));
            updateMobileDateTime.UpdateLocalMobileDateTime();
        }

        /// <summary>
        /// Refreshes the timestamp first, then removes the item at index from the certifications
        /// for Certification fields or from the external companies for any other type. Afterwards
        /// IsAnswered is true only when a default option requires action and items remain, e.g.
        /// removing the last certification clears it.
        /// </summary>
        public void DeleteAttachmentDetails(int index, AuditDatafield dataField, Action completion)
        {
            updateMobileDateTime.UpdateLocalMobileDateTime();
            var isRequired = dataField.Options.ToList().Any(x => x.IsDefault && x.ActionRequired);
            if (dataField.FieldType == "Certification")
            {
                
                RealmManager.Update(() => dataField.SelectedCertifications.RemoveAt(index));
                RealmManager.Update(() => dataField.IsAnswered = isRequired && dataField.SelectedCertifications.Count > 0);
                completion();
            }
            else
            {
                RealmManager.Update(() => dataField.SelectedExternalCompanies.RemoveAt(index));
                RealmManager.Update(() => dataField.IsAnswered = isRequired && dataField.SelectedExternalCompanies.Count > 0);
                completion();
            }
        }

        /// <summary>
        /// Returns false at the first mandatory field that has no value or fails its type check:
        /// zero ValueInt for OutsourceServices, Consolidated and Single Response, or no
        /// certifications for Certification. Returns true only if at least one mandatory field
        /// passed, so a list with no mandatory fields yields false.
        /// </summary>
        public bool IsAllAnswered()
        {
            var result = false;
            foreach (var datafields in CustomSections.DataFields)
            {
                if (datafields.IsMandatory && datafields.Value == null)
                {
                    return false;
                }
                if (datafields.IsMandatory && datafields.Value != null)
                {
                    if(datafields.FieldType == "OutsourceServices" && datafields.Value.ValueInt == 0)
                    {
                        return false;
                    }
                    else if (datafields.FieldType == "Certification" && datafields.SelectedCertifications.Count == 0)
                    {
                        return false;
                    }
                    else if (datafields.FieldType == "Consolidated" && datafields.Value.ValueInt == 0)
                    {
                        return false;
                    }
                    else if (datafields.FieldType == "Single Response" && datafields.Value.ValueInt == 0)
                    {
                        return false;
                    }
                    else if (datafields.FieldType == "DataFieldString" && datafields.Value == null)
                    {
                        return false;
                    }
                    else
                    {
                        result = true;
                    }
                }
            }

            return result;
            
        }
	}
}
