/*
 * Presents a consolidated audit field for its cell: the label, flags and options come from the
 * field itself, and the placeholder, mandatory flag, text, title and range come from the single
 * entry of its ConsolidatedForm. UpdateConsolidatedText writes the entered text back through
 * RealmManager.Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlteRix
{
    public class ConsolidatedTableViewModel
    {
        AuditDatafield Datafield;

        public ConsolidatedTableViewModel(AuditDatafield dataField)
        {
            this.Datafield = dataField;
        }
        public string GetTitle()
        {
            return Datafield.FieldLabel;
        }

        public string GetConsolidatedPlaceHolder()
        {
            return Datafield.ConsolidatedForm?.Field?.PlaceHolder;
        }

        /// <summary>
        /// Treats a missing form or entry as not mandatory.
        /// </summary>
        public bool IsConsolidatedMandatory()
        {
            return Datafield.ConsolidatedForm?.Field?.Mandatory ?? false;
        }

        public string GetConsolidatedTextValue()
        {
            return Datafield.ConsolidatedForm?.Field?.Value;
        }

        public string GetConsolidatedTitle()
        {
            return Datafield.ConsolidatedForm?.Field?.DisplayName;
        }

        public bool IsMandatory()
        {
            return Datafield.IsMandatory;
        }

        public bool IsReadOly()
        {
            return Datafield.ReadOnly;
        }

        public List<AuditOptions> GetOptions()
        {
            return Datafield.Options?.ToList();
        }

        public int GetConsolidatedTextRange()
        {
            // Uses the range maximum when present and otherwise 100, e.g. a Max of 60 limits input
            // to 60.
            return (int)(Datafield.ConsolidatedForm?.Field?.Range?.Max != null ? Datafield.ConsolidatedForm?.Field?.Range?.Max : 100);
        }

        public void UpdateConsolidatedText(string text)
        {
            var dataField = Datafield;
            // Creates the field's value object from the text when none exists, then writes the
            // text into the form entry; the form and its entry must exist.
            if (dataField.Value == null)
            {
                var auditValues = new AuditDatafieldValues(text);
                RealmManager.Update(() => dataField.Value = auditValues);
            }
            RealmManager.Update(() => dataField.ConsolidatedForm.Field.Value = text);
        }
    }
}
