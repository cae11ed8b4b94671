/*
 * Holds a Fields entry and an attachment mode for a short-text table cell, exposing the field's
 * label and its mandatory and read-only flags.
 */
using System;

namespace AlteRix
{
    public class AttachmentShortTextTableViewCellModel
    {
        private readonly Fields Field;
        private AttachmentType Type;

        public string FieldTitle => Field?.DisplayName;

        public bool IsMandatory => (bool)Field?.Mandatory;

        public bool ReadOnly => (bool)Field?.ReadOnly;


        int CertificateId = 0;

        public AttachmentShortTextTableViewCellModel(Fields Field, AttachmentType Type, int CertificateId = -1)
        {
            this.Field = Field;
            this.Type = Type;
        }

        /// <summary>
        /// Returns the mode given at construction; nothing in this class changes it afterwards.
        /// </summary>
        public AttachmentType GetAttachmentssType()
        {
            return Type;
        }
        public string GetValue()
        {
            string selectedValue = "";
            if (Type == AttachmentType.Edit)
            {
                if (CertificateId != -1)
                {
                }
            }
            return selectedValue;
        }
    }
}
