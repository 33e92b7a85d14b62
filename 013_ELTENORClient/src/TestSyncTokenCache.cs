using System;
using System.Collections.Generic;
using System.Linq;
using ELTENOR.Core;
using ELTENOR.Evaluation;
using ELTENOR.Model;

namespace ELTENOR.Client {
    // Per-athlete cache of the newest server TestsStored stamp this client has applied for each athlete's tests.
    // The value for an athlete is 0 until the athlete first syncs, meaning "send everything".
    internal class TestSyncTokenCache {
        public void Clear() {
            lock (_testSyncStamps) {
                _testSyncStamps.Clear();
            }
        }
        public bool ContainsAthlete(EntityId athleteId) {
            // Reads without the lock, unlike the other members, so it can race with a concurrent
            // update.
            return _testSyncStamps.ContainsKey(athleteId.Id);
        }
        // Get a sync token for the specified athletes.  If any athlete has not yet syncced, then returns a token of 0.
        public Token GetSyncToken(IEnumerable<EntityId> athleteIds) {
            // A null or empty list gives a null token rather than 0.
            if (athleteIds?.Any() != true) {
                return null;
            }
            // The lowest stamp among the athletes is used, so the server resends anything newer
            // than the oldest athlete's point; for stamps 40 and 25 the token is 25.
            var stampValue = UInt64.MaxValue;
            lock (_testSyncStamps) {
                foreach (var athleteId in athleteIds) {
                    if (!_testSyncStamps.TryGetValue(athleteId.Id, out var athleteStamp)) {
                        // One athlete with no stamp forces 0 for the whole group, so a full resend
                        // is requested.
                        return Token.FromULong("TestsStored", 0, true);
                    }
                    stampValue = Math.Min(stampValue, athleteStamp);
                }
            }
            return Token.FromULong("TestsStored", stampValue, true);
        }
        public Token GetSyncToken(EntityId athleteId) {
            return GetSyncToken(new EntityId[] { athleteId });
        }
        // Update the stashed sync token for athletes from the response tokens.
        // Ignores the call if either of the values are not valid.
        // Returns the number of athletes where at least one of their token values was updated.
        public int UpdateSyncTokens(IEnumerable<EntityId> athleteIds, TokenHolder tokenHolder) {
            if (athleteIds?.Any() != true) {
                return 0;
            }
            var stampValue = tokenHolder?.GetToken("TestsStored")?.ULongValue ?? 0;
            // A missing or zero TestsStored stamp never overwrites a stored value.
            if (stampValue == 0) {
                return 0;
            }
            lock (_testSyncStamps) {
                var updatedCount = 0;
                foreach (var athleteId in athleteIds) {
                    // Stamps only move forward; an older or equal stamp from the response leaves
                    // the athlete's value as it was.
                    if (!_testSyncStamps.TryGetValue(athleteId.Id, out var athleteStamp) || stampValue > athleteStamp) {
                        _testSyncStamps[athleteId.Id] = stampValue;
                        updatedCount++;
                    }
                }
                return updatedCount;
            }
        }
        // Update the stashed sync token for a single athletes from the response token.
        // Ignores the call if either of the values are not valid.
        public void UpdateSyncToken(EntityId athleteId, TokenHolder tokenHolder) {
            UpdateSyncTokens(new EntityId[] { athleteId }, tokenHolder);
        }
        private Dictionary<Guid, UInt64> _testSyncStamps = new Dictionary<Guid, UInt64>();
    }
}
