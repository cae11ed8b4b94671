/*
 * Exposes a single-response field's label, mandatory and read-only flags and its options for a
 * table cell.
 */
using System.Collections.Generic;
using System.Linq;

namespace AlteRix
{
    public class SingleResponseTableViewCellModel
    {
        AuditDatafield Datafield;
        public SingleResponseTableViewCellModel(AuditDatafield dataField)
        {
            this.Datafield = dataField;
        }
        public string GetTitle()
        {
            return Datafield.FieldLabel;
        }

        public bool IsMandatory()
        {
            return Datafield.IsMandatory;
        }

        public bool IsReadOly()
        {
            return Datafield.ReadOnly;
        }

        public List<AuditOptions> GetOptions()
        {
            // Returns a fresh copy of the options, or null when the field has none.
            return Datafield.Options?.ToList();
        }
    }
}
