/*
 * Exposes a form field's title, name, flags and attachment to a table cell, reading each through
 * the stored field on every access.
 */
namespace AlteRix
{
    public class AddAttachmentTableCellViewModel
    {
        private readonly Fields Field;
        private AttachmentType Type;

        public string FieldTitle => Field?.DisplayName;
        /// <summary>
        /// Comparing with true turns a null field or a null flag into false.
        /// </summary>
        public bool IsMandatory => Field?.Mandatory == true;
        public bool ReadOnly => Field?.ReadOnly == true;
        public string FieldName => Field?.Name;
        public AuditDetailAttachments Attachment => Field?.Attachment;

        public AddAttachmentTableCellViewModel(Fields Field, AttachmentType Type)
        {
            this.Field = Field;
            this.Type = Type;
        }
    }
}
