/*
 * Realm-persisted department record with a name and id, plus get-only Realm lists of BaseItemTypes
 * for sub-departments and management systems.
 */
using System.Collections.Generic;
using Realms;

namespace AlteRix
{
    public class DepartmentDetailModel : RealmObject
    {
        public string Name { get; set; }
        public IList<BaseItemTypes> SubDepartments { get; }
        public IList<BaseItemTypes> ManagementSystems { get; }
        public int Id { get; set; }

        public DepartmentDetailModel()
        {
        }

    }
}
