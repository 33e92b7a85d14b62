/*
 * Checks how ClientTransferResult counts the actions added to it by kind and entity type, and how
 * ClientTransferInput queues and hands over its inputs. Id and Result build the entries, so each
 * Add below differs only in id, update type and error unless stated.
 */
using System;
using System.Collections.Generic;
using ELTENOR.Model;
using LorreTra.ClientModel;
using Xunit;

namespace LorreTra.ClientModel.Tests
{
    public class ClientTransferTests
    {
        private static EntityId Id(EntityType type) => EntityId.FromValue(type, Guid.NewGuid());

        /// <summary>
        /// Every optional part is null and no error result is given, so the action counts as Ok.
        /// </summary>
        private static ClientActionResult Result(EntityId id, UpdateType update) =>
            new ClientActionResult(id, update, null, null, null, null, null, null, EntityPart.Members, false);

        [Fact]
        public void TransferResult_CountsActionsByKindAndType()
        {
            var tx = new ClientTransferResult(EntitySourceType.Master) { IsIncludeErrors = true };
            var athlete = Id(EntityType.Athlete);
            tx.Add(Result(athlete, UpdateType.Created));
            tx.Add(Result(Id(EntityType.Athlete), UpdateType.Created));
            tx.Add(Result(athlete, UpdateType.Modified));
            tx.Add(Result(Id(EntityType.Test), UpdateType.Removed));
            tx.Add(new ClientActionResult(Id(EntityType.Test), UpdateType.Modified, null, null, EntityPart.Members, new ClientResult("failed"), null));
            tx.Add(Result(null, UpdateType.Created));

            // Six adds leave five actions: the null-id action is not counted, as the summary's two
            // created shows, while the second athlete action stays and counts once as a duplicate.
            Assert.Equal(5, tx.Count);
            Assert.Equal(1, tx.ErrorCount);
            Assert.Equal(1, tx.DuplicateCount);
            // Ok is the five actions less the one error.
            Assert.Equal(4, tx.OkCount);
            Assert.Equal(2, tx.GetCreatedCount(EntityType.Athlete));
            Assert.Equal(1, tx.GetModifiedCount(EntityType.Athlete));
            Assert.Equal(1, tx.GetRemovedCount(EntityType.Test));
            // The failed Test update counts as an error, not as a modification.
            Assert.Equal(0, tx.GetModifiedCount(EntityType.Test));
            Assert.Equal(EntityTypeFlag.Athlete | EntityTypeFlag.Test, tx.Changes);
            Assert.Equal("1 error - 1 duplicate - 2 created - 1 updated - 1 removed", tx.GetInfo(false, ClientTransferInfoFlag.Update));
            // With no info flags the summary is only the action count.
            Assert.Equal("5 actions", tx.GetInfo(false, ClientTransferInfoFlag.None));

            var filtering = new ClientTransferResult(EntitySourceType.Master) { IsFilterDuplicates = true };
            filtering.Add(Result(athlete, UpdateType.Created));
            filtering.Add(Result(athlete, UpdateType.Modified));
            filtering.Add(new ClientActionResult(Id(EntityType.Test), UpdateType.Modified, null, null, EntityPart.Members, null, null));
            // With duplicate filtering on, the second athlete action is counted as a duplicate but
            // not kept, and the Test action with a null result is not kept either, leaving one.
            Assert.Equal(1, filtering.Count);
            Assert.Equal(1, filtering.DuplicateCount);
        }

        [Fact]
        public void TransferInput_QueuesOnlyInputs()
        {
            var input = new ClientTransferInput(EntitySourceType.Local);
            input.Add(new ClientActionInput(null, UpdateType.Created, null, null));
            input.Add(new ClientActionInput(null, UpdateType.Modified, null, null));
            input.Add(new ClientActionInput(Id(EntityType.Test), UpdateType.Existed, null, null));
            input.Add(new ClientActionInput(Id(EntityType.Athlete), UpdateType.Modified, null, null) { MergeType = UpdateType.Modified });

            // Of four inputs only two are counted, summed as one to create and one to update; one
            // carries a merge type.
            Assert.Equal(2, input.Count);
            Assert.Equal(1, input.MergeCount);
            Assert.Equal("1 to create, 1 to update", input.GetInfo(true, ClientTransferInfoFlag.Update, ", "));
            // ExtractActions hands over the queued actions and empties Actions, yet Count still
            // reports two afterwards.
            Assert.Equal(2, input.ExtractActions().Count);
            Assert.Empty(input.Actions);
            Assert.Equal(2, input.Count);
        }
    }
}
