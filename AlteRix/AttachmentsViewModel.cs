/*
 * Backs a two-section attachment list: file attachments in one section and URL links in the other,
 * with an operation type fixed at construction. The view asks NumberOfSections, then GetItemsCount
 * per section, then reads row text with GetFileName or GetURL.
 */
using System;
using System.Collections.Generic;

namespace AlteRix
{
    public class AttachmentsViewModel
    {
        List<AlteRix.AuditDetailAttachments> DocumentAttachmentList { get; set; }
        List<AlteRix.AuditDetailAttachments> LinkReferencesList { get; set; } 
        AttachmentOpType OperationType = AttachmentOpType.ViewOnly;

        public AttachmentsViewModel(List<AlteRix.AuditDetailAttachments> docs, List<AlteRix.AuditDetailAttachments> links, AttachmentOpType type)
        {
            this.DocumentAttachmentList = docs;
            this.LinkReferencesList = links;
            this.OperationType = type;
        }

        public int NumberOfSections()
        {
            // Two sections, one for each AttachmentSection case handled in GetItemsCount.
            return 2;
        }

        public int GetItemsCount(int section)
        {
            int count = 0;
            // The raw section number is cast to AttachmentSection, and any value matching neither
            // case yields a count of 0.
            switch ((AttachmentSection)section)
            {
                case AttachmentSection.AttachFiles:
                    count = this.DocumentAttachmentList.Count;
                    break;
                case AttachmentSection.AddURL:
                    count = this.LinkReferencesList.Count;
                    break;
            }

            return count;
        }

        public AttachmentOpType OpType()
        {
            return OperationType;
        }

        public string GetFileName(int index)
        {
            // A negative or out-of-range index, or a null list, gives an empty string instead of
            // throwing.
            if (index >= 0 && DocumentAttachmentList != null && index < DocumentAttachmentList.Count)
            {
                return this.DocumentAttachmentList[index].FileName;
            }
            return "";
        }

        public string GetURL(int index)
        {
            // Applies the same bounds rule as GetFileName, but to the link list.
            if (index >= 0 && LinkReferencesList != null && index < LinkReferencesList.Count)
            {
                return this.LinkReferencesList[index].Url;
            }
            return "";
        }
    }
}
