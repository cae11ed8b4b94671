/*
 * Holds a title for a create-screen cell and returns it unchanged.
 */
using System;

namespace AlteRix
{
    public class UnifiedAuditCreateCellViewModel
    {
        String Title;

        public UnifiedAuditCreateCellViewModel(string Title)
        {
            this.Title = Title;
        }
        public string GetTitle()
        {
            return Title;
        }
    }
}
