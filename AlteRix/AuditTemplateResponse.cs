/*
 * Realm object keyed by Tag that holds a list of audit template entries.
 */
using System.Collections.Generic;
using Realms;

namespace AlteRix
{
    public class AuditTemplateResponse : RealmObject
    {

        public IList<AuditTemplateModel> JSON { get; }

        [PrimaryKey]
        public string Tag { get; set; }
    }
}
