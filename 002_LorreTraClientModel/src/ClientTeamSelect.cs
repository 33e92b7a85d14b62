/*
 * Pairs a ClientUser with a ClientTeam and writes that choice onto a ClientLocation, reporting
 * whether anything changed.
 */
using ELTENOR.Library;
using System;
using System.Runtime.Serialization;

namespace LorreTra.ClientModel
{
    public class ClientTeamSelect : IDeepCopyable<ClientTeamSelect>
    {
        public ClientUser User { get; set; }
        public ClientTeam Team { get; set; }
        [IgnoreDataMember]
        public bool IsValid => User != null && User.IsValid && Team != null && Team.IsValid;
        [IgnoreDataMember]
        public bool IsValidIds => User != null && User.IsValidId && Team != null && Team.IsValidId;

        public ClientTeamSelect() { }

        public ClientTeamSelect(ClientUser user, ClientTeam team)
        {
            User = user;
            Team = team;
        }

        public override string ToString()
        {
            return $"Team Select - {User?.ToString() ?? "<NOUSER>"} - {Team?.ToString() ?? "<NOTEAM>"}";
        }

        public ClientTeamSelect DeepCopy()
        {
            // Null parts stay null in the copy.
            return new ClientTeamSelect(
                User?.DeepCopy(),
                Team?.DeepCopy());
        }

        /// <summary>
        /// Returns false for a null location; otherwise true whenever it set a user or team or
        /// cleared either.
        /// </summary>
        public bool CopyTo(ClientLocation location)
        {
            if (location == null) return false;

            var changed = false;

            // Switching to a different user drops the cached TeamList, so the team step below
            // starts a fresh one-item list.
            if (User != null && User.Id != Guid.Empty && location.UserId != User.Id)
            {
                location.UserId = User.Id;
                location.TeamList = null;
                changed = true;
            }

            if (Team != null && Team.Id != Guid.Empty)
            {
                if (location.TeamList == null)
                {
                    location.TeamList = new System.Collections.Generic.List<ClientTeam>() { Team };
                }
                else
                {
                    // An existing entry with the same Id is replaced in place; a new team goes to
                    // the front.
                    var index = location.TeamList.FindItemIndex(t => (t.Id == Team.Id));
                    if (index >= 0)
                    {
                        location.TeamList[index] = Team;
                    }
                    else
                    {
                        location.TeamList.Insert(0, Team);
                    }
                }

                // This branch always sets changed, even when TeamId already matched.
                location.TeamId = Team.Id;
                changed = true;
            }
            else if (location.TeamId.HasValue)
            {
                location.TeamId = null;
                changed = true;
            }

            // Example: a location with UserId A and TeamList [T1, T2], given no user and team T2,
            // first keeps [T1, T2] with TeamId T2, then clears UserId and TeamList here, leaving
            // only TeamId set.
            if ((User == null || User.Id == Guid.Empty) && location.UserId.HasValue)
            {
                location.UserId = null;
                location.TeamList = null;
                changed = true;
            }

            return changed;
        }
    }
}
