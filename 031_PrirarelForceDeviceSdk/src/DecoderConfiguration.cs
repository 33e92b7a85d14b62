/*
 * Builds a decoder for each measurement type and turns raw packet bytes into scaled values on a
 * DeviceSample. The short-based decoders hold the last raw values per instance. A full packet
 * replaces them with 16-bit readings, and a delta packet adds one signed byte to each. Each
 * subclass then scales the running values into its own DeviceSample field. A delta packet is
 * meaningful only after a full packet on the same decoder, because the stored values start at
 * zero. Decode methods return the index just past the bytes they read, so a caller can move
 * through several measurement blocks in one buffer.
 */
using System;
using Prirarel.ForceDevice.Core;

namespace Prirarel.ForceDevice.Sdk
{
    public static class MeasurementTypeExtensions
    {
        /// <summary>
        /// Any type whose byte value is from 1 through 16 counts as force.
        /// </summary>
        public static bool IsForce(this MeasurementType measurementType) => (byte)measurementType >= 1 && (byte)measurementType < 17;

        /// <summary>
        /// Each call returns a new decoder, so each one owns its own running delta state. Types not
        /// listed here return null.
        /// </summary>
        internal static IMeasurementDecoder CreateMeasurementDecoder(this MeasurementType measurementType)
        {
            switch (measurementType)
            {
                case MeasurementType.ForcePrimary: return new MeasurementDecoderForcePrimary();
                case MeasurementType.ForceSecondary: return new MeasurementDecoderForceSecondary();
                case MeasurementType.IMUQuaternions9DoF: return new MeasurementDecoderIMUQuaternions9DoF();
                case MeasurementType.IMUQuaternions6DoF: return new MeasurementDecoderIMUQuaternions6DoF();
                case MeasurementType.IMUAcceleration: return new MeasurementDecoderIMUAcceleration();
                case MeasurementType.IMULinearAcceleration: return new MeasurementDecoderIMULinearAcceleration();
                case MeasurementType.IMUMagnetometer: return new MeasurementDecoderIMUMagnetometer();
                case MeasurementType.IMUGyro: return new MeasurementDecoderIMUGyro();
                case MeasurementType.IMUAccuracy: return new MeasurementDecoderIMUAccuracy();
                default: return null;
            }
        }
    }

    /// <summary>
    /// Shared base for measurements sent as a fixed number of signed 16-bit values with optional
    /// one-byte deltas.
    /// </summary>
    abstract class MeasurementDecoderShort : IMeasurementDecoder
    {
        /// <summary>
        /// Running raw values that delta packets add to. The array starts at all zeros and its
        /// length is MeasurementCount.
        /// </summary>
        short[] _lastRawMeasure;

        public MeasurementType MeasurementType { get; private set; }
        public int MeasurementCount { get; private set; }
        public int FullPacketLength { get; private set; }
        public int DeltaPacketLength { get; private set; }

        public MeasurementDecoderShort(MeasurementType measurementType, int measurementCount)
        {
            this.MeasurementType = measurementType;
            this.MeasurementCount = measurementCount;
            // A full packet takes two bytes per value and a delta packet takes one. For example,
            // three values give 6 and 3 bytes.
            this.FullPacketLength = 2 * measurementCount;
            this.DeltaPacketLength = measurementCount;
            _lastRawMeasure = new short[measurementCount];
        }

        public int DataStreamPacketLength(bool isDelta) => isDelta ? DeltaPacketLength : FullPacketLength;

        public int DecodeFullPacket(byte[] packetData, int startIndex, ref DeviceSample deviceSample)
        {
            // The length check runs before any read, so a short buffer leaves the stored values
            // unchanged.
            if (packetData.Length < startIndex + FullPacketLength)
                throw new ArgumentException($"Compact full packet data for {MeasurementType} is incomplete");

            for (int c = 0; c < MeasurementCount; c++)
                _lastRawMeasure[c] = BitConverter.ToInt16(packetData, startIndex + 2 * c);

            PopulateDeviceSample(_lastRawMeasure, ref deviceSample);

            // Returns the next unread index so the caller can decode the next measurement block
            // from the same buffer.
            return startIndex + FullPacketLength;
        }

