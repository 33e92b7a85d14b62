/*
 * Stores athlete photos and manages jump protocols in the database, and keeps an in-memory
 * protocol cache in step with it. A photo is not a row of its own: it is written into the
 * athlete's Image field, and each add, update or delete also records a sync update for the media
 * id. Protocol rows, with their ordered jumps and attribute links, are mapped to Model.Protocol
 * objects. A dictionary cache and an observable collection are refreshed only through callbacks
 * that run after SubmitChanges succeeds. Each public writer takes ProtectDB and then
 * ProtectTransaction, stages its entity changes, and submits them with entity flags. Deleting a
 * protocol or an athlete protocol detaches the recorded jumps instead of deleting them, and can
 * also mark them hidden.
 */
using ELTENOR.Data.Properties;
using ELTENOR.ImportExport;
using ELTENOR.Model;
using ELTENOR.Sample;
using System.Data;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using System.Data.Linq;
using System.Linq;

namespace ELTENOR.Data
{
    /// <summary>
    /// The database class.
    /// </summary>
    public partial class Database : IDisposable
    {
        #region Athletes General

        /// <summary>Handles a sync add photo media to the database.</summary>
        /// <param name="media">The new athlete media.</param>
        /// <param name="sync">The optional sync object.</param>
        /// <returns>Database id of the new media.</returns>
        private Guid _AddAthletePhotoMedia(Model.AthleteMedia media, ISync sync = null)
        {
            // Inputs are checked in a fixed order, and the null check comes first because the
            // later checks read media.IsPhoto and media.AthleteId. Every check runs before the
            // athlete is changed, so a rejected call leaves nothing staged.
            if (media == null)
            {
                throw new ArgumentNullException(nameof(media));
            }
            // Only photo media is accepted, because this path stores the content in the athlete's
            // single Image field, not in a separate media record.
            if (!media.IsPhoto)
            {
                throw new DatabaseException("Non-photo " + ModelResources.EntityType.AthleteMedia.Lower + " is unsupported");
            }
            Guid athleteId = media.AthleteId;
            if (athleteId == Guid.Empty)
            {
                throw new DatabaseException("Invalid " + ModelResources.EntityType.Athlete.Lower + " ID");
            }
            // For a sync call, ThrowOnDuplicateSync runs before the athlete is read or changed. A
            // repeated sync therefore fails without staging any change.
            if (sync != null)
            {
                ThrowOnDuplicateSync(sync);
            }
            // The athlete must already exist in the current data context. A missing athlete is an
            // error, and no athlete is created here.
            Athlete athlete = DB.Athletes.Where(a => a.Id == athleteId).FirstOrDefault();
            if (athlete == null)
            {
                throw new DatabaseException(ModelResources.EntityType.Athlete.Capital + " not found");
            }
            // Content counts as present only if it is non-null and non-empty, so a zero-length
            // array is treated the same as null.
            bool isMediaContent = media.Content != null && media.Content.Length != 0;
            // Outside sync-data mode, a photo without bytes is rejected. When IsSyncData is set,
            // empty content is allowed, and the assignment below then stores a null Image while
            // the media id is still recorded.
            if (!IsSyncData && !isMediaContent)
            {
                throw new DatabaseException("Invalid " + ModelResources.EntityType.AthleteMedia.Lower + " content");
            }
            // An athlete holds at most one photo, so adding while Image is already set fails. A
            // replacement must go through delete, or through UpdateAthletePhotoMedia, which works
            // only in sync-data mode.
            if (athlete.Image != null)
            {
                throw new DatabaseException(ModelResources.EntityType.AthleteMedia.Capital + " photo already exists");
            }
            athlete.Image = isMediaContent ? new Binary(media.Content) : null;
            // Any sync call, or a media object with an empty Id, gets a fresh Guid. Only a
            // non-sync call with a preset Id keeps it. For example, if sync is set and media.Id is
            // X, X is ignored and a new Guid is returned.
            var newAthleteMediaId = (sync != null || media.Id == Guid.Empty) ? Guid.NewGuid() : media.Id;
            // Records a Created update for the new id as an Embedded part, passing along whether
            // bytes were present. The returned id refers to this update entry, because no media
            // row exists.
            SetDataUpdateValue(
                newAthleteMediaId,
                media,
                UpdateType.Created,
                sync,
                EntityPart.Embedded,
                isMediaContent);
            return newAthleteMediaId;
        }

