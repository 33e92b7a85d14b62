/*
 * Bit flags choosing jump metadata parts; All covers every defined flag.
 */
using System;

namespace ELTENOR.ImportExport
{
    [Flags]
    public enum JumpMetadataJsonOutput
    {
        None = 0x00,
        All = 0xFFFF,
        JumpAthlete = 0x01,
        JumpAttributes = 0x02,
    }
}
