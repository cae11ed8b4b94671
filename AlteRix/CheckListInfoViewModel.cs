/*
 * Looks up a stored checklist by ID once, at construction. It returns that checklist's title and
 * protocol description, or empty strings when no checklist matches.
 */
using System.Linq;

namespace AlteRix
{
    public class CheckListInfoViewModel
    {
        AuditCheckListModel model;
        public CheckListInfoViewModel(int checklistId)
        {
            model = RealmManager.GetList<AuditCheckListModel>().Where(x => x.Id == checklistId.ToString()).ToList().FirstOrDefault();

        }
        public string GetTitle()
        {
            return model?.Title ?? "";
        }

        public string GetCheckListDescription()
        {
            return model?.ProtocolDescription ?? "";
        }
    }

}
