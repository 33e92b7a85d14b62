using ELTENOR.Model;

namespace ELTENOR.Client
{
    /// <summary>
    /// Extension methods for <see cref="EntitySourceType" />.
    /// </summary>
    public static class EntitySourceTypeExtensions
    {
        /// <summary>
        /// Flag indicating whether the instance is
        /// <see cref="EntitySourceType.SyncMain" />
        /// or
        /// <see cref="EntitySourceType.SyncIncremental" />
        /// .
        /// </summary>
        /// <param name="type">
        /// The source type.
        /// </param>
        /// <returns>
        /// True, if a sync type; false, otherwise.
        /// </returns>
        public static bool IsSync(this EntitySourceType type)
        {
            // True only for the two sync values; every other source type gives false.
            return type == EntitySourceType.SyncIncremental || type == EntitySourceType.SyncMain;
        }

        /// <summary>
        /// Flag indicating whether the instance is
        /// <see cref="EntitySourceType.SingleMain" />
        /// or
        /// <see cref="EntitySourceType.SingleIncremental" />
        /// .
        /// </summary>
        /// <param name="type">
        /// The source type.
        /// </param>
        /// <returns>
        /// True, if a single type; false, otherwise.
        /// </returns>
        public static bool IsSingle(this EntitySourceType type)
        {
            // True only for the two single values; every other source type gives false.
            return type == EntitySourceType.SingleIncremental || type == EntitySourceType.SingleMain;
        }

        /// <summary>
        /// Flag indicating whether the instance is
        /// <see cref="EntitySourceType.SyncMain" />
        /// or
        /// <see cref="EntitySourceType.SingleMain" />
        /// .
        /// </summary>
        /// <param name="type">
        /// The source type.
        /// </param>
        /// <returns>
        /// True, if a main operation type; false, otherwise.
        /// </returns>
        public static bool IsMain(this EntitySourceType type)
        {
            return type == EntitySourceType.SyncMain || type == EntitySourceType.SingleMain;
        }

        /// <summary>
        /// Flag indicating whether the instance is
        /// <see cref="EntitySourceType.SyncMain" />
        /// or
        /// <see cref="EntitySourceType.SyncIncremental" />
        /// or
        /// <see cref="EntitySourceType.SingleMain" />
        /// or
        /// <see cref="EntitySourceType.SingleIncremental" />
        /// .
        /// </summary>
        /// <param name="type">
        /// The source type.
        /// </param>
        /// <returns>
        /// True, if an incremental operation type; false, otherwise.
        /// </returns>
        public static bool IsIncremental(this EntitySourceType type)
        {
            // Despite the name, this is true for all four sync and single values, main or
            // incremental; it is false only for other source types.
            return type == EntitySourceType.SingleIncremental ||
                   type == EntitySourceType.SyncIncremental ||
                   type == EntitySourceType.SyncMain ||
                   type == EntitySourceType.SingleMain;
        }
    }
}
