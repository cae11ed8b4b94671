/*
 * Represents one top-level audit section as a group of list rows. It flattens the section's
 * element tree into a linear list of subsection headers and question rows, then filters that list
 * for display. CreateLinearDatasource must be called to fill SectionDatasource before any rows
 * appear. RowCount and IsSectionAnswered both work on the filtered SectionDisplayDatasource. While
 * IsSearchActive is set, rows depend on each question's IsInvolvedInSearch flag rather than on
 * collapse flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlteRix
{
    public class AuditSectionItem : AuditBaseItem
    {
        public override AuditItemType Type
        {
            get => AuditItemType.Section;
        }

        public override int RowCount
        {
            get
            {
                // Search takes priority over the section's collapsed state, so matching questions
                // show even inside a collapsed section.
                if (IsSearchActive && SectionDatasource!=null)
                {
                    return SectionDisplayDatasource.Count;

                }else if (IsCollapsed)
                {
                    return 0;
                }else if(SectionDatasource!=null)
                {

                    return SectionDisplayDatasource.Count;
                }
                else
                {
                    return 0;
                }
            }
        }

        bool _IsCollapsed = false;
        public override bool IsCollapsed
        {
            get => _IsCollapsed;
            set => _IsCollapsed = value;
        }

        public List<AuditBaseItem> SectionDisplayDatasource
        {
            get {
               // Rebuilt on every access. Subsection headers are always kept, questions depend on
               // search or on their own collapse flag, and any other item types are dropped.
               return SectionDatasource.Where(item =>
                               {
                                   bool isRowVisible = false;
                                   if (item.Type == AuditItemType.Question)
                                   {
                                       if(IsSearchActive)
                                       {
                                           isRowVisible = (item as AuditQuestionItem).IsInvolvedInSearch;
                                       }else
                                       {
                                           isRowVisible = !(item as AuditQuestionItem).IsCollapsed;
                                       }

                                   }
                                   else if (item.Type == AuditItemType.Subsection)
                                   {
                                       isRowVisible = true;
                                   }
                                   return isRowVisible;
                               }).ToList();

            }
        }



        public bool IsSectionAnswered
        {
            get {
                // True when at least one visible question is answered. Hidden questions are
                // ignored, and a view model, with its counts, is built for each question checked.
                return SectionDisplayDatasource.Any(item => item.Type == AuditItemType.Question && (item as AuditQuestionItem).GetQuestionsCellViewModel().IsQuestionAnswered);
            }
        }

        public AuditSectionHeaderCellViewModel ViewModel;
        public UnifiedAuditSectionHeaderCellViewModel UnifiedViewModel;
        public List<AuditBaseItem> SectionDatasource = new List<AuditBaseItem>();
        public Boolean IsSearchActive;

        public AuditSectionItem(AuditElement section, bool isSubsection)
        {

            // The header view model is built as a non-subsection. The section starts collapsed, so
            // it contributes no rows until expanded.
            this.ViewModel = new AuditSectionHeaderCellViewModel(section,false);
            _IsCollapsed = true;
        }



        /// <summary>
        /// Appends to SectionDatasource without clearing it, so a second call adds the same rows
        /// again.
        /// </summary>
        public void CreateLinearDatasource(AuditElement section, AuditDetailModel detail)
        {
            AddQuestions(section,detail);
        }

        private void AddQuestions(AuditElement section, AuditDetailModel detail)
        {
            foreach (var kvp in section.Elements)
            {
                // Matches any element type containing "Question"; everything else is treated as a
                // subsection. Top-level questions keep the default expanded state.
                if (kvp.ElementType.Contains("Question"))
                {
                    AuditQuestionItem item = new AuditQuestionItem(kvp, detail);

                    SectionDatasource.Add(item);
                }
                else {
                 
                    List<AuditBaseItem> newSubsectionList = SubsectionItems(kvp, detail);
                    SectionDatasource.AddRange(newSubsectionList);
                }
            }
        }

       
        private List<AuditBaseItem> SubsectionItems(AuditElement section, AuditDetailModel detail)
        {
            List<AuditBaseItem> subsectionItems = new List<AuditBaseItem>();
           
            // The header is added first, followed by children in element order. For example, A =
            // {Q1, B, Q2} yields header A, Q1, header B, B's questions, then Q2.
            AuditSubsectionItem subSectionItem = new AuditSubsectionItem(section);
            subsectionItems.Add(subSectionItem);

            foreach (var kvp in section.Elements)
            {
                if (kvp.ElementType.Contains("Question"))
                {

                    // Questions under a subsection start collapsed and carry the header's
                    // SubsectionID so they can be matched to it.
                    AuditQuestionItem item = new AuditQuestionItem(kvp, detail)
                    {
                        IsCollapsed = true,
                        SubsectionId = subSectionItem.SubsectionID,
                    };
                    
                    subsectionItems.Add(item);
                }
                else {
                    List<AuditBaseItem> newSubsectionItems = new List<AuditBaseItem>();
                    // A nested element with no children adds nothing, not even its header row.
                    if (kvp.Elements !=null && kvp.Elements.Count>0)
                    {
                        newSubsectionItems = SubsectionItems(kvp, detail);
                    }

                    subsectionItems.AddRange(newSubsectionItems);
                }
            }
            return subsectionItems;
        }
    }
}
