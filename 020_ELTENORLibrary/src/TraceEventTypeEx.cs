/*
 * Mirrors TraceEventType's numeric values and adds combined flags built on extra bits.
 */
using System;
using ELTENOR.Library.Utils;

namespace ELTENOR.Library
{
    [Flags]
    public enum TraceEventTypeEx
    {
        Critical = 1,
        Error = 2,
        Warning = 4,

        Information = 8,

        Verbose = 16,

        /// <summary>
        /// Composite flags share higher bits: 34 is 32 plus Error 2 and 40 is 32 plus Information
        /// 8; the Action pair uses 64 in the same way, and Cancel 136 is 128 plus 8.
        /// </summary>
        ImportantSuccess = 34,
        Success = 40,

        ImportantAction = 66,
        Action = 72,

        Cancel = 136,

        Start = 256,
        Stop = 512,
        Suspend = 1024,
        Resume = 2048,
        Transfer = 4096,
    }
}
