using System;

namespace ELTENOR.Model
{
    public interface ICOPPointSource     // like force plates, can provide COP points for display
    {
        /// <summary>
        /// Raised with new centre-of-pressure points whenever the source receives them.
        /// </summary>
        event EventHandler<COPPointsReceivedEventArgs> COPPointsReceived;
    }
}
