/*
 * Carries the ids of a new jump and its athlete as event data, set once in the constructor.
 */
using System;

using ELTENOR.Model;
using ELTENOR.Library.Utils;

namespace ELTENOR.Data
{
    public class NewJumpEventArgs : EventArgs
    {
        public Guid JumpId { get; private set; }

        public Guid AthleteId { get; private set; }

        public NewJumpEventArgs(Guid jumpId, Guid athleteId)
        {
            JumpId = jumpId;
            AthleteId = athleteId;
        }
    }
}
