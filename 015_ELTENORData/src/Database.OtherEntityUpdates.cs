/*
 * Turns the change log rows for athlete media into athlete media entities, each built from the
 * image stored on the owning athlete. Update rows are joined to athletes through the owner id,
 * removed and sync-removed actions are skipped, and results follow update order, with the update
 * date breaking ties. An input marked as none, or one carrying test, remote or local ids, gives an
 * empty result.
 */
namespace ELTENOR.Data {
    using System;
    using System.Collections.Generic;
    using System.Data.Linq;
    using System.IO;
    using System.Linq;

    using Model = ELTENOR.Model;

    /// <summary>
    /// Database interface implementation.
    /// </summary>
    public partial class Database: IDisposable {
        #region Other entities

        /// <summary>
        /// Returns a finished list, so the query and every cancellation check run before the caller
        /// gets anything back.
        /// </summary>
        private IEnumerable<DataUpdateEntitiesResult> GetDataUpdateAthleteMedia(DatabaseEntityQueryInput input) {
            if (input.IsNone) {
                return Enumerable.Empty<DataUpdateEntitiesResult>();
            }

            // other options not limiting for athlete media
            if (input.TestIds!=null || input.RemoteIds!=null || input.LocalIds!=null) {
                return Enumerable.Empty<DataUpdateEntitiesResult>();
            }

            // A non-negative order keeps only later updates: with 5, rows with update order 6 and
            // above are returned, but only when no athlete ids are given, since combining both
            // gives an empty result.
            long startOrder = input.AfterOrder;
            List<Guid> athleteIds = input.AthleteIds;
            // With a negative order and an athlete id list, a list of up to ContainsManyLimit ids
            // goes into the query's own Contains test. A longer list is passed to WhereContains on
            // the athlete id after ordering.
            var entities = startOrder >= 0
                ? (
                    athleteIds == null
                        ? DB.DataUpdates.Join(DB.Athletes, u => u.OwnerId, e => e.Id, (u, e) => new { u, e })
                            .Where(ue => ue.u.Action != (byte)Model.UpdateType.Removed
                                        && ue.u.Action != (byte)Model.UpdateType.SyncRemoved
                                        && ue.u.UpdateOrder > startOrder
                                        && ue.u.Table == (byte)Model.EntityType.AthleteMedia)
                            .OrderBy(ue => ue.u.UpdateOrder)
                            .ThenBy(ue => ue.u.DateOfUpdate)
                            .Select(ue => Tuple.Create(ue.u, ue.e))
                        : Enumerable.Empty<Tuple<DataUpdate, Athlete>>()
                )
                : (
                    athleteIds == null
                        ? DB.DataUpdates.Join(DB.Athletes, u => u.OwnerId, e => e.Id, (u, e) => new { u, e })
                            .Where(
                                ue => ue.u.Action != (byte)Model.UpdateType.Removed
                                        && ue.u.Action != (byte)Model.UpdateType.SyncRemoved
                                        && ue.u.Table == (byte)Model.EntityType.AthleteMedia
                            )
                            .OrderBy(ue => ue.u.UpdateOrder)
                            .ThenBy(ue => ue.u.DateOfUpdate)
                            .Select(ue => Tuple.Create(ue.u, ue.e))
                        : athleteIds.Count > ContainsManyLimit
                        ? DB.DataUpdates.Join(DB.Athletes, u => u.OwnerId, e => e.Id, (u, e) => new { u, e })
                            .Where(ue => ue.u.Action != (byte)Model.UpdateType.Removed
                                        && ue.u.Action != (byte)Model.UpdateType.SyncRemoved
                                        && ue.u.Table == (byte)Model.EntityType.AthleteMedia
                            )
                            .OrderBy(ue => ue.u.UpdateOrder)
                            .ThenBy(ue => ue.u.DateOfUpdate)
                            .Select(ue => Tuple.Create(ue.u, ue.e))
                            .WhereContains(athleteIds, v => v.Item2.Id)
                        : DB.DataUpdates.Join(DB.Athletes, u => u.OwnerId, e => e.Id, (u, e) => new { u, e })
                            .Where(
                                ue => ue.u.Action != (byte)Model.UpdateType.Removed
                                        && ue.u.Action != (byte)Model.UpdateType.SyncRemoved
                                        && ue.u.Table == (byte)Model.EntityType.AthleteMedia
                                        && athleteIds.Contains(ue.e.Id)
                            )
                            .OrderBy(ue => ue.u.UpdateOrder)
                            .ThenBy(ue => ue.u.DateOfUpdate)
                            .Select(ue => Tuple.Create(ue.u, ue.e))
                );

            return entities.Select(
                u => {
                    // Runs the cancellation check, named after this method, once per row as ToList
                    // walks the results.
                    input.Cancel?.Check(nameof(GetDataUpdateAthleteMedia));

                    Athlete athlete = u.Item2;
                    // An athlete without an image still becomes a media entity, with an empty
                    // content type and hash and zero length.
                    var hasImage = athlete.Image != null;
                    var state = (Model.DataState)u.Item1.DataState;

                    // The media takes the update row's id, not the athlete's. The stored data
                    // state is kept unless an image exists and the state is None, in which case
                    // AvailableDataState is used.
                    var media = new Model.AthleteMedia(u.Item1.Id) {
                        Info = _ConvertDataUpdateToEntityInfo(u.Item1, true, false),
                        Athlete = Model.EntityLink<Model.Athlete>.FromId(Model.EntityType.Athlete, athlete.Id),
                        ContentType = hasImage ? "image/png" : string.Empty,
                        ContentLength = hasImage ? athlete.Image.Length : 0,
                        ContentHash = hasImage ? Model.Media.BuildContentHash(athlete.Image.ToArray()) : string.Empty,
                        IsPhoto = true,
                        DataState = hasImage && state == Model.DataState.None ? AvailableDataState : state,
                        IsGenerated = false,
                    };

                    return new DataUpdateEntitiesResult(u.Item1, media);
                }
            ).ToList();
        }

        #endregion
    }
}
