using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LorreTra.ClientModel;

namespace LorreTra.ApiServices.Interfaces
{
    /// <summary>
    /// Uploads the content of a media item to its upload address.
    /// </summary>
    public interface IMediaUploaderContent
    {
        Task<bool> UploadAsync(MediaUploadItem mediaUploadItem, IProgress<double> progress, IDictionary<string, string> metadata, CancellationToken cancellationToken);
    }
}
