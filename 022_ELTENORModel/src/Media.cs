/*
 * Media holds a media item's descriptive metadata, its optional byte content and a
 * loading/availability state that is partly stored and partly derived. Setters go through
 * BindableBase helpers that also raise change notifications for the listed dependent properties,
 * so derived flags such as IsContent and DataState stay current for bound views. Content is
 * fetched lazily: reading IsContentLoaded sets IsContentRequested, which asks the loader given to
 * SetDataLoader to load by EntityId when no content is held. MergeLoad, Unload and DeepCopyTo move
 * or clear content, writing backing fields directly where notifications are then raised as one
 * batch.
 */
using System;
using System.Security.Cryptography;
using ELTENOR.Library;
using Newtonsoft.Json;

namespace ELTENOR.Model
{
    /// <summary>
    /// This represents a media file, usually an image or a video, for now.
    /// </summary>
    public class Media : BindableBase, INotifyRemoved
    {
        private EntityId _entityId;
        private string _contentType;
        private long _contentLength;
        private byte[] _content;
        /// <summary>
        /// Kept apart from _content so a hash can be known before the bytes are loaded.
        /// </summary>
        private string _contentHash;
        private string _contentUrl;
        private DateTime? _contentUrlExpires;
        private int _width;
        private int _height;
        private double _duration;
        private int _frameRate;
        private string _fileName;
        private string _notes;
        private DataState _dataState;

        private IEntityDataLoader _dataLoader;
        /// <summary>
        /// A one-way latch: once true, nothing in this class sets it back to false.
        /// </summary>
        private bool _isContentRequested;

        private EntityInfo _info;

        /// <summary>
        /// Entity ID of the media.
        /// </summary>
        [JsonIgnore]
        public EntityId EntityId
        {
            get { return _entityId; }
            protected set { SetPropertyWithDependants(ref _entityId, value, "Id", "EntityId"); }
        }

        // Refer to http://en.wikipedia.org/wiki/Internet_media_type for a list
        // of media types.

        public IEntityAccess Access { get; protected set; }
        /// <summary>
        /// With no Access set, the source type is None, which gives no availability bit in
        /// TransitionalDataState.
        /// </summary>
        public EntitySourceType SourceType() { return Access?.SourceType ?? EntitySourceType.None; }

        public string ContentType
        {
            get { return _contentType; }
            // IsContentDefined depends on this value, so the flags built on it are notified as
            // well.
            set { SetPropertyWithDependants(ref _contentType, value, "IsContentDefined,IsContent,IsContentLoaded,DataState", "ContentType"); }
        }

        public long ContentLength
        {
            get { return _contentLength; }
            set { SetPropertyWithDependants(ref _contentLength, value, "IsContentDefined,IsContent,IsContentLoaded,DataState", "ContentLength"); }
        }

        /// <summary>
        /// Both parts are needed: "image/png" with length 0, or length 1000 with a blank type, is
        /// not defined.
        /// </summary>
        public bool IsContentDefined { get { return !ContentType.IsEmptyOrWhiteSpace() && ContentLength > 0; } }

        [JsonIgnore]
        public byte[] Content
        {
            get { return _content; }
            set
            {
                // Reference comparison, so assigning the same array again skips the hash and
                // notifications.
                if (_content == value)
                    return;

                // The hash is built only when none is set yet, so replacing or clearing the bytes
                // later keeps the earlier hash.
                if (_contentHash == null)
                    _contentHash = BuildContentHash(value);

                SetPropertyWithDependants(ref _content, value, "IsContent,IsContentLoaded,DataState,ContentHash", "Content");
            }
        }

        public static string BuildContentHash(byte[] content)
        {
            if (content == null)
                return null;

            // SHA-1 over the whole array, Base32-encoded; null input gives null rather than a
            // hash.
            using (SHA1 sha1 = new SHA1CryptoServiceProvider())
                return Base32.ToBase32String(sha1.ComputeHash(content), false);
        }

        /// <summary>
        /// If the content has not yet been loaded, this uses the <see cref="_contentHash"/> that should have been set.
        /// </summary>
        public string ContentHash
        {
            // Blank values are stored as null by the setter, and the getter turns null into "", so
            // readers never see null.
            get { return _contentHash ?? ""; }
            set { SetProperty(ref _contentHash, value?.NullIfEmptyOrWhiteSpace(), "ContentHash"); }
        }

        /// <summary>
        /// Bytes alone are not enough: an array without a defined type and length does not count as
        /// content.
        /// </summary>
        public bool IsContent { get { return Content != null && Content.Length > 0 && IsContentDefined; } }

