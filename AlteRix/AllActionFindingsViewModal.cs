/*
 * Backs a screen listing the action findings of an audit. It holds the findings list, the audit
 * detail model and, when the three-argument constructor is used, the screen it was opened from. A
 * list view reads RowCount, then asks by row index for a cell view model, an internal id or the
 * raw finding.
 */
using System.Collections.Generic;

namespace AlteRix
{
    public class AllActionFindingsViewModal
    {
        public List<AuditDetailActionFinding> AuditActionFindings { get; set; }
        public AuditDetailModel DetailModel;
        /// <summary>
        /// Keeps its default value when the two-argument constructor is used.
        /// </summary>
        public IsFrom IsFrom;



        public AllActionFindingsViewModal(List<AuditDetailActionFinding> auditActionFindings, AuditDetailModel response)
        {
            this.AuditActionFindings = auditActionFindings;
            this.DetailModel = response;
        }

        public AllActionFindingsViewModal(List<AuditDetailActionFinding> auditActionFindings, AuditDetailModel response, IsFrom isFrom)
        {
            this.AuditActionFindings = auditActionFindings;
            this.DetailModel = response;
            this.IsFrom = isFrom;
        }

        public IsFrom IsFromScreen()
        {
            return this.IsFrom;
        }

        public int RowCount
        {
            get
            {
                // A null list reports zero rows, so the view draws nothing.
                if (AuditActionFindings == null)
                    return 0;
                else
                    return AuditActionFindings.Count;
            }
        }

        public AllActionfindingsCellViewModal AllActionfindingsCellViewModal(int index)
        {

            // With a null list or an index past the end, the cell wraps a null finding, and its
            // Title, DueDate, Priority and Status come back null.
            if (AuditActionFindings != null && AuditActionFindings.Count > index)
            {
                var af = AuditActionFindings[index];
                return new AllActionfindingsCellViewModal(af);
            }
            else
                return new AllActionfindingsCellViewModal(null);
        }

        public int InternalIdAtIndex(int index)
        {
            if (AuditActionFindings != null && AuditActionFindings.Count > index)
            {
                var af = AuditActionFindings[index];
                // A missing InternalId and an out-of-range index both give 0, so callers cannot
                // tell them apart.
                return af.InternalId.HasValue ? af.InternalId.Value : 0;

            }
            else
                return 0;
        }

        public AuditDetailActionFinding ItemAtIndex(int index)
        {
            // Only the upper bound is checked here.
            return index < AuditActionFindings.Count ? AuditActionFindings[index] : null;
        }

        public List<AuditDetailActionFinding> GetAuditFindingsList()
        {
            return AuditActionFindings;
        }

        public AuditDetailModel GetAuditDetailResponse(){
            return DetailModel;
        }

    }
}
