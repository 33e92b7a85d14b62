using System;
using System.Linq;
using ELTENOR.Model;

namespace ELTENOR.Data
{
	public partial class Database
	{
		#region Get Athlete Media
		/// <summary>
		/// Gets the database update for the athlete media that has the specified identifier.
		/// Returns null if there is no such media.
		/// </summary>
		/// <param name="mediaId">The identifier of the athlete media to get.</param>
		/// <returns>The athlete media database update.</returns>
		private DatabaseUpdate GetAthleteMediaUpdate(Guid mediaId)
		{
			return GetDataUpdate(EntityType.AthleteMedia, mediaId);
		}
		/// <summary>
		/// Gets the identifier of the athlete media which belongs to the specified athlete.
		/// Returns <see cref="Guid.Empty"/> if there is no such media.
		/// </summary>
		/// <param name="dbAthlete">The athlete to get the media identifier.</param>
		/// <returns>The athlete media identifer.</returns>
		private Guid GetAthletePhotoMediaIdFromAthlete(Athlete dbAthlete)
		{
			if (dbAthlete == null)
				return Guid.Empty;
			// Outside sync mode an athlete without an image has no photo. In sync mode the image
			// may arrive later, so only the id is required.
			if ((!IsSyncData && dbAthlete.Image == null) || dbAthlete.Id == Guid.Empty)
				return Guid.Empty;

			var queryUpdates = GetDataUpdatesFromOwner(
				EntityType.AthleteMedia,
				EntityType.Athlete,
				dbAthlete.Id);
			// With no media change records, a local store uses the athlete id as the photo media
			// id; a sync store treats the photo as absent.
			if (!queryUpdates.Any())
			{
				if (IsSyncData)
					return Guid.Empty;
				return dbAthlete.Id;
			}
			// Removed or cleared records are skipped; if all are, the result is Guid.Empty.
			return (from dbUpdate in queryUpdates
					where dbUpdate.Action != (int)UpdateType.Removed && dbUpdate.Action != (int)UpdateType.DataRemoved
					select dbUpdate.Id).FirstOrDefault();
		}
		/// <summary>
		/// Gets the identifer of an athlete which owns the athlete media that has the specified identifier.
		/// The function also returns a <see cref="bool"/> value indicating if the media is still
		/// there but need to synchronize.
		/// </summary>
		/// <param name="mediaId">The identifier of the athlete media to get the athlete.</param>
		/// <returns>A tuple: the identifier of the athlete; a value indicating if the media need to synchronize.</returns>
		private Tuple<Guid, bool> GetAthleteMediaAthleteId(Guid mediaId)
		{
			if (mediaId == Guid.Empty)
				return Tuple.Create(Guid.Empty, false);
			var mu = GetAthleteMediaUpdate(mediaId);
			if (mu == null)
			{
				if (IsSyncData)
					return Tuple.Create(Guid.Empty, false);
				// Media without its own record is recognised by id equal to the athlete id, and
				// the true flag marks it as not yet synchronised.
				if (DB.Athletes.Any(dbAthlete => dbAthlete.Id == mediaId && dbAthlete.Image != null))
					return Tuple.Create(mediaId, true);
				return Tuple.Create(Guid.Empty, true);
			}
			if (mu.Update.IsRemoved())
				return Tuple.Create(Guid.Empty, false);
			if (mu.Owner == null || mu.Owner.Entity != EntityType.Athlete)
				return Tuple.Create(Guid.Empty, false);
			return Tuple.Create(mu.Owner.Id, false);
		}
		/// <summary>
		/// Gets the athlete media that has the specified identifier.
		/// Returns null if there is no such athlete media.
		/// </summary>
		/// <param name="mediaId">The identifier of the athlete media to get.</param>
		/// <param name="loadData"><c>true</c> to load the content of the athlete media;<br/>
		/// <c>false</c> to get empty data content by default.</param>
		/// <param name="linkRequest">The kind of access the athlete media can get to its owner (athlete).</param>
		/// <returns>The athlete media.</returns>
		public Model.AthleteMedia GetAthleteMediaById(
			Guid mediaId,
			bool loadData,
			EntityLinkRequest linkRequest)
		{
			if (mediaId == Guid.Empty)
				return null;

			using (ProtectDB(false))
			{
				var athleteId = GetAthleteMediaAthleteId(mediaId);
				// Sync stores return nothing for media that exists only locally and still needs
				// synchronising.
				if (athleteId.Item1 == Guid.Empty || (IsSyncData && athleteId.Item2))
					return null;
				var dbAthlete = IsSyncData ?
					DB.Athletes.Where(a => a.Id == athleteId.Item1).FirstOrDefault() :
					DB.Athletes.Where(a => a.Id == athleteId.Item1 && a.Image != null).FirstOrDefault();
				if (dbAthlete == null)
					return null;

				EntityLink<Model.Athlete> athleteLink;
				if (linkRequest == EntityLinkRequest.Direct)
					athleteLink = GetAthleteById(dbAthlete.Id)?.GetEntityLink();
				else
					athleteLink = EntityLink<Model.Athlete>.FromId(EntityType.Athlete, dbAthlete.Id);

				var mediaUpdate = DB.DataUpdates.Where(
					u => u.Table == (int)EntityType.AthleteMedia && u.Id == mediaId).FirstOrDefault();
				// "Generated" means the media has no change record of its own and is derived from
				// the athlete image.
				var generated = mediaUpdate == null;
				if (IsSyncData && generated)
					return null;

				// A generated item takes its entity info from the athlete's change record instead.
				var mediaState = !generated ? (DataState)mediaUpdate.DataState : DataState.None;
				if (generated)
					mediaUpdate = DB.DataUpdates.Where(u =>
						u.Table == (int)EntityType.Athlete && u.Id == dbAthlete.Id).FirstOrDefault();
				// Any stored athlete image is treated as PNG; without one, type is empty and
				// length is 0.
				var isPng = dbAthlete.Image != null;
				var athleteMedia = new Model.AthleteMedia(mediaId)
				{
					Info = mediaUpdate == null ? null : generated ?
						_ConvertDataUpdateToEntityInfo(mediaUpdate, false, true) : _ConvertDataUpdateToEntityInfo(mediaUpdate),
					Athlete = athleteLink,
					ContentType = isPng ? "image/png" : string.Empty,
					ContentLength = isPng ? dbAthlete.Image.Length : 0,
					ContentHash = isPng && !loadData ? Model.Media.BuildContentHash(dbAthlete.Image.ToArray()) : string.Empty,
					IsPhoto = true,
					DataState = generated || (isPng && mediaState == DataState.None) ?
						AvailableDataState : mediaState,
					IsGenerated = generated,
				};
				if (isPng && loadData)
					athleteMedia.Content = dbAthlete.Image.ToArray();
				return athleteMedia;
			}
		}
		#endregion
	}
}
