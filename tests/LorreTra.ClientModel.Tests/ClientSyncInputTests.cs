/*
 * Checks how the ClientSyncInput builders pick an input type from what they are given. A holder
 * with a token yields an incremental input, an empty holder falls back to All, and an empty type
 * flag or an empty or null id list yields a None input.
 */
using System;
using System.Collections.Generic;
using ELTENOR.Model;
using LorreTra.ClientModel;
using Xunit;

namespace LorreTra.ClientModel.Tests
{
    public class ClientSyncInputTests
    {
        [Fact]
        public void Builders_FallBackWhenTheyHaveNothingToFilter()
        {
            var tokens = new TokenHolder(Token.FromULong("Rev", 42));
            var incremental = ClientSyncInput.BuildIncremental(tokens, EntityTypeFlag.Athlete, isDropped: true);
            Assert.Equal(ClientSyncInputType.Incremental, incremental.Type);
            // The input keeps the same holder object rather than a copy.
            Assert.Same(tokens, incremental.Tokens);
            Assert.True(incremental.IsSyncOrTokenRequest);

            // An empty holder has nothing to continue from, so a full input is built with its
            // flags kept and no tokens.
            var full = ClientSyncInput.BuildIncremental(new TokenHolder(), EntityTypeFlag.Athlete, isDropped: true, isEmbed: true);
            Assert.Equal(ClientSyncInputType.All, full.Type);
            Assert.True(full.IsDropped && full.IsEmbed);
            Assert.Null(full.Tokens);

            Assert.True(ClientSyncInput.BuildAll(EntityTypeFlag.None).IsNone);
            Assert.True(ClientSyncInput.BuildAthletes(new List<EntityId>(), EntityTypeFlag.Athlete).IsNone);
            Assert.True(ClientSyncInput.BuildLocal(null, EntityTypeFlag.Test).IsNone);

            var ids = new List<EntityId> { EntityId.FromValue(EntityType.Test, Guid.NewGuid()), EntityId.FromValue(EntityType.Test, Guid.NewGuid()) };
            var remote = ClientSyncInput.BuildRemote(ids, EntityTypeFlag.Test);
            Assert.Equal(ClientSyncInputType.Remote, remote.Type);
            // A remote input for two ids counts as filtered and relevant but not as a sync or
            // token request, and ToString starts with the id count.
            Assert.True(remote.IsFilterRemoved && remote.IsFiltered && remote.IsRelevant);
            Assert.False(remote.IsSyncOrTokenRequest);
            Assert.StartsWith("Remote for 2 ", remote.ToString());
        }
    }
}
