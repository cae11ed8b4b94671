/*
 * Stores a task-list result in Realm, one object per Tag value.
 */
using System.Collections.Generic;
using Realms;

namespace AlteRix
{
    public class TaskListReponseModel : RealmObject
    {
       #region Members
        [Preserve]
        public string ResultType { get; set; }

        [Preserve]
        public string Message { get; set; }

        /// <summary>
        /// Get-only because Realm owns to-many lists: items are added to the existing list, not
        /// replaced by assigning a new one.
        /// </summary>
        [Preserve]
        public IList<ErrorsModel> Errors { get; }

        [Preserve]
        public IList<TaskListDetailsModel> TaskList { get; }

        [Preserve]
        public int RecordCount { get; set; }

        [PrimaryKey]
        [Preserve]
        public string Tag { get; set; }
        #endregion
    }
}
