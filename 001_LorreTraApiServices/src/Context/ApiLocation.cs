using System;
using LorreTra.ApiServices.Interfaces;
using LorreTra.ClientModel;

namespace LorreTra.ApiServices.Context
{
    /// <summary>
    /// An API location context - the data endpoint URI and team identification.
    /// <para>Inherit this class to provide updatable authentication.</para>
    /// </summary>
    public class ApiLocation : IApiLocation
    {
        /// <summary>
        /// <inheritdoc />
        /// </summary>
        public string DataUri { get; }
        /// <summary>
        /// <inheritdoc />
        /// </summary>
        public bool IsReadOnly { get => false; }
        /// <summary>
        /// <inheritdoc />
        /// </summary>
        public ClientLocationType LocationType { get; private set; }
        /// <summary>
        /// <inheritdoc />
        /// </summary>
        public ClientTeam Team { get; private set; }
        /// <summary>
        /// <inheritdoc />
        /// </summary>
        public Guid? TeamId { get => Team?.Id; }
        /// <summary>
        /// <inheritdoc />
        /// </summary>
        public Guid? UserId { get; private set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="dataUri">The data server URI.</param>
        public ApiLocation(string dataUri = null, ClientTeam team = null, Guid userId = default(Guid))
        {
            // A blank or whitespace URI falls back to the default data server, so DataUri is never
            // null.
            DataUri = (string.IsNullOrWhiteSpace(dataUri)) ? "https://fdserver.example" : dataUri;
            Team = team;
            // Guid.Empty is stored as null, so callers can use ?? to fall back to the
            // authentication user id.
            UserId = (userId == Guid.Empty) ? (Guid?)null : userId;
        }

        /// <summary>
        /// Updates the team and user for this context on login.
        /// </summary>
        /// <param name="teamSelect">The selected team.</param>
        public void UpdateTeam(ClientTeamSelect teamSelect)
        {
            // A null selection clears both the team and the user.
            Team = teamSelect?.Team;
            UserId = teamSelect?.User?.Id;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return $"{DataUri}{(IsReadOnly?" (ReadOnly)":"")}";
        }
    }
}
