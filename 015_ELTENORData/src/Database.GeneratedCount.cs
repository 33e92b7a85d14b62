/*
 * Counts change-log rows in DB.DataUpdates that refer to tests and athletes, as selected by a
 * DatabaseEntityQueryInput. Test rows come from a join with DB.Jumps on Table 4 where RecordingId
 * is Guid.Empty. Athlete rows come from a join with DB.Athletes on Table 1 where Image is set and
 * no Table 12 update names that update's Id as OwnerId. Each part is narrowed by an update-order
 * threshold, athlete ids or local recording ids, and the two parts are summed. Id lists longer
 * than ContainsManyLimit are hashed and matched through WhereContainsKey instead of Contains.
 */
using System;
using System.Data;
using System.Data.Linq;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.Linq;
using System.Linq.Expressions;
using Ionic.Zip;
using ELTENOR.Library;
using ELTENOR.Model;

namespace ELTENOR.Data
{
    public partial class Database : IDisposable
    {
        // Get count of data update records for specified input entities.
        public int GetDataUpdateGeneratedEntityCount(DatabaseEntityQueryInput input)
        {
            // An input that selects nothing short-circuits before any query is built.
            if (input.IsNone)
                return 0;

            // While IsSyncData is set the method reports zero instead of counting.
            if (IsSyncData)
                return 0;

            // Any remote or test id filter makes the result zero, since no branch below can apply
            // those filters.
            if (input.RemoteIds != null || input.TestIds != null)
                return 0;

            int count = 0;

            EntityTypeFlag entities = input.Entities;
            var after_order =         input.AfterOrder;
            var athleteIds =          input.AthleteIds;
            // The hash is built only for lists longer than ContainsManyLimit; for shorter lists it
            // stays null and the ids go into the query through Contains.
            var athleteIdsHash =      athleteIds != null && athleteIds.Count > ContainsManyLimit ? athleteIds.ToHash() : null;
            // Only LocalIds whose Entity is Recording are kept; their Id values are matched
            // against the jump's Id in the test branch.
            var localRecordingIds =   input.LocalIds != null
                                      ? input.LocalIds
                                          .Where(id => id.Entity == EntityType.Recording)
                                          .Select(id => id.Id)
                                          .ToList()
                                      : null;
            // Chosen by the same length rule as athleteIdsHash.
            var localRecordingIdsHash = localRecordingIds != null && localRecordingIds.Count > ContainsManyLimit ? localRecordingIds.ToHash() : null;

            // Both queries run inside the disposable scope returned by ProtectDB, so it is
            // released once counting ends or a query throws.
            using (ProtectDB(false, false))
            {
                // Branch order sets precedence: a non-negative after_order wins over athlete ids,
                // which win over local recording ids.
                if (entities.MatchOne(EntityTypeFlag.Test))
                {
                    // Only updates with a later order count: with after_order 10, orders 11 and 12
                    // are counted and 10 is not.
                    if (after_order >= 0)
                    {
                        // If after_order is set and any id list is present, the test part adds
                        // nothing.
                        if (athleteIds == null && localRecordingIds == null)
                        {
                            count += DB.DataUpdates
                                .Join(DB.Jumps, u => u.Id, e => e.Id, (u, e) => new { u, e })
                                .Where(h => h.u.UpdateOrder > after_order && h.u.Table == 4 && h.e.RecordingId == Guid.Empty)
                                .Select(h => h.u.Action)
                                .Count();
                        }
                    }
                    else if (athleteIds != null)
                    {
                        // An empty athlete list adds nothing rather than counting every test.
                        if (athleteIds.Count > 0)
                        {
                            // The list is short enough to go into the query's Contains.
                            if (athleteIdsHash == null)
                            {
                                count += DB.DataUpdates
                                    .Join(DB.Jumps, u => u.Id, e => e.Id, (u, e) => new { u, e })
                                    .Where(h => h.u.Table == 4 && h.e.RecordingId == Guid.Empty && athleteIds.Contains(h.e.AthleteId))
                                    .Select(h => h.u.Action)
                                    .Count();
                            }
                            else
                            {
                                // After projecting to AthleteId, WhereContainsKey keeps only ids
                                // found in the hash, and the remaining rows are counted.
                                count += DB.DataUpdates
                                    .Join(DB.Jumps, u => u.Id, e => e.Id, (u, e) => new { u, e })
                                    .Where(h => h.u.Table == 4 && h.e.RecordingId == Guid.Empty)
                                    .Select(h => h.e.AthleteId)
                                    .WhereContainsKey(athleteIdsHash)
                                    .Count();
                            }
                        }
                    }
                    else if (localRecordingIds != null)
                    {
                        // An empty recording list adds nothing.
                        if (localRecordingIds.Count > 0)
                        {
                            if (localRecordingIdsHash == null)
                            {
                                count += DB.DataUpdates
                                    .Join(DB.Jumps, u => u.Id, e => e.Id, (u, e) => new { u, e })
                                    .Where(h => h.u.Table == 4 && h.e.RecordingId == Guid.Empty && localRecordingIds.Contains(h.e.Id))
                                    .Select(h => h.u.Action)
                                    .Count();
                            }
                            else
                            {
                                // Matches on the jump's Id through the hash built from local
                                // recording ids.
                                count += DB.DataUpdates
                                    .Join(DB.Jumps, u => u.Id, e => e.Id, (u, e) => new { u, e })
                                    .Where(h => h.u.Table == 4 && h.e.RecordingId == Guid.Empty)
                                    .Select(h => h.e.Id)
                                    .WhereContainsKey(localRecordingIdsHash)
                                    .Count();
                            }
                        }
                    }
                    else
                    {
                        // No order threshold or id filter: every Table 4 update on a jump without
                        // a recording counts.
                        count += DB.DataUpdates
                            .Join(DB.Jumps, u => u.Id, e => e.Id, (u, e) => new { u, e })
                            .Where(h => h.u.Table == 4 && h.e.RecordingId == Guid.Empty)
                            .Select(h => h.u.Action)
                            .Count();
                    }
                }

                // This part ignores localRecordingIds, so local ids alone leave the athlete count
                // unfiltered.
                if (entities.MatchOne(EntityTypeFlag.Athlete))
                {
                    if (after_order >= 0)
                    {
                        // If after_order is set together with athlete ids, the athlete part adds
                        // nothing.
                        if (athleteIds == null)
                        {
                            // The subquery excludes athlete updates that own a Table 12 update.
                            count += DB.DataUpdates
                                .Join(DB.Athletes, u => u.Id, e => e.Id, (u, e) => new { u, e })
                                .Where(h => h.u.UpdateOrder > after_order && h.u.Table == 1 && h.e.Image != null && !DB.DataUpdates.Any(su => su.OwnerId == h.u.Id && su.Table == 12))
                                .Select(h => h.u.Action)
                                .Count();
                        }
                    }
                    else if (athleteIds != null)
                    {
                        if (athleteIds.Count > 0)
                        {
                            if (athleteIdsHash == null)
                            {
                                count += DB.DataUpdates
                                    .Join(DB.Athletes, u => u.Id, e => e.Id, (u, e) => new { u, e })
                                    .Where(h => h.u.Table == 1 && h.e.Image != null && athleteIds.Contains(h.e.Id) && !DB.DataUpdates.Any(su => su.OwnerId == h.u.Id && su.Table == 12))
                                    .Select(h => h.u.Action)
                                    .Count();
                            }
                            else
                            {
                                // Same filter as the short-list case, but ids are checked against
                                // the hash after projecting to the athlete Id.
                                count += DB.DataUpdates
                                    .Join(DB.Athletes, u => u.Id, e => e.Id, (u, e) => new { u, e })
                                    .Where(h => h.u.Table == 1 && h.e.Image != null && !DB.DataUpdates.Any(su => su.OwnerId == h.u.Id && su.Table == 12))
                                    .Select(h => h.e.Id)
                                    .WhereContainsKey(athleteIdsHash)
                                    .Count();
                            }
                        }
                    }
                    else
                    {
                        // Without a threshold or athlete ids, every matching athlete update
                        // counts.
                        count += DB.DataUpdates
                            .Join(DB.Athletes, u => u.Id, e => e.Id, (u, e) => new { u, e })
                            .Where(h => h.u.Table == 1 && h.e.Image != null && !DB.DataUpdates.Any(su => su.OwnerId == h.u.Id && su.Table == 12))
                            .Select(h => h.u.Action)
                            .Count();
                    }
                }
            }

            // Sum of the test and athlete parts, each zero when its flag is absent from entities.
            return count;
        }
    }
}
