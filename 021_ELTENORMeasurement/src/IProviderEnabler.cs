/*
 * Declares one settable flag telling whether a provider is enabled.
 */
namespace ELTENOR.Measurement
{
    public interface IProviderEnabler
    {
        bool IsProviderEnabled { get; set; }
    }
}
