/*
 * Checks ClientLocation's copying, equality, type-dependent fields and service reference hashing,
 * and how ClientLocationExtra parses its comma-separated string. Cloud builds a web-service
 * location with one selected team, which the copy, equality and reference tests share. Each test
 * builds its own instances, so no state passes between tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELTENOR.Model;
using LorreTra.ClientModel;
using Xunit;

namespace LorreTra.ClientModel.Tests
{
    public class ClientLocationTests
    {
        /// <summary>
        /// Sets TeamId from the listed team's own id, so the copy's Team property can resolve it
        /// back to that team.
        /// </summary>
        private static ClientLocation Cloud()
        {
            var location = new ClientLocation { Type = ClientLocationType.WebService, User = "user", Pwd = "pwd", LicenceKey = "key" };
            var team = new ClientTeam(Guid.NewGuid(), "Team", "eu");
            location.UserId = Guid.NewGuid();
            location.TeamList = new List<ClientTeam> { team };
            location.TeamId = team.Id;
            return location;
        }

        [Fact]
        public void DeepCopyAndConnectEquals()
        {
            var location = Cloud();
            var copy = location.DeepCopy();
            // Equal and ConnectEquals are separate checks: the copy passes both here, but they
            // part ways below once the licence key or the password differs.
            Assert.Equal(location, copy);
            Assert.True(ClientLocation.ConnectEquals(location, copy, true, true));
            Assert.Equal("Team", copy.Team.Name);
            // The team was made with region "eu" and reads back as "EU".
            Assert.Equal("EU", copy.Team.RegionCode);

            copy.LicenceKey = "other";
            // With the third argument false the licence key is left out, so the changed key still
            // matches; with true it does not.
            Assert.True(ClientLocation.ConnectEquals(location, copy, false, true));
            Assert.False(ClientLocation.ConnectEquals(location, copy, true, true));

            // The copy made with the first flag false still compares Equal, yet ConnectEquals
            // rejects it, so Equal ignores whatever that flag leaves out.
            var noPwd = location.DeepCopySome(false, true, true);
            Assert.Equal(location, noPwd);
            Assert.False(ClientLocation.ConnectEquals(location, noPwd, true, true));
            // Two nulls count as connect-equal; a location against null does not.
            Assert.True(ClientLocation.ConnectEquals(null, null, true, true));
            Assert.False(ClientLocation.ConnectEquals(location, null, true, true));
        }

        [Fact]
        public void FieldsFollowTheType()
        {
            var location = new ClientLocation { Type = ClientLocationType.WebService };
            // For a web-service location the Server setter has no effect and the getter returns an
            // empty string.
            location.Server = "ignored";
            Assert.Equal("", location.Server);

            location.Type = ClientLocationType.DatabaseService;
            location.Server = "srv";
            location.DatabaseName = "db";
            location.User = "sa";
            Assert.True(location.IsSet);
            // The User flag adds the user, giving database, then server, then user.
            Assert.Equal("db on srv as sa", location.GetInfo(ClientLocationInfoFlag.User));

            // Hidden, not lost: the database name reappears when the type comes back.
            location.Type = ClientLocationType.UserDatabaseFile;
            Assert.Equal("", location.DatabaseName);
            // With the database name hidden, the same settings no longer count as set.
            Assert.False(location.IsSet);
            location.Type = ClientLocationType.DatabaseService;
            Assert.Equal("db", location.DatabaseName);
        }

        [Fact]
        public void GetServiceRefs_HashesUserTeamAndLocation()
        {
            // A location with nothing set returns null rather than an empty list.
            Assert.Null(new ClientLocation().GetServiceRefs());

            var plain = new ClientLocation { Type = ClientLocationType.WebService, User = "user" };
            var refs = plain.GetServiceRefs();
            Assert.Single(refs);
            // A user alone gives one reference, eight characters long.
            Assert.Equal(8, refs[0].Length);

            var withTeam = Cloud();
            var teamRefs = withTeam.GetServiceRefs();
            // A selected team adds a second reference in front, and the user's reference matches
            // the plain location's, which has the same user and type; a deep copy yields the same
            // list.
            Assert.Equal(2, teamRefs.Count);
            Assert.Equal(refs[0], teamRefs[1]);
            Assert.Equal(teamRefs, withTeam.DeepCopy().GetServiceRefs());
        }

        /// <summary>
        /// Fields are the identity server, an optional server type name that overrides the type
        /// otherwise taken from the server name, then scope and client id; empty fields come back
        /// null.
        /// </summary>
        [Theory]
        [InlineData("", ClientLocationServerType.None, null, null)]
        [InlineData("https://id.example", ClientLocationServerType.Production, null, null)]
        [InlineData("https://id-staging.example/,,scope1,client", ClientLocationServerType.Staging, "scope1", "client")]
        [InlineData("https://id-dev.example , ", ClientLocationServerType.Development, null, null)]
        [InlineData("https://id-dev.example,staging,,s", ClientLocationServerType.Staging, null, "s")]
        public void ClientLocationExtra_Parses(string extra, ClientLocationServerType type, string scope, string clientId)
        {
            var parsed = new ClientLocationExtra(extra);
            Assert.Equal(type, parsed.ServerType);
            Assert.Equal(scope, parsed.Scope);
            Assert.Equal(clientId, parsed.ClientId);
            // The expected server is the first field trimmed, or null for an empty string.
            Assert.Equal(extra.Length == 0 ? null : extra.Split(',')[0].Trim(), parsed.IdentityServer);
        }
    }
}
