/*
 * Stores each setting as JSON in its own file under Folder, with the file named after the setting
 * id. A per-instance lock serializes reads and writes made through this object. A missing or
 * unreadable file yields the default value, and writing creates the folder first.
 */
using System;
using System.IO;
using ELTENOR.Library.Interfaces;
using Newtonsoft.Json;

namespace ELTENOR.Client
{
    /// <summary>
    /// Settings kept as one JSON file per setting id in a folder.
    /// </summary>
    public class FileSettings : ISettings
    {
        private readonly object _lock = new object();

        public string Folder { get; }

        public FileSettings(string folder)
        {
            Folder = folder ?? throw new ArgumentNullException(nameof(folder));
        }

        private string SettingPath(string settingId)
        {
            // Characters not allowed in file names become underscores. For example, both a:b and
            // a?b map to a_b.json.
            foreach (var c in Path.GetInvalidFileNameChars())
                settingId = settingId.Replace(c, '_');
            return Path.Combine(Folder, settingId + ".json");
        }

        public TValue GetSettingValue<TValue>(string settingId, TValue defaultValue = default)
        {
            lock (_lock)
            {
                var path = SettingPath(settingId);
                if (!File.Exists(path))
                    return defaultValue;
                try
                {
                    return JsonConvert.DeserializeObject<TValue>(File.ReadAllText(path));
                }
                catch (Exception)
                {
                    // Any read or parse failure returns the default instead of throwing.
                    return defaultValue;
                }
            }
        }

        public void SetSettingValue<TValue>(string settingId, TValue value)
        {
            lock (_lock)
            {
                // CreateDirectory does nothing when the folder already exists, so the first write
                // can create it.
                Directory.CreateDirectory(Folder);
                File.WriteAllText(SettingPath(settingId), JsonConvert.SerializeObject(value));
            }
        }
    }
}
