using System;

using LorreTra.ClientModel;

namespace ELTENOR.Client
{
    /// <summary>
    /// Carries a problem raised by the client.
    /// </summary>
    public class ClientProblemEventArgs : EventArgs
    {
        public IClientProblem Problem { get; }

        public ClientProblemEventArgs(IClientProblem problem)
        {
            Problem = problem;
        }
    }
}
