/*
 * Wraps one TaskListDetailsModel as a read-only view model for a task list cell, passing the
 * task's and its record's fields through unchanged.
 */
using AlteRix;

namespace SYDALIX
{
    public class TaskListCellViewModel
    {
        #region Readonly Variables
        /// <summary>
        /// Set once in the constructor; every property reads it on each access, so model changes
        /// show through, and a null model makes every property throw.
        /// </summary>
        readonly TaskListDetailsModel model;
        #endregion

        #region Computed Properties
        public string TaskTitle => model.TaskTitle;
        public string TaskType => model.TaskType;
        public string TaskState => model.TaskState;
        public string TaskOwner => model.TaskOwner;
        public int TaskOwnerId => model.TaskOwnerId;
        public string TaskDate => model.TaskDate;
        public int RecordInternalId => model.RecordInternalId;
        public string RecordSequence => model.RecordSequence;
        public string RecordTitle => model.RecordTitle;
        public string RecordSubType => model.RecordSubType;
        public string RecordState => model.RecordState;
        public string RecordSubtypeMobileSupport => model.RecordSubtypeMobileSupport;
        #endregion

        #region Constructors
        public TaskListCellViewModel(TaskListDetailsModel model)
        {
            this.model = model;
        }
        #endregion
    }
}
