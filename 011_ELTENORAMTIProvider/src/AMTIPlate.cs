using System;
using ELTENOR.Sample;

namespace ELTENOR.AMTIProvider
{
    /// <summary>
    /// One AMTI plate: decodes its channels from the driver's data packets and holds its zero.
    /// A packet holds the samples in turn, each with the 8 channels of every device in device
    /// order: counter, Fx, Fy, Fz, Mx, My, Mz and trigger. Forces come in N and moments in N.m, or
    /// in lb and in-lb when the driver runs in English units.
    /// </summary>
    internal class AMTIPlate
    {
        private const int CH_FX = 1;
        private const int CH_MZ = 6;
        private const double N_PER_LB = 4.44822162;
        private const double NM_PER_INLB = 0.112984829;
        private const double MM_PER_IN = 25.4;

        /// <summary>
        /// Below this vertical force (N) there is no centre of pressure and it reads 0.
        /// </summary>
        private const double MIN_COP_FZ = 20;

        private readonly int _deviceIdx;
        private readonly int _deviceCount;
        private readonly AMTIConfig _config;
        private readonly double[] _zero = new double[6];

        public AMTIPlate(int deviceIdx, int deviceCount, string plateId, AMTIDevice device, AMTIConfig config)
        {
            _deviceIdx = deviceIdx;
            _deviceCount = deviceCount;
            PlateId = plateId;
            Device = device;
            _config = config ?? new AMTIConfig();
            // A plate needs its platform's calibration to give forces; an amplifier without one
            // gives none.
            PlatformOutput = string.IsNullOrEmpty(device.PlatformModelNumber) ? RecordingOutput.None
                : RecordingOutputs.AllCombined | RecordingOutput.CustomComponents;
            InitTare();
        }

        /// <summary>
        /// Gets the plate's identifier within the provider, its serial number made unique.
        /// </summary>
        public string PlateId { get; }

        public AMTIDevice Device { get; }

        public string SerialNumber => Device.SerialNumber;

        public AMTIProductType ProductType => Device.ProductType;

        public string ModelNumber => Device.PlatformModelNumber;

        public RecordingOutput PlatformOutput { get; }

        /// <summary>
        /// Gets the zero forces (the centre of pressure has no zero).
        /// </summary>
        public Force ZeroForce => new Force(_zero[2], _zero[0], _zero[1]);

        /// <summary>
        /// Gets the zero moments.
        /// </summary>
        public AMTICustomComponents ZeroComponents => new AMTICustomComponents(_zero[3], _zero[4], _zero[5]);

        public void InitTare()
        {
            Array.Clear(_zero, 0, _zero.Length);
        }

        /// <summary>
        /// Adds a sample to the zero sums; InitTare clears them and CompleteTare averages them.
        /// </summary>
        public void BufferTare(float[] packet, int sampleIdx)
        {
            var channels = _ReadChannels(packet, sampleIdx);
            for (int i = 0; i < _zero.Length; i++)
                _zero[i] += channels[i];
        }

        public void CompleteTare(int zeroSampleCount)
        {
            for (int i = 0; i < _zero.Length; i++)
                _zero[i] /= zeroSampleCount;
        }

        /// <summary>
        /// Tells whether all the plate's force and moment channels read exactly 0 throughout the
        /// packet, as they do while the amplifier zeroes itself.
        /// </summary>
        public bool IsPacketZero(float[] packet, int sampleCount)
        {
            for (int s = 0; s < sampleCount; s++)
            {
                int offset = _Offset(s);
                for (int ch = CH_FX; ch <= CH_MZ; ch++)
                {
                    if (packet[offset + ch] != 0)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Decodes the zeroed forces (N) and the centre of pressure (mm) of a sample.
        /// </summary>
        public Force DecodeData(float[] packet, int sampleIdx)
        {
            var c = _ZeroedChannels(packet, sampleIdx);
            double fx = c[0], fy = c[1], fz = c[2], mx = c[3], my = c[4];
            double copX = 0, copY = 0;
            if (Math.Abs(fz) >= MIN_COP_FZ)
            {
                // The moments are about the platform's origin, below the surface by the Z offset
                // when the offsets are used.
                double mm = LengthToMM(_config);
                double dz = _config.IsUseCOPOffsets ? Device.Offsets[2] * mm / 1000.0 : 0;
                copX = -(my + fx * dz) / fz * 1000.0;
                copY = (mx - fy * dz) / fz * 1000.0;
                if (_config.IsUseCOPOffsets)
                {
                    copX += Device.Offsets[0] * mm;
                    copY += Device.Offsets[1] * mm;
                }
            }
            return new Force(fz, fx, fy, _config.IsInvertCOPX ? -copX : copX, _config.IsInvertCOPY ? -copY : copY);
        }

        /// <summary>
        /// Decodes the zeroed moments (N.m) of a sample.
        /// </summary>
        public AMTICustomComponents DecodeCustomComponents(float[] packet, int sampleIdx)
        {
            var c = _ZeroedChannels(packet, sampleIdx);
            return new AMTICustomComponents(c[3], c[4], c[5]);
        }

        private int _Offset(int sampleIdx)
        {
            return (sampleIdx * _deviceCount + _deviceIdx) * AMTIPlatformProvider.CHANNELS_PER_DEVICE;
        }

        /// <summary>
        /// Reads Fx, Fy, Fz (N) and Mx, My, Mz (N.m).
        /// </summary>
        private double[] _ReadChannels(float[] packet, int sampleIdx)
        {
            int offset = _Offset(sampleIdx) + CH_FX;
            var channels = new double[6];
            for (int i = 0; i < channels.Length; i++)
            {
                channels[i] = packet[offset + i];
                if (!_config.IsMetric)
                    channels[i] *= i < 3 ? N_PER_LB : NM_PER_INLB;
            }
            return channels;
        }

        private double[] _ZeroedChannels(float[] packet, int sampleIdx)
        {
            var channels = _ReadChannels(packet, sampleIdx);
            for (int i = 0; i < channels.Length; i++)
                channels[i] -= _zero[i];
            return channels;
        }

        /// <summary>
        /// The factor from the driver's lengths to mm.
        /// </summary>
        internal static double LengthToMM(AMTIConfig config)
        {
            return config?.IsMetric == false ? MM_PER_IN : 1.0;
        }
    }
}
