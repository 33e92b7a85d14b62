using System;
using System.Threading.Tasks;
using ELTENOR.Library.Events;

namespace LorreTra.ApiServices.Interfaces
{
    /// <summary>
    /// The login state: tokens, their times and the signed in user.
    /// </summary>
    public interface IApiAuthenticationContext
    {
        /// <summary>
        /// Raised by UpdateAsync after a login; handlers may add tasks that UpdateAsync waits for.
        /// </summary>
        event EventHandler<TaskResultEventArgs> UpdatedEvent;
        string AccessToken { get; set; }
        string RefreshToken { get; set; }
        DateTime ExpiresUTC { get; set; }
        DateTime UpdatedUTC { get; set; }
        string UserName { get; set; }
        Guid UserId { get; set; }
        bool IsAuthenticated { get; }

        Task UpdateAsync();
    }
}
