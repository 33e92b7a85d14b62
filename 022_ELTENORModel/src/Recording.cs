using System;
using System.Collections.ObjectModel;
using System.Linq;
using ELTENOR.Library;
using ELTENOR.Sample;
using Newtonsoft.Json;

namespace ELTENOR.Model
{
    /// <summary>
    /// Recording information and extents.
    /// </summary>
    public class Recording : BindableBase, ILoadableEntity, INotifyCopy, INotifyRemoved
    {
        private EntityId _entityId;
        private EntityLink<Athlete> _athlete = null;
        private DateTime _recorded = default(DateTime);
        private short _recordedOffset = 0;
        private string _recordedTimezone = string.Empty;
        private string _recordingInfo = string.Empty;
        private string _dataSource = string.Empty;
        private RecordingType _recordingType = 0;
        private RecordingOutput _recordingOutput;
        private int _samplingFrequency = 0;
        private double _duration = 0;
        private bool _isGenerated = false;
        private DataState _dataState;

        private RecordingFile _file;

        /// <summary>
        /// Entity information.
        /// </summary>
        private EntityInfo _info;

        /// <summary>
        /// List of tests for which the recording comes.
        /// </summary>
        public ObservableCollection<EntityLink> Tests { get; } = new ObservableCollection<EntityLink>();


        /// <summary>
        /// Entity ID of the recording.
        /// </summary>
        [JsonIgnore]
        public EntityId EntityId
        {
            get { return _entityId; }
            private set { SetPropertyWithDependants(ref _entityId, value, "Id", "EntityId"); }
        }

        public EntityType Entity { get { return EntityType.Recording; } }

        /// <summary>
        /// ID of the recording.
        /// </summary>
        public Guid Id
        {
            // Reads as Guid.Empty while no EntityId has been set.
            get { return EntityId?.Id ?? Guid.Empty; }
            set { EntityId = EntityId.FromValue(Entity, value); }
        }

        /// <summary>
        /// The record access information.
        /// This doubles as a flag for "transitional" event registration.
        /// </summary>
        [JsonIgnore]
        public IEntityAccess Access { get; private set; }

        /// <summary>
        /// Sets the access information and updates the links with it.
        /// </summary>
        public void SetAccess(IEntityAccess access, bool keepDirect)
        {
            // Access is assigned before the links are rebuilt, so that both the links and this
            // entity's derived state use the new access.
            Access = access;
            Athlete = Athlete?.UpdateCopy(access, keepDirect, false);
            // The projection is materialized with ToList before CopyRange because it enumerates
            // Tests, the collection being replaced.
            Tests.CopyRange(Tests.Select(test => test?.UpdateCopy(access, keepDirect, false)).ToList());
        }

        public string Name { get { return RecordedLocal.ToString("G") + " - " + RecordingType.ToValueString(""); } }
        /// <summary>
        /// Duration is shown with one decimal (2.46 s gives "2.5s"). The athlete part is added only
        /// for a named athlete.
        /// </summary>
        public string FullName { get { return string.Format("{0} - {1} at {2}Hz for {3:0.0}s{4}", RecordedLocal.ToString("G"), RecordingType.ToValueString(""), SamplingFrequency, Duration, Athlete?.IsNamed == true ? " by " + Athlete.FullName : ""); } }
        public string InfoName { get { return string.Format("{0} - {1} at {2}Hz for {3:0.0}s by athlete {4}{5}", RecordedLocal.ToString("G"), RecordingType.ToValueString(""), SamplingFrequency, Duration, Athlete?.Id, _file == null ? "" : string.Format(" - {0} bytes", _file.Length)); } }
        public override string ToString() { return EntityExtensions.EntityToString(this, true, true); }


