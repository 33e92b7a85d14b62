using System;
using LorreTra.ClientModel;

namespace LorreTra.ApiServices.Interfaces
{
    /// <summary>
    /// The data server location: its URI and the team and user it is used for.
    /// </summary>
    public interface IApiLocation
    {
        string DataUri { get; }
        bool IsReadOnly { get; }
        ClientLocationType LocationType { get; }
        ClientTeam Team { get; }
        Guid? TeamId { get; }
        Guid? UserId { get; }

        void UpdateTeam(ClientTeamSelect teamSelect);
    }
}
