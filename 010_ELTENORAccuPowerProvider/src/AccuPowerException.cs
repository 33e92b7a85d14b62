using System;

namespace ELTENOR.AccuPowerProvider
{
    /// <summary>
    /// Raised for AccuPower platform failures.
    /// </summary>
    public class AccuPowerException : Exception
    {
        public AccuPowerException(string message) : base(message)
        {
        }
    }
}
