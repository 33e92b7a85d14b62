using LorreTra.ClientModel;
using ELTENOR.Core;
using ELTENOR.Library;
using ELTENOR.Model;
using Serilog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ELTENOR.Client
{
    public partial class ClientService : BaseService, IClientService, IClientControl, IClientStatus, System.ComponentModel.INotifyPropertyChanged, IClientPermission, IClientAccess, IClientRegister, IDisposable
    {
        #region AthleteMedia Methods

        /// <summary>
        /// Loads on demand and returns null when nothing is found or the loaded value is not
        /// AthleteMedia.
        /// </summary>
        internal async Task<AthleteMedia?> LoadAthleteMediaAsync(Guid id, RegisterType register, bool immediate)
        {
            var result = await this._DemandLoadEntityDataAsync(
                EntityId.FromValue(EntityType.AthleteMedia, id),
                register,
                immediate)
                .ConfigureAwait(false);

            return result?.Value as AthleteMedia;
        }

        internal IList<AthleteMedia> GetAthleteMedia(RegisterType register)
        {
            var results = new Collection<AthleteMedia>();
            // The copy and the registration both happen while the cache lock is held, so the cache
            // cannot change between reading records and registering them. A missing cache leaves
            // the collection empty.
            using ( _cacheLocker.Lock() )
            {
                results.CopyRecordsFrom(
                    this._cache?.GetVisibleAthleteMedia(),
                    (EntityPart)_LoadOuterCount
                );
                return this._RegisterRecords(results, register);
            }
        }

        #endregion

        #region AttributeType Methods

        internal AttributeType? GetAttributeType(Guid id, RegisterType register)
        {
            using ( _cacheLocker.Lock() )
            {
                // The lookup is limited to visible records, so a hidden attribute type returns
                // null as if it were absent.
                var type = this._cache?.GetVisibleRecord<AttributeType>(EntityType.AttributeType, id)
                    ?.CopyRecord((EntityPart)_LoadOuterCount);

                return this._RegisterRecord(type, register);
            }
        }

        internal AttributeType? GetAttributeTypeByName(AttributeScope scope, string name, RegisterType register)
        {
            using ( _cacheLocker.Lock() )
            {
                var att = this._findAttributeTypeByName(scope, name)?.CopyRecord((EntityPart)_LoadOuterCount);
                return this._RegisterRecord(att, register);
            }
        }

        internal IList<AttributeType> GetAttributeTypes(AttributeScope scope, bool isFilterUnused, RegisterType register)
        {
            var results = new Collection<AttributeType>();
            using ( _cacheLocker.Lock() )
            {
                results.CopyRecordsFrom(
                    this._cache?.GetVisibleAttributeTypesByScope(scope, isFilterUnused),
                    (EntityPart)_LoadOuterCount
                );
                return this._RegisterRecords(results, register);
            }
        }

        #endregion

        #region AttributeValue Methods

        internal AttributeValue? GetAttributeValue(Guid id, RegisterType register)
        {
            using ( _cacheLocker.Lock() )
            {
                var value = this._cache?.GetVisibleRecord<AttributeValue>(EntityType.AttributeValue, id)?.CopyRecord((EntityPart)_LoadOuterCount);
                return this._RegisterRecord(value, register);
            }
        }
        internal AttributeValue? GetAttributeValueByName(Guid typeId, string name, RegisterType register)
        {
            using ( _cacheLocker.Lock() )
            {
                var att = this._findAttributeValueByName(typeId, name)?.CopyRecord((EntityPart)_LoadOuterCount);
                return this._RegisterRecord(att, register);
            }
        }

        public AttributeValue? GetAttributeValueByNames(AttributeScope scope, string typeName, string valueName, RegisterType register)
        {
            using ( _cacheLocker.Lock() )
            {
                var att = this._findAttributeValueByNames(scope, typeName, valueName)?.CopyRecord((EntityPart)_LoadOuterCount);
                return this._RegisterRecord(att, register);
            }
        }

        internal IList<AttributeValue> GetAttributeValues(AttributeScope scope, RegisterType register)
        {
            var results = new Collection<AttributeValue>();
            using ( _cacheLocker.Lock() )
            {
                results.CopyRecordsFrom(
                    this._cache?.GetVisibleAttributeValues().Where(av => av.TypeScope == scope),
                    (EntityPart)_LoadOuterCount
                );
                return this._RegisterRecords(results, register);
            }
        }

        internal IList<AttributeValue> GetAttributeValues(Guid typeId, bool isFilterUnused, RegisterType register)
        {
            var results = new Collection<AttributeValue>();
            using ( _cacheLocker.Lock() )
            {
                results.CopyRecordsFrom(
                    this._cache?.GetVisibleAttributeValuesByTypeId(typeId, isFilterUnused),
                    (EntityPart)_LoadOuterCount
                );
                return this._RegisterRecords(results, register);
            }
        }

        internal int GetAttributeUsageCount(EntityId id)
        {
            using ( _cacheLocker.Lock() )
            {
                // A missing cache counts as zero usages.
                return this._cache?.GetAttributeUsageCount(id) ?? 0;
            }
        }

        #endregion

        #region Recording Methods

        internal Recording? GetRecording(Guid id, RegisterType register)
        {
            using ( _cacheLocker.Lock() )
            {
                var recording = this._cache?.GetVisibleRecord<Recording>(EntityType.Recording, id)
                    ?.CopyRecord((EntityPart)_LoadOuterCount);

                return this._RegisterRecord(recording, register);
            }
        }

        /// <summary>
        /// Loads on demand and returns null when nothing is found or the loaded value is not a
        /// Recording.
        /// </summary>
        internal async Task<Recording?> LoadRecordingAsync(Guid id, RegisterType register, bool immediate)
        {
            var result = await this._DemandLoadEntityDataAsync(
                EntityId.FromValue(EntityType.Recording, id),
                register,
                immediate)
                .ConfigureAwait(false);

            return result?.Value as Recording;
        }

        internal IList<Recording> GetRecordings(RegisterType register)
        {
            var results = new Collection<Recording>();
            using ( _cacheLocker.Lock() )
            {
                results.CopyRecordsFrom(
                    this._cache?.GetVisibleRecordings(),
                    (EntityPart)_LoadOuterCount
                );
                return this._RegisterRecords(results, register);
            }
        }

        internal IList<Recording> GetRecordingsByIds(IEnumerable<Guid> recordingIds, RegisterType register)
        {
            var results = new Collection<Recording>();
            using ( _cacheLocker.Lock() )
            {
                results.CopyRecordsFrom(
                    this._cache?.GetVisibleRecordingsByIds(recordingIds),
                    (EntityPart)_LoadOuterCount
                );
                return this._RegisterRecords(results, register);
            }
        }

        internal async Task<IList<Recording>> LoadRecordingsByIdsAsync(IEnumerable<Guid> recordingIds, RegisterType register, bool immediate)
        {
            var results = new Collection<Recording>();
            // Only the cache snapshot is taken under the lock. The lock is released before the
            // await below, so the demand load does not run while the cache is held.
            using ( _cacheLocker.Lock() )
            {
                results.CopyRecordsFrom(
                    this._cache?.GetVisibleRecordingsByIds(recordingIds),
                    (EntityPart)_LoadOuterCount
                );
            }

            // A null id sequence becomes an empty list, which skips the demand load. Ids that
            // produce no EntityId are filtered out.
            var entityIds =
                recordingIds?.Select(id => EntityId.FromValue(EntityType.Recording, id))
                    .Where(eid => eid != null)
                    .ToList()
                ?? new List<EntityId>();

            if ( entityIds.Count > 0 )
            {
                var result = await this._DemandLoadEntityDatasAsync(
                    entityIds,
                    register,
                    immediate)
                    .ConfigureAwait(false);

                // Records returned by the demand load are appended after those already copied from
                // the cache.
                results.CopyRecordsFrom(result?.Value?.OfType<Recording>() ?? Enumerable.Empty<Recording>(), (EntityPart)_LoadOuterCount);
            }

            // Registration happens here, outside the cache lock, once both cached and loaded
            // records are gathered.
            return this._RegisterRecords(results, register);
        }

        internal IList<Recording> GetRecordingsByAthleteId(Guid athleteId, RegisterType register = RegisterType.No)
        {
            var results = new Collection<Recording>();
            using ( _cacheLocker.Lock() )
            {
                results.CopyRecordsFrom(
                    this._cache?.GetVisibleRecordingsByAthleteId(athleteId),
                    (EntityPart)_LoadOuterCount
                );
                return this._RegisterRecords(results, register);
            }
        }

        internal Recording? GetLastRecordingByAthleteId(Guid athleteId, RegisterType register)
        {
            using ( _cacheLocker.Lock() )
            {
                var recording = this._cache?.GetLastVisibleRecordingByAthleteId(athleteId)
                    ?.CopyRecord((EntityPart)_LoadOuterCount);

                return this._RegisterRecord(recording, register);
            }
        }

        internal int GetRecordingCountByAthleteId(Guid athleteId)
        {
            using ( _cacheLocker.Lock() )
            {
                // The count uses only records already in the cache; nothing is loaded on demand. A
                // missing cache gives 0.
                return this._cache
                    ?.GetVisibleRecordingsByAthleteId(athleteId)
                    ?.Count()
                    ?? 0;
            }
        }

        #endregion

        #region Test Methods

        internal Jump? GetTest(Guid id, RegisterType register)
        {
            using ( _cacheLocker.Lock() )
            {
                var test = this._cache?.GetVisibleRecord<Jump>(EntityType.Test, id)
                    ?.CopyRecord((EntityPart)_LoadOuterCount);

                return this._RegisterRecord(test, register);
            }
        }

        internal async Task<Jump?> GetTestAsync(Guid id, RegisterType register, EntityFromType from)
        {
            // The cache is consulted only when the Inner flag is set. The outer query runs only
            // when the cache gave nothing and the Outer flag is set. The register argument is
            // applied only on the cache path; the outer value is returned as it comes back.
            var test          = from.HasFlag(EntityFromType.Cache) ? this.GetTest(id, register) : null;
            if ( test != null || !from.HasFlag(EntityFromType.Source) )
                return test;

            // The context comes from GetCreateContext on every outer call, and the query goes to
            // LiveProvider.
            var context    = this.GetCreateContext();
            var outerValue =
                await _outerQueryGet(
                    context,
                    this.LiveProvider,
                    EntityId.FromValue(EntityType.Test, id),
                    true)
                    .ConfigureAwait(false);

            return outerValue?.Value as Jump;
        }

        /// <summary>
        /// Loads on demand and returns null when nothing is found or the loaded value is not a
        /// Jump.
        /// </summary>
        internal async Task<Jump?> LoadTestAsync(Guid id, RegisterType register, bool immediate)
        {
            var result = await this._DemandLoadEntityDataAsync(
                EntityId.FromValue(EntityType.Test, id),
                register,
                immediate)
                .ConfigureAwait(false);

            return result?.Value as Jump;
        }

        internal IList<Jump> GetTests(RegisterType register)
        {
            var results = new Collection<Jump>();
            using ( _cacheLocker.Lock() )
            {
                results.CopyRecordsFrom(
                    this._cache?.GetVisibleTests(),
                    (EntityPart)_LoadOuterCount
                );
                return this._RegisterRecords(results, register);
            }
        }

        internal IList<Jump> GetTestsByIds(IEnumerable<Guid> jumpIds, RegisterType register = RegisterType.No)
        {
            var results = new Collection<Jump>();
            using ( _cacheLocker.Lock() )
            {
                results.CopyRecordsFrom(
                    this._cache?.GetVisibleTestsByIds(jumpIds),
                    (EntityPart)_LoadOuterCount
                );
                return this._RegisterRecords(results, register);
            }
        }

        internal async Task<IList<Jump>> LoadTestsByIdsAsync(IEnumerable<Guid> jumpIds, RegisterType register, bool immediate)
        {
            var results = new Collection<Jump>();
            // Only the cache snapshot is taken under the lock. The lock is released before the
            // await below, so the demand load does not run while the cache is held.
            using ( _cacheLocker.Lock() )
            {
                results.CopyRecordsFrom(
                    this._cache?.GetVisibleTestsByIds(jumpIds),
                    (EntityPart)_LoadOuterCount
                );
            }

            // A null id sequence becomes an empty list, which skips the demand load. Ids that
            // produce no EntityId are filtered out.
            var entityIds =
                jumpIds?.Select(id => EntityId.FromValue(EntityType.Test, id))
                    .Where(eid => eid != null)
                    .ToList()
                ?? new List<EntityId>();

            if ( entityIds.Count > 0 )
            {
                var result = await this._DemandLoadEntityDatasAsync(
                    entityIds,
                    register,
                    immediate)
                    .ConfigureAwait(false);

                // Records returned by the demand load are appended after those already copied from
                // the cache.
                results.CopyRecordsFrom(result?.Value?.OfType<Jump>() ?? Enumerable.Empty<Jump>(), (EntityPart)_LoadOuterCount);
            }

            return this._RegisterRecords(results, register);
        }

        internal IList<Jump> GetTestsByAthleteId(Guid athleteId, RegisterType register = RegisterType.No)
        {
            var results = new Collection<Jump>();
            using ( _cacheLocker.Lock() )
            {
                results.CopyRecordsFrom(
                    this._cache?.GetVisibleTestsByAthleteId(athleteId),
                    (EntityPart)_LoadOuterCount
                );
                return this._RegisterRecords(results, register);
            }
        }

        /// <summary>
        /// Returns only the ids of the visible tests for an athlete, optionally
        /// narrowed by a filter applied to the cached test records.
        /// </summary>
        internal IList<Guid> GetTestIdsByAthleteId(Guid athleteId, Func<Jump, bool>? filter = null)
        {
            using ( _cacheLocker.Lock() )
            {
                // With no filter, every visible test id for the athlete is returned. With a
                // filter, the filter sees the cached records themselves, not copies. A missing
                // cache yields an empty list in both branches.
                if ( filter == null )
                    return this._cache
                               ?.GetVisibleTestsByAthleteId(athleteId)
                               ?.Select(j => j.Id)
                               .ToList()
                           ?? new List<Guid>();
                else
                    return this._cache
                               ?.GetVisibleTestsByAthleteId(athleteId)
                               ?.Where(filter)
                               .Select(j => j.Id)
                               .ToList()
                           ?? new List<Guid>();
            }
        }

        internal Jump GetLastTestByAthleteId(Guid athleteId, RegisterType register)
        {
            using ( _cacheLocker.Lock() )
            {
                var test = this._cache?.GetLastVisibleTestByAthleteId(athleteId)
                    ?.CopyRecord((EntityPart)_LoadOuterCount);

                return this._RegisterRecord(test, register);
            }
        }

        internal int GetTestCountByAthleteId(Guid athleteId)
        {
            using ( _cacheLocker.Lock() )
            {
                // The count uses only records already in the cache; nothing is loaded on demand. A
                // missing cache gives 0.
                return this._cache
                    ?.GetVisibleTestsByAthleteId(athleteId)
                    ?.Count()
                    ?? 0;
            }
        }

        internal async Task<int> CountMatchingTestsAsync(Guid athleteId, DateTime recordingDate, string jumpTypeId)
        {
            // Force a full load of the athlete's Test records, so that the whole set
            // is cached before querying for the number of matching tests.
            await this._TestLoadAsync(new List<EntityId>()
            {
                EntityId.FromValue(EntityType.Athlete, athleteId),
            }, false)
            .ConfigureAwait(false);

            using ( _cacheLocker.Lock() )
            {
                // The count runs under the lock only after the load above has finished, so it sees
                // the athlete's full test set. A missing cache gives 0.
                return this._cache
                    ?.CountVisibleMatchingTests(athleteId, recordingDate, jumpTypeId)
                    ?? 0;
            }
        }

        internal async Task<Tuple<int, int, int>> CountMaxTrialsInTestsAsync
        (
            List<Guid>               testIds,
            IProgress                progress = null,
            CancellationToken        cancelToken = default
        )
        {
            // The result tuple is ordered (both, left, right). An empty id list skips the loop and
            // returns three zeros.
            int max_both = 0, max_left = 0, max_right = 0;
            int ntests = testIds.Count;
            progress?.UpdateProgress(0.0, $"Loading test results...");
            for( int itest = 0; itest < ntests; ++itest )
            {
                // Tests are loaded one at a time, in order, without registration, so each await
                // completes before the next id is read.
                var test = await LoadTestAsync(testIds[itest], RegisterType.No, false);
                // A test that cannot be loaded adds nothing to the maxima.
                if( test == null )
                    continue;
                if( test.JumpType.PossibleLimb == PossibleLimbs.Both )
                {
                    max_both = Math.Max( max_both, test.Trials.Count );
                    if( test.Trials.Count > max_both )
                    {
                        max_both = test.Trials.Count;
                    }
                }
                else
                {
                    // Left and right counts are taken separately, so a test contributes its own
                    // per-limb trial counts to each maximum.
                    max_left  = Math.Max( max_left, test.Trials.Count( t => t.IsLeftLimb ) );
                    max_right = Math.Max( max_right, test.Trials.Count( t => t.IsRightLimb ) );
                }
                // Progress is reported before the loop index advances. With 4 tests it reports 0,
                // 0.25, 0.5 and 0.75, then 1.0 after the loop.
                progress?.UpdateProgress( (double)itest / (double)ntests, "" );
                // Cancellation is checked only after a test has been processed. The maxima
                // gathered so far are still returned rather than discarded.
                if( cancelToken.IsCancellationRequested )
                {
                    break;
                }
            }
            progress?.UpdateProgress( 1.0, "" );
            return Tuple.Create( max_both, max_left, max_right );
        }

        internal IList<Jump> GetTestsByAthleteIds(IEnumerable<Guid> athleteIds, RegisterType register)
        {
            var results = new Collection<Jump>();
            using ( _cacheLocker.Lock() )
            {
                results.CopyRecordsFrom(
                    this._cache?.GetVisibleTestsByAthleteIds(athleteIds),
                    (EntityPart)_LoadOuterCount
                );
                return this._RegisterRecords(results, register);
            }
        }

        #endregion

        #region TestRecording Methods

        internal JumpRecording? GetTestRecording(Guid jumpId, RegisterType register)
        {
            using ( _cacheLocker.Lock() )
            {
                var recording = this._cache?.GetVisibleTestRecordingByJumpId(EntityId.FromValue(EntityType.Test, jumpId))
                    ?.CopyRecord((EntityPart)_LoadOuterCount);

                return this._RegisterRecord(recording, register);
            }
        }

        internal async Task<JumpRecording> LoadTestRecordingAsync(Guid jumpId, RegisterType register, bool immediate)
        {
            var jumpEntityId = EntityId.FromValue(EntityType.Test, jumpId);
            // Both a null jump id and a null recording id end the call with null, before any load
            // is attempted.
            if ( jumpEntityId == null )
                return null;

            var recordingEntityId = this.GetRecordingIdFromTestId(jumpEntityId);
            if ( recordingEntityId == null )
                return null;

            return await this.LoadJumpAsync(jumpId, register, immediate);
        }

        public IList<JumpRecording> GetTestRecordings(IEnumerable<Guid> jumpIds, RegisterType register = RegisterType.Basic)
        {
            var results = new Collection<JumpRecording>();
            using ( _cacheLocker.Lock() )
            {
                results.CopyRecordsFrom(
                    this._cache?.GetVisibleTestRecordingsByJumpIds(jumpIds),
                    (EntityPart)_LoadOuterCount
                );
                return this._RegisterRecords(results, register);
            }
        }

        public async Task<IList<JumpRecording>> LoadTestRecordingsAsync(IEnumerable<Guid> jumpIds, RegisterType register, bool immediate)
        {
            var entityIds = new List<EntityId>();
            // A test id is dropped entirely when it yields no EntityId, when the test is not
            // visible in the cache, or when it has no recording. Only tests with both halves go
            // into the load list, so a null or empty input loads nothing and returns an empty
            // list.
            jumpIds?.ForEach(
                jumpId =>
                {
                    var jumpEntityId = EntityId.FromValue(EntityType.Test, jumpId);
                    if ( jumpEntityId == null )
                        return;

                    var recordingEntityId = this.GetRecordingIdFromTestId(jumpEntityId);
                    if ( recordingEntityId == null )
                        return;

                    // The test id is added before its recording id. The pair loop below relies on
                    // this order, so the two ids must stay adjacent and in this sequence.
                    entityIds.Add(jumpEntityId);
                    entityIds.Add(recordingEntityId);
                });

            var result = await this._DemandLoadEntityDatasAsync(
                    entityIds,
                    register,
                    immediate)
                .ConfigureAwait(false);

            var jumpRecordings = new List<JumpRecording>();
            if ( result?.Value == null )
                return jumpRecordings;

            // N.b. this expects a tandem list of test/recording pairs...
            for ( int ix = 0, ixEnd = result.Value.Count - 1; ix < ixEnd; ix+=2 )
            {
                if ( result.Value.IndexedItem(ix) is Jump jump &&
                     result.Value.IndexedItem(ix + 1) is Recording recording )
                {
                    jumpRecordings.Add(new JumpRecording(jump, recording));
                }
            }

            return jumpRecordings;
        }

        internal EntityId GetRecordingIdFromTestId(EntityId testId)
        {
            using ( _cacheLocker.Lock() )
            {
                var test = this._cache?.GetVisibleRecord<Jump>(testId);
                if ( test == null )
                    return null;

                // A test that has no recording yields null, just like a test that is not in the
                // cache.
                return test.Recording?.EntityId;
            }
        }

        #endregion

        #region Misc Public Methods

        internal string GetCachedAttributeValueName(Guid attributeValueId)
        {
            using ( _cacheLocker.Lock() )
            {
                // When the cache has no name for the value, the id's string form is returned
                // instead, so the result is never null from this path.
                return this._cache?.GetAttributeValueName(attributeValueId)
                        ?? attributeValueId.ToString();
            }
        }

        internal ELTENOR.Model.Attribute? CreateAttribute(Guid attributeValueId)
        {
            using ( _cacheLocker.Lock() )
            {
                return this._cache?.CreateAttribute(attributeValueId);
            }
        }

        /// <summary>
        /// Some unfortunate duplication of the limited aspect of the cache contents
        /// required for permissions evaluation. Having always followed the approach
        /// of 'not caching full sets' this will appear somewhat incongruent (i.e.
        /// that we cache these full sets when the set of avs is small, but don't
        /// cache say the full set of test or athlete records), however as this
        /// information will be accessed often for permission evaluations and as this
        /// function is to be used in place of a potential avc query for attributes
        /// with no selectivity.
        /// This at least allows the permissions evaluations to be performed without
        /// attempting a contact with the server for (potentially) large numbers of
        /// queries for access on individual athletes.
        /// </summary>
        internal List<Guid> GetCachedAthleteAttributeValueIds(EntityId entityId)
        {
            using ( _cacheLocker.Lock() )
            {
                // The permissions helper reads the cache while this lock is held.
                return this._PermissionsHelper.GetAthleteAttributeValueIds(entityId, this._cache);
            }
        }

        public IList<IEntity> FindHiddenEntities(RegisterType register)
        {
            var results = new Collection<IEntity>();
            using ( _cacheLocker.Lock() )
            {
                // Hidden entities are copied and registered like visible ones, under the same
                // lock.
                results.CopyRecordsFrom(
                    this._cache?.FindHidden(),
                    (EntityPart)_LoadOuterCount
                );
                return this._RegisterRecords(results, register);
            }
        }

        public IList<EntityId> FindCachedRecordIds<T>(EntityType entity, Func<T, bool> match)
            where T : class, IEntity
        {
            using ( _cacheLocker.Lock() )
            {
                // Null values are removed before the match is applied, so the predicate never
                // receives null. A missing cache gives an empty list.
                return this._cache
                    ?.GetValues<T>(entity)
                    ?.Where(v => v != null)
                    ?.Where(match)
                    ?.Select(v => v.EntityId)
                    ?.ToList()
                    ?? new List<EntityId>();
            }
        }

        #endregion
    }
}
