/*
 * Callback signature that receives a list of audit detail attachments as a fetch result.
 */
using System.Collections.Generic;
using AlteRix;

namespace SYDALIX.Controller.Audit
{
    public delegate void AuditMediaFetchCompletion(List<AuditDetailAttachments> dataArray);
}
