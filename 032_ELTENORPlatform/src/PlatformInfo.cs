using ELTENOR.Sample;

namespace ELTENOR.Platform
{
    /// <summary>
    /// Information on one platform of a provider: its names, what it records, its plates and its
    /// latest zero and power status.
    /// </summary>
    public class PlatformInfo
    {
        /// <summary>
        /// Initialises a new instance.
        /// </summary>
        /// <param name="deviceId">The platform name (<see cref="Name"/>), e.g. the device name.</param>
        /// <param name="shortName">The serial number (<see cref="SerialNumber"/>).</param>
        /// <param name="name">The data source (<see cref="DataSource"/>): the provider name, then
        /// after ';' what identifies the device, used to find the plate model and stored with recordings.</param>
        /// <param name="recordingType">The platform type.</param>
        /// <param name="supportedOutputs">The outputs the platform can record.</param>
        /// <param name="plates">The plates of the platform, or null if not known.</param>
        public PlatformInfo(string deviceId, string shortName, string name, RecordingType recordingType, RecordingOutput supportedOutputs, IPlateInfo[] plates = null)
            : this(deviceId, shortName, name, recordingType, supportedOutputs, ConnectionType.None, plates)
        {
        }

        public PlatformInfo(string deviceId, string shortName, string name, RecordingType recordingType, RecordingOutput supportedOutputs, ConnectionType connectionType, IPlateInfo[] plates = null)
        {
            Name = deviceId;
            SerialNumber = shortName;
            DataSource = name;
            PlatformType = recordingType;
            PlatformOutput = supportedOutputs;
            ConnectionType = connectionType;
            Plates = plates;
        }

        /// <summary>
        /// Copies <paramref name="info"/> under another name.
        /// </summary>
        public PlatformInfo(string name, PlatformInfo info)
            : this(name, info.SerialNumber, info.DataSource, info.PlatformType, info.PlatformOutput, info.ConnectionType, info.Plates)
        {
            CurrentZero = info.CurrentZero;
            PowerStatus = info.PowerStatus;
        }

        public string Name { get; }

        public string SerialNumber { get; }

        public string DataSource { get; }

        public RecordingType PlatformType { get; }

        public RecordingOutput PlatformOutput { get; }

        public ConnectionType ConnectionType { get; }

        public IPlateInfo[] Plates { get; }

        public int PlateCount => Plates?.Length ?? 0;

        /// <summary>
        /// Gets or sets the zero (tare) values of the platform; null until zeroed.
        /// </summary>
        public SamplePoint CurrentZero { get; set; }

        /// <summary>
        /// Gets or sets the latest power status; null if not known.
        /// </summary>
        public PlatformPowerStatus PowerStatus { get; set; }

        public override string ToString()
        {
            return $"{Name} [{PlatformType}]";
        }
    }
}
