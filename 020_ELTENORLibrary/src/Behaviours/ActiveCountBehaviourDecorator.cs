/*
 * Wraps another behaviour and counts how many of its runs are in progress. Each overlapping call
 * adds one while it runs and removes one when it ends.
 */
using ELTENOR.Library.Interfaces;
using System;
using System.Threading.Tasks;

namespace ELTENOR.Library.Behaviours
{
    public class ActiveCountBehaviourDecorator : IBehaviour
    {
        #region Private Properties (2) 

        private Object Lock { get; }

        private IBehaviour Behaviour { get; }

        #endregion Private Properties

        #region Public Constructors (1) 

        public ActiveCountBehaviourDecorator(IBehaviour behaviour)
        {
            Lock = new Object();

            Behaviour = behaviour ?? throw new ArgumentNullException(nameof(behaviour));
        }

        #endregion Public Constructors

        #region Public Properties (1) 

        /// <summary>
        /// Goes up before the inner behaviour starts and down in the finally block, so a failed run
        /// still gives back its count. With two overlapping calls this reads 2, then 1, then 0.
        /// </summary>
        public int ActiveCount { get; private set; }

        #endregion Public Properties

        #region Public Methods (1) 

        public async Task BehaviourAsync()
        {
            lock (Lock)
            {
                ActiveCount++;
            }

            try
            {
                await Behaviour.BehaviourAsync().ConfigureAwait(false);
            }
            finally
            {
                lock (Lock)
                {
                    ActiveCount--;
                }
            }
        }

        #endregion Public Methods
    }
}
