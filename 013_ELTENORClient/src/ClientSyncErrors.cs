/*
 * Tracks failed sync actions per entity so that later syncs can postpone or drop them, and keeps
 * an overall error and notification state. A failure is held in one Item, which is stored under
 * its local id, its master id, or both, so it can still be found after one of the keys changes.
 * SetResult and SetAction raise IsError. GetNotify reports that state once, and ClearError resets
 * it only after that report and once no items are left. FilterTransferResult uses CheckAttempt to
 * keep only actions whose retry time has come, whose attempt limit is not reached and whose owner
 * is not still failing. Every access to the shared state goes through _locker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorreTra.ClientModel;
using ELTENOR.Library;
using ELTENOR.Model;

namespace ELTENOR.Client
{
    // minimal sync error-tracking with retry delays and retry limits

    internal class ClientSyncErrors
    {
        /// <summary>
        /// Retry tuning: failures are retried up to the attempt limit, with the wait growing
        /// threefold each time, plus an extra wait that grows with each timeout.
        /// </summary>
        public readonly static int MaxAttempts = 5;
        public readonly static int FirstRetrySeconds = 20;
        public readonly static double AttemptMultiplier = 3;
        public readonly static int DelaySeconds = 60;

        // state

        public bool IsError { get; private set; }

        /// <summary>
        /// Set by GetNotify and reset together with IsError in ClearError, so each error cycle is
        /// reported once.
        /// </summary>
        public bool IsNotified { get; private set; }

        /// <summary>
        /// Returns true at most once per error cycle. Passing false only checks whether a report is
        /// due and leaves IsNotified unchanged, so a later call still returns true.
        /// </summary>
        public bool GetNotify(bool setNotified = true)
        {
            using (_locker.Lock())
            {
                if (!IsError)
                    return false;

                if (IsNotified)
                    return false;

                if (setNotified)
                    IsNotified = true;

                return true;
            }
        }

        /// <summary>
        /// Can only set IsError, never clear it. A result that has no error flag and an ErrorCount
        /// of zero leaves the state as it is.
        /// </summary>
        public void SetResult(ClientTransferResult tx)
        {
            if (tx == null)
                return;

            using (_locker.Lock())
            {
                if (!tx.Result.IsError && tx.ErrorCount == 0)
                    return;

                IsError = true;
            }
        }

        /// <summary>
        /// Succeeds only when no error exists, or when the error has already been reported and both
        /// key maps are empty. Any tracked item keeps the error state in place.
        /// </summary>
        public bool ClearError()
        {
            using (_locker.Lock())
            {
                if (!IsError)
                    return true; // success

                if (!IsNotified)
                    return false; // not yet run a normal sync to display errors

                if (_LocalItems.Count > 0 || _MasterItems.Count > 0)
                    return false; // regular sync errors 

                IsError = false;
                IsNotified = false;

                return true; // success
            }
        }

        // Errors acc. to keys

        private readonly Locker _locker = new Locker("ClientSyncErrors");
        /// <summary>
        /// Both maps can point to the same Item, so an update that arrives with only one of the two
        /// keys still finds the existing failure record.
        /// </summary>
        private readonly Dictionary<EntityId, Item> _LocalItems = new Dictionary<EntityId, Item>();
        private readonly Dictionary<EntityId, Item> _MasterItems = new Dictionary<EntityId, Item>();

        private class Item
        {
            public EntityId LocalId { get; set; }
            public EntityId MasterId { get; set; }

            public int Attempt { get; private set; }
            public int Retry { get; private set; }
            public DateTime Next { get; private set; }
            public int Delay { get; private set; }

            public List<Item> Owners { get; private set; }
            public bool IsRemoved { get; set; }
            /// <summary>
            /// True while any linked owner item has not been marked removed, that is, while the
            /// owner is still failing. With no owners this is false.
            /// </summary>
            public bool IsOwnerError => Owners?.Any((owner) => !owner.IsRemoved ) == true;

            /// <summary>
            /// First failure: attempt 1, next try 20 seconds from now.
            /// </summary>
            public Item()
            {
                // first attempt

                Attempt = 1;
                Retry = FirstRetrySeconds;
                Next = DateTime.UtcNow.AddSeconds(FirstRetrySeconds);
            }

            public void Inc()
            {
                // next attempts

                Attempt++;
                // Next is moved on from the previous Next, not from the current time, so waits add
                // up. Attempt 2 gives Retry 60 and Next = start + 80s; attempt 3 gives 180 and
                // start + 260s; attempt 4 gives 540 and start + 800s. At attempt 5, CheckAttempt
                // blocks the item for good.
                Retry = (int)(Retry * AttemptMultiplier);
                Next = Next.AddSeconds(Retry);
            }

            public void Timeout()
            {
                // sync back-off delay
 
                Delay++;
                // The extra wait grows with each timeout: the first adds 60s, the second another
                // 120s, and so on, on top of the retry schedule.
                var increment = Delay * DelaySeconds; 
                Next = Next.AddSeconds(increment);
            }

            public void Link(Item owner)
            {
                if (owner == null)
                    return;

                if (Owners == null)
                    Owners = new List<Item>();

                Owners.AddDistinct(owner);
            }
        }

        /// <summary>
        /// When both keys are given, the local map is searched first and the master map only if the
        /// local lookup finds nothing.
        /// </summary>
        private Item FindItem(EntityId localId, EntityId masterId)
        {
            // cross-reference both local and master keys in order to capture updates 

            if (localId == null)
            {
                if (masterId == null)
                    return null;

                return _MasterItems.FindValue(masterId);
            }
            else
            {
                if (masterId == null)
                    return _LocalItems.FindValue(localId);

                return _LocalItems.FindValue(localId) ?? _MasterItems.FindValue(masterId);
            }
        }

        /// <summary>
        /// A null or failed result records a failure, an Existed update drops only the master key,
        /// and any other success removes the item completely.
        /// </summary>
        public void SetAction(EntityId localId, EntityId masterId, ClientActionResult dest)
        {
            if (localId == null && masterId == null)
                return;

            using (_locker.Lock())
            {
                if (dest == null || dest.IsError)
                {
                    // association of local/master keys

                    var local = localId == null ? null : _LocalItems.FindValue(localId);
                    var master = masterId == null ? null : _MasterItems.FindValue(masterId);
                    // When each key points to a different item, the local one is used and the
                    // master item is left as it is.
                    var item = local ?? master;

                    // new item by accondance with key - appears first time

                    if (item == null)
                    {
                        // A key pair seen for the first time starts at attempt 1 and is stored
                        // under every key that is not null.
                        item = new Item();

                        if (localId != null)
                            _LocalItems[localId] = item;

                        if (masterId != null)
                            _MasterItems[masterId] = item;
                    }
                    else
                    {
                        // existng item 

                        item.Inc();

                        // add non-existng key from the other one

                        if (local == null && localId != null)
                            _LocalItems[localId] = item;

                        // An item found by only one key is now also stored under the other key, so
                        // later lookups by either id reach it.
                        if (master == null && masterId != null)
                            _MasterItems[masterId] = item;
                    }

                    // additional attributes

                    if (item.LocalId == null && localId != null)
                        item.LocalId = localId;

                    if (item.MasterId == null && masterId != null)
                        item.MasterId = masterId;

                    // Only a timeout result adds the extra back-off delay. Other failures follow
                    // only the attempt schedule.
                    if (dest?.Result?.IsTimeout == true)
                        item.Timeout();

                    // postpone failure - linkage to owner

                    var ownerId = dest?.Result?.Exception?.FindDependsOwnerId();

                    // The owner id is looked up as both a local and a master key. If nothing is
                    // found, Link receives null and adds no owner.
                    if (ownerId != null)
                        item.Link(FindItem(ownerId, ownerId));

                    // A fresh failure marks the item as not removed, so items linked to it as
                    // their owner stay blocked.
                    item.IsRemoved = false;
                    IsError = true;
                }
                else
                {
                    // For Existed, only the master mapping is dropped and MasterId is cleared. The
                    // local mapping, the attempt count and IsRemoved stay, so the item is still
                    // tracked by its local id.
                    if(dest.Update == UpdateType.Existed)
                    {
                        // remove associated record
                        // any - either local, or master, or both

                        var item = FindItem(localId, masterId);

                        if (item == null)
                            return;

                        if (masterId != null)
                            _MasterItems.Remove(masterId);

                        if (item.MasterId != null && item.MasterId != masterId)
                            _MasterItems.Remove(item.MasterId);

                        item.MasterId = null;
                    }
                    else
                    {
                        // remove associated record
                        // any - either local, or master, or both

                        var item = FindItem(localId, masterId);

                        if (item == null)
                            return;

                        // Every key held by the item is removed, including keys that differ from
                        // the ones passed in. IsRemoved then lets items that list this one as
                        // owner pass CheckAttempt again.
                        if (localId != null)
                            _LocalItems.Remove(localId);

                        if (item.LocalId != null && item.LocalId != localId)
                            _LocalItems.Remove(item.LocalId);

                        if (masterId != null)
                            _MasterItems.Remove(masterId);

                        if (item.MasterId != null && item.MasterId != masterId)
                            _MasterItems.Remove(item.MasterId);

                        item.IsRemoved = true;
                    }
                }
            }
        }

        // overall Sync flow

        public int GetAttemptCount(EntityId localId, EntityId masterId)
        {
            // Returns 0 for an entity that is not tracked, and also when both ids are null.
            if (localId == null && masterId == null)
                return 0;

            using (_locker.Lock())
            {
                var item = FindItem(localId, masterId);

                return item?.Attempt ?? 0;
            }
        }

        /// <summary>
        /// Returns true when the action may run now. A null id or an entity that is not tracked
        /// always passes.
        /// </summary>
        private bool CheckAttempt(EntityId entityId, DateTime now, bool isMasterIds)
        {
            if (entityId == null)
                return true;

            using (_locker.Lock())
            {
                // Only one map is searched, chosen by isMasterIds, because each action carries a
                // single id.
                var item = isMasterIds ? FindItem(null, entityId) : FindItem(entityId, null);

                if (item == null)
                    return true;

                if (item.Attempt >= MaxAttempts)
                    return false;

                if (item.IsOwnerError)
                    return false;

                if (item.Next > now)
                    return false;

                return true;
            }
        }

        public ClientTransferResult FilterTransferResult(ClientTransferResult tx, bool isMasterIds)
        {
            // Returns the same instance unchanged when there is no error state or no actions, so
            // no copy is made.
            if (tx == null || !IsError)
                return tx;

            if (tx.Count == 0)
                return tx;

            // Taken once, so every action in this result is judged against the same moment.
            var now = DateTime.UtcNow;

            // Actions that are held back are not dropped. Their entities are added to the filtered
            // list of the new result.
            var filtered = new ClientTransferResult(tx.SourceType, tx) { Tokens = tx.Tokens, Result = tx.Result };

            filtered.CopyFiltered(tx);

            foreach (var action in tx.Actions)
            {
                if (CheckAttempt(action.EntityId, now, isMasterIds))
                {
                    filtered.Add(action);
                }
                else
                {
                    filtered.AddFiltered(action.Entity);
                }
            }

            return filtered;
        }
    }
}
