/*
 * Turns one action finding into text and flags for a list cell: title, due-date label, priority,
 * status name, code and enum. Most members return null or 0 when the finding is null.
 */
using System;

namespace AlteRix
{
    public class AllActionfindingsCellViewModal
    {
        readonly AuditDetailActionFinding model;

        public string Title => model?.GetTitle();

        public string DueDate
        {
            get
            {
                if (!string.IsNullOrEmpty(model?.DueDate()))
                {
                    // For a past due date this gives the localised overdue word, a space, then the
                    // date in DDMMYY form; otherwise it uses the localised due word.
                    var isOverdue = model.DueDate().IsOverdue() ? DisplayStrings.Audit.Overdue.Localised() : DisplayStrings.Audit.Due.Localised();
                    return isOverdue +" "+ model?.DueDate().DDMMYYFormattedDate();
                }
                else
                    return null;
            }
        }

        public bool IsOverDue
        {
            get
            {
                // An exception while reading or checking the date is swallowed and reported as not
                // overdue.
                try
                {
                    if (!string.IsNullOrEmpty(model?.DueDate()))
                    {
                        return model.DueDate().IsOverdue();
                    }
                }
                catch { }
                return false;
            }
        }

        /// <summary>
        /// Uses SubTypeName when present, otherwise Type.
        /// </summary>
        public string Priority => model?.SubTypeName ?? model?.Type;

        public string Status => model?.Status()?.Name;

        public int StatusCode => model?.Status()?.StatusCode ?? 0;

        /// <summary>
        /// A missing status casts Id 0 to the enum.
        /// </summary>
        public AuditFindingStatus EStatus => (AuditFindingStatus)(model.Status()?.Id ?? 0);

        public AllActionfindingsCellViewModal(AuditDetailActionFinding model)
        {
            this.model = model;
        }
        public AllActionfindingsCellViewModal()
        {
        }
    }
}
