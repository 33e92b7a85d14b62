using LorreTra.ClientModel.Interfaces;

namespace LorreTra.ClientModel.Services
{
    /// <summary>
    /// An implementation of an <see cref="IMediaUploaderPath" /> that is a no path at all (no path action).
    /// </summary>
    public class NoMediaUploaderPath : IMediaUploaderPath
    {
        /// <summary>
        /// Null means no local path, so no path action is taken.
        /// </summary>
        public string BasePath => null;
    }
}
