/*
 * Adapts an IClientService to the IFullDataShim interface. Most methods forward to one of the
 * service's collections: attribute types and values, athletes, recordings, tests (used for jumps)
 * and test recordings. Creates and modifies check the returned result and turn a failure into an
 * exception; deletes go through CheckThrowDeleteResult. Update events from the service are queued
 * on the dispatcher, and only there raise Changed and, in monitoring mode, Update. The constructor
 * subscribes to those updates and the first Dispose call unsubscribes.
 */
using LorreTra.ClientModel;
using ELTENOR.Library;
using ELTENOR.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ELTENOR.Client
{
    /// <summary>
    /// Client for the model - shim to translate model functionality to client sevices.
    /// Since client messages are on another thread, a dispatcher is used
    /// to call the notify system on the main thread.
    /// </summary>
    public class ClientServiceShim : IFullDataShim, IDisposable
    {
        /// <summary>
        /// Flag to avoid doing things multiple times inadvertently!
        /// </summary>
        bool _disposed;

        /// <summary>
        /// The client service used for all shim operations.
        /// </summary>
        private IClientService ClientService { get; }

        /// <summary>
        /// The dispatcher service/queue reference for dispatching micros etc. to the main thread.
        /// </summary>
        /// <remarks>
        /// This is a service, which will usually be a queued service since this is typically done to marshal object access to the main thread.
        /// It doesn't have to be, but there is no point using an inline service that runs on the same thread adding a task that would have to disconnect from that thread.
        /// </remarks>
        private IDispatcherService DispatcherService { get; }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="clientService">The main ELTENOR client service to use for shim operations.</param>
        /// <param name="dispatcherService">The dispatcher service to use for ensuring events are dispatched onto the main thread.</param>
        public ClientServiceShim(IClientService clientService, IDispatcherService dispatcherService)
        {
            // Both dependencies are required. A null argument throws here, before the Update
            // subscription below is made, so no handler is ever attached for a shim whose
            // construction failed.
            ClientService = clientService ?? throw new ArgumentNullException(nameof(clientService));
            DispatcherService = dispatcherService ?? throw new ArgumentNullException(nameof(dispatcherService));

            // From here until Dispose, every update from the client service is forwarded through
            // ClientService_Update, and the service keeps a reference to this shim through the
            // handler.
            ClientService.Update += ClientService_Update;
        }

        /// <summary>
        /// Free unmanaged and managed resources.
        /// </summary>
        public void Dispose()
        {
            // Repeat calls return here, so the handler is removed only once and later calls do
            // nothing.
            if (_disposed) // Don't dispose multiple times
                return;

            // After this, new updates from the client service are no longer queued onto the
            // dispatcher for this shim.
            ClientService.Update -= ClientService_Update;

            _disposed = true;
        }

        /// <summary>
        /// Raised for every forwarded update with the updated and loaded flags merged into one
        /// value, so listeners learn which entity kinds changed but not whether they were updated
        /// or loaded.
        /// </summary>
        public event EventHandler<ChangedEventArgs> Changed;

        /// <summary>
        /// Runs on the dispatcher's thread, called from the Notify delegate queued in
        /// ClientService_Update. For example, if one kind is reported as updated and another as
        /// loaded, Changed gets a single value holding both flags, while Update keeps them in
        /// separate fields.
        /// </summary>
        private void _notify(EntityTypeFlag updated, EntityTypeFlag loaded)
        {
            Changed?.Invoke(this, new ChangedEventArgs(updated | loaded));

            // IsMonitored is read when the queued notification runs, not when the update arrived,
            // so toggling it in between changes whether Update fires.
            if (IsMonitored)
            {
                Update?.Invoke(this, new UpdateEventArgs(updated, loaded));
            }
        }

        /// <summary>
        /// Flag that enables monitoring mode.
        /// This separates out full update messages when in monitoring mode since it would not be helpful to start, say, two+ monitors at the same time.
        /// </summary>
        public bool IsMonitored { get; set; }

        /// <summary>
        /// Carries the updated and loaded flags separately, exactly as received from the client
        /// service, and is raised only while IsMonitored is true.
        /// </summary>
        public event EventHandler<UpdateEventArgs> Update;

        /// <summary>
        /// Called on the client service's thread. It does no work there beyond queuing, so every
        /// Changed and Update handler runs on the dispatcher's thread instead.
        /// </summary>
        private void ClientService_Update(object sender, UpdateEventArgs e)
        {
            // The Notify operation takes place on the main, UI thread, because the notify system can be bound to UI elements.
            // You can't (or shouldn't) modify bound data from another thread.

            void Notify()
            {
                // The using block ends the monitor scope even if a handler of Changed or Update
                // throws.
                using (TimerStats.Monitor("ClientServiceShim-Notify"))
                {
                    // The local function captures e, so the flags reported are those of this
                    // particular update even though they are read later on the dispatcher.
                    _notify(e.Updated, e.Loaded);
                }
            }

            // Only the delegate is handed to the queue; the event arguments reach _notify through
            // the closure rather than as a parameter.
            DispatcherService.Queue.Add(Notify);
        }

        /// <summary>
        /// The shim needs no setup beyond its constructor, so the updater is not used and the task
        /// completes immediately with true.
        /// </summary>
        public Task<bool> InitialiseAsync(IProgressUpdater updater = null)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Single lookups like this one hand the register option straight to the service collection
        /// and return its task as is, so a null result or a fault comes from the service unchanged.
        /// </summary>
        public Task<AttributeType> GetAttributeTypeAsync(Guid typeId, RegisterType register = RegisterType.No)
        {
            return ClientService.AttributeTypes.GetByIdAsync(typeId, register);
        }

        public Task<AttributeValue> GetAttributeValueAsync(Guid valueId, RegisterType register = RegisterType.No)
        {
            return ClientService.AttributeValues.GetByIdAsync(valueId, register);
        }

        /// <summary>
        /// Name lookups always pass RegisterType.No. A missing match gives Guid.Empty rather than
        /// null, so callers must test for Guid.Empty.
        /// </summary>
        public async Task<Guid> GetAttributeValueIdByNameAsync(Guid attributeTypeId, string name)
        {
            var result =
                await ClientService.AttributeValues.GetByNameAsync(attributeTypeId, name, RegisterType.No)
                .ConfigureAwait(false);
            // A null result gives Guid.Empty through the null-conditional; otherwise the found
            // value's Id is returned.
            return result?.Id ?? Guid.Empty;
        }

        /// <summary>
        /// Same contract as the lookup by type id, but the value is found from the scope, the type
        /// name and the value name together, and Guid.Empty means no match.
        /// </summary>
        public async Task<Guid> GetAttributeValueIdByTypeValueNamesAsync(AttributeScope scope, string attributeTypeName, string attributeValueName)
        {
            var result =
                await ClientService.AttributeValues
                .GetByNamesAsync(scope, attributeTypeName, attributeValueName, RegisterType.No);
            return result?.Id ?? Guid.Empty;
        }

        /// <summary>
        /// Returns Guid.Empty when no attribute type of that name is found in the given scope.
        /// </summary>
        public async Task<Guid> GetAttributeTypeIdByNameAsync(AttributeScope scope, string name)
        {
            var result =
                await ClientService.AttributeTypes.GetByNameAsync(scope, name, RegisterType.No)
                .ConfigureAwait(false);
            return result?.Id ?? Guid.Empty;
        }

        public ObservableCollectionEx<Athlete> GetObservableAthletes()
        {
            return ClientService.Athletes.GetObservableCollection();
        }

        public Task<IList<Activation>> GetActivationsAsync()
        {
            return ClientService.Activations.GetCollectionAsync();
        }

        /// <summary>
        /// The id returned comes from the value the service gives back after the create, not from
        /// the recording passed in.
        /// </summary>
        public async Task<Guid> AddRecordingAsync(Recording recording, EntityPart part)
        {
            var result = await ClientService.Recordings.CreateAsync(recording, part).ConfigureAwait(false);
            // This check comes before result.Value is read, so a failed create surfaces as the
            // client's error rather than as a null dereference on the next line.
            result.ThrowIfErrorOrNoValue();
            return result.Value.Id;
        }

        public async Task UpdateRecordingAsync(Recording recording, EntityPart part)
        {
            // Only the part passed in is sent. The result is checked but nothing is returned, so
            // success is signalled only by the task completing without an exception.
            var result = await ClientService.Recordings.ModifyAsync(recording, part).ConfigureAwait(false);
            result.ThrowIfErrorOrNoValue();
        }

        /// <summary>
        /// loadData picks the service's Load call instead of the Get call; both take the same
        /// register option.
        /// </summary>
        public Task<Recording> GetRecordingByIdAsync(Guid recordingId, bool loadData = false, RegisterType register = RegisterType.No)
        {
            if (loadData)
            {
                return ClientService.Recordings.LoadByIdAsync(recordingId, register);
            }
            return ClientService.Recordings.GetByIdAsync(recordingId, register);
        }

        public Task<IList<Recording>> GetRecordingsByIdAsync(List<Guid> recordingIds, bool loadData = false, RegisterType register = RegisterType.No)
        {
            if (loadData)
            {
                return ClientService.Recordings.LoadCollectionByIdsAsync(recordingIds, register);
            }
            return ClientService.Recordings.GetCollectionByIdsAsync(recordingIds, register);
        }

        /// <summary>
        /// Loads every requested jump recording, sorts them by recording date, then flattens their
        /// trial results in that order. If recording A is older than B, all of A's trial results
        /// come before B's in the first list, and A comes before B in the second.
        /// </summary>
        public async Task<Tuple<IList<EvaluationResultContainer>, IList<JumpRecording>>> GetResultsForJumpsAsync(IEnumerable<Guid> jumpIds, RegisterType register = RegisterType.No)
        {
            var result =
                await ClientService.TestRecordings.LoadCollectionByIdsAsync(jumpIds, register).ConfigureAwait(false);
            // Copying into a new list lets the sort work without reordering the collection the
            // service returned.
            var jumpRecordings = new List<JumpRecording>(result);
            // Ascending by DateOfRecording. List.Sort is not a stable sort, so recordings that
            // share a date can end up in any order relative to each other.
            jumpRecordings.Sort((l, r) => l.Item.Metadata.DateOfRecording.CompareTo(r.Item.Metadata.DateOfRecording));
            var collection = new System.Collections.ObjectModel.Collection<EvaluationResultContainer>();
            foreach (var jumpRecording in jumpRecordings)
            {
                foreach (var data in jumpRecording.Item.Trials)
                {
                    var value = data.ResultContainer;
                    // Trials without a result container are skipped, so the result list can be
                    // shorter than the total number of trials.
                    if (value != null)
                    {
                        collection.Add(value);
                    }
                }
            }
            // The second item is the sorted list, so its order matches the order in which results
            // were gathered into the first.
            return Tuple.Create<IList<EvaluationResultContainer>, IList<JumpRecording>>(collection, jumpRecordings);
        }

        /// <summary>
        /// With loadTrialResults the Load path is used and from is ignored; from only reaches the
        /// service on the Get path.
        /// </summary>
        public Task<Jump> GetJumpByIdAsync(Guid jumpId, bool loadTrialResults = false, RegisterType register = RegisterType.No, EntityFromType from = EntityFromType.Cache)
        {
            if (loadTrialResults)
            {
                return ClientService.Tests.LoadByIdAsync(jumpId, register);
            }
            return ClientService.Tests.GetByIdAsync(jumpId, register, from);
        }

        public Task<JumpRecording> GetJumpRecordingByIdAsync(Guid jumpId, bool loadData = false, RegisterType register = RegisterType.No)
        {
            if (loadData)
            {
                return ClientService.TestRecordings.LoadByIdAsync(jumpId, register);
            }
            return ClientService.TestRecordings.GetByIdAsync(jumpId, register);
        }

        /// <summary>
        /// Behaves the same as GetJumpByIdAsync with loadTrialResults set to true.
        /// </summary>
        public Task<Jump> GetJumpWithResultsAsync(Guid jumpId, RegisterType register = RegisterType.No)
        {
            return ClientService.Tests.LoadByIdAsync(jumpId, register);
        }

        public Task<int> CountMatchingJumpsAsync(Guid athleteId, DateTime recordingDate, string jumpTypeId)
        {
            return ClientService.Tests.CountMatchingTestsAsync(athleteId, recordingDate, jumpTypeId);
        }

        public Task<Tuple<int, int, int>> CountMaxTrialsInJumpsAsync(List<Guid> jumpIds, IProgress progress = null, CancellationToken cancelToken = default)
        {
            return ClientService.Tests.CountMaxTrialsInTestsAsync(jumpIds, progress, cancelToken);
        }

        /// <summary>
        /// As with the single-jump lookup, loadTrialResults chooses the Load collection call over
        /// the Get one for the whole id list.
        /// </summary>
        public Task<IList<Jump>> GetJumpsByIdAsync(List<Guid> selectedJumpIds, bool loadTrialResults = false, RegisterType register = RegisterType.No)
        {
            if (loadTrialResults)
            {
                return ClientService.Tests.LoadCollectionByIdsAsync(selectedJumpIds, register);
            }
            return ClientService.Tests.GetCollectionByIdsAsync(selectedJumpIds, register);
        }

        public Task<IList<JumpRecording>> GetJumpRecordingsByIdAsync(List<Guid> jumpIds, bool loadData = false, RegisterType register = RegisterType.No)
        {
            if (loadData)
            {
                return ClientService.TestRecordings.LoadCollectionByIdsAsync(jumpIds, register);
            }
            return ClientService.TestRecordings.GetCollectionByIdsAsync(jumpIds, register);
        }

        /// <summary>
        /// Item1 is the collection and Item2 the task, both as the service returned them; the tuple
        /// is only rebuilt with the element types this method declares.
        /// </summary>
        public Tuple<ObservableCollectionEx<JumpRecording>, Task> GetObservableJumpRecordings(List<Guid> athleteIds)
        {
            var collectionAndTask = ClientService.TestRecordings.GetObservableCollectionAndTask(athleteIds);
            return Tuple.Create<ObservableCollectionEx<JumpRecording>, Task>(collectionAndTask.Item1, collectionAndTask.Item2);
        }

        /// <summary>
        /// The whole athlete is sent with EntityParts.All, and the new id is read from the
        /// service's result after the error check.
        /// </summary>
        public async Task<Guid> AddAthleteAsync(Athlete newAthlete)
        {
            var result =
                await ClientService.Athletes.CreateAsync(newAthlete, EntityParts.All)
                .ConfigureAwait(false);
            result.ThrowIfErrorOrNoValue();
            return result.Value.Id;
        }

        /// <summary>
        /// Create a number of athletes based on a template, numbering their names.
        /// </summary>
        /// <param name="template">The athlete to base the new athletes on.</param>
        /// <param name="nAthletes">The number of athletes to create.</param>
        public async Task GenerateAthletesAsync(Athlete template, int nAthletes)
        {
            // A null template or a count of zero or less creates nothing and returns a completed
            // task.
            if (template == null || nAthletes <= 0)
                return;

            // Without a family name on the template, the numbering goes on the given name and the
            // family name stays empty; otherwise the given name is copied and the family name is
            // numbered. A template with given name "Test" and no family name yields "Test 1",
            // "Test 2" and so on.
            var isCombinedName = template.FamilyName.IsNullOrEmpty();
            // Counting starts at 1, so the numbers in the names run from 1 to nAthletes inclusive.
            for (var i = 1; i <= nAthletes; i++)
            {
                // The empty id is passed in because AddAthleteAsync returns the id taken from the
                // service's create result.
                var athlete = new Athlete(Guid.Empty)
                {
                    GivenName = isCombinedName ? string.Format("{0} {1}", template.GivenName, i) : template.GivenName,
                    FamilyName = isCombinedName ? string.Empty : string.Format("{0} {1}", template.FamilyName, i),
                };
                // The % operator binds tighter than +, so the height grows by i mod 50. With a
                // template height of 170, athlete 3 gets 173 and athlete 51 gets 171.
                athlete.HeightInCM = template.HeightInCM + i % 50;
                // The null-conditional keeps a null birth date null; otherwise each athlete's
                // birth date is i days after the template's.
                athlete.DateOfBirth = template.DateOfBirth?.AddDays(i);
                // Next(2) yields 0 or 1, and 1 maps to Female, so each athlete's gender is picked
                // at random.
                athlete.Gender = new Random().Next(2) == 1 ? Gender.Female : Gender.Male;
                athlete.ShowAttributes = ClientService.ShowAttributes;
                // Athletes are created one at a time in order. The first failure throws out of the
                // loop, and the athletes already created stay created.
                await AddAthleteAsync(athlete).ConfigureAwait(false);
            }
        }

        public async Task<Guid> AddAttributeTypeAsync(AttributeType attributeType)
        {
            var result =
                await ClientService.AttributeTypes.CreateAsync(attributeType, EntityParts.All)
                .ConfigureAwait(false);
            result.ThrowIfErrorOrNoValue();
            return result.Value.Id;
        }

        public async Task<Guid> AddAttributeValueAsync(AttributeValue attributeValue)
        {
            var result =
                await ClientService.AttributeValues.CreateAsync(attributeValue, EntityParts.All)
                .ConfigureAwait(false);
            result.ThrowIfErrorOrNoValue();
            return result.Value.Id;
        }

        public async Task UpdateAthleteAsync(Athlete athlete)
        {
            // The result is checked only for an error or a missing value; nothing from it is
            // returned.
            var result = await ClientService.Athletes.ModifyAsync(athlete, EntityParts.All).ConfigureAwait(false);
            result.ThrowIfErrorOrNoValue();
            return;
        }

        public async Task UpdateAttributeTypeAsync(AttributeType type)
        {
            var result = await ClientService.AttributeTypes.ModifyAsync(type, EntityParts.All).ConfigureAwait(false);
            result.ThrowIfErrorOrNoValue();
            return;
        }

        public async Task UpdateAttributeValueAsync(AttributeValue value)
        {
            var result = await ClientService.AttributeValues.ModifyAsync(value, EntityParts.All).ConfigureAwait(false);
            result.ThrowIfErrorOrNoValue();
        }

        /// <summary>
        /// Shared by every delete. Besides the usual error check, a null EntityId in the first item
        /// also counts as failure; the bool in the second item is not inspected.
        /// </summary>
        private static void CheckThrowDeleteResult(ClientResult<Tuple<EntityId, bool>> result)
        {
            result.ThrowIfErrorOrNoValue();
            if (result.Value.Item1 == null)
            {
                throw new ClientException("Invalid result value");
            }
        }

        public async Task DeleteAthleteAsync(Athlete athlete)
        {
            // Like the other deletes, the result goes through CheckThrowDeleteResult, so a null
            // entity id in the reply throws as well.
            var result = await ClientService.Athletes.DeleteAsync(athlete).ConfigureAwait(false);
            CheckThrowDeleteResult(result);
        }

        public async Task DeleteAttributeTypeAsync(AttributeType type)
        {
            var result = await ClientService.AttributeTypes.DeleteAsync(type).ConfigureAwait(false);
            CheckThrowDeleteResult(result);
        }

        public async Task DeleteAttributeValueAsync(AttributeValue value)
        {
            var result = await ClientService.AttributeValues.DeleteAsync(value).ConfigureAwait(false);
            CheckThrowDeleteResult(result);
        }

        /// <summary>
        /// Add an injury.  Not supported; the returned task is faulted.
        /// </summary>
        public Task AddInjuryAsync(Injury value)
        {
            return Task.FromException(new NotImplementedException());
        }

        /// <summary>
        /// Update an injury.  Not supported; the returned task is faulted.
        /// </summary>
        public Task UpdateInjuryAsync(Injury value)
        {
            return Task.FromException(new NotImplementedException());
        }

        /// <summary>
        /// Delete an injury.  Not supported; the returned task is faulted.
        /// </summary>
        public Task DeleteInjuryAsync(Injury value)
        {
            return Task.FromException(new NotImplementedException());
        }

        /// <summary>
        /// Keeps only the Guid of each entity id the service returns, in the order the service
        /// gives them.
        /// </summary>
        public async Task<IList<Guid>> GetJumpHistoryIDsAsync(JumpType jumpType, int topN, DateTime fromDate, DateTime? toDate = null)
        {
            var result =
                await ClientService.Tests.GetIdCollectionByHistoryAsync(jumpType, topN, fromDate, toDate)
                .ConfigureAwait(false);
            return result.Select(id => id.Id).ToList();
        }

        /// <summary>
        /// Always created with EntityParts.All, unlike UpdateJumpAsync, which sends only the part
        /// passed in.
        /// </summary>
        public async Task<Guid> AddJumpAsync(Jump jump)
        {
            var result =
                await ClientService.Tests.CreateAsync(jump, EntityParts.All)
                .ConfigureAwait(false);
            result.ThrowIfErrorOrNoValue();
            return result.Value.Id;
        }

        public async Task UpdateJumpAsync(Jump jump, EntityPart part)
        {
            var result = await ClientService.Tests.ModifyAsync(jump, part).ConfigureAwait(false);
            result.ThrowIfErrorOrNoValue();
        }

        public async Task DeleteJumpAsync(Jump jump)
        {
            var result = await ClientService.Tests.DeleteAsync(jump).ConfigureAwait(false);
            CheckThrowDeleteResult(result);
        }

        /// <summary>
        /// Returns DateTime.MinValue when the service finds no last jump for the athlete, so
        /// callers check for MinValue rather than null.
        /// </summary>
        public async Task<DateTime> GetAthleteLastRecordedDateAsync(Guid athleteId)
        {
            var result =
                await ClientService.Tests.GetLastByAthleteIdAsync(athleteId).ConfigureAwait(false);
            return result?.Metadata.DateOfRecording ?? DateTime.MinValue;
        }

        public Task<int> GetAthleteNumberJumpsAsync(Guid athleteId)
        {
            return ClientService.Tests.GetCountByAthleteIdAsync(athleteId);
        }

        public Task<int> GetAthleteNumberRecordingsAsync(Guid athleteId)
        {
            return ClientService.Recordings.GetCountByAthleteIdAsync(athleteId);
        }

        /// <summary>
        /// Unlike GetAthleteLastRecordedDateAsync, this returns null when no jump is found;
        /// otherwise it pairs the date with the Weight taken from that same last jump.
        /// </summary>
        public async Task<Tuple<DateTime, double>> GetAthleteLastWeightAsync(Guid athleteId)
        {
            var result =
                await ClientService.Tests.GetLastByAthleteIdAsync(athleteId).ConfigureAwait(false);
            if (result == null)
            {
                return null;
            }
            return Tuple.Create(result.Metadata.DateOfRecording, result.Weight);
        }

        public Task<Athlete> GetAthleteByIdAsync(Guid athleteId, RegisterType register = RegisterType.No)
        {
            return ClientService.Athletes.GetByIdAsync(athleteId, register);
        }

        public Task<Athlete> GetAthleteBySourceIdAsync(Guid sourceId, RegisterType register = RegisterType.No)
        {
            return ClientService.Athletes.GetBySourceIdAsync(sourceId, register);
        }

        public Task<string> GetAthleteNameByIdAsync(Guid athleteId)
        {
            return ClientService.Athletes.GetNameByIdAsync(athleteId);
        }

        public Task<Athlete> GetAthleteByNameAsync(string name, RegisterType register = RegisterType.No)
        {
            return ClientService.Athletes.GetByNameAsync(name, register);
        }

        /// <summary>
        /// Passes every filter to the service unchanged; a null attribute value id is forwarded as
        /// is.
        /// </summary>
        public Task<IList<LeaderboardEntry>> GetLeaderboardAsync(JumpType jumpType, ResultTerm resultTerm, Guid? athleteAttributeValueId, int topN, DateTime fromDate, DateTime? toDate)
        {
            return ClientService.Tests.GetLeaderboardAsync(jumpType, resultTerm, athleteAttributeValueId, topN, fromDate, toDate);
        }

        public Task<IList<HistoryResult>> GetAthleteHistoryResultsAsync(Guid athleteId, JumpType jumpType, ResultTerm resultTerm, int topN, DateTime fromDate, DateTime? toDate, ResultLimb? trialLimb = null, double? jumpParam = null, List<Guid> jumpAttributeValueIds = null)
        {
            return ClientService.Tests.GetAthleteHistoryResultsAsync(athleteId, jumpType, resultTerm, topN, fromDate, toDate, trialLimb, jumpParam, jumpAttributeValueIds);
        }

        public ObservableCollectionEx<Protocol> GetObservableProtocols()
        {
            return new ObservableCollectionEx<Protocol>();
        }

        public Task<ProtocolRW> GetProtocolRWAsync(Guid protocolId)
        {
            return Task.FromResult(default(ProtocolRW));
        }

        public Task AddProtocolAsync(Protocol newProtocol)
        {
            return Task.FromException(new NotImplementedException());
        }

        public Task UpdateProtocolAsync(Protocol protocol)
        {
            return Task.FromException(new NotImplementedException());
        }

        public Task DeleteProtocolAsync(Guid protocolId, bool keepJumps)
        {
            return Task.FromException(new NotImplementedException());
        }

        public Task<IList<AthleteProtocol>> GetAthleteProtocolsAsync(List<Guid> athleteIds)
        {
            return Task.FromResult<IList<AthleteProtocol>>(new List<AthleteProtocol>());
        }

        public ObservableCollectionEx<AthleteProtocol> GetObservableAthleteProtocols(List<Guid> athleteIds)
        {
            return new ObservableCollectionEx<AthleteProtocol>();
        }

        public Task AddAthleteProtocolAsync(AthleteProtocol athleteProtocol)
        {
            return Task.FromException(new NotImplementedException());
        }

        public Task UpdateAthleteProtocolAsync(AthleteProtocol athleteProtocol)
        {
            return Task.FromException(new NotImplementedException());
        }

        public Task DeleteAthleteProtocolAsync(Guid athleteProtocolId, bool keepJumps)
        {
            return Task.FromException(new NotImplementedException());
        }

        public Task<IList<Jump>> GetAthleteProtocolJumpsAsync(AthleteProtocol athleteProtocol)
        {
            return Task.FromResult<IList<Jump>>(new List<Jump>());
        }

        public ObservableCollectionEx<Jump> GetObservableAthleteProtocolJumps(AthleteProtocol athleteProtocol)
        {
            return new ObservableCollectionEx<Jump>();
        }
    }
}
