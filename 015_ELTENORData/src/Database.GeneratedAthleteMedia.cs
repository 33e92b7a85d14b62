/*
 * Part of the Database class: one method picks athlete change rows joined to their athletes,
 * choosing the query from the input (cursor, id list or everything), then runs it and converts
 * each row through ToDataUpdateEntitiesResult.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using ELTENOR.Model;
using System.Data.Linq;
using ELTENOR.Sample;
using Dynamic = System.Data.Linq.SqlClient;
using SqlMethods = System.Data.Linq.SqlClient.SqlMethods;


namespace ELTENOR.Data
{
    public partial class Database : IDisposable
    {
        #region Internal

        /// <summary>
        /// Lists pending athlete change records whose athlete has an image and no MelvoZoData
        /// change record owned by that athlete, ordered by UpdateOrder then DateOfUpdate.
        /// </summary>
        IEnumerable<DataUpdateEntitiesResult> GetDataUpdateGeneratedAthleteMedia(DatabaseEntityQueryInput input)
        {
            if (input.IsNone)
            {
                return Enumerable.Empty<DataUpdateEntitiesResult>();
            }

            // Test, remote or local id filters are not applied here; supplying any of them yields
            // an empty result instead of being ignored.
            if (input.TestIds != null || input.RemoteIds != null || input.LocalIds != null)
            {
                return Enumerable.Empty<DataUpdateEntitiesResult>();
            }

            var after_order = input.AfterOrder;
            var athleteIds = input.AthleteIds;

            IEnumerable<Tuple<DataUpdate, Athlete>> updates;

            // A non-negative AfterOrder acts as a cursor that keeps only rows with a strictly
            // greater UpdateOrder, so after_order 10 skips order 10 itself.
            if (after_order >= 0)
            {
                // A cursor combined with an athlete id list returns nothing rather than applying
                // both filters.
                if (athleteIds != null)
                {
                    updates = Enumerable.Empty<Tuple<DataUpdate, Athlete>>();
                }
                else
                {
                    updates =
						from u in DB.DataUpdates
						join e in DB.Athletes
						on u.Id equals e.Id
						where u.UpdateOrder > after_order && u.Table == TableDataUpdate.Athlete && e.Image != null
							&& !DB.DataUpdates.Any(su => su.OwnerId == u.Id && su.Table == TableDataUpdate.MelvoZoData)
						orderby u.UpdateOrder, u.DateOfUpdate
						select Tuple.Create(u, e);
                }
            }
            else if (athleteIds != null)
            {
                // Id lists longer than ContainsManyLimit are filtered through WhereContains
                // instead of an inline Contains; a list of exactly the limit still takes the
                // inline branch.
                if (athleteIds.Count > ContainsManyLimit)
                {
                    updates =
						(from u in DB.DataUpdates
						join e in DB.Athletes
						on u.Id equals e.Id
						where u.Table == TableDataUpdate.Athlete && e.Image != null
							&& !DB.DataUpdates.Any(su => su.OwnerId == u.Id && su.Table == TableDataUpdate.MelvoZoData)
						orderby u.UpdateOrder, u.DateOfUpdate
						select Tuple.Create(u, e))
						.WhereContains(athleteIds, v => v.Item2.Id);
                }
                else
                {
                    updates =
						from u in DB.DataUpdates
						join e in DB.Athletes
						on u.Id equals e.Id
						where u.Table == TableDataUpdate.Athlete && e.Image != null && athleteIds.Contains(e.Id)
							&& !DB.DataUpdates.Any(su => su.OwnerId == u.Id && su.Table == TableDataUpdate.MelvoZoData)
						orderby u.UpdateOrder, u.DateOfUpdate
						select Tuple.Create(u, e);
                }
            }
            else
            {
                updates =
					from u in DB.DataUpdates
					join e in DB.Athletes
					on u.Id equals e.Id
					where u.Table == TableDataUpdate.Athlete && e.Image != null
						&& !DB.DataUpdates.Any(su => su.OwnerId == u.Id && su.Table == TableDataUpdate.MelvoZoData)
					orderby u.UpdateOrder, u.DateOfUpdate
					select Tuple.Create(u, e);
            }

            // ToList runs the chosen query once, so callers get a materialized list converted with
            // the same input.
            return updates.Select(t => ToDataUpdateEntitiesResult(t, input)).ToList();
        }

        #endregion
    }
}