        /// <summary>
        /// If set, is a URL where the content can be downloaded, serverside.
        /// </summary>
        public string ContentUrl
        {
            get { return _contentUrl; }
            set { SetProperty(ref _contentUrl, value, "ContentUrl"); }
        }

        public DateTime? ContentUrlExpires
        {
            get { return _contentUrlExpires; }
            set { SetProperty(ref _contentUrlExpires, value, "ContentUrlExpires"); }
        }

        public int Width
        {
            get { return _width; }
            set { SetPropertyWithDependants(ref _width, value, "IsSized,IsVideo", "Width"); }
        }

        public int Height
        {
            get { return _height; }
            set { SetPropertyWithDependants(ref _height, value, "IsSized,IsVideo", "Height"); }
        }

        public bool IsSized { get { return Width > 0 && Height > 0; } }

        public double Duration
        {
            get { return _duration; }
            set { SetPropertyWithDependants(ref _duration, value, "IsVideo", "Duration"); }
        }

        public int FrameRate
        {
            get { return _frameRate; }
            set { SetPropertyWithDependants(ref _frameRate, value, "IsVideo", "FrameRate"); }
        }

        public bool IsVideo { get { return IsSized && Duration > 0 && FrameRate > 0; } }

        public string FileName
        {
            // Only the name part of the stored path is returned, e.g. "clips/a.png" gives "a.png";
            // FilePath gives the full value.
            get { return System.IO.Path.GetFileName(_fileName); }
            set { SetPropertyWithDependants(ref _fileName, value, "FilePath", "FileName"); }
        }

        public string FilePath { get { return _fileName; } }

        public string Notes
        {
            get { return _notes; }
            set { SetProperty(ref _notes, value, "Notes"); }
        }

        /// <summary>
        /// How the data was obtained.
        /// This is a "inherited"/transitional property.
        /// </summary>
        [JsonIgnore]
        public RegisterType RegisterType { get; set; }

        /// <summary>
        /// To be called when entity is being loaded with a data loader.
        /// </summary>
        public void SetDataLoader(IEntityDataLoader loader) { _dataLoader = loader; }

        public bool IsContentRequested
        {
            get { return _isContentRequested; }
            set
            {
                // Assigning false is ignored, and a second true is a no-op.
                if (!value || IsContentRequested)
                    return;

                // When content is already present the flag is set without calling the loader.
                if (Content == null)
                {
                    // With no loader the flag stays false, so a later read of IsContentLoaded
                    // tries again.
                    if (_dataLoader == null)
                        return;

                    _dataLoader.RequestLoadData(EntityId);
                }

                SetProperty(ref _isContentRequested, value, "IsContentRequested");
            }
        }

        public bool IsContentLoaded
        {
            get
            {
                // Reading this getter has a side effect: it triggers the load request before
                // reporting IsContent.
                IsContentRequested = true;
                return IsContent;
            }
        }

        public Media() { }

        public string Name
        {
            get
            {
                // E.g. "image/png", 1000 bytes, 800x600, file "a.png" gives "image/png, 1000
                // bytes, (800x600), a.png"; a blank type gives "media/unknown", and a type with
                // length 0 gives just the type.
                return (IsContentDefined ? string.Format("{0}, {1} bytes", ContentType, ContentLength) : ContentType.IsEmptyOrWhiteSpace() ? "media/unknown" : ContentType)
                    + (IsSized ? string.Format(", ({0}x{1}{2})", Width, Height, IsVideo ? string.Format(" x {0}s", Duration.RoundTo(Duration < 1 ? 3 : 1)) : "") : "")
                    + (FileName.IsEmptyOrWhiteSpace() ? "" : ", " + FileName);
            }
        }

        /// <summary>
        /// Entity metadata.
        /// </summary>
        public EntityInfo Info { get { return _info; } set { SetPropertyOnReferenceChange(ref _info, value, "Info"); } }

        /// <summary>
        /// Helper for view model.
        /// This is always false, a placeholder object would be represented by a separate type.
        /// </summary>
        public bool IsPlaceholder { get { return false; } }


        /// <summary>
        /// Data state, calculated from <see cref="Access"/> and members.
        /// </summary>
        private DataState TransitionalDataState
        {
            get
            {
                // Offline maps to AvailableLocal, Primary to AvailableMaster, any other source to
                // no availability bit; Loaded is added whenever IsContent holds.
                return ((DataState) (SourceType() == EntitySourceType.Offline ? DataState.AvailableLocal
                    : (SourceType() == EntitySourceType.Primary ? DataState.AvailableMaster : 0)))
                    | (IsContent ? DataState.Loaded : 0);
            }
        }

