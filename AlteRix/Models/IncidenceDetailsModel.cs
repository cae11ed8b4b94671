/*
 * A key and name pair with no behaviour of its own.
 */
using AlteRix.Models.Incident;

namespace AlteRix.Models
{
    public class IncidenceDetailsModel
    {
        public string Key { get; set; }

        public string Name { get; set; }
    }
}
