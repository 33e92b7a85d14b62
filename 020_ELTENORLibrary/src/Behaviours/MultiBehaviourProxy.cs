/*
 * Holds an ordered list of behaviours and runs them one after another on each call, awaiting each
 * before starting the next. A failure does not stop the rest: every failure is collected and
 * thrown together once all have run. The list can be changed at any time under a lock, while each
 * run works on its own copy.
 */
using ELTENOR.Library.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ELTENOR.Library.Behaviours
{
    public class MultiBehaviourProxy : IBehaviour
    {
        #region Private Properties (3) 

        private Object Lock { get; }

        private List<IBehaviour> Behaviours { get; }

        /// <summary>
        /// When true, each await in BehaviourAsync resumes on the captured context.
        /// </summary>
        private bool SameThread { get; }

        #endregion Private Properties

        #region Public Constructors (2) 

        public MultiBehaviourProxy(bool sameThread = false)
        {
            Lock = new Object();

            Behaviours = new List<IBehaviour>();

            SameThread = sameThread;
        }

        public MultiBehaviourProxy(params IBehaviour[] behaviours)
            : this(false)
        {
            AddBehaviour(behaviours);
        }

        #endregion Public Constructors

        #region Public Methods (3) 

        public void AddBehaviour(params IBehaviour[] behaviours)
        {
            lock (Lock)
            {
                // Null entries and instances already in the list are skipped. The check uses
                // reference equality and is made as each item is added, so passing the same
                // instance twice in one call adds it once.
                if (behaviours != null)
                {
                    foreach (var behaviour in behaviours.Where(b => b != null && !Behaviours.Any(e => e == b)))
                    {
                        this.Behaviours.Add(behaviour);
                    }
                }
            }
        }

        public void RemoveBehaviour(params IBehaviour[] behaviours)
        {
            lock (Lock)
            {
                if (behaviours != null)
                {
                    foreach (var behaviour in behaviours.Where(b => b != null))
                    {
                        // Removes every occurrence by reference; instances that are not in the
                        // list are ignored.
                        Behaviours.RemoveAll(e => e == behaviour);
                    }
                }
            }
        }

        public async Task BehaviourAsync()
        {
            IBehaviour[] behaviours;
            lock (Lock)
            {
                // Copying under the lock lets other threads add or remove behaviours during a run
                // without changing the set that runs this time.
                behaviours = this.Behaviours.ToArray();
            }

            List<Exception> exceptions = null;
            foreach (var behaviour in behaviours)
            {
                try
                {
                    await behaviour.BehaviourAsync().ConfigureAwait(SameThread);
                }
                catch (Exception exception)
                {
                    if (exceptions == null)
                    {
                        exceptions = new List<Exception>();
                    }

                    exceptions.Add(exception);
                }
            }

            // With behaviours A, B and C where A and C fail, B still runs, and the caller gets one
            // AggregateException holding A's and C's exceptions in that order.
            if (exceptions != null)
            {
                throw new AggregateException(exceptions);
            }
        }

        #endregion Public Methods
    }
}
