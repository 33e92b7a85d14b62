using System;
using System.IO;
using Serilog;
using ELTENOR.Library;
using ELTENOR.Core;
using ELTENOR.Evaluation;

namespace ELTENOR.Client {
    /// <summary>
    /// Application-wide shared settings, kept in a settings folder under the local application data folder.
    /// </summary>
    public class ClientSharedSettings : FileSettings {
        static string SettingsFolder() {
            var documents = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string folder = Path.Combine(documents, "ELTENOR", "Settings");
            // Creates the folder on every call, which does nothing if it already exists, so the
            // base class always gets a folder that exists.
            Directory.CreateDirectory(folder);
            return folder;
        }
        public ClientSharedSettings()
            : base(SettingsFolder()) {
        }
    }
}
