/*
 * Declares the asynchronous data-access contract layered on IDataShim. It loads, saves and deletes
 * athletes, attribute types and values, injuries, recordings, jumps and protocols, and queries
 * jump history, leaderboards and per-athlete counts, dates and weights. Subscribers learn of
 * changes through the Changed and Update events, and InitialiseAsync reports success as a bool
 * while taking an optional progress updater. Several getters return ObservableCollectionEx
 * instances for binding. The interface is also IDisposable, so whoever owns an implementation is
 * expected to dispose it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ELTENOR.Library;

namespace ELTENOR.Model
{
	public interface IFullDataShim : IDataShim, IDisposable
	{
		event EventHandler<ChangedEventArgs> Changed;
		event EventHandler<UpdateEventArgs> Update;
		bool IsMonitored { get; set; }
		Task<bool> InitialiseAsync(IProgressUpdater updater = null);

		Task<IList<Activation>> GetActivationsAsync();

		Task UpdateRecordingAsync(Recording recording, EntityPart part);

		/// <summary>
		/// loadData defaults to false and register to RegisterType.No, so callers get plain records
		/// unless they ask for data or registration.
		/// </summary>
		Task<IList<Recording>> GetRecordingsByIdAsync(List<Guid> recordingIds,
			bool loadData = false, RegisterType register = RegisterType.No);

		/// <summary>
		/// Returns a pair: the evaluation result containers first and the matching jump recordings
		/// second.
		/// </summary>
		Task<Tuple<IList<EvaluationResultContainer>, IList<JumpRecording>>> GetResultsForJumpsAsync(
			IEnumerable<Guid> jumpIds, RegisterType register = RegisterType.No);

		Task<IList<Jump>> GetJumpsByIdAsync(List<Guid> selectedJumpIds,
			bool loadTrialResults = false, RegisterType register = RegisterType.No);

		Task<IList<JumpRecording>> GetJumpRecordingsByIdAsync(List<Guid> jumpIds,
			bool loadData = false, RegisterType register = RegisterType.No);

		/// <summary>
		/// Returns the collection together with a Task the caller can await, rather than a Task of
		/// the collection.
		/// </summary>
		Tuple<ObservableCollectionEx<JumpRecording>, Task> GetObservableJumpRecordings(List<Guid> athleteIds);

		Task<string> GetAthleteNameByIdAsync(Guid athleteId);

		ObservableCollectionEx<Athlete> GetObservableAthletes();

		Task UpdateAthleteAsync(Athlete athlete);

		Task UpdateAttributeTypeAsync(AttributeType type);
		Task UpdateAttributeValueAsync(AttributeValue value);
		Task DeleteAttributeTypeAsync(AttributeType type);
		Task DeleteAttributeValueAsync(AttributeValue value);

		Task AddInjuryAsync(Injury value);
		Task UpdateInjuryAsync(Injury value);
		Task DeleteInjuryAsync(Injury value);

		Task DeleteAthleteAsync(Athlete athlete);

		Task<IList<Guid>> GetJumpHistoryIDsAsync(JumpType jumpType, int topN, DateTime fromDate,
			DateTime? toDate = null);

		Task<DateTime> GetAthleteLastRecordedDateAsync(Guid athleteId);

		Task<int> GetAthleteNumberJumpsAsync(Guid athleteId);

		Task<int> GetAthleteNumberRecordingsAsync(Guid athleteId);

		// this assumes only 1 result is recorded per recording (trial)
		Task<Tuple<DateTime, double>> GetAthleteLastWeightAsync(Guid athleteId);

		Task DeleteJumpAsync(Jump jump);

		/// <summary>
		/// athleteAttributeValueId and toDate are nullable but have no defaults, so every caller
		/// must pass both, even as null.
		/// </summary>
		Task<IList<LeaderboardEntry>> GetLeaderboardAsync(JumpType jumpType,
			ResultTerm resultTerm, Guid? athleteAttributeValueId, int topN, DateTime fromDate, DateTime? toDate);

		/// <summary>
		/// trialLimb, jumpParam and jumpAttributeValueIds are optional and default to null.
		/// </summary>
		Task<IList<HistoryResult>> GetAthleteHistoryResultsAsync(Guid athleteId, JumpType jumpType,
			ResultTerm resultTerm, int topN, DateTime fromDate, DateTime? toDate,
			ResultLimb? trialLimb = null, double? jumpParam = null,
			List<Guid> jumpAttributeValueIds = null);

		ObservableCollectionEx<Protocol> GetObservableProtocols();

		Task<ProtocolRW> GetProtocolRWAsync(Guid protocolId);

		Task AddProtocolAsync(Protocol newProtocol);

		Task UpdateProtocolAsync(Protocol protocol);
		Task DeleteProtocolAsync(Guid protocolId, bool keepJumps);

		Task<IList<AthleteProtocol>> GetAthleteProtocolsAsync(
			List<Guid> athleteIds);
		ObservableCollectionEx<AthleteProtocol> GetObservableAthleteProtocols(
			List<Guid> athleteIds);
		Task AddAthleteProtocolAsync(AthleteProtocol athleteProtocol);
		Task UpdateAthleteProtocolAsync(AthleteProtocol athleteProtocol);
		Task DeleteAthleteProtocolAsync(Guid athleteProtocolId, bool keepJumps);

		Task<IList<Jump>> GetAthleteProtocolJumpsAsync(
			AthleteProtocol athleteProtocol);
		ObservableCollectionEx<Jump> GetObservableAthleteProtocolJumps(
			AthleteProtocol athleteProtocol);

		Task GenerateAthletesAsync(Athlete template, int nAthletes);
	}
}
