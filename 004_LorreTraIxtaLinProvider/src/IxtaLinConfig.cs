namespace LorreTra.IxtaLinProvider
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using Newtonsoft.Json;

	using ELTENOR.Library;
	using ELTENOR.Platform;

	public class IxtaLinConfig : IDeepCopyable<IxtaLinConfig>, IProviderConfig
    {
        public List<IxtaLinPlatformConfig> Platforms { get; private set; } = new List<IxtaLinPlatformConfig>();

        /// <summary>
        /// Returns null when no entry matches and autoCreate is false. With autoCreate true, a new
        /// entry is appended to Platforms, so the list grows as a side effect.
        /// </summary>
        public IxtaLinPlatformConfig FindPlatformConfig(string deviceId, bool autoCreate = false)
        {
            if (String.IsNullOrWhiteSpace(deviceId))
            {
                throw new ArgumentNullException("A valid device id is required for IxtaLin platforms");
            }

            // If several entries share a device id, only the first one is ever returned or
            // updated.
            IxtaLinPlatformConfig config = Platforms.Where(p => p.DeviceId == deviceId).FirstOrDefault();
            if (config == null && autoCreate)
            {
                config = new IxtaLinPlatformConfig(deviceId);
                Platforms.Add(config);
            }
            return config;
        }

        public void SetPlatformConfig(IxtaLinPlatformConfig config)
        {
            if (String.IsNullOrWhiteSpace(config.DeviceId))
            {
                throw new ArgumentException("Invalid IxtaLin configuration - A valid device id is required");
            }

            if (config.Slope <= 0)
            {
                throw new ArgumentException("Invalid IxtaLin configuration - calibration slope must cannot be zero or negative");
            }

            // Values are copied into the stored entry, which is created if absent. The caller's
            // object is never placed in the list, so later changes to it do not leak into this
            // config.
            IxtaLinPlatformConfig platform = FindPlatformConfig(config.DeviceId, true);
            config.DeepCopyTo(platform);
        }

        public string Serialize()
        {
            return IxtaLinConfig.Serialize(this);
        }

        /// <summary>
        /// Returns null on failure instead of throwing, so callers must check for null before
        /// persisting.
        /// </summary>
        public static string Serialize(IxtaLinConfig config) 
        {
            try
            {
                return JsonConvert.SerializeObject(config, Formatting.Indented);
            }
            catch (Exception ex)
            {
                PlatformTrace.Source.TraceError("Failure serialising IxtaLin configuration - {0}", ex.Message);
                return null;
            }
        }

        public static IxtaLinConfig Deserialize(string data)
        {
            // Null, empty or whitespace input gives null, just like malformed JSON. The provider
            // answers both by starting from a fresh config.
            if (String.IsNullOrWhiteSpace(data))
            {
                return null;
            }
            try
            {
                return JsonConvert.DeserializeObject<IxtaLinConfig>(data);
            }
            catch (Exception ex)
            {
                PlatformTrace.Source.TraceError("Failure deserialising IxtaLin configuration - {0}", ex.Message);
                return null;
            }
        }

        public void DeepCopyTo(IxtaLinConfig copy)
        {
            // Replaces the target's list outright, so entries it held before are dropped rather
            // than merged.
            copy.Platforms = this.Platforms.DeepCopy<IxtaLinPlatformConfig>();
        }

        public IxtaLinConfig DeepCopy()
        {
            IxtaLinConfig copy = new IxtaLinConfig();
            this.DeepCopyTo(copy);
            return copy;
        }
    }
}
