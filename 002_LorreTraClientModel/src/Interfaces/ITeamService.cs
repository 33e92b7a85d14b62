/*
 * Team service contract. It initialises user teams from a team or a location, updates teams with
 * cancellation and selects a team while reporting progress. Its three events carry no data, the
 * region and error counts of an update, and the teams for one user, location type and region.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using LorreTra.ClientModel.Events;
using ELTENOR.Library;
using ELTENOR.Model;

namespace LorreTra.ClientModel.Interfaces
{
	public interface ITeamService
	{
		event EventHandler<EventArgs> TeamsUpdateStart;

		event EventHandler<TeamsUpdateCompleteEventArgs> TeamsUpdateComplete;

		event EventHandler<TeamsUpdatedEventArgs> TeamsUpdated;

		Task<ClientTeam> InitUserTeamsAsync(ClientTeam team);

		Task<ClientTeam> InitUserTeamsAsync(ClientLocation location);

		Task UpdateTeamsAsync(CancellationToken cancelToken);

		Task<ClientTeamSelect> SelectTeamAsync(ClientTeam team, IProgressUpdater updater);
	}
}
