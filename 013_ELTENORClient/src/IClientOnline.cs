/*
 * Online side: storage initialised with media uploader storage, factories for software update and
 * client identity requests, and the media uploader service.
 */
using LorreTra.ClientModel;
using LorreTra.ClientModel.Interfaces;
using ELTENOR.Model;
using System.Threading.Tasks;

namespace ELTENOR.Client
{
    public interface IClientOnline
    {
        /// <summary>
        /// IClientOffline.GetMediaUploaderStorage returns the very type this method takes.
        /// </summary>
        Task<ClientResult> InitialiseStorage(IMediaUploaderStorage mediaUploaderStorage);

        IClientRequest<SoftwareUpdate> CreateSoftwareUpdateRequest(string appId);

        IClientRequest<IClientIdentity> CreateClientIdentityRequest();

        IMediaUploaderService MediaUploaderService { get; }
    }
}
