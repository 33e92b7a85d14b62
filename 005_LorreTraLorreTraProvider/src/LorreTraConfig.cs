/*
 * Holds the provider's settings. Most setters go through SetProperty for change notification. A
 * per-device map of enable flags is kept, keyed by type and serial. JSON conversion logs the error
 * and gives null when it fails. DeepCopyTo copies every setting, and Equals compares them all by
 * value, including the map's contents.
 */
using ELTENOR.Library;
using ELTENOR.Platform;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Prirarel.ForceDevice.Sdk;

namespace LorreTra.LorreTraProvider
{
    #region Class Definition

    /*
        class: LorreTraConfig
    */

    public class LorreTraConfig : BindableBase, IDeepCopyable<LorreTraConfig>, IProviderConfig
    {
        #region Constructors

        public LorreTraConfig() { }

        #endregion

        #region Properties

        public ConnectionFilter ConnectionFilter
        {
            get { return _connectionFilter; }
            set { SetProperty(ref _connectionFilter, value); }
        }

        /// <summary>
        /// This map is private, and JsonProperty makes it part of the JSON anyway, so enable flags
        /// survive Serialize and Deserialize.
        /// </summary>
        [JsonProperty]
        private Dictionary<string, bool> DeviceEnabled { get; } = new Dictionary<string, bool>();

        public double PlateWidth
        {
            get { return _plateWidth; }
            set { SetProperty(ref _plateWidth, value); }
        }

        public double PlateDepth
        {
            get { return _plateDepth; }
            set { SetProperty(ref _plateDepth, value); }
        }

        public string SerialPort
        {
            get { return _serialPort; }
            set { SetProperty(ref _serialPort, value); }
        }

        public int MaxBLEMultiComponentSampleFrequency
        {
            get { return _maxBLEMultiComponentSampleFrequency; }
            set { SetProperty(ref _maxBLEMultiComponentSampleFrequency, value); }
        }

        /// <summary>
        /// This is a plain auto-property, so unlike the other settings it raises no change
        /// notification when set.
        /// </summary>
        public bool DiscoverAllDeviceTypes { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// A device with no entry in the map counts as enabled, so new devices start enabled until
        /// SetDeviceEnabled records false.
        /// </summary>
        public bool IsDeviceEnabled(IForceDevice forceDevice) => DeviceEnabled.TryGetValue(DeviceLookupId(forceDevice), out var isEnabled) ? isEnabled : true;

        /// <summary>
        /// Adds the key, or overwrites it if the device already has a flag.
        /// </summary>
        public void SetDeviceEnabled(IForceDevice forceDevice, bool isEnabled) => DeviceEnabled[DeviceLookupId(forceDevice)] = isEnabled;

        public string Serialize() => Serialize(this);

        /// <summary>
        /// Gives null rather than throwing when serialisation fails, with the message traced as an
        /// error.
        /// </summary>
        public static string Serialize(LorreTraConfig config)
        {
            try
            {
                return JsonConvert.SerializeObject(config, Formatting.Indented);
            }
            catch (Exception ex)
            {
                PlatformTrace.Source.TraceError("Failure serialising LorreTra configuration - {0}", ex.Message);
                return null;
            }
        }

        public static LorreTraConfig Deserialize(string data)
        {
            // Null, empty or whitespace-only data gives null without parsing, as a JSON error
            // does, so callers must check for null.
            if (string.IsNullOrWhiteSpace(data))
                return null;

            try
            {
#pragma warning disable CA1031
                return JsonConvert.DeserializeObject<LorreTraConfig>(data);
#pragma warning restore CA1031
            }
            catch (Exception ex)
            {
                PlatformTrace.Source.TraceError("Failure deserialising LorreTra configuration - {0}", ex.Message);
                return null;
            }
        }

        public void DeepCopyTo(LorreTraConfig copy)
        {
            copy.ConnectionFilter = ConnectionFilter;
            // Clearing first stops the copy keeping keys it had that this config lacks.
            copy.DeviceEnabled.Clear();
            copy.DeviceEnabled.AddRange(DeviceEnabled);
            copy.PlateWidth = PlateWidth;
            copy.PlateDepth = PlateDepth;
            copy.SerialPort = SerialPort;
            copy.DiscoverAllDeviceTypes = DiscoverAllDeviceTypes;
            copy.MaxBLEMultiComponentSampleFrequency = MaxBLEMultiComponentSampleFrequency;
        }

        [SuppressMessage("Style", "IDE0019:Use pattern matching", Justification = "Clarity.")]
        public override bool Equals(object obj)
        {
            if (!(obj is LorreTraConfig config))
                return false;

            // Without an == overload this is a reference check, a shortcut for comparing an object
            // with itself.
            if (config == this)
                return true;

            // Equal counts plus an empty Except mean the maps match, since Except compares each
            // key and value. For example, {"X-1": true} against {"X-1": false} has equal counts,
            // but Except yields the pair, so the result is false.
            return config.ConnectionFilter == ConnectionFilter &&
                   config.DeviceEnabled.Count == DeviceEnabled.Count &&
                   !config.DeviceEnabled.Except(DeviceEnabled).Any() &&
                   config.PlateWidth == PlateWidth &&
                   config.PlateDepth == PlateDepth &&
                   config.SerialPort == SerialPort &&
                   config.DiscoverAllDeviceTypes == DiscoverAllDeviceTypes &&
                   config.MaxBLEMultiComponentSampleFrequency == MaxBLEMultiComponentSampleFrequency
                ;
        }

        public override int GetHashCode()
        {
            // xor is good enough for now...
            return ConnectionFilter.GetHashCode() ^
                DeviceEnabled.Aggregate(0, (total, next) => total ^ next.Key.GetHashCode() ^ next.Value.GetHashCode()) ^
                PlateWidth.GetHashCode() ^
                PlateDepth.GetHashCode() ^
                (SerialPort?.GetHashCode() ?? 0) ^
                DiscoverAllDeviceTypes.GetHashCode() ^
                MaxBLEMultiComponentSampleFrequency.GetHashCode()
                ;
        }

        public LorreTraConfig DeepCopy()
        {
            // Starts from a fresh config, so the copy's map begins empty and receives only this
            // config's entries.
            var copy = new LorreTraConfig();
            DeepCopyTo(copy);
            return copy;
        }

        /// <summary>
        /// Key is type and serial, for example "LorreTra-1234", so plates of different types that
        /// share a serial are kept apart.
        /// </summary>
        private static string DeviceLookupId(IForceDevice forceDevice)
        {
            return $"{forceDevice.DeviceInfo.DeviceType}-{forceDevice.DeviceInfo.SerialNumber}";
        }

        #endregion

        #region Fields

        /// <summary>
        /// Defaults are OnlyUSB, zero plate width and depth, no serial port, and a BLE frequency of
        /// 1000.
        /// </summary>
        private ConnectionFilter _connectionFilter = ConnectionFilter.OnlyUSB;
        private double _plateWidth;
        private double _plateDepth;
        private string _serialPort;
        private int _maxBLEMultiComponentSampleFrequency = 1000;

        #endregion
    }

    #endregion
}
