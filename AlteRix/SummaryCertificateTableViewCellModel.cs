/*
 * Picks the field at index from a category and exposes its first attachment's title, file name and
 * size, the number of its attachments, and the field itself for a summary row. The constructor
 * swallows any failure, such as a bad index, leaving the members null; GetAttachmentCount then
 * reports 0, but the single-attachment getters need the lookup to have succeeded.
 */
using System;
using System.Collections.Generic;

namespace AlteRix
{
    public class SummaryCertificateTableViewCellModel
    {
        AuditDetailAttachments Datafield;
        IList<AuditDetailAttachments> CategoryDatafield;
        AuditDatafield AuditData;

        public SummaryCertificateTableViewCellModel(Category dataField, int index, int selectedSection)
        {
            try
            {
                // The members are assigned in order, so a field with an empty attachment list
                // fails at this first line and leaves all three null.
                Datafield = dataField.DataFields[index].Attachments[0];
                CategoryDatafield = dataField.DataFields[index].Attachments;
                AuditData = dataField.DataFields[index];
            }
            catch (Exception e)
            {
                // ignored
            }
        }

        public int GetAttachmentCount()
        {
            if (CategoryDatafield == null)
            {
                return 0;
            }
            // Count is never negative, so this returns the plain count, e.g. 3 attachments give 3.
            return CategoryDatafield.Count > 0 ? CategoryDatafield.Count : 0;
        }

        public string GetTitle()
        {
            return Datafield.Title;
        }

        public AuditDatafield GetAuditDatafield()
        {
            return AuditData;
        }
        public string GetFileName()
        {
            return Datafield.FileName;
        }

        public string GetSize()
        {
                return Datafield.Size;
        } 
    }
}
