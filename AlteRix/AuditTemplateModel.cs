/*
 * Realm-stored audit template entry holding a numeric id and a name.
 */
using Realms;

namespace AlteRix
{
    public class AuditTemplateModel : RealmObject

    {
        public int id { get; set; }

        public string name { get; set; }
    }
}
