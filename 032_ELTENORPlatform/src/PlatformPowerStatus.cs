using System.Collections.Generic;

namespace ELTENOR.Platform
{
    /// <summary>
    /// Power status of a platform: the status of each plate, the status that stands for the
    /// whole platform, and the resulting state with its messages.
    /// </summary>
    public class PlatformPowerStatus
    {
        public PlatformPowerStatus(PowerStatus recommendedPowerStatus, List<PowerStatus> platePowerStatus, PowerState powerState, List<string> powerStateMessages)
        {
            RecommendedPowerStatus = recommendedPowerStatus;
            PlatePowerStatus = platePowerStatus ?? new List<PowerStatus>();
            PowerState = powerState;
            PowerStateMessages = powerStateMessages ?? new List<string>();
        }

        /// <summary>
        /// Gets the status standing for the whole platform (the worst of its plates).
        /// </summary>
        public PowerStatus RecommendedPowerStatus { get; }

        /// <summary>
        /// Gets the status of each plate.
        /// </summary>
        public List<PowerStatus> PlatePowerStatus { get; }

        public PowerState PowerState { get; }

        public List<string> PowerStateMessages { get; }

        public override string ToString()
        {
            var str = $"{PowerState}: {RecommendedPowerStatus}";
            return PowerStateMessages.Count > 0 ? $"{str} ({string.Join("; ", PowerStateMessages)})" : str;
        }
    }
}
