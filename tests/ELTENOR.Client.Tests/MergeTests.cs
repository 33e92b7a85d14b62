/*
 * Checks the two-way merge of one athlete against a stub register by changing a field on each side
 * and then reading the local record back.
 */
using System;
using System.Collections.Generic;
using ELTENOR.Model;
using Xunit;

namespace ELTENOR.Client.Tests
{
    // ClientMergeAthlete not favouring remote: a remote change reaches a local value left as it
    // was, and a local edit is kept.
    public class MergeTests
    {
        /// <summary>
        /// Accepts every entity and registers nothing, so the merge can run without a client.
        /// </summary>
        private class Register : IClientRegister
        {
            public bool RegisterEntity(IEntity entity, RegisterType register) => true;
            public void RegisterEntities(IEnumerable<IEntity> entities, RegisterType register) { }
        }

        private class Merge : ClientMergeAthlete
        {
            public Merge() : base(new Register(), false) { }
            public Athlete RemoteAthlete => Remote;
        }

        [Fact]
        public void RemoteChange_ReachesAnUnchangedLocal_AndKeepsALocalEdit()
        {
            var local = new Athlete(Guid.NewGuid()) { GivenName = "Anne", FamilyName = "Smith" };
            var merge = new Merge { Local = local, IsMonitorRemote = true };
            // The local family name is edited only after the merge has taken the local record, so
            // it counts as a local change.
            local.FamilyName = "Smyth";

            merge.RemoteAthlete.GivenName = "Anna";
            merge.RemoteAthlete.FamilyName = "Smit";

            Assert.Equal("Anna", local.GivenName);
            Assert.Equal("Smyth", local.FamilyName);
        }
    }
}
