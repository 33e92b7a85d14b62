using System;

namespace ELTENOR.Model
{
    /// <summary>
    /// A software update offered for an application.
    /// </summary>
    public class SoftwareUpdate
    {
        public string AppId { get; set; }
        public string Version { get; set; }
        public DateTime ReleaseDate { get; set; }
        public string DownloadUrl { get; set; }

        public override string ToString() => $"{AppId} {Version}";
    }
}
