/*
 * Wraps one Fields form entry for a short-text attachment cell, exposing its label, mandatory and
 * read-only flags, name and type, and turning its stored value into display text. The attachment
 * mode passed in is stored and handed back unchanged by GetAttachmentssType. GetValue,
 * GetMaxCharLimit and GetPlaceholder supply the text, length cap and hint the cell needs, each
 * with a fallback when the field has none.
 */
using System;

namespace AlteRix
{
    public class AttachmentShortTextCellViewModel
    {
        private readonly Fields Field;
        private AttachmentType Type;

        public string FieldTitle => Field?.DisplayName;

        public bool IsMandatory => (bool)Field?.Mandatory;

        public bool ReadOnly => (bool)Field?.ReadOnly;

        public string FieldName => Field?.Name;

        public string FieldType => Field?.FieldType;

        public AttachmentShortTextCellViewModel(Fields Field, AttachmentType Type)
        {
            this.Field = Field;
            this.Type = Type;
        }

        public AttachmentType GetAttachmentssType()
        {
            return Type;
        }

        /// <summary>
        /// Picks the first present value in a fixed order: dictionary display name, then plain
        /// string, then integer as text; e.g. a field holding only ValueInt 7 yields "7", and a
        /// field with no value yields an empty string.
        /// </summary>
        public string GetValue()
        {
            string selectedValue = "";
            if (Field?.Value?.ValueDict?.DisplayName != null)
            {
                selectedValue = Field?.Value?.ValueDict?.DisplayName;
            }
            else if (Field?.Value?.ValueStr != null)
            {
                selectedValue = Field?.Value?.ValueStr;
            }
            else if (Field?.Value?.ValueInt != null)
            {
                selectedValue = Field?.Value?.ValueInt.ToString();
            }
            return selectedValue;
        }

        /// <summary>
        /// A limit of zero or less counts as unset, so the cell falls back to 50 characters; a
        /// limit of 200 is returned as 200.
        /// </summary>
        public int GetMaxCharLimit()
        {
            if (Field.MaximumCharLimit > 0)
            {
                return (int)Field.MaximumCharLimit;
            }
            else
            {
                return 50;
            }
        }

        /// <summary>
        /// A null placeholder becomes an empty string, so callers always get text.
        /// </summary>
        public string GetPlaceholder()
        {
            return Field.PlaceHolder ?? "";
        }
    }
}
