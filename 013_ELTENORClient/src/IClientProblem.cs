/*
 * A problem record: its type, the types it dismisses, whether it is individual or retryable, and
 * its local and master ids.
 */
using ELTENOR.Model;
using System;
using System.Collections.Generic;

namespace ELTENOR.Client
{
    public interface IClientProblem
    {
        ClientProblemType Type { get; }

        IEnumerable<ClientProblemType> DismissTypes { get; }

        Boolean IsIndividual { get; }

        EntityId LocalId { get; }

        EntityId MasterId { get; }

        Boolean IsRetry { get; }
    }
}
