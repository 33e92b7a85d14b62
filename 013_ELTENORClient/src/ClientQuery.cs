using System;
using System.Collections.Generic;
using System.Text;
using LorreTra.ClientModel;
using ELTENOR.Library;
using ELTENOR.Model;

namespace ELTENOR.Client;

/// <summary>
/// Describes one client query and its filters; instances come only from the static Build methods,
/// which return null when the key inputs are missing, so callers can treat a query as optional.
/// </summary>
public class ClientQueryInput
{
	// ============================================================================================================================
	// DATA AND PROPERTIES

	public ClientQueryType Query { get; }
	public EntityType Entity { get; }
	public EntityId EntityId { get; }
	public EntityId OwnerId { get; }
	/// <summary>
	/// Set only by BuildLeaderboard, from the optional athlete attribute value id.
	/// </summary>
	public EntityId AttributeValueId { get; private set; }
	public string Name { get; }
	public bool IsLoadData { get; }
	public bool IsGenerated { get; }
	public bool IsEmbeddedActions { get; }
	public bool IsRawExtractedData { get; }
	public bool IsFallbackExtractedData { get; }
	/// <summary>
	/// Jump type, result term, counts, dates and limb are filled only by the history, history
	/// results and leaderboard builders; every other query leaves them at their defaults.
	/// </summary>
	public JumpType JumpType { get; private set; }
	public ResultTerm ResultTerm { get; private set; }
	public int TopN { get; private set; }
	public DateTime? FromDate { get; private set; }
	public DateTime? ToDate { get; private set; }
	public ResultLimb? Limb { get; private set; }
	public double? JumpParam { get; private set; }
	/// <summary>
	/// BuildHistoryResults swaps a null list for an empty one, but other queries leave this null,
	/// so readers must still check for null.
	/// </summary>
	public List<Guid> JumpAttributeValueIds { get; private set; }
	public bool? IsAvailable { get; private set; }

	// ============================================================================================================================
	// METHODS

	private ClientQueryInput(ClientQueryType query, EntityType entity, EntityId entityId, EntityId ownerId, string name, bool isLoadData, bool isGenerated, bool isEmbeddedActions, bool isRawExtractedData = false, bool isFallbackExtractedData = false)
	{
		Query = query;
		Entity = entity;
		EntityId = entityId;
		OwnerId = ownerId;
		Name = name;
		IsLoadData = isLoadData;
		IsGenerated = isGenerated;
		IsEmbeddedActions = isEmbeddedActions;
		IsRawExtractedData = isRawExtractedData;
		IsFallbackExtractedData = isFallbackExtractedData;
	}

	/// <remarks>
	/// build by type object as optional
	/// </remarks>
	public static ClientQueryInput Build(EntityType entityType)
		=> entityType != EntityType.None ? new ClientQueryInput(ClientQueryType.EntityType, entityType, null, null, null, false, false, false) : null;

	/// <remarks>
	/// build by id object or as optional
	/// </remarks>
	public static ClientQueryInput Build(EntityId entityId, bool isLoadData, bool isGenerated, bool isEmbeddedActions, bool isRawExtractedData = false, bool isFallbackExtractedData = false)
		=> entityId != null ? new ClientQueryInput(ClientQueryType.EntityId, entityId.Entity, entityId, null, null, isLoadData, isGenerated, isEmbeddedActions, isRawExtractedData, isFallbackExtractedData) : null;

	/// <remarks>
	/// build by owner or as optional
	/// </remarks>
	public static ClientQueryInput Build(EntityType entityType, EntityId ownerId)
		=> entityType != EntityType.None && (ownerId != null) ? new ClientQueryInput(ClientQueryType.OwnerId, entityType, null, ownerId, null, false, false, false) : null;

	/// <remarks>
	/// build by name or as optional
	/// </remarks>
	public static ClientQueryInput Build(EntityType entityType, string name)
		=> entityType != EntityType.None && name != null ? new ClientQueryInput(ClientQueryType.Name, entityType, null, null, name, false, false, false) : null;

	/// <remarks>
	/// build by history
	/// </remarks>
	public static ClientQueryInput BuildHistory(EntityType entityType, JumpType jumpType, int topN, DateTime fromDate, DateTime? toDate, bool? isAvailable)
		=> new(ClientQueryType.History, entityType, null, null, null, false, false, false) { JumpType = jumpType, TopN = topN, FromDate = fromDate, ToDate = toDate, IsAvailable = isAvailable };

