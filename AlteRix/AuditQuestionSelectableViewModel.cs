/*
 * Holds the option cells for a tick box or radio question and keeps their selected flags in step
 * with the saved answer. Construction builds one cell view model per option.
 * UpdateForCellSelection then sets each flag by asking Delegate whether that option is saved.
 * SaveSelection updates the flags locally before passing the chosen option to Delegate to persist.
 */
using System;
using SQLite;
using System.Collections.Generic;
using System.Linq;
using Realms;

namespace AlteRix
{
    public class AuditQuestionSelectableViewModel
    {
        List<AuditQuestionOptions> QuestionOptions;
        public List<AuditQuestionSelectableCellViewModel> CellViewModels;
        QuestionType Type;
        public IAuditQuestionSelectableViewModel Delegate;
        public Dictionary<int, float> CellHeights = new Dictionary<int, float>();

        public int RowCount { get => QuestionOptions?.Count ?? default; }

        public AuditQuestionSelectableViewModel(List<AuditQuestionOptions> questionOptions, QuestionType type)
        {
            QuestionOptions = questionOptions;
            Type = type;
            // Options without an internal id get -1000 as their cell id.
            CellViewModels = QuestionOptions.Select(arg => new AuditQuestionSelectableCellViewModel() { Type = type, Text = arg.Text, QuestionOptionInternalId = arg.InternalId ?? -1000 }).ToList();
        }

        public AuditQuestionSelectableCellViewModel CellViewModel(int index)
        {
            return CellViewModels[index];
        }

        public void UpdateForCellSelection()
        {
            // Delegate must be assigned first; this check turns a missing one into an explicit
            // exception.
            if (Delegate == null)
            {
                throw new Exception("Please assign delegate before using this function");
            }
            // Select is lazy, so Count forces it to run, setting each cell's flag from the saved
            // answer.
            var count = CellViewModels.Select(item => item.IsCellSelected = Delegate.IsSelectionSaved(item.QuestionOptionInternalId)).Count();
        }

        public void clearSelection() {
            
            // Only radio and tick box cells are reset; for other types the flags are left as they
            // are.
            if (Type == QuestionType.RadioButton || Type == QuestionType.TickBox)
            {
                foreach (var viewModel in CellViewModels)
                {
                    viewModel.IsCellSelected = false;
                }
            }
        }
        
        /// <summary>
        /// Radio marks exactly the tapped cell as selected, while tick box flips only the tapped
        /// cell. The matching option, found by id, is then saved through Delegate and returned;
        /// other types save nothing and return null.
        /// </summary>
        public AuditQuestionOptions SaveSelection(AuditQuestionSelectableCellViewModel cellVM)
        {
            if (Type == QuestionType.RadioButton)
            {
                foreach (var viewModel in CellViewModels)
                {
                    viewModel.IsCellSelected = viewModel.QuestionOptionInternalId == cellVM.QuestionOptionInternalId;
                }
                // First requires an option with this id to exist among the question options.
                var option = QuestionOptions.First(item => item.InternalId == cellVM.QuestionOptionInternalId);
                Delegate.SaveRadioSelection(option);
                return option;
            }
            else if (Type == QuestionType.TickBox)
            {
                foreach (var viewModel in CellViewModels)
                {
                    if (viewModel.QuestionOptionInternalId == cellVM.QuestionOptionInternalId)
                    {
                        viewModel.IsCellSelected = !viewModel.IsCellSelected;
                    }
                }
                var option = QuestionOptions.First(item => item.InternalId == cellVM.QuestionOptionInternalId);
                Delegate.SaveTickBoxSelection(option);
                return option;
            }
            return null;
        }
    }

    public class AuditQuestionSelectableCellViewModel  {

        public QuestionType Type;
        public string Text;
        public bool IsCellSelected;
        public int QuestionOptionInternalId;


    }
}