        /// <summary>Add a new athlete photo media.</summary>
        /// <param name="newAthleteMedia">The new athlete media.</param>
        /// <param name="sync">The optional sync object.</param>
        /// <returns>Database id of the new media.</returns>
        public Guid AddAthletePhotoMedia(Model.AthleteMedia newAthleteMedia, ISync sync = null)
        {
            // The private helper neither locks nor submits, so it must run inside this ProtectDB
            // and transaction pair. Nothing reaches the database until SubmitChanges is called.
            using (ProtectDB(false))
            using (var transaction = ProtectTransaction())
            {
                var id = _AddAthletePhotoMedia(newAthleteMedia, sync);

                SubmitChanges(EntityTypeFlag.AthleteMedia | EntityTypeFlag.SyncLog, transaction);
                return id;
            }
        }

        /// <summary>Add new athlete photo medias.</summary>
        /// <param name="newAthleteMedias">List of new athlete media with sync object (also new).</param>
        /// <returns>Database ids of the new media.</returns>
        public List<Guid> AddAthletePhotoMedias(List<Tuple<Model.AthleteMedia, ISync>> newAthleteMedias)
        {
            using (ProtectDB(false))
            using (var transaction = ProtectTransaction())
            {
                // ToList forces the lazy Select to run here, inside the lock and before
                // SubmitChanges. If any item throws, SubmitChanges is never reached and none of
                // the batch is submitted. A null list throws from Select.
                var ids = newAthleteMedias.Select(a => _AddAthletePhotoMedia(a.Item1, a.Item2)).ToList();

                SubmitChanges(EntityTypeFlag.AthleteMedia | EntityTypeFlag.SyncLog, transaction);
                return ids;
            }
        }

        /// <summary>Update athlete photo media.</summary>
        /// <param name="mediaId">The superseded media id.</param>
        /// <param name="media">The new athlete media to update with.</param>
        /// <param name="part">The part of entity to update with the nedia values..</param>
        /// <param name="sync">The optional sync object.</param>
        public void UpdateAthletePhotoMedia(Guid mediaId, Model.AthleteMedia media, EntityPart part, ISync sync = null)
        {
            // Updating is allowed only in sync-data mode and only with a sync object, and the mode
            // is checked first. A non-sync database therefore reports "unsupported" even when sync
            // is null.
            if (!IsSyncData)
            {
                throw new DatabaseException(ModelResources.EntityType.AthleteMedia.Capital + " updating is unsupported");
            }
            if (sync == null)
            {
                throw new DatabaseException(ModelResources.EntityType.AthleteMedia.Capital + " updating should not be used");
            }
            // An empty mediaId is ignored without error. The delete path throws in this case
            // instead.
            if (mediaId == Guid.Empty)
            {
                return;
            }
            if (media == null)
            {
                throw new ArgumentNullException(nameof(media));
            }
            if (!media.IsPhoto)
            {
                throw new DatabaseException("Non-photo " + ModelResources.EntityType.AthleteMedia.Lower + " is unsupported");
            }
            Guid athleteId = media.AthleteId;
            if (athleteId == Guid.Empty)
            {
                throw new DatabaseException("Invalid " + ModelResources.EntityType.Athlete.Lower + " ID");
            }
            // All argument checks run before the lock is taken, so invalid input never opens a
            // transaction.
            using (ProtectDB(false))
            using (var transaction = ProtectTransaction())
            {
                Athlete athlete = DB.Athletes.Where(a => a.Id == athleteId).FirstOrDefault();
                if (athlete == null)
                {
                    throw new DatabaseException(ModelResources.EntityType.Athlete.Capital + " not found");
                }
                bool isMediaContent = media.Content != null && media.Content.Length != 0;
                // Unlike the add path, an existing Image is overwritten with no duplicate-photo
                // check. Empty content clears the image.
                athlete.Image = isMediaContent ? new Binary(media.Content) : null;

                // The caller's mediaId is reused, not a new Guid, so the update refers to the same
                // media entry that was created earlier.
                SetDataUpdateValue(
                    mediaId,
                    media,
                    UpdateType.Updated,
                    sync,
                    EntityPart.Embedded,
                    isMediaContent);

                SubmitChanges(EntityTypeFlag.AthleteMedia | EntityTypeFlag.SyncLog, transaction);
            }
        }

        /// <summary>Delete athlete photo  media.</summary>
        /// <param name="mediaId">The media id.</param>
        /// <param name="media">The athlete media to identify the athlete. May be null.</param>
        /// <param name="sync">The optional sync object.</param>
        /// <param name="affected">The list to return affected deleted protocols. May be null.</param>
        public void DeleteAthletePhotoMedia(Guid mediaId, Model.AthleteMedia media, ISync sync = null, IList<DatabaseUpdate> affected = null)
        {
            using (ProtectDB(false))
            using (var transaction = ProtectTransaction())
            {
                // The helper returns the entity flags that changed, and those flags decide what
                // SubmitChanges reports.
                var changes = _DeleteAthletePhotoMedia(mediaId, media, sync, affected);
                SubmitChanges(changes, transaction);
            }
        }

