/*
 * Converts stored athlete rows into model athletes and writes model athletes back. GetAthletes
 * asks GetDataUpdateAthletes for every athlete. That method joins each athlete row to its
 * data-update record, builds the core athlete objects, and then attaches attributes, notes and
 * injuries in three further passes keyed by athlete id. FillAthleteDataInternal does the same
 * conversion for a single row by walking that row's own related collections. UpdateAthlete
 * validates with _CheckAthlete, overwrites the stored fields, deletes the athlete's notes,
 * attributes and injuries, and then re-adds them from the model inside one protected transaction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using ELTENOR.Model;
using ELTENOR.Library;

using ModelResources = ELTENOR.Model.ModelResources;
using EntityType = ELTENOR.Model.EntityType;
using System.Data.Linq;
using ELTENOR.Sample;
using System.Diagnostics;

namespace ELTENOR.Data
{
	partial class Database
	{
		/// <summary>
		/// Builds one model athlete from the row's own related collections rather than from
		/// separate queries; info is attached as given and may be null.
		/// </summary>
		private Model.Athlete FillAthleteDataInternal(
			Data.Athlete dbAthlete,
			EntityInfo info = null
			)
		{
			var result = new Model.Athlete(dbAthlete.Id)
			{
				GivenName = dbAthlete.GivenName,
				FamilyName = dbAthlete.FamilyName,
				HeightInCM = dbAthlete.Height,
				DateOfBirth = dbAthlete.DateOfBirth,
				Gender = (Model.Gender)dbAthlete.Gender,
				ExtId = dbAthlete.ExtId,
				PhotoAndVideoRecordingAllowed = dbAthlete.PhotoAndVideoRecordingAllowed,
				Info = info,
			};
			// After the given and family names are set, the model's Name is compared with the
			// stored Name; if they differ, the stored combined name is applied so it wins.
			if (result.Name != dbAthlete.Name)
			{
				result.SetCombinedName( dbAthlete.Name, false );
			}
			// Attributes are added in CreateOrder, so the model keeps the order in which they were
			// stored.
			result.Attributes.AddRange(
				from dbAttribute in dbAthlete.AthleteAttributes.OrderBy( aa => aa.CreateOrder )
				select new Model.Attribute(null, null)
				{
					Type = GetAttributeType( dbAttribute.AttributeTypeId, true ),
					Value = GetAttributeValue( dbAttribute.AttributeValueId, true ),
				} );
			// Notes are appended oldest first by DateCreated, so AppendNote builds them up in
			// creation order.
			dbAthlete.AthleteNotes.OrderBy( an => an.DateCreated ).ForEach(
				dbNote => result.AppendNote( dbNote.Data, true ) );
			result.Injuries.AddRange(
				from dbAthleteInjury in dbAthlete.AthleteInjuries.OrderBy( ai => ai.DateOfOccurence )
				select new Model.AthleteInjury
				{
					// A missing occurrence date makes Value throw, and nothing in this method
					// catches that exception.
					DateOfOccurence = dbAthleteInjury.DateOfOccurence.Value,
					DateOfRecovery = dbAthleteInjury.DateOfRecovery,
					InjuryName = new Model.Injury
					{
						Id = dbAthleteInjury.InjuryName.Id,
						Name = dbAthleteInjury.InjuryName.Name,
					}
				} );

			return result;
		}

        /// <summary>
        /// Every athlete comes back with attributes, notes and injuries filled in, ordered by
        /// UpdateOrder and then DateOfUpdate; each result's Item is cast back to Model.Athlete.
        /// </summary>
        public IList<Model.Athlete> GetAthletes()
        {
            return GetDataUpdateAthletes( DatabaseEntityQueryInput.BuildAll( EntityTypeFlag.Athlete ) ).Select(
                r => r.Item as Model.Athlete ).ToList();
        }

        /// <summary>
        /// Returns one result per athlete joined to a DataUpdate row of the athlete table. Empty
        /// input, or input carrying test, remote or local ids, yields an empty sequence.
        /// </summary>
        private IEnumerable<DataUpdateEntitiesResult> GetDataUpdateAthletes(
			DatabaseEntityQueryInput input )
		{
			if ( input.IsNone )
			{
				return Enumerable.Empty<DataUpdateEntitiesResult>();
			}

			if ( input.TestIds != null || input.RemoteIds != null || input.LocalIds != null )
			{
				return Enumerable.Empty<DataUpdateEntitiesResult>();
			}

			// FYI: Linq to SQL requires that we embed the join in the query (i.e. cannot
			// break it out into a separate variable or method).
			var after_order = input.AfterOrder;
			var athleteIds = input.AthleteIds;
			IEnumerable<Tuple<DataUpdate, Athlete>> entityData;
			// A non-negative after_order selects only updates with a higher UpdateOrder; combining
			// it with athlete ids always gives an empty result.
			if (after_order >= 0)
			{
				if (athleteIds != null)
				{
					entityData = Enumerable.Empty<Tuple<DataUpdate, Athlete>>();
				}
				else
				{
					entityData =
						from u in DB.DataUpdates
						join e in DB.Athletes on u.Id equals e.Id
						where u.UpdateOrder > after_order && u.Table == (int)EntityType.Athlete
						orderby u.UpdateOrder, u.DateOfUpdate
						select Tuple.Create(u, e);
				}
			}
			else if ( athleteIds != null )
			{
				// Above ContainsManyLimit ids, the query is built without the id filter and
				// WhereContains is applied afterwards; at or below the limit, Contains sits inside
				// the query expression itself.
				if ( athleteIds.Count > ContainsManyLimit )
				{
					entityData =
						from u in DB.DataUpdates
						join e in DB.Athletes on u.Id equals e.Id
						where u.Table == (int)EntityType.Athlete
						orderby u.UpdateOrder, u.DateOfUpdate
						select Tuple.Create( u, e );
					entityData = entityData.WhereContains( athleteIds, v => v.Item2.Id );
				}
				else
				{
					entityData =
						from u in DB.DataUpdates
						join e in DB.Athletes on u.Id equals e.Id
						where u.Table == (int)EntityType.Athlete && athleteIds.Contains( e.Id )
						orderby u.UpdateOrder, u.DateOfUpdate
						select Tuple.Create( u, e );
				}
			}
			else
			{
				entityData =
					from u in DB.DataUpdates
					join e in DB.Athletes on u.Id equals e.Id
					where u.Table == (int)EntityType.Athlete
					orderby u.UpdateOrder, u.DateOfUpdate
					select Tuple.Create( u, e );
			}

			// Select is lazy, so Cancel.Check runs once per row while ToList enumerates; a null
			// Cancel skips the check.
			var dbAthletes = entityData.Select( u => {
				input.Cancel?.Check( "GetDataUpdateAthletes" );

				var dbAthlete = u.Item2;
				var athlete = new Model.Athlete(dbAthlete.Id)
				{
					GivenName = dbAthlete.GivenName,
					FamilyName = dbAthlete.FamilyName,
					HeightInCM = dbAthlete.Height,
					DateOfBirth = dbAthlete.DateOfBirth,
					Gender = (Model.Gender)dbAthlete.Gender,
					ExtId = dbAthlete.ExtId,
					PhotoAndVideoRecordingAllowed = dbAthlete.PhotoAndVideoRecordingAllowed,
					Info = _ConvertDataUpdateToEntityInfo( u.Item1, true, false ),
				};
				if ( athlete.Name != dbAthlete.Name )
				{
					athlete.SetCombinedName( dbAthlete.Name, false );
				}

				return new DataUpdateEntitiesResult( u.Item1, athlete );
			} ).ToList();

			// The dictionary holds the same model objects as dbAthletes, so the attributes, notes
			// and injuries added below appear in the returned results. ToDictionary throws if the
			// same athlete id occurs twice.
			var athleteDictionary = dbAthletes.ToDictionary( a => a.Item.Id, a => a.Item as Model.Athlete );
			if ( athleteDictionary.Count > 0 )
			{
				// With more athletes than ContainsManyLimit, each pass reads the whole table and
				// skips rows for other athletes in the loop; otherwise the query filters by the
				// dictionary keys.
				var oneByOne = athleteDictionary.Count > ContainsManyLimit;

				foreach ( var attribute in oneByOne
					? DB.AthleteAttributes.OrderBy( aa => aa.CreateOrder )
					: DB.AthleteAttributes.Where( aa => athleteDictionary.Keys.Contains( aa.AthleteId ) ).OrderBy( aa => aa.CreateOrder ) )
				{
					if ( oneByOne && !athleteDictionary.ContainsKey( attribute.AthleteId ) )
					{
						continue;
					}

					Model.Athlete athlete;
					if ( athleteDictionary.TryGetValue( attribute.AthleteId, out athlete ) )
					{
						// A failure while building one attribute is traced and that attribute is
						// dropped, so the other rows still load.
						try
						{
							var newAttribute = new Model.Attribute( null, null )
							{
								Type = GetAttributeType( attribute.AttributeTypeId, true ),
								Value = GetAttributeValue( attribute.AttributeValueId, true ),
							};
							athlete.Attributes.Add( newAttribute );
						}
						catch ( Exception x )
						{
							Trace.TraceError( String.Format( "{0} {1} for '{2}' ignored:\n{3}", ModelResources.EntityType.AthleteGroup.Capital, attribute.Id, athlete, x ) );
						}
					}
					else
					{
						Trace.TraceError( String.Format( "Orphan {0} {1} for '{2}' ignored", ModelResources.EntityType.AthleteGroup.Lower, attribute.Id, attribute.AthleteId ) );
					}
				}

				// Notes are read in DateCreated order, so AppendNote adds them oldest first, as in
				// FillAthleteDataInternal.
				foreach ( var note in oneByOne
					? DB.AthleteNotes.OrderBy( an => an.DateCreated )
					: DB.AthleteNotes.Where( an => athleteDictionary.Keys.Contains( an.AthleteId ) ).OrderBy( an => an.DateCreated ) )
				{
					if ( oneByOne && !athleteDictionary.ContainsKey( note.AthleteId ) )
					{
						continue;
					}

					Model.Athlete athlete;
					if ( athleteDictionary.TryGetValue( note.AthleteId, out athlete ) )
					{
						athlete.AppendNote( note.Data, true );
					}
					else
					{
						Trace.TraceError( String.Format( "Orphan athlete note {0} for '{1}' ignored", note.Id, note.AthleteId ) );
					}
				}

				// Injuries are read in occurrence order; a null DateOfOccurence throws inside the
				// try below and is traced and skipped.
				foreach ( var injury in oneByOne
					? DB.AthleteInjuries.OrderBy( ai => ai.DateOfOccurence )
					: DB.AthleteInjuries.Where( ai => athleteDictionary.Keys.Contains( ai.AthleteId ) ).OrderBy( ai => ai.DateOfOccurence ) )
				{
					if ( oneByOne && !athleteDictionary.ContainsKey( injury.AthleteId ) )
					{
						continue;
					}

					Model.Athlete athlete;
					if ( athleteDictionary.TryGetValue( injury.AthleteId, out athlete ) )
					{
						try
						{
							var newAthleteInjury = new Model.AthleteInjury()
							{
								DateOfOccurence = injury.DateOfOccurence.Value,
								DateOfRecovery = injury.DateOfRecovery,
								InjuryName = new Model.Injury
								{
									Id = injury.InjuryName.Id,
									Name = injury.InjuryName.Name,
								}
							};
							athlete.Injuries.Add( newAthleteInjury );
						}
						catch ( Exception x )
						{
							Trace.TraceError( String.Format( "{0} {1} for '{2}' ignored:\n{3}", ModelResources.EntityType.AthleteInjury.Capital, injury.Id, athlete, x ) );
						}
					}
					else
					{
						Trace.TraceError( String.Format( "Orphan {0} {1} for '{2}' ignored", ModelResources.EntityType.AthleteInjury.Lower, injury.Id, injury.AthleteId ) );
					}
				}
			}

			// The list holds the same objects that were filled above, now complete with their
			// related data.
			return dbAthletes;
		}

		/// <summary>
		/// Validates new entity (model.athlete).
		/// </summary>
		/// <param name="athlete">Athlete must have a (nonempty) given name.</param>
		private void _CheckAthlete( Model.Athlete athlete )
		{
			if ( athlete == null )
			{
				throw new DatabaseException( ModelResources.EntityType.Athlete.Capital + " not supplied", null );
			}
			// A given name made only of whitespace is rejected as well as a null or empty one, and
			// it raises ArgumentException rather than DatabaseException.
			if ( String.IsNullOrWhiteSpace( athlete.GivenName ) )
			{
				throw new ArgumentException( Properties.Resources.ERROR_NO_ATHLETE_GIVENNAME );
			}
		}

		/// <summary>
		/// An empty id returns at once, before validation; an id with no stored athlete also
		/// returns without changes.
		/// </summary>
		public void UpdateAthlete( Guid id, Model.Athlete athlete, Model.ISync sync = null)
		{
			if (id == Guid.Empty)
			{
				return;
			}
			_CheckAthlete( athlete );
			using (ProtectDB(false,false))
			using ( var t = ProtectTransaction() )
			{
				// Get existing athlete.
				var dbAthlete = DB.Athletes.Where(a => a.Id == id).FirstOrDefault();
				if (dbAthlete == null)
				{
					return;
				}

				// Runs before AddAthleteInternals re-adds the attributes below.
				InitAttributeCreateOrder();

				// Update athlete data.
				dbAthlete.Name = athlete.Name;
				dbAthlete.GivenName = athlete.GivenName;
				dbAthlete.FamilyName = athlete.FamilyName;
				dbAthlete.Height = athlete.HeightInCM;
				// The null-conditional keeps a missing date of birth as null.
				dbAthlete.DateOfBirth = athlete.DateOfBirth?.NullIfLessThanMinValue();
				dbAthlete.Gender = (Byte)athlete.Gender;
				dbAthlete.PhotoAndVideoRecordingAllowed = athlete.PhotoAndVideoRecordingAllowed;
				dbAthlete.ExtId = athlete.ExtId;

				// Clear out all (auxiliary) data.
				foreach ( var dbNote in DB.AthleteNotes.Where( n => n.AthleteId == id ) )
				{
					DB.AthleteNotes.DeleteOnSubmit( dbNote );
				}
				foreach ( var dbAttribute in DB.AthleteAttributes.Where( a => a.AthleteId == id ) )
				{
					DB.AthleteAttributes.DeleteOnSubmit( dbAttribute );
				}
				foreach ( var dbInjury in DB.AthleteInjuries.Where( a => a.AthleteId == id ) )
				{
					DB.AthleteInjuries.DeleteOnSubmit( dbInjury );
				}
				// The deletes are submitted first, so the old notes, attributes and injuries are
				// gone before AddAthleteInternals inserts the replacements.
				DB.SubmitChanges();

				AddAthleteInternals( athlete, dbAthlete );

				// Do sets and records
				SetDataUpdateValue( id, athlete, UpdateType.Modified, sync, EntityParts.All, false, true );
				// Assigned after SetDataUpdateValue, so the model carries the id of the row it was
				// written to.
				athlete.Id = id;

				// Commits the field changes, the re-added data and the update record through
				// transaction t.
				SubmitChanges(EntityType.Athlete, t);
			}
		}
	}
}
