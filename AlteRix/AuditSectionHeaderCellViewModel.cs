/*
 * Header view model for an audit section or subsection. It exposes the title, whether guidance or
 * notes warrant an info button, and a completeness check. IsAllQuestionsFilled walks the section's
 * element tree recursively and reports whether every question has an answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlteRix
{
    public class AuditSectionHeaderCellViewModel
    {
        public AuditElement Section { get; private set; }

        public string Title
        {
            get => Section.DisplayTitle;
        }

        public bool ShouldShowInfoButton
        {
            get => Section.GuidanceEnabled || Section.NotesEnabled;
        }

        public bool IsSubsection;
        public int SectionNumber;
        public bool IsCollapsed;

        public AuditSectionHeaderCellViewModel(AuditElement section, bool isSubsection)
        {
            Section = section;
            IsSubsection = isSubsection;
            IsCollapsed = true;
        }


        public bool IsAllQuestionsAnswer()
        {
            return IsAllQuestionsFilled(Section.Elements);
        }



        public bool IsAllQuestionsFilled(IList<AuditElement> elements)
        {
            // Recurses only into elements of type "Section" whose own Answer is missing or empty.
            // A section element that carries a non-empty answer is not descended into.
            List<AuditElement> subSectionList = elements.ToList().FindAll((x) => { return ((x.Answer == null || (x.Answer?.Value == null && x.Answer?.NotApplicable == false || !AuditDatafieldValues.IsNotNullOrEmpty(x.Answer?.Value))) && x.ElementType == "Section"); });
            Boolean isAllAnswered = true;
            if (subSectionList.Count > 0)
            {

                foreach (var auditElement in subSectionList)
                {
                    isAllAnswered &= IsAllQuestionsFilled(auditElement.Elements);
                }
            }
            // An element list with no questions and no qualifying sections yields true.
            List<AuditElement> startQuestionCount = elements.ToList().FindAll((x) => { return x.ElementType == "Question"; });
            if (startQuestionCount.Count > 0)
            {
                // A question counts as filled when it has a non-empty value or is marked not
                // applicable. For example, 3 questions with 2 filled gives false even if all
                // subsections are complete.
                int endQuestionCount = elements.ToList().FindAll((x) => x.ElementType == "Question" && x.Answer != null && (x.Answer?.NotApplicable == true || AuditDatafieldValues.IsNotNullOrEmpty(x.Answer?.Value))).Count;
                if (endQuestionCount == startQuestionCount.Count)
                {
                    isAllAnswered &= isAllAnswered;
                }
                else {
                    isAllAnswered = false;
                }
            }
            else {
                isAllAnswered &= isAllAnswered;
            }

           return isAllAnswered;
        }
    }
}