        public int DecodeDeltaPacket(byte[] packetData, int startIndex, ref DeviceSample deviceSample)
        {
            if (packetData.Length < startIndex + DeltaPacketLength)
                throw new ArgumentException($"Compact delta packet data for {MeasurementType} is incomplete");

            for (int c = 0; c < MeasurementCount; c++)
                _lastRawMeasure[c] += (sbyte)packetData[startIndex + c];

            PopulateDeviceSample(_lastRawMeasure, ref deviceSample);

            return startIndex + DeltaPacketLength;
        }

        /// <summary>
        /// The base does nothing, so a subclass that does not override this sets no sample field.
        /// </summary>
        protected virtual void PopulateDeviceSample(short[] rawMeasure, ref DeviceSample deviceSample) { }
    }

    class MeasurementDecoderIMUQuaternions9DoF : MeasurementDecoderShort
    {
        /// <summary>
        /// One raw unit is 0.0001, so a raw value of 10000 becomes 1.0.
        /// </summary>
        private const double MEASURE_SCALE = 0.0001;

        public MeasurementDecoderIMUQuaternions9DoF()
            : base(MeasurementType.IMUQuaternions9DoF, 3)
        {
        }

        protected override void PopulateDeviceSample(short[] rawMeasure, ref DeviceSample deviceSample)
        {
            deviceSample.IMUQuaternions9DoF = new[]
            {
                rawMeasure[0] * MEASURE_SCALE,
                rawMeasure[1] * MEASURE_SCALE,
                rawMeasure[2] * MEASURE_SCALE
            };
        }
    }

    class MeasurementDecoderIMUQuaternions6DoF : MeasurementDecoderShort
    {
        private const double MEASURE_SCALE = 0.0001;

        public MeasurementDecoderIMUQuaternions6DoF()
            : base(MeasurementType.IMUQuaternions6DoF, 3)
        {
        }

        protected override void PopulateDeviceSample(short[] rawMeasure, ref DeviceSample deviceSample)
        {
            deviceSample.IMUQuaternions6DoF = new[]
            {
                rawMeasure[0] * MEASURE_SCALE,
                rawMeasure[1] * MEASURE_SCALE,
                rawMeasure[2] * MEASURE_SCALE
            };
        }
    }

    class MeasurementDecoderIMUMagnetometer : MeasurementDecoderShort
    {
        public MeasurementDecoderIMUMagnetometer()
            : base(MeasurementType.IMUMagnetometer, 3)
        {
        }

        protected override void PopulateDeviceSample(short[] rawMeasure, ref DeviceSample deviceSample)
        {
            deviceSample.IMUMagnetometer = new[] { (double)rawMeasure[0], (double)rawMeasure[1], (double)rawMeasure[2] };
        }
    }

    class MeasurementDecoderIMULinearAcceleration : MeasurementDecoderShort
    {
        public MeasurementDecoderIMULinearAcceleration()
            : base(MeasurementType.IMULinearAcceleration, 3)
        {
        }

        protected override void PopulateDeviceSample(short[] rawMeasure, ref DeviceSample deviceSample)
        {
            // Raw units are halved, so a raw value of 100 becomes 50.0.
            deviceSample.IMULinearAcceleration = new[] { rawMeasure[0] * .5, rawMeasure[1] * .5, rawMeasure[2] * .5 };
        }
    }

    class MeasurementDecoderIMUGyro : MeasurementDecoderShort
    {
        public MeasurementDecoderIMUGyro()
            : base(MeasurementType.IMUGyro, 3)
        {
        }

        protected override void PopulateDeviceSample(short[] rawMeasure, ref DeviceSample deviceSample)
        {
            deviceSample.IMUGyro = new[] { (double)rawMeasure[0], (double)rawMeasure[1], (double)rawMeasure[2] };
        }
    }

    class MeasurementDecoderIMUAccuracy : MeasurementDecoderShort
    {
        public MeasurementDecoderIMUAccuracy()
            : base(MeasurementType.IMUAccuracy, 3)
        {
        }

        protected override void PopulateDeviceSample(short[] rawMeasure, ref DeviceSample deviceSample)
        {
            // Unpacks four values from three: the first raw value whole, the high and low bytes of
            // the second, and the high byte of the third. For example, a second raw value of
            // 0x0203 gives 2 and 3.
            deviceSample.IMUAccuracy = new ushort[]
            {
                (ushort)rawMeasure[0],
                (ushort)(rawMeasure[1] >> 8),
                (ushort)(rawMeasure[1] & 0xFF),
                (ushort)(rawMeasure[2] >> 8)
            };
        }
    }
}
