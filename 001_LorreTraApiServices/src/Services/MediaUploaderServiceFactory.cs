/*
 * Holds the storage, content, state and path dependencies and builds a new uploader service around
 * them for each API service passed in. The services it creates share those four objects, but each
 * has its own cancellation source and snapshot map.
 */
using System;
using LorreTra.ApiServices.Interfaces;
using LorreTra.ClientModel.Interfaces;

namespace LorreTra.ApiServices.Services
{
    public class MediaUploaderServiceFactory : IMediaUploaderServiceFactory
    {
        private IMediaUploaderStorage MediaUploaderStorage { get; }
        private IMediaUploaderContent MediaUploaderContent { get; }
        private IMediaUploaderState MediaUploaderState { get; }
        private IMediaUploaderPath MediaUploaderPath { get; }

        public MediaUploaderServiceFactory(
            IMediaUploaderStorage mediaUploaderStorage,
            IMediaUploaderContent mediaUploaderContent,
            IMediaUploaderState mediaUploaderState,
            IMediaUploaderPath mediaUploaderPath)
        {
            MediaUploaderStorage = mediaUploaderStorage ?? throw new ArgumentNullException(nameof(mediaUploaderStorage));
            MediaUploaderContent = mediaUploaderContent ?? throw new ArgumentNullException(nameof(mediaUploaderContent));
            MediaUploaderState = mediaUploaderState ?? throw new ArgumentNullException(nameof(mediaUploaderState));
            MediaUploaderPath = mediaUploaderPath ?? throw new ArgumentNullException(nameof(mediaUploaderPath));
        }

        /// <summary>
        /// Each call returns a separate instance, which stays subscribed to the shared storage
        /// Refresh and state Updated events until it is disposed.
        /// </summary>
        public IMediaUploaderService Create(ILorreTraApiService lorreTraApiService)
        {
            return new MediaUploaderService(MediaUploaderStorage, MediaUploaderContent, MediaUploaderState, MediaUploaderPath, lorreTraApiService);
        }
    }
}
