/*
 * Represents one audit question row and, on request, builds its cell view model with counts of
 * related actions, findings, media and attachments. Each count combines items already in the audit
 * detail with objects saved locally for the same audit and question IDs.
 */
using System;
using System.Linq;

namespace AlteRix
{
    public class AuditQuestionItem : AuditBaseItem
    {
        public override AuditItemType Type
        {
            get => AuditItemType.Question;
        }

        public override int RowCount
        {
            get => IsCollapsed ? 0 : 1;
        }

        bool _IsCollapsed = false;
        public override bool IsCollapsed
        {
            get => _IsCollapsed;
            set => _IsCollapsed = value;
        }

        public AuditElement Question;
        private AuditDetailModel Detail;
        public bool IsInvolvedInSearch;
        public long SubsectionId;
        public AuditQuestionItem(AuditElement question, AuditDetailModel detail)
        {
            this.Question = question;
            this.Detail = detail;

        }

        public AuditQuestionsCellViewModel GetQuestionsCellViewModel()
        {
            AuditQuestionsCellViewModel viewModel = new AuditQuestionsCellViewModel(Question);

            // Missing IDs fall back to 0, which is then used both for matching items and for the
            // saved-object lookups.
            int auditID = Detail.InternalId ?? 0;
            int quesID = Question.InternalId ?? 0;

            // The local names are crossed, but each total pairs like with like. ActionsCount is
            // Detail.Actions plus saved Action objects, and FindingsCount is Detail.Findings plus
            // saved Finding objects.
            int findingsCount = Detail.Actions?.Where(item => item.QuestionId == quesID)?.ToList()?.Count ?? 0;
            int actionsCount = Detail.Findings?.Where(item => item.QuestionId == quesID)?.ToList()?.Count ?? 0;
            // A null collection counts as 0 through the ?? fallback.
            int attachmentCount = Detail.MediaAttachment?.Where(item => item.QuestionId == quesID)?.ToList()?.Count ?? 0;
            int docCount = Detail.DocumentAttachment?.Where(item => item.QuestionId == quesID)?.ToList()?.Count ?? 0;
            int textCount = Detail.TextReferences?.Where(item => item.QuestionId == quesID)?.ToList()?.Count ?? 0;
            int systemCount = Detail.SystemReferences?.Where(item => item.QuestionId == quesID)?.ToList()?.Count ?? 0;

            int savedFindingCount = ActionFindingUploadManager.GetSavedObjectCount(ActionFindingType.Action, auditID, quesID);
            int savedActionCount = ActionFindingUploadManager.GetSavedObjectCount(ActionFindingType.Finding, auditID, quesID);
            int savedMediaCount = MediaUploadManager.GetSavedObjectCount(MediaParentType.Audit, auditID, quesID, 0);

            viewModel.ActionsCount = findingsCount + savedFindingCount;
            viewModel.FindingsCount = actionsCount + savedActionCount;
            viewModel.MediaCount = attachmentCount + savedMediaCount;
            // AttachmentCount sums documents, text references and system references, with media
            // counted separately. For example, 1 + 2 + 0 gives 3.
            viewModel.AttachmentCount = docCount + textCount + systemCount;
            return viewModel;
        }
    }
}
