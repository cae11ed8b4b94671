/*
 * Presents a question's answer options as dropdown rows and tracks the chosen row through
 * SelectedRow, exposing that option's text and internal id.
 */
using System;
using System.Collections.Generic;

namespace AlteRix
{
    /// The options of a question are converted into
    /// dropdown that is available

    public class DropDownViewModel
    {
        public List<AuditQuestionOptions> Options;
        public int QuestionId;

        public int RowCount
        {
            get { return Options.Count; }
        }

        public string DropDownSelectedText
        {
            // Yields null when nothing is selected or SelectedRow is out of range, e.g.
            // SelectedRow 3 with three options.
            get { return (SelectedRow > -1 && SelectedRow < Options.Count) ? Options[SelectedRow].Text : null; }
        }

        public int DropDownOptionInternalId
        {
            // Gives 0 when no valid row is selected and also when the selected option has no
            // InternalId.
            get { return (SelectedRow > -1 && SelectedRow < Options.Count) ? Options[SelectedRow].InternalId.GetValueOrDefault() : 0; }
        }

        /// <summary>
        /// -1 means no selection; both derived properties check this range first.
        /// </summary>
        public int SelectedRow = -1;

        public DropDownViewModel(List<AuditQuestionOptions> options, int questionId)
        {
            Options = options;
            QuestionId = questionId;
        }

        public string GetText(int index)
        {
            return Options[index].Text;
        }
    }
}
