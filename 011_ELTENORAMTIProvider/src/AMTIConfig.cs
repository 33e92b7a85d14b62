/*
 * Holds the AMTI provider settings, saved as indented JSON through Newtonsoft.Json, plus a small
 * display item for lists of plates. Serialize and Deserialize trace an error and return null
 * instead of throwing. IsEnabled is derived from the platform list and left out of the JSON.
 * DeepCopy builds a new config and copies each setting, with the platform list deep-copied so that
 * copies do not share it.
 */
using ELTENOR.Library;
using ELTENOR.Platform;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ELTENOR.AMTIProvider
{
    public class AMTIConfig : IDeepCopyable<AMTIConfig>, IProviderConfig
    {
        /// <summary>
        /// A non-empty list enables the provider via IsEnabled.
        /// </summary>
        public List<AMTIPlatformConfig> Platforms { get; set; } = new List<AMTIPlatformConfig>();
        /// <summary>
        /// Because Newtonsoft.Json builds the object with its initialisers, JSON without this
        /// property leaves it true.
        /// </summary>
        public bool IsStartFix { get; set; } = true; // 2021-07-08
        public int StartDelay { get; set; }
        public bool IsMetric { get; set; }
        public AMTIScaleEnum Scale { get; set; }
        public double ForceScale { get; set; }
        public double MomentScale { get; set; }
        public bool IsUseSensitivities { get; set; }

        public bool IsUseCOPOffsets { get; set; } // 2021-02-16: COP Shift
        public bool IsInvertCOPX { get; set; } // 2021-02-16: COP Shift
        public bool IsInvertCOPY { get; set; } // 2021-02-16: COP Shift

        [JsonIgnore]
        public bool IsEnabled { get { return Platforms.Count > 0; } }

        public void Validate()
        {
        }
        #region File Management

        public static TraceSource Trace { get { return PlatformTrace.Source; } }

        // 2021-04-12: IProviderConfig requires this method: serialize the provider
        public string Serialize()
        {
            return Serialize(this);
        }

        // Serialize the AMTIConfig object into a JSON string:
        public static string Serialize(AMTIConfig config)
        {
            try
            {
                return JsonConvert.SerializeObject(config, Formatting.Indented);
            }
            catch (Exception ex)
            {
                Trace.TraceError("Failure serialising AMTI configuration - {0}", ex.Message);
                return null;
            }
        }

        // Deserialize a JSON string to an AMTIConfig object: 
        //		data is a valid JSON string
        public static AMTIConfig Deserialize(string data)
        {
            // Null, empty or whitespace input returns null without tracing; malformed JSON is
            // traced and also gives null.
            if (string.IsNullOrWhiteSpace(data))
                return null;
            try
            {
                return JsonConvert.DeserializeObject<AMTIConfig>(data);
            }
            catch (Exception ex)
            {
                Trace.TraceError("Failure deserialising AMTI configuration - {0}", ex.Message);
                return null;
            }
        }
        #endregion
        public void DeepCopyTo(AMTIConfig copy)
        {
            // Only Platforms needs a deep copy here; every other member copied below is a value
            // type.
            copy.Platforms = Platforms.DeepCopy();
            copy.IsStartFix = IsStartFix;
            copy.StartDelay = StartDelay;
            copy.IsMetric = IsMetric;
            copy.Scale = Scale;
            copy.ForceScale = ForceScale;
            copy.MomentScale = MomentScale;
            copy.IsUseSensitivities = IsUseSensitivities;
            copy.IsUseCOPOffsets = IsUseCOPOffsets;
            copy.IsInvertCOPX = IsInvertCOPX;
            copy.IsInvertCOPY = IsInvertCOPY;
        }

        public AMTIConfig DeepCopy()
        {
            AMTIConfig copy = new AMTIConfig();
            DeepCopyTo(copy);
            return (copy);
        }
    }

    /// <summary>
    /// Immutable after construction; it pairs a plate id with its serial number and connection
    /// state for display.
    /// </summary>
    public class AMTIPlateItem
    {
        public string PlateId { get; private set; }
        public string SerialNumber { get; private set; }
        public bool IsConnected { get; private set; }

        public AMTIPlateItem(string plateId, string serialNumber, bool isConnected)
        {
            PlateId = plateId;
            SerialNumber = serialNumber;
            IsConnected = isConnected;
        }

        /// <summary>
        /// A null serial shows the "no plate selected" text, a disconnected plate shows its serial
        /// inside the not-connected text, and a connected plate shows just the serial.
        /// </summary>
        public override string ToString()
        {
            if (SerialNumber == null)
                return Properties.Resources.NO_PLATE_SELECTED;
            if (!IsConnected)
                return string.Format(Properties.Resources.NOT_CONNECTED, SerialNumber);
            return (SerialNumber);
        }
    }
}
