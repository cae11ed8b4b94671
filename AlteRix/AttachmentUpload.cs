/*
 * Plain holder, not stored in Realm, that tags an audit with an entity type and id; a null
 * Entity_Id becomes 0.
 */
using Newtonsoft.Json;
using Realms;

namespace AlteRix
{
    public class AttachmentUpload
    {
        public string Audit_Id { get; set; }
        public string EntityType { get; set; }
        public int Entity_Id { get; set; }


        public AttachmentUpload(string Audit_Id, int? Entity_Id, string EntityType)
        {
            this.Audit_Id = Audit_Id;
            this.Entity_Id = Entity_Id ?? 0;
            this.EntityType = EntityType;
        }
    }
}