        /// <summary>Delete athlete photo media.</summary>
        /// <param name="mediaId">The media id.</param>
        /// <param name="media">The athlete media to identify the athlete. May be null.</param>
        /// <param name="sync">The optional sync object.</param>
        /// <param name="affected">The list to return affected media. May be null.</param>
        /// <returns>Database change flags.</returns>
        private EntityTypeFlag _DeleteAthletePhotoMedia(Guid mediaId, Model.AthleteMedia media, ISync sync, IList<DatabaseUpdate> affected)
        {
            // An id is required, but media is optional, and its photo type is checked only when it
            // is given.
            if (mediaId == Guid.Empty)
            {
                throw new DatabaseException(ModelResources.EntityType.AthleteMedia.Capital + " ID not supplied");
            }
            if (media != null && !media.IsPhoto)
            {
                throw new DatabaseException("Non-photo " + ModelResources.EntityType.AthleteMedia.Lower + " is unsupported");
            }
            // The athlete is found from the media id through GetAthleteMediaAthleteId, not from
            // media.AthleteId, so a null media still works. Item1 is the athlete id, and
            // Guid.Empty means the media id is unknown.
            Guid athleteId = GetAthleteMediaAthleteId(mediaId).Item1;
            if (athleteId == Guid.Empty)
            {
                throw new DatabaseException(ModelResources.EntityType.AthleteMedia.Capital + " does not exist in the database");
            }
            Athlete athlete = DB.Athletes.Where(a => a.Id == athleteId).FirstOrDefault();
            if (athlete == null)
            {
                throw new DatabaseException(ModelResources.EntityType.Athlete.Capital + " does not exist in the database");
            }
            // Outside sync-data mode, deleting an already empty photo is an error. During sync a
            // missing image is accepted, so a repeated delete from another source succeeds.
            if (!IsSyncData && athlete.Image == null)
            {
                throw new DatabaseException(ModelResources.EntityType.AthleteMedia.Capital + " photo already deleted");
            }
            athlete.Image = null;

            // The removal is recorded first and then read back with GetDataUpdate, so the affected
            // list receives the recorded update entry for this media id.
            SetDataUpdateRemoved(EntityType.AthleteMedia, mediaId, sync, media);
            if (affected != null)
            {
                affected.Add(GetDataUpdate(EntityType.AthleteMedia, mediaId));
            }
            return EntityTypeFlag.AthleteMedia | EntityTypeFlag.SyncLog;
        }

        #endregion Athletes General

        #region Protocol

        /// <summary>
        /// Gets the protocol collection. May be empty.
        /// </summary>
        /// <value>
        /// The protocols collection.
        /// </value>
        public ReadOnlyObservableCollection<Model.Protocol> Protocols
        {
            get
            {
                // The cache is reloaded whenever it is empty. If the database holds no protocols,
                // each read of this property queries the database again.
                if (_protocolCache.Count == 0)
                {
                    _ReloadProtocolCache();
                }
                // The read-only wrapper is created once over the live collection, so later cache
                // adds and removes appear through the same instance.
                if (_protocolCollectionRO == null)
                {
                    _protocolCollectionRO = new ReadOnlyObservableCollection<Model.Protocol>(_protocolCollection);
                }
                return _protocolCollectionRO;
            }
        }