        public IEntityLink Owner { get { return Athlete; } }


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
        /// Whether or not the recording is "artificially" generated, eg. interpolated.
        /// Main rationale: to allow knowledge of whether import is subject to rule of one.
        /// Source analysis during processing should exclude prototypes.
        /// </summary>
        public bool IsGenerated { get { return _isGenerated; } set { SetProperty(ref _isGenerated, value, "IsGenerated"); } }

        /// <summary>
        /// How the data was obtained.
        /// This is a "inherited"/transitional property.
        /// </summary>
        [JsonIgnore]
        public RegisterType RegisterType { get; set; }


        /// <summary>
        /// Data state, calculated from <see cref="Access"/> and members.
        /// </summary>
        /// <remarks>
        /// The idea is to avoid replicating data state and to have parent entity (test that contains the recording
        /// data) handle this instead, so that a recording is only loaded with file data. Hence, a recording itself
        /// does not provide any "offline source", just its links.
        /// 
        /// A possible alternative is default serialization/loaded data state into already loaded, which, is not
        /// possible on a "central" loader basis, because "synchronous" implementation will from whatever
        /// source return data directly instead of path through loaded->query->loaded... stack.
        /// </remarks>
        private DataState TransitionalDataState
        {
            get
            {
                // Loaded is derived only from the presence of a file, because a zero-length file
                // is stored as null.
                return ((DataState) (this.SourceType() == EntitySourceType.Offline ? DataState.AvailableLocal
                    : (this.SourceType() == EntitySourceType.Primary ? DataState.AvailableMaster : 0)))
                    | (_file != null ? DataState.Loaded : 0);
            }
        }

        /// <summary>
        /// Data state (state/error, availability, loading) of loadable parts).
        /// </summary>
        public DataState DataState
        {
            // Unlike Media, no flags are removed here; the stored bits are always reported.
            get { return _dataState | TransitionalDataState; }
            // Loaded cannot be stored through this setter; only the listed flags are kept.
            set { SetProperty(ref _dataState, value & (DataState.Basic | DataState.AvailableLocal | DataState.AvailableMaster | DataState.Loading | DataState.LoadingFailed), "DataState"); }
        }

        /// <summary>
        /// This keeps it all.
        /// </summary>
        private DataState FullDataState
        {
            // Stores every flag unmasked, Loaded included, and raises the same DataState
            // notification.
            get { return _dataState; }
            set { SetProperty(ref _dataState, value, "DataState"); }
        }

        public void SetLoading(DataState dataState) { if (dataState.IsLoading()) { DataState = (_dataState | DataState.Loading) & ~DataState.LoadingFailed; } else if (dataState.IsLoadingFailed()) { DataState = (_dataState | DataState.LoadingFailed) & ~DataState.Loading; } else { DataState = _dataState & ~(DataState.Loading | DataState.LoadingFailed); } }
        public void SetAvailable(DataState dataState, bool merge) { if (dataState.IsAvailable()) { DataState = (DataState) ((merge ? (int) _dataState : (int) (_dataState & ~DataState.Available)) | (int) (dataState & DataState.Available)); } else { DataState = _dataState & ~DataState.Available; } }


        /// <summary>
        /// Obtains a copy of this entity with only the specified members set.
        /// </summary>
        public IEntity CopyEntity(EntityPart part = EntityPart.Members | EntityPart.Attributes | EntityPart.Embedded | EntityPart.Data) { return CopyToEntity(new Recording(), part); }

        /// <summary>
        /// Obtains a copy of this entity with only the specified members set.
        /// </summary>
        protected IEntity CopyToEntity(IEntity entity, EntityPart part = EntityPart.Members | EntityPart.Attributes | EntityPart.Embedded | EntityPart.Data)
        {
            // Test links are always copied. A target that is not a Recording yields null.
            return DeepCopyTo(entity as Recording, true, part.HasFlag(EntityPart.Data), part.HasFlag(EntityPart.Members), part.HasFlag(EntityPart.State), part.HasFlag(EntityPart.Notify));
        }

