using LorreTra.ApiServices.Interfaces;
using ELTENOR.Library;
using ELTENOR.Model;

namespace LorreTra.ApiServices.Strategy
{
    /// <summary>
    /// Strategies to use for create protocols.
    /// </summary>
    /// <remarks>
    /// Easier than using boolean flags etc.
    /// </remarks>
    public static class ApiCreateIdStrategies
    {
        /// <summary>
        /// Each property hands out a shared singleton, so strategies can be compared by reference
        /// and the server ID cache is shared by all callers.
        /// </summary>
        public static IApiCreateIdStrategy Client => ClientCreateIdStrategy.Instance;
        public static IApiCreateIdStrategy Generate => GenerateCreateIdStrategy.Instance;
        public static IApiCreateIdStrategy Server => ServerCreateIdStrategy.Instance;
    }
}
