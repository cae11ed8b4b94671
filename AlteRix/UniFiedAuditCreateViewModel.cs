/*
 * Loads one audit by its ID from a remote endpoint, stores the result through RealmManager, and
 * exposes per-section completeness checks, question counts, save/submit/payment posts and
 * attachment uploads. The Response field is the shared state: GetAuditCreate fills it from the
 * network, and GetObjectFromRealm, GetObject and both LastUpdatedDate overloads overwrite it with
 * the stored copy, so every getter and validator reads whichever audit was loaded last. Most
 * checks take a section index into Response.AuditModel.Sections and branch on SectionID or on each
 * field's FieldType or QuestionType string. GetAuditCreate or one of the realm getters has to run
 * before the getters and validators, because many of them dereference Response without a null
 * check. The async void methods report through callbacks, which receive null when the request
 * fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlteRix.Services;
using Newtonsoft.Json;
using RestSharp;
using Method = RestSharp.Method;

namespace AlteRix
{
    public class UniFiedAuditCreateViewModel
    {
        /// <summary>
        /// Audit identifier used to build the create, submit, payment and attachment URLs and the
        /// realm lookups. SaveAudit is the exception: it takes its own auditId parameter.
        /// </summary>
        string ID;
        /// <summary>
        /// Null until GetAuditCreate gets a non-null response or a realm getter assigns it. Each
        /// realm getter replaces it, so a reference taken earlier may no longer be the current one.
        /// </summary>
        public UnifiedAuditCreateResponse Response;
        public UnifiedAuditSections CustomSections;
        public UniFiedAuditCreateViewModel(string ID)
        {
            this.ID = ID;
        }

        /// <summary>
        /// This method is async void, so callers cannot await it and learn it has finished only
        /// when completion runs. The blocking HTTP call runs on a pool thread. Response is assigned
        /// only for a non-null result, so a failed fetch keeps any earlier Response. completion
        /// runs on success and on failure alike, so the callback must check Response itself.
        /// </summary>
        public async void GetAuditCreate(Action completion)
        {
            await Task.Factory.StartNew(() =>
            {
                // CallAuditCreateAPI catches its own exceptions and returns null, so nothing
                // escapes from this lambda.
                var response = CallAuditCreateAPI();

                if (response != null)
                    Response = response;
            });
           
            // Both Construct calls run before RealmManager.Add, so any changes they make to the
            // model are already in place when it is stored. The null-conditional chain skips them
            // when the fetch produced nothing.
            Response?.AuditModel?.ConstructConditionalQuestions();
            Response?.AuditModel?.ConstructBusinessProfileConditional();

            if (Response?.AuditModel != null)
                RealmManager.Add(Response.AuditModel);

            completion();
        }

        /// <summary>
        /// Returns null when Response or AuditModel is null, rather than throwing.
        /// </summary>
        public IList<UnifiedAuditSections> GetSectionList()
        {
            return Response?.AuditModel?.Sections;
        }

        /// <summary>
        /// The null-conditional covers a missing Response or AuditModel, because the whole chain
        /// then yields null. A null Sections list or an out-of-range position is not caught here.
        /// </summary>
        public UnifiedAuditSections GetUnifiedAuditSections(int position)
        {
            return Response?.AuditModel?.Sections[position];
        }

        /// <summary>
        /// Neither GetState nor GetTitle guards against null, so calling either before an audit is
        /// loaded throws NullReferenceException.
        /// </summary>
        public StateModel GetState()
        {
            return Response.AuditModel.State;
        }

        public string GetTitle()
        {
            return Response.AuditModel.Title;
        }

        /// <summary>
        /// Checks the whole audit, returning false at the first gap it finds. answered starts false
        /// and becomes true only after some field passes, so an audit whose sections hold no
        /// checked fields returns false. Any exception, for example a null Response, returns the
        /// value reached so far. For example, if one Questions entry passes and the next section
        /// throws, the result is true.
        /// </summary>
        public bool IsAllAnswered()
        {
             bool answered = false;
            try
            {
                // Response is dereferenced without a null check. The resulting exception is caught
                // below and yields false, because nothing has passed yet.
                foreach (var section in Response.AuditModel?.Sections)
                {

                    // In Questions sections, every nested entry needs a non-null Value, with no
                    // regard to IsMandatory.
                    if (section.SectionID == "Questions")
                    {
                        foreach (var datafield in section.Sections)
                        {
                            if(datafield.Value != null)
                            {
                                answered =  true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                    else if (section.SectionID == "Summary")
                    {
                        // Summary sections nest one level deeper: each sub-section's Datafields
                        // are checked, and only mandatory ones need a Value.
                        foreach (var datafield in section.Sections)
                        {
                            foreach (var df in datafield.Datafields)
                            {
                                if (!df.IsMandatory || df.Value != null)
                                {
                                    answered = true;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Any other SectionID uses the section's own DataFields list with the same
                        // mandatory-or-filled rule.
                        foreach (var datafield in section.DataFields)
                        {
                            if (!datafield.IsMandatory || datafield.Value != null)
                            {
                                answered =  true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }
                
            }
            catch (Exception)
            {
                return answered;
            }
            
            return answered;
        }

        /// <summary>
        /// Business, LocationInfo, CheckByPassCertificate, Question and Summary each forward a
        /// section index to the matching check below, with no extra logic.
        /// </summary>
        public bool Business(int pos)
        {
            return IsAllQuestionsAnsweredBusinessProfile(pos);
        }


        public bool LocationInfo(int pos)
        {
            return IsAllAnsweredLocationInformation(pos);
        }


        public bool CheckByPassCertificate(int pos)
        {
            return ByPassCertificate(pos);
        }

        public bool Question(int pos)
        {
            return IsAllQuestionsAnswered(pos);
        }

        public bool Summary(int pos)
        {
            return IsAllAnsweredForSummary(pos);
        }

        //For Location Info
        public bool IsAllAnsweredLocationInformation(int sectionPos)
        {
            bool answered = true;

            try
            {
                
                UnifiedAuditSections section = Response.AuditModel?.Sections[sectionPos];
                IList<AuditDatafield> DataFields = section.DataFields;
                foreach (var datafield in DataFields)
                {
                    if (datafield.IsMandatory)
                    {
                        switch (datafield.FieldType)
                        {
                            // Only the empty string is rejected. A null ValueStr is not compared
                            // against "", so it counts as filled here.
                            case "Free Text":
                                if (datafield.Value == null)
                                    return false;
                                else if (datafield.Value.ValueStr == "")
                                    return false;
                                break;
                            // A pick-list answer needs a ValueDict with a non-empty DisplayValue.
                            // "DataFieldPickList" below applies the same rule.
                            case "Pick Text":
                                if (datafield.Value == null)
                                    return false;
                                else
                                {
                                    if (datafield.Value.ValueDict == null)
                                        return false;
                                    else if (datafield.Value.ValueDict.DisplayValue == "")
                                        return false;
                                }
                                break;
                            case "DataFieldPickList":             
                                if (datafield.Value == null)
                                    return false;
                                else
                                {
                                    if (datafield.Value.ValueDict == null)
                                        return false;

                                    else if (datafield.Value.ValueDict.DisplayValue == "")
                                        return false;
                                }
                                break;
                            case "DataFieldString":
                                if (datafield.Value == null)
                                    return false;
                                else if (datafield.Value.ValueStr == "")
                                    return false;
                                break;
                            // Unlike the other cases, Value is not null-checked here first. A null
                            // Value throws, and the catch turns that into false as well, so both
                            // latitude and longitude must be non-empty strings to pass.
                            case "Geo Location":
                                if (datafield.Value.ValueGeoLocation == null)
                                    return false;
                                else if (datafield.Value.ValueGeoLocation.Latitude == "")
                                    return false;
                                else if (datafield.Value.ValueGeoLocation.Longitude == "")
                                    return false;
                                break;
                        }
                    }
                }
                return answered;
            }
             catch (Exception)
            {
                return false;
            }            
        }
        /// <summary>
        /// answered starts false and is set true only when a mandatory field passes, so a section
        /// with no mandatory fields returns false. For the selection types, a ValueInt of 0 means
        /// nothing was chosen. A mandatory field of an unlisted type passes as long as its Value is
        /// non-null. For example, mandatory fields Free Text "abc" then Numeric "" give true after
        /// the first and false at the second. On an exception the current value is returned.
        /// </summary>
        public bool IsAllAnswered(int sectionPos)
        {
            bool answered = false;

            try
            {
                UnifiedAuditSections section = Response.AuditModel?.Sections[sectionPos];
                IList<AuditDatafield> DataFields = section.DataFields;
                foreach (var datafield in DataFields)
                {
                    if (datafield.IsMandatory)
                    {
                        if (datafield.Value == null)
                            return false;
                        else if (datafield.FieldType == "Free Text" && datafield.Value.ValueStr == "")
                            return false;
                        else if (datafield.FieldType == "OutsourceServices" && datafield.Value.ValueInt == 0)
                            return false;
                        else if (datafield.FieldType == "Certification" && datafield.Value.ValueInt == 0)
                            return false;
                        else if (datafield.FieldType == "Consolidated" && datafield.Value.ValueInt == 0)
                            return false;
                        else if (datafield.FieldType == "Single Response" && datafield.Value.ValueInt == 0)
                            return false;
                        else if (datafield.FieldType == "DataFieldString" && datafield.Value.ValueStr == "")
                            return false;
                        else if (datafield.FieldType == "Numeric" && datafield.Value.ValueStr == "")
                            return false;
                        else if (datafield.FieldType == "DataFieldDateTime" && datafield.Value.ValueStr == "")
                            return false;
                        else
                        answered = true;
                    }

                }
                return answered;
            }
            catch (Exception)
            {
                return answered;
            }
        }
        /// <summary>
        /// Walks each sub-section's Datafields under the section's Sections list. Only mandatory
        /// Free Text and DataFieldString fields are checked for empty text; every other mandatory
        /// type only needs a non-null Value. As in IsAllAnswered(int), the result is false when no
        /// mandatory field is found, and on an exception the current value is returned.
        /// </summary>
        public bool IsAllAnsweredForSummary(int sectionPos)
        {
            bool answered = false;
           
            try
            {
                UnifiedAuditSections section = Response.AuditModel?.Sections[sectionPos];
                foreach (var datafield in section.Sections)
                {

                    foreach (var df in datafield.Datafields)
                    {
                        if (df.IsMandatory)
                        {
                            if (df.Value == null)
                                return false;
                            else if (df.FieldType == "Free Text" && df.Value.ValueStr == "")
                                return false;
                            else if (df.FieldType == "DataFieldString" && df.Value.ValueStr == "")
                                return false;
                            else
                                answered = true;
                        }
                    }
                }
                return answered;
            }
            catch(Exception)
            {
                return answered;
            }
        }
        

        /// <summary>
        /// Checks a single sub-section at index subSection. answered starts true here, so a
        /// sub-section with no mandatory fields passes. Any exception, such as either index being
        /// out of range, returns false.
        /// </summary>
        public bool IsAllAnsweredSummarySection(int sectionPos,int subSection)
        {
            bool answered = true;

            try
            {
                UnifiedAuditSections section = Response.AuditModel?.Sections[sectionPos];
                
                    var datafield = section.Sections[subSection];

                    foreach (var df in datafield.Datafields)
                    {
                        if (df.IsMandatory)
                        {
                            if (df.Value == null)
                                return false;
                            else if (df.FieldType == "Free Text" && df.Value.ValueStr == "")
                                return false;
                            else if (df.FieldType == "DataFieldString" && df.Value.ValueStr == "")
                                return false;
                            else
                                answered = true;
                        }
                    }
                
                return answered;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Applies the same checks and the same false-when-nothing-mandatory and exception rules as
        /// IsAllAnsweredForSummary.
        /// </summary>
        public bool IsAllAnsweredSummarySection(int sectionPos)
        {
            bool answered = false;

            try
            {
                UnifiedAuditSections section = Response.AuditModel?.Sections[sectionPos];

                foreach (var datafield in section.Sections)
                {

                    foreach (var df in datafield.Datafields)
                    {
                        if (df.IsMandatory)
                        {
                            if (df.Value == null)
                                return false;
                            else if (df.FieldType == "Free Text" && df.Value.ValueStr == "")
                                return false;
                            else if (df.FieldType == "DataFieldString" && df.Value.ValueStr == "")
                                return false;
                            else
                                answered = true;
                        }
                    }
                }
                return answered;
            }
            catch (Exception)
            {
                return answered;
            }
        }


        /// <summary>
        /// The decision rests on the first Certification field that is shown; later ones are never
        /// reached because both branches return. If that field has an option that is both the
        /// default and requires action, the result is whether any selected certification allows
        /// bypassing the audit; otherwise the result is false. A section with no shown
        /// Certification field, or any exception, returns false.
        /// </summary>
        public bool ByPassCertificate(int sectionPos)
        {
            try
            {
                UnifiedAuditSections section = Response.AuditModel?.Sections[sectionPos];
                foreach (var datafield in section.DataFields)
                {
                    if(datafield.FieldType == "Certification" && datafield.ShowQuestion)
                    {
                        // List.Find returns null when no option matches, which leads to the false
                        // branch below.
                        var f1 = datafield.Options.ToList().Find(x => x.IsDefault && x.ActionRequired);

                        if (f1 != null)
                        {

                            // Any throws on a null SelectedCertifications; the catch then returns
                            // false.
                            var f2 = datafield.SelectedCertifications.Any(x => x.CanBypassAudit == true);
                            return f2;
                        }
                        else
                            return false;
                    }
                }
                return false;
            }
             catch (Exception)
            {
                return false;
            }            
        }

        /// <summary>
        /// Only fields that are shown, not read-only and mandatory are checked. answered starts
        /// true and is never changed, so the catch also returns true, and an exception part-way
        /// through reads as complete. FieldTypes not in the switch pass unchecked.
        /// </summary>
        public bool IsAllQuestionsAnsweredBusinessProfile(int sectionPos)
        {
            bool answered = true;
            try
            {
                UnifiedAuditSections section = Response.AuditModel?.Sections[sectionPos];
                foreach (var datafield in section.DataFields)
                {
                    if (datafield.ShowQuestion && !datafield.ReadOnly && datafield.IsMandatory)
                    {
                        switch (datafield.FieldType)
                        {
                            case "Free Text":
                                {
                                    if (datafield.Value == null)
                                        return false;
                                    else if (datafield.Value.ValueStr == "")
                                        return false;
                                    break;
                                }
                            case "OutsourceServices":
                                {
                                    if (datafield.Value == null)
                                        return false;
                                    else if (datafield.Value.ValueInt == 0)
                                        return false;
                                    else
                                    {
                                        // The first option marked ActionRequired decides whether
                                        // extra detail is needed. That applies when the option is
                                        // checked or its Id equals the chosen ValueInt. For
                                        // example, with that option's Id 3, ValueInt 3 and an
                                        // empty SelectedExternalCompanies, the result is false.
                                        var item = datafield.Options.ToList().Find(x => x.ActionRequired == true);
                                        if (item != null && (item.IsChecked || datafield.Value.ValueInt == item.Id))
                                        {
                                            if (datafield.SelectedExternalCompanies == null || datafield.SelectedExternalCompanies.Count == 0)
                                            {
                                                return false;
                                            }
                                        }
                                    }
                                    break;
                                }
                            case "Certification":
                                {
                                    if (datafield.Value == null)
                                        return false;
                                    else if (datafield.Value.ValueInt == 0)
                                        return false;
                                    else
                                    {
                                        // Certification uses the same ActionRequired rule, but the
                                        // required detail is at least one selected certification.
                                        var item = datafield.Options.ToList().Find(x => x.ActionRequired == true);
                                        if (item != null && (item.IsChecked || datafield.Value.ValueInt == item.Id))
                                        {
                                            if (datafield.SelectedCertifications == null || datafield.SelectedCertifications.Count == 0)
                                            {
                                                return false;
                                            }
                                        }
                                    }
                                    break;
                                }
                            case "Consolidated":
    
                                {
                                    if (datafield.Value == null)
                                        return false;
                                    else if (datafield.Value.ValueInt == 0)
                                        return false;
                                    else
                                    {
                                        // Consolidated also uses the ActionRequired rule, but here
                                        // the required detail is a non-empty
                                        // SelectedPercentageOfTime.
                                        var item = datafield.Options.ToList().Find(x => x.ActionRequired == true);
                                        if (item != null && (item.IsChecked || datafield.Value.ValueInt == item.Id))
                                        {
                                            if (datafield.SelectedPercentageOfTime == null || datafield.SelectedPercentageOfTime == "")
                                            {
                                                return false;
                                            }
                                        }
                                    }
                                    break;
                                }
                            case "Single Response":
                                {

                                    if (datafield.Value == null)

                                        return false;
                                    else if (datafield.Value.ValueInt == 0)
                                        return false;
                                    break;
                                }
                            case "DataFieldString":
                                {
                                    if (datafield.Value == null)
                                        return false;
                                    else if (datafield.Value.ValueStr == "")
                                        return false;
                                    break;
                                }
                            // Numeric is judged by ValueInt here, so an entered value of 0 counts
                            // as unanswered. IsAllAnswered(int) judges the same type by ValueStr
                            // instead.
                            case "Numeric":
                                {
                                    if (datafield.Value == null)
                                        return false;
                                    else if (datafield.Value.ValueInt == 0)
                                        return false;
                                    break;
                                }
                            case "DataFieldDateTime":
                                {
                                    if (datafield.Value == null)
                                        return false;
                                    else if (datafield.Value.ValueStr == "")
                                        return false;
                                    break;
                                }
                        }
                    }
                }

                return answered;
            }
            catch (Exception)
            {
                return answered;
            }
        }

        //To Get the Total Question Count
        public int GetTotalQuestionCount(int queSec)
        {
            int countTotal = 0;

            UnifiedAuditSections section = Response.AuditModel?.Sections[queSec];
            foreach (var element in section.Sections)
            {
                countTotal += (element.Elements.ToList().FindAll(x => x.ShowQuestion)).Count();
            }

            return countTotal;
        }

        //To Get the Answered Count
        public int GetTotalQuestionAnsweredCount(int queSec)
        {
            int countAnswered = 0;

            UnifiedAuditSections section = Response.AuditModel?.Sections[queSec];
            foreach (var element in section.Sections)
            {
                countAnswered += (element.Elements.ToList().FindAll(x => x.IsAnswered && x.ShowQuestion)).Count();
            }

            return countAnswered;
        }

        // This is for checking all the questions are answered or not.
        public bool IsAllQuestionsAnswered(int sectionPos)
        {
            bool answered = true;
            UnifiedAuditSections section = Response.AuditModel?.Sections[sectionPos];

            foreach (var datafield in section.Sections)
            {
                foreach (var element in datafield.Elements)
                {
                    if (element.ShowQuestion && element.IsMandatory)
                    {
                        switch (element.QuestionType)
                        {
                            // A Free Text answer is stored in Comments, so it must be a non-empty
                            // string.
                            case "Free Text":
                                {
                                    if (element.Comments == null)
                                        return false;
                                    else if (element.Comments == "")
                                        return false;
                                    break;
                                }
                            case "Single Response":
                                {
                                    if (element.Value == null)
                                        return false;
                                    else if (element.Value.Count == 0)
                                        return false;
                                    else
                                    {
                                        // Only the first selected value is matched to its option
                                        // by InternalId. If no option matches, Find returns null
                                        // and reading CommentsRequired throws.
                                        if (element.Options.ToList().Find(x => x.InternalId == element.Value[0].Id).CommentsRequired)
                                        {
                                            if (element.Comments == null || element.Comments == "")
                                            {
                                                return false;
                                            }
                                        }
                                        // When the chosen option requires attachments, the list
                                        // must exist and hold at least one item.
                                        if (element.Options.ToList().Find(x => x.InternalId == element.Value[0].Id).AttachmentsRequired)
                                        {
                                            if (element.Attachments == null)
                                            {
                                                return false;
                                            }

                                            else if (element.Attachments.Count == 0)
                                            {
                                                return false;
                                            }

                                        }
                                    }
                                    break;
                                }
                            case "Multiple Choice":
                                {
                                    if (element.Value == null)
                                        return false;
                                    else if (element.Value.Count == 0)
                                        return false;
                                    else
                                    {
                                        // The element has a single Comments string, so one comment
                                        // satisfies every selected option that requires comments.
                                        // The attachment rule below works the same way.
                                        if (element.Value.Any(v => element.Options.ToList().Find(x => x.InternalId == v.Id).CommentsRequired))
                                        {
                                            if (element.Comments == null || element.Comments == "")
                                            {
                                                return false;
                                            }
                                        }
                                        if (element.Value.Any(v => element.Options.ToList().Find(x => x.InternalId == v.Id).AttachmentsRequired))
                                        {
                                            if (element.Attachments == null)
                                            {
                                                return false;
                                            }
                                            else if (element.Attachments.Count == 0)
                                            {
                                                return false;
                                            }
                                        }
                                    }
                                    break;
                                }
                        }
                    }
                }
            }
            return answered;
        }

        /// <summary>
        /// Reloads the audit for ID through GetObjectFromRealm, which also replaces Response, and
        /// dereferences the result without a check. All sections must be marked completed; an empty
        /// section list returns true.
        /// </summary>
        internal bool AllSectionValid()
        {
            var realmData = GetObjectFromRealm(ID);

            var section = realmData.AuditModel.Sections.ToList();

            foreach (var sec in section)
            {
                if (sec.sectionCompleted == false)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Only sections whose SectionID is "Payment" are inspected, so an audit with no Payment
        /// section counts as paid. A Payment section passes only with a non-null Payment whose
        /// Status is exactly "PaymentPaid".
        /// </summary>
        internal bool isPaymentDone()
        {
            var realmData = GetObjectFromRealm(ID);

            var sections = realmData.AuditModel.Sections.ToList();

            foreach(var sec in sections)
            {
                if (sec.SectionID == "Payment" && (sec.Payment == null || sec.Payment.Status != "PaymentPaid"))
                {
                    return false;
                }
            }

            return true;

        }

        /// <summary>
        /// Reports through the callback whether a sub-section of a Questions section has a pending
        /// attachment. It passes that sub-section's index within its section's Sections list, the
        /// sub-section itself and its first attachment. When nothing is pending, the callback gets
        /// false, -1, null and null. Reloading through GetObjectFromRealm replaces Response.
        /// </summary>
        internal void IsAttachmentPending(Action<bool, int, AuditDatafield, AuditDetailAttachments> action)
        {
            var realmData = GetObjectFromRealm(ID);

            var section = realmData.AuditModel.Sections.ToList();

            AuditDatafield dataField = null;
            bool value = false;
            int sectionposition = -1;
            AuditDetailAttachments attachment = null;

            foreach (var sec in section)
            {
                if (sec.SectionID == "Questions")
                {
                    foreach (var datafield in sec.Sections.Select((value, i) => new { i, value }))
                    {
                        foreach (var element in sec.Sections.Select((value, i) => new { i, value }))
                        {
                            // The break leaves only the innermost loop, so the values passed to
                            // the callback come from the last pending entry reached during the
                            // scan.
                            if (element.value.IsPendingAttachment)
                            {
                                value = true;
                                sectionposition = element.i;
                                dataField = element.value;
                                // Attachments[0] throws if a sub-section is flagged pending but
                                // holds no attachments.
                                attachment = element.value.Attachments[0];
                                break;
                            }
                        }
                    }
                }
            }
            action(value, sectionposition, dataField, attachment);
        }


        /// <summary>
        /// Sends one attachment as a multipart POST to the attachment endpoint for the current
        /// user. The MIME type is derived from the file name, and the entity type is fixed as
        /// "Question". The synchronous client.Post call runs on a pool thread. Any exception,
        /// including a response body that cannot be deserialized, returns null.
        /// </summary>
        public async Task<CategoryAttachmentResponse> UploadAttachment(AttachmentUpload uploadParams, AuditDetailAttachments attachment)
        {
            string url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.AddAttachment, SharedAppManager.Instance.UserName);
            try
            {
                var client = new RestClient(url);
                client.Timeout = -1;
                var request = new RestRequest(Method.POST);
                request.AddHeader("Authorization", SharedAppManager.Instance.AccessToken);
                request.AddHeader("CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId);
                request.AddHeader("Username", SharedAppManager.Instance.UserName);
                request.AddFile("File", attachment.FileData, attachment.FileName, MediaUploadManager.GettMimeTypeFromExtension(attachment.FileName));
                request.AddParameter("Audit_Id", uploadParams.Audit_Id);
                request.AddParameter("EntityType", "Question");
                request.AddParameter("Entity_Id", uploadParams.Entity_Id.ToString());
                var response = await Task.Run(() => client.Post(request));
                
                var model = JsonConvert.DeserializeObject<CategoryAttachmentResponse>(response.Content);

                return model;
            }
            catch (Exception)
            {
                return null;
            }
        }


        //SaveAudit PostMethod
        public async void SaveAudit(string auditId, Action<UnifiedAuditSaveResponse> action)
        {

            try
            {
                UnifiedAuditSaveResponse response = null;
                string url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.SaveAudit, auditId, SharedAppManager.Instance.UserName);

                var addHeaders = new Dictionary<string, string>()
            {
                { "Authorization", SharedAppManager.Instance.AccessToken },
                { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId }
            };

                var data = GetObjectFromRealm(auditId);

                // Clearing first matters because the serialized JSON is built from the same stored
                // object.
                RemoveUnusedAttachments(data.AuditModel);

                string model = JsonConvert.SerializeObject(data.AuditModel);
                await Task.Factory.StartNew(() =>
                {
                    response = RequestHelper.GetResponse<UnifiedAuditSaveResponse>(new RequestParams()
                    {
                        Url = url,
                        AdditionalHeaders = addHeaders,
                        Method = eHttpMethod.POST,
                        PostData = model,
                        ContentType = eContentType.JSON
                    });

                });

                action(response);
            }
            catch (Exception)
            {
                action(null);
            }
        }

        /// <summary>
        /// Follows the same steps as SaveAudit but posts to the submit endpoint and always uses the
        /// ID field.
        /// </summary>
        public async void SubmitAudit(Action<UnifiedAuditSaveResponse> action)
        {
            try
            {
                UnifiedAuditSaveResponse response = null;
                string url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.SubmitAudit, ID, SharedAppManager.Instance.UserName);
                var addHeaders = new Dictionary<string, string>()
            {
                { "Authorization", SharedAppManager.Instance.AccessToken },
                { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId }
            };
                var data = GetObjectFromRealm(ID);

                RemoveUnusedAttachments(data.AuditModel);
                string model = JsonConvert.SerializeObject(data.AuditModel);
                await Task.Factory.StartNew(() =>
                {
                    response = RequestHelper.GetResponse<UnifiedAuditSaveResponse>(new RequestParams()
                    {
                        Url = url,
                        AdditionalHeaders = addHeaders,
                        Method = eHttpMethod.POST,
                        PostData = model,
                        ContentType = eContentType.JSON
                    });
                });
                action(response);
            }
            catch (Exception)
            {
                action(null);
            }
        }

        /// <summary>
        /// Applies only to BusinessProfile sections. For each field, it looks up the option whose
        /// Id equals the chosen ValueInt. When that option does not require action, both
        /// SelectedCertifications and SelectedExternalCompanies are cleared through
        /// RealmManager.Update. For example, with ValueInt 2 and option 2 marked ActionRequired
        /// false, both lists are emptied. A field whose lookup throws, such as on a null Value or
        /// no matching option, is left unchanged and the loop moves to the next field.
        /// </summary>
        static void RemoveUnusedAttachments(UnifiedAuditModel responseData)
        {
            foreach (var section in responseData.Sections)
            {
                switch (section.SectionID)
                {
                    case "BusinessProfile":
                        foreach (var dataField in section.DataFields)
                        {
                            try
                            {
                                if (!dataField.Options.ToList().Find(x => x.Id == dataField.Value.ValueInt).ActionRequired)
                                {
                                    RealmManager.Update(() =>
                                    {
                                        dataField.SelectedCertifications.Clear();
                                    });
                                    RealmManager.Update(() =>
                                    {
                                        dataField.SelectedExternalCompanies.Clear();
                                    });
                                }
                            }
                            catch (Exception)
                            {
                          
                            }
                        }
                        break;

                }
            }
        }

        /// <summary>
        /// Issues the GET for the audit identified by ID, using the shared access token and licence
        /// headers. Any exception returns null, which GetAuditCreate treats as no data.
        /// </summary>
        UnifiedAuditCreateResponse CallAuditCreateAPI()
        {
            try
            {
                var addHeaders = new Dictionary<string, string>()
            {
                { "Authorization", SharedAppManager.Instance.AccessToken },
                { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId }
            };

                var response = RequestHelper.GetResponse<UnifiedAuditCreateResponse>(new RequestParams()
                {
                    Url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.AuditCreateUrl, ID, SharedAppManager.Instance.UserName),
                    AdditionalHeaders = addHeaders,
                    Method = eHttpMethod.GET,
                    ContentType = eContentType.JSON
                });

                if (response != null && response.AuditModel != null)
                {
                    // Tag is computed with GetUnifiedDatabaseTag from the audit Id, the same way
                    // the realm getters compute their lookup key.
                    response.Tag = SharedAppManager.Instance.GetUnifiedDatabaseTag(response.AuditModel.Id);

                    response.Username = SharedAppManager.Instance.UserName;

                    // The timestamp uses local time in a 12-hour month/day/year format with an
                    // AM/PM marker.
                    response.AuditModel.LastUpdatedDateTime = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt");
                }
               
                return response;
            }
            catch (Exception)
            {
                return null;
            }
         }

        #region Payment Related

        /// <summary>
        /// Posts the audit ID with the payment nonce and payer identifiers to the payment endpoint
        /// for the current user. The callback receives the parsed response, or null if anything
        /// throws.
        /// </summary>
        public async void CallPayment(string nonceId, string payerId, Action<UnifiedAuditSaveResponse> complition)
        {
            try
            {
                UnifiedAuditSaveResponse response = null;
                string url = SharedAppManager.Instance.GetMSABaseURL() + string.Format(AppAPI.Payment, SharedAppManager.Instance.UserName);

                var model = new Dictionary<string, string>()
            {
                { "AuditId",  ID},
                { "NonceId", nonceId },
                { "PayerId", payerId }

            };

                var addHeaders = new Dictionary<string, string>()
            {
                { "Authorization", SharedAppManager.Instance.AccessToken },
                { "CustomerLicenseId", SharedAppManager.Instance.CustomerLicenseId }
            };

                await Task.Factory.StartNew(() =>
                {
                    response = RequestHelper.GetResponse<UnifiedAuditSaveResponse>(new RequestParams()
                    {
                        Url = url,
                        AdditionalHeaders = addHeaders,
                        Method = eHttpMethod.POST,
                        PostData = model,
                        ContentType = eContentType.JSON
                    });
                });

                complition(response);
            }
            catch (Exception)
            {
                complition(null);
            }

        }

        #endregion



        #region Realm Related
        /// <summary>
        /// GetObjectFromRealm and GetObject perform the same lookup, and both overwrite Response
        /// with the result.
        /// </summary>
        public UnifiedAuditCreateResponse GetObjectFromRealm(string id)
        {
            Response = RealmManager.GetObject<UnifiedAuditCreateResponse>(SharedAppManager.Instance.GetUnifiedDatabaseTag(id));
            return Response;
        }

        public UnifiedAuditCreateResponse GetObject(string id)
        {
            Response = RealmManager.GetObject<UnifiedAuditCreateResponse>(SharedAppManager.Instance.GetUnifiedDatabaseTag(id));
            return Response;
        }

        /// <summary>
        /// Deletes the stored copy only; Response still holds whatever was loaded before.
        /// </summary>
        public void DeleteObject(string id)
        {
            RealmManager.DeleteObject<UnifiedAuditCreateResponse>(SharedAppManager.Instance.GetUnifiedDatabaseTag(id));
        }

        /// <summary>
        /// Reloads the audit into Response, then copies MobileUpdatedDateTime into
        /// LastUpdatedDateTime inside RealmManager.Update.
        /// </summary>
        public void LastUpdatedDate(string id)
        {
            Response = RealmManager.GetObject<UnifiedAuditCreateResponse>(SharedAppManager.Instance.GetUnifiedDatabaseTag(id));


            RealmManager.Update(() =>
           {
               Response.AuditModel.LastUpdatedDateTime = Response.AuditModel.MobileUpdatedDateTime;

           });
        }

        /// <summary>
        /// Creates DetailLastUpdated when it is missing. Afterwards its AuditLastUpdated,
        /// LastUpdatedDateTime and MobileUpdatedDateTime all hold the same AuditLastUpdated string.
        /// </summary>
        public void LastUpdatedDate(string id, string AuditLastUpdated)
        {

            Response = RealmManager.GetObject<UnifiedAuditCreateResponse>(SharedAppManager.Instance.GetUnifiedDatabaseTag(id));


            RealmManager.Update(() =>
           {
               if (Response.AuditModel.DetailLastUpdated != null)
                   Response.AuditModel.DetailLastUpdated.AuditLastUpdated = AuditLastUpdated;
               else
               {
                   var record = new RecordLastUpdatedModel();
                   record.AuditLastUpdated = AuditLastUpdated;
                   Response.AuditModel.DetailLastUpdated = record;
               }

               Response.AuditModel.LastUpdatedDateTime = AuditLastUpdated;
               Response.AuditModel.MobileUpdatedDateTime = AuditLastUpdated;
           });
        }
        #endregion
        #region Attachments Upload
        /// <summary>
        /// Works on the Response already in memory without reloading, so an audit must be loaded
        /// first. It starts one task per Questions or Summary section; BusinessProfile gets an
        /// empty task, and other SectionIDs are skipped. completion runs only after every task has
        /// finished, and a faulted task makes WhenAll throw before completion is reached.
        /// </summary>
        public async Task UploadPeningAttchmentAsync(Action completion)
        {
         
            var allTasks = new List<Task>();

            foreach (var section in Response.AuditModel.Sections)
            {
                switch (section.SectionID)
                {
                    case "BusinessProfile":
                        allTasks.Add(Task.Run(() => {  }));
                        break;
                    case "Questions":
                        allTasks.Add(Task.Run(async () => { await ProcessQuestions(section); }));
                        break;
                    case "Summary":
                        allTasks.Add(Task.Run(async () => {  await ProcessSummary(section); }));
                        break;
                }
            }

            await Task.WhenAll(allTasks);
            completion();
        }

        /// <summary>
        /// Uploads the first attachment of each element flagged IsPendingAttachment, tagging it
        /// with the element's ElementId and entity type "Question". An element whose upload fails
        /// keeps its flag, so a later run retries it.
        /// </summary>
        async Task ProcessQuestions(UnifiedAuditSections section)
        {
            foreach (var datafield in section.Sections)
            {
                foreach (var element in datafield.Elements)
                {
                    var attachmentUpload = new AttachmentUpload(ID, element.ElementId, "Question");
                    if (element.IsPendingAttachment)
                    {
                        var obj = await Task.Factory.StartNew(() => MediaUploadManager.CallAttachmentDataAPIAsync(attachmentUpload, element.Attachments[0]));
                        // Errors?.Count <= 0 is false when Errors is null, so a result without an
                        // error list counts as a failure. Success needs an empty error list and
                        // returned AttachmentDetails.
                        if (obj != null && obj.Errors?.Count <= 0 && obj.AttachmentDetails != null)
                        {
                            // The server's attachment details are appended to the element's list
                            // before the pending flag is cleared, in two separate Update calls.
                            RealmManager.Update(() => element.Attachments.Add(obj.AttachmentDetails));
                            RealmManager.Update(() => element.IsPendingAttachment = false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks the section's DataFields rather than its Sections list, and uploads each
        /// attachment marked IsOffline with entity type "Summary" and the field's Id. On success
        /// the local attachment is marked online and the server's details are appended to the same
        /// field's list.
        /// </summary>
        async Task  ProcessSummary(UnifiedAuditSections section)
        {
            foreach (var datafield in section.DataFields)
            {
                var attachmentUpload = new AttachmentUpload(ID, datafield.Id, "Summary");
                foreach (var attachment in datafield.Attachments)
                {
                    if (attachment.IsOffline)
                    {
                        var obj = await Task.Factory.StartNew(() => MediaUploadManager.CallAttachmentDataAPIAsync(attachmentUpload, attachment));
                        if (obj != null && obj.Errors?.Count <= 0 && obj.AttachmentDetails != null)
                        {
                            RealmManager.Update(() => attachment.IsOffline = false);
                            RealmManager.Update(() => datafield.Attachments.Add(obj.AttachmentDetails));
                        }
                    }
                }
            }
        }

        #endregion   
    }
}
