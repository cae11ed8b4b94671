/*
 * Carries the detail of one action or finding: its data fields, protocol, action and finding
 * entries and media attachments. The response wrapper holds this model in one of two slots and
 * hands back whichever slot is filled.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using AlteRix;


namespace AlteRix
{
    public class ActionFindingDetailModel
    {
        public System.Collections.Generic.List<AlteRix.AuditDatafield> DataFields { get; set; }

        public int? InternalId { get; set; }

        public AlteRix.AuditProtocol Protocol { get; set; }

        //action info
        public System.Collections.Generic.List<AlteRix.AuditDetailActionFinding> Actions { get; set; }

        //finding info
        public System.Collections.Generic.List<AlteRix.AuditDetailActionFinding> Findings { get; set; }

        //attachment
        public System.Collections.Generic.List<AlteRix.AuditDetailAttachments> MediaAttachment { get; set; }


    }



    public class ActionFindingDetailResponseModel:ResponseModel
    {
        public ActionFindingDetailModel ActionModel { get; set; }
        public ActionFindingDetailModel FindingModel { get; set; }
        /// <summary>
        /// Returns ActionModel when it is set and otherwise FindingModel, so the result is null
        /// only when both slots are null.
        /// </summary>
        public ActionFindingDetailModel GetDetailModel()
        {

            return ActionModel ?? FindingModel;


        }

    }
}
