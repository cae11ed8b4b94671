/*
 * Backs a form for adding, editing or deleting one entry in an audit data field's certificate or
 * outsourced-company list. The constructor loads the form's row templates through GetRows into
 * TempValues, a working list of row values. In edit mode SetValuesToForm then fills that list from
 * the selected existing entry. The UI reads rows through getList, GetRows and the Get...Values
 * cell factories, and writes edits back through the Update... methods and addattachment. One of
 * the UpdateAddValues overloads commits the result through RealmManager.Update, either directly
 * or, for certificates while connected, after UploadAttachedDataFiles has sent the upload and
 * returned the stored certificate details.
 */
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Connectivity;
using AlteRix;

namespace AlteRix
{
    /// <summary>
    /// All state lives on one instance per form session. Datafield is read at nearly every step, so
    /// FieldType and FieldName decide which form, list and branch each method uses.
    /// </summary>
    public class AttachmentSelectionViewModel
    {
        /// <summary>
        /// Receives the first server error message, or null, when the Action-based
        /// UploadAttachedDataFiles gets no response or an error response.
        /// </summary>
        public delegate void ShowErrorMessage(string errorMessage);

        //Properties

        private AuditDatafield Datafield;
        /// <summary>
        /// Working copy of the form rows, at the same positions as GetRows. The certificate code
        /// treats index 0 as the certificate picklist, 1 as the certificate number and 2 as the
        /// attachment row, so certificate forms need at least three rows.
        /// </summary>
        private List<Fields> TempValues;
        public AttachmentType Type;
        /// <summary>
        /// Position, in SelectedCertifications or SelectedExternalCompanies, of the entry being
        /// edited or deleted; removeData also overwrites it.
        /// </summary>
        public int SelectedIndex;
        /// <summary>
        /// Index into CertificationForm.Fields[0].Options of the picked certificate. It stays 0,
        /// the first option, until UpdateCertificateListOptions sets it, and both commit paths read
        /// the certificate id from that option.
        /// </summary>
        public int SelectedCertificateOptionsId = 0;
        private string AuditID;
        /// <summary>
        /// Set to true only by the second constructor in Edit mode, and read once by
        /// attachFirstTime.
        /// </summary>
        private bool isFirsttime = false;
        /// <summary>
        /// Stays null with the first constructor or a default argument. The callback-style
        /// UpdateAddValues and UploadAttachedDataFiles call UpdateLocalMobileDateTime on it, so
        /// those paths need a non-null instance.
        /// </summary>
        UpdateMobileDateTime updateMobileDateTime;
        /// <summary>
        /// Optional handler; the Action-based upload path checks it for null before calling it.
        /// </summary>
        public ShowErrorMessage ShouldShowErrorMessage;

        //Initializer
        public AttachmentSelectionViewModel(int index, AttachmentType Type, AuditDatafield Datafield, string AuditID)
        {
            // C# overload resolution prefers a candidate that needs no default arguments. A call
            // with exactly four arguments therefore lands here, which leaves updateMobileDateTime
            // null and isFirsttime false.
            this.Datafield = Datafield;
            this.Type = Type;
            this.SelectedIndex = index;
            this.AuditID = AuditID;
            // TempValues has to exist before SetValuesToForm runs, because that method writes into
            // its positions. ToList gives a separate list, so replacing entries never changes the
            // form's own Fields collection.
            this.TempValues = GetRows();
            if (Type == AttachmentType.Edit)
            {
                SetValuesToForm();
            }
        }

        /// <summary>
        /// Same setup as the four-argument constructor, plus the timestamp helper and the
        /// first-time flag used by attachFirstTime.
        /// </summary>
        public AttachmentSelectionViewModel(int index, AttachmentType Type, AuditDatafield Datafield, string AuditID, UpdateMobileDateTime updateMobileDateTime = null)
        {
            this.Datafield = Datafield;
            this.Type = Type;
            this.SelectedIndex = index;
            this.AuditID = AuditID;
            this.updateMobileDateTime = updateMobileDateTime;
            this.TempValues = GetRows();
            if (Type == AttachmentType.Edit)
            {
                SetValuesToForm();
                // Raised only after the form values are filled, so the first attachFirstTime call
                // reports an edit form that already holds its data.
                this.isFirsttime = true;
            }
        }

        /// <summary>
        /// Returns true once, for an edit form built by the second constructor, and clears the flag
        /// on every call. For example, the first call returns true and the second returns false; an
        /// Add form always returns false.
        /// </summary>
        public bool attachFirstTime()
        {
            bool active = (Type == AttachmentType.Edit && isFirsttime) ? true : false;
            isFirsttime = false;
            return active;
        }


        // Functions
        public AuditDatafield removeData(int selectedCerificate)
        {
            // The argument replaces SelectedIndex before any check, even when Type is not Delete.
            SelectedIndex = selectedCerificate;
            if (Type == AttachmentType.Delete)
            {
                // Only the first non-empty list, checked in the order Attachments,
                // SelectedCertifications, SelectedExternalCompanies, loses an item. If Attachments
                // holds one item, the certificate and company lists are left untouched.
                // SelectedIndex must be a valid position in that list.
                if (Datafield.Attachments != null && Datafield.Attachments.Count > 0)
                {
                    RealmManager.Update(() => { Datafield.Attachments.RemoveAt(SelectedIndex); });
                }
                else if (Datafield.SelectedCertifications != null && Datafield.SelectedCertifications.Count > 0)
                {
                    RealmManager.Update(() => { Datafield.SelectedCertifications.RemoveAt(SelectedIndex); });
                }
                else if (Datafield.SelectedExternalCompanies != null && Datafield.SelectedExternalCompanies.Count > 0)
                {
                    {
                        RealmManager.Update(() => { Datafield.SelectedExternalCompanies.RemoveAt(SelectedIndex); });
                    }
                }
            }
            // The same Datafield instance is returned whether or not anything was removed.
            return Datafield;
        }

