using System;
using System.Net.Http;
using System.Threading.Tasks;
using LorreTra.ApiServices.Interfaces;
using ELTENOR.Library.Events;

namespace LorreTra.ApiServices.Context
{
    /// <summary>
    /// An API authentication runtime state context class.
    /// </summary>
    public class ApiAuthenticationContext : IApiAuthenticationContext
    {
        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public event EventHandler<TaskResultEventArgs> UpdatedEvent;
        /// <inheritdoc/>
        public string AccessToken { get; set; } = null;
        /// <inheritdoc/>
        public string RefreshToken { get; set; } = null;
        /// <inheritdoc/>
        public DateTime ExpiresUTC { get; set; } = DateTime.MinValue;
        /// <inheritdoc/>
        public DateTime UpdatedUTC { get; set; } = DateTime.MinValue;
        /// <inheritdoc />
        public string UserName { get; set; }
        /// <inheritdoc/>
        public Guid UserId { get; set; }
        /// <inheritdoc/>
        public bool IsAuthenticated => (UserId != Guid.Empty) && (!string.IsNullOrEmpty(AccessToken));
        /// <inheritdoc/>
        public async Task UpdateAsync()
        {
            // Notify updated event and wait for all task result handlers to complete
            TaskResultEventArgs args = new TaskResultEventArgs();
            UpdatedEvent?.Invoke(this, args);
            // Handlers can add tasks to the arguments while being invoked; awaiting here makes
            // UpdateAsync finish only after every handler's task has finished.
            await args.WhenAllTaskResults().ConfigureAwait(false);
        }
    }
}
