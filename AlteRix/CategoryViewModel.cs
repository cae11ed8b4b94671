/*
 * Presents one category of an audit's sections as a filtered, searchable list of questions, and
 * writes answers, comments and attachments back onto the shared Element objects inside
 * RealmManager.Update blocks, usually stamping the local mobile time after a change.
 * CustomSections, CategoryIndex, filterState and SearchText together decide the list, and
 * GenerateOriginalElements must be rerun after any of them changes before GetCategoryElements or
 * GetTableViewCellModel reflect it. Selection changes feed two helpers: UpdateOptions recomputes
 * IsAnswered from the selected option's comment and attachment requirements, and
 * CheckBoxValuesValidation shows or hides dependent questions, which may sit in other sections.
 * UploadAttachment sends a file as a multipart POST and returns the parsed server reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlteRix;
using Newtonsoft.Json;
using RestSharp;

namespace AlteRix
{
    public class CategoryViewModel
    {
        private UpdateMobileDateTime updateMobileDateTime;
        private UnifiedAuditSections sections;
        public int CategoryIndex;
        private int QuestionIndex;
        public UnifiedAuditSections CustomSections;
        public string AuditId, CategoryTitle, SearchText;
        /// <summary>
        /// Cached result of the status filter plus the search text; GetCategoryElements and
        /// GetTableViewCellModel read this list rather than the section itself.
        /// </summary>
        private IList<Element> OriginalElements;
        /// <summary>
        /// Only stored by UpdateSelectedFilterList; nothing in this class reads it back to order
        /// the list.
        /// </summary>
        public List<FilterOption> SelectedSortKeywords { get; set; } = new List<FilterOption>();
        /// <summary>
        /// Compared against FilterStates values cast to int in FilterOnStatus; 0 is the starting
        /// state, and any value not matched there shows all questions.
        /// </summary>
        public int filterState = 0;
        private UniFiedAuditCreateViewModel ViewModel;

        public CategoryViewModel(UniFiedAuditCreateViewModel ViewModel, UpdateMobileDateTime updateMobileDateTime, UnifiedAuditSections sections, int categoryIndex)
        {
            this.updateMobileDateTime = updateMobileDateTime;
            this.sections = sections;
            // Both fields hold the same sections object, so writes through CustomSections also
            // appear through sections.
            this.CustomSections = sections; 
            this.ViewModel = ViewModel;
            CategoryIndex = categoryIndex;
            GenerateOriginalElements();
            // Runs after GenerateOriginalElements, so this title replaces the one FilterOnStatus
            // set during construction.
            CategoryTitle = DisplayStrings.UnifiedAuditFilterCategory.AllQuestions.Localised();
        }

        /// <summary>
        /// Recomputes the visible list in two stages: the status filter first, then a
        /// case-sensitive, ordinal substring match on DisplayTitle. For example, with SearchText
        /// "Fire" a question titled "Fire exits" stays but "fire exits" is dropped. A null or empty
        /// SearchText keeps every element the status filter returned.
        /// </summary>
        public void GenerateOriginalElements()
        {
            var elements = FilterOnStatus();
            if (!String.IsNullOrEmpty(SearchText))
            {
                elements = elements.Where(x => x.DisplayTitle.Contains(SearchText)).ToList();
            }
            OriginalElements = elements;
        }

        public void CallViewLoadMethods() { }

        /// <summary>
        /// Replaces the element's attachments with the single given one, then re-evaluates the
        /// answer through UpdateOptions when the value check passes; otherwise it calls action
        /// directly. Any exception is swallowed, and in that case action and the time stamp may not
        /// run.
        /// </summary>
        public void UpdateAttachmentValue(int categoryPos, int index, AuditDetailAttachments attachment, Action action)
        {
            try
            {
                AuditDatafield categories = CustomSections?.Sections[categoryPos];
                Element dataField = categories.Elements[index];

                if (dataField.Attachments == null && dataField.Attachments.Count == 0)
                {
                    // The attachment is added inside a RealmManager.Update block so the change to
                    // the stored object happens as a write.
                    RealmManager.Update(() => { dataField.Attachments.Add(attachment); });

                    if (categories.Value != null && dataField.Value.Count > 0)
                        UpdateOptions(dataField, action);
                    else
                        action();
                }
                else
                {
                    RealmManager.Update(() =>
                    {
                        // Clearing first keeps at most one attachment on the element after this
                        // call.
                        dataField.Attachments.Clear();
                        dataField.Attachments.Add(attachment);
                    });
                    // UpdateOptions calls action itself for the question types it handles, so
                    // action is not invoked a second time here.
                    if (categories.Value != null && dataField.Value.Count > 0)
                        UpdateOptions(dataField, action);
                    else
                        action();
                }
                updateMobileDateTime.UpdateLocalMobileDateTime();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same replacement as UpdateAttachmentValue, but it flags the element with
        /// IsPendingAttachment and does not re-evaluate IsAnswered or take a callback. Exceptions
        /// are not caught here.
        /// </summary>
        public void UpdateAttachmentOfflineValue(int categoryPos, int index, AuditDetailAttachments attachment)
        {
            AuditDatafield categories = CustomSections?.Sections[categoryPos];
            Element dataField = categories.Elements[index];
            if (dataField.Attachments == null && dataField.Attachments.Count == 0)
            {
                RealmManager.Update(() =>
                {
                    dataField.IsPendingAttachment = true;
                    dataField.Attachments.Add(attachment);
                });
            }
            else
            {
                RealmManager.Update(() =>
               {
                   dataField.Attachments.Clear();
                   dataField.IsPendingAttachment = true;
                   dataField.Attachments.Add(attachment);
               });
            }
            updateMobileDateTime.UpdateLocalMobileDateTime();
        }

        /// <summary>
        /// Builds the endpoint from the shared base URL and the user name, sends the file with auth
        /// and licence headers, and adds the audit, entity type and entity id as form parameters.
        /// The blocking client.Post runs on the thread pool via Task.Run so the caller can await
        /// it.
        /// </summary>
        public async System.Threading.Tasks.Task<CategoryAttachmentResponse> UploadAttachment(AttachmentUpload uploadParams, AuditDetailAttachments attachment)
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
                // The MIME type is derived from the file name's extension, so a name without a
                // recognised extension depends on what GettMimeTypeFromExtension returns for it.
                request.AddFile("File", attachment.FileData, attachment.FileName, MediaUploadManager.GettMimeTypeFromExtension(attachment.FileName));
                request.AddParameter("Audit_Id", uploadParams.Audit_Id);
                request.AddParameter("EntityType", uploadParams.EntityType);
                // Entity_Id is concatenated onto an empty string so the parameter is sent as its
                // string form.
                request.AddParameter("Entity_Id", "" + uploadParams.Entity_Id);
                IRestResponse response = await System.Threading.Tasks.Task.Run(() => client.Post(request));
                CategoryAttachmentResponse model = JsonConvert.DeserializeObject<CategoryAttachmentResponse>(response.Content);
                return model;
            }
            catch (Exception)
            {
                // Any failure, whether network, header or deserialisation, is reported to the
                // caller only as a null result.
                return null;
            }
        }

        public string GetCategoryTitle()
        {
            // Reads from the full section by CategoryIndex, independent of the current filter or
            // search.
            return CustomSections.Sections[CategoryIndex].DisplayTitle;
        }

        public int GetQuestionIndex()
        {
            return QuestionIndex;
        }

        public int GetCategoryIndex()
        {
            return CategoryIndex;
        }

        /// <summary>
        /// Stores the search text, rebuilds the list and then calls completion synchronously, so
        /// the caller can reload the view in completion.
        /// </summary>
        public void SearchedList(string searchText, Action completion)
        {
            SearchText = searchText;
            GenerateOriginalElements();
            completion();
        }

        public IList<Element> GetCategoryElements()
        {
            return OriginalElements;
        }

        /// <summary>
        /// index is a position in the filtered list, and that same filtered position is what the
        /// cell model receives along with CategoryIndex.
        /// </summary>
        public CategoryListTableViewCellModel GetTableViewCellModel(int index)
        {
            Element dataField = OriginalElements[index];
            if (dataField != null)
            {
                return new CategoryListTableViewCellModel(this.CategoryIndex, index, dataField);
            }
            return null;
        }

        /// <summary>
        /// Writes the first comment directly and appends later different ones with a single space,
        /// so "Door" followed by "ajar" gives "Door ajar". Because the first branch sets Comments
        /// to selectedValue, the second check is false on that same call and nothing is appended
        /// twice.
        /// </summary>
        public void UpdateCommentValue(int categoryPos, int index, string selectedValue, Action completion)
        {
            AuditDatafield categories = CustomSections.Sections?[categoryPos];
            Element dataField = categories.Elements[index];

            if (dataField.Comments == null)
            {
                RealmManager.Update(() =>
                {
                    dataField.Comments = selectedValue;
                });
                updateMobileDateTime.UpdateLocalMobileDateTime();
            }

            if (!selectedValue.Equals(dataField.Comments))
            {
                RealmManager.Update(() =>
                {
                    dataField.Comments = dataField.Comments + " " + selectedValue;
                });
                updateMobileDateTime.UpdateLocalMobileDateTime();
            }

            // Marks the question answered for a Free Text question that has a value or for any
            // non-empty comment; this method never resets IsAnswered to false.
            if ((dataField.QuestionType == @"Free Text" && dataField.Value?.Count > 0) || dataField.Comments?.Length > 0)
            {
                RealmManager.Update(() => dataField.IsAnswered = true);
            }

            completion();
        }

        public void UpdateLocalMobileDateTime()
        {
            updateMobileDateTime.UpdateLocalMobileDateTime();
        }

        /// <summary>
        /// Mirrors UpdateCommentValue for InternalComments, except that an empty string also counts
        /// as unset, so "" is replaced rather than appended to. It does not touch IsAnswered.
        /// </summary>
        public void UpdateInternalCommentValue(int categoryPos, int index, string selectedValue, Action completion)
        {
            AuditDatafield categories = CustomSections.Sections?[categoryPos];
            Element dataField = categories.Elements[index];
            if (dataField.InternalComments == null || dataField.InternalComments == @"")
            {
                RealmManager.Update(() =>
                {
                    dataField.InternalComments = selectedValue;
                });
                updateMobileDateTime.UpdateLocalMobileDateTime();
            }
            if (!selectedValue.Equals(dataField.InternalComments))
            {
                RealmManager.Update(() =>
                {
                    dataField.InternalComments = dataField.InternalComments + " " + selectedValue;
                });

                updateMobileDateTime.UpdateLocalMobileDateTime();
            }
            completion();
        }

        /// <summary>
        /// Returns true only when every element in the section is answered; the loop stops at the
        /// first unanswered one. A section with no elements returns false, because the flag starts
        /// false and is never set.
        /// </summary>
        public bool IsAllAnswered(int categoryPos)
        {
            bool isAllAnswered = false;
            AuditDatafield categories = CustomSections.Sections?[categoryPos];
            foreach (Element dataField in categories.Elements)
            {
                if (dataField.IsAnswered)
                    isAllAnswered = true;
                else
                {
                    isAllAnswered = false;
                    break;
                }
            }
            return isAllAnswered;
        }

        /// <summary>
        /// Radio behaviour by position: the option at pos is checked and every other option
        /// unchecked, each in its own write. IsAnswered is set to true in both branches, so any
        /// call marks the question answered regardless of comment or attachment requirements.
        /// </summary>
        public void UpdateRadioButton(int categoryPos, int index, int pos, Action completion)
        {
            AuditDatafield categories = CustomSections?.Sections[categoryPos];
            Element dataField = categories.Elements[index];
            foreach (var item in dataField.Options.Select((value, i) => new { i, value }))

            {
                RealmManager.Update(() =>
                {
                    if (item.i == pos)
                    {
                        dataField.IsAnswered = true;
                        item.value.IsChecked = true;
                    }
                    else
                    {
                        dataField.IsAnswered = true;
                        item.value.IsChecked = false;
                    }
                });
            }
            updateMobileDateTime.UpdateLocalMobileDateTime();
            completion?.Invoke();
        }

        /// <summary>
        /// Toggles only the option at pos, then keeps "N/A" exclusive. Example with options [Yes,
        /// No, N/A]: checking N/A (pos 2) unchecks Yes and No, while checking Yes unchecks N/A and
        /// leaves No as it was.
        /// </summary>
        public void UpdateCheckBoxButton(int categoryPos, int index, int pos, Action completion)
        {
            AuditDatafield categories = CustomSections?.Sections[categoryPos];
            Element dataField = categories.Elements[index];

            foreach (var item in dataField.Options.Select((value, i) => new { i, value }))
            {
                if (item.i == pos)
                {
                    RealmManager.Update(() =>
                    {
                        dataField.IsAnswered = true;
                        item.value.IsChecked = !item.value.IsChecked;
                    });
                }
            }

            // Exclusivity is decided by the toggled option's DisplayText, so it applies whether
            // that option was just checked or unchecked.
            if (dataField.Options[pos].DisplayText == "N/A")
            {
                foreach (var item in dataField.Options.Select((value, i) => new { i, value }))
                {
                    if (item.i != pos)
                        RealmManager.Update(() => item.value.IsChecked = false);
                }
            }
            else
            {
                foreach (var item in dataField.Options.Select((value, i) => new { i, value }))
                {
                    if (item.value.DisplayText == "N/A")
                        RealmManager.Update(() => item.value.IsChecked = false);
                }
            }

            updateMobileDateTime.UpdateLocalMobileDateTime();
            completion?.Invoke();
        }

        /// <summary>
        /// Keeps exactly one entry in Value for a single answer: it adds one when the list is
        /// empty, then overwrites its Id with the chosen option's InternalId. The DisplayName set
        /// on creation is not refreshed on later calls.
        /// </summary>
        public void UpdateRadioButtonValue(int categoryPos, int index, AuditOptions option, Action completion)
        {
            AuditDatafield categories = CustomSections.Sections[categoryPos];
            Element dataField = categories.Elements[index];
            if (dataField?.Value?.Count == 0)
            {
                var auditValues = new DataFieldListItem() { Id = option.InternalId, DisplayName = option.DisplayText };
                RealmManager.Update(() =>
               {
                   dataField?.Value?.Add(auditValues);
               });
            }
            if (dataField?.Value?.Count > 0)
            {
                RealmManager.Update(() => dataField.Value[0].Id = option.InternalId);
            }
            if (dataField.QuestionType == @"Single Response")
            {
                // OrderByDescending puts default options first and Reverse moves them last, so
                // non-default options hide their children before default options show theirs. A
                // child question linked from both ends up visible.
                foreach (AuditOptions options in dataField.Options.OrderByDescending(c => c.IsDefault).ToArray().Reverse())
                {
                    CheckBoxValuesValidation(options, options.IsDefault);
                }
            }
            updateMobileDateTime.UpdateLocalMobileDateTime();
            completion();
        }

        /// <summary>
        /// Rebuilds Value from scratch so it lists every checked option in option order, then
        /// updates dependent questions for Multiple Choice only.
        /// </summary>
        public void UpdateCheckBoxValue(int categoryPos, int index, AuditOptions option, Action completion)
        {
            AuditDatafield categories = CustomSections.Sections[categoryPos];
            Element dataField = categories.Elements[index];
            RealmManager.Update(() => dataField.Value.Clear());
            foreach (AuditOptions options in dataField.Options)
            {
                if (options.IsChecked)
                {
                    var auditValues = new DataFieldListItem() { Id = options.InternalId, DisplayName = options.DisplayText };
                    RealmManager.Update(() =>
                   {
                       dataField?.Value?.Add(auditValues);
                   });
                }
            }
            if (dataField.QuestionType == @"Multiple Choice")
            {
                // Choosing N/A hides the child questions of every option on this question.
                if (option.DisplayText == "N/A")
                {
                    foreach (AuditOptions options in dataField.Options)
                    {
                        CheckBoxValuesValidation(options, false);
                    }
                }
                else
                {
                    if (option.IsChecked)
                    {
                        CheckBoxValuesValidation(option, true);
                    }
                    else
                    {
                        // Unchecking hides this option's children, then the loop re-shows children
                        // of every still-checked option, so a child shared with another checked
                        // option stays visible.
                        CheckBoxValuesValidation(option, false);
                        foreach (AuditOptions options in dataField.Options)
                        {
                            if (options.IsChecked)
                            {
                                CheckBoxValuesValidation(options, true);
                            }
                        }
                    }
                }
            }
            updateMobileDateTime.UpdateLocalMobileDateTime();
            completion();
        }

        /// <summary>
        /// Walks the dependency links recursively: ChildCategoryIndex and ChildQuestionIndex are
        /// parallel lists, so entry i addresses
        /// Sections[ChildCategoryIndex[i]].Elements[ChildQuestionIndex[i]]. It sets that question's
        /// ShowQuestion and then descends into its options. Recursion ends only if the links form
        /// no cycle.
        /// </summary>
        private void CheckBoxValuesValidation(AuditOptions option, bool shouldShowQuestion)
        {
            foreach (var (i, parentCategory) in option.ChildCategoryIndex.Select((parentCategory, i) => (i, parentCategory)))
            {
                RealmManager.Update(() => CustomSections.Sections[parentCategory].Elements[option.ChildQuestionIndex[i]].ShowQuestion = shouldShowQuestion);
                if (CustomSections.Sections[parentCategory].Elements[option.ChildQuestionIndex[i]].Options.Count > 0)
                {
                    foreach (AuditOptions options in CustomSections.Sections[parentCategory].Elements[option.ChildQuestionIndex[i]].Options)
                    {
                       // When showing, only default options and checked options that have children
                       // are followed, so unselected branches stay as they are. When hiding, every
                       // option is followed, so the whole subtree below is hidden.
                       if (options.IsDefault || !shouldShowQuestion || (options.ChildCategoryIndex.Count > 0 && options.IsChecked))
                        {
                            CheckBoxValuesValidation(options, shouldShowQuestion);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the attachment at index, then re-checks the answer state, since a required
        /// attachment may now be missing. completion is called on both paths, either directly or
        /// from UpdateOptions.
        /// </summary>
        public void DeleteAttachmentDetails(int index, Element dataField, Action completion)
        {
            RealmManager.Update(() => dataField.Attachments.RemoveAt(index));
            updateMobileDateTime.UpdateLocalMobileDateTime();
            if (dataField.Value != null && dataField.Value.Count > 0) UpdateOptions(dataField, completion); else completion();
        }

        /// <summary>
        /// Recomputes IsAnswered and option flags from the element's first stored value. Nothing,
        /// not even completion, runs when Value is null or empty or the question type is not one of
        /// the three handled, so callers check Value before calling.
        /// </summary>
        private void UpdateOptions(Element element, Action completion)
        {
            if (element.Value != null && element.Value.Count > 0)
            {
                // FindIndex gives the option whose InternalId equals Value[0].Id, or -1 when none
                // matches, in which case no option takes the selected branch below.
                int pos = element.Options.ToList().FindIndex(x => x.InternalId == element.Value[0].Id);
                if (element.QuestionType == @"Single Response")
                {
                    foreach (var item in element.Options.Select((value, i) => new { i, value }))
                    {
                        RealmManager.Update(() =>
                        {
                            if (item.i == pos)
                            {
                                // The required-evidence rules: with both comments and attachments
                                // required, a non-empty comment and at least one attachment are
                                // needed. If the option requires neither, IsAnswered is left
                                // unchanged.
                                if (item.value.CommentsRequired && item.value.AttachmentsRequired)
                                {
                                    if (element.Comments != null && element.Comments != @"" && element.Attachments != null && element.Attachments.Count > 0)
                                    {
                                        element.IsAnswered = true;
                                    }
                                    else
                                    {
                                        element.IsAnswered = false;
                                    }
                                }
                                else if (item.value.CommentsRequired)
                                {
                                    if (element.Comments != null && element.Comments != @"")
                                    {
                                        element.IsAnswered = true;
                                    }
                                    else
                                    {
                                        element.IsAnswered = false;
                                    }
                                }
                                else if (item.value.AttachmentsRequired)
                                {
                                    if (element.Attachments != null && element.Attachments.Count > 0)
                                    {
                                        element.IsAnswered = true;
                                    }
                                    else
                                    {
                                        element.IsAnswered = false;
                                    }
                                }
                                item.value.IsChecked = true;
                                // The matched option also becomes the default, which is the flag
                                // CheckBoxValuesValidation and UpdateRadioButtonValue use to
                                // decide which children stay visible.
                                item.value.IsDefault = true;
                            }
                            else
                            {
                                item.value.IsChecked = false;
                                item.value.IsDefault = false;
                            }
                        });
                    }
                    completion();
                }
                else if (element.QuestionType == @"Multiple Choice")
                {
                    // Only the option matching Value[0] is evaluated and checked here; other
                    // checked options keep their state.
                    foreach (var item in element.Options.Select((value, i) => new { i, value }))
                    {
                        if (item.i == pos)
                        {
                            RealmManager.Update(() =>
                            {
                                if (item.value.CommentsRequired && item.value.AttachmentsRequired)
                                {
                                    if (element.Comments != null && element.Comments != @"" && element.Attachments != null && element.Attachments.Count > 0)
                                    {
                                        element.IsAnswered = true;
                                    }
                                    else
                                    {
                                        element.IsAnswered = false;
                                    }
                                }
                                else if (item.value.CommentsRequired)
                                {
                                    if (element.Comments != null && element.Comments != @"")
                                    {
                                        element.IsAnswered = true;
                                    }
                                    else
                                    {
                                        element.IsAnswered = false;
                                    }
                                }
                                else if (item.value.AttachmentsRequired)
                                {
                                    if (element.Attachments != null && element.Attachments.Count > 0)
                                    {
                                        element.IsAnswered = true;
                                    }
                                    else
                                    {
                                        element.IsAnswered = false;
                                    }
                                }
                                item.value.IsChecked = true;
                            });
                        }
                    }

                    // An option whose InternalId is -1 is kept exclusive: if it is the matched
                    // one, all others are unchecked, and otherwise every -1 option is unchecked.
                    if (element.Options[pos].InternalId == -1)
                    {
                        foreach (var item in element.Options.Select((value, i) => new { i, value }))
                        {
                            if (item.i != pos)
                            {
                                RealmManager.Update(() => item.value.IsChecked = false);
                            }
                        }
                    }
                    else
                    {
                        foreach (var item in element.Options.Select((value, i) => new { i, value }))
                        {
                            if (item.value.InternalId == -1)
                            {
                                RealmManager.Update(() => item.value.IsChecked = false);
                            }
                        }
                    }
                    completion();
                }
                else if (element.QuestionType == @"Free Text")
                {
                    // For Free Text, a matching option makes the question answered with no comment
                    // or attachment check.
                    foreach (var item in element.Options.Select((value, i) => new { i, value }))
                    {
                        if (item.i == pos)
                        {
                            RealmManager.Update(() =>
                            {
                                element.IsAnswered = true;
                                item.value.IsChecked = true;
                            });
                        }
                    }
                    completion();
                }
            }
        }

        /// <summary>
        /// Only the Sort operation is stored; any other operation type is ignored.
        /// </summary>
        public void UpdateSelectedFilterList(FilterOperationType OperationType, List<FilterOption> selectedKeywords)
        {
            switch (OperationType)
            {
                case FilterOperationType.Sort:
                    SelectedSortKeywords = selectedKeywords;
                    break;
            }
        }

        /// <summary>
        /// The new status comes from the first entry only, so an empty list throws before
        /// completion runs. The list is rebuilt before completion, so the callback sees the
        /// filtered result.
        /// </summary>
        public void GetFilterContents(List<FilterOption> filterContentList, FilterOperationType filterOption, Action completion)
        {
            switch (filterOption)
            {
                case FilterOperationType.Sort:
                    filterState = filterContentList[0].StatusCode;
                    GenerateOriginalElements();
                    break;
            }
            completion();
        }

        /// <summary>
        /// Maps filterState to the status-filtered elements of the current section and sets
        /// CategoryTitle to match. All and unknown states return every element, including hidden
        /// ones, while Answered and UnAnswered keep only questions with ShowQuestion set.
        /// </summary>
        private IList<Element> FilterOnStatus()
        {
            try
            {
                IList<Element> elements = CustomSections?.Sections[CategoryIndex].Elements.ToList();
                IList<Element> filteredElements;
                switch (filterState)
                {
                    case (int)FilterStates.All:
                        CategoryTitle = DisplayStrings.UnifiedAuditFilterCategory.AllQuestions.Localised();
                        filteredElements = elements;
                        break;
                    case (int)FilterStates.UnAnswered:
                        // The UnAnswered case leaves CategoryTitle as it was set by the previous
                        // filter.
                        filteredElements = CustomSections?.Sections[CategoryIndex].Elements.ToList().FindAll(x => x.ShowQuestion && !x.IsAnswered);
                        break;
                    case (int)FilterStates.Answered:
                        CategoryTitle = DisplayStrings.UnifiedAuditFilterCategory.QuestionsAnswered.Localised();
                        filteredElements = CustomSections?.Sections[CategoryIndex].Elements.ToList().FindAll(x => x.ShowQuestion && x.IsAnswered);
                        break;
                    default:
                        CategoryTitle = DisplayStrings.UnifiedAuditFilterCategory.AllQuestions.Localised();
                        filteredElements = elements;
                        break;
                }
                return filteredElements;
            }
            catch (Exception)
            {
                // The bare throw rethrows with the original stack trace, so the outcome is the
                // same as having no catch.
                throw;
            }
        }
    }
}