        /// <summary>
        /// Sets this (assumed init'ed) entity with only the specified members from input entity.
        /// </summary>
        public bool CopyFromEntity(IEntity entity, EntityPart part = EntityPart.Members | EntityPart.Attributes | EntityPart.Embedded | EntityPart.Data) { return (entity as Recording)?.CopyToEntity(this, part) != null; }

        public bool MergeLoad(ILoadableEntity from, bool embedded)
        {
            if (DataState.IsLoaded())
                return true;

            // Only the file reference is taken from the source; members are left untouched.
            if (!(from is Recording recording && recording.IsLoaded()))
                return false;

            File = recording.File;
            return true;
        }

        /// <summary>
        /// Clears the loaded recording value and file.
        /// </summary>
        public bool Unload()
        {
            if (!DataState.IsLoaded())
                return false;

            File = null;
            return true;
        }

        public EntityLink<Athlete> Athlete
        {
            get { return _athlete; }
            set
            {
                // Only athlete links are accepted; null clears the link.
                if (value != null && value.Entity != EntityType.Athlete)
                    throw new ArgumentException(ModelResources.EntityType.Recording.Capital + " " + ModelResources.EntityType.Athlete.Lower + " link cannot be of type '" + value.Entity.ToValueString("") + "'");

                SetPropertyWithDependants(ref _athlete, value, "AthleteId,Owner,FullName,InfoName", "Athlete");
            }
        }
        public Guid AthleteId { get { return _athlete?.Id ?? Guid.Empty; } }

        public DateTime Recorded
        {
            get { return _recorded; }
            private set { SetPropertyWithDependants(ref _recorded, value, "RecordedLocal,RecordedViewer,Name,FullName,InfoName", "Recorded"); }
        }
        public short RecordedOffset
        {
            get { return _recordedOffset; }
            private set { SetPropertyWithDependants(ref _recordedOffset, value, "RecordedLocal,Name,FullName,InfoName", "RecordedOffset"); }
        }
        /// <summary>
        /// RecordedLocal uses the offset stored at recording time, while RecordedViewer uses the
        /// viewing machine's time zone.
        /// </summary>
        public DateTime RecordedLocal { get { return Recorded.UtcToLocal(RecordedOffset); } }
        public DateTime RecordedViewer { get { return Recorded.ToLocalTime(); } }
        public string RecordedTimezone { get { return _recordedTimezone; } private set { SetProperty(ref _recordedTimezone, value ?? string.Empty, "RecordedTimezone"); } }

        /// <summary>
        /// Local time from UTC, so won't neccessarily be the recorded time at origin, but time of jump for import
        /// (which might be the recorded time, unless time is from another timezone).
        /// Respective timezone and offset are taken from local [target] system.
        /// </summary>
        public void SetRecordedUtc(DateTime utc)
        {
            Recorded = utc;
            RecordedOffset = (short) DateTimeExtensions.GetLocalOffset(utc);
            // StandardName is stored even when daylight saving time is in effect.
            RecordedTimezone = System.TimeZoneInfo.Local.StandardName;
        }

        /// <summary>
        /// Recorded from source apparatus.
        /// </summary>
        public void SetRecorded(DateTimeOffset dateAndTime, string tz)
        {
            Recorded = dateAndTime.UtcDateTime;
            // The offset is kept in whole minutes, so +02:00 is stored as 120.
            RecordedOffset = (short) dateAndTime.Offset.TotalMinutes;
            RecordedTimezone = tz;
        }

        /// <summary>
        /// Alternative for copying recorded data.
        /// </summary>
        public void CopyRecorded(Recording src)
        {
            Recorded = src.Recorded;
            RecordedOffset = src.RecordedOffset;
            RecordedTimezone = src.RecordedTimezone;
        }
        
        /// <summary>
        /// Alternative for copying recorded data.
        /// </summary>
        public void SetRecordedFromJump(Jump jump)
        {
            Recorded = jump.Metadata.Recorded;
            RecordedOffset = jump.Metadata.RecordedOffset;
            RecordedTimezone = jump.Metadata.RecordedTimezone;
        }

