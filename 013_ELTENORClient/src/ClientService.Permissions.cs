using LorreTra.ClientModel;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.Sample;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ELTENOR.Client
{
	/// <summary>
	/// Class to handle client control, communication and management, including local cache and permissions
	/// </summary>
	/// <seealso cref="ELTENOR.Library.BaseService" />
	/// <seealso cref="ELTENOR.Client.IClientService" />
	public partial class ClientService : BaseService, IClientService
	{
		/// <summary>
		/// Refreshes the athlete media list on the dispatcher. A null target refreshes whatever
		/// collection is current. A non-null target only refreshes if it is still the current
		/// collection, so a stale collection passed by an old setter is ignored.
		/// </summary>
		private void _PromptAthleteMedia(ObservableCollectionEx<AthleteMedia> target, IEnumerable<EntityId> incremental, bool loaded = false)
		{
			// The ids are copied into a list before dispatch, so the caller's sequence is
			// enumerated once, on the calling thread. Later changes to it do not affect the queued
			// refresh.
			List<EntityId> ids = incremental?.ToList();
			DispatcherService.TestInvoke(() =>
			{
				ObservableCollectionEx<AthleteMedia> target2 = _ObservableAthleteMedia(false);
				if (target2 != null && (target == null || object.ReferenceEquals(target, target2)))
				{
					// Unlike the other lists, this passes a trailing true to _FillTarget. The
					// attribute lists pass false to the cache lookups, where recordings and tests
					// use the default.
					_FillTarget(target2, ids, EntityType.AthleteMedia, () => _cache?.GetVisibleAthleteMedia(), (id) => _cache?.GetVisibleRecord<AthleteMedia>(id), loaded, true);
				}
			}, "_PromptAthleteMedia");
		}

		private void _PromptAttributeTypes(ObservableCollectionEx<AttributeTypeExtra> target, IEnumerable<EntityId> incremental, bool loaded = false)
		{
			List<EntityId> ids = incremental?.ToList();
			DispatcherService.TestInvoke(() =>
			{
				// Compare references as _PromptAttributeTypes can be called by ObservableCollectionEx<AttributeTypeExtra> set
				ObservableCollectionEx<AttributeTypeExtra> target2 = _ObservableAttributeTypes(false);
				if (target2 != null && (target == null || object.ReferenceEquals(target, target2)))
				{
					_FillTarget(target2, ids, EntityType.AttributeType, () => _cache?.GetVisibleAttributeTypes().Select(a => AttributeTypeExtra.FromModel(this, a)), (id) => AttributeTypeExtra.FromModel(this, _cache?.GetVisibleRecord<AttributeType>(id)), loaded);
				}
			}, "_PromptAttributeTypes");
		}

		private void _PromptAttributeValues(ObservableCollectionEx<AttributeValueExtra> target, IEnumerable<EntityId> incremental, bool loaded = false)
		{
			List<EntityId> ids = incremental?.ToList();
			DispatcherService.TestInvoke(() =>
			{
				// Compare references as _PromptAttributeValues can be called by ObservableCollectionEx<AttributeValueExtra> set
				ObservableCollectionEx<AttributeValueExtra> target2 = _ObservableAttributeValues(false);
				if (target2 != null && (target == null || object.ReferenceEquals(target, target2)))
				{
					_FillTarget(target2, ids, EntityType.AttributeValue, () => _cache?.GetVisibleAttributeValues().Select(a => AttributeValueExtra.FromModel(this, a)), (id) => AttributeValueExtra.FromModel(this, _cache?.GetVisibleRecord<AttributeValue>(id)), loaded);
				}
			}, "_PromptAttributeValues");
		}

		private void _PromptRecordings(ObservableCollectionEx<Recording> target, IEnumerable<EntityId> incremental, bool loaded = false)
		{
			List<EntityId> ids = incremental?.ToList();
			DispatcherService.TestInvoke(() =>
			{
				// Compare references as _PromptRecordings can be called by ObservableCollectionEx<Recording> set
				ObservableCollectionEx<Recording> target2 = _ObservableRecordings(false);
				if (target2 != null && (target == null || object.ReferenceEquals(target, target2)))
				{
					_FillTarget(target2, ids, EntityType.Recording, () => _cache?.GetVisibleRecordings(), (id) => _cache?.GetVisibleRecord<Recording>(id), loaded);
				}
			}, "_PromptRecordings");
		}

		private void _PromptTests(ObservableCollectionEx<Jump> target, IEnumerable<EntityId> incremental, bool loaded = false)
		{
			List<EntityId> ids = incremental?.ToList();
			DispatcherService.TestInvoke(() =>
			{
				// Compare references as _PromptTests can be called by ObservableCollectionEx<Jump> set
				ObservableCollectionEx<Jump> target2 = _ObservableTests(false);
				if (target2 != null && (target == null || object.ReferenceEquals(target, target2)))
				{
					_FillTarget(target2, ids, EntityType.Test, () => _cache?.GetVisibleTests(), (id) => _cache?.GetVisibleRecord<Jump>(id), loaded);
				}
			}, "_PromptTests");
		}

		private void _PromptTestRecordings(ObservableCollectionEx<JumpRecording> target, IEnumerable<EntityId> incremental, bool loaded = false)
		{
			List<EntityId> ids = incremental?.ToList();
			DispatcherService.TestInvoke(() =>
			{
				// Compare references as _PromptTestRecordings can be called by ObservableCollectionEx<JumpRecording> set
				ObservableCollectionEx<JumpRecording> target2 = _ObservableTestRecordings(false);
				if (target2 != null && (target == null || object.ReferenceEquals(target, target2)))
				{
					// For jump recordings make sure we have recording information
					_FillTarget(target2, ids, EntityType.Test, () => _cache?.GetVisibleTestRecordingsByJumpIds(_cache.GetVisibleTests().Select(j => j.Id)), (id) => _cache?.GetVisibleRecord<JumpRecording>(id), loaded);
				}
			}, "_PromptTestRecordings");
		}

		private void _PromptHidden(ObservableCollectionEx<IEntity> target, IEnumerable<EntityId> incremental, bool loaded = false)
		{
			List<EntityId> ids = incremental?.ToList();
			DispatcherService.TestInvoke(() =>
			{
				// Compare references as _PromptHidden can be called by ObservableCollectionEx<IEntity> set
				ObservableCollectionEx<IEntity> target2 = _ObservableHiddenEntities(false);
				if (target2 != null && (target == null || object.ReferenceEquals(target, target2)))
				{
					// See if we have been got updates
					IEnumerable<IEntity> getEntities() => _cache?.FindHidden()?.Where(e => e != null);
					// With no ids, the whole hidden list is rebuilt from the cache and the
					// collection is replaced, the true argument asking for a full refresh. An
					// empty id list is treated the same as null.
					if (ids == null || ids.Count == 0)
					{
						// Full update
						target2.RefreshContents(UpdateEntities(getEntities(), target2), true);
					}
					else if (!loaded)
					{
						// Diffs only - leave data as it is
						// See if any updated called for
						IEnumerable<IEntity> list = getEntities()?.Where(e => ids.Contains(e.EntityId));
						if (list?.Any() == true)
						{
							target2.RefreshContents(UpdateEntities(list, target2), false);
						}
					}
					else
					{
						// Secondary or incremental load
						// See if any updated called for
						IEnumerable<IEntity> loadEntities(bool all)
						{
							// Each call re-queries the cache, so the two passes below see the
							// cache as it is at that moment, not a snapshot.
							IEnumerable<IEntity> entities = getEntities();
							// Initial load so pick all top level or specified entities
							return all ? entities?.Where(e => e.DataState == DataState.NotPresent) : entities?.Where(e => !target2.Contains(e) && ids.Contains(e.EntityId));
						}
						// This first looks for any entity still in the NotLoaded state. If one
						// exists, the full refresh below runs, so no unloaded entity stays
						// displayed with partial data.
						IEnumerable<IEntity> list = loadEntities(true);
						// Check if there are no entities that need have their data loaded
						if (list?.Any() != true)
						{
							// See if new ones appended; although this should not happen if UpdateTimerFlags is UpdateFull
							IEnumerable<IEntity> hidden = loadEntities(false);
							// Only new hidden entities that were named and are not already in the
							// collection are appended. The extra true argument to UpdateEntities
							// marks them ready for display before anything else runs.
							if (hidden?.Any() == true)
							{
								// Time is only formatted when update-timer tracing is on, which
								// keeps the common path free of string work.
								if (ClientTrace.IsTraceUpdateTimer)
								{
									DateTime now = DateTime.Now;
									string s_now = DateUtility.ToLogTimeString(now);
									Trace.TraceVerbose(string.Format("UpdateTimerFlags state PostScan detected additional entities at {0}", s_now));
								}
								// Before do anything else; indicate these items are can be displayed
								target2.RefreshContents(UpdateEntities(hidden, target2, true), false);
							}
						}
						else
						{
							// Switch to full update so we are sure to have no entities with data that needs loading
							target2.RefreshContents(UpdateEntities(list, target2), true);
						}
					}
				}
			}, "_PromptHidden");
		}
		#region IClientPermission
		/// <summary>
		/// Gets the effective permissions.
		/// </summary>
		/// <value>
		/// The effective permissions.
		/// </value>
		public EffectivePermissions EffectivePermissions
		{
			get
			{
				// Readers get a deep copy taken under the lock. Callers can keep or change the
				// result without holding the lock or touching the live permissions.
				using (_permissionsLocker.Lock())
				{
					return _effectivePermissions.DeepCopy();
				}
			}
		}

		/// <summary>
		/// Gets the master effective permissions.
		/// </summary>
		/// <value>
		/// The master effective permissions.
		/// </value>
		internal EffectivePermissions MasterPermissions
		{
			get
			{
				using (_permissionsLocker.Lock())
				{
					return _masterPermissions.DeepCopy();
				}
			}
		}

		/// <summary>
		/// Gets the user's read athlete permissions.
		/// </summary>
		public Permission ReadAthletePermission { get => _PermissionsHelper.ReadAthletePermission; set => _PermissionsHelper.ReadAthletePermission = value; }

		/// <summary>
		/// Gets the user's read teat result permissions.
		/// </summary>
		public Permission ReadTestPermission { get => _PermissionsHelper.ReadTestPermission; set => _PermissionsHelper.ReadTestPermission = value; }

		/// <summary>
		/// Occurs when permissions updated.
		/// </summary>
		public event EventHandler<EffectivePermissionsEventArgs> PermissionsUpdated;

		/// <summary>
		/// Gets a value indicating whether permissions are valid.
		/// </summary>
		public bool IsPermissionValid
		{
			get
			{
				using (_permissionsLocker.Lock())
				{
					return _effectivePermissions.IsValid;
				}
			}
		}

		/// <summary>
		/// Gets the permissioncount.
		/// </summary>
		public int PermissionCount
		{
			get
			{
				using (_permissionsLocker.Lock())
				{
					return _effectivePermissions.Permissions.Count;
				}
			}
		}

		/// <summary>
		/// Gets the permission information.
		/// </summary>
		public string PermissionInfo
		{
			get
			{
				// Goes through the EffectivePermissions copy, so the info string is built outside
				// the lock. Attribute value ids are shown by name using the cached name lookup.
				return EffectivePermissions.GetInfo(PermissionInfoFlag.Info, GetCachedAttributeValueName, " - ");
			}
		}

		/// <summary>
		/// Gets the master permission information.
		/// </summary>
		internal string MasterPermissionInfo
		{
			get
			{
				// No name lookup is passed for master permissions, since their ids belong to the
				// master system rather than this cache.
				return MasterPermissions.GetInfo(PermissionInfoFlag.Info, null, " - ");
			}
		}

		/// <summary>
		/// Checks the permission at a global level.
		/// </summary>
		/// <param name="permission">The permission.</param>
		/// <returns><c>true</c> if permission, <c>false</c> otherwise.</returns>
		public bool CheckGlobalPermission(Permission permission)
		{

			using (_permissionsLocker.Lock())
			{
				return _effectivePermissions.CheckGlobal(permission);
			}

		}

		/// <summary>
		/// Checks the permission if allowed in permission profile.
		/// </summary>
		/// <param name="permission">The permission.</param>
		/// <returns><c>true</c> if permission possible (in permission profile), <c>false</c> otherwise.</returns>
		public bool CheckPossiblePermission(Permission permission)
		{

			using (_permissionsLocker.Lock())
			{
				return _effectivePermissions.CheckPossible(permission);
			}
		}

		/// <summary>
		/// Check if attribute permission granted for one or more attributes (priority to those granted).
		/// </summary>
		/// <param name="attributeValueIds">The attribute value ids.</param>
		/// <param name="permission">The permission.</param>
		/// <returns><c>true</c> if permission, <c>false</c> otherwise.</returns>
		public bool CheckAttributesPermission(IEnumerable<Guid> attributeValueIds, Permission permission)
		{

			using (_permissionsLocker.Lock())
			{
				return _effectivePermissions.CheckAttributes(attributeValueIds, permission);
			}
		}

		/// <summary>
		/// Check if attribute permission granted for a single athlete (priority to those granted).
		/// </summary>
		/// <param name="athlete">The athlete.</param>
		/// <param name="permission">The permission.</param>
		/// <returns><c>true</c> if permission for athlete, <c>false</c> otherwise.</returns>
		public bool CheckAthletePermission(Athlete athlete, Permission permission)
		{

			// A null athlete has no permission. For a non-null athlete, a null Attributes
			// collection would throw here rather than return false.
			if (athlete == null)
			{
				return false;
			}
			return CheckAttributesPermission(athlete.Attributes.Select(a => a.ValueId), permission);
		}

		/// <summary>
		/// Checks entity permission for the specified entity and update method.
		/// </summary>
		/// <param name="entity">The entity.</param>
		/// <param name="update">The update type.</param>
		/// <returns><c>true</c> if permission, <c>false</c> otherwise.</returns>
		private bool _CheckEntityPermission(IEntity entity, UpdateType update)
		{
			// Any exception while building or checking the action counts as no permission, so a
			// read or change check can never throw to the caller.
			try
			{
				if (entity == null)
				{
					return false;
				}
				// The outer load count is cast to an EntityPart for the action. The permission
				// check below only looks at the update type, entity type and value.
				return _CheckActionPermission(new ClientActionInput(entity.EntityId, update, entity, null, (EntityPart)_LoadOuterCount, null, false));
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Is allowed import (based on global level)?
		/// </summary>
		public bool IsImportPermission => CheckGlobalPermission(Permissions.ImportGlobal);

		/// <summary>
		/// Is allowed to read user (based on global level)?
		/// </summary>
		public bool IsReadUserPermission => CheckGlobalPermission(Permission.ReadUser);

		/// <summary>
		/// Is allowed to manage user (based on global level)?
		/// </summary>
		public bool IsManageUserPermission => CheckGlobalPermission(Permission.ManageUser);

		/// <summary>
		/// Is allowed to create attribute (based on global level)?
		/// </summary>
		public bool IsCreateAttributePermission => CheckGlobalPermission(Permission.CreateAttribute);

		/// <summary>
		/// Is allowed to update attribute (based on global level)?
		/// </summary>
		public bool IsUpdateAttributePermission => CheckGlobalPermission(Permission.UpdateAttribute);

		/// <summary>
		/// Is allowed to delete attribute (based on global level)?
		/// </summary>
		public bool IsDeleteAttributePermission => CheckGlobalPermission(Permission.DeleteAttribute);

		/// <summary>
		/// Is allowed to read athlete (based on permission profile)?
		/// </summary>
		public bool IsReadAthletePossiblePermission => CheckPossiblePermission(ReadAthletePermission);

		/// <summary>
		/// Is allowed to create athlete (based on permission profile)?
		/// </summary>
		public bool IsCreateAthletePossiblePermission => CheckPossiblePermission(Permission.CreateAthlete | Permission.CreateAthlete);

		/// <summary>
		/// Is allowed to update athlete (based on permission profile)?
		/// </summary>
		public bool IsUpdateAthletePossiblePermission => CheckPossiblePermission(Permission.UpdateAthlete | Permission.UpdateAthlete);

		/// <summary>
		/// Is allowed to delete athlete (based on permission profile)?
		/// </summary>
		public bool IsDeleteAthletePossiblePermission => CheckPossiblePermission(Permission.DeleteAthlete | Permission.DeleteAthlete);

		/// <summary>
		/// Is allowed to import athlete (based on permission profile)?
		/// </summary>
		public bool IsImportAthletePossiblePermission => CheckPossiblePermission(Permission.UpdateAthlete | Permission.UpdateAthlete | Permission.CreateAthlete | Permission.CreateAthlete);

		/// <summary>
		/// Is allowed to read test (based on permission profile)?
		/// </summary>
		public bool IsReadTestPossiblePermission => CheckPossiblePermission(ReadTestPermission);

		/// <summary>
		/// Is allowed to create test (based on permission profile)?
		/// </summary>
		public bool IsCreateTestPossiblePermission => CheckPossiblePermission(Permission.CreateTest | Permission.CreateTest);

		/// <summary>
		/// Is allowed to update test (based on permission profile)?
		/// </summary>
		public bool IsUpdateTestPossiblePermission => CheckPossiblePermission(Permission.UpdateTest | Permission.UpdateTest);

		/// <summary>
		/// Is allowed to delete test (based on permission profile)?
		/// </summary>
		public bool IsDeleteTestPossiblePermission => CheckPossiblePermission(Permission.DeleteTest | Permission.DeleteTest);

		/// <summary>
		/// Is allowed to monitor system (based on global level)?
		/// </summary>
		public bool IsMonitorSystemPermission => CheckGlobalPermission(Permission.MonitorSystem);

		/// <summary>
		/// Checks the read entity permission for the specified entity.
		/// </summary>
		/// <param name="entity">The entity.</param>
		/// <returns><c>true</c> if read permission for entity, <c>false</c> otherwise.</returns>
		public bool CheckEntityReadPermission(IEntity entity)
		{
			return _CheckEntityPermission(entity, UpdateType.Queried);
		}

		/// <summary>
		/// Checks the create entity permission for the specified entity.
		/// </summary>
		/// <param name="entity">The entity.</param>
		/// <returns><c>true</c> if create permission for entity, <c>false</c> otherwise.</returns>
		public bool CheckEntityCreatePermission(IEntity entity)
		{
			return _CheckEntityPermission(entity, UpdateType.Created);
		}

		/// <summary>
		/// Checks the update entity permission for the specified entity.
		/// </summary>
		/// <param name="entity">The entity.</param>
		/// <returns><c>true</c> if update permission for entity, <c>false</c> otherwise.</returns>
		public bool CheckEntityUpdatePermission(IEntity entity)
		{
			return _CheckEntityPermission(entity, UpdateType.Modified);
		}

		/// <summary>
		/// Checks the delete entity permission for the specified entity.
		/// </summary>
		/// <param name="entity">The entity.</param>
		/// <returns><c>true</c> if delete permission for entity, <c>false</c> otherwise.</returns>
		public bool CheckEntityDeletePermission(IEntity entity)
		{
			return _CheckEntityPermission(entity, UpdateType.Removed);
		}

		/// <summary>
		/// Resets the permissions.
		/// </summary>
		private void _ResetPermissions()
		{
			// The info text is captured before the reset so the trace can show the before and
			// after state. It is read outside the lock because PermissionInfo takes the lock
			// itself.
			string graphic = PermissionInfo;
			using (_permissionsLocker.Lock())
			{
				_masterPermissions.ResetPermissions();
				_effectivePermissions.ResetPermissions();
			}
			if (ClientTrace.IsTracePermission)
			{
				Trace.TraceVerbose("Reset " + graphic + " to " + PermissionInfo);
			}
			// Listeners are notified outside the lock so their handlers can read permissions
			// without deadlocking.
			_NotifyPermissions();
		}

		/// <summary>
		/// Merge permission updates based on supplied effective permissions.
		/// </summary>
		/// <param name="isAbsolute">if set to <c>true</c> replace current permissions.</param>
		/// <param name="updates">The effective permissions.</param>
		/// <param name="isLoad">Is this load (for tracing)?.</param>
		/// <param name="translate">The translate for translation (required for master permissions).</param>
		/// <returns><c>true</c> if updated, <c>false</c> otherwise.</returns>
		private bool _MergePermissions(bool isAbsolute, ICollection<EffectivePermission> updates, bool isLoad, Func<EntityId, IClientTranslate, EntityId> translate = null)
		{

			// A merge with nothing to merge is a no-op and reports no change. An absolute update
			// with null or empty input still goes on and clears the permissions.
			if (!isAbsolute && (updates == null || updates.Count == 0))
			{
				if (isLoad && ClientTrace.IsTracePermission)
				{
					Trace.TraceVerbose("Permission updates not supplied");
				}
				return false;

			}
			if (updates == null)
			{
				updates = new List<EffectivePermission>();
			}
			int updateCount = updates.Count;
			bool changedMaster = false;
			// A translate function marks these as master permissions. They are stored as given in
			// the master set, then translated into local ids and merged into the effective set as
			// well.
			if (translate != null)
			{
				// These are master level permission translate to target system
				if (ClientTrace.IsTracePermission)
				{
					Trace.TraceVerbose(string.Format("{0} {1} master permission update{2}", isAbsolute ? "Using" : "Merging", updateCount, updateCount == 1 ? "" : "s"));
				}
				// The snapshot is taken before locking so the change can be detected by comparing
				// deep copies. The Equals compare depends on EffectivePermissions value equality.
				EffectivePermissions masterBefore = MasterPermissions;
				using (_permissionsLocker.Lock())
				{
					if (isAbsolute)
					{
						_masterPermissions.ResetPermissions();
					}
					// Merge master level permission information into effective permissions
					_masterPermissions.Update(updates);
				}
				changedMaster = !Equals(masterBefore, MasterPermissions);
				if (ClientTrace.IsTracePermission)
				{
					Trace.TraceVerbose(string.Format("{0} {1} master permission update{2}, resulting in {3}{4}", isAbsolute ? "Used" : "Merged", updateCount, updateCount == 1 ? "" : "s", MasterPermissionInfo, changedMaster ? "" : " - Unchanged"));
				}
				// After translation, the count may drop if some entries cannot be mapped to the
				// local system. That case is traced as "n of m" below.
				updates = updates.TranslatePermissions(translate);
			}
			else
			{
				updates = updates.Where(u => u != null).ToList();
			}
			// If translation or null removal left nothing, a merge stops here. It still reports a
			// master change so callers save the master set.
			if (!isAbsolute && updates.Count == 0)
			{
				if (ClientTrace.IsTracePermission)
				{
					Trace.TraceVerbose(string.Format("Not using {0} permission update{1}", updateCount, updateCount == 1 ? "" : "s"));
				}
				// This early return skips _NotifyPermissions, even when the master permissions
				// changed.
				return changedMaster;
			}
			if (updates.Count != updateCount)
			{
				if (ClientTrace.IsTracePermission)
				{
					Trace.TraceVerbose(string.Format("{0} {1} of {2} permission update{3}", isAbsolute ? "Using" : "Merging", updates.Count, updateCount, updateCount == 1 ? "" : "s"));
				}
				updateCount = updates.Count;
			}
			else if (ClientTrace.IsTracePermission)
			{
				Trace.TraceVerbose(string.Format("{0} {1} permission update{2}", isAbsolute ? "Using" : "Merging", updateCount, updateCount == 1 ? "" : "s"));
			}

			// Modify permissions
			EffectivePermissions before = EffectivePermissions;
			using (_permissionsLocker.Lock())
			{
				if (isAbsolute)
				{
					_effectivePermissions.ResetPermissions();
				}
				// Merge as local level permission information into effective permissions
				_effectivePermissions.Update(updates);
			}
			bool changed = !Equals(before, EffectivePermissions);
			if (ClientTrace.IsTracePermission)
			{
				Trace.TraceVerbose(string.Format("{0} {1} permission update{2}, resulting in {3}{4}", isAbsolute ? "Used" : "Merged", updateCount, updateCount == 1 ? "" : "s", PermissionInfo, changed ? "" : " - Unchanged"));
			}
			// Notification is raised even when nothing changed. The return value is what tells
			// callers whether a save is needed.
			_NotifyPermissions();
			return changed || changedMaster;
		}

		/// <summary>
		/// Notifies of permissions change.
		/// </summary>
		private void _NotifyPermissions()
		{

			// The event is raised on the calling thread with its own copy. Property-change
			// notification is marshalled to the dispatcher for bound UI. The property names are
			// one comma-separated string, so a renamed property must be updated here by hand.
			PermissionsUpdated?.Invoke(this, new EffectivePermissionsEventArgs(EffectivePermissions));
			DispatcherService.TestInvoke(() =>
			{
				OnPropertiesChanged("EffectivePermissions,IsPermissionValid,PermissionCount,PermissionInfo,MasterPermissions,MasterPermissionInfo,"
						+ "IsImportPermission,IsReadUserPermission,IsManageUserPermission,IsCreateAttributePermission,IsUpdateAttributePermission,IsDeleteAttributePermission,IsAttributeOverviewCheckable,"
						+ "IsReadAthletePossiblePermission,IsCreateAthletePossiblePermission,IsUpdateAthletePossiblePermission,IsDeleteAthletePossiblePermission,IsImportAthletePossiblePermission,"
						+ "IsReadTestPossiblePermission,IsCreateTestPossiblePermission,IsUpdateTestPossiblePermission,IsDeleteTestPossiblePermission,IsMonitorSystemPermission");
			}, "_NotifyPermissions");

		}

		/// <summary>
		/// Save user permissions in offline cache.
		/// </summary>
		/// <param name="context">The context used for save.</param>
		/// <param name="localProvider">The application data provider.</param>
		/// <param name="effectivePermissions">The effective permissions.</param>
		/// <param name="name">The permission name to use as token holder key name.</param>
		/// <returns>Client result of save.</returns>
		private async Task<ClientResult> _SavePermissions(LorreTra.ClientModel.Interfaces.IClientContext context, IClientProvider localProvider, EffectivePermissions effectivePermissions, string name)
		{
			// Permissions are stored by replacing the token holder of the named token set.
			// "MasterPermission" and "Permission" are kept apart under different names.
			using (CreateLauncher("_SavePermissions (" + name + ")"))
			{
				using (IProgressUpdater localUpdater = CreateLocalUpdater(0))
				{
					try
					{
						IReadOnlyList<EffectivePermission> permissions = effectivePermissions.Permissions;
						// A null list is rejected rather than saved as empty, so a bad permissions
						// object cannot wipe the stored copy.
						if (permissions == null)
						{
							throw new ClientException("Invalid permissions for " + name);
						}
						ClientCacheTokens cacheTokens = (await _ensureTokens(localProvider, localUpdater, name, false).ConfigureAwait(false)).Item1;
						Tokens tokens = cacheTokens?.Tokens;
						if (tokens == null)
						{
							throw new ClientException("Cannot find tokens for " + name);
						}
						// Replace all tokens
						tokens.Holder = permissions.ToTokenHolder() ?? new TokenHolder();
						// Save tokens
						await _saveTokens(localProvider, localUpdater, cacheTokens, name, false, false).ConfigureAwait(false);
						if (ClientTrace.IsTracePermission)
						{
							Trace.TraceVerbose(string.Format("Saved {0} - {1}", name, effectivePermissions));
						}
						// Failures are traced and returned as a result rather than thrown, so the
						// save-all path below carries on with the second set.
						return ClientResult.Ok;
					}
					catch (Exception ex)
					{
						if (ClientTrace.IsTracePermission)
						{
							Trace.TraceError("Failed to save " + name + " - " + ex.Message);
						}
						return new ClientResult(ex);
					}
				}
			}
		}

		/// <summary>
		/// Save main and user permissions in offline storage.
		/// </summary>
		/// <param name="context">The context to use for save.</param>
		/// <param name="localProvider">The application data provider.</param>
		/// <returns>Task.</returns>
		private async Task _SaveAllPermissions(LorreTra.ClientModel.Interfaces.IClientContext context, IClientProvider localProvider)
		{
			using (CreateLauncher("_SaveAllPermissions"))
			{
				if (ClientTrace.IsTracePermission)
				{
					Trace.TraceVerbose("Saving master and local permissions");
				}
				// The results of both saves are ignored, so a failed save is only visible in the
				// permission trace.
				await _SavePermissions(context, localProvider, MasterPermissions, "MasterPermission").ConfigureAwait(false);
				await _SavePermissions(context, localProvider, EffectivePermissions, "Permission").ConfigureAwait(false);
				if (ClientTrace.IsTracePermission)
				{
					Trace.TraceVerbose("Saved master and local permissions");
				}
			}
		}

		/// <summary>
		/// Loads the permissions from presistant offline storage.
		/// </summary>
		/// <param name="context">The context to use for loading.</param>
		/// <param name="localProvider">The application data provider.</param>
		/// <param name="name">The permission name to use as token holder key name.</param>
		/// <returns>Task returning the loaded effective permissions and/or client result of load.</returns>
		private async Task<ClientResult<EffectivePermissions>> _LoadPermissions(LorreTra.ClientModel.Interfaces.IClientContext context, IClientProvider localProvider, string name)
		{
			using (CreateLauncher("_LoadPermissions (" + name + ")"))
			{

				using (IProgressUpdater localUpdater = CreateLocalUpdater(0))
				{
					try
					{
						// If no token set exists, an empty but successful result is returned, so a
						// first run without saved data loads no permissions without error.
						List<EffectivePermission> updates = new List<EffectivePermission>();
						ClientCacheTokens cacheTokens = (await _ensureTokens(localProvider, localUpdater, name, false).ConfigureAwait(false)).Item1;
						Tokens tokens = cacheTokens?.Tokens;
						// Load tokens
						if (tokens != null)
						{
							updates.AddRange(tokens.Holder.ToPermissions());
							if (ClientTrace.IsTracePermission)
							{
								Trace.TraceVerbose(string.Format("Loaded {0} - {1}", name, EffectivePermissions.BuildPermissions(null, true, updates).GetInfo(PermissionInfoFlag.Info, GetCachedAttributeValueName, " - ")));
							}
						}
						else if (ClientTrace.IsTracePermission)
						{
							Trace.TraceVerbose("No saved tokens");
						}
						return new ClientResult<EffectivePermissions>(EffectivePermissions.BuildPermissions(null, true, updates), ClientResultType.Ok);
					}
					catch (Exception ex)
					{
						if (ClientTrace.IsTracePermission)
						{
							Trace.TraceError("Failed to load " + name + " - " + ex.Message);
						}
						// On error the value is null, and _LoadAllPermissions skips a null value
						// when merging.
						return new ClientResult<EffectivePermissions>(ex);
					}
				}
			}
		}

		/// <summary>
		/// Loads the all main and user permissions from offline storage.
		/// </summary>
		/// <param name="context">The context to use for load.</param>
		/// <param name="localProvider">The application data provider.</param>
		/// <returns>Task returning whether all valid.</returns>
		private async Task<bool> _LoadAllPermissions(LorreTra.ClientModel.Interfaces.IClientContext context, IClientProvider localProvider)
		{
			using (CreateLauncher("_LoadAllPermissions"))
			{
				if (ClientTrace.IsTracePermission)
				{
					Trace.TraceVerbose("Loading master and local permissions");
				}
				ClientResult<EffectivePermissions> master = await _LoadPermissions(context, localProvider, "MasterPermission").ConfigureAwait(false);
				ClientResult<EffectivePermissions> local = await _LoadPermissions(context, localProvider, "Permission").ConfigureAwait(false);
				using (_permissionsLocker.Lock())
				{
					// Stored permissions are merged into the current sets rather than replacing
					// them. Any permissions already held are kept.
					if (master.Value != null)
					{
						_masterPermissions.Update(master.Value.Permissions);
					}
					if (local.Value != null)
					{
						_effectivePermissions.Update(local.Value.Permissions);
					}
				}
				if (ClientTrace.IsTracePermission)
				{
					Trace.TraceVerbose("Loaded master and local permissions");
				}
				_NotifyPermissions();
				// This returns true if at least one of the two loads succeeded, not only when both
				// did.
				return !master.IsError || !local.IsError;
			}
		}

		/// <summary>
		/// Check permission for an action to be applied to server.
		/// </summary>
		/// <param name="action">The local client action.</param>
		/// <returns><c>true</c> if permission, <c>false</c> otherwise.</returns>
		/// <exception cref="ClientTraceException">Invalid action.</exception>
		private bool _CheckActionPermission(ClientActionBase action)
		{
			if (action == null)
			{
				throw new ClientTraceException("Invalid action");
			}
			// If masking or force masking then values are allowed (should only result in server updates, not local updates)
			bool create = false;
			bool update = false;
			bool delete = false;
			bool read = false;
			// Masked counts as an update and ForceMask as a delete. Any other update type is not
			// checked and is always allowed.
			switch (action.Update)
			{
				case UpdateType.Created:
					create = true;
					break;
				case UpdateType.Modified:
				case UpdateType.Hidden:
					update = true;
					break;
				case UpdateType.Removed:
				case UpdateType.None:
					delete = true;
					break;
				case UpdateType.Queried:
					read = true;
					break;
				default:
					return true;
			}
			IEnumerable<Guid> attributeValueIds = null;
			switch (action.Entity)
			{
				case EntityType.Test:
					// A jump is checked against its athlete's attributes. Without an athlete, the
					// recording's id is passed to the athlete attribute lookup instead.
					EntityId athleteId = (action.Value as Jump)?.Athlete?.EntityId;
					if (athleteId == null)
					{
						athleteId = (action.Value as Jump)?.Recording?.EntityId;
					}
					attributeValueIds = GetCachedAthleteAttributeValueIds(athleteId);
					// A null result from the cache lookup means the owning athlete is not cached,
					// so the action is denied rather than allowed.
					if (attributeValueIds == null)
					{
						return false;
					}
					// Own and other variants are combined with OR. CheckAttributes decides which
					// of them applies, giving priority to those granted.
					return CheckAttributesPermission(attributeValueIds, create ? Permission.CreateTest | Permission.CreateTest : update ? Permission.UpdateTest | Permission.UpdateTest : delete ? Permission.DeleteTest | Permission.DeleteTest : read ? ReadTestPermission : Permission.None);
				case EntityType.Recording:
					attributeValueIds = GetCachedAthleteAttributeValueIds((action.Value as Recording)?.Athlete?.EntityId);
					if (attributeValueIds == null)
					{
						return false;
					}
					return CheckAttributesPermission(attributeValueIds, create ? Permission.CreateTest | Permission.CreateTest : update ? Permission.UpdateTest | Permission.UpdateTest : delete ? Permission.DeleteTest | Permission.DeleteTest : read ? ReadTestPermission : Permission.None);
				case EntityType.Athlete:
					Athlete athlete = action.Value as Athlete;
					if (athlete == null)
					{
						return false;
					}
					// Athletes are checked with their own attribute values rather than a cache
					// lookup, so an athlete not yet cached, such as a new one, can still be
					// checked.
					attributeValueIds = athlete.GetAttributeValueIds();
					return CheckAttributesPermission(attributeValueIds, create ? Permission.CreateAthlete | Permission.CreateAthlete : update ? Permission.UpdateAthlete | Permission.UpdateAthlete : delete ? Permission.DeleteAthlete | Permission.DeleteAthlete : read ? ReadAthletePermission : Permission.None);
				case EntityType.AthleteMedia:
					// Media can only be added or removed. Any modify or mask action on it is
					// always refused.
					if (update)
					{
						return false;
					}
					attributeValueIds = GetCachedAthleteAttributeValueIds((action.Value as AthleteMedia)?.Athlete?.EntityId);
					if (attributeValueIds == null)
					{
						return false;
					}
					if (read)
					{
						return CheckAttributesPermission(attributeValueIds, ReadAthletePermission);
					}
					if (create)
					{
						// Adding media needs create or update permission on the athlete. Removing
						// it, below, needs delete or update permission, so an editor may manage
						// media without delete rights.
						return CheckAttributesPermission(attributeValueIds, Permission.CreateAthlete | Permission.CreateAthlete) ||
							CheckAttributesPermission(attributeValueIds, Permission.UpdateAthlete | Permission.UpdateAthlete);
					}
					return delete && (CheckAttributesPermission(attributeValueIds, Permission.DeleteAthlete | Permission.DeleteAthlete) ||
						CheckAttributesPermission(attributeValueIds, Permission.UpdateAthlete | Permission.UpdateAthlete));
				case EntityType.TestMedia:
					if (update)
					{
						return false;
					}
					// Test media is looked up by its test's id through the athlete attribute
					// lookup. The access rules mirror athlete media but use the test permissions.
					attributeValueIds = GetCachedAthleteAttributeValueIds((action.Value as TestMedia)?.Test?.EntityId);
					if (attributeValueIds == null)
					{
						return false;
					}
					if (read)
					{
						return CheckAttributesPermission(attributeValueIds, ReadTestPermission);
					}
					if (create)
					{
						return CheckAttributesPermission(attributeValueIds, Permission.CreateTest | Permission.CreateTest) ||
							CheckAttributesPermission(attributeValueIds, Permission.UpdateTest | Permission.UpdateTest);
					}
					return delete && (CheckAttributesPermission(attributeValueIds, Permission.DeleteTest | Permission.DeleteTest) ||
						CheckAttributesPermission(attributeValueIds, Permission.UpdateTest | Permission.UpdateTest));
				case EntityType.AttributeType:
				case EntityType.AttributeValue:
					// Attribute types and values can always be read. Changes need the matching
					// global attribute permission, not a per-athlete one.
					if (!read)
					{
						return CheckGlobalPermission(create ? Permission.CreateAttribute : update ? Permission.UpdateAttribute : delete ? Permission.DeleteAttribute : Permission.None);
					}
					return true;
			}
			// Entity types not listed here are allowed without a check.
			return true;
		}

		/// <summary>
		/// Filter transfer results based on user permissions.
		/// </summary>
		/// <param name="tx">The transfer results to filter.</param>
		/// <param name="effectivePermissions">The effective permissions (will get from server processor if not supplied)</param>
		/// <returns>Tuple with allowed and filtered transfer results.</returns>
		private Tuple<ClientTransferResult, ClientTransferResult> PermissionFilter(ClientTransferResult tx, EffectivePermissions effectivePermissions = null, EffectivePermissions translatedPermissions = null, Func<EntityId, IClientTranslate, EntityId> translate = null)
		{
			// A null input gives a pair of nulls. In a location whose type is not
			// permission-filtered, everything passes and nothing is reported as filtered.
			if (tx == null)
			{
				return Tuple.Create<ClientTransferResult, ClientTransferResult>(null, null);
			}
			ClientLocation location = Location;
			if (location != null && !location.Type.IsPermissionFiltered())
			{
				return Tuple.Create<ClientTransferResult, ClientTransferResult>(tx, null);
			}

			if (effectivePermissions == null)
			{
				effectivePermissions = EffectivePermissions;
			}

			// Clone tx transfer results for passed and filtered
			ClientTransferResult allowTx = new ClientTransferResult(tx.SourceType, tx) { Tokens = tx.Tokens, Result = tx.Result };
			allowTx.CopyFiltered(tx);
			ClientTransferResult filterTx = new ClientTransferResult(tx.SourceType, tx);

			// Translation is only used when both a translate function and translated permissions
			// are supplied. Otherwise checks use the local ids as they are.
			FindAthleteAttributeIdsTranslateContext translateContext = (translate == null || translatedPermissions == null) ? null : new FindAthleteAttributeIdsTranslateContext(translate);
			// Find referenced entities
			FindTransferEntity referencedEntities = new FindTransferEntity(tx, _cache, translateContext);
			// Find athlete attribute id source table;
			FindAthleteAttributeIds athleteAttributeIds = referencedEntities.IsEmpty ? null : new FindAthleteAttributeIds(_PermissionsHelper, referencedEntities, _cacheLocker);
			// Run through results for valid values
			foreach (ClientActionResult result in tx.Actions)
			{
				// Actions with no value, or with removals or hides, always pass, so deletions
				// reach the cache even for entities the user cannot read.
				if (!result.IsValue || result.IsRemovedOrHidden || _PermissionsHelper.CheckEntityReadPermission(effectivePermissions, result.Value, athleteAttributeIds, translateContext, translatedPermissions))
				{
					allowTx.Add(result);
				}
				else
				{
					// Failed permission so add to filtered
					allowTx.AddFiltered(result.Entity);
					filterTx.Add(result);
				}
			}
			if (filterTx.Count > 0)
			{
				if (ClientTrace.IsTracePermission)
				{
					if (allowTx.Count > 0)
					{
						Trace.TraceVerbose("Filtered " + filterTx.ResultInfo + " from " + tx.ResultInfo + ", leaving " + allowTx.ResultInfo);
					}
					else
					{
						Trace.TraceVerbose("Filtered " + filterTx.ResultInfo + ", leaving no actions");
					}
				}
				return Tuple.Create(allowTx, filterTx);
			}
			// A null second item means nothing was filtered. Callers test for null, not for an
			// empty result.
			return Tuple.Create<ClientTransferResult, ClientTransferResult>(allowTx, null);
		}
		#endregion
		#region IClientCache - Registrations

		/// <summary>
		/// Determines whether the flags indicate an update other than a data unload.
		/// </summary>
		/// <param name="flags">The cache entity update flags.</param>
		/// <returns><c>true</c> if updated, <c>false</c> otherwise.</returns>
		private static bool HasUpdateFlag(CacheEntityUpdateFlag flags)
		{
			// Only an update made of DataUnloaded alone, or no flags at all, counts as no update.
			// DataUnloaded together with any other flag still counts.
			return flags != CacheEntityUpdateFlag.None && flags != CacheEntityUpdateFlag.DataUnloaded;
		}

		/// <summary>
		/// Registers the entity with the cache.
		/// </summary>
		/// <param name="entity">The entity.</param>
		/// <param name="register">The register type.</param>
		/// <returns><c>true</c> if registered, <c>false</c> otherwise.</returns>
		public bool RegisterEntity(IEntity entity, RegisterType register)
		{
			using (_cacheLocker.Lock())
			{
				return _RegisterEntity(entity, register);
			}
		}

		/// <summary>
		/// Registers the entities with the cache.
		/// </summary>
		/// <param name="entities">The entities.</param>
		/// <param name="register">The register type.</param>
		public void RegisterEntities(IEnumerable<IEntity> entities, RegisterType register)
		{
			using (_cacheLocker.Lock())
			{
				_RegisterEntities(entities, register);
			}
		}

		private void _ClearRegisteredEntities()
		{
			List<RegisteredEntity> removeList;
			// Ensure none of the cache is locked while we manage registered entities
			using (_registerLocker.Lock())
			{
				// Only registrations whose weak reference is still alive are kept for
				// notification. Collected entities are dropped silently.
				removeList = _cacheRegisteredEntities.SelectMany(m => m.Value).Where(re => re != null && re.EntityRef.TryGetTarget(out IEntity entity) && (entity != null)).ToList();
				// Clear cache
				_cacheRegisteredEntities.Clear();
				// A new dictionary is created as well as clearing the old one, so anything still
				// holding the old instance sees it empty.
				_cacheRegisteredEntities = new Dictionary<EntityId, List<RegisteredEntity>>();
			}
			if (removeList.Count == 0)
			{
				return;
			}
			// Run this later as we don't need to hold up any responses
			DispatcherService.TestInvoke(() =>
			{
				// Force cleanup
				GC.Collect();
				foreach (RegisteredEntity re in removeList)
				{
					// The weak reference is checked again because the entity may have been
					// collected since the list was built.
					if (re.EntityRef.TryGetTarget(out IEntity entity) && (entity != null))
					{
						(entity as INotifyRemoved)?.NotifyRemoved();
					}
				}
			}
			, "_ClearRegisteredEntities");
		}
		#endregion
	}
}
