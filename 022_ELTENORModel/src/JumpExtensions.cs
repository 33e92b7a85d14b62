using System;
using System.Collections.Generic;
using System.Linq;

namespace ELTENOR.Model
{
    public static class JumpExtensions
    {
        /// <summary>
        /// Sorts jumps by date of recording.
        /// </summary>
        /// <param name="jumps">The list of jumps to sort.</param>
        /// <param name="ascending">TRUE to sort ascending; FALSE to sort descending.</param>
        public static void SortDateOfRecording(this List<Jump> jumps, bool ascending = true)
        {
            // List.Sort is unstable, so jumps with equal recording dates may come out in any
            // order. Every jump and its Metadata must be non-null.
            if (ascending)
                jumps.Sort((l, r) => l.Metadata.DateOfRecording.CompareTo(r.Metadata.DateOfRecording));
            else
                jumps.Sort((l, r) => r.Metadata.DateOfRecording.CompareTo(l.Metadata.DateOfRecording));
        }

        /// <summary>
        /// Returns a list of jump IDs, which are the unique IDs associated to each jump test.
        /// </summary>
        /// <param name="jumps">The jumps.</param>
        /// <returns>The list of jump Ids.</returns>
        public static List<Guid> JumpIds(this List<Jump> jumps)
        {
            // Keeps list order and duplicates; call after sorting if the ids must follow recording
            // date.
            return jumps.Select(j => j.Id).ToList();
        }

        /// <summary>
        /// Gets the boolean param with 1.0 representing TRUE and other values representing FALSE.
        /// </summary>
        /// <param name="jump">The jump.</param>
        /// <param name="paramId">The parameter id.</param>
        /// <param name="defaultValue">The default value if the parameter is missing.</param>
        /// <returns>TRUE if boolean parameter value == 1.0; FALSE otherwise.</returns>
        public static bool GetBoolParam(this Jump jump, Result paramId, bool defaultValue = false)
        {
            // A missing parameter and a parameter with no value both fall back to defaultValue.
            var val = jump.GetParam(paramId)?.Value;
            // Exact comparison: 0.999 or 2.0 read as FALSE, not as TRUE.
            return val.HasValue ? val.Value == 1.0 : defaultValue;
        }
    }
}
