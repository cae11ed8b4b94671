/*
 * Callback that receives one action to attach to a finding not yet saved.
 */
namespace AlteRix
{
    public interface IAddActionToUnsavedFindingDelegate
    {
        public void AddNewActionToUnsavedFinding(AuditDetailActionFinding action);
    }
}
