namespace ELTENOR.Platform
{
    /// <summary>
    /// Battery level of a plate. Lower values are worse, apart from <see cref="Empty"/> (no level
    /// known) and <see cref="Indeterminate"/> (level out of bounds), which give no reading.
    /// </summary>
    public enum PowerBatteryLevel
    {
        Empty = 0,
        Fault,
        Critical,
        /// <summary>
        /// Low battery.
        /// </summary>
        Log,
        Ok,
        Indeterminate,
    }

    /// <summary>
    /// Charger state of a plate. Lower values are worse, apart from <see cref="Indeterminate"/>
    /// (state not known).
    /// </summary>
    public enum PowerChargerState
    {
        Indeterminate = 0,
        Fault,
        /// <summary>
        /// Same as <see cref="Fault"/>.
        /// </summary>
        FaultedCharging = Fault,
        Paused,
        NotPresent,
        Present,
        Charging,
        SlowCharging,
        FastCharging,
    }

    /// <summary>
    /// Overall power state of a platform.
    /// </summary>
    public enum PowerState
    {
        OK = 0,
        Indeterminate,
        Warning,
        /// <summary>
        /// Same as <see cref="Warning"/>: every warning is about the battery.
        /// </summary>
        LowBattery = Warning,
        Error,
    }

    /// <summary>
    /// Power status of one plate.
    /// </summary>
    public class PowerStatus
    {
        public PowerStatus(int percentage, int estimatedMinutesRemaining, PowerBatteryLevel batteryLevel, PowerChargerState chargerState)
        {
            Percentage = percentage;
            EstimatedMinutesRemaining = estimatedMinutesRemaining;
            BatteryLevel = batteryLevel;
            ChargerState = chargerState;
        }

        /// <summary>
        /// Gets the battery charge in percent; negative when not known.
        /// </summary>
        public int Percentage { get; }

        public int EstimatedMinutesRemaining { get; }

        public PowerBatteryLevel BatteryLevel { get; }

        public PowerChargerState ChargerState { get; }

        public override string ToString()
        {
            return $"{Percentage}% {BatteryLevel}, charger {ChargerState}";
        }
    }
}
