/*
 * Bit flags choosing trial output parts.
 */
using System;

namespace ELTENOR.ImportExport
{
    [Flags]
    public enum TrialJsonOutput
    {
        None = 0x00,
        All = 0xFFFF,
        /// <summary>
        /// AllV2 clears the DataPoints bit from All, giving 0xFFFE.
        /// </summary>
        AllV2 = All & ~DataPoints,
        DataPoints = 0x01,
        Results = 0x02
    }
}
