/*
 * Response wrapper whose GetDetailModel returns the action entry if set, else the finding entry,
 * else null.
 */
using Newtonsoft.Json;
using AlteRix;



namespace AlteRix
{
    public class ActionFindingResponseModel : ResponseModel
    {
        public AuditDetailActionFinding  ActionModel { get; set; }

        public AuditDetailActionFinding FindingModel { get; set; }

        public AuditDetailActionFinding GetDetailModel()
        {

            return ActionModel ?? FindingModel;
            

        }
    }
}