        /// <summary>
        /// Load the protocols from the database.
        /// </summary>
        private void _ReloadProtocolCache()
        {
            // The rebuild runs in four passes: protocols, protocol attributes, jumps, then jump
            // attributes. Each later pass looks up parents in dictionaries filled by an earlier
            // pass, so the order is required. A child row whose parent id was not loaded throws
            // KeyNotFoundException.
            using (ProtectDB(false))
            {
                // Both the dictionary and the observable collection are cleared together, so they
                // hold the same protocol instances after the reload.
                _protocolCache.Clear();
                _protocolCollection.Clear();

                List<Model.Protocol> protocolList = new List<Model.Protocol>();
                foreach (var dbProtocol in DB.Protocols)
                {
                    var newProtocol = new Model.Protocol(dbProtocol.Id)
                    {
                        Name = dbProtocol.Name,
                        Comments = dbProtocol.Comments,
                    };                    
                    _protocolCache[newProtocol.DatabaseId] = newProtocol;
                    protocolList.Add(newProtocol);
                    _protocolCollection.Add(newProtocol);
                }

                // Attribute rows point to a shared value by id. The value gives its type id, and
                // the type and value together form the model attribute.
                foreach (var dbAttr in DB.ProtocolAttributes)
                {
                    var protocol = _protocolCache[dbAttr.ProtocolId];
                    var attrValue = GetAttributeValue(dbAttr.AttributeValueId);
                    var attrType = GetAttributeType(attrValue.TypeId);
                    protocol.AddAttribute(new Model.Attribute(attrType, attrValue));
                }

                // This local map is keyed by protocol jump id and exists only so the last pass can
                // attach jump attributes.
                var jumps = new Dictionary<Guid, Model.ProtocolJump>();
                // Jumps are read in JumpOrder across all protocols, so AddProtocolJump receives
                // each protocol's jumps in ascending order.
                foreach (var dbJump in DB.ProtocolJumps.OrderBy(j => j.JumpOrder))
                {
                    var newJump = new Model.ProtocolJump(dbJump.Id, dbJump.JumpType)
                    {
                        Comments = dbJump.Comments,
                    };
                    jumps[dbJump.Id] = newJump;
                    _protocolCache[dbJump.ProtocolId].AddProtocolJump(newJump);
                }

                foreach (var dbaDesc in DB.ProtocolJumpAttributes)
                {
                    Model.ProtocolJump jump = jumps[dbaDesc.ProtocolJumpId];
                    Model.AttributeValue attrValue = GetAttributeValue(dbaDesc.AttributeValueId);
                    Model.AttributeType attrType = GetAttributeType(attrValue.TypeId);
                    Model.Attribute modelAttr = new Model.Attribute(attrType, attrValue);
                    jump.Attributes.Add(modelAttr);
                }
            }
        }

        /// <summary>
        /// Update an existing protocol cache. Will add the protocol if it is not yet in the cache.
        /// </summary>
        /// <param name="protocol"></param>
        private void _UpdateProtocolCache(Model.Protocol protocol)
        {
            // An existing cached instance is kept and overwritten through DeepCopyTo. Holders of
            // that instance, including the Protocols collection, therefore see the new values. It
            // is added back to the collection only if it had been missing.
            if (_protocolCache.TryGetValue(protocol.DatabaseId, out Model.Protocol cachedProtocol))
            {
                protocol.DeepCopyTo(cachedProtocol);
                if (_protocolCollection.IndexOf(cachedProtocol) < 0)
                {
                    _protocolCollection.Add(cachedProtocol);
                }
            }
            else
            {
                // For an id that is not cached, the given object itself becomes the cached
                // instance.
                _protocolCache[protocol.DatabaseId] = protocol;
                _protocolCollection.Add(protocol);
            }
        }

        /// <summary>
        /// Remove a protocol from the cache.
        /// </summary>
        /// <param name="protocolId"></param>
        private void _DeleteFromProtocolCache(Guid protocolId)
        {
            // The entry is removed from both the dictionary and the collection, and an unknown id
            // does nothing.
            if (_protocolCache.TryGetValue(protocolId, out Model.Protocol protocol))
            {
                _protocolCache.Remove(protocolId);
                _protocolCollection.Remove(protocol);
            }
        }

        /// <summary>
        /// Returns the protocol object with a given Id. May return cached copy.
        /// </summary>
        /// <param name="protocolId"></param>
        /// <returns></returns>
        public Model.Protocol GetProtocol(Guid protocolId, bool useCache = false)
        {
            using (ProtectDB(false))
            {
                Model.Protocol protocol = null;
                // see if cached copy
                if (useCache && _protocolCache.TryGetValue(protocolId, out protocol))
                    return protocol;

                var dbProtocol = DB.Protocols.Where(p => p.Id == protocolId).FirstOrDefault();
                if (dbProtocol != null)
                    return _FillProtocolDataInternal(dbProtocol, false);
                return null;
            }
        }

        /// <summary>
        /// Get the Protocol object with the given Id.
        /// Uses the Protocol object database copy if it exists
        /// otherwise does a lookup and creates a new Protocol object.
        /// </summary>
        /// <param name="protocolId"></param>
        /// <returns></returns>
        public ProtocolRW GetProtocolRW(Guid protocolId)
        {
            // GetProtocol is called with its default useCache of false, so the wrapper always gets
            // a fresh database copy and never the shared cached instance.
            Model.Protocol protocol = GetProtocol(protocolId);
            if (protocol == null)
                return null;
            return new ProtocolRW(protocol);
        }

