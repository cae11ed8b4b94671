/*
 * Holds one audit section row. The title comes from the section, and the question ID and the
 * findings, actions, attachment and media counts are plain fields that callers set after
 * construction.
 */
using System;

namespace AlteRix
{
    public class AuditCreateCellViewModel
    {
        public DetailSectionModel Section;
        public Int32 QuestionId;
        public Int32 FindingsCount;
        public Int32 ActionsCount;
        public Int32 AttachmentCount;
        public Int32 MediaCount;
        public String Title => Section.DisplayName;


        public AuditCreateCellViewModel(DetailSectionModel section)
        {
            Section = section;
        }
    }
}
