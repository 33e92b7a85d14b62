using Prirarel.ForceDevice.Core;

namespace Prirarel.ForceDevice.Sdk
{
    /// <summary>
    /// Force of the primary sensor, one value in raw units of 0.5 N (as the DynaMo family streams
    /// force), written to force component 0.
    /// </summary>
    class MeasurementDecoderForcePrimary : MeasurementDecoderShort
    {
        private const double MEASURE_SCALE = 0.5;

        public MeasurementDecoderForcePrimary()
            : base(MeasurementType.ForcePrimary, 1)
        {
        }

        protected override void PopulateDeviceSample(short[] rawMeasure, ref DeviceSample deviceSample)
        {
            deviceSample.SetForceComponent(rawMeasure[0] * MEASURE_SCALE, 0);
        }
    }

    /// <summary>
    /// Force of the secondary sensor, written to force component 1.
    /// </summary>
    class MeasurementDecoderForceSecondary : MeasurementDecoderShort
    {
        private const double MEASURE_SCALE = 0.5;

        public MeasurementDecoderForceSecondary()
            : base(MeasurementType.ForceSecondary, 1)
        {
        }

        protected override void PopulateDeviceSample(short[] rawMeasure, ref DeviceSample deviceSample)
        {
            deviceSample.SetForceComponent(rawMeasure[0] * MEASURE_SCALE, 1);
        }
    }

    /// <summary>
    /// Acceleration including gravity, x, y and z in the same raw steps of 0.5 as the linear
    /// acceleration.
    /// </summary>
    class MeasurementDecoderIMUAcceleration : MeasurementDecoderShort
    {
        public MeasurementDecoderIMUAcceleration()
            : base(MeasurementType.IMUAcceleration, 3)
        {
        }

        protected override void PopulateDeviceSample(short[] rawMeasure, ref DeviceSample deviceSample)
        {
            deviceSample.IMUAcceleration = new[] { rawMeasure[0] * .5, rawMeasure[1] * .5, rawMeasure[2] * .5 };
        }
    }
}
