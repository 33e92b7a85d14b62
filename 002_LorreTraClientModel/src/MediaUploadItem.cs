/*
 * Holds one video upload: the media fields of the item, the server-side id, upload address and
 * ETag, and progress tracked per block in BlockFlags. Copy duplicates everything with its own
 * BlockFlags array, while CopyStateTo and CopyState move only the progress part between items.
 */
using ELTENOR.Model;
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace LorreTra.ClientModel
{
    /// <summary>
    /// Model for vasking the upload of media (videos) when stored on the server.
    /// If the MediaId is empty this is a temporary item that has not yet been posted to the server.
    /// </summary>
    public class MediaUploadItem
    {
        #region IMediaItem 

        // from IMedia

        public Guid Id { get; set; }
        public DateTimeOffset Created { get; set; }
        public DateTimeOffset Modified { get; set; }
        public MediaClass MediaClass { get; set; }
        public string FilePath { get; set; }
        public long ContentLength { get; set; }
        public Guid RecordingId { get; set; }
        public Guid AthleteId { get; set; }
        public double StartTime { get; set; }
        public double? Duration { get; set; }
        public string Notes { get; set; }

        // plus

        public MediaUploadState State { get; set; }
        /// <summary>
        /// IsServerRecord needs both a non-empty MediaId and a non-blank UploadUri.
        /// </summary>
        public Guid MediaId { get; set; }
        public string UploadUri { get; set; }
        public DateTime? UploadUriExpires { get; set; }
        public string MediaETag { get; set; }

        // plus uploader specific stuff

        [IgnoreDataMember]
        public bool IsServerRecord { get { return (MediaId != Guid.Empty) && (!String.IsNullOrWhiteSpace(UploadUri)); } }



        public int AttemptCount { get; set; }
        public bool IsConverted { get; set; }
        public bool IsUploaded { get; set; }
        public bool IsCompleted { get; set; }
        public string ErrorMessage { get; set; }

        public int BlockSize { get; set; }
        /// <summary>
        /// One flag per block, true for a block counted as uploaded. Example: {true, false, true}
        /// gives TotalBlockCount 3 and UploadedBlockCount 2; a null array gives 0 for both.
        /// </summary>
        public bool[] BlockFlags { get; set; }

        /// <summary>
        /// IgnoreDataMember keeps these computed counts out of data-contract serialization; they
        /// are rebuilt from BlockFlags on each read.
        /// </summary>
        [IgnoreDataMember]
        public int TotalBlockCount { get { return BlockFlags?.Length ?? 0; } }
        [IgnoreDataMember]
        public int UploadedBlockCount { get { return BlockFlags?.Count(f => f) ?? 0; } }

        #endregion IMediaItem 

        /// <summary>
        /// Makes a copy with its own BlockFlags array.
        /// </summary>
        public MediaUploadItem Copy()
        {
            // Every field is copied by value except BlockFlags, which gets a new array so progress
            // marked on the copy leaves the original unchanged.
            return new MediaUploadItem()
            {
                Id = Id,
                Created = Created,
                Modified = Modified,
                MediaClass = MediaClass,
                FilePath = FilePath,
                ContentLength = ContentLength,
                RecordingId = RecordingId,
                AthleteId = AthleteId,
                StartTime = StartTime,
                Duration = Duration,
                Notes = Notes,

                State = State,
                MediaId = MediaId,
                UploadUri = UploadUri,
                UploadUriExpires = UploadUriExpires,

                MediaETag = MediaETag,
                AttemptCount = AttemptCount,
                IsConverted = IsConverted,
                IsUploaded = IsUploaded,
                IsCompleted = IsCompleted,
                ErrorMessage = ErrorMessage,
                BlockSize = BlockSize,
                BlockFlags = BlockFlags?.ToArray()
            };
        }
        /// <summary>
        /// Transfers only Modified, State, BlockSize and a new BlockFlags array. Identity, file and
        /// server fields of dest stay as they were, and a null dest is ignored.
        /// </summary>
        public void CopyStateTo(MediaUploadItem dest)
        {
            if (dest == null) return;

            dest.Modified = Modified;
            dest.State = State;

            dest.BlockSize = BlockSize;
            dest.BlockFlags = BlockFlags?.ToArray();
        }
        /// <summary>
        /// The result holds only those four fields; every other field keeps its default, such as
        /// Guid.Empty for Id.
        /// </summary>
        public MediaUploadItem CopyState() { var ret = new MediaUploadItem(); CopyStateTo(ret); return ret; }


        public override string ToString()
        {
            // Shows the server MediaId for server records and the local Id otherwise.
            return String.Format("Video {0} ({1}) from recording {2}, length {3} bytes, recorded {4}",
                IsServerRecord ? MediaId : Id, State, RecordingId, ContentLength, Created);
        }


    }
}
