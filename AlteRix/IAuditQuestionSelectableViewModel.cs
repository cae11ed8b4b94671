/*
 * Records radio or tick-box option choices and answers whether an option's internal id is saved.
 */
namespace AlteRix
{
    public interface IAuditQuestionSelectableViewModel
    {
        void SaveRadioSelection(AuditQuestionOptions option);
        void SaveTickBoxSelection(AuditQuestionOptions option);
        bool IsSelectionSaved(int QuestionOptionInternalId);
    }
}
