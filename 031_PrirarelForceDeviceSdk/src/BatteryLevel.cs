/*
 * Battery reading of voltage, percentage and estimated minutes left, set only through the
 * constructor; minutes remaining defaults to -1 when not supplied.
 */
namespace Prirarel.ForceDevice.Sdk
{
    public class BatteryLevel
    {
        public short Voltage { get; private set; }
        public int Percentage { get; private set; }
        public int EstimatedMinutesRemaining { get; private set; }

        public BatteryLevel(short voltage, int percentage, int esimtatedMinutesRemaining = -1)
        {
            Voltage = voltage;
            Percentage = percentage;
            EstimatedMinutesRemaining = esimtatedMinutesRemaining;
        }
    }
}
