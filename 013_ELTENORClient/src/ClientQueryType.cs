/*
 * Kinds of client query, from entity type and id lookups to history and leaderboard queries.
 */
namespace ELTENOR.Client
{
    public enum ClientQueryType
    {
        None = 0,
        EntityType,
        EntityId,
        OwnerId,
        Name,
        History,
        HistoryResults,
        Leaderboard

    }
}
