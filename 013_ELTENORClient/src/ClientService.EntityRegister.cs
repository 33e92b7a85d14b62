/*
 * Keeps a register of client-side entity instances keyed by EntityId, holding each one through a
 * weak reference together with its RegisterType, and pushes cache changes into those instances on
 * the dispatcher. Registering or unregistering an entity first recurses into any contained
 * entities, then edits the per-id list under _registerLocker, adding or removing cache data
 * protection when the list gains its first live Data registration or loses its last one. Cache
 * updates record the changed ids and OR their flags per entity type, then queue one dispatcher
 * action per id that copies the cached entity into every live registered instance. Code that needs
 * both locks takes _cacheLocker before _registerLocker. The remaining members expose progress
 * bars, events and observable state properties, and the ServiceState setter raises Flush,
 * Available, Unavailable and LoginRequired on its transitions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using LorreTra.ClientModel;
using LorreTra.ClientModel.Events;
using ELTENOR.Library;
using ELTENOR.Model;

namespace ELTENOR.Client
{
    /// <summary>
    /// This class acts as a non UI-based interface between the Application and the Presentation layer.
    ///   It provides a layer of abstraction over the service/proxy, but also manages the connectivity
    ///   etc. to inform the Shell as to what options should be available to the presentation layer etc.
    /// </summary>
    public partial class ClientService : BaseService, IClientService, IClientControl, IClientStatus, INotifyPropertyChanged, IClientPermission, IClientAccess, IClientRegister, IDisposable
    {
        #region Private entity register

        /// <summary>
        /// Counts the registered ids by their entity type and joins the counts with ", ", using the
        /// plural wording of a type whenever its count is not 1. The count is per id, not per
        /// registered instance. It is read under the register lock.
        /// </summary>
        private string _RegisteredEntitiesReport()
        {
            using (_registerLocker.Lock())
            {
                return _cacheRegisteredEntities.Select(kv => kv.Key.Entity).TypeCountString(null, (t, c) => t.ToValueString(c == 1 ? "" : "Plural"), ", ", "", true);
            }
        }

        /// <summary>
        /// Takes no lock, so callers must already hold _registerLocker. If the id is absent it
        /// returns null, unless ensure is true, in which case it stores an empty list for the id
        /// and returns that list.
        /// </summary>
        private List<RegisteredEntity> _GetRegisteredEntityMapList(EntityId entityId, bool ensure)
        {
            var list = _cacheRegisteredEntities.FindValue(entityId);
            if (!ensure || list != null) return list;
            list = new List<RegisteredEntity>();
            _cacheRegisteredEntities[entityId] = list;
            return list;
        }

        /// <summary>
        /// Copies the live targets out of the weak references, with their register types, so that
        /// dispatcher work can use the entities after the lock is released. Collected entries are
        /// skipped. An empty result comes back as null, so callers need only one check.
        /// </summary>
        private List<Tuple<IEntity, RegisterType>> _GetRegisteredEntityMapEntityList(EntityId entityId)
        {
            using (_registerLocker.Lock())
            {
                var rem = _GetRegisteredEntityMapList(entityId, false);
                if (rem == null) return null;
                var list = new List<Tuple<IEntity, RegisterType>>();
                foreach (var item in rem)
                {
                    IEntity entity;
                    if (item.EntityRef.TryGetTarget(out entity) && entity != null)
                    {
                        list.Add(Tuple.Create(entity, item.RegisterType));
                    }
                }
                return list.Count == 0 ? null : list;
            }
        }

        /// <summary>
        /// A collected reference matches only a null entity, and a live one matches only that same
        /// instance, so passing null tests whether the reference is dead.
        /// </summary>
        private static bool _EntityMatch(WeakReference<IEntity> item, IEntity entity)
        {
            IEntity e;
            return !item.TryGetTarget(out e) ? entity == null : entity == e;
        }

        /// <summary>
        /// Walks backwards so RemoveAt never shifts an index that is still to be visited.
        /// removedData ends true only if a dead Data entry was removed and no Data entry is left;
        /// for example, [Data dead, Data live, Basic dead] loses two entries but reports false. The
        /// return value is true when the list is left empty.
        /// </summary>
        private static bool _CleanRegisteredEntityMapList(List<RegisteredEntity> list, out bool removedData)
        {
            removedData = false;
            for (var i = list.Count - 1; i >= 0; i--)
            {
                var item = list[i];
                if (!_EntityMatch(item.EntityRef, null)) continue;
                if (item.RegisterType == RegisterType.Data) removedData = true;
                list.RemoveAt(i);
            }
            if (removedData && _GetRegisteredEntityMapListData(list)) removedData = false;
            return list.Count == 0;
        }

        private static bool _GetRegisteredEntityMapListData(List<RegisteredEntity> list)
        {
            return list.Any(item => item.RegisterType == RegisterType.Data);
        }

        /// <summary>
        /// Returns true only when this instance was newly added. A null entity, a null EntityId, or
        /// an instance already in the list for its id gives false, so duplicates are refused.
        /// RegisterType.No is sent to unregistration instead.
        /// </summary>
        private bool _RegisterEntity(IEntity entity, RegisterType register)
        {
            if (entity == null) return false;
            if (register == RegisterType.No) return _UnregisterEntity(entity);
            var entityId = entity.EntityId;
            if (entityId == null) return false;
            var cont = entity as IRegisterContainerEntity;
            if (cont != null)
            {
                // Contained entities are registered first and outside the lock, each through the
                // same path with the same register type.
                _RegisterEntities(cont.RegisterContained, register);
            }
            using (_registerLocker.Lock())
            {
                var list = _GetRegisteredEntityMapList(entityId, true);
                bool removedData;
                // Dead entries are dropped before the duplicate test, so a collected instance
                // never blocks a new one. A removedData result is ignored here, because the id
                // stays registered.
                _CleanRegisteredEntityMapList(list, out removedData);
                if (list.Count > 0 && list.Any(item => _EntityMatch(item.EntityRef, entity)))
                {
                    return false;
                }

                // A demand-loadable entity is given this service's DataLoader, so it can fetch
                // data for itself later.
                var demand = entity as IDemandLoadableEntity;
                demand?.SetDataLoader(DataLoader);

                // Only Data registrations add the Registered reason to the cache's data protection
                // for this id.
                if (register == RegisterType.Data)
                    _AddCacheProtectData(entityId, ProtectDataReasonFlag.Registered);

                var entityRef = new WeakReference<IEntity>(entity);
                list.Add(new RegisteredEntity(entityRef, register));
                // The entity's own RegisterType property is set later on the dispatcher, not here
                // under the lock.
                _UpdateRegistration(entityRef, register);
                return true;
            }
        }

        private void _RegisterEntities(IEnumerable<IEntity> entities, RegisterType register)
        {
            if (entities == null) return;
            foreach (var item in entities)
            {
                _RegisterEntity(item, register);
            }
        }

        /// <summary>
        /// Returns false for a null entity, a null id, an id with no list, or an instance not found
        /// in the list. Contained entities are unregistered first, outside the lock.
        /// </summary>
        private bool _UnregisterEntity(IEntity entity)
        {
            if (entity == null) return false;
            var entityId = entity.EntityId;
            if (entityId == null) return false;
            var cont = entity as IRegisterContainerEntity;
            if (cont != null)
            {
                _UnregisterEntities(cont.RegisterContained);
            }
            using (_registerLocker.Lock())
            {
                var list = _GetRegisteredEntityMapList(entityId, false);
                if (list == null) return false;
                var count = 0;
                foreach (var item in list.Where(item => _EntityMatch(item.EntityRef, entity)))
                {
                    // A new weak reference is passed because the entry's own reference is cleared
                    // on the next line, before the queued action reads it. Clearing the target
                    // lets the cleanup below remove the entry as if it had been collected.
                    _UpdateRegistration(new WeakReference<IEntity>(entity), RegisterType.No);
                    item.EntityRef.SetTarget(null);
                    count++;
                }
                if (count == 0) return false;
                bool removedData;
                // An emptied list drops the whole id and its protection reasons. Otherwise only
                // the loss of the last Data entry drops the Registered and DataLoader reasons.
                if (_CleanRegisteredEntityMapList(list, out removedData))
                {
                    _RemoveRegisteredEntity(entityId);
                }
                else if (removedData)
                {
                    _RemoveCacheProtectData(entityId, ProtectDataReasonFlag.Registered |
                                                     ProtectDataReasonFlag.DataLoader, false);
                }
                return true;
            }
        }

        private void _UnregisterEntities(IEnumerable<IEntity> entities)
        {
            if (entities == null) return;
            foreach (var item in entities)
            {
                _UnregisterEntity(item);
            }
        }

        /// <summary>
        /// Sweeps every id in two phases. The first, under the register lock only, cleans each list
        /// and collects the ids that became empty or lost their last Data entry. The second takes
        /// the cache lock and then the register lock to apply the removals.
        /// </summary>
        private void _CleanRegisteredEntityMap()
        {
            var unloadDataIds = new List<EntityId>();
            List<EntityId> removeIds;
            using (_registerLocker.Lock())
            {
                // The predicate changes each list as it runs. ToList forces that work to happen
                // while the register lock is still held.
                removeIds = _cacheRegisteredEntities.Where(item =>
                {
                    bool removeData;
                    if (_CleanRegisteredEntityMapList(item.Value, out removeData))
                    {
                        return true;
                    }
                    if (removeData)
                    {
                        unloadDataIds.Add(item.Key);
                    }
                    return false;
                }).Select(item => item.Key).ToList();
            }
            if (unloadDataIds.Count == 0 && removeIds.Count == 0) return;
            using (_cacheLocker.Lock())
            {
                if (removeIds.Count > 0)
                {
                    using (_registerLocker.Lock())
                    {
                        foreach (var item in removeIds)
                        {
                            // The register lock was released between the phases, so an id may have
                            // gained entries again and is then kept. A missing list makes the
                            // lifted comparison false, so the id is still passed to
                            // _RemoveRegisteredEntity.
                            if (_GetRegisteredEntityMapList(item, false)?.Count > 0) continue;
                            _RemoveRegisteredEntity(item);
                        }
                    }
                }
                // These ids still have live registrations, but none is Data any more, so only
                // their data protection is dropped.
                foreach (var item in unloadDataIds)
                {
                    _RemoveCacheProtectData(item, ProtectDataReasonFlag.Registered |
                                                  ProtectDataReasonFlag.DataLoader, false);
                }
            }
        }

        /// <summary>
        /// Expects the caller to hold _registerLocker. It drops the id's list and clears both the
        /// Registered and DataLoader protection reasons. A null id does nothing.
        /// </summary>
        private void _RemoveRegisteredEntity(EntityId entityId)
        {
            if (entityId == null) return;
            _cacheRegisteredEntities.Remove(entityId);
            _RemoveCacheProtectData(entityId, ProtectDataReasonFlag.Registered |
                                              ProtectDataReasonFlag.DataLoader, false);
        }

        /// <summary>
        /// Registers the record and returns it unchanged, so query results can be wrapped in one
        /// call. Unlike _RegisterEntity, a RegisterType.No argument does nothing here and never
        /// unregisters.
        /// </summary>
        private T _RegisterRecord<T>(T entity, RegisterType register) where T : class, IEntity
        {
            if (register != RegisterType.No) _RegisterEntity(entity, register);
            return entity;
        }

        /// <summary>
        /// Works like _RegisterRecord for a list. A null list comes back as null, because
        /// _RegisterEntities ignores null.
        /// </summary>
        private IList<T> _RegisterRecords<T>(IList<T> entities, RegisterType register) where T : class, IEntity
        {
            if (register != RegisterType.No) _RegisterEntities(entities, register);
            return entities;
        }

        /// <summary>
        /// Only the weak reference is captured, so the queued action does not keep the entity
        /// alive. If the entity is collected before the dispatcher runs, nothing is set.
        /// </summary>
        private void _UpdateRegistration(WeakReference<IEntity> entityRef, RegisterType register)
        {
            if (entityRef == null) return;
            DispatcherService.BeginInvoke(delegate
            {
                IEntity entity = null;
                if (!entityRef.TryGetTarget(out entity) || entity == null) return;
                entity.RegisterType = register;
            }, "_UpdateRegistration");
        }

        #endregion

        #region Private cache updates

        /// <summary>
        /// Wraps one id in a list, so single updates follow the same path as batches.
        /// </summary>
        private void _UpdateRegisteredEntity(EntityId entityId, CacheEntityUpdateFlag flag)
        {
            _UpdateRegisteredEntities(new List<EntityId> { entityId }, flag);
        }

        /// <summary>
        /// Does nothing for a null or empty id set, or for the None flag. Otherwise it adds the ids
        /// to _cacheUpdates, ORs the flag into _cacheUpdateFlags once per distinct entity type, and
        /// queues one dispatcher action per id.
        /// </summary>
        private void _UpdateRegisteredEntities(ICollection<EntityId> entityIds, CacheEntityUpdateFlag flag = CacheEntityUpdateFlag.Update)
        {
            if (entityIds == null || entityIds.Count == 0) return;
            if (flag == CacheEntityUpdateFlag.None) return;
            if (ClientTrace.IsTraceRegistered)
            {
                Trace.TraceVerbose(string.Format("Updating {0} registered entit{1} - {2}",
                    entityIds.Count, entityIds.Count == 1 ? "y" : "ies", entityIds.Select(id => id.Entity).ToFlags()));
            }
            if (_cacheUpdates == null) _cacheUpdates = new HashSet<EntityId>();
            _cacheUpdates.AddRange(entityIds);
            if (_cacheUpdateFlags == null) _cacheUpdateFlags = new Dictionary<EntityType, CacheEntityUpdateFlag>();
            // TryInsert adds the flag for a type seen for the first time; a type already present
            // gets the flag ORed in. For example, three ids of two types produce two entries.
            foreach (var item in entityIds.Select(id => id.Entity).Distinct())
            {
                if (!_cacheUpdateFlags.TryInsert(item, flag))
                {
                    _cacheUpdateFlags[item] |= flag;
                }
            }
            // Each action takes a snapshot of the live registrations and does nothing if there are
            // none. Under the cache lock it builds the union of parts needed by all registrations
            // and copies the cached entity once. Each instance then copies its own subset, outside
            // the cache lock.
            DispatcherService.BeginInvokeRange(entityIds.Select(updateId => (Action)(() =>
            {
                var remList = _GetRegisteredEntityMapEntityList(updateId);
                if (remList == null) return;
                IEntity copy = null;
                bool updateLoaded = false;
                using (_cacheLocker.Lock())
                {
                    var cache = _cache?.GetEntity(updateId);
                    if (cache != null)
                    {
                        updateLoaded = cache.IsLoaded();
                        var parts = EntityPart.None;
                        foreach (var item in remList)
                        {
                            parts |= _RegisteredUpdateParts(flag, item.Item2, updateLoaded);
                        }
                        // Embedded is stripped from the shared copy even though every per-instance
                        // parts set includes it. Unload takes precedence over Data.
                        parts &= ~EntityPart.Embedded;
                        if (parts.HasFlag(EntityPart.Unload))
                        {
                            parts &= ~EntityPart.Data;
                        }
                        else
                        if (parts.HasFlag(EntityPart.Data))
                        {
                            parts &= ~EntityPart.None;
                        }
                        copy = cache.CopyEntity(parts);
                        // Once the cache reports the entity loaded and the flag says data was
                        // loaded, the DataLoader protection reason is no longer needed for this
                        // id.
                        if (updateLoaded && flag.HasFlag(CacheEntityUpdateFlag.DataLoaded))
                        {
                            _RemoveCacheProtectData(updateId, ProtectDataReasonFlag.DataLoader, false);
                        }
                    }
                }
                // A null copy means the cache has no entity for this id, so registered instances
                // that implement INotifyRemoved are told they were removed instead of being
                // updated.
                if (copy == null)
                {
                    foreach (var item in remList)
                    {
                        var copyNotifyRemoved = item.Item1 as INotifyRemoved;
                        copyNotifyRemoved?.NotifyRemoved();
                    }
                }
                else
                {
                    foreach (var item in remList)
                    {
                        // The parts are recalculated per registration, so a Basic instance and a
                        // Data instance of the same id can receive different parts from the same
                        // copy.
                        var parts = _RegisteredUpdateParts(flag, item.Item2, updateLoaded);
                        item.Item1?.CopyFromEntity(copy, parts);
                    }
                }
            })), "_UpdateRegisteredEntities");
        }

        /// <summary>
        /// Starts from Embedded and Members. When HasUpdateFlag accepts the flag, Data
        /// registrations, and Basic registrations whose cache entry is loaded, add the bits held in
        /// _LoadOuterCount cast to EntityPart. The other cases add Members, which is already set.
        /// </summary>
        private static EntityPart _RegisteredUpdateParts(CacheEntityUpdateFlag updateFlag, RegisterType registerType, bool isLoaded)
        {
            var parts = EntityPart.Embedded | EntityPart.Members;
            if (HasUpdateFlag(updateFlag))
            {
                switch (registerType)
                {
                    case RegisterType.No:
                        parts |= EntityPart.Members;
                        break;
                    case RegisterType.Basic:
                    {
                        if (isLoaded)
                        {
                            parts |= (EntityPart)_LoadOuterCount;
                        }
                        else
                        {
                            parts |= EntityPart.Members;
                        }
                    }
                        break;
                    case RegisterType.Data:
                        parts |= (EntityPart)_LoadOuterCount;
                        break;
                    case RegisterType.State:
                        parts |= EntityPart.Members;
                        break;
                }
            }
            // For example, a Data registration with isLoaded false and the DataUnloaded flag ends
            // with Embedded, Members and Unload, the _LoadOuterCount bits minus Data.
            if (!isLoaded && updateFlag.HasFlag(CacheEntityUpdateFlag.DataUnloaded))
            {
                // if it was unloaded then there is no point in updating the entity with the current empty data
                parts |= EntityPart.Unload;
                parts &= ~EntityPart.Data;
            }
            return parts;
        }

        #endregion

        #region Progress

        /// <summary>
        /// These progress bars are get-only auto properties, so they can only be assigned during
        /// construction. They are exposed read-only through the IProgressBarState properties below.
        /// </summary>
        private ClientProgressBar _OverallProgress { get; }

        private ClientProgressBar _LaunchProgress { get; }

        private ClientProgressBar _BackgroundProgress { get; }

        private ClientProgressBar _OuterProgress { get; }

        private ClientProgressBar _OnlineProgress { get; }

        private ClientProgressBar _LocalProgress { get; }

        #endregion

        #region Events

        /// <summary>
        /// Raised by the ServiceState setter when the state changes to Disconnecting or to any
        /// available state.
        /// </summary>
        public event EventHandler Flush;

        public event EventHandler LoginRequired;

        /// <summary>
        /// Raised by the ServiceState setter only when IsAvailable goes from false to true.
        /// </summary>
        public event EventHandler Available;

        /// <summary>
        /// Raised by the ServiceState setter only when IsAvailable goes from true to false.
        /// </summary>
        public event EventHandler Unavailable;

        public event EventHandler<TeamsUpdatedEventArgs> TeamsUpdated;

        public event EventHandler<TeamsUpdateCompleteEventArgs> TeamsUpdateComplete;

        public event EventHandler<ActivationUpdate> Activation;

        public event EventHandler<ClientStateEnumEventArgs> LiveState;

        public event EventHandler<UpdateEventArgs> Update;

        public event EventHandler<EntityIdHashSetEventArgs> AthleteTestsLoaded;

        public event EventHandler<ClientActionLogEventArgs> ActionLog;

        public event EventHandler<ClientProblemEventArgs> Problem;

        #endregion

        #region Public properties

        /// <summary>
        /// A null value, or any value once unlinked, is ignored. IsLoginExpected is recalculated
        /// only when the reference actually changes.
        /// </summary>
        public ClientLocation ConnectLocation
        {
            get { return _connectLocation; }
            private set
            {
                if (value == null || IsUnlinked) return;
                if (!SetPropertyOnReferenceChange(ref _connectLocation, value, nameof(ConnectLocation))) return;
                IsLoginExpected = ConnectLocation?.IsLogin ?? false;
            }
        }

        /// <summary>
        /// A change here refreshes the logout visibility and the logout command.
        /// </summary>
        public bool IsLoginExpected
        {
            get { return _isLoginExpected; }
            private set
            {
                if (!SetProperty(ref _isLoginExpected, value, nameof(IsLoginExpected))) return;
                _updateLogout();
            }
        }

        /// <summary>
        /// Ignored once unlinked.
        /// </summary>
        public bool IsConnectWantOnline
        {
            get { return _isConnectWantOnline; }
            private set
            {
                if (IsUnlinked) return;
                SetProperty(ref _isConnectWantOnline, value, nameof(IsConnectWantOnline));
            }
        }

        /// <summary>
        /// Changing the reference also raises change notices for IsLocationLocal and
        /// IsLocationRemote, which are derived from Location.
        /// </summary>
        public ClientLocation Location
        {
            get { return _location; }
            private set
            {
                if (value == null || IsUnlinked) return;
                SetPropertyWithDependantsOnReferenceChange(ref _location, value, "IsLocationLocal,IsLocationRemote", nameof(Location));
            }
        }

        public bool IsLocationLocal => Location?.IsLocal ?? false;

        public bool IsLocationRemote => Location?.IsService ?? false;

        public ClientLocation LocalLocation
        {
            get { return _localLocation; }
            private set
            {
                if (value == null || IsUnlinked) return;
                SetPropertyOnReferenceChange(ref _localLocation, value, nameof(LocalLocation));
            }
        }

        public ClientLocation CurrentLocation
        {
            get { return _currentLocation; }
            private set
            {
                if (value == null || IsUnlinked) return;
                SetPropertyOnReferenceChange(ref _currentLocation, value, nameof(CurrentLocation));
            }
        }

        /// <summary>
        /// Also notifies IsOnlineModeChangeable, because that getter depends on this value.
        /// </summary>
        public bool IsLocationChangeable
        {
            get { return _isLocationChangeable; }
            private set
            {
                SetPropertyWithTestedDependants(ref _isLocationChangeable, value, "IsOnlineModeChangeable", nameof(IsLocationChangeable));
            }
        }

        public bool IsOnlineMode
        {
            get { return _isOnlineMode; }
            private set
            {
                if (!SetProperty(ref _isOnlineMode, value, nameof(IsOnlineMode))) return;
                _updateLogout();
            }
        }

        /// <summary>
        /// True only when the backing flag and IsLocationChangeable are both set, the service is
        /// available or needs a login or licence, and IsLocalCopyNeeded has no value.
        /// </summary>
        public bool IsOnlineModeChangeable
        {
            get
            {
                if (_isOnlineModeChangeable && IsLocationChangeable)
                {
                    if (IsAvailable || IsLoginRequired || IsLicenceRequired)
                    {
                        return !IsLocalCopyNeeded.HasValue;
                    }
                }
                return false;
            }
            private set { SetProperty(ref _isOnlineModeChangeable, value, nameof(IsOnlineModeChangeable)); }
        }

        public bool IsOfflineMode
        {
            get { return _isOfflineMode; }
            private set
            {
                if (!SetProperty(ref _isOfflineMode, value, nameof(IsOfflineMode))) return;
                _updateLogout();
            }
        }

        public bool IsOfflineAvailable
        {
            get { return _isOfflineAvailable; }
            private set { SetProperty(ref _isOfflineAvailable, value, nameof(IsOfflineAvailable)); }
        }

        /// <summary>
        /// Once unlinked, any value is forced to Disposed. The old availability and login flags are
        /// read before the change, so their transitions can be detected afterwards. A Disposed
        /// state raises no events.
        /// </summary>
        public ClientStateEnum ServiceState
        {
            get { return _serviceState; }
            private set
            {
                if (IsUnlinked) value = ClientStateEnum.Disposed;
                var wasAvailable = IsAvailable;
                var wasLoginRequired = IsLoginRequired;
                if (!SetPropertyWithTestedDependants(ref _serviceState, value,
                        "IsAvailable,IsLicenceRequired,IsLoginRequired,IsLogoutAvailable,IsOnlineModeChangeable", nameof(ServiceState))) return;
                if (ServiceState == ClientStateEnum.Disposed) return;
                // The events run in a fixed order: Flush, then Unavailable, Available and
                // LoginRequired. For example, going from LoginRequired to an available state
                // raises Flush and then Available.
                if (ServiceState == ClientStateEnum.Disconnecting || IsAvailable)
                {
                    Flush?.Invoke(this, EventArgs.Empty);
                }
                if (!IsAvailable && wasAvailable)
                {
                    Unavailable?.Invoke(this, EventArgs.Empty);
                }
                if (IsAvailable && !wasAvailable)
                {
                    Available?.Invoke(this, EventArgs.Empty);
                }
                if (IsLoginRequired && !wasLoginRequired)
                {
                    LoginRequired?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// This setter, and those of OnlineState and LocalState, store Disposed instead of the
        /// given value once unlinked.
        /// </summary>
        public ClientStateEnum CurrentState
        {
            get { return _currentState; }
            private set { SetProperty(ref _currentState, IsUnlinked ? ClientStateEnum.Disposed : value, nameof(CurrentState)); }
        }

        public ClientStateEnum OnlineState
        {
            get { return _onlineState; }
            private set { SetProperty(ref _onlineState, IsUnlinked ? ClientStateEnum.Disposed : value, nameof(OnlineState)); }
        }

        public ClientStateEnum LocalState
        {
            get { return _localState; }
            private set { SetProperty(ref _localState, IsUnlinked ? ClientStateEnum.Disposed : value, nameof(LocalState)); }
        }

        /// <summary>
        /// A null activation is ignored, so the last known activation is kept.
        /// </summary>
        public ActivationUpdate CurrentActivation
        {
            get { return _currentActivation; }
            private set
            {
                if (value == null) return;
                SetProperty(ref _currentActivation, value, nameof(CurrentActivation));
            }
        }

        public SoftwareUpdate SoftwareUpdateAvailable
        {
            get { return _softwareUpdateAvailable; }
            private set { SetProperty(ref _softwareUpdateAvailable, value, nameof(SoftwareUpdateAvailable)); }
        }

        /// <summary>
        /// Once unlinked, the info is blanked to an empty string.
        /// </summary>
        public string CacheInfo
        {
            get { return _cacheInfo; }
            private set { SetProperty(ref _cacheInfo, IsUnlinked ? "" : value, nameof(CacheInfo)); }
        }

        /// <summary>
        /// This setter has no change notification, unlike the public state properties. It is still
        /// coerced to Disposed once unlinked.
        /// </summary>
        private ClientStateEnum LiveServiceState
        {
            get { return _liveServiceState; }
            set { _liveServiceState = IsUnlinked ? ClientStateEnum.Disposed : value; }
        }

        private bool IsLiveAvailable => LiveServiceState.IsAvailable();

        public string LastError
        {
            get { return _lastError; }
            private set { SetProperty(ref _lastError, value, nameof(LastError)); }
        }

        public bool IsLicenceRequired => ServiceState == ClientStateEnum.LicenceRequired;

        /// <summary>
        /// An Error state is treated as needing a login, the same as LoginRequired.
        /// </summary>
        public bool IsLoginRequired
        {
            get
            {
                var state = ServiceState;
                return state == ClientStateEnum.LoginRequired || state == ClientStateEnum.Error;
            }
        }

        public bool IsAvailable => ServiceState.IsAvailable();

        public bool IsLogoutAvailable => ServiceState.IsLogoutAvailable();

        /// <summary>
        /// Logout is shown only when a login is expected and either online or offline mode is
        /// active. The command is asked to recheck CanExecute each time this runs.
        /// </summary>
        private void _updateLogout()
        {
            IsLogoutShown = IsLoginExpected && (IsOnlineMode || IsOfflineMode);
            (LogoutCommand as RelayCommand)?.InvokeCanExecuteChanged();
        }

        public bool IsLogoutShown
        {
            get { return _isLogoutShown; }
            private set { SetProperty(ref _isLogoutShown, value, nameof(IsLogoutShown)); }
        }

        /// <summary>
        /// This flag, and the state flags after it, write a verbose trace line only when the value
        /// actually changes and state tracing is on.
        /// </summary>
        public bool IsTeamsUpdateActive
        {
            get { return _isTeamsUpdateActive; }
            private set
            {
                if (!SetProperty(ref _isTeamsUpdateActive, value, nameof(IsTeamsUpdateActive))) return;
                if (ClientTrace.IsTraceState)
                {
                    Trace.TraceVerbose($"IsTeamsUpdateActive = {value}");
                }
            }
        }

        public bool TeamsUpdateHadErrors
        {
            get { return _teamsUpdateHadErrors; }
            private set
            {
                if (!SetProperty(ref _teamsUpdateHadErrors, value, nameof(TeamsUpdateHadErrors))) return;
                if (ClientTrace.IsTraceState)
                {
                    Trace.TraceVerbose($"TeamsUpdateHadErrors = {value}");
                }
            }
        }

        public bool IsActive
        {
            get { return _isActive; }
            private set
            {
                if (!SetProperty(ref _isActive, value, nameof(IsActive))) return;
                if (ClientTrace.IsTraceState)
                {
                    Trace.TraceVerbose($"IsActive = {value}");
                }
            }
        }

        public bool IsUploadPending
        {
            get { return _isUploadPending; }
            private set
            {
                if (!SetProperty(ref _isUploadPending, value, nameof(IsUploadPending))) return;
                if (ClientTrace.IsTraceState)
                {
                    Trace.TraceVerbose($"IsUploadPending = {value}");
                }
            }
        }

        /// <summary>
        /// The getter also requires IsUpdateAttributePermission, so it can read false while the
        /// backing field is true.
        /// </summary>
        public bool IsAttributeOverviewCheckable
        {
            get { return _isAttributeOverviewCheckable && IsUpdateAttributePermission; }
            private set
            {
                if (!SetProperty(ref _isAttributeOverviewCheckable, value, nameof(IsAttributeOverviewCheckable))) return;
                if (ClientTrace.IsTraceState)
                {
                    Trace.TraceVerbose($"IsAttributeOverviewCheckable = {value}");
                }
            }
        }

        public bool IsAthleteNameSplit
        {
            get { return _isAthleteNameSplit; }
            private set
            {
                if (!SetProperty(ref _isAthleteNameSplit, value, nameof(IsAthleteNameSplit))) return;
                if (ClientTrace.IsTraceState)
                {
                    Trace.TraceVerbose($"IsAthleteNameSplit = {value}");
                }
            }
        }

        public bool IsShowAthleteHeight
        {
            get { return _isShowAthleteHeight; }
            private set
            {
                if (!SetProperty(ref _isShowAthleteHeight, value, nameof(IsShowAthleteHeight))) return;
                if (ClientTrace.IsTraceState)
                {
                    Trace.TraceVerbose($"IsShowAthleteHeight = {value}");
                }
            }
        }

        /// <summary>
        /// These expose the private progress bars through the read-only IProgressBarState
        /// interface.
        /// </summary>
        public IProgressBarState OverallProgress => _OverallProgress;

        public IProgressBarState LaunchProgress => _LaunchProgress;

        public IProgressBarState BackgroundProgress => _BackgroundProgress;

        public IProgressBarState OuterProgress => _OuterProgress;

        public IProgressBarState OnlineProgress => _OnlineProgress;

        public IProgressBarState LocalProgress => _LocalProgress;

        #endregion
    }
}
