/*
 * Single parameterless callback that an implementer receives when a value changes.
 */
namespace SYDALIX.Controller.Audit
{
    public interface AuditAssociationDelegate
    {
        void ValueChanged();
    }
}
