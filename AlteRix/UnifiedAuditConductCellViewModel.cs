/*
 * Wraps one audit section for a conduct-screen cell. The constructor counts shown and answered
 * questions once, so later answers do not change TotalCount or AnsweredCount. The section's
 * completion flag is read directly and written through RealmManager.Update.
 */
namespace AlteRix
{
    public class UnifiedAuditConductCellViewModel
    {
        private readonly UnifiedAuditSections AuditSection;
        public int TotalCount = 0;
        public int AnsweredCount = 0;

        public UnifiedAuditConductCellViewModel(UnifiedAuditSections auditSection)
        {
            this.AuditSection = auditSection;
            CalculateQuestionsTotalAndAnswered();
        }

        public string GetTitle()
        {
            return AuditSection.DisplayName;
        }

        public string GetSectionID()
        {
            return AuditSection.SectionID;
        }
        public void GetSectionStatus(bool Status)
        {
            // Sets IsCompleted to Status inside RealmManager.Update rather than reading it.
            RealmManager.Update(() => AuditSection.IsCompleted = Status);
        }

        public bool isCompleted()
        {
            return AuditSection.IsCompleted;
        }

        public bool ValidateCategoriesPage()
        {
            // Stops at the first shown question that is unanswered. Hidden questions are ignored,
            // so a section with no shown questions is valid.
            bool isValid = true;
            foreach (var categoriesModel in AuditSection.Sections)
            {
                foreach (var item in categoriesModel.Elements)
                {
                    if (item.ShowQuestion && !item.IsAnswered)
                    {
                        return false;
                    }
                }
            }
            return isValid;
        }

        /// <summary>
        /// Example: 3 shown questions of which 2 are answered, plus 1 hidden, give TotalCount 3 and
        /// AnsweredCount 2.
        /// </summary>
        private void CalculateQuestionsTotalAndAnswered()
        {
            foreach (var categoriesModel in AuditSection.Sections)
            {
                foreach (var item in categoriesModel.Elements)
                {
                    if (item.ShowQuestion)
                    {
                        TotalCount++;
                        if (item.IsAnswered)
                        {
                            AnsweredCount++;
                        }
                    }
                }
            }
        }
    }
}
