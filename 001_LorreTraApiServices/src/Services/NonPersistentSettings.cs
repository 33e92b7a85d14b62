/*
 * Keeps settings in memory only, storing each value as JSON text in a concurrent dictionary, so
 * values are lost when the process ends and every read deserializes a new object. A missing key or
 * any deserialization failure returns the caller's default, and setting a null value removes the
 * key.
 */
using System;
using System.Collections.Concurrent;
using ELTENOR.Library.Interfaces;
using Newtonsoft.Json;

namespace LorreTra.ApiServices.Services
{
    public class NonPersistentSettings : ISettings
    {
        private ConcurrentDictionary<string, string> _settings = new ConcurrentDictionary<string, string>();

        public TValue GetSettingValue<TValue>(string settingId, TValue defaultValue)
        {
            try
            {
                if (!_settings.TryGetValue(settingId, out var setting)) return defaultValue;

                return JsonConvert.DeserializeObject<TValue>(setting);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public void SetSettingValue<TValue>(string settingId, TValue value)
        {
            if (value == null)
            {
                _settings.TryRemove(settingId, out _);
            }
            else
            {
                var setting = JsonConvert.SerializeObject(value);
                _settings[settingId] = setting;
            }
        }
    }
}
