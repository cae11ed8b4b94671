/*
 * Builds and serves the rows for one section of an audit at a time, using a list of section items
 * and an index into it. Each question in the section becomes an AuditQuestionBaseCellViewModel
 * carrying its media and its counts of findings, actions and attachments; these combine stored
 * records with items saved for later upload. ChangeDisplayCellViewModel rebuilds that list
 * whenever the section, the search text or the answered filter changes. The result goes into
 * DisplayCellViewModels, which drives RowCount and GetCellViewModel. Edits to not-applicable
 * flags, media and timestamps are written through RealmManager.Update.
 */
using AlteRix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace AlteRix
{
    public class AuditQuestionsViewModel : IAuditQuestionBaseCellViewModel
    {
        /// <summary>
        /// Question rows after the search step but before the answered/unanswered filter;
        /// ChangeDisplayCellViewModel derives DisplayCellViewModels from it.
        /// </summary>
        private List<AuditQuestionBaseCellViewModel> CellViewModels;
        private List<DropDownViewModel> DropDownViewModels;
        private List<AuditSectionItem> SectionItems { get; }
        private readonly Conditional ConditionalObj;
        /// <summary>
        /// Compared by reference in RowToScrollTo, so it must be the same AuditElement instance the
        /// section holds.
        /// </summary>
        private AuditElement QuestionToScrollTo;

        public bool isNotApplicableTapped
        {
            // Section-level flag, kept separately from the per-question NotApplicable answers
            // checked by isNotApplicable.
            get { return SectionItems[CurrentSection].ViewModel.Section.NotApplicableEnabled; }
            set
            {
                RealmManager.Update(() => SectionItems[CurrentSection].ViewModel.Section.NotApplicableEnabled = value);;
            }
        }

        private string searchText;

        public AuditDetailModel DetailModel;

        public List<FilterOption> SelectedSortKeywords { get; set; } = new List<FilterOption>();
        public List<object> RemovedReferences;
        public string FilterText = DisplayStrings.Audit.AllQuestions.Localised();
        /// <summary>
        /// True when every question that allows N/A is answered N/A. With 3 such questions and 2
        /// answered N/A, the counts are 3 and 2, so this is false. A section with no N/A-enabled
        /// questions compares 0 with 0 and yields true.
        /// </summary>
        public bool isNotApplicable
        {
            get
            {
                var ret = false;
                List<AuditElement> SectionQuestions = SectionItems[CurrentSection].ViewModel.Section.Elements.Where(x => x.NotApplicableEnabled == true).ToList();
                List<AuditElement> SectionNotApplicableQuestions = SectionItems[CurrentSection].ViewModel.Section.Elements.Where(x => x.Answer != null && x.Answer.NotApplicable == true && x.NotApplicableEnabled == true).ToList();
                ret = SectionQuestions.Count == SectionNotApplicableQuestions.Count;

                return ret;
            }
        }

        /// <summary>
        /// Exposes the image-viewer navigation so the UI layer can set it; each cell's own
        /// navigation request is forwarded here.
        /// </summary>
        public bool IsReadOnly;
        public delegate void GoToImageViewerController(ImageViewerViewModel imageViewerViewModel, int index);
        public GoToImageViewerController NavigateToImageViewerController;

        public string Title
        {
            get => SectionItems[CurrentSection].ViewModel.Title;
        }

        public int SectionCount
        {
            get => SectionItems.Count;
        }

        public int RowCount
        {
            get => DisplayCellViewModels.Count;
        }

        public int CurrentSection { get; private set; }
        /// <summary>
        /// Rows the table shows. After the All filter it may be the same list instance as
        /// CellViewModels.
        /// </summary>
        public List<AuditQuestionBaseCellViewModel> DisplayCellViewModels = new List<AuditQuestionBaseCellViewModel>();

        public int RowToScrollTo
        {
            get
            {
                // FindIndex returns -1 when the question is absent or null, and the range check
                // then falls back to the first row.
                var index = DisplayCellViewModels.FindIndex(x => x.Question == QuestionToScrollTo);

                return (index >= 0 && index < RowCount) ? index : 0;
            }
        }

        public bool ShouldShowInfoButton
        {
            get => SectionItems[CurrentSection].ViewModel.ShouldShowInfoButton;
        }

        public AuditElement Section
        {
            get => SectionItems[CurrentSection].ViewModel.Section;
        }

        /// <summary>
        /// The display list is built at once, so row counts are ready after construction; section
        /// must be a valid index into sectionItems.
        /// </summary>
        public AuditQuestionsViewModel(List<AuditSectionItem> sectionItems, int section, AuditDetailModel model, Conditional conObj, AuditElement questionToScrollTo = null)
        {
            SectionItems = sectionItems;
            CurrentSection = section;
            DetailModel = model;
            ConditionalObj = conObj;
            QuestionToScrollTo = questionToScrollTo;

            AssignDisplayCellViewModels();
        }

        /// <summary>
        /// Returns 0 when no detail model is set.
        /// </summary>
        public long GetFileSizeLimitInBytes()
        {
            return DetailModel?.FileSizeLimitInBytes ?? 0;
        }

        /// <summary>
        /// Rebuilds the question rows from the current section's data source and replaces the
        /// display list's contents; only searchText, not FilterText, is applied here.
        /// </summary>
        public void AssignDisplayCellViewModels(string searchText = null)
        {
            this.searchText = searchText;

            var list = SectionItems[CurrentSection].SectionDatasource.OfType<AuditQuestionItem>().ToList();

            // Items whose type is not Question map to null here.
            var prepareList = list.Select((narg) =>
            {
                if (narg.Type == AuditItemType.Question)
                {
                    var question = narg.Question;

                    // Stored attachments for this question, followed by any media saved locally
                    // for this audit and question.
                    var media = DetailModel.MediaAttachment.Where(attachment => attachment.QuestionId == question.InternalId).ToList();

                    var savedObject = MediaUploadManager.GetSavedObjects(MediaParentType.Audit, DetailModel.InternalId.GetValueOrDefault(), question.InternalId.GetValueOrDefault(), 0);

                    if (savedObject != null)
                    {
                        media.AddRange(savedObject);
                    }

                    var ans = new AuditQuestionBaseCellViewModel(question, media)
                    {
                        FindingsCount = GetFindingsCount(question.InternalId.GetValueOrDefault()),
                        ActionCount = GetActionsCount(question.InternalId.GetValueOrDefault()),
                        MediaCount = GetMediaCount(question.InternalId.GetValueOrDefault()),
                        AttachmentCount = GetAttachmentsCount(question.InternalId.GetValueOrDefault()),
                        Delegate = this
                    };

                    // The audit's id, or "0" when it has none.
                    ans.RecordId = DetailModel.InternalId.GetValueOrDefault().ToString();

                    // The lambda reads NavigateToImageViewerController when the cell fires, so it
                    // uses whatever handler is assigned at that time.
                    ans.NavigateToImageViewerController +=
                        (imgVM, index) => NavigateToImageViewerController.Invoke(imgVM, index);

                    // Only questions with protocol defaults get these lists; for the others the
                    // cell keeps its own initial values.
                    if (DetailModel.Protocol.DefaultFindings.Any((item) => item.QuestionId == question.InternalId))
                    {
                        ans.DefaulFindings = DetailModel.Protocol.DefaultFindings.Where((nItem) => nItem.QuestionId == question.InternalId).ToList();
                    }

                    if (DetailModel.Protocol.DefaultActions.Any((item) => item.QuestionId == question.InternalId))
                    {
                        ans.DefaulActions = DetailModel.Protocol.DefaultActions.Where((nItem) => nItem.QuestionId == question.InternalId).ToList();
                    }

                    return ans;
                } else
                {
                    return null;
                }
            }).ToList();

            if (searchText != null)
            {
                // Case-insensitive substring match on the title: the search "fire" matches "Fire
                // exits".
                CellViewModels = prepareList.FindAll(Q => Q.QuestionTitle.ToLower().Contains(searchText.ToLower()));
            }
            else
            {
                CellViewModels = prepareList;
            }

            // CellViewModels already points to the new list by this point, so clearing the old
            // display list cannot empty the new rows.
            DisplayCellViewModels?.Clear();
            DisplayCellViewModels?.AddRange(CellViewModels);
        }

        /// <summary>
        /// Does nothing on the last section, and completion runs only after a move.
        /// </summary>
        public void NextSection(Action completion)
        {
            if (CurrentSection + 1 < SectionItems.Count)
            {
                CurrentSection += 1;
                ChangeDisplayCellViewModel();
                completion();
            }
        }

        /// <summary>
        /// Records the local time, converted to UTC, as the model's mobile-updated time. Any
        /// exception is swallowed, so callers never see a failure.
        /// </summary>
        public void UpdateMobileUpdatedDateTime()
        {
            try
            {
                RealmManager.Update(() => DetailModel.MobileUpdatedDateTime = DateTime.Now.ConvertLocalTimeToUTCD());
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Completion always runs, with true when the call started on section 0 (and nothing
        /// moved).
        /// </summary>
        public void PreviousSection(Action<bool> completion)
        {
            var isFirstSection = (CurrentSection == 0);

            if (CurrentSection - 1 >= 0)
            {
                CurrentSection -= 1;
                ChangeDisplayCellViewModel();
            }

            completion(isFirstSection);
        }

        public AuditQuestionBaseCellViewModel GetCellViewModel(int index)
        {
            var ans = DisplayCellViewModels[index];
            // Recomputed on every fetch so conditional-logic changes show the next time the row is
            // bound.
            ans.ShouldDisableQuestion = ConditionalObj.ShouldDisableQuestion(ans.Question);
            return ans;
        }

        public void FilterSearchResults(string text, Action completion)
        {
            // An empty string behaves like no search, because ChangeDisplayCellViewModel tests
            // IsNullOrEmpty.
            searchText = text;
            ChangeDisplayCellViewModel();
            completion();
        }

        public void ShowOriginalResultsOnCancelSearch(Action completion)
        {
            searchText = null;
            ChangeDisplayCellViewModel();
            completion();
        }

        /// <summary>
        /// True as soon as one question item in the section allows N/A; non-question items are
        /// skipped.
        /// </summary>
        public bool ShouldShowNotApplicableView()
        {
            foreach (var item in SectionItems[CurrentSection].SectionDatasource)
            {
                if (item.Type == AuditItemType.Question && (item as AuditQuestionItem).Question.NotApplicableEnabled)
                    return true;
            }
            return false;
        }

        public void NotApplicableTapped()
        {
            // Toggles off when set, and turns on only if the section is not already fully N/A.
            // Example: false with 2 of 3 questions N/A becomes true; false with all N/A stays
            // false.
            isNotApplicableTapped = !isNotApplicableTapped && !isNotApplicable;
            // Only the rows currently displayed are updated, so an active search or answer filter
            // limits which questions change.
            foreach (var item in DisplayCellViewModels)
            {
                item.SaveQuestionNotApplicable(isNotApplicableTapped);
                if (isNotApplicableTapped)
                {
                    item.clearSelection();
                }
            }

        }

        /// <summary>
        /// Looks only at displayed rows and returns null when the id is not among them.
        /// </summary>
        public List<String> OptionsForQuestionId(int questionId)
        {
            foreach (var item in DisplayCellViewModels)
            {
                if (item.QuestionId == questionId)
                {
                    return item.QuestionOptions.Select(arg => arg.Text).ToList();
                }
            }
            return null;
        }

        public DropDownViewModel GetDropDownViewModel(int questionId)
        {
            // Rebuilt from the displayed drop-down questions on every call, replacing the previous
            // list.
            DropDownViewModels = DisplayCellViewModels.Select((item) =>
            {
                if (item.Type == QuestionType.DropDown)
                {
                    return new DropDownViewModel(item.QuestionOptions, item.QuestionId);
                } else
                {
                    return null;
                }
            }).OfType<DropDownViewModel>().ToList();

            // First throws when no displayed drop-down question has this id.
            var dropDownViewModel = DropDownViewModels.Where((item) => { return item.QuestionId == questionId; }).ToList().First();

            return dropDownViewModel;
        }

        public void DropDownOptionSelected(DropDownViewModel dropVM, Action<AuditDefaultFinding, AuditDefaultFinding> completion)
        {
            // Select runs lazily. First stops at the first row whose id matches, so only that row
            // saves the option chosen by matching its text. The option id is -1 when no text
            // matches or the option has no InternalId.
            var findVM = DisplayCellViewModels.Select((item) =>
            {
                if (item.QuestionId == dropVM.QuestionId)
                {
                    var optionId = -1;
                    foreach (var option in item.QuestionOptions)
                    {
                        if (option.Text == dropVM.DropDownSelectedText)
                        {
                            optionId = option.InternalId ?? -1;
                            break;
                        }
                    }

                    item.SaveDropDownOption(optionId, dropVM.DropDownSelectedText);
                }

                return item;
            }).Where((qItem) => qItem.QuestionId == dropVM.QuestionId).First();

            // The default finding and action are looked up with the id held by dropVM, not with
            // the optionId worked out above.
            completion(findVM.GetDefaultFinding(dropVM.DropDownOptionInternalId), findVM.GetDefaultAction(dropVM.DropDownOptionInternalId));
        }

        public void RefreshDisplayCellViewModel()
        {
            ChangeDisplayCellViewModel();
        }

        public List<AuditDetailAttachments> GetMedia(int questionId)
        {
            // Null when the model or its media list is null, otherwise the matching stored media
            // only.
            var ans = DetailModel?.MediaAttachment?.Where((item) => item.QuestionId == questionId)?.ToList();

            return ans;
        }

        public List<object> GetAttachments(int questionId)
        {
            // Combines documents, then system references, then text references for the question
            // into one untyped list.
            var attachmentsList = new List<object>();

            attachmentsList.AddRange(DetailModel?.DocumentAttachment?.Where((item) => item.QuestionId == questionId)?.ToList());

            attachmentsList.AddRange(DetailModel?.SystemReferences?.Where((item) => item.QuestionId == questionId)?.ToList());

            attachmentsList.AddRange(DetailModel?.TextReferences?.Where((item) => item.QuestionId == questionId)?.ToList());

            return attachmentsList;
        }

        public void AddMedia(AuditDetailAttachments obj)
        {
            // When the device is offline, the mobile-updated time is stamped before the attachment
            // is added.
            if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                UpdateMobileUpdatedDateTime();

            RealmManager.Update(() =>
            {
                DetailModel?.MediaAttachment.Add(obj);
            });
        }

        /// <summary>
        /// Runs the record-last-update call on a pool thread and waits for it. The result is
        /// written to the record only when one comes back. Completion always gets true, whether or
        /// not a result arrived.
        /// </summary>
        public async void UpdateActionLastUpdateDate(string recordId, Action<bool> completion)
        {
            var allTasks = new List<Task>();

            RecordLastUpdatedModel ans = null;

            allTasks.Add(Task.Run(() =>
            {
                ans = CommonNetworkModel.CallRecordLastUpdateAPI(recordId, null);
            }));

            await Task.WhenAll(allTasks);

            if (ans != null)
            {
                AuditNetworkModel.AddRecordLastUpdateToRecord(recordId, ans);
            }

            completion(true);
        }

        public void RemoveMedia(AuditDetailAttachments obj)
        {
            RealmManager.Update(() =>
            {
                DetailModel?.MediaAttachment.Remove(obj);
            });
        }

        /// <summary>
        /// Removes the item from the locally saved upload data for this audit, then from the
        /// model's media list.
        /// </summary>
        public void RemoveOfflineMedia(AuditDetailAttachments obj)
        {
            MediaUploadManager.DeleteDataWithAuditTag(DetailModel.InternalId.GetValueOrDefault(), obj);

            RealmManager.Update(() =>
            {
                DetailModel?.MediaAttachment.Remove(obj);
            });
        }

        /// <summary>
        /// FilterText takes the first option's name, so an empty list makes First throw. Only Sort
        /// rebuilds the rows here; Filter just stores the text, which is applied at the next
        /// rebuild.
        /// </summary>
        public void GetFilterContents(List<FilterOption> filterContentList, FilterOperationType filterOption, Action completion)
        {
            FilterText = filterContentList.First().Name;

            switch (filterOption)
            {
                case FilterOperationType.Filter:
                    break;
                case FilterOperationType.Sort:
                    ChangeDisplayCellViewModel();
                    break;
            }

            completion();
        }

        /// <summary>
        /// Only sort selections are kept; Filter is ignored.
        /// </summary>
        public void UpdateSelectedFilterList(FilterOperationType OperationType, List<FilterOption> selectedKeywords)
        {
            switch (OperationType)
            {
                case FilterOperationType.Sort:
                    SelectedSortKeywords = selectedKeywords;
                    break;
                case FilterOperationType.Filter:
                    break;
            }
        }

        public void RefreshCellViewModel()
        {
            ChangeDisplayCellViewModel();
        }

        #region Private methods
        /// <summary>
        /// Rebuilds rows with the current search and then applies FilterText. Text that matches
        /// none of the three localized labels leaves the searched list unfiltered.
        /// </summary>
        private void ChangeDisplayCellViewModel()
        {
            if (!string.IsNullOrEmpty(searchText))
            {
                AssignDisplayCellViewModels(searchText);
            }
            else
            {
                AssignDisplayCellViewModels();
            }

            if (FilterText.Equals(DisplayStrings.Audit.AllQuestions.Localised()))
            {
                DisplayCellViewModels = CellViewModels;
            }
            else if (FilterText.Equals(DisplayStrings.Audit.AnsweredQuestions.Localised()))
            {
                DisplayCellViewModels = CellViewModels.Where(item => item.IsQuestionAnswered).ToList();
            }
            else if (FilterText.Equals(DisplayStrings.Audit.UnansweredQuestions.Localised()))
            {
                DisplayCellViewModels = CellViewModels.Where(item => !item.IsQuestionAnswered).ToList();
            }

        }

        /// <summary>
        /// Stored findings for the question plus findings saved locally for this audit;
        /// GetActionsCount and GetMediaCount follow the same pattern.
        /// </summary>
        private int GetFindingsCount(int questionID)
        {
            int finCount = DetailModel.Findings.Count((item) => item.QuestionId == questionID);

            int offCount = ActionFindingUploadManager.GetSavedObjectCount(ActionFindingType.Finding, DetailModel.InternalId.GetValueOrDefault(), questionID);

            return (finCount + offCount);
        }

        private int GetActionsCount(int questionID)
        {
            int actCount = DetailModel.Actions.Count((item) => item.QuestionId == questionID);

            int offCount = ActionFindingUploadManager.GetSavedObjectCount(ActionFindingType.Action, DetailModel.InternalId.GetValueOrDefault(), questionID);

            return (actCount + offCount);
        }

        private int GetMediaCount(int questionID)
        {
            int actCount = DetailModel.MediaAttachment.Count((item) => item.QuestionId == questionID);

            int offCount = MediaUploadManager.GetSavedObjectCount(MediaParentType.Audit, DetailModel.InternalId.GetValueOrDefault(), questionID, 0);

            return (actCount + offCount);
        }

        /// <summary>
        /// Only stored documents and references are counted, with no locally saved items added.
        /// </summary>
        private int GetAttachmentsCount(int questionID)
        {
            int actCount = DetailModel.DocumentAttachment.Count((item) => item.QuestionId == questionID);
            int trCount = DetailModel.TextReferences.Count((item) => item.QuestionId == questionID);
            int ssCount = DetailModel.SystemReferences.Count((item) => item.QuestionId == questionID);

            return (actCount + trCount + ssCount);
        }
        #endregion
        /// <summary>
        /// Passes the answered question to the conditional logic first, then stamps the
        /// mobile-updated time.
        /// </summary>
        public void CheckForConditionalOption(AuditElement question)
        {
            ConditionalObj.OptionSelected(question);
            UpdateMobileUpdatedDateTime();
        }
    }
}