	/// <remarks>
	/// build by history results
	/// </remarks>
	public static ClientQueryInput BuildHistoryResults(EntityId ownerId, JumpType jumpType, ResultTerm resultTerm, int topN, DateTime fromDate, DateTime? toDate, ResultLimb? trialLimb, double? jumpParam, List<Guid> jumpAttributeValueIds)
		=> new(ClientQueryType.HistoryResults, EntityType.None, null, ownerId, null, false, false, false) { JumpType = jumpType, ResultTerm = resultTerm, TopN = topN, FromDate = fromDate, ToDate = toDate, Limb = trialLimb, JumpParam = jumpParam, JumpAttributeValueIds = jumpAttributeValueIds ?? [] };

	/// <remarks>
	/// build by leaderboard
	/// </remarks>
	public static ClientQueryInput BuildLeaderboard(JumpType jumpType, ResultTerm resultTerm, Guid? athleteAttributeValueId, int topN, DateTime fromDate, DateTime? toDate)
		=> new(ClientQueryType.Leaderboard, EntityType.None, null, null, null, false, false, false) { JumpType = jumpType, ResultTerm = resultTerm, AttributeValueId = EntityId.FromValue(EntityType.AttributeValue, athleteAttributeValueId), TopN = topN, FromDate = fromDate, ToDate = toDate };

	// ============================================================================================================================
	// to string for history and leaderboard

	private void _AppendTimeInfo(StringBuilder s)
	{
		// Neither date set means no time filter, so nothing is appended and the text has no
		// trailing space.
		TimeFilterValue timeFilter = TimeFilterValue.FromValues(FromDate, ToDate);
		if (!timeFilter.IsSet)
			return;

		s.Append(" ");
		s.Append(timeFilter.ToString().ToLower());
	}

	/// <remarks>
	/// this is called by <see cref="ToString"/> to build the query info without the result info
	/// </remarks>
	public string GetInfo(ClientQueryInfoFlag flags)
	{
		StringBuilder s = new();

		// add query as title or name
		string name = Query.ToValueString(IsLoadData && Entity.CanLoadData() ? "Data" : "");
		s.Append(flags.HasFlag(ClientQueryInfoFlag.Capital) ? name : name.ToLower());

		// if we don't get any more details we're done
		if (!flags.HasFlag(ClientQueryInfoFlag.Detail))
			return s.ToString();

		// otherwise describe rest of input
		s.Append(" for ");
		// Each query type describes only the inputs its builder sets, so fields left unset are not
		// printed for other query types.
		switch (Query)
		{
			case ClientQueryType.Name:
				// name and entity type
				s.Append("'");
				s.Append(Name);
				s.Append("' ");
				s.Append(Entity.ToValueString("Plural"));
				break;
			case ClientQueryType.EntityId:
				// entity id nice and simple!
				s.Append(EntityId);
				break;
			case ClientQueryType.OwnerId:
				// owner id takes a bit more explaining
				s.Append(Entity.ToValueString("Plural"));
				s.Append(" with owner ");
				// Null owners print as <NULL> instead of an empty gap, so a missing owner stays
				// visible in the log.
				s.Append(OwnerId?.ToString() ?? "<NULL>");
				break;
			case ClientQueryType.HistoryResults:
				// add stuff from history results query
				s.Append(JumpType?.TypeId ?? "Unknown Jump Type");
				s.Append(" and ");
				s.Append(ResultTerm?.ToString() ?? "Unknown Result");
				s.Append(" with owner ");
				s.Append(OwnerId?.ToString() ?? "<NULL>");
				// The jump parameter is shown only when the jump type defines one and a value was
				// given; a missing limb formats with the default limb value.
				if (JumpType?.JumpParamDefn != null)
				{
					if (JumpParam != null)
					{
						s.Append(", ");
						s.Append(JumpType.JumpParamName);
						s.Append(" = ");
						s.Append(JumpType.JumpParamDefn.FormatValue(JumpParam.Value, Limb ?? default, true, true));
					}
				}
				if (JumpAttributeValueIds != null && JumpAttributeValueIds.Count > 0)
				{
					s.Append(", ");
					s.Append(JumpAttributeValueIds.Count);
					s.Append(" attribute");
					// Pluralises the count, e.g. 1 gives "1 attribute" and 3 gives "3 attributes".
					if (JumpAttributeValueIds.Count != 1)
						s.Append("s");
				}
				_AppendTimeInfo(s);
				break;
			case ClientQueryType.Leaderboard:
				// add stuff from leaderboard query
				s.Append(JumpType?.TypeId ?? "Unknown Jump Type");
				s.Append(" and ");
				s.Append(ResultTerm?.ToString() ?? "Unknown Result");
				_AppendTimeInfo(s);
				break;
			default:
				// just the entity type plural
				s.Append(Entity.ToValueString("Plural"));
				break;
		}

		// add top n if set
		if (TopN > 0)
			s.Append(string.Format(" (top {0})", TopN));

		return s.ToString();
	}

