/*
 * Holds a Fields entry, an attachment mode and a certificate id for a certificate pick-list cell,
 * exposing the field's label and flags and the display name of its selected dictionary entry.
 */
using System;

namespace AlteRix
{
    public class CerticatePickListTableViewCellViewModel
    {
        private readonly Fields Field;
        private AttachmentType Type;

        public string FieldTitle => Field?.DisplayName;

        public bool IsMandatory => (bool)Field?.Mandatory;

        public bool ReadOnly => (bool)Field?.ReadOnly;



        int CertificateId = 0;

        public CerticatePickListTableViewCellViewModel(Fields Field, AttachmentType Type, int CertificateId = -1)
        {
            this.Field = Field;
            this.Type = Type;
            this.CertificateId = CertificateId;
        }

        public AttachmentType GetAttachmentssType()
        {
            return Type;
        }

        public string GetValue()
        {
            string selectedValue = "";
            // Returns null, not an empty string, when the field, its value or its dictionary entry
            // is missing, because the empty default is overwritten.
            selectedValue = Field?.Value?.ValueDict?.DisplayName;
            return selectedValue;
        }

        

    }
}
