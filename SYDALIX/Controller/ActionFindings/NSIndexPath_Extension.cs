using System;
using SYDALIX.Controller.Audit;
using AlteRix;

namespace SYDALIX.Controller.ActionFindings
{
    public static class NSIndexPath_Extension
    {
        /// <summary>
        /// Gets the C index path.
        /// </summary>
        /// <returns>The C index path.</returns>
        /// <param name="indexPath">Index path.</param>
        public static CIndexPath GetCIndexPath(this AuditCreateActivity.NSIndexPath indexPath)
        {
            // A null index path yields (0, 0) rather than null, so callers always receive a
            // CIndexPath.
            if (indexPath == null)
            {
                return new CIndexPath(0, 0);
            }

            return new CIndexPath(indexPath.Section, indexPath.Row);
        }
    }
}