        private string GetAuditID()
        {
            return AuditID;
        }
        private void SetValuesToForm()
        {
            // For outsourced companies, each field of the selected company is copied into
            // TempValues at the same position, so TempValues must be at least as long as that
            // company's field list.
            if (Datafield.FieldType == "OutsourceServices")
            {
                for (int i = 0; i < Datafield.SelectedExternalCompanies[SelectedIndex].Fields.Count; i++)
                {
                    if (Datafield.FieldType == "OutsourceServices")
                    {
                        TempValues[i] = Datafield.SelectedExternalCompanies[SelectedIndex].Fields[i];
                    }
                }
            }
            else
            {
                // Row 0 gets a dictionary value whose DisplayName is the selected certificate's
                // name, placed on a copy of the template row.
                var tempObj = GetRows()[0];
                var dictObj = new DataFieldDict
                {
                    DisplayName = Datafield.SelectedCertifications[SelectedIndex].CertificateName
                };
                var valuesObj = new AuditDatafieldValues(dictObj);
                var updatedData = GetTempFields(tempObj);
                updatedData.Value = valuesObj;
                TempValues[0] = updatedData;
                // Any failure while filling row 1 is swallowed, and TempValues[1] then keeps the
                // template row from the constructor.
                try
                {
                    var tempObj1 = GetRows()[1];
                    var valuesObj1 = new AuditDatafieldValues(Datafield.SelectedCertifications[SelectedIndex].CertificateNumber);
                    var updatedData1 = GetTempFields(tempObj1);
                    updatedData1.Value = valuesObj1;
                    TempValues[1] = updatedData1;
                }
                catch (Exception)
                {

                }
                // Row 2 shows file name and size joined by two spaces; for example, "report.pdf"
                // and "2 MB" give "report.pdf  2 MB".
                var tempObj2 = GetRows()[2];
                var dictObj2 = new DataFieldDict
                {
                    DisplayName = Datafield.SelectedCertifications[SelectedIndex]?.CertificateFileName + "  " + Datafield.SelectedCertifications[SelectedIndex]?.Size
                };
                var valuesObj2 = new AuditDatafieldValues(dictObj2);
                var updatedData2 = GetTempFields(tempObj2);
                // The attachment rebuilt for editing carries only the file name and size taken
                // from the stored certificate, with no file data.
                updatedData2.Attachment = GetEditAttachmentDetail(Datafield.SelectedCertifications[SelectedIndex]);
                updatedData2.Value = valuesObj2;
                TempValues[2] = updatedData2;
            }

        }

        public AuditDatafield GetDatafield()
        {
            return Datafield;
        }
        public AttachmentType GetAttachmentType()
        {
            return Type;
        }
        /// <summary>
        /// FieldName picks the form: "Certification" uses CertificationForm,
        /// "OutsourceManufacturingServices" uses ManufacturingForm, and any other name uses
        /// TransportationForm. The button-title methods and GetRows follow the same mapping. Add
        /// shows the form's own title; Edit and Delete show a localised edit string.
        /// </summary>
        public string GetTitle()
        {
            if (Datafield.FieldName == "Certification")
            {
                if (Type == AttachmentType.Add)
                {
                    return Datafield.CertificationForm?.Title;
                }
                else
                {
                    return StringExtensionClass.Localised(DisplayStrings.UnifiedAudit.EditCertificate);
                }
            }
            else if (Datafield.FieldName == "OutsourceManufacturingServices")
            {
                if (Type == AttachmentType.Add)
                {
                    return Datafield.ManufacturingForm?.Title;
                }
                else
                {
                    return StringExtensionClass.Localised(DisplayStrings.UnifiedAudit.EditCompany);
                }
            }
            else
            {
                if (Type == AttachmentType.Add)
                {
                    return Datafield.TransportationForm?.Title;
                }
                else
                {
                    return StringExtensionClass.Localised(DisplayStrings.UnifiedAudit.EditCompany);
                }
            }
        }

        /// <summary>
        /// The form's first action supplies the cancel caption and the second the done caption, so
        /// the Actions list needs at least two entries.
        /// </summary>
        public string GetCancelButtonTitle()
        {
            if (Datafield.FieldName == "Certification")
            {
                return Datafield.CertificationForm?.Actions[0]?.DisplayName;
            }
            else if (Datafield.FieldName == "OutsourceManufacturingServices")
            {
                return Datafield.ManufacturingForm?.Actions[0]?.DisplayName;
            }
            else
            {
                return Datafield.TransportationForm?.Actions[0]?.DisplayName;
            }
        }
        public string GetDoneButtonTitle()
        {
            if (Datafield.FieldName == "Certification")
            {
                return Datafield.CertificationForm?.Actions[1]?.DisplayName;
            }
            else if (Datafield.FieldName == "OutsourceManufacturingServices")
            {
                return Datafield.ManufacturingForm?.Actions[1]?.DisplayName;
            }
            else
            {
                return Datafield.TransportationForm?.Actions[1]?.DisplayName;
            }
        }
        /// <summary>
        /// Builds a fresh list on each call, and returns null when the chosen form or its Fields is
        /// null. Callers that index GetRows() several times therefore rebuild the list each time,
        /// but the list holds the same Fields objects.
        /// </summary>
        public List<Fields> GetRows()
        {
            if (Datafield.FieldName == "Certification")
            {
                return Datafield.CertificationForm?.Fields?.ToList();
            }
            else if (Datafield.FieldName == "OutsourceManufacturingServices")
            {
                return Datafield.ManufacturingForm?.Fields?.ToList();
            }
            else
            {
                return Datafield.TransportationForm?.Fields?.ToList();
            }
        }
        /// <summary>
        /// Add mode checks TempValues: null rows are skipped, the first mandatory row with no
        /// ValueStr stops the loop with false, and otherwise any visited row sets true. For
        /// example, rows [mandatory "A", optional empty] give true, while a list whose rows are all
        /// null gives false. Other modes check the template rows from GetRows instead, looking for
        /// a mandatory row whose Value is null.
        /// </summary>
        public bool ValidateAllValues()
        {
            var doneValue = false;
            if (Type == AttachmentType.Add)
            {
                foreach (var field in TempValues)
                {
                    if (field == null)
                    {
                        continue;
                    }
                    if (field.Mandatory && field.Value?.ValueStr == null)
                    {
                        doneValue = false;
                        break;
                    }
                    else
                    {
                        doneValue = true;
                    }
                }
            }
            else
            {
                doneValue = !GetRows().Any(x => x.Value == null && x.Mandatory);
            }
            return doneValue;
        }

