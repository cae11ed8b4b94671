/*
 * Realm-persisted currency record holding a name, a numeric id and whether it is the default.
 */
using Newtonsoft.Json;

using Realms;

namespace AlteRix
{
    public class CurrenciesDetailModel : RealmObject
    {
        public string Name { get; set; }
        public int Id { get; set; }
        public bool IsDefault { get; set; }

        public CurrenciesDetailModel()
        {
        }
    }

}