	public override string ToString() => GetInfo(ClientQueryInfoFlag.AllInput);
}

/// <summary>
/// Result of a query: either a provider transfer result or one of the typed result lists, together
/// with the input that produced it.
/// </summary>
public class ClientQueryResult
{
	// ============================================================================================================================
	// DATA AND PROPERTIES

	// internal tx response from provider
	ClientTransferResult _tx;
	ClientResult _result;

	public EntitySourceType SourceType { get; }

	public ClientQueryInput Input { get; }
	public ClientResult Result
	{
		get => _result;
		// Result is never null: assigning null gives Ok, so readers need not null-check.
		set => _result = value ?? ClientResult.Ok;
	}
	public ClientTransferResult Tx
	{
		get => _tx;
		set
		{
			_tx = value;
			// Setting Tx also replaces Result with the transfer's result, or Ok when the transfer
			// is null, so assign Result after Tx if it must differ.
			Result = _tx?.Result ?? ClientResult.Ok;
		}
	}
	public ClientActionResult Single => _tx?.FirstAction;
	public bool IsSingle => _tx != null && _tx.Count == 1;

	// result data
	public IList<EntityId> EntityIds { get; set; }
	public IList<IEntity> Entities { get; set; }
	public IList<HistoryResult> HistoryResults { get; set; }
	public IList<LeaderboardEntry> Leaderboard { get; set; }

	/// <summary>
	/// History, leaderboard and history results queries count as answered once their own list is
	/// set; the other query types count only when a transfer result exists.
	/// </summary>
	public bool HasResult
	{
		get
		{
			if (Input == null)
				return false;

			return Input.Query switch
			{
				ClientQueryType.History => EntityIds != null,
				ClientQueryType.Leaderboard => Leaderboard != null,
				ClientQueryType.HistoryResults => HistoryResults != null,

				ClientQueryType.None => false,
				_ => (Tx != null),
			};
		}
	}

	// ============================================================================================================================
	// METHODS

	/// <summary>
	/// Constructor used by providers to build the result object based on on query input
	/// </summary>
	public ClientQueryResult(EntitySourceType sourceType, ClientQueryInput input)
	{
		SourceType = sourceType;
		Input = input;
		Result = ClientResult.Ok;
	}

	// to string for query results

	/// <summary>
	/// this is called by <see cref="ToString"/> to build the query result info
	/// </summary>
	public string GetInfo(ClientQueryInfoFlag flags)
	{
		var s = new StringBuilder();

		// add query if requested
		if (flags.HasFlag(ClientQueryInfoFlag.Input))
			s.Append(Input?.GetInfo(flags) ?? "Unknown Query");

		// add result row if requested
		if (flags.HasFlag(ClientQueryInfoFlag.Result))
		{
			if (s.Length > 0)
				s.Append(" - ");

			// Only one source is reported, taking the first of these that is set: transfer, ids,
			// entities, history results, leaderboard, then the result message.
			if (Tx != null)
				s.Append(Tx.GetResultInfo(ClientTransferInfoFlag.AllResult, " - ", false, "result"));
			else if (EntityIds != null)
				s.Append(string.Format("{0} result{1}", EntityIds.Count, EntityIds.Count == 1 ? "" : "s"));
			else if (Entities != null)
				s.Append(string.Format("{0} result{1}", Entities.Count, Entities.Count == 1 ? "" : "s"));
			else if (HistoryResults != null)
				s.Append(string.Format("{0} result{1}", HistoryResults.Count, HistoryResults.Count == 1 ? "" : "s"));
			else if (Leaderboard != null)
				s.Append(string.Format("{0} result{1}", Leaderboard.Count, Leaderboard.Count == 1 ? "" : "s"));
			else
				s.Append(Result?.MessageOrResult ?? "No result");
		}

		// add single name info if requested and is single result
		if ((flags.HasFlag(ClientQueryInfoFlag.Single)) && IsSingle)
		{
			// The name is added only for a transfer with exactly one action that carries a value.
			if (Single?.Value != null)
			{
				if (s.Length > 0)
					s.Append(" - ");
				s.Append(Single.Value.InfoName);
			}
		}

		return s.ToString();
	}

	public override string ToString() => GetInfo(ClientQueryInfoFlag.AllResult);
}