        /// <summary>
        /// Add a new protocol to the database
        /// </summary>
        /// <param name="newProtocol"></param>
        public void AddProtocol(Model.Protocol newProtocol)
        {
            if (newProtocol == null)
                throw new ArgumentNullException(nameof(newProtocol));
            // The caller must supply the id, because the new row takes DatabaseId as its key.
            if (newProtocol.DatabaseId == Guid.Empty)
                throw new ArgumentException("Protocol DatabaseId must be set to a valid Id", "newProtocol");
            if (String.IsNullOrWhiteSpace(newProtocol.Name))
                throw new ArgumentException("Protocol Name must be set", "newProtocol");

            using (ProtectDB(false))
            using (var transaction = ProtectTransaction())
            {
                Protocol dbProtocol = new Protocol()
                {
                    Id = newProtocol.DatabaseId,
                    Name = newProtocol.Name,
                    Comments = newProtocol.Comments,
                };
                _UpdateProtocolAttributes(newProtocol, dbProtocol);

                // JumpOrder is taken from each jump's position in the model list, counting 0, 1, 2
                // and so on. The readers sort by this value to restore the order.
                int jumpOrder = 0;
                foreach (Model.ProtocolJump newJump in newProtocol.ProtocolJumps)
                {
                    ProtocolJump dbJump = new ProtocolJump()
                    {
                        Id = newJump.DatabaseId,
                        JumpOrder = jumpOrder++,
                        JumpType = newJump.JumpTypeId,
                        Comments = newJump.Comments,
                    };
                    _UpdateProtocolJumpAttributes(newJump, dbJump);
                    dbProtocol.ProtocolJumps.Add(dbJump);
                }
                // The jumps and attribute links are attached to dbProtocol, so inserting the
                // protocol stages the whole graph for one submit.
                DB.Protocols.InsertOnSubmit(dbProtocol);

                // The callback runs only after a successful submit. It clears IsNew and rebuilds a
                // new model from the stored rows into the cache, so the cached object is not the
                // caller's newProtocol.
                SubmitChanges(EntityType.Protocol, transaction,
                    new Action(() => // after submission
                    {
                        newProtocol.IsNew = false;
                        _FillProtocolDataInternal(dbProtocol, true);
                    }));
            }
        }

        /// <summary>
        /// Update a protocol in the database.
        /// </summary>
        /// <param name="protocol"></param>
        public void UpdateProtocol(Model.Protocol protocol)
        {
            // These are the same preconditions as AddProtocol: a non-null protocol, a non-empty id
            // and a non-blank name.
            if (protocol == null)
                throw new ArgumentNullException("newProtocol");
            if (protocol.DatabaseId == Guid.Empty)
                throw new ArgumentException("Protocol DatabaseId must be set to a valid Id", "newProtocol");
            if (String.IsNullOrWhiteSpace(protocol.Name))
                throw new ArgumentException("Protocol Name must be set", "newProtocol");

            using (ProtectDB(false))
            using (var transaction = ProtectTransaction())
            {
                Protocol dbProtocol = DB.Protocols.Where(p => p.Id == protocol.DatabaseId).FirstOrDefault();
                if (dbProtocol == null)
                    throw new ArgumentException("Protocol record does not exist");
                dbProtocol.Name = protocol.Name;
                dbProtocol.Comments = protocol.Comments;
                _UpdateProtocolAttributes(protocol, dbProtocol);

                // Existing jumps are mapped by id. A model jump with a matching DatabaseId updates
                // its row in place, an unmatched one creates a new row, and each matched or
                // created id is removed from the map. For example, if the database has A, B and C
                // and the model has C, A and D, then C gets order 0, A gets 1, D is inserted with
                // 2, and B remains in the map to be removed.
                Dictionary<Guid, ProtocolJump> dbJumpMap = new Dictionary<Guid, ProtocolJump>();
                foreach (ProtocolJump dbj in dbProtocol.ProtocolJumps)
                {
                    dbJumpMap.Add(dbj.Id, dbj);
                }
                int jumpOrder = 0;
                foreach (Model.ProtocolJump newJump in protocol.ProtocolJumps)
                {
                    ProtocolJump dbJump;
                    if (!dbJumpMap.TryGetValue(newJump.DatabaseId, out dbJump))
                    {
                        dbJump = new ProtocolJump()
                        {
                            Id = newJump.DatabaseId,
                        };
                        dbProtocol.ProtocolJumps.Add(dbJump);
                    }
                    dbJump.JumpOrder = jumpOrder++;
                    dbJump.JumpType = newJump.JumpTypeId;
                    dbJump.Comments = newJump.Comments;
                    _UpdateProtocolJumpAttributes(newJump, dbJump);
                    dbJumpMap.Remove(newJump.DatabaseId);
                }
                // remaining jump map entries were removed in this update, so remove them from protocol
                foreach (ProtocolJump dbJump in dbJumpMap.Values)
                {
                    // disassociate jumps from athleteprotocol/protocoljump
                    foreach (Jump jump in dbJump.Jumps)
                    {
                        jump.AthleteProtocolId = null;
                        jump.ProtocolJumpId = null;
                    }
                    dbProtocol.ProtocolJumps.Remove(dbJump);
                }
                SubmitChanges(EntityType.Protocol, transaction,
                    new Action(() => // post submission
                    {
                        _FillProtocolDataInternal(dbProtocol, true);
                    }));

                // Apply changes to athlete protocol
                if (_UpdateAthleteProtocolStatus(protocol))
                {
                    SubmitChanges(EntityType.AthleteProtocol, transaction);
                }
            }
        }