        /// <summary>
        /// Data state (state/error, availability, loading) of loadable parts).
        /// </summary>
        public DataState DataState
        {
            get
            {
                // Stored bits are combined with the derived ones on each read.
                DataState ds = (_dataState | TransitionalDataState);
                // Media without a defined type and length never reports Loaded or available,
                // whatever the stored bits say.
                if (!IsContentDefined)
                    ds &= ~(DataState.Loaded | DataState.Available);

                return ds;
            }
            // Only Basic, the two availability bits, Loading and LoadingFailed are stored; any
            // other bit passed in is dropped.
            set { SetProperty(ref _dataState, value & (DataState.Basic | DataState.AvailableLocal | DataState.AvailableMaster | DataState.Loading | DataState.LoadingFailed), "DataState"); }
        }

        /// <summary>
        /// Loading and LoadingFailed are kept mutually exclusive; a state carrying neither clears
        /// both.
        /// </summary>
        public void SetLoading(DataState dataState) { if (dataState.IsLoading()) { DataState = (_dataState | DataState.Loading) & ~DataState.LoadingFailed; } else if (dataState.IsLoadingFailed()) { DataState = (_dataState | DataState.LoadingFailed) & ~DataState.Loading; } else { DataState = _dataState & ~(DataState.Loading | DataState.LoadingFailed); } }
        /// <summary>
        /// With merge the new availability bits are added to the existing ones; without it they
        /// replace them; an input without availability clears them.
        /// </summary>
        public void SetAvailable(DataState dataState, bool merge) { if (dataState.IsAvailable()) { DataState = (DataState) ((merge ? (int) _dataState : (int) (_dataState & ~DataState.Available)) | (int) (dataState & DataState.Available)); } else { DataState = _dataState & ~DataState.Available; } }
        public bool MergeLoad(ILoadableEntity from, bool embedded)
        {
            // Already loaded media keeps its own data and reports success.
            if (DataState.IsLoaded())
                return true;

            // Only a Media source whose DataState is loaded can supply the data.
            if (!(from is Media source && source.DataState.IsLoaded()))
                return false;

            ContentType = source.ContentType;
            ContentLength = source.ContentLength;
            Width = source.Width;
            Height = source.Height;
            Duration = source.Duration;
            FrameRate = source.FrameRate;
            // FilePath is used so the full stored path, not just the name, is copied.
            FileName = source.FilePath;
            Notes = source.Notes;
            // Fields are written directly, bypassing the Content setter's hash logic, and the
            // notifications follow in one batch.
            _content = source.Content;
            _contentHash = source.ContentHash;
            OnPropertiesChanged("Content,IsContent,IsContentLoaded,DataState,ContentHash,IsContentRequested");
            return true;
        }

        /// <summary>
        /// Clears the content, if any.
        /// </summary>
        public bool Unload()
        {
            if (!IsContent)
                return false;

            // Goes through the setter so listeners are notified; the hash is kept.
            Content = null;
            return true;
        }


        protected Media DeepCopyTo(Media copy, bool copyContent, bool copyMembers)
        {
            // A null target yields null and nothing is copied.
            if (copy == null)
                return null;

            copy.EntityId = EntityId;

            if (copyMembers)
            {
                copy.ContentType = ContentType;
                copy.ContentLength = ContentLength;
                copy.Width = Width;
                copy.Height = Height;
                copy.Duration = Duration;
                copy.FrameRate = FrameRate;
                // FilePath keeps the full path, since FileName would drop the directory.
                copy.FileName = FilePath;
                copy.Notes = Notes;
            }

            // Info is shared by reference, not duplicated.
            copy.Info = Info;

            if (copyContent)
            {
                // The array reference is shared; the bytes are not duplicated.
                copy._content = Content;
                copy._contentHash = _contentHash;
                copy.OnPropertiesChanged("Content,IsContent,IsContentLoaded,DataState,ContentHash,IsContentRequested");
            }
            else
            {
                // Without content only the hash is carried over; a "" hash is stored as null by
                // the setter.
                copy.ContentHash = ContentHash;
            }

            // Only the stored bits are copied; the copy derives its other bits from its own Access
            // and content.
            copy.DataState = _dataState;
            return copy;
        }

        public event EventHandler Removed;
        /// <summary>
        /// Raises Removed with no arguments; nothing happens when there are no subscribers.
        /// </summary>
        public void NotifyRemoved() { Removed?.Invoke(this, EventArgs.Empty); }
    }
}
