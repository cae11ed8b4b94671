/*
 * Represents one question row in an audit list. It holds a section and a field, reports one
 * display row unless collapsed, and builds a cell view model from the section.
 */
using Newtonsoft.Json.Linq;

namespace AlteRix
{
    public class AuditDataFieldItem : AuditBaseItem
    {
        public override AuditItemType Type => AuditItemType.Question;
        /// <summary>
        /// A collapsed item contributes zero rows to the list; otherwise it contributes exactly
        /// one.
        /// </summary>
        public override int RowCount => IsCollapsed ? 0 : 1;

        private bool _IsCollapsed;
        public override bool IsCollapsed
        {
            get { return _IsCollapsed; }
            set
            {
                _IsCollapsed = value;
            }
        }

        private DetailSectionModel Section;
        public DetailFieldsModel Field;
        public bool IsInvolvedInSearch;
        public long SubsectionId;

        public AuditDataFieldItem(DetailSectionModel section, DetailFieldsModel field)
        {
            Section = section;
            Field = field;
        }

        public AuditCreateCellViewModel GetQuestionsCellViewModel()
        {
            AuditCreateCellViewModel viewModel = new AuditCreateCellViewModel(Section);
            return viewModel;
        }
    }
}
