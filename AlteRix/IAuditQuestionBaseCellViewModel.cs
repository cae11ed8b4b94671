/*
 * Lets a question cell pass an audit element so its conditional options are checked.
 */
namespace AlteRix
{
    public interface IAuditQuestionBaseCellViewModel
    {
        void CheckForConditionalOption(AuditElement question);
    }
}
