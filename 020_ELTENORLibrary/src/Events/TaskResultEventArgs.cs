/*
 * Handlers add the tasks they start to these event arguments. The code that raised the event can
 * then await them all together or ask whether every one of them faulted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ELTENOR.Library.Events
{
    /// <summary>
    /// Provides data for an event whose handlers can report the tasks they started.
    /// </summary>
    public class TaskResultEventArgs : EventArgs
    {
        #region Private Properties (1) 

        /// <summary>
        /// Created only on the first non-null add, so it stays null while no task has been added.
        /// </summary>
        private List<Task> TaskResultList { get; set; }

        #endregion Private Properties

        #region Public Properties (2) 

        public IEnumerable<Task> TaskResults => TaskResultList?.AsEnumerable() ?? Enumerable.Empty<Task>();

        /// <summary>
        /// False when no task has been added. Otherwise true only if every added task has already
        /// faulted at the moment of reading.
        /// </summary>
        public bool AllTasksFaulted => TaskResultList?.All(t=>t.IsFaulted) ?? false;

        #endregion Public Properties

        #region Public Methods (2) 

        public void AddTaskResult(Task task)
        {
            if (task == null)
            {
                return;
            }

            if (TaskResultList == null)
            {
                TaskResultList = new List<Task>();
            }

            TaskResultList.Add(task);
        }

        public async Task WhenAllTaskResults()
        {
            if (TaskResultList == null)
            {
                return;
            }

            // If any task failed, the await rethrows the first exception.
            await Task.WhenAll(TaskResultList).ConfigureAwait(false);
        }

        #endregion Public Methods
    }
}