        /// <summary>
        /// Uses the TempValues row when one exists and is non-null. Otherwise it falls back to row
        /// index of CertificationForm, whatever FieldName is, and returns null when there is no
        /// such form.
        /// </summary>
        public CerticatePickListTableViewCellViewModel GetPickListValues(int index)
        {
            if (TempValues?.Count() > 0 && TempValues?[index] != null)
            {
                return new CerticatePickListTableViewCellViewModel(TempValues[index], Type);
            }
            else
            {
                var field = Datafield.CertificationForm?.Fields[index];
                if (field != null)
                {
                    return new CerticatePickListTableViewCellViewModel(field, Type);
                }
                return null;
            }
        }
        /// <summary>
        /// Same fallback idea as GetPickListValues, except that the template row comes from the
        /// form chosen by GetRows.
        /// </summary>
        public AttachmentShortTextCellViewModel GetShortTextValues(int index)
        {
            if (TempValues?.Count() > 0 && TempValues?[index] != null)
            {
                return new AttachmentShortTextCellViewModel(TempValues[index], Type);
            }
            else
            {
                var field = GetRows()[index];
                if (field != null)
                {
                    return new AttachmentShortTextCellViewModel(field, Type);
                }
                return null;
            }
        }

        /// <summary>
        /// Unlike the other factories, there is no count check before indexing TempValues.
        /// </summary>
        public AddAttachmentTableCellViewModel GetAttachmentDetails(int index)
        {
            if (TempValues?[index] != null)
            {
                return new AddAttachmentTableCellViewModel(TempValues[index], Type);
            }
            else
            {
                var field = GetRows()[index];
                if (field != null)
                {
                    return new AddAttachmentTableCellViewModel(field, Type);
                }
                return null;
            }
        }
        /// <summary>
        /// Stores the picked option's Id and CertificateName as the value of the picklist row. It
        /// then rebuilds row 2 with Mandatory set from that option's AttachmentRequired, or false
        /// when that is missing. For example, picking option 3 with AttachmentRequired true sets
        /// SelectedCertificateOptionsId to 3 and makes the attachment row mandatory.
        /// </summary>
        public void UpdateCertificateListOptions(int indexPath, int dropDownIndexPath)
        {

            var tempFieldObj = GetRows()[indexPath];
            this.SelectedCertificateOptionsId = dropDownIndexPath;
            var dictObj = new DataFieldDict
            {
                Id = GetRows()[indexPath]?.Options?[dropDownIndexPath]?.Id,
                DisplayName = GetRows()[indexPath]?.Options?[dropDownIndexPath]?.CertificateName
            };
            var valuesObj = new AuditDatafieldValues(dictObj);
            var updatedData = GetTempFields(tempFieldObj);
            updatedData.Value = valuesObj;
            TempValues[indexPath] = updatedData;

            // Row 2 is cloned from the template, not from TempValues[2], so only its Attachment is
            // carried over below. Any earlier Value on that row is replaced by the template's
            // value.
            var tempFieldObj2 = GetRows()[2];
            var updatedData2 = GetTempFields(tempFieldObj2);
            updatedData2.Mandatory = GetRows()[indexPath]?.Options?[dropDownIndexPath]?.AttachmentRequired ?? false;
            if (TempValues[2]?.Attachment != null)
            {
                updatedData2.Attachment = TempValues[2]?.Attachment;
            }
            TempValues[2] = updatedData2;
        }

        /// <summary>
        /// Stores the text as given. Numeric rows try an integer parse: "42" is stored as the
        /// integer 42, while "4.2" or "" fails the parse and is silently kept as text.
        /// </summary>
        public void UpdateSelectedStringField(int index, string selectedValues)
        {
            var valuesObj = new AuditDatafieldValues(selectedValues);
            var tempFieldObj = GetRows()[index];
            if (tempFieldObj.FieldType == "Numeric")
            {
                try
                {
                    valuesObj = new AuditDatafieldValues(Int32.Parse(selectedValues));
                }
                catch (Exception)
                {

                }
            }
            var updatedData = GetTempFields(tempFieldObj);
            updatedData.Value = valuesObj;
            TempValues[index] = updatedData;
        }

        /// <summary>
        /// A null attachment changes nothing and does not call completion. Otherwise row index
        /// shows the file name as its value, holds the attachment, and completion runs
        /// synchronously.
        /// </summary>
        public void UpdateAttachmentDetails(AuditDetailAttachments certificateAttachment, int index, int section, Action completion)
        {
            if (certificateAttachment != null)
            {
                var tempFieldObj = GetRows()[index];

                var dictObj = new DataFieldDict
                {
                    DisplayName = certificateAttachment.FileName
                };
                var valuesObj = new AuditDatafieldValues(dictObj);

                var updatedData = GetTempFields(tempFieldObj);
                updatedData.Value = valuesObj;
                updatedData.Attachment = certificateAttachment;
                TempValues[index] = updatedData;
                completion();
            }
        }

