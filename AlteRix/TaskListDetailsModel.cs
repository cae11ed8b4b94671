/*
 * Stores one task and the record it belongs to as a Realm object with no primary key of its own;
 * TaskListReponseModel holds these in its TaskList.
 */
using Realms;

namespace AlteRix
{
    public class TaskListDetailsModel : RealmObject
    {
        /// <summary>
        /// Preserve keeps each property from being removed when the linker trims members that plain
        /// code never references.
        /// </summary>
        [Preserve]
        public string TaskTitle { get; set; }
        [Preserve]
        public string TaskType { get; set; }
        [Preserve]
        public string TaskState { get; set; }
        [Preserve]
        public string TaskOwner { get; set; }
        [Preserve]
        public int TaskOwnerId { get; set; }
        [Preserve]
        public string TaskDate { get; set; }
        [Preserve]
        public int RecordInternalId { get; set; }
        [Preserve]
        public string RecordSequence { get; set; }
        [Preserve]
        public string RecordTitle { get; set; }
        [Preserve]
        public string RecordSubType { get; set; }
        [Preserve]
        public string RecordState { get; set; }
        [Preserve]
        public string RecordSubtypeMobileSupport { get; set; }



    }
}
