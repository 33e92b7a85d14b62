using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ELTENOR.Library;
using ELTENOR.Model;

namespace ELTENOR.Data
{
	/// <summary>
	/// Provides a shim component to carry out queries and other operations against a database.
	/// </summary>
	/// <seealso cref="ELTENOR.Model.IDataShim" />
	/// <seealso cref="System.IDisposable" />
	public class DatabaseShim
	: IDataShim, IDisposable
	{
		#region Properties

		/// <summary>
		/// Provides access to the database engine for queries and updates.
		/// </summary>
		private Database Database { get; }

		/// <summary>
		/// If database component was created here then this is the one used by shim operations.
		/// </summary>
		private bool _managed;

		/// <summary>
		/// Marks the database shim disposed to ignore further operations.
		/// </summary>
		private bool _disposed;

		#endregion

		#region Construction and Closure

		/// <summary>
		/// The shim owns a database it creates here, so Dispose must also dispose it. It is opened
		/// as a CSV import source with null arguments.
		/// </summary>
		public DatabaseShim()
		{
			_managed = true;
			// The database is created with the CSV import source and both remaining arguments
			// null.
			Database = new Database(EntitySourceType.Import, null, null);
			Database.SetCsvOptions(false, true);
		}

		/// <summary>
		/// A database passed in stays owned by the caller, so Dispose leaves it open; the CSV
		/// options are still changed on that shared instance.
		/// </summary>
		public DatabaseShim(Database database)
		{
			_managed = false;
			Database = database;
			Database.SetCsvOptions(false, true);
		}

		/// <summary>
		/// Disposes of the database shim, and if its database was created internally, that too is disposed.
		/// </summary>
		public void Dispose()
		{
			// A repeated Dispose returns early, so an owned database is disposed at most once.
			if (_disposed)
			{
				return;
			}
			// Only a database created by this shim is disposed here; a supplied one is left for
			// its owner.
			if (_managed)
			{
				Database.Dispose();
			}
			// The flag is set only after the database is disposed, so if that call throws, a later
			// Dispose will try again.
			_disposed = true;
		}

		#endregion

		#region IDataShim implementation

		/// <summary>
		/// Gets an attribute type by Id
		/// </summary>
		/// <param name="typeId">Attribute type Id.</param>
		/// <param name="register">Linking registration type, indicates if this is Direct,
		/// Revert or External.</param>
		public Task<Model.AttributeType> GetAttributeTypeAsync(Guid typeId, RegisterType register = RegisterType.No)
		{
			// The register argument is not passed on; every lookup goes to the same database
			// whatever registration type is asked for.
			return TaskUtils.FromFunc(() => Database.GetAttributeType(typeId, true));
		}

		/// <summary>
		/// Gets an attribute value by Id
		/// </summary>
		/// <param name="valueId">Attribute value Id.</param>
		/// <param name="register">Linking registration type, indicates if this is Direct,
		/// Revert or External.</param>
		public Task<Model.AttributeValue> GetAttributeValueAsync(Guid valueId, RegisterType register = RegisterType.No)
		{
			return TaskUtils.FromFunc(() => Database.GetAttributeValue(valueId, true));
		}

		/// <summary>
		/// Gets the identifier of an attribute value from the Id of its type and the name of the value.
		/// </summary>
		/// <param name="attributeTypeId">Identifier of the attribute type.</param>
		/// <param name="name">The attribute value's name.</param>
		/// <returns>Id of the attribute, or Empty if not found.</returns>
		public Task<Guid> GetAttributeValueIdByNameAsync(Guid attributeTypeId, string name)
		{
			return TaskUtils.FromFunc(() => Database.GetAttributeValueIdByName(attributeTypeId, name));
		}

		/// <summary>
		/// Gets the identifier of an attribute value from the names of its type and value.
		/// </summary>
		/// <param name="scope">Attribute scope identifying the attribute type.</param>
		/// <param name="attributeTypeName">Name of the attribute type.</param>
		/// <param name="attributeValueName">The attribute value's name.</param>
		/// <returns>Id of the attribute, or Empty if not found.</returns>
		public Task<Guid> GetAttributeValueIdByTypeValueNamesAsync(AttributeScope scope,
			string attributeTypeName, string attributeValueName)
		{
			return TaskUtils.FromFunc(() => Database.GetAttributeValueIdByTypeValueNames(scope, attributeTypeName, attributeValueName));
		}

		/// <summary>
		/// Gets the Id of an attribute type by its scope and name.
		/// </summary>
		/// <param name="scope">Attribute scope</param>
		/// <param name="name">The attribute type name (case insensitive)</param>
		/// <returns>The attribute type's Id, or Empty if name not found.</returns>
		public Task<Guid> GetAttributeTypeIdByNameAsync(AttributeScope scope, string name)
		{
			return TaskUtils.FromFunc(() => Database.GetAttributeTypeIdByName(scope, name));
		}

		/// <summary>
		/// Gets an athlete by Id
		/// </summary>
		/// <param name="athleteId">Athlete Id.</param>
		/// <param name="register">Linking registration type, indicates if this is Direct,
		/// Revert or External.</param>
		public Task<Model.Athlete> GetAthleteByIdAsync(Guid athleteId, RegisterType register = RegisterType.No)
		{
			// The register argument is ignored here as well.
			return TaskUtils.FromFunc(() => Database.GetAthleteById(athleteId));
		}

		/// <summary>
		/// Gets an athlete by original source Id. This is the identifier the used in the
		/// ELTENOR Athletes database - which is not guaranteed to be unique.
		/// </summary>
		/// <param name="sourceId">Original Athlete Id.</param>
		/// <param name="register">Linking registration type, indicates if this is Direct,
		/// Revert or External.</param>
		public Task<Model.Athlete> GetAthleteBySourceIdAsync(Guid sourceId, RegisterType register = RegisterType.No)
		{
			// Not handled by the database as this time
			return TaskUtils.FromFunc<Model.Athlete>( () => null);
		}

		/// <summary>
		/// Gets an athlete by name.
		/// </summary>
		/// <param name="name">The athlete / set Id.</param>
		/// <param name="register">Linking registration type, indicates if this is Direct,
		/// Revert or External.</param>
		public Task<Model.Athlete> GetAthleteByNameAsync(string name, RegisterType register = RegisterType.No)
		{
			return TaskUtils.FromFunc(() => Database.GetAthleteByName(name));
		}

		/// <summary>
		/// Gets a recording by unique id
		/// </summary>
		/// <param name="recordingId">Recording Id.</param>
		/// <param name="loadData">If true then the immutable raw sample data for the recording
		/// should also be loaded.</param>
		/// <param name="register">Linking registration type, indicates if this is Direct,
		/// Revert or External.</param>
		public Task<Model.Recording> GetRecordingByIdAsync(Guid recordingId, bool loadData = false,
			RegisterType register = RegisterType.No)
		{
			// The register argument is not used; the link request is always Direct, and the
			// exception from the database call is discarded, so a failure shows up only as the
			// returned value.
			return TaskUtils.FromFunc(() => Database.GetRecordingById(recordingId, loadData, EntityLinkRequest.Direct,
				out Exception _, false, false, false));
		}

		/// <summary>
		/// Get a jump entity from the database by Id.
		/// </summary>
		/// <param name="jumpId">Jump Id.</param>
		/// <param name="loadTrialResults">If true, and the jump contains trial results,
		/// these should be loaded.</param>
		/// <param name="register">Linking registration type, indicates if this is Direct,
		/// Revert or External.</param>
		/// <param name="from">The entity type where the link is expected from.</param>
		/// <returns>Loaded jump, or null.</returns>
		public Task<Model.Jump> GetJumpByIdAsync(Guid jumpId, bool loadTrialResults = false, RegisterType register = RegisterType.No,
			EntityFromType from = EntityFromType.Cache)
		{
			// The link request is always Direct, whatever register and from are set to.
			return TaskUtils.FromFunc(() => Database.GetJumpById(jumpId, true, loadTrialResults, EntityLinkRequest.Direct));
		}

		/// <summary>
		/// Gets a jump with results from the database by Id.
		/// </summary>
		/// <param name="jumpId">Jump Id.</param>
		/// <param name="register">Linking registration type, indicates if this is Direct,
		/// Revert or External.</param>
		public Task<Model.Jump> GetJumpWithResultsAsync(Guid jumpId, RegisterType register = RegisterType.No)
		{
			// The same as GetJumpByIdAsync, but with trial results always loaded.
			return TaskUtils.FromFunc(() => Database.GetJumpById(jumpId, true, true, EntityLinkRequest.Direct));
		}

		/// <summary>
		/// Gets both jump and recording entities from the database for a given jump Id.
		/// </summary>
		/// <param name="jumpId">Jump Id.</param>
		/// <param name="loadData">If true, the recording's data should also be loaded.
		/// If false, the recording metadata alone is loaded.</param>
		/// <param name="register">Linking registration type, indicates if this is Direct,
		/// Revert or External.</param>
		/// <returns>The jump and its recording, or null if either is not found.</returns>
		public Task<JumpRecording> GetJumpRecordingByIdAsync(Guid jumpId, bool loadData = false,
			RegisterType register = RegisterType.No)
		{
			// Both lookups run inside one task, so the recording is fetched only once the jump has
			// been found.
			return TaskUtils.FromFunc<JumpRecording>(() =>
			{
				// loadData is passed as the trial-results flag for the jump and as the data flag
				// for the recording.
				Model.Jump jump = Database.GetJumpById(jumpId, true, loadData, EntityLinkRequest.Direct);

				// Check we know the jump
				if (jump == null)
				{
					return null;
				}

				// And the recording exists
				Model.Recording recording = Database.GetRecordingById(jump.RecordingId, loadData, EntityLinkRequest.Direct,
					out Exception _, false, false, false);
				// A jump whose recording cannot be loaded gives null as well, so callers never get
				// a pair with one side missing.
				if (recording == null)
				{
					return null;
				}

				return new JumpRecording(jump, recording);
			});
		}

		/// <summary>
		/// Counts the jumps in the database that match a given athlete, date and jump type.
		/// </summary>
		/// <param name="athleteId">Identifier of the athlete.</param>
		/// <param name="recordingDate">Date of the recording. This should date only (time is sufficiently precise).</param>
		/// <param name="jumpTypeId">Jump type Id.</param>
		/// <returns>Number of matching jumps found.</returns>
		public Task<int> CountMatchingJumpsAsync(Guid athleteId, DateTime recordingDate, string jumpTypeId)
		{
			// The date is passed as given; any reduction to date only is left to the database
			// call.
			return TaskUtils.FromFunc(() => Database.CountMatchingJumps(athleteId, recordingDate, jumpTypeId));
		}

		/// <summary>
		/// Count the maximum number of trials in a list of jumps.
		///	Not supported by this shim: the returned task is faulted.
		/// </summary>
		/// <param name="jumpIds">The jump identifiers.</param>
		/// <param name="progress">The progress notifier.</param>
		/// <param name="cancelToken">Optional cancel token to cancel the task.</param>
		/// <returns>A faulted task.</returns>
		public Task<Tuple<int, int, int>> CountMaxTrialsInJumpsAsync(List<Guid> jumpIds,
			IProgress progress = null, System.Threading.CancellationToken cancelToken = default(System.Threading.CancellationToken))
		{
			// The task comes back already faulted, so the error appears only when it is awaited,
			// not when this method is called.
			return Task.FromException<Tuple<int, int, int>>(new NotImplementedException());
		}

		/// <summary>
		/// Adds a new attribute type to the database.
		/// </summary>
		/// <param name="attributeType">The attribute type entity.</param>
		/// <returns>Attribute Id of the added record, or Empty if an error occurs.</returns>
		public Task<Guid> AddAttributeTypeAsync(Model.AttributeType attributeType)
		{
			return TaskUtils.FromFunc(() => Database.AddAttributeType(attributeType, null, null));
		}

		/// <summary>
		/// Adds a new attribute value to the database.
		/// </summary>
		/// <param name="attributeValue">The attribute value entity.</param>
		/// <returns>Attribute Id of the added record, or Empty if an error occurs.</returns>
		public Task<Guid> AddAttributeValueAsync(Model.AttributeValue attributeValue)
		{
			return TaskUtils.FromFunc(() => Database.AddAttributeValue(attributeValue, null, null));
		}
		/// <summary>
		/// Adds a new athlete to the database.
		/// </summary>
		/// <param name="newAthlete">The athlete entity.</param>
		/// <returns>Athlete Id of the added record, or Empty if an error occurs.</returns>
		public Task<Guid> AddAthleteAsync(Model.Athlete newAthlete)
		{
			return TaskUtils.FromFunc(() => Database.AddAthlete(newAthlete, null));
		}

		/// <summary>
		/// Adds a new recording (including the data) to the database.
		/// </summary>
		/// <param name="recording">The recording entity.</param>
		/// <param name="part">Entities that should be also saved where possible.</param>
		/// <returns>Recording Id of the added record, or Empty if an error occurs.</returns>
		public Task<Guid> AddRecordingAsync(Model.Recording recording, EntityPart part)
		{
			return TaskUtils.FromFunc(() => Database.AddRecording(recording, part, null));
		}

		/// <summary>
		/// Adds a new jump to the database.
		/// </summary>
		/// <param name="jump">The jump entity.</param>
		/// <returns>Jump Id of the added record, or Empty if an error occurs.</returns>
		public Task<Guid> AddJumpAsync(Model.Jump jump)
		{
			return TaskUtils.FromFunc(() => Database.AddJump(jump, null));
		}

		/// <summary>
		/// Updates an existing jump in the database.
		/// </summary>
		/// <param name="jump">The jump entity. Must have a valid recording Id.</param>
		/// <param name="part">The parts of the jump that should be saved, see AllParts for saving the full jump.</param>
		public Task UpdateJumpAsync(Model.Jump jump, EntityPart part)
		{
			// A null jump becomes an Empty Id and is still passed on; how that is handled is up to
			// the database call.
			return TaskUtils.FromAction(() => Database.UpdateJump(jump?.Id ?? Guid.Empty, jump, part, null));
		}

#endregion
	}
}
