/*
 * Runs the wrapped behaviour at most once per period. Calls that come sooner than Period after the
 * last run started return without doing anything.
 */
using ELTENOR.Library.Interfaces;
using System;
using System.Threading.Tasks;

namespace ELTENOR.Library.Behaviours
{
    public class PeriodicBehaviourProxy : IBehaviour
    {
        #region Private Properties (2) 

        private Object Lock { get; }

        private IBehaviour Behaviour { get; }

        #endregion Private Properties

        #region Public Constructors (1) 

        public PeriodicBehaviourProxy(TimeSpan period, IBehaviour behaviour)
        {
            Lock = new Object();

            Behaviour = behaviour ?? throw new ArgumentNullException(nameof(behaviour));

            Period = period;

            // Starting at DateTime.MinValue makes the first call always run.
            LastTime = DateTime.MinValue;
        }

        #endregion Public Constructors

        #region Public Properties (3) 

        public DateTime LastTime { get; private set; }

        /// <summary>
        /// Each read builds a new behaviour that clears LastTime, so the next call runs whatever
        /// the time.
        /// </summary>
        public IBehaviour ResetBehaviour => new ActionBehaviour(Reset);

        public TimeSpan Period { get; }

        #endregion Public Properties

        #region Private Methods (2) 

        /// <summary>
        /// LastTime is stamped before the behaviour runs, so the period is measured between starts.
        /// With a period of 5 s, calls at 0 s, 3 s and 6 s run, skip and run. The test and the
        /// stamp share one lock, so only one of two simultaneous callers gets through.
        /// </summary>
        private bool Check()
        {
            lock (Lock)
            {
                DateTime utcNow = DateTime.UtcNow;
                if (utcNow - LastTime < Period)
                {
                    return false;
                }

                LastTime = utcNow;
                return true;
            }
        }

        private void Reset()
        {
            lock (Lock)
            {
                LastTime = DateTime.MinValue;
            }
        }
        #endregion Private Methods

        #region Public Methods (1) 

        public async Task BehaviourAsync()
        {
            if (!Check())
            {
                return;
            }

            await Behaviour.BehaviourAsync().ConfigureAwait(false);
        }

        #endregion Public Methods
    }
}
