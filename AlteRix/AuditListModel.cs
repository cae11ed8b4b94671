/*
 * Persists one audit entry in Realm; Newtonsoft.Json maps its public properties by name, since
 * none opt in.
 */
using System.Collections.Generic;
using Realms;
using Newtonsoft.Json;

namespace AlteRix
{
    public class AuditListModel : RealmObject
    {
        [Preserve]
        public BasedAtModel Status { get; set; }

        [Preserve]
        public string DueDate { get; set; }

        [Preserve]
        public IList<BasedAtModel> OrganisationScopeLocation { get; }

        [Preserve]
        public int InternalId { get; set; }

        [Preserve]
        public string StartDate { get; set; }

        [Preserve]
        public string Title { get; set; }

        /// <summary>
        /// Stored as given, not derived from DueDate.
        /// </summary>
        [Preserve]
        public bool IsOverdue { get; set; }

        /// <summary>
        /// Getter-only like OrganisationScopeLocation, so items are added rather than the list
        /// being assigned.
        /// </summary>
        [Preserve]
        public IList<AuditDatafield> DataFields { get; }
    }
}
