using System;
using LorreTra.ClientModel.Interfaces;
using TraceSource = ELTENOR.Library.TraceSource;

namespace LorreTra.ApiServices.Interfaces
{
    /// <summary>
    /// The API state shared by the contexts and services of one connection: location, login and
    /// the selected team and user.
    /// </summary>
    public interface IApiState
    {
        TraceSource Trace { get; }
        Guid? TeamId { get; set; }
        Guid? UserId { get; set; }
        IApiAuthentication Authentication { get; }
        IApiAuthenticationContext AuthenticationContext { get; }
        IApiIdentityFactory ApiIdentityFactory { get; }
        IApiLocation Location { get; }
        IClientConfig Config { get; }
        bool IsInitialised { get; set; }
        bool IsAvailable { get; set; }
        string DataUri { get; }
    }
}
