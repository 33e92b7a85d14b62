using LorreTra.ClientModel.Interfaces;

namespace LorreTra.ClientModel.Services
{
    /// <summary>
    /// An implementation of an <see cref="IMediaUploaderPath" /> that maps to the specificed base local path.
    /// </summary>
    public class MediaUploaderPath : IMediaUploaderPath
    {
        /// <summary>
        /// Root local path for media files, kept as given without checks.
        /// </summary>
        public string BasePath
        {
            get;
        }

        public MediaUploaderPath(string basePath)
        {
            BasePath = basePath;
        }
    }
}
