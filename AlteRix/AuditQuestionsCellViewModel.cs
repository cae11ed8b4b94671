/*
 * Per-question cell data: the element plus counts of attachments, actions, findings and media,
 * which callers fill in after construction.
 */
namespace AlteRix
{
    public class AuditQuestionsCellViewModel
    {
        public AuditElement Question;

        public int QuestionId;
        public int FindingsCount;
        public int ActionsCount;
        public int AttachmentCount;
        public int MediaCount;

        //helping methods
        public string Title
        {
            get => Question.DisplayTitle;
        }

        public bool IsQuestionAnswered
        {
            // A question counts as answered when it has a non-empty answer value or an answer
            // marked not applicable.
            get => AuditDatafieldValues.IsNotNullOrEmpty(Question.Answer?.Value) || Question.Answer?.NotApplicable == true;
        }

        public AuditQuestionsCellViewModel(AuditElement question)
        {
            this.Question = question;
            // Reading Value throws InvalidOperationException when the question has no InternalId.
            QuestionId = question.InternalId.Value;
        }
    }
}
