/*
 * Base row type for the audit list: each item reports its kind, its row count and its collapse
 * state.
 */
using System;
namespace AlteRix
{
    public class AuditBaseItem
    {
        public virtual AuditItemType Type
        {
            get;
        }

        public virtual int RowCount
        {
            get;
        }

        public virtual Boolean IsCollapsed
        {
            get;
            set;
        }
    }
}
