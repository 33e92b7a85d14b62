using System;
using ELTENOR.Sample;

namespace ELTENOR.AccuPowerProvider
{
    /// <summary>
    /// The AccuPower channels besides the forces: the three moment outputs of the calibration
    /// (X, Y, Z), the trigger and the counter of the frame.
    /// </summary>
    [Serializable]
    public class AccuPowerCustomComponents : ICustomComponents
    {
        private static readonly string[] HEADINGS = { "X", "Y", "Z", "Trigger", "Counter" };

        public AccuPowerCustomComponents(double customX, double customY, double customZ, double trigger, double counter)
        {
            Values = new[] { customX, customY, customZ, trigger, counter };
        }

        public string[] Names => HEADINGS;

        public double[] Values { get; }

        public ICustomComponents DeepCopy()
        {
            return new AccuPowerCustomComponents(Values[0], Values[1], Values[2], Values[3], Values[4]);
        }

        /// <summary>
        /// Divides the X, Y and Z outputs; the trigger and counter are kept.
        /// </summary>
        public static AccuPowerCustomComponents operator /(AccuPowerCustomComponents cmpts, double divisor)
        {
            return new AccuPowerCustomComponents(cmpts.Values[0] / divisor, cmpts.Values[1] / divisor, cmpts.Values[2] / divisor, cmpts.Values[3], cmpts.Values[4]);
        }
    }
}
