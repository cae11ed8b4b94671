/*
 * A view model over one audit's UnifiedAuditSections. It filters and searches the sections for
 * display, checks whether the questions in them are answered, and writes edits back through
 * RealmManager.Update. The constructor takes a snapshot of the sections into displayData.
 * getFilterData then picks filteredData from it according to filterState: 100 for all, 200 for
 * sections with open questions, 300 for completed ones. getListData and getSummaryListData narrow
 * filteredData further by searchString and fill per-section scratch lists for the view. Callers
 * set filterState and then call getFilterData before reading list data; searchString is read
 * directly on each call. Text edits can also stamp the mobile date-time through the injected
 * UpdateMobileDateTime.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlteRix
{
    public class AuditInformationViewModel
    {
        public UnifiedAuditSections CustomSections;
        /// <summary>
        /// A ToList snapshot of Sections taken in the constructor. Sections added later are not
        /// seen, but the section objects themselves are shared, so edits to their elements show up
        /// here.
        /// </summary>
        private List<AuditDatafield> displayData;
        /// <summary>
        /// In state 100 this is the very same list as displayData, not a copy.
        /// </summary>
        private List<AuditDatafield> filteredData;
        private UpdateMobileDateTime updateMobileDateTime;

        /// <summary>
        /// Must not be null, since the list methods call Count() on it. Any non-empty value, even a
        /// single space, switches them into search mode.
        /// </summary>
        public string searchString = "";
        public string filter = "";
        /// <summary>
        /// Changing this has no effect until getFilterData runs again. A value other than 100, 200
        /// or 300 leaves filteredData as it was.
        /// </summary>
        public int filterState = 100;

        /// <summary>
        /// displayData has to be assigned before getFilterData, which reads it; this also leaves
        /// filteredData non-null from the start.
        /// </summary>
        public AuditInformationViewModel(UnifiedAuditSections _viewModel, UpdateMobileDateTime updateMobileDateTime)
        {
            CustomSections = _viewModel;
            this.updateMobileDateTime = updateMobileDateTime;
            displayData = CustomSections.Sections.ToList();
            getFilterData();
        }

        /// <summary>
        /// Trusts the stored IsAnswered flag of every element, hidden or not; a section with no
        /// elements counts as answered. There is no try block, so a bad index throws.
        /// </summary>
        public bool IsAllAnswered(int sectionPos)
        {
            bool flag = true;
            foreach (var element in CustomSections.Sections[sectionPos].Elements)
            {
                if (!element.IsAnswered)
                {
                    flag = false;
                    break;
                }
            }
            return flag;
        }

        /// <summary>
        /// Recomputes answers from content, checking only visible questions. It stops at the first
        /// unanswered one, and question types other than the three handled always pass. Any
        /// exception, such as a bad index or a selected value with no matching option, makes the
        /// result false.
        /// </summary>
        public bool IsAnsweredForSection(int sectionPos)
        {
            bool flag = true;
            try
            {
                var datafield = CustomSections.Sections[sectionPos];
                foreach (var element in datafield.Elements)
                {
                    if (element.ShowQuestion)
                    {
                        switch (element.QuestionType)
                        {
                            case "Free Text":
                                // Whitespace-only comments count as answered, since only null and
                                // "" are rejected.
                                if (element.Comments == null || element.Comments == "")
                                {
                                    return false;
                                }
                                continue;

                            case "Single Response":
                                if (element.Value == null || element.Value.Count == 0)
                                {
                                    return false;
                                }

                                // Only the first selected value's option decides whether comments
                                // or attachments are required.
                                if (element.Options.ToList().Find(x => x.InternalId == element.Value[0].Id).CommentsRequired)
                                {
                                    if (element.Comments == null || element.Comments == "")
                                    {
                                        return false;
                                    }
                                }

                                if (element.Options.ToList().Find(x => x.InternalId == element.Value[0].Id).AttachmentsRequired)
                                {
                                    if (element.Attachments == null || element.Attachments.Count == 0)
                                    {
                                        return false;
                                    }
                                }

                                continue;

                            case "Multiple Choice":
                                if (element.Value == null || element.Value.Count == 0)
                                {
                                    return false;
                                }

                                // One selected option that requires comments is enough to demand
                                // them. The question has a single Comments and Attachments for all
                                // its choices: with options A (comments required) and B, choosing
                                // [B] passes without a comment, while [A, B] needs one.
                                if (element.Value.Any(v => element.Options.ToList().Find(x => x.InternalId == v.Id).CommentsRequired))
                                {
                                    if (element.Comments == null || element.Comments == "")
                                    {
                                        return false;
                                    }
                                }

                                if (element.Value.Any(v => element.Options.ToList().Find(x => x.InternalId == v.Id).AttachmentsRequired))
                                {
                                    if (element.Attachments == null || element.Attachments.Count == 0)
                                    {
                                        return false;
                                    }
                                }
                                continue;
                        }
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            // flag is never changed, so reaching this point means every visible question passed.
            return flag;
        }

        /// <summary>
        /// Checks one element at index section. Only the presence of an answer is checked here, not
        /// the comment or attachment requirements of the chosen options.
        /// </summary>
        public bool IsAnsweredForSection(int sectionPos, int section)
        {
            bool flag = true;
            try
            {
                var datafield = CustomSections.Sections[sectionPos];
                var element = datafield.Elements[section];
                if (element.ShowQuestion)
                {
                    switch (element.QuestionType)
                    {
                        case "Free Text":
                            if (element.Comments == null || element.Comments == "")
                            {
                                return false;
                            }
                            break;

                        case "Single Response":
                            if (element.Value == null || element.Value.Count == 0)
                            {
                                return false;
                            }
                            break;

                        case "Multiple Choice":
                            if (element.Value == null || element.Value.Count == 0)
                            {
                                return false;
                            }
                            break;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return flag;
        }

        /// <summary>
        /// Same checks as IsAnsweredForSection(int) including option requirements, but for a single
        /// element; a bad index, or a selected value with no matching option, returns false.
        /// </summary>
        public bool IsAnsweredForSubSection(int sectionPos, int section)
        {
            bool flag = true;
            try
            {
                var datafield = CustomSections.Sections[sectionPos];
                var element = datafield.Elements[section];
                if (element.ShowQuestion)
                {
                    switch (element.QuestionType)
                    {
                        case "Free Text":
                            if (element.Comments == null || element.Comments == "")
                            {
                                return false;
                            }
                            break;

                        case "Single Response":
                            if (element.Value == null || element.Value.Count == 0)
                            {
                                return false;
                            }

                            if (element.Options.ToList().Find(x => x.InternalId == element.Value[0].Id).CommentsRequired)
                            {
                                if (element.Comments == null || element.Comments == "")
                                {
                                    return false;
                                }
                            }

                            if (element.Options.ToList().Find(x => x.InternalId == element.Value[0].Id).AttachmentsRequired)
                            {
                                if (element.Attachments == null || element.Attachments.Count == 0)
                                {
                                    return false;
                                }
                            }
                            break;

                        case "Multiple Choice":
                            if (element.Value == null || element.Value.Count == 0)
                            {
                                return false;
                            }

                            if (element.Value.Any(v => element.Options.ToList().Find(x => x.InternalId == v.Id).CommentsRequired))
                            {
                                if (element.Comments == null || element.Comments == "")
                                {
                                    return false;
                                }
                            }

                            if (element.Value.Any(v => element.Options.ToList().Find(x => x.InternalId == v.Id).AttachmentsRequired))
                            {
                                if (element.Attachments == null || element.Attachments.Count == 0)
                                {
                                    return false;
                                }
                            }

                            break;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return flag;
        }

        /// <summary>
        /// Returns the internal list itself, so changes made by the caller affect later filtering.
        /// </summary>
        public List<AuditDatafield> GetOriginalData()
        {
            return displayData;
        }

        public void getFilterData()
        {
            switch (filterState)
            {
                case 100:

                    filteredData = displayData;
                    break;

                case 200:
                    filteredData = CategoryNotCompletedFilter();
                    break;

                case 300:
                    filteredData = CategoryCompletedFilter();
                    break;
            }
        }

        private List<AuditDatafield> CategoryNotCompletedFilter()
        {
            // Keeps a section if any visible element has its stored IsAnswered false; hidden
            // unanswered elements do not count.
            List<AuditDatafield> responseList = displayData.FindAll(x => x.Elements.ToList().Any(y => y.ShowQuestion == true && y.IsAnswered == false));
            return responseList;
        }

        private List<AuditDatafield> CategoryCompletedFilter()
        {
            // Sections with no visible question are dropped here and also fail the filter for
            // state 200, so they appear only in the unfiltered view.
            List<AuditDatafield> res = displayData.FindAll(x => x.Elements.ToList().Any(y => y.ShowQuestion == true));
            List<AuditDatafield> responseList = res.FindAll(x => x.IsAllAnswered() == true);
            return responseList;
        }

        /// <summary>
        /// Looks up DataFields, not Sections, by index. It creates a Value when there is none and
        /// then sets ValueStr in a second write. Unlike the internal overload, it leaves IsAnswered
        /// and the mobile timestamp untouched.
        /// </summary>
        public void UpdateSelectedStringField(int index, string selectedValues)
        {
            var dataField = CustomSections?.DataFields[index];
            if (dataField.Value == null)
            {
                var auditValues = new AuditDatafieldValues(selectedValues);
                RealmManager.Update(() => dataField.Value = auditValues);
            }
            RealmManager.Update(() => dataField.Value.ValueStr = selectedValues);
        }

        public void UpdateLocalMobileDateTime()
        {
            updateMobileDateTime.UpdateLocalMobileDateTime();
        }

        /// <summary>
        /// The timestamp is updated only when the text differs from the stored ValueStr. IsAnswered
        /// becomes true for non-blank text; for blank text it is true only when the field is not
        /// mandatory. For example, "  " on a mandatory field gives false.
        /// </summary>
        internal void UpdateSelectedStringField(AuditDatafield auditDatafield, string Text)
        {
            if (auditDatafield.Value == null)
            {
                var auditValues = new AuditDatafieldValues(Text);
                RealmManager.Update(() => auditDatafield.Value = auditValues);
            }
            // A Value exists by this point, because the block above creates it first; that is why
            // ValueStr can be compared without a null check.
            if (!Text.Equals(auditDatafield.Value.ValueStr))
            {
                updateMobileDateTime.UpdateLocalMobileDateTime();
            }
            RealmManager.Update(() => auditDatafield.Value.ValueStr = Text);
            RealmManager.Update(() => auditDatafield.IsAnswered = Text.Trim().Length > 0 ? true : (!auditDatafield.IsMandatory));
        }
        
        /// <summary>
        /// selectedIndexPath indexes the field's Options and indexPath indexes DataFields. The
        /// whole Value is replaced by one picked entry. Any exception is swallowed, so a bad index
        /// silently leaves the field unchanged.
        /// </summary>
        public void UpdatePickListValues(int selectedIndexPath, int indexPath)
        {
            try
            {
                var dataField = CustomSections?.DataFields[indexPath];
                var dd = new DataFieldDict();
                dd.Id = dataField.Options[selectedIndexPath].Id;
                dd.DisplayName = dataField.Options[selectedIndexPath].DisplayValue;
                var fieldValues = new AuditDatafieldValues(dd);
                RealmManager.Update(() => dataField.Value = fieldValues);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Search is a case-insensitive substring match on each element's DisplayTitle: "fire"
        /// matches "Fire exits". Every section in filteredData has dammyElements reset, including
        /// those left out of the result. Without a search, the returned list is filteredData
        /// itself, with dammyElements holding all elements.
        /// </summary>
        public List<AuditDatafield> getListData()
        {
            
            List<AuditDatafield> filtercontent = new List<AuditDatafield>();

            if (searchString.Count() > 0)
            {
                foreach (var model in filteredData.ToList())
                {
                    // The list is rebuilt on every call, so matches from an earlier search never
                    // carry over.
                    model.dammyElements = new List<Element>();

                    foreach (var element in model.Elements)
                    {
                        if ((element.DisplayTitle.ToLower()).Contains(searchString.ToLower()))
                        {
                            model.dammyElements.Add(element);
                        }
                    }
                    if (model.dammyElements.Count > 0)
                    {
                        filtercontent.Add(model);
                    }
                }
             }
            else
            {
                filtercontent = filteredData;
                foreach (var model in filtercontent)
                {
                    model.dammyElements = model.Elements.ToList();
                }
            }
            return filtercontent;
        }

        /// <summary>
        /// Search matches on the section's FieldLabel and keeps or drops the section as a whole.
        /// During a search, summarydammyElements is emptied for every section, matched ones
        /// included. Only an empty search fills it from Datafields.
        /// </summary>
        public List<AuditDatafield> getSummaryListData()
        {
            List<AuditDatafield> filtercontent = new List<AuditDatafield>();

            if (searchString.Count() > 0)
            {
                foreach (var model in filteredData.ToList())
                {
                    model.summarydammyElements = new List<AuditDatafield>();
                    if ((model.FieldLabel.ToLower()).Contains(searchString.ToLower()))
                    {
                        filtercontent.Add(model);
                    }
                }
            }
            else
            {
                filtercontent = filteredData;
                foreach (var model in filtercontent)
                {
                    model.summarydammyElements = model.Datafields.ToList();
                }
            }
            return filtercontent;
        }

    }
}
