/*
 * Sets up an offline store from an online location, a createable flag and a progress updater, and
 * exposes its service reference, file path and media uploader storage.
 */
using LorreTra.ClientModel;
using LorreTra.ClientModel.Interfaces;
using ELTENOR.Library;
using System.Threading.Tasks;

namespace ELTENOR.Client
{
    public interface IClientOffline
    {
        Task<ClientResult> InitialiseOffline(ClientLocation onlineLocation, bool isCreateable, IProgressUpdater updater);

        string ServiceRef { get; }

        string FilePath { get; }

        IMediaUploaderStorage GetMediaUploaderStorage();
    }
}
