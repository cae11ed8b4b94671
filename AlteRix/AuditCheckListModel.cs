/*
 * Realm object for one audit checklist row; it has no OptIn attribute, so Json.NET maps all its
 * public properties, each held as a string.
 */
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    public class AuditCheckListModel : RealmObject
    {
        public string Id { get; set; }

        public string Sequence { get; set; }

        public string Title { get; set; }

        public string LastUpdated { get; set; }

        public string ProtocolDescription { get; set; }
    }
}
