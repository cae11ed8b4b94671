/*
 * Describes one form field: its value, label, type and name strings, visibility and edit flags,
 * and its attachments and options.
 */
using System.Collections.Generic;

namespace AlteRix
{
    public interface DataField
    {
        AuditDatafieldValues Value { get; set; }
       
        string FieldLabel { get; set; }
        string FieldType { get; set; }
        string FieldName { get; set; }

        bool IsMandatory { get; set; }
        bool IsEditable { get; set; }
        bool ReadOnly { get; set; }
        bool ShowAttachments { get; set; }
        bool AttachmentsRequired { get; set; }
        string PlaceHolder { get; set; }
        bool IsHidden { get; set; }
        bool Confidential { get; set; }
        /// <summary>
        /// Attachments and _Options have only getters, so callers cannot assign a new list through
        /// this interface.
        /// </summary>
        IList<AuditDetailAttachments> Attachments { get; }
        IList<RecordOptions> _Options { get; }
    }
}
