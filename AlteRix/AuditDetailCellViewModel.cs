/*
 * An empty view model with only a parameterless constructor and no state.
 */
using System.Data.Common;

namespace AlteRix
{
    public class AuditDetailCellViewModel
    {
        public AuditDetailCellViewModel()
        {
        }
    }
}