        /// <summary>
        /// Delete a protocol from the databse
        /// </summary>
        /// <param name="protocolId"></param>
        public void DeleteProtocol(Guid protocolId, bool keepJumps)
        {
            if (protocolId == Guid.Empty)
                throw new ArgumentException("Id of a protocol to delete must be specified", "protocolId");

            using (ProtectDB(false))
            using (var transaction = ProtectTransaction())
            {
                Protocol dbProtocol = DB.Protocols.Where(p => p.Id == protocolId).FirstOrDefault();
                if (dbProtocol == null)
                    throw new ArgumentException("Protocol record does not exist");

                // The Protocol and AthleteProtocol flags are always raised, and the Test flag is
                // added below even when no jump was linked.
                EntityTypeFlag changes = EntityTypeFlag.Protocol | EntityTypeFlag.AthleteProtocol;

                // This group join yields one group of linked jumps for each athlete protocol of
                // this protocol. An athlete protocol with no jumps gives an empty group.
                var athleteJumps = from aprot in DB.AthleteProtocols
                                   join jump in DB.Jumps on (Guid?)aprot.Id equals jump.AthleteProtocolId into j
                                   where aprot.ProtocolId == protocolId
                                   select j;
                foreach(var dbJumps in athleteJumps)
                {
                    foreach(var dbJump in dbJumps)
                    {
                        // When keepJumps is false, each jump gets a Hidden update of type Test
                        // with Sync.Keep. In either case both links are cleared, so the jumps
                        // remain after the protocol row is deleted.
                        if(!keepJumps)
                            SetDataUpdate(new DatabaseUpdate(0L, EntityType.Test, dbJump.Id, UpdateType.Hidden, DateTime.Now, DateTime.Now, null, Sync.Keep, null, null, null), EntityPart.None);
                        dbJump.AthleteProtocolId = null;
                        dbJump.ProtocolJumpId = null;
                    }
                }
                changes |= EntityTypeFlag.Test;

                DB.Protocols.DeleteOnSubmit(dbProtocol);
                SubmitChanges(changes, transaction,
                    new Action(() => // post submission
                    {
                        // The cache entry is dropped only after the submit succeeds, so a failed
                        // delete leaves the cache unchanged.
                        _DeleteFromProtocolCache(protocolId);
                    }));
            }
        }

        /// <summary>
        /// Get the protocols for the specified athletes
        /// </summary>
        /// <param name="athleteIds"></param>
        /// <returns>A list of athlete protocols. May be empty</returns>
        public List<Model.AthleteProtocol> GetAthleteProtocols(List<Guid> athleteIds)
        {
            using (ProtectDB(false))
            {
                var athleteProtocols = new List<Model.AthleteProtocol>();
                // Results for all the given athletes are merged and ordered by ProtocolDate
                // ascending. An empty id list gives an empty list.
                foreach (var dbAthleteProtocol in DB.AthleteProtocols.Where(ap => athleteIds.Contains(ap.AthleteId)).OrderBy(d => d.ProtocolDate))
                {
                    athleteProtocols.Add(_FillAthleteProtocolDataInternal(dbAthleteProtocol, false));
                }
                return athleteProtocols;
            }
        }

        /// <summary>
        /// Wraps the single id in a one-element list and uses the list overload, so the results
        /// follow the same ordering.
        /// </summary>
        public List<Model.AthleteProtocol> GetAthleteProtocols(Guid athleteId)
        {
            List<Guid> athletes = new List<Guid>();
            athletes.Add(athleteId);
            return GetAthleteProtocols(athletes);
        }

