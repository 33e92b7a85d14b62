/*
 * Event data for the teams of one user at one location type and region. The constructor sets all
 * four values. LocationType and UserId stay publicly settable afterwards, while RegionCode and
 * Teams can only be set inside the class. Teams keeps the sequence reference as passed, including
 * null.
 */
using System;
using System.Collections.Generic;

namespace LorreTra.ClientModel.Events
{
	public class TeamsUpdatedEventArgs : EventArgs
	{
		public ClientLocationType LocationType { get; set; } = ClientLocationType.None;

		public Guid UserId { get; set; } = Guid.Empty;

		public string RegionCode { get; private set; }

		public IEnumerable<ClientTeam> Teams { get; private set; }

		public TeamsUpdatedEventArgs(ClientLocationType locationType, Guid userId, string regionCode, IEnumerable<ClientTeam> teams)
		{
			this.LocationType = locationType;
			this.UserId = userId;
			this.RegionCode = regionCode;
			this.Teams = teams;
		}
	}
}