        /// <summary>
        /// Builds on the current TempValues row rather than the template, so earlier changes such
        /// as Mandatory from UpdateCertificateListOptions are kept. Numeric rows and the row named
        /// "PercentageOfTime" are parsed as integers. Any failure, such as "abc" for a numeric row,
        /// is swallowed and leaves the row unchanged.
        /// </summary>
        public void UpdateField(int index, Fields auditDatafield, string data)
        {
            try
            {
                if (auditDatafield.FieldType == "Numeric")
                {
                    var valuesObj = new AuditDatafieldValues(Int32.Parse(data));
                    TempValues[index] = GetTempFields(TempValues[index], valuesObj);
                }
                else
                {
                    if (auditDatafield.Name == "PercentageOfTime")
                    {
                        var valuesObj = new AuditDatafieldValues(Int32.Parse(data));
                        TempValues[index] = GetTempFields(TempValues[index], valuesObj);
                    }
                    else
                    {
                        var valuesObj = new AuditDatafieldValues(data);
                        TempValues[index] = GetTempFields(TempValues[index], valuesObj);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        //Private Functions
        private Fields GetTempFieldsForPickList(Fields field, IList<CertificateOptions> options, AuditDatafieldValues fieldValues)
        {
            // Copies the row's metadata, sets the given value and appends each option to the new
            // row's Options. Attachment, PlaceHolder and Range are not copied.
            var tempFields = new Fields();
            tempFields.DisplayName = field.DisplayName;
            tempFields.Value = fieldValues;
            tempFields.Name = field.Name;
            tempFields.FieldType = field.FieldType;
            tempFields.Mandatory = field.Mandatory;
            tempFields.ReadOnly = field.ReadOnly;
            foreach (var option in options)
            {
                tempFields.Options.Add(option);
            }
            return tempFields;
        }

        /// <summary>
        /// Both branches assign the same value. Attachment, Options, PlaceHolder and Range are not
        /// copied, so a row rebuilt here, row 2 included, loses its attachment.
        /// </summary>
        private Fields GetTempFields(Fields field, AuditDatafieldValues fieldValues)
        {
            var tempFields = new Fields();
            tempFields.DisplayName = field.DisplayName;
            if (field.FieldType == "Numeric")
                tempFields.Value = fieldValues;
            else
                tempFields.Value = fieldValues;
            tempFields.Name = field.Name;
            tempFields.FieldType = field.FieldType;
            tempFields.Mandatory = field.Mandatory;
            tempFields.ReadOnly = field.ReadOnly;
            return tempFields;
        }

        /// <summary>
        /// Copies the metadata and sets the attachment; the row's Value is not copied, so any
        /// displayed value is dropped.
        /// </summary>
        private Fields GetTempFieldsAttachmet(Fields field, AuditDetailAttachments fieldValues)
        {
            var tempFields = new Fields();
            tempFields.DisplayName = field.DisplayName;
            tempFields.Attachment = fieldValues;
            tempFields.Name = field.Name;
            tempFields.FieldType = field.FieldType;
            tempFields.Mandatory = field.Mandatory;
            tempFields.ReadOnly = field.ReadOnly;
            return tempFields;
        }

        /// <summary>
        /// Clone that keeps the template's Value. The calling code overwrites that Value afterwards
        /// and never copies Attachment, Options, PlaceHolder or Range.
        /// </summary>
        private Fields GetTempFields(Fields field)
        {
            var tempFields = new Fields();
            tempFields.DisplayName = field.DisplayName;
            tempFields.Value = field.Value;
            tempFields.Name = field.Name;
            tempFields.FieldType = field.FieldType;
            tempFields.Mandatory = field.Mandatory;
            tempFields.ReadOnly = field.ReadOnly;
            return tempFields;
        }

        /// <summary>
        /// Only the file name and size are carried into the attachment; the file data stays unset.
        /// </summary>
        private AuditDetailAttachments GetEditAttachmentDetail(CertificateOptions options)
        {
            var attachmentObj = new AuditDetailAttachments();
            attachmentObj.FileName = options.CertificateFileName;
            attachmentObj.FileSize = options.Size;
            return attachmentObj;
        }

        /// <summary>
        /// Commits the form. For outsourced services, an ExternalCompanies object built from every
        /// TempValues row is appended in Add mode or replaces position SelectedIndex otherwise. For
        /// certificates, an upload request is built, sent when connected, or stored locally with
        /// IsOffline set when not.
        /// </summary>
        public void UpdateAddValues(System.Action completion)
        {
            if (Datafield.FieldType == "OutsourceServices")
            {
                if (Type == AttachmentType.Add)
                {
                    var company = new ExternalCompanies();
                    foreach (var entry in TempValues)
                    {
                        company.Fields.Add(entry);
                    }
                    RealmManager.Update(() => { Datafield.SelectedExternalCompanies.Add(company); });
                    RealmManager.Update(() => { Datafield.IsAnswered = true; });
                    completion();
                }
                else
                {
                    var company = new ExternalCompanies();
                    foreach (var entry in TempValues)
                    {
                        company.Fields.Add(entry);
                    }
                    RealmManager.Update(() => { Datafield.SelectedExternalCompanies[SelectedIndex] = company; });
                    completion();
                }
            }
            else
            {
                if (Type == AttachmentType.Add)
                {
                    // A new certificate answer uses 0 for BusinessProfileAnswerCertification_Id,
                    // and a null DataFieldId becomes 0. The certificate id comes from the option
                    // picked in the picklist row.
                    var tempObj = new CertificateUpload
                    {
                        Audit_Id = AuditID,
                        BusinessVariable_Id = Datafield.DataFieldId ?? 0,
                        BusinessProfileAnswerCertification_Id = 0,
                        Certification_Id = Datafield.CertificationForm.Fields[0].Options[SelectedCertificateOptionsId].CertificateId,
                        CertificationNumber = TempValues[1].Value?.ValueStr.ToString()
                    };

                    // Plugin.Connectivity's current state decides between uploading now and
                    // storing an offline copy.
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        var completedObj = new CertificateOptions
                        {
                            UploadParams = tempObj,
                            Attachment = TempValues[2].Attachment
                        };

                        // UploadAttachedDataFiles is async void and returns at its first await, so
                        // completion runs later, after this method has returned.
                        UploadAttachedDataFiles(completedObj, completion);
                    }
                    else
                    {
                        // The offline copy takes its metadata from the picked option and its
                        // number and attachment from the form. If the option lookup yields null,
                        // an empty CertificateOptions is still appended.
                        var selectedOption = new CertificateOptions();
                        var cfcOption = Datafield.CertificationForm?.Fields[0]?.Options?[SelectedCertificateOptionsId];
                        if (cfcOption != null)
                        {
                            selectedOption.CertificateId = cfcOption.CertificateId;
                            selectedOption.CertificateName = cfcOption.CertificateName;
                            selectedOption.Status = cfcOption.Status;
                            selectedOption.CanBypassAudit = cfcOption.CanBypassAudit;
                            selectedOption.Size = cfcOption.Size;
                            selectedOption.CertificateNumber = TempValues[1].Value?.ValueStr?.ToString();
                            selectedOption.Superstatus = cfcOption.Superstatus;
                            selectedOption.Url = cfcOption.Url;
                            selectedOption.AttachmentRequired = cfcOption.AttachmentRequired;
                            selectedOption.CertificateFileName = cfcOption.CertificateFileName;
                            selectedOption.UploadParams = tempObj;
                            selectedOption.Attachment = TempValues[2].Attachment;
                            selectedOption.IsOffline = true;
                        }

                        RealmManager.Update(() => { Datafield.SelectedCertifications.Add(selectedOption); });
                        RealmManager.Update(() => { Datafield.IsAnswered = true; });
                        completion();
                    }
                }
                else
                {
                    // In edit mode, a position outside SelectedCertifications leaves item null
                    // instead of throwing here.
                    var tempObj = new CertificateUpload
                    {
                        Audit_Id = AuditID,
                        BusinessVariable_Id = Datafield.DataFieldId ?? 0
                    };

                    CertificateOptions item = null;
                    try
                    {
                        item = Datafield.SelectedCertifications[SelectedIndex];
                    }
                    catch (Exception)
                    {

                    }

                    // A stored entry with a non-zero Id keeps that Id; one with Id 0 takes the
                    // picked option's Id. For example, item.Id 57 gives 57, and item.Id 0 gives
                    // Options[SelectedCertificateOptionsId].Id.
                    tempObj.BusinessProfileAnswerCertification_Id = item?.Id != 0 ? item.Id : Datafield.CertificationForm.Fields[0].Options[SelectedCertificateOptionsId].Id;

                    tempObj.Certification_Id = Datafield.CertificationForm.Fields[0].Options[SelectedCertificateOptionsId].CertificateId;
                    tempObj.CertificationNumber = TempValues[1].Value?.ValueStr.ToString();

                    if (CrossConnectivity.Current.IsConnected)
                    {
                        // Passing the existing entry's Url along with the attachment lets the
                        // upload send the stored file when no new file was picked.
                        var completedObj = new CertificateOptions
                        {
                            UploadParams = tempObj,
                            Url = item?.Url,
                            Attachment = TempValues[2].Attachment
                        };

                        UploadAttachedDataFiles(completedObj, completion);
                    }
                    else
                    {
                        var selectedOption = new CertificateOptions();
                        var cfcOption = Datafield.CertificationForm?.Fields[0]?.Options?[SelectedCertificateOptionsId];
                        if (cfcOption != null)
                        {
                            selectedOption.CertificateId = cfcOption.CertificateId;
                            selectedOption.CertificateName = cfcOption.CertificateName;
                            selectedOption.Status = cfcOption.Status;
                            selectedOption.CanBypassAudit = cfcOption.CanBypassAudit;
                            // The existing entry's Size, Url and CertificateFileName win when they
                            // are non-null; otherwise the picked option supplies them.
                            selectedOption.Size = (item != null && item.Size != null) ? item?.Size : cfcOption.Size;
                            selectedOption.CertificateNumber = TempValues[1].Value?.ValueStr?.ToString();
                            selectedOption.Superstatus = cfcOption.Superstatus;
                            selectedOption.Url = (item != null && item.Url != null) ? item?.Url : cfcOption.Url;
                            selectedOption.AttachmentRequired = cfcOption.AttachmentRequired;
                            selectedOption.CertificateFileName = (item != null && item.CertificateFileName != null) ? item?.CertificateFileName : cfcOption.CertificateFileName;
                            selectedOption.UploadParams = tempObj;
                            // The attachment is kept only when it holds file data. A row rebuilt
                            // from stored details has none, so it stores null here.
                            selectedOption.Attachment = TempValues[2].Attachment?.FileData != null ? TempValues[2].Attachment : null;
                            selectedOption.IsOffline = true;
                        }
                        // The offline copy replaces the edited entry in place, at SelectedIndex.
                        RealmManager.Update(() => { Datafield.SelectedCertifications[SelectedIndex] = selectedOption; });
                        completion();
                    }
                }
            }
        }

        /// <summary>
        /// Every row of CertificationForm whose FieldType is "Attachment" gets its Mandatory flag
        /// from the option, each in its own RealmManager.Update. Because this changes the form
        /// itself, later GetRows copies and the edit-mode ValidateAllValues see the new flag. The
        /// action then runs synchronously.
        /// </summary>
        public void UpdateRequiredAttachment(CertificateOptions auditOptions, Action action)
        {

            foreach (var item in Datafield.CertificationForm.Fields)
            {
                if (item.FieldType == "Attachment")
                {

                    RealmManager.Update(() =>
                    {
                        item.Mandatory = auditOptions.AttachmentRequired;
                    });
                }
            }

            action();

        }

        /// <summary>
        /// Pairs rows by position: each form row's display metadata is written onto the value row
        /// with the same index and persisted. valueFields needs at least as many rows as
        /// formFields, and extra value rows are left out of the result.
        /// </summary>
        public IList<Fields> getFieldList(IList<Fields> formFields, IList<Fields> valueFields)
        {
            IList<Fields> list = new List<Fields>();
            foreach (var outer in formFields.Select((formItem, i) => new { i, formItem }))
            {
                RealmManager.Update(() =>
                {
                    valueFields[outer.i].DisplayName = outer.formItem.DisplayName;
                    valueFields[outer.i].PlaceHolder = outer.formItem.PlaceHolder;
                    valueFields[outer.i].FieldType = outer.formItem.FieldType;
                    valueFields[outer.i].MaximumCharLimit = outer.formItem.MaximumCharLimit;
                    valueFields[outer.i].Mandatory = outer.formItem.Mandatory;
                    valueFields[outer.i].Range = outer.formItem.Range;
                });
                // A null ValueStr is not equal to "", so a non-null Value with null ValueStr
                // counts as answered; only an empty string or a null Value counts as unanswered.
                if (valueFields[outer.i].Value != null && valueFields[outer.i].Value.ValueStr != "")
                    RealmManager.Update(() =>
                    {
                        valueFields[outer.i].IsAnswered = true;
                    });
                else
                    RealmManager.Update(() =>
                    {
                        valueFields[outer.i].IsAnswered = false;
                    });
                list.Add(valueFields[outer.i]);
            }

            return list;
        }

        /// <summary>
        /// Picks the rows to display from FieldType and then FieldName. An OutsourceServices field
        /// with any other FieldName breaks out of the switch and gets null, as does any FieldType
        /// that no case matches.
        /// </summary>
        public IList<Fields> getList()
        {
            switch (Datafield.FieldType)
            {
                case "OutsourceServices":
                    {
                        switch (Datafield.FieldName)
                        {
                            case "OutsourceTransportationServices":
                                {
                                    var formObj = Datafield.TransportationForm;
                                    if (Type == AttachmentType.Edit)
                                    {
                                        // Transportation edits merge form metadata into the stored
                                        // company rows and persist the merge; manufacturing edits
                                        // below return the stored rows unchanged.
                                        return getFieldList(Datafield.TransportationForm.Fields, Datafield.SelectedExternalCompanies[SelectedIndex].Fields);
                                    }
                                    else
                                    {
                                        return formObj.Fields;
                                    }
                                }
                            case "OutsourceManufacturingServices":
                                var formObj1 = Datafield.ManufacturingForm;
                                if (Type == AttachmentType.Edit)
                                {
                                    return Datafield.SelectedExternalCompanies[SelectedIndex].Fields;
                                }
                                else
                                {
                                    return formObj1.Fields;
                                }
                        }
                        break;
                    }
                case "Certification":
                    var certFormObj = Datafield.CertificationForm;
                    if (Type == AttachmentType.Edit)
                    {
                        // Certificate edits reuse the entry's cached tempFields when any exist.
                        // Otherwise rows 0 to 2 of TempValues are rebuilt from the stored
                        // certificate and returned.
                        var temp = Datafield.SelectedCertifications[SelectedIndex].tempFields;
                        if (temp != null && temp.Count > 0)
                        {
                            return temp;
                        }
                        else
                        {
                            TempValues[0] = GetTempFieldsForPickList(TempValues[0], Datafield.CertificationForm.Fields[0].Options,
                                                                     new AuditDatafieldValues(Datafield.SelectedCertifications[SelectedIndex].CertificateName));
                            TempValues[1] = GetTempFields(TempValues[1], new AuditDatafieldValues(Datafield.SelectedCertifications[SelectedIndex].CertificateNumber));

                            // The form's own picklist row is synced to the edited certificate's id
                            // and name, creating its value if missing. The change is persisted, so
                            // it outlives this view model.
                            if (certFormObj.Fields[0].Value == null)
                            {
                                var datafieldValues = new AuditDatafieldValues
                                {
                                    ValueDict = new DataFieldDict
                                    {
                                        Id = Datafield.SelectedCertifications[SelectedIndex].CertificateId,
                                        DisplayValue = Datafield.SelectedCertifications[SelectedIndex].CertificateName
                                    }
                                };

                                RealmManager.Update(() => { certFormObj.Fields[0].Value = datafieldValues; });
                            }
                            else
                            {
                                RealmManager.Update(() =>
                                {
                                    certFormObj.Fields[0].Value.ValueDict.Id = Datafield.SelectedCertifications[SelectedIndex].CertificateId;
                                    certFormObj.Fields[0].Value.ValueDict.DisplayValue = Datafield.SelectedCertifications[SelectedIndex].CertificateName;
                                });
                            }
                            // Row 2 gets the stored certificate's details as its attachment,
                            // through toAuditDetailAttachments.
                            TempValues[2] = GetTempFieldsAttachmet(TempValues[2], Datafield.SelectedCertifications[SelectedIndex].toAuditDetailAttachments());
                            return TempValues;
                        }
                    }
                    else
                    {
                        return certFormObj.Fields;
                    }
                case "Consolidated":
                    var consolidatedForm = Datafield.ConsolidatedForm;
                    var values = new List<Fields>();
                    var field = consolidatedForm.Field;
                    // A consolidated form has a single field, shown as a one-row list with its
                    // metadata copied.
                    values.Add(new Fields { DisplayName = field.DisplayName, Value = new AuditDatafieldValues(field.Value), Name = field.Name, FieldType = field.FieldType, Mandatory = field.Mandatory, ReadOnly = field.ReadOnly, PlaceHolder = field.PlaceHolder, Range = field.Range });
                    if (Type == AttachmentType.Edit)
                    {
                        // Edit mode returns the selected certification's cached tempFields instead
                        // of the one-row list built above.
                        return Datafield.SelectedCertifications[SelectedIndex].tempFields;
                    }
                    else
                    {
                        return values;
                    }

            }
            return null;
        }

        /// <summary>
        /// Replaces row 2 with a copy holding the attachment; the row's Value is not kept.
        /// Failures, such as a form with fewer than three rows, are swallowed.
        /// </summary>
        public void addattachment(AuditDetailAttachments attachments)
        {
            try
            {
                TempValues[2] = GetTempFieldsAttachmet(TempValues[2], attachments);
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Runs the upload on a pool task, then continues after the await. A null response or any
        /// errors reports the first error message, or null when there was no response, and
        /// completes without storing. A success with CertificateDetails appends them in Add mode,
        /// also marking the field answered, or replaces position SelectedIndex otherwise.
        /// Completion runs on both of these paths.
        /// </summary>
        public async void UploadAttachedDataFiles(CertificateOptions options, System.Action completion)
        {
            CertificateAttachmentResponse obj = null;
            await Task.Factory.StartNew(() =>
            {
                obj = MediaUploadManager.CallUploadDataAPIAsync(options);
            });

            if (obj == null || (obj != null && obj.Errors?.Count > 0))
            {
                if (ShouldShowErrorMessage != null)
                {
                    ShouldShowErrorMessage?.Invoke(obj?.Errors?[0].Message);
                }
                completion();
                return;
            }


            if (obj.CertificateDetails != null)
            {
                if (Type == AttachmentType.Add)
                {
                    RealmManager.Update(() => { Datafield.SelectedCertifications.Add(obj.CertificateDetails); });
                    RealmManager.Update(() => { Datafield.IsAnswered = true; });
                }
                else
                {
                    RealmManager.Update(() => { Datafield.SelectedCertifications[SelectedIndex] = obj.CertificateDetails; });
                }
            }

            completion();
        }

        /// <summary>
        /// Commits like the Action-based overload, with these differences: it refreshes the local
        /// mobile timestamp, it stores an offline certificate number from ValueInt, and it folds a
        /// dictionary answer into ValueInt. Any exception reports completion(false, null), and
        /// every other path reports true with no response.
        /// </summary>
        public void UpdateAddValues(Action<bool, CertificateAttachmentResponse> completion)
        {
            try
            {
                if (Datafield.FieldType == "OutsourceServices")
                {
                    if (Type == AttachmentType.Add)
                    {
                        var company = new ExternalCompanies();
                        foreach (var entry in TempValues)
                        {
                            company.Fields.Add(entry);
                        }
                        // The timestamp is refreshed before the company is stored, so a failure in
                        // it skips the store and reports false.
                        updateMobileDateTime.UpdateLocalMobileDateTime();
                        RealmManager.Update(() => { Datafield.SelectedExternalCompanies.Add(company); });
                        completion(true, null);
                    }
                    else
                    {
                        var company = new ExternalCompanies();
                        foreach (var entry in TempValues)
                        {
                            company.Fields.Add(entry);
                        }
                        updateMobileDateTime.UpdateLocalMobileDateTime();
                        RealmManager.Update(() => { Datafield.SelectedExternalCompanies[SelectedIndex] = company; });
                        completion(true, null);
                    }
                }
                else
                {
                    if (Type == AttachmentType.Add)
                    {
                        var tempObj = new CertificateUpload
                        {
                            Audit_Id = AuditID,
                            BusinessVariable_Id = Datafield.DataFieldId ?? 0,
                            BusinessProfileAnswerCertification_Id = 0,
                            Certification_Id = Datafield.CertificationForm.Fields[0].Options[SelectedCertificateOptionsId].CertificateId,
                            CertificationNumber = TempValues[1].Value?.ValueStr
                        };

                        if (CrossConnectivity.Current.IsConnected)
                        {
                            var completedObj = new CertificateOptions
                            {
                                UploadParams = tempObj,
                                Attachment = TempValues[2].Attachment
                            };
                            // Because completion has the callback type, this picks the
                            // UploadAttachedDataFiles overload that reports a success flag and the
                            // response.
                            UploadAttachedDataFiles(completedObj, completion);
                        }
                        else
                        {
                            var selectedOption = new CertificateOptions();
                            var cfcOption = Datafield.CertificationForm?.Fields[0]?.Options?[SelectedCertificateOptionsId];
                            if (cfcOption != null)
                            {
                                selectedOption.CertificateId = cfcOption.CertificateId;
                                selectedOption.CertificateName = cfcOption.CertificateName;
                                selectedOption.Status = cfcOption.Status;
                                selectedOption.CanBypassAudit = cfcOption.CanBypassAudit;
                                selectedOption.Size = cfcOption.Size;
                                // The number comes from ValueInt rather than ValueStr, as text; a
                                // null row Value gives a null number.
                                selectedOption.CertificateNumber = TempValues[1].Value?.ValueInt.ToString();
                                selectedOption.Superstatus = cfcOption.Superstatus;
                                selectedOption.Url = cfcOption.Url;
                                selectedOption.AttachmentRequired = cfcOption.AttachmentRequired;
                                selectedOption.CertificateFileName = cfcOption.CertificateFileName;
                                selectedOption.UploadParams = tempObj;
                                selectedOption.Attachment = TempValues[2].Attachment;
                                selectedOption.IsOffline = true;
                            }
                            RealmManager.Update(() =>
                            {

                                // A dictionary answer on the data field becomes its Id, stored as
                                // ValueInt, and the dictionary is cleared inside the same update.
                                // For example, ValueDict with Id 12 becomes ValueInt 12 and
                                // ValueDict null.
                                if (Datafield.Value != null && Datafield.Value.ValueDict != null)
                                {
                                    Datafield.Value.ValueInt = Datafield.Value.ValueDict.Id.Value;
                                    Datafield.Value.ValueDict = null;
                                }

                                Datafield.SelectedCertifications.Add(selectedOption);
                            });
                            RealmManager.Update(() => { Datafield.IsAnswered = true; });
                            completion(true, null);
                        }
                    }
                    else
                    {
                        var tempObj = new CertificateUpload
                        {
                            Audit_Id = AuditID,
                            BusinessVariable_Id = Datafield.DataFieldId ?? 0
                        };

                        CertificateOptions item = null;
                        try
                        {
                            item = Datafield.SelectedCertifications[SelectedIndex];
                        }
                        catch (Exception)
                        {

                        }

                        // Same id rule as the other overload: a stored entry's non-zero Id wins,
                        // and Id 0 falls back to the picked option's Id.
                        tempObj.BusinessProfileAnswerCertification_Id = item?.Id != 0 ? item.Id : Datafield.CertificationForm.Fields[0].Options[SelectedCertificateOptionsId].Id;
                        tempObj.Certification_Id = Datafield.CertificationForm.Fields[0].Options[SelectedCertificateOptionsId].CertificateId;
                        tempObj.CertificationNumber = TempValues[1].Value?.ValueStr.ToString();

                        if (CrossConnectivity.Current.IsConnected)
                        {
                            var completedObj = new CertificateOptions
                            {
                                UploadParams = tempObj,
                                Url = item?.Url,
                                Attachment = TempValues[2].Attachment
                            };
                            UploadAttachedDataFiles(completedObj, completion);
                        }
                        else
                        {
                            var selectedOption = new CertificateOptions();
                            var cfcOption = Datafield.CertificationForm?.Fields[0]?.Options?[SelectedCertificateOptionsId];
                            if (cfcOption != null)
                            {
                                selectedOption.CertificateId = cfcOption.CertificateId;
                                selectedOption.CertificateName = cfcOption.CertificateName;
                                selectedOption.Status = cfcOption.Status;
                                selectedOption.CanBypassAudit = cfcOption.CanBypassAudit;
                                selectedOption.Size = (item != null && item.Size != null) ? item?.Size : cfcOption.Size;
                                selectedOption.CertificateNumber = TempValues[1].Value?.ValueInt.ToString();
                                selectedOption.Superstatus = cfcOption.Superstatus;
                                selectedOption.Url = (item != null && item.Url != null) ? item?.Url : cfcOption.Url;
                                selectedOption.AttachmentRequired = cfcOption.AttachmentRequired;
                                selectedOption.CertificateFileName = (item != null && item.CertificateFileName != null) ? item?.CertificateFileName : cfcOption.CertificateFileName;
                                selectedOption.UploadParams = tempObj;
                                selectedOption.Attachment = TempValues[2].Attachment?.FileData != null ? TempValues[2].Attachment : null;
                                selectedOption.IsOffline = true;
                            }
                            RealmManager.Update(() =>
                            {
                                if (Datafield.Value != null && Datafield.Value.ValueDict != null)
                                {
                                    Datafield.Value.ValueInt = Datafield.Value.ValueDict.Id.Value;
                                    Datafield.Value.ValueDict = null;
                                }

                                Datafield.SelectedCertifications[SelectedIndex] = selectedOption;
                            });
                            updateMobileDateTime.UpdateLocalMobileDateTime();
                            // After storing, the stored entry's Url is copied onto the form's
                            // attachment, so row 2 points at the saved file.
                            if (TempValues[2].Attachment != null) TempValues[2].Attachment.Url = Datafield.SelectedCertifications[SelectedIndex].Url;
                            completion(true, null);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The response is always null on this path, so callers cannot read server errors
                // from an exception here.
                completion(false, null);
            }

        }

        /// <summary>
        /// Chooses the upload source. New file bytes are uploaded directly. Otherwise an existing
        /// Url has its file downloaded and re-sent through the edit call. Otherwise the options are
        /// uploaded as they are. A null or error response is passed back with false; a success is
        /// stored, the timestamp refreshed, and true reported with the response.
        /// </summary>
        public async void UploadAttachedDataFiles(CertificateOptions certificateOptions, Action<bool, CertificateAttachmentResponse> completion)
        {
            try
            {
                CertificateAttachmentResponse obj = null;

                if (certificateOptions?.Attachment?.FileData != null)
                {
                    // This direct call runs on the calling thread, not inside a pool task as in
                    // the other overload.
                    obj = MediaUploadManager.CallUploadDataAPIAsync(certificateOptions);
                }
                else if (certificateOptions?.Url != null)
                {
                    byte[] data = null;
                    await Task.Factory.StartNew(() =>
                    {
                        // Blocking on Result inside the pool task keeps the awaiting caller free.
                        // A failed download comes back out of the await and is reported by the
                        // catch as false.
                        data = MediaUploadManager.DownloadAttachment(certificateOptions?.Url).Result;
                    });
                    obj = MediaUploadManager.CallUploadDataAPIAsyncEdit(data, certificateOptions);
                }
                else
                {
                    obj = MediaUploadManager.CallUploadDataAPIAsync(certificateOptions);
                }

                if (obj == null || (obj != null && obj.Errors?.Count > 0))
                {
                    // The failing response, when there is one, is passed along so the caller can
                    // read its errors.
                    completion(false, obj);
                    return;
                }


                if (obj.CertificateDetails != null)
                {
                    if (Type == AttachmentType.Add)
                    {
                        RealmManager.Update(() =>
                        {
                            // Same fold as the offline path: a dictionary answer is stored as its
                            // Id in ValueInt before the new certificate is appended.
                            if (Datafield.Value != null && Datafield.Value.ValueDict != null)
                            {
                                Datafield.Value.ValueInt = Datafield.Value.ValueDict.Id.Value;
                                Datafield.Value.ValueDict = null;
                            }

                            Datafield.SelectedCertifications.Add(obj.CertificateDetails);
                        });

                    }
                    else
                    {
                        RealmManager.Update(() =>
                        {
                            if (Datafield.Value != null && Datafield.Value.ValueDict != null)
                            {
                                Datafield.Value.ValueInt = Datafield.Value.ValueDict.Id.Value;
                                Datafield.Value.ValueDict = null;
                            }

                            // In edit mode the server's details replace the entry at SelectedIndex
                            // instead of being appended.
                            Datafield.SelectedCertifications[SelectedIndex] = obj.CertificateDetails;
                        });

                    }
                }

                // This runs after the store, so a failure here reports false although the
                // certificate is already saved.
                updateMobileDateTime.UpdateLocalMobileDateTime();
                completion(true, obj);
            }
            catch (Exception e)
            {
                completion(false, null);
            }
        }

    }
}
