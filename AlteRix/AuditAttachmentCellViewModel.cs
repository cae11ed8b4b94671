/*
 * Computes the badge counts for an audit's attachment cell. Each count adds the items already on
 * the audit detail model to the number of saved objects an upload manager reports for that audit's
 * internal id.
 */
using System;
using System.Collections.Generic;

namespace AlteRix
{
    public class AuditAttachmentCellViewModel
    {
        private readonly AuditDetailModel Detail;
        public int FindingsCount
        {
            get
            {
                // A null InternalId is passed as 0. For example, 3 findings on the model and 2
                // saved findings give a count of 5.
                var NewFindingsCount = ActionFindingUploadManager.GetSavedObjectCount(ActionFindingType.Finding, Detail.InternalId.GetValueOrDefault());
                return Detail.Findings.Count + NewFindingsCount;
            }
        }

        public int ActionCount
        {
            get
            {
                var NewActionsCount = ActionFindingUploadManager.GetSavedObjectCount(ActionFindingType.Action, Detail.InternalId.GetValueOrDefault());
                return Detail.Actions.Count + NewActionsCount;
            }
        }

        public int CameraCount
        {
            get
            {
                var NewPhotosCount = MediaUploadManager.GetSavedObjectCount(MediaParentType.Audit, Detail.InternalId.GetValueOrDefault());
                return Detail.MediaAttachment.Count + NewPhotosCount;
            }
        }
        public int AttachmentCount
        {
            get
            {
                // Unlike the other counts, this one asks no upload manager. It only sums the three
                // reference lists.
                return Detail.DocumentAttachment.Count + Detail.TextReferences.Count + Detail.SystemReferences.Count;
            }
        }

        public AuditAttachmentCellViewModel(AuditDetailModel detail)
        {
            // Every getter reads the stored detail again, so each read reflects its current lists.
            Detail = detail;
        }
    }
}