        /// <summary>
        /// Get a single athlete protcol for a given database Id
        /// </summary>
        /// <param name="databaseId"></param>
        /// <returns></returns>
        public Model.AthleteProtocol GetAthleteProtocol(Guid databaseId)
        {
            if (databaseId == Guid.Empty)
                throw new ArgumentException("Invalid database Id", "databaseId");

            using (ProtectDB(false))
            {
                // An unknown id returns null, and only an empty id throws.
                var dbAthleteProtocol = DB.AthleteProtocols.Where(ap => ap.Id == databaseId).FirstOrDefault();
                if (dbAthleteProtocol != null)
                {
                    return _FillAthleteProtocolDataInternal(dbAthleteProtocol, false);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Add a new athlete protocol to the database.
        /// </summary>
        /// <param name="athleteProtocol"></param>
        public void AddAthleteProtocol(Model.AthleteProtocol athleteProtocol)
        {
            if (athleteProtocol == null)
                throw new ArgumentNullException(nameof(athleteProtocol));
            if (athleteProtocol.DatabaseId == Guid.Empty)
                throw new ArgumentException("AthleteProtocol DatabaseId must be set to a valid Id", "athleteProtocol");
            if (athleteProtocol.Athlete == null)
                throw new ArgumentNullException("Athlete within AthleteProtocol must be set", "athleteProtocol");
            if (athleteProtocol.Protocol == null)
                throw new ArgumentNullException("Protocol within AthleteProtocol must be set", "athleteProtocol");
            // IsNew must be true. It is cleared after the submit, so adding the same model object
            // a second time throws.
            if (!athleteProtocol.IsNew)
                throw new InvalidOperationException("Cannot create a AthleteProtocol that is not new");

            using (ProtectDB(false))
            using (var transaction = ProtectTransaction())
            {
                AthleteProtocol dbProtocol = new AthleteProtocol()
                {
                    Id = athleteProtocol.DatabaseId,
                    AthleteId = athleteProtocol.Athlete.Id,
                    ProtocolId = athleteProtocol.Protocol.DatabaseId,
                    ProtocolDate = DateTime.Now,
                    Comments = athleteProtocol.Comments,
                };
                DB.AthleteProtocols.InsertOnSubmit(dbProtocol);

                SubmitChanges(EntityType.AthleteProtocol, transaction,
                    new Action(() => // after submission
                    {
                        athleteProtocol.IsNew = false;
                        athleteProtocol.ProtocolDate = dbProtocol.ProtocolDate;
                    }));
            }
        }

        /// <summary>
        /// Update an athlete protocol in the database
        /// </summary>
        /// <param name="athleteProtocol"></param>
        public void UpdateAthleteProtocol(Model.AthleteProtocol athleteProtocol)
        {
            if (athleteProtocol == null)
                throw new ArgumentNullException("newProtocol");
            if (athleteProtocol.Athlete == null)
                throw new ArgumentNullException("Athlete within AthleteProtocol must be set", "athleteProtocol");
            if (athleteProtocol.Protocol == null)
                throw new ArgumentNullException("Protocol within AthleteProtocol must be set", "athleteProtocol");
            if (athleteProtocol.IsNew)
                throw new InvalidOperationException("Cannot update a new unsaved AthleteProtocol");

            using (ProtectDB(false))
            using (var transaction = ProtectTransaction())
            {
                AthleteProtocol dbProtocol = DB.AthleteProtocols.Where(p => p.Id == athleteProtocol.DatabaseId).FirstOrDefault();
                if (dbProtocol == null)
                    throw new ArgumentException("AthleteProtocol record does not exist");
                // Only Comments is written here. Changes to the athlete, the protocol or the date
                // on the model are not stored.
                dbProtocol.Comments = athleteProtocol.Comments;
                SubmitChanges(EntityType.AthleteProtocol, transaction);
            }
        }

        /// <summary>
        /// Delete an athlete protocol from the database
        /// </summary>
        /// <param name="athleteProtocolId"></param>
        public void DeleteAthleteProtocol(Guid athleteProtocolId, bool keepJumps)
        {
            if (athleteProtocolId == Guid.Empty)
                throw new ArgumentException("Id of an AthleteProtocol to delete must be specified", "databaseId");

            using (ProtectDB(false))
            using (var transaction = ProtectTransaction())
            {
                AthleteProtocol dbProtocol = DB.AthleteProtocols.Where(p => p.Id == athleteProtocolId).FirstOrDefault();
                if (dbProtocol == null)
                    throw new ArgumentException("AthleteProtocol record does not exist");
                EntityTypeFlag changes = EntityTypeFlag.AthleteProtocol;
                // Jumps of this athlete protocol survive the delete with their protocol links
                // cleared. Unless keepJumps is set, they are also hidden.
                foreach (Jump jump in DB.Jumps.Where(j => j.AthleteProtocolId == athleteProtocolId))
                {
                    if (!keepJumps)
                        SetDataUpdate(new DatabaseUpdate(0L, EntityType.Test, jump.Id, UpdateType.Hidden, DateTime.Now, DateTime.Now, null, Sync.Keep, null, null, null), EntityPart.None);
                    jump.AthleteProtocolId = null;
                    jump.ProtocolJumpId = null;
                }
                // The Test flag is raised even when no jumps were linked to the athlete protocol.
                changes |= EntityTypeFlag.Test;
                DB.AthleteProtocols.DeleteOnSubmit(dbProtocol);
                SubmitChanges(changes, transaction);
            }
        }

        /// <summary>
        /// Get all the jump for an athlete protocol.
        /// </summary>
        /// <param name="athleteProtocol"></param>
        /// <returns>List of enties in the order of ProtocolJumps(). May have null pointer values</returns>
        public List<Model.Jump> GetAthleteProtocolJumps(Model.AthleteProtocol athleteProtocol)
        {
            using (ProtectDB(false))
            {
                // Jumps are keyed by ProtocolJumpId.Value. A linked jump with a null
                // ProtocolJumpId makes Value throw, and two jumps for the same protocol jump make
                // ToDictionary throw.
                Dictionary<Guid, Jump> jumps = DB.Jumps.Where(ap => ap.AthleteProtocolId == athleteProtocol.DatabaseId).ToDictionary(j => j.ProtocolJumpId.Value);

                List<Model.Jump> orderedJumps = new List<Model.Jump>();
                // return jumps in order of protocol specification
                foreach (var protJump in athleteProtocol.Protocol.ProtocolJumps)
                {
                    Jump jump;
                    if (jumps.TryGetValue(protJump.DatabaseId, out jump))
                    {
                        orderedJumps.Add(FillJumpInternal(jump, EntityLinkRequest.Direct));
                    }
                    else
                    {
                        // A null placeholder keeps each position aligned with the protocol's
                        // jumps. For a three-jump protocol where only the second jump was
                        // recorded, the result is [null, jump, null].
                        orderedJumps.Add(null);
                    }
                }
                return orderedJumps;
            }
        }

        /// <summary>
        /// Builds a new model protocol from the row, its attributes and its jumps in JumpOrder.
        /// With updateCache set, the result goes through _UpdateProtocolCache, which copies it into
        /// any existing cached instance, so the returned object may differ from the cached one.
        /// </summary>
        private Model.Protocol _FillProtocolDataInternal(Protocol dbProtocol, bool updateCache = false)
        {
            var returnProtocol = new Model.Protocol(dbProtocol.Id)
            {
                Name = dbProtocol.Name,
                Comments = dbProtocol.Comments,
            };
            _FillProtocolAttributes(dbProtocol, returnProtocol);

            foreach (ProtocolJump dbJump in dbProtocol.ProtocolJumps.OrderBy(pj => pj.JumpOrder))
            {
                var modelJump = new Model.ProtocolJump(dbJump.Id, dbJump.JumpType)
                {
                    Comments = dbJump.Comments,
                };
                _FillProtocolJumpAttributes(dbJump, modelJump);

                returnProtocol.AddProtocolJump(modelJump);
            }
            if (updateCache)
            {
                _UpdateProtocolCache(returnProtocol);
            }
            return returnProtocol;
        }

        /// <summary>
        /// Attributes are appended without clearing first, so this method relies on being given a
        /// freshly created protocol.
        /// </summary>
        private void _FillProtocolAttributes(Protocol dbProtocol, Model.Protocol modelProtocol)
        {
            foreach (ProtocolAttribute dbPAttr in dbProtocol.ProtocolAttributes)
            {
                var attrValue = GetAttributeValue(dbPAttr.AttributeValueId);
                var modelAttr = new Model.Attribute(GetAttributeType(attrValue.TypeId), attrValue);
                modelProtocol.AddAttribute(modelAttr);
            }
        }

        private void _FillProtocolJumpAttributes(ProtocolJump dbJump, Model.ProtocolJump modelJump)
        {
            // Existing attributes are cleared first, so the same model jump can be filled again
            // without duplicating them.
            modelJump.Attributes.Clear();
            foreach (ProtocolJumpAttribute dbJPAttr in dbJump.ProtocolJumpAttributes)
            {
                var attrValue = GetAttributeValue(dbJPAttr.AttributeValueId);
                var modelAttr = new Model.Attribute(GetAttributeType(attrValue.TypeId), attrValue);
                modelJump.Attributes.Add(modelAttr);
            }
        }

        private void _UpdateProtocolAttributes(Model.Protocol modelProtocol, Protocol dbProtocol)
        {
            // All attribute links are replaced: the existing rows are cleared and new rows with
            // fresh Guids are added. Attributes whose ValueId is empty are skipped and so are not
            // stored.
            dbProtocol.ProtocolAttributes.Clear();
            foreach (Model.Attribute newAttr in modelProtocol.Attributes)
            {
                if (newAttr.ValueId != Guid.Empty)
                {
                    ProtocolAttribute newDbAttrValue = new ProtocolAttribute
                    {
                        Id = Guid.NewGuid(),
                        AttributeValueId = newAttr.ValueId,
                    };
                    dbProtocol.ProtocolAttributes.Add(newDbAttrValue);
                }
            }
        }

        #endregion Protocol
    }

}
