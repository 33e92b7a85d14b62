/*
 * Carries one sampling error: a message, an optional exception, a platform index that stays -1
 * when none is given, and a handler-settable flag for whether sampling was aborted, true unless
 * stated otherwise.
 */
using System;

namespace ELTENOR.Sample
{
    public class SamplingErrorEventArgs : EventArgs
    {
        #region PUBLIC PROPERTIES

        public int PlatformIdx { get; private set; } = -1;

        public string ErrorMessage { get; private set; }

        public Exception ErrorException { get; private set; }

        /// <summary>
        /// Sampling is aborted by default for exceptions
        /// </summary>
        public bool SamplingAborted { get; set; }
        #endregion

        public SamplingErrorEventArgs(string errMsg, Exception errException = null, int platformIdx = -1, bool samplingAborted = true)
        {
            ErrorMessage = errMsg;
            ErrorException = errException;
            PlatformIdx = platformIdx;
            SamplingAborted = samplingAborted;
        }

        public SamplingErrorEventArgs(SamplingErrorEventArgs args, int platformIdx = -1)
        {
            ErrorMessage = args.ErrorMessage;
            ErrorException = args.ErrorException;
            // The copy constructor takes the new platform index only when it is zero or more. For
            // example, -1 keeps args.PlatformIdx, while 2 replaces it.
            PlatformIdx = platformIdx >= 0 ? platformIdx : args.PlatformIdx;
            SamplingAborted = args.SamplingAborted;
        }
    }
}
