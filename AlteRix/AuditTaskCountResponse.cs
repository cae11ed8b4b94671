using System.Collections.Generic;
using AlteRix;

using Realms;


namespace AlteRix
{
    /// <summary>
    /// Lacks the opt-in attribute used elsewhere, so Json.NET maps every public property here.
    /// </summary>
    public class AuditTaskCountResponse : RealmObject
    {
    
        public string ResultType { get; set; }
        public string Message { get; set; }

        public IList<ErrorsModel> Errors { get; }
        public int Supplier_Audit { get; set; }

        public int SCM_Task { get; set; }
        //For Realm database storage of entries, the tag is 
        //the primary key.
        [PrimaryKey]
        public string Tag { get; set; }

    }
}
