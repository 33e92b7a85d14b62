/*
 * Publishes the client service's runtime state and reports its updates and problems. Progress
 * listeners are registered per ClientProgressType and are pruned lazily. Counts of active names
 * drive IsActive and a debounced reset of the sequences. Bursts of sequence progress are merged
 * into one weighted overall figure on the dispatcher queue. The _set* methods record some values
 * at once and marshal bindable property assignments through DispatcherService.BeginInvoke. Results
 * feed the ActionLog and Problem events. The update launchers take the bulk Update mutex and then
 * _updateMutex before calling _updateAll, and they coordinate through the shared flags
 * _manualUpdateLaunching, _manualUpdateQueued, _updateSkip and _updatePermissions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.ComponentModel;
using ELTENOR.Core;
using ELTENOR.Library;

using ELTENOR.Model;
using LorreTra.ClientModel;
using LorreTra.ClientModel.Interfaces;
using Serilog;
using ELTENOR.Sample;

namespace ELTENOR.Client
{
    public partial class ClientService : BaseService, IClientService, IClientControl, IClientStatus, INotifyPropertyChanged, IClientPermission, IClientAccess, IClientRegister, IDisposable
    {
        #region Common operations

        /// <summary>
        /// Adds a listener for one progress type and creates that type's dictionary on first use.
        /// The bool value means the registration is live, so re-registering a listener that was
        /// marked false makes it live again before it is pruned. A null listener is ignored.
        /// </summary>
        internal void RegisterProgress(ClientProgressType type, IProgressBarUpdate progress)
        {
            if (progress == null)
            {
                return;
            }
            using (_registeredProgressLocker.Lock())
            {
                var progresses = _registeredProgress.FindValue(type);
                if (progresses == null)
                {
                    progresses = _registeredProgress[type] = new Dictionary<IProgressBarUpdate, bool>();
                }
                progresses[progress] = true;
            }
        }
        /// <summary>
        /// Unregistering does not remove the entry. It only marks it false, and
        /// GetRegisteredProgress prunes it later under the same lock. An unknown type or a listener
        /// that was never registered is ignored.
        /// </summary>
        internal void UnregisterProgress(ClientProgressType type, IProgressBarUpdate progress)
        {
            if (progress == null)
            {
                return;
            }
            using (_registeredProgressLocker.Lock())
            {
                var progresses = _registeredProgress.FindValue(type);
                if (progresses == null)
                {
                    return;
                }
                if (!progresses.ContainsKey(progress))
                {
                    return;
                }
                // Marking the entry instead of removing it means listeners change only inside the
                // locked pruning pass.
                progresses[progress] = false;
            }
        }

        /// <summary>
        /// Returns the listeners for a type and removes entries marked false from the dictionary. A
        /// type never seen gets an empty dictionary, so the result is an empty list and never null.
        /// </summary>
        protected List<IProgressBarUpdate> GetRegisteredProgress(ClientProgressType type)
        {
            using (_registeredProgressLocker.Lock())
            {
                var progresses = _registeredProgress.FindValue(type);
                if (progresses == null)
                {
                    progresses = _registeredProgress[type] = new Dictionary<IProgressBarUpdate, bool>();
                }
                // The keys are copied first, because removing from the dictionary while
                // enumerating its Keys would throw. The copy also lets callers iterate after the
                // lock is released.
                var progressList = progresses.Keys.ToList();
                foreach (var progress in progressList)
                {
                    if (!progresses[progress])
                    {
                        progresses.Remove(progress);
                    }
                }
                return progressList;
            }
        }
        #endregion
        /// <summary>
        /// Debounces the sequence reset. Each call bumps _initResetSequencesFlag and waits
        /// DemandRemoveDataRateLimit, and only the call whose number is still current afterwards
        /// goes on. For example, two calls in quick succession take numbers 1 and 2; the first
        /// wakes, sees 1 != 2 and returns, so only one reset happens. Because the method is async
        /// void, callers cannot await it.
        /// </summary>
        private async void _initResetSequences()
        {
            var flag = ++_initResetSequencesFlag;
            await Task.Delay(ClientService.DemandRemoveDataRateLimit).ConfigureAwait(false);
            if (flag != _initResetSequencesFlag)
            {
                return;
            }
            _resetSequences();
        }

        /// <summary>
        /// Resets every registered sequence only while no name is active. It returns false without
        /// touching anything if activity resumed during the debounce delay.
        /// </summary>
        private bool _resetSequences()
        {
            if (_getActive())
            {
                return false;
            }
            foreach (var sequence in RegisteredSequences)
            {
                sequence.Reset();
            }
            return true;
        }

        #region Log

        /// <summary>
        /// Exposes the items collected by LogListener directly rather than a copy.
        /// </summary>
        public ObservableCollectionEx<ObservableTraceItem> Log
        {
            get { return LogListener.Items; }
        }

        #endregion

        #region Common operations

        /// <summary>
        /// Tracks named activities and acts only when the set of active names goes from empty to
        /// non-empty or back. Going inactive starts the debounced reset and then waits
        /// DemandLoadRateLimit before IsActive is pushed, so short idle gaps do not flicker the UI.
        /// Nothing is pushed while the service is unlinked.
        /// </summary>
        internal async void SetActive(string name, bool active)
        {
            bool now;
            using (_activeLocker.Lock())
            {
                // The before and after states are taken under the same lock as the change, so two
                // concurrent callers cannot both see the same transition.
                bool befor = _activeNames.Count > 0;
                if (active)
                {
                    _activeNames.Add(name);
                }
                else
                {
                    _activeNames.Remove(name);
                }
                now = _activeNames.Count > 0;
                if (befor == now)
                {
                    return;
                }
            }
            if (IsUnlinked)
            {
                return;
            }
            if (!now)
            {
                _initResetSequences();
                await Task.Delay(ClientService.DemandLoadRateLimit).ConfigureAwait(false);
            }
            // Only the fact that IsActive needs refreshing is queued; the value itself is read
            // again later.
            _pokeActiveBegin();
        }

        /// <summary>
        /// Puts the IsActive refresh on DispatcherService.Queue, wrapped in a TimerStats monitor so
        /// its time is recorded under a fixed name.
        /// </summary>
        private void _pokeActiveBegin()
        {
            Action task = delegate {
                using (TimerStats.Monitor("ClientServiceState-PokeActive"))
                {
                    _pokeActive();
                }
            };
            DispatcherService.Queue.Add(task);
        }

        /// <summary>
        /// Reads the active state again at run time rather than using the value SetActive computed.
        /// If activity changed during the delays, the newest state wins.
        /// </summary>
        private void _pokeActive()
        {
            IsActive = _getActive();
        }

        private bool _getActive()
        {
            using (_activeLocker.Lock())
            {
                return (_activeNames.Count > 0);
            }
        }

        /// <summary>
        /// Merges progress reports. Only the call that finds _progressLast empty schedules a poke;
        /// later calls within the 50 ms window just replace the latest sequence. _pokeProgress
        /// empties _progressLast again, so the next report after that schedules a new poke.
        /// </summary>
        internal async void UpdateProgress(ClientSequence sequence)
        {
            if (sequence == null)
            {
                return;
            }
            using (_progressLocker.Lock())
            {
                var beg = (_progressLast == null);
                _progressLast = sequence;
                if (!beg)
                {
                    return;
                }
            }
            // The short delay lets a burst of reports from many sequences collapse into one
            // dispatcher pass.
            await Task.Delay(50).ConfigureAwait(false);
            _pokeProgressBegin();
        }
        private void _pokeProgressBegin()
        {
            Action task = delegate {
                using (TimerStats.Monitor("ClientServiceState-PokeProgress"))
                {
                    _pokeProgress();
                }
            };
            DispatcherService.Queue.Add(task);
        }

        /// <summary>
        /// Takes and clears the latest reported sequence, then rebuilds the overall figure from
        /// every registered sequence. Each per-type listener receives its sequence's unweighted
        /// count and value.
        /// </summary>
        private void _pokeProgress()
        {
            ClientSequence sequence;
            using (_progressLocker.Lock())
            {
                if (_progressLast == null)
                {
                    return;
                }
                sequence = _progressLast;
                _progressLast = null;
            }
            var sequences = RegisteredSequences;
            // With no registered sequences, neither the overall progress nor its listeners are
            // updated.
            if (sequences.Length < 1)
            {
                return;
            }
            var maximum = 0;
            var value = 0;
            foreach (var seq in sequences)
            {
                var prog = seq?.Progress;
                if (prog != null)
                {
                    seq.UpdateProgress(prog);
                    var count = prog.Count;
                    var val = prog.Value;
                    // Negative values are clamped to zero, and a value above the count raises the
                    // count, so val never exceeds count afterwards.
                    if (val < 0)
                    {
                        val = 0;
                    }
                    if (val > count)
                    {
                        count = val;
                    }
                    // A sequence adds to the totals when nothing has been counted yet or when it
                    // is still running (val < count). Sequences that finish after the first
                    // counted one are left out, so the bar reflects outstanding work. Example: the
                    // first sequence at 3/3 adds 3/3; a later one at 5/5 is skipped.
                    if (maximum == 0 || val < count)
                    {
                        var mag = seq.Level;
                        // Weights by level: level 2 counts double, level 1 counts five times, and
                        // any other level counts once. Example: a level-1 sequence at 4 of 10 adds
                        // 50 to maximum and 20 to value; a level-0 sequence at 1 of 3 then adds 3
                        // and 1, giving 21 of 53.
                        var scale = mag == 2 ? 2 : (mag == 1 ? 5 : 1);
                        if (scale == 1)
                        {
                            maximum += count;
                            value += val;
                        }
                        else
                        {
                            maximum += count * scale;
                            value += val * scale;
                        }
                    }

                    // Per-type listeners get the clamped, unweighted figures, with info only when
                    // the progress carries it.
                    foreach (var update in GetRegisteredProgress(seq.Type))
                    {
                        update.Update(prog.State, count, val, prog.IsInfo ? prog.Info : null);
                    }
                }
            }
            // The state shown overall comes from the latest reported sequence, or from
            // _OverallProgress when that sequence has no progress. The info is prefixed with the
            // sequence name only when it comes from the sequence's own progress; otherwise the
            // overall info, or null, is used.
            var progress = sequence?.Progress ?? _OverallProgress;
            // The casts to object force a reference comparison, so an overloaded equality operator
            // on the progress type cannot affect this test.
            var info = ((sequence != null) && progress.IsInfo && (object)progress != (object)_OverallProgress) ?
                sequence.Name + " - " + progress.Info :
                (_OverallProgress.IsInfo ? _OverallProgress.Info : null);
            // _OverallProgress is updated before the Overall listeners, so a listener that reads
            // it sees the new totals.
            _OverallProgress.Update(progress.State, maximum, value, info);
            foreach (var update in GetRegisteredProgress(ClientProgressType.Overall))
            {
                update.Update(progress.State, maximum, value, info);
            }
        }

        /// <summary>
        /// LiveServiceState changes immediately on the calling thread, and the update catch blocks
        /// test it for Dropped. The bindable ServiceState follows later on the dispatcher. A
        /// repeated state is ignored entirely, including the LiveState event. That event is raised
        /// synchronously on the calling thread, not on the dispatcher.
        /// </summary>
        private void _setServiceState(ClientStateEnum serviceState)
        {
            var live = LiveServiceState;
            if (serviceState == live)
            {
                return;
            }
            LiveServiceState = serviceState;
            if (ClientTrace.IsTraceState)
            {
                Trace.TraceVerbose("_setServiceState (" + EnumUtils.ToValueString(serviceState) + ")");
            }
            DispatcherService.BeginInvoke(delegate
            {
                ServiceState = serviceState;
            },
                "_setServiceState");

            // notify
            LiveState?.Invoke(this, new ClientStateEnumEventArgs(serviceState));
        }
        /// <summary>
        /// CurrentState follows the online state only when not in offline mode. IsOfflineMode is
        /// read inside the dispatcher delegate, so a mode change queued earlier is already applied.
        /// </summary>
        private void _setOnlineState(ClientStateEnum clientState)
        {
            if (ClientTrace.IsTraceState)
            {
                Trace.TraceVerbose("_setOnlineState (" + EnumUtils.ToValueString(clientState) + ")");
            }
            DispatcherService.BeginInvoke(delegate
            {
                OnlineState = clientState;
                if (!IsOfflineMode)
                {
                    CurrentState = clientState;
                }
            },
                "_setOnlineState");
        }
        /// <summary>
        /// Mirror of _setOnlineState: CurrentState follows the local state only while IsOfflineMode
        /// is set.
        /// </summary>
        private void _setLocalState(ClientStateEnum clientState)
        {
            if (ClientTrace.IsTraceState)
            {
                Trace.TraceVerbose("_setLocalState (" + EnumUtils.ToValueString(clientState) + ")");
            }
            DispatcherService.BeginInvoke(delegate
            {
                LocalState = clientState;
                if (IsOfflineMode)
                {
                    CurrentState = clientState;
                }
            },
                "_setLocalState");
        }
        /// <summary>
        /// Builds the cache summary for the Athlete and Trial entity flags on the calling thread.
        /// Only the assignment of the finished string is marshalled to the dispatcher.
        /// </summary>
        private void _updateCacheInfo()
        {
            var info = _GetCacheInfo(ClientCacheInfoFlag.Display, ", ", EntityTypeFlag.None | EntityTypeFlag.None | EntityTypeFlag.Athlete | EntityTypeFlag.None | EntityTypeFlag.None |
                EntityTypeFlag.None | EntityTypeFlag.None | EntityTypeFlag.None | EntityTypeFlag.None | EntityTypeFlag.Trial | EntityTypeFlag.None |
                EntityTypeFlag.None);
            DispatcherService.BeginInvoke(delegate
            {
                CacheInfo = info;
            },
                "_updateCacheInfo");
        }
        /// <summary>
        /// With detectChanges, a call that repeats the previous outcome returns early: either no
        /// error with none stored, or the same error text again. Whitespace-only text counts as no
        /// error. LastError is cleared only when resetIfNoError is set; otherwise an empty call
        /// leaves the previous message showing. Example: detectChanges true and "X" passed twice,
        /// so the second call changes nothing.
        /// </summary>
        private void _setLastError(string error, bool appendActionLog = false, bool resetIfNoError = false, bool detectChanges = false)
        {
            if (ClientTrace.IsTraceState)
            {
                Trace.TraceVerbose("_setLastError (" + (error ?? "NULL") + ")");
            }
            var isError = !error.IsEmptyOrWhiteSpace();
            if (detectChanges)
            {
                if ((!isError) && (_lastLiveError == null))
                {
                    return;
                }
                if (isError && (_lastLiveError == error))
                {
                    return;
                }
            }
            // _lastLiveError is updated even when detectChanges is false, so a later detecting
            // call compares against this call.
            _lastLiveError = isError ? error : null;
            if (resetIfNoError || isError)
            {
                DispatcherService.BeginInvoke(delegate
                {
                    LastError = error;
                },
                    "_setLastError");
            }
            // A logged error is tagged with the location grouper and raised as an error problem.
            // No problem is raised when the log returns no item.
            if (appendActionLog && isError)
            {
                _notifyErrorProblem(_appendActionLogItem(ProgressState.Error, error, _locationActionLogGrouper, ClientProcessType.None));
            }
        }
        /// <summary>
        /// DeepCopy is called on the calling thread before queuing, so the dispatcher delegate
        /// assigns those results rather than the caller's objects. CurrentLocation picks the local
        /// or remote location according to IsOfflineMode at the time the delegate runs.
        /// </summary>
        private void _setLocation(ClientLocation location, ClientLocation localLocation)
        {
            var loc = location?.DeepCopy();
            var locL = localLocation?.DeepCopy();
            if (ClientTrace.IsTraceState)
            {
                Trace.TraceVerbose(string.Format("_setLocation ({0}, {1})", loc, locL));
            }
            DispatcherService.BeginInvoke(delegate
            {
                Location = loc;
                LocalLocation = locL;
                CurrentLocation = IsOfflineMode ? locL : loc;
            },
                "_setLocation");
        }
        private void _setIsLocationChangeable(bool value)
        {
            if (ClientTrace.IsTraceState)
            {
                Trace.TraceVerbose(string.Format("_setIsLocationChangeable ({0})", value));
            }
            DispatcherService.BeginInvoke(delegate
            {
                IsLocationChangeable = value;
            },
                "_setIsLocationChangeable");
        }
        private void _setIsOnlineMode(bool value)
        {
            if (ClientTrace.IsTraceState)
            {
                Trace.TraceVerbose(string.Format("_setIsOnlineMode ({0})", value));
            }
            DispatcherService.BeginInvoke(delegate
            {
                IsOnlineMode = value;
            },
                "_setIsOnlineMode");
        }
        private void _setIsOnlineModeChangeable(bool value)
        {
            if (ClientTrace.IsTraceState)
            {
                Trace.TraceVerbose(string.Format("_setIsOnlineModeChangeable ({0})", value));
            }
            DispatcherService.BeginInvoke(delegate
            {
                IsOnlineModeChangeable = value;
            },
                "_setIsOnlineModeChangeable");
        }
        private void _setIsOfflineMode(bool value)
        {
            if (ClientTrace.IsTraceState)
            {
                Trace.TraceVerbose(string.Format("_setIsOfflineMode ({0})", value));
            }
            DispatcherService.BeginInvoke(delegate
            {
                IsOfflineMode = value;
            },
                "_setIsOfflineMode");
        }
        /// <summary>
        /// _isHideMode takes the value at once on the calling thread, while IsOfflineAvailable gets
        /// the same value only when the dispatcher runs.
        /// </summary>
        private void _setIsOfflineAvailable(bool value)
        {
            if (ClientTrace.IsTraceState)
            {
                Trace.TraceVerbose(string.Format("_setIsOfflineAvailable ({0})", value));
            }
            _isHideMode = value;
            DispatcherService.BeginInvoke(delegate
            {
                IsOfflineAvailable = value;
            },
                "_setIsOfflineAvailable");
        }
        private void _setIsAttributeOverviewCheckable(bool value)
        {
            if (ClientTrace.IsTraceState)
            {
                Trace.TraceVerbose(string.Format("_setIsAttributeOverviewCheckable ({0})", value));
            }
            DispatcherService.BeginInvoke(delegate
            {
                IsAttributeOverviewCheckable = value;
            },
                "_setIsAttributeOverviewCheckable");
        }
        /// <summary>
        /// Persists one of the two upload flags: isCore picks the core flag, and otherwise the test
        /// flag. The other flag is passed as null, so its stored value is reloaded to compute
        /// IsUploadPending.
        /// </summary>
        public void _persistIsUploadPending(bool isCore, bool flag)
        {
            _setIsUploadPending((isCore ? (bool?)flag : null), (!isCore ? (bool?)flag : null), true);
        }
        /// <summary>
        /// Without a service reference both flags are treated as false and nothing is persisted.
        /// Otherwise a null argument is read from ClientPersist, and only non-null arguments are
        /// written back when persist is set. Example: coreFlag true, testFlag null and service "S"
        /// store core = true, leave test as stored, and show pending as true.
        /// </summary>
        private void _setIsUploadPending(bool? coreFlag, bool? testFlag, bool persist)
        {
            bool core, test;
            var service = _serviceRef;
            var persister = !service.IsEmptyOrWhiteSpace();
            if (!persister)
            {
                core = test = false;
            }
            else
            {
                core = coreFlag ?? ClientPersist.GetOfflineUploadFlag(service, true);
                test = testFlag ?? ClientPersist.GetOfflineUploadFlag(service, false);
            }

            if (ClientTrace.IsTraceState)
            {
                Trace.TraceVerbose(string.Format("_setIsUploadPending (core={0}, test={1}, persist={2}, service={3})", core, test, persist, service ?? "<None>"));
            }
            if (persist && persister)
            {
                if (coreFlag != null)
                {
                    ClientPersist.SetOfflineUploadFlag(service, true, (bool)coreFlag);
                }
                if (testFlag != null)
                {
                    ClientPersist.SetOfflineUploadFlag(service, false, (bool)testFlag);
                }
            }
            DispatcherService.BeginInvoke(delegate
            {
                IsUploadPending = (core || test);
            },
                "_setIsUploadPending");
        }
        /// <summary>
        /// A null activation is ignored. The property is set on the dispatcher, while the
        /// Activation event fires synchronously on the calling thread.
        /// </summary>
        private void _setCurrentActivation(ActivationUpdate value)
        {
            if (value == null)
            {
                return;
            }
            if (ClientTrace.IsTraceState)
            {
                Trace.TraceVerbose(string.Format("_setCurrentActivation ({0})", value));
            }
            DispatcherService.BeginInvoke(delegate
            {
                CurrentActivation = value;
            },
                "_setCurrentActivation");

            // notify
            Activation?.Invoke(this, value);
        }
        private void _setSoftwareUpdateAvailable(SoftwareUpdate value)
        {
            if (value == null)
            {
                return;
            }
            if (ClientTrace.IsTraceState)
            {
                Trace.TraceVerbose(string.Format("_setSoftwareUpdateAvailable ({0})", value));
            }
            DispatcherService.BeginInvoke(delegate
            {
                SoftwareUpdateAvailable = value;
            },
                "_setSoftwareUpdateAvailable");
        }

        /// <summary>
        /// Raises UserLogin on the dispatcher rather than the calling thread. A missing UserId is
        /// reported as Guid.Empty.
        /// </summary>
        private void _setUserLogin(ClientLocation location)
        {
            if (location == null)
            {
                return;
            }
            if (ClientTrace.IsTraceState)
            {
                Trace.TraceVerbose(string.Format("_setUserLogin ({0})", location));
            }
            DispatcherService.BeginInvoke(delegate
            {
                UserLogin?.Invoke(this, new ClientUserLoginEventArgs(location.User, (location.UserId != null) ? (Guid)location.UserId : Guid.Empty));
            },
                "_setUserLogin");
        }
        /// <summary>
        /// Both arguments are required. The location passed to TeamUpdate is the DeepCopy result,
        /// taken before queuing.
        /// </summary>
        private void _setTeamUpdate(ClientLocation location, ClientTeamSelect teamSelect)
        {
            if ((location == null) || (teamSelect == null))
            {
                return;
            }
            location = location.DeepCopy();
            if (ClientTrace.IsTraceState)
            {
                Trace.TraceVerbose(string.Format("_setTeamUpdate ({0}, {1})", location, teamSelect));
            }
            DispatcherService.BeginInvoke(delegate
            {
                TeamUpdate?.Invoke(this, new ClientTeamUpdateEventArgs(location, teamSelect));
            },
                "_setTeamUpdate");
        }
        private void _setIsAthleteNameSplit(bool value)
        {
            if (ClientTrace.IsTraceState)
            {
                Trace.TraceVerbose(string.Format("_setIsAthleteNameSplit ({0})", value));
            }
            DispatcherService.BeginInvoke(delegate
            {
                IsAthleteNameSplit = value;
            },
                "_setIsAthleteNameSplit");
        }
        private void _setIsShowAthleteHeight(bool value)
        {
            if (ClientTrace.IsTraceState)
            {
                Trace.TraceVerbose(string.Format("_setIsShowAthleteHeight ({0})", value));
            }
            DispatcherService.BeginInvoke(delegate
            {
                IsShowAthleteHeight = value;
            },
                "_setIsShowAthleteHeight");
        }
        /// <summary>
        /// Each _notify* method raises Problem synchronously with one problem kind. All except this
        /// one ignore a null item, which lets them take the possibly null result of
        /// _appendActionLogItem directly.
        /// </summary>
        private void _notifyRemoveProblem()
        {
            Problem?.Invoke(this, new ClientProblemEventArgs(new ClientRemoveProblem()));
        }
        private void _notifyErrorProblem(ClientActionLogItem item)
        {
            if (item == null)
            {
                return;
            }
            Problem?.Invoke(this, new ClientProblemEventArgs(new ClientErrorProblem(item)));
        }
        private void _notifyWarningProblem(ClientActionLogItem item)
        {
            if (item == null)
            {
                return;
            }
            Problem?.Invoke(this, new ClientProblemEventArgs(new ClientWarningProblem(item)));
        }
        private void _notifyWorkOfflineProblem(ClientActionLogItem item)
        {
            if (item == null)
            {
                return;
            }
            Problem?.Invoke(this, new ClientProblemEventArgs(new ClientWorkOfflineProblem(item)));
        }
        private void _notifyOfflineProblem(ClientActionLogItem item)
        {
            if (item == null)
            {
                return;
            }
            Problem?.Invoke(this, new ClientProblemEventArgs(new ClientOfflineProblem(item)));
        }
        private void _notifyConnectionProblem(ClientActionLogItem item)
        {
            if (item == null)
            {
                return;
            }
            // A log item in the Cancel state is reported as undropped; any other state is reported
            // as a dropped connection.
            Problem?.Invoke(this, new ClientProblemEventArgs((item.State == ProgressState.Cancel) ? new ClientUndroppedProblem(item) : (IClientProblem)new ClientDroppedProblem(item)));
        }
        private void _notifySyncProblem(ClientActionLogItem item)
        {
            if (item == null)
            {
                return;
            }
            Problem?.Invoke(this, new ClientProblemEventArgs(new ClientSyncProblem(item)));
        }
        private void _notifyMergeProblem(ClientActionLogItem item)
        {
            if (item == null)
            {
                return;
            }
            Problem?.Invoke(this, new ClientProblemEventArgs(new ClientMergeProblem(item)));
        }
        /// <summary>
        /// A popup turns the success into a ClientNotification in place of the usual removal of an
        /// individual problem.
        /// </summary>
        private void _notifyRemoveIndividual(ClientActionLogItem item, bool popup)
        {
            if (item == null)
            {
                return;
            }
            if (popup)
            {
                Problem?.Invoke(this, new ClientProblemEventArgs(new ClientNotification(item)));
                return;
            }
            Problem?.Invoke(this, new ClientProblemEventArgs(new ClientRemoveIndividualProblem(item)));
        }
        private void _notifyIndividualProblem(ClientActionLogItem item)
        {
            if (item == null)
            {
                return;
            }
            Problem?.Invoke(this, new ClientProblemEventArgs(new ClientIndividualProblem(item)));
        }
        /// <summary>
        /// Routes a log item to one problem kind. The process falls back to the item's own process,
        /// and None means no notification. A merge of DataMerge goes to the merge problem first.
        /// Error, warning or cancel goes to the sync problem for sync work, or to an individual
        /// problem if the process asks for one; anything else clears the individual problem.
        /// </summary>
        private void _notifyActionLogItem(ClientActionLogItem item, ClientProcessType process, bool sync = false, bool merge = false)
        {
            if (item == null)
            {
                return;
            }
            if (process == ClientProcessType.None)
            {
                process = item.Process;
            }
            if (process == ClientProcessType.None)
            {
                return;
            }
            if (merge && (process == ClientProcessType.DataMerge))
            {
                _notifyMergeProblem(item);
                return;
            }
            if (item.State.IsErrorWarningCancel())
            {
                if ((sync || process.IsSync()))
                {
                    _notifySyncProblem(item);
                }
                else if (process.IsNotifyProblem())
                {
                    _notifyIndividualProblem(item);
                }
            }
            else
            {
                _notifyRemoveIndividual(item, process.IsNotifySuccess());
            }
        }
        /// <summary>
        /// Builds a log item from action input and result. The item is not built when both are null
        /// or the process is a load, and null is returned. The item is built and returned even when
        /// ActionLog has no subscribers.
        /// </summary>
        private ClientActionLogItem _appendActionLogItem(ClientActionInput input, ClientActionResult result, ClientProcessType process)
        {
            if (((input == null) && (result == null)) || process.IsLoad())
            {
                return null;
            }
            var item = ClientActionLogItem.Build(process, input, result, null, null, 0, 0, null);
            ActionLog?.Invoke(this, new ClientActionLogEventArgs(item));
            return item;
        }
        /// <summary>
        /// Same as the overload above, but it also records the local and master ids, the affected
        /// count and the attempt number.
        /// </summary>
        private ClientActionLogItem _appendActionLogItem(ClientActionInput input, ClientActionResult result, ClientProcessType process, EntityId localId, EntityId masterId, int affected, int attempt)
        {
            if (((input == null) && (result == null)) || process.IsLoad())
            {
                return null;
            }
            var item = ClientActionLogItem.Build(process, input, result, localId, masterId, affected, attempt, null);
            ActionLog?.Invoke(this, new ClientActionLogEventArgs(item));
            return item;
        }
        /// <summary>
        /// Builds the item from a result with an explicit state overriding the result's own state.
        /// The input and ids are left empty.
        /// </summary>
        private ClientActionLogItem _appendActionLogItem(ProgressState state, ClientActionResult result, ClientProcessType process)
        {
            if ((result == null) || process.IsLoad())
            {
                return null;
            }
            var item = ClientActionLogItem.Build(process, null, result, null, null, 0, 0, state);
            ActionLog?.Invoke(this, new ClientActionLogEventArgs(item));
            return item;
        }
        /// <summary>
        /// Unlike the result-based overloads, this one returns null when ActionLog has no
        /// subscribers or the message is blank. Callers that pass the result on to a _notify*
        /// method then raise no problem.
        /// </summary>
        private ClientActionLogItem _appendActionLogItem(ProgressState state, string message, int grouper, ClientProcessType process = ClientProcessType.None)
        {
            if ((ActionLog == null) || message.IsEmptyOrWhiteSpace())
            {
                return null;
            }
            var item = ClientActionLogItem.Build(process, state, message, grouper);
            ActionLog.Invoke(this, new ClientActionLogEventArgs(item));
            return item;
        }
        /// <summary>
        /// Same as the message overload above, but it also records the local and master ids.
        /// </summary>
        private ClientActionLogItem _appendActionLogItem(ProgressState state, string message, int grouper, ClientProcessType process, EntityId localId, EntityId masterId)
        {
            if ((ActionLog == null) || message.IsEmptyOrWhiteSpace())
            {
                return null;
            }
            var item = ClientActionLogItem.Build(process, state, message, grouper, localId, masterId);
            ActionLog.Invoke(this, new ClientActionLogEventArgs(item));
            return item;
        }

        #endregion

        #region Permissions

        /// <summary>
        /// Filters the cache by the effective permissions under the cache lock. If anything was
        /// removed or changed, the affected registered entities are updated and their types are
        /// added to _cacheUpdated. PromptCache runs only after the lock is released. promptUpdate
        /// marks permissions for the next timed update and restarts its counter.
        /// </summary>
        private void _UpdatePermissions(bool promptUpdate)
        {
            var changed = false;
            using (_cacheLocker.Lock())
            {
                if (_cache?.PermissionFilterEntities(_PermissionsHelper, EffectivePermissions) ?? false)
                {
                    _UpdateRegisteredEntities(_cache.GetUpdateIds(), ClientService.CacheEntityUpdateFlag.Update);
                    _cacheUpdated |= _cache.GetUpdateTypes();
                    changed = true;
                }
            }
            if (promptUpdate)
            {
                _updatePermissions = true;
                _updateTimerCounter = 0;
            }
            if (changed)
            {
                PromptCache();
            }
        }
        #endregion

        #region Updating

        /// <summary>
        /// Ignores the request while a manual update is already pending or queued. Otherwise it
        /// marks the launch, waits ManualUpdateRateLimit so repeated requests fold into one, and
        /// then runs the update.
        /// </summary>
        private async void _ManualUpdateLaunchBegin()
        {
            if (_manualUpdateLaunching || _manualUpdateQueued)
            {
                return;
            }
            await _ManualUpdateLaunchAsync().ConfigureAwait(false);
        }
        private async Task _ManualUpdateLaunchAsync()
        {
            Trace.TraceVerbose("Manual update initiated");
            _manualUpdateLaunching = true;
            await Task.Delay(ManualUpdateRateLimit).ConfigureAwait(false);
            await _launchManualUpdate().ConfigureAwait(false);
        }
        /// <summary>
        /// Returns false when no launch is pending. queued moves the pending launch into the queued
        /// state; without it the launch is just released, because another update covers it.
        /// </summary>
        private bool _ResetManualUpdateLaunching(bool queued = false)
        {
            if (!_manualUpdateLaunching)
            {
                return false;
            }
            Trace.TraceVerbose(_manualUpdateQueued ? "Manual update queued" : "Manual update released");
            if (queued)
            {
                _manualUpdateQueued = true;
            }
            _manualUpdateLaunching = false;
            return true;
        }
        /// <summary>
        /// Takes the bulk Update mutex and then _updateMutex. The update runs only if the launch is
        /// still pending once both are held; a timer or in-flow update that cleared the flag in the
        /// meantime makes it a skip. _updateSkip is cleared so the next timer update is not
        /// skipped. On exit _manualUpdateQueued is cleared whether the update ran or not.
        /// </summary>
        private async Task _launchManualUpdate()
        {
            var actioned = false;
            using (var _launcher = CreateLauncherReset(nameof(_launchManualUpdate)))
            {
                using (var background = new ClientUpdater(BackgroundSequence))
                {
                    using (new DisposeAction(delegate {
                                _manualUpdateQueued = false;
                                Trace.TraceVerbose(actioned ? "Manual update complete" : "Manual update skipped");
                            }))
                    {
                        IClientContext context = null;
                        try
                        {
                            context = _launcher.Context = GetCreateContext();
                            (await _launcher.LockBulkMutex(ClientServiceBulkMutexType.Update).ConfigureAwait(false)).ThrowIfError();
                            (await _launcher.LockMutex(_updateMutex).ConfigureAwait(false)).ThrowIfError();
                            if (!_ResetManualUpdateLaunching(true))
                            {
                                return;
                            }
                            _updateSkip = false;
                            actioned = true;
                            (await _updateAll(_launcher, context).ConfigureAwait(false)).ThrowIfError();
                        }
                        catch (Exception e)
                        {
                            // When the service is already Dropped and the exception reports a
                            // drop, the background sequence is synced instead of reporting a
                            // failure, so an expected disconnect is not shown as an error.
                            if (LiveServiceState == ClientStateEnum.Dropped && e.ContainsIsDropped())
                            {
                                background.Sync(null, null);
                            }
                            else
                            {
                                background.Exception("Failed to update", e);
                            }
                            _setLastError("Update error - " + e.CompositeMessage(), false, false, false);
                            _checkDropped(context, e, background);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Timer-driven update under the same two mutexes. If a manual update ran in-flow just
        /// before, _updateSkip makes this tick skip once, unless permissions are waiting for a
        /// refresh. A pending manual launch is released, because this update makes it unnecessary.
        /// </summary>
        private async Task _launchTimerUpdate()
        {
            using (var _launcher = CreateLauncherReset(nameof(_launchTimerUpdate)))
            {
                using (var background = new ClientUpdater(BackgroundSequence))
                {
                    IClientContext context = null;
                    try
                    {
                        context = _launcher.Context = GetCreateContext();
                        (await _launcher.LockBulkMutex(ClientServiceBulkMutexType.Update).ConfigureAwait(false)).ThrowIfError();
                        (await _launcher.LockMutex(_updateMutex).ConfigureAwait(false)).ThrowIfError();
                        if (_updateSkip)
                        {
                            _updateSkip = false;
                            if (!_updatePermissions)
                            {
                                return;
                            }
                        }
                        _ResetManualUpdateLaunching(false);
                        (await _updateAll(_launcher, context).ConfigureAwait(false)).ThrowIfError();
                    }
                    catch (Exception e)
                    {
                        if (LiveServiceState == ClientStateEnum.Dropped && e.ContainsIsDropped())
                        {
                            background.Sync(null, null);
                        }
                        else
                        {
                            background.Exception("Failed to update", e);
                        }
                        _setLastError("Update error - " + e.CompositeMessage(), false, false, false);
                        _checkDropped(context, e, background);
                    }
                }
            }
        }
        /// <summary>
        /// With athlete test sync enabled but no athlete ids selected, there is nothing to sync and
        /// no mutex is taken. Otherwise only the cached test-sync athletes are updated, under the
        /// same mutexes as the full update.
        /// </summary>
        private async Task _launchTestUpdate()
        {
            if (IsAthleteTestSyncEnabled && (!_testSyncAthleteIds.Any()))
            {
                return;
            }
            var actioned = false;
            using (var _launcher = CreateLauncherReset(nameof(_launchTestUpdate)))
            {
                using (var background = new ClientUpdater(BackgroundSequence))
                {
                    using (new DisposeAction(delegate {
                                Trace.TraceVerbose(actioned ? "Test update complete" : "Test update skipped");
                            }))
                    {
                        IClientContext data = null;
                        try
                        {
                            data = _launcher.Context = GetCreateContext();
                            (await _launcher.LockBulkMutex(ClientServiceBulkMutexType.Update).ConfigureAwait(false)).ThrowIfError();
                            (await _launcher.LockMutex(_updateMutex).ConfigureAwait(false)).ThrowIfError();
                            actioned = true;
                            (await _UpdateCacheTestSyncAthletes(_launcher, data).ConfigureAwait(false)).ThrowIfError();
                        }
                        catch (Exception e)
                        {
                            if (LiveServiceState == ClientStateEnum.Dropped && e.ContainsIsDropped())
                            {
                                background.Sync(null, null);
                            }
                            else
                            {
                                background.Exception("Failed to update", e);
                            }
                            _setLastError("Update error - " + e.CompositeMessage(), false, false, false);
                            _checkDropped(data, e, background);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Runs the full update with a launcher and context supplied by the caller and releases any
        /// pending manual launch. _updateSkip is set before the result is checked, so even a failed
        /// update makes the next timer tick skip. The ClientUpdater may be null, so failures are
        /// still recorded through _setLastError.
        /// </summary>
        private async Task _manualUpdate(IClientLauncher launcher, IClientContext context, ClientUpdater launch)
        {
            try
            {
                _ResetManualUpdateLaunching(false);
                var result = await _updateAll(launcher, context).ConfigureAwait(false);
                _updateSkip = true;
                result.ThrowIfError();
            }
            catch (Exception e)
            {
                launch?.Exception("Failed to update", e);
                _setLastError("Update error - " + e.CompositeMessage(), false, false, false);
                _checkDropped(context, e, launch);
            }
        }
        #endregion
    }
}
