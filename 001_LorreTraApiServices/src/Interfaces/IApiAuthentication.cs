using System.Threading.Tasks;
using ELTENOR.Library.Interfaces;

namespace LorreTra.ApiServices.Interfaces
{
    /// <summary>
    /// Signs in against the identity server and keeps the tokens fresh.
    /// </summary>
    public interface IApiAuthentication
    {
        bool IsLoggedIn { get; }
        bool IsLoginFailed { get; }

        Task InitialLoginAsync(ICancel cancel);
        Task LoginAsync(ICancel cancel);
        Task CheckLoginAsync(bool force, ICancel cancel);
        Task AutoLoginAsync(ICancel cancel);
        void Close();
    }
}
