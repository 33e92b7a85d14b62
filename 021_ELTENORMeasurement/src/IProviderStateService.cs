/*
 * Declares a ProviderChanged event, a collection of provider enablers and a settable changed flag.
 */
using System;

namespace ELTENOR.Measurement
{
    public interface IProviderStateService
    {
        event EventHandler ProviderChanged;
        ProviderEnablerCollection ProviderEnablers { get; }

        bool IsProviderChanged { get; set; }
    }
}
