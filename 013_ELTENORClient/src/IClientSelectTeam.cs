using System.Threading.Tasks;
using LorreTra.ClientModel;
using ELTENOR.Library.Interfaces;

namespace ELTENOR.Client
{
    /// <summary>
    /// Chooses which team/s from which locations
    /// for a logged in user.
    /// </summary>
    public interface IClientSelectTeam
    {
        /// <summary>
        /// Implemented by the UI to interact to select the team desired.
        /// </summary>
        /// <param name="teamSelect">The information for all the teams to select from.</param>
        Task<ClientTeam> GetTeamSelectionAsync(ClientLocation location, ClientTeamSelect teamSelect, ICancel cancel);
    }
}
