/*
 * Keeps one LINQ to SQL data context per managed thread in _dataContexts, under a lock, and
 * recreates a context when it is forced, cleared or marked stale. ProtectDB and _DB work together:
 * a protection counter stops a context from being disposed while queries run on it, and requests
 * to replace it are held back as a stale flag until the last protection ends. All SubmitChanges
 * overloads lead to one method that refreshes data-status rows, submits, runs success callbacks,
 * resets contexts and raises Changed. The file also holds a length-prefixed gzip text codec,
 * availability-state notifications, jump history and leaderboard queries, and baseline statistics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.IO;
using System.IO.Compression;

using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Linq.Expressions;

using ELTENOR.Library;
using ELTENOR.Model;

namespace ELTENOR.Data
{
    public partial class Database : IDisposable
    {
        #region DB operations

        /// <summary>
        /// Cохранение действующей активации прибора
        /// </summary>
        public void SetActivation(ELTENOR.Model.Activation act)
        {
            // Protection keeps this thread's context alive across the lookup and the submit; if it
            // was marked stale meanwhile, it is discarded when the block ends.
            using (ProtectDB(false, false))
            {
                // Looks up by Key. A missing key inserts a full row; an existing row gets only
                // CodeDate and Code, so its KeyDate and KeyInfo are kept.
                Activation aDB = DB.Activations.Where(a => a.Key == act.Key).FirstOrDefault();
                if (aDB == null)
                    DB.Activations.InsertOnSubmit(new Activation { Key = act.Key, KeyDate = act.KeyDate, KeyInfo = act.KeyInfo, CodeDate = act.CodeDate, Code = act.Code });
                else
                {
                    aDB.CodeDate = act.CodeDate;
                    aDB.Code = act.Code;
                }
                // Submits on the context directly, not through the SubmitChanges wrapper, so no
                // status update, callback, context reset or Changed event follows.
                DB.SubmitChanges();
            }
        }

        public Task SetActivationAsync(ELTENOR.Model.Activation act)
        {
            return TaskUtils.FromAction(() => SetActivation(act));
        }

        #endregion

        #region Support for storage of large result history

        /// <summary>
        /// Fetches or creates this thread's context and raises its ProtectedCount; the returned
        /// disposable lowers it again, so nested calls stack. Once the context is no longer
        /// protected and is stale, or the caller asked for isStaleOnExit, _DB(true, true) disposes
        /// and removes it, and the next access builds a fresh one. Throws when _DB returns null,
        /// which happens after disposal.
        /// </summary>
        IDisposable ProtectDB(bool isNew = false, bool isStaleOnExit = false)
        {
            Context context = _DB(isNew, false);
            if (context == null) throw new DatabaseException("Database context not available", null);
            context.ProtectedCount++;
            return new DisposeAction(() =>
            {
                context.ProtectedCount--;
                if (!context.IsProtected && (context.IsStale | isStaleOnExit))
                    _DB(true, true);
            });
        }

        TransactionProtector ProtectTransaction()
        {
            return new TransactionProtector(this);
        }

        /// <summary>
        /// Order matters: status rows are updated before the submit so they go in with it, and
        /// callbacks run only after it succeeds. Because DynamicInvoke wraps callback exceptions, a
        /// failing callback ends in the general catch and surfaces as a DatabaseException even
        /// though the data was already saved.
        /// </summary>
        void SubmitChanges(EntityTypeFlag changes, TransactionProtector protectTransaction, List<Delegate> onSuccess, Delegate onFailure = null)
        {
            try
            {
                // MatchOne is true when any listed flag is set; e.g. changes = Athlete runs only
                // UpdateDataStatusAthletes.
                if (changes.MatchOne(EntityTypeFlag.AttributeType | EntityTypeFlag.AttributeValue)) UpdateDataStatusAttributes();
                if (changes.MatchOne(EntityTypeFlag.Athlete)) UpdateDataStatusAthletes();

                DB.SubmitChanges();
                if (onSuccess != null)
                    foreach (Delegate d in onSuccess)
                    {
                        // Called with no arguments, so every delegate in the list must take no
                        // parameters.
                        d.DynamicInvoke();
                    }
                // Drops cached entities everywhere: this thread's unprotected context is disposed
                // and every other context is marked stale.
                ResetDB(true);
                if (protectTransaction != null) protectTransaction.IsComplete = true;
                Changed?.Invoke(this, new ChangedEventArgs(changes));
            }
            catch (ChangeConflictException e)
            {
                ResetDB(true);
                if (onFailure != null)
                    onFailure.DynamicInvoke();
                // HandleChangeConflict always throws, so the conflict still reaches the caller
                // after onFailure has run.
                HandleChangeConflict(e);
            }
            catch (Exception e)
            {
                ResetDB(true);
                throw new DatabaseException("Database operation failed - " + e.Message, e);
            }
        }

        /// <summary>
        /// Wraps a single Action into a one-item list; with all defaults (EntityTypeFlag.None) no
        /// status rows are updated.
        /// </summary>
        void SubmitChanges(EntityTypeFlag changes = EntityTypeFlag.None, TransactionProtector protectTransaction = null, Action onSuccess = null, Delegate onFailure = null)
        {
            SubmitChanges(changes, protectTransaction, onSuccess == null ? null : new List<Delegate> { onSuccess }, onFailure);
        }

        /// <summary>
        /// Converts the single entity type to its flag with ToFlag and forwards.
        /// </summary>
        void SubmitChanges(EntityType change, TransactionProtector protectTransaction, List<Delegate> onSuccess, Delegate onFailure = null)
        {
            SubmitChanges(change.ToFlag(), protectTransaction, onSuccess, onFailure);
        }

        void SubmitChanges(EntityType change, TransactionProtector protectTransaction, Action onSuccess = null, Delegate onFailure = null)
        {
            SubmitChanges(change.ToFlag(), protectTransaction, onSuccess == null ? null : new List<Delegate> { onSuccess }, onFailure);
        }

        #endregion

        #region Compression of big data

        /// <summary>
        /// Output layout: 4 bytes from BitConverter holding the UTF-8 byte count, then the gzip
        /// stream. For "abc" the prefix holds 3; the count is of bytes, not chars, so a non-ASCII
        /// char adds more than one.
        /// </summary>
        static byte[] Compress(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);

            MemoryStream mso = new MemoryStream();

            // leaveOpen is true because disposing the GZipStream writes the gzip footer, and the
            // memory stream must still be readable after that.
            using (GZipStream sourceStream = new GZipStream(mso, CompressionMode.Compress, true))
            {
                sourceStream.Write(bytes, 0, bytes.Length);
            }
            // Rewinds so the whole compressed stream is read from its start.
            mso.Position = 0;

            byte[] cdata = new byte[mso.Length];
            mso.Read(cdata, 0, cdata.Length);

            byte[] gzBuffer = new byte[cdata.Length + 4];
            Buffer.BlockCopy(cdata, 0, gzBuffer, 4, cdata.Length);
            Buffer.BlockCopy(BitConverter.GetBytes(bytes.Length), 0, gzBuffer, 0, 4);
            return gzBuffer;
        }

        /// <summary>
        /// Reads the 4-byte prefix to size the output buffer, then inflates the rest of the input.
        /// </summary>
        static string Decompress(byte[] gzBuffer)
        {
            using (MemoryStream msi = new MemoryStream())
            {
                int dataLength = BitConverter.ToInt32(gzBuffer, 0);
                msi.Write(gzBuffer, 4, gzBuffer.Length - 4);

                byte[] bytes = new byte[dataLength];

                msi.Position = 0;
                using (GZipStream sourceStream = new GZipStream(msi, CompressionMode.Decompress))
                {
                    int offset = 0;
                    // Read may return fewer bytes than asked, so it loops; a 0 result ends early
                    // and leaves the remaining bytes zero.
                    while (offset < bytes.Length)
                    {
                        int read = sourceStream.Read(bytes, offset, bytes.Length - offset);
                        if (read == 0) break;
                        offset += read;
                    }
                }
                // Decodes the whole buffer, including any bytes left unfilled.
                return Encoding.UTF8.GetString(bytes);
            }
        }

        #endregion

        /// <summary>
        /// Prints the table, then each conflicting column's original, current and database values
        /// to the console, then throws the same exception again.
        /// </summary>
        private void HandleChangeConflict(ChangeConflictException e)
        {
            foreach (ObjectChangeConflict occ in DB.ChangeConflicts)
            {
                MetaTable table = DB.Mapping.GetTable(occ.Object.GetType());
                Console.WriteLine("Table name: {0}", table.TableName);
                Console.WriteLine();
                Console.WriteLine();
                foreach (MemberChangeConflict mcc in occ.MemberConflicts)
                {
                    Console.WriteLine("Column name : {0}", mcc.Member.Name);
                    Console.WriteLine("Original value : {0}", mcc.OriginalValue);
                    Console.WriteLine("Current value : {0}", mcc.CurrentValue);
                    Console.WriteLine("Database value : {0}", mcc.DatabaseValue);
                    Console.WriteLine();
                }
            }

            throw e;
        }

        #region Disposable model

        /// <summary>
        /// Only the first call does work. ResetDB(true, true) disposes this thread's context and
        /// moves Opened to Closed. DisposeDB then sets _isDisposed under the lock, so any later _DB
        /// call returns null.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                if (disposing)
                {
                    ResetDB(true, true);
                    ResetCache();
                    DisposeDB();
                }

                _isDisposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion

        #region Database Availability and Diagnostics

        public event EventHandler<DatabaseAvailabilityStateEventArgs> Availability;

        /// <summary>
        /// The setter ignores equal values, so it traces and raises Availability only on a real
        /// change, passing the new and old states. Failed is traced as Error, Repairing as Warning,
        /// all others as Information.
        /// </summary>
        public DatabaseAvailabilityState AvailabilityState
        {
            get { return _AvailabilityState; }
            private set
            {
                if (value == _AvailabilityState) return;
                DatabaseAvailabilityState oldValue = _AvailabilityState;
                _AvailabilityState = value;
                Trace.TraceEvent(value == DatabaseAvailabilityState.Failed ?
                    TraceEventTypeEx.Error
                    : (value == DatabaseAvailabilityState.Repairing ?
                        TraceEventTypeEx.Warning
                        : TraceEventTypeEx.Information),
                    0, $"Database state - {value}");
                Availability?.Invoke(this, new DatabaseAvailabilityStateEventArgs(value, oldValue));
            }
        }

        /// <summary>
        /// Contexts are keyed by managed thread id, so each thread uses its own DataContext, a
        /// class that is not thread-safe.
        /// </summary>
        static int ContextThreadID { get { return Thread.CurrentThread.ManagedThreadId; } }

        /// <summary>
        /// With an existing protected context, clear=false returns it (marked stale if force), and
        /// clear=true marks it stale and returns null, leaving disposal to ProtectDB's exit. An
        /// unprotected one is reused only when neither force nor clear is set and it is not stale;
        /// otherwise it is disposed, then removed (clear) or replaced by a new one. Example: NewDB
        /// inside a ProtectDB block returns the same context marked stale, and it is replaced when
        /// the block ends.
        /// </summary>
        Context _DB(bool force, bool clear)
        {
            lock (_dataContexts)
            {
                if (_isDisposed) return null;

                int thread_id = ContextThreadID;

                if (_dataContexts.TryGetValue(thread_id, out Context context))
                {
                    if (context.IsProtected)
                    {
                        if (!clear & force) context.IsStale = true;
                        if (!clear) return context;
                        context.IsStale = true;
                        return null;
                    }

                    if (!force && !clear && !context.IsStale) return context;

                    context.Dispose();

                    // Without clear, the entry is overwritten below, so no removal is needed.
                    if (clear) _dataContexts.Remove(thread_id);
                }

                if (clear) return null;

                context = new Context(_SetupNewDataContext(), thread_id);

                _dataContexts[thread_id] = context;
                return context;
            }
        }

        /// <summary>
        /// Null after disposal.
        /// </summary>
        MelvoZoDataContext DB { get { return _DB(false, false)?.DB; } }

        /// <summary>
        /// Forces a new context unless the current one is protected; in that case it returns that
        /// one, now marked stale.
        /// </summary>
        MelvoZoDataContext NewDB() { return _DB(true, false)?.DB; }

        /// <summary>
        /// With all, this thread's unprotected context is disposed and dropped. Other threads'
        /// contexts, and a protected current one, are only marked stale, so each owner rebuilds its
        /// context on next access or at protection end. Without all, only this thread's context is
        /// cleared via _DB(true, true). setClosed changes the state only from Opened.
        /// </summary>
        void ResetDB(bool all = false, bool setClosed = false)
        {
            if (all)
            {
                lock (_dataContexts)
                {
                    int thread_id = ContextThreadID;

                    bool removeThis = false;

                    foreach (Context context in _dataContexts.Values)
                    {
                        if (context.ThreadID == thread_id && !context.IsProtected)
                        {
                            context.Dispose();
                            removeThis = true;
                        }
                        else
                            context.IsStale = true;
                    }

                    // Removed after the loop because changing a dictionary while enumerating it
                    // throws.
                    if (removeThis) _dataContexts.Remove(thread_id);
                }
            }
            else
                _DB(true, true);

            if (setClosed && AvailabilityState == DatabaseAvailabilityState.Opened)
                AvailabilityState = DatabaseAvailabilityState.Closed;
        }

        void DisposeDB()
        {
            lock (_dataContexts)
            {
                _dataContexts.Clear();
                _isDisposed = true;
            }
        }

        /// <summary>
        /// Each context gets its own connection from NativeSql; object tracking is on unless asked
        /// otherwise.
        /// </summary>
        MelvoZoDataContext _SetupNewDataContext(bool objectTrackingEnabled = true)
        {
            return new MelvoZoDataContext(NativeSql.NewDbConnection(ConnectionString)) { ObjectTrackingEnabled = objectTrackingEnabled };
        }

        #endregion

        /// <summary>
        /// Negative inDays returns DateTimeExtensions.RecentValue. Otherwise it counts back from
        /// local midnight and converts to UTC: inDays = 7 gives midnight seven local days ago.
        /// </summary>
        static DateTime InDaysToFromDate(int inDays)
        {
            if (inDays < 0) return DateTimeExtensions.RecentValue;
            DateTime from_date = DateTime.Today; // server-based time matched with local dates
            from_date = from_date.AddDays(-inDays);
            return from_date.ToUniversalTime();
        }

        // For Debriefing Rankings - bootstrap all types of jumps, baseline and leaderboards.
        public List<Guid> GetJumpHistoryIDs(JumpType jumpType, int topN, DateTime fromDate, DateTime? toDate = null, bool? isAvailable = null)
        {
            // The inner join leaves out jumps that have no DataUpdates row. Filters compose on
            // IQueryable and run as one SQL query at ToList, inside the protection.
            using (ProtectDB())
            {
                var result_ids = from j in DB.Jumps
                                 join u in DB.DataUpdates on j.Id equals u.Id
                                 select new
                                 {
                                     Id = j.Id,
                                     RecordedDate = j.RecordedDate,
                                     JumpType = j.JumpType,
                                     DataState = u.DataState
                                 }
                                 into t

                                 where t.RecordedDate >= fromDate
                                 select t;

                if (toDate != null)
                {
                    result_ids = from j in result_ids
                                where j.RecordedDate <= toDate
                                select j;
                }

                // A null or unknown jumpType applies no type filter.
                if (jumpType != null && !jumpType.IsUnknown)
                {
                    result_ids = from j in result_ids
                                  where j.JumpType == jumpType.TypeId
                                  select j;
                }

                if (isAvailable != null)
                {
                    // Filters on the bit with value 4 in DataState: set for true, clear for false.
                    const byte IS_AVAILABLE_MASK = 4;
                    if ((bool)isAvailable)
                    { result_ids = from u in result_ids where (u.DataState & IS_AVAILABLE_MASK) != 0 select u; }
                    else
                    { result_ids = from u in result_ids where (u.DataState & IS_AVAILABLE_MASK) == 0 select u; }
                }


                // Newest first.
                var ids = from j in result_ids
                          orderby j.RecordedDate descending
                          select j.Id;

                // select TOP N only if requested N is positive
                if (topN > 0)
                {
                    ids = ids.Take(topN);
                }

                return ids.ToList();
            }
        }

        #region Leaderboard

        /// <summary>
        /// Percent results go to the asymmetry leaderboard and all other units to the non-asymmetry
        /// one, both under one protection.
        /// </summary>
        public List<LeaderboardEntry> GetLeaderboard(JumpType jumpType, ResultTerm resultTerm, Guid? athleteAttributeValueId, int topN, DateTime fromDate, DateTime? toDate = null)
        {
            using (ProtectDB())
            {
                if (resultTerm.ResultUnit == UnitType.Percent)
                {
                    return _GetLeaderboardAsym(jumpType, resultTerm, athleteAttributeValueId, topN, fromDate, toDate);
                }

                return _GetLeaderboardNonAsym(jumpType, resultTerm, athleteAttributeValueId, topN, fromDate, toDate);
            }
        }

        /// <summary>
        /// Convenience overload with no attribute filter and no upper date bound.
        /// </summary>
        public List<LeaderboardEntry> GetLeaderboard(JumpType jumpType, ResultTerm resultTerm, int topN, int inDays = -1)
        {
            return GetLeaderboard(jumpType, resultTerm, null, topN, InDaysToFromDate(inDays), null);
        }


        #endregion

        #region Athlete History

        /// <summary>
        /// Runs on the current thread's context without ProtectDB. A topN of zero or less returns
        /// all matching ids, newest first.
        /// </summary>
        public List<Guid> GetAthleteJumpIdHistory(Guid athleteId, JumpType jumpType, int topN = 0, int inDays = -1)
        {
            DateTime from_date = InDaysToFromDate(inDays);

            // result query select expression
            IQueryable<Guid> jump_ids =
                from j in DB.Jumps
                where j.AthleteId == athleteId
                    && j.JumpType == jumpType.TypeId
                    && j.RecordedDate >= from_date
                orderby j.RecordedDate descending
                select j.Id;

            // select TOP N only if requested N is positive
            if (topN <= 0) return jump_ids.ToList();
            return jump_ids.Take(topN).ToList();
        }


        public List<HistoryResult> GetAthleteHistoryResults(Guid athleteId, JumpType jumpType, ResultTerm resultTerm, int topN = 0, int inDays = -1, ResultLimb? trialLimb = null)
        {
            DateTime from_date = InDaysToFromDate(inDays);

            // Forwards with no upper date and null for the last two arguments.
            return GetAthleteHistoryResults(athleteId, jumpType, resultTerm, topN, from_date, null, trialLimb, null, null);
        }

        #endregion

        #region Baseline calculation


        /// <summary>
        /// Uses the population standard deviation, sqrt((Σx² − (Σx)²/n)/n). For scores 2 and 4: sum
        /// 6, sum of squares 20, (20 − 18)/2 = 1, so StdDev 1, average 3, CoV 0.333, min 2, max 4.
        /// </summary>
        static void _CalculateBaseline(BaselineResult baseline, List<double> scores)
        {
            baseline.TrialCount = scores.Count;

            // Seeded with the opposite extremes so the first score replaces both; an empty list
            // leaves them at these values.
            baseline.MinResult = Double.MaxValue;
            baseline.MaxResult = Double.MinValue;

            double sum = 0, sum_sqr = 0;

            for (int k = 0; k < scores.Count; k++)
            {
                double score = scores[k];
                sum += score;
                sum_sqr += MathHelper.Square(score);
                if (score < baseline.MinResult) baseline.MinResult = score;
                if (score > baseline.MaxResult) baseline.MaxResult = score;
            }

            double trial_count = baseline.TrialCount;
            // An empty list gives 0/0 = NaN here.
            baseline.AverageResult = sum / trial_count;
            // A single trial gives StdDev 0.
            baseline.StdDev = trial_count > 1
                ? Math.Sqrt((sum_sqr - MathHelper.Square(sum) / trial_count) / trial_count)
                : 0;
            // CoV is 0 when the average is not positive, which includes NaN.
            baseline.CoV = baseline.AverageResult > 0
                ? baseline.StdDev / baseline.AverageResult
                : 0;
        }

        #endregion
    }
}
