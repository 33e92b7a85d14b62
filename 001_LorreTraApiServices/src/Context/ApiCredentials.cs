using LorreTra.ApiServices.Interfaces;

namespace LorreTra.ApiServices.Context
{
    /// <summary>
    /// A credential user and pass.
    /// </summary>
    public class ApiCredentials : IApiCredentials
    {
        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public string User { get; set; }
        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public string Pwd { get; set; }
    }
}