        public string RecordingInfo { get { return _recordingInfo; } set { SetProperty(ref _recordingInfo, value ?? string.Empty, "RecordingInfo"); } }

        public string DataSource { get { return _dataSource; } set { SetProperty(ref _dataSource, value ?? string.Empty, "DataSource"); } }
        public RecordingType RecordingType { get { return _recordingType; } set { SetPropertyWithDependants(ref _recordingType, value, "Name,FullName,InfoName", "RecordingType"); } }
        public RecordingOutput RecordingOutput { get { return _recordingOutput; } set { SetProperty(ref _recordingOutput, value, "RecordingOutput"); } }

        public int SamplingFrequency { get { return _samplingFrequency; } set { SetPropertyWithDependants(ref _samplingFrequency, value, "FullName,InfoName", "SamplingFrequency"); } }
        public double Duration { get { return _duration; } set { SetPropertyWithDependants(ref _duration, value, "FullName,InfoName", "Duration"); } }


        public RecordingFile File
        {
            get { return _file; }
            set
            {
                // A zero-length file is stored as null, so it never counts as loaded.
                if (value != null && value.Length == 0)
                    value = null;

                // DataState is notified only when the file reference actually changes.
                if (SetPropertyOnReferenceChange(ref _file, value, "File"))
                    OnPropertyChanged("DataState");
            }
        }


        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        private Recording() { }

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public Recording(Guid id) { Id = id; }


        public Recording DeepCopyTo(Recording copy, bool copyTestLinks = true, bool copyPoints = true, bool copyMembers = true, bool copyState = false, bool notify = false)
        {
            if (copy == null)
                return null;

            // CopyBegin and CopyEnd bracket the whole copy, so listeners can treat the
            // intermediate property changes as one update.
            if (notify)
                copy.NotifyCopyBegin();

            copy.EntityId = EntityId;
            copy.Access = Access;

            if (copyMembers)
            {
                // The athlete link is rebuilt against the source Access, with direct references
                // kept.
                copy.Athlete = Athlete?.UpdateCopy(Access, true, false);
                copy.Recorded = Recorded;
                copy.RecordedOffset = RecordedOffset;
                copy.RecordedTimezone = RecordedTimezone;
                copy.RecordingInfo = RecordingInfo;
                copy.DataSource = DataSource;
                copy.RecordingType = RecordingType;
                copy.RecordingOutput = RecordingOutput;
                copy.SamplingFrequency = SamplingFrequency;
                copy.Duration = Duration;
            }

            // With copyState the file is not copied. Instead the copy stores the source's full
            // combined state, including derived Loaded and availability bits.
            if (copyPoints && !copyState)
                copy.File = File;

            if (copyState)
                copy.FullDataState = DataState;
            else
                copy.DataState = _dataState;

            // When test links are not copied, the copy's own links are still rebuilt against this
            // Access. ToList is needed because the source can be copy.Tests itself.
            var tests = copyTestLinks ? Tests : copy.Tests;
            copy.Tests.CopyRange(tests.Select(test => test?.UpdateCopy(Access, true, false)).ToList());

            if (copyMembers)
            {
                copy.IsGenerated = IsGenerated;
            }

            // The Info reference is shared with the copy.
            copy.Info = Info;

            if (notify)
                copy.NotifyCopyEnd();

            return copy;
        }

        public event EventHandler CopyBegin, CopyEnd;
        public void NotifyCopyBegin() { CopyBegin?.Invoke(this, EventArgs.Empty); }
        public void NotifyCopyEnd() { CopyEnd?.Invoke(this, EventArgs.Empty); }

        public event EventHandler Removed;
        public void NotifyRemoved() { Removed?.Invoke(this, EventArgs.Empty); }
    }
}
