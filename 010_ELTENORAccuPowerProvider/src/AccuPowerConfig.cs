using System;
using ELTENOR.Platform;
using Newtonsoft.Json;

namespace ELTENOR.AccuPowerProvider
{
    /// <summary>
    /// AccuPower configuration, stored as JSON: the serial port (found and stored on the first
    /// initialisation when empty), the calibration file of each plate and the left/right assignment.
    /// </summary>
    public class AccuPowerConfig : IProviderConfig
    {
        public string PortName { get; set; }
        public string CalibrationFilePath { get; set; }
        public string SecondCalibrationFilePath { get; set; }
        public AccuPowerLeftRightEnum Assignment { get; set; }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// Gives null for blank or unreadable data.
        /// </summary>
        public static AccuPowerConfig Deserialize(string data)
        {
            if (string.IsNullOrWhiteSpace(data))
                return null;
            try
            {
                return JsonConvert.DeserializeObject<AccuPowerConfig>(data);
            }
            catch (Exception ex)
            {
                PlatformTrace.Source.TraceError("Failure deserialising AccuPower configuration - {0}", ex.Message);
                return null;
            }
        }
    }
}
