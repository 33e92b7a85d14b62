/*
 * Main control surface of the client. It covers changing location and online mode, disconnecting,
 * option switches and UI commands. It also carries asynchronous entity and bulk record operations,
 * most of which return ClientResult and accept optional progress and cancel objects.
 */
using LorreTra.ClientModel;
using ELTENOR.Library.Interfaces;
using ELTENOR.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ELTENOR.Client
{
    public interface IClientControl
    {
        /// <summary>
        /// Returns a nullable Boolean, as ChangeOnlineMode does, so callers must handle null as
        /// well as true and false.
        /// </summary>
        Task<Boolean?> ChangeLocation(ClientLocation location, Boolean wantOnline);

        Task<Boolean?> ChangeOnlineMode(Boolean wantOnline);

        Task<Boolean> Disconnect(Boolean logout);

        /// <summary>
        /// Settable, so the hook of type IClientCheckDisconnect can be swapped at run time.
        /// </summary>
        IClientCheckDisconnect CheckDisconnect { get; set; }

        event EventHandler<ClientDisconnectAcceptedEventArgs> DisconnectAccepted;

        event EventHandler<ClientUserLoginEventArgs> UserLogin;

        event EventHandler<ClientTeamUpdateEventArgs> TeamUpdate;

        Boolean IsAutoOffline { get; set; }

        /// <summary>
        /// Nullable, unlike the other option switches here.
        /// </summary>
        Boolean? IsLocalCopyNeeded { get; set; }

        Boolean IsForceLoadTests { get; set; }

        Boolean IsAthleteTestSyncEnabled { get; set; }

        Boolean IsRemoveRecordingData { get; set; }

        Boolean IsIgnoreDropped { get; set; }

        ICommand OnlineCommand { get; }

        ICommand OfflineCommand { get; }

        ICommand LogoutCommand { get; }

        void SetLastError(String message, Boolean appendActionLog);

        /// <summary>
        /// Returns an IDisposable, so a bulk operation is bounded by disposal, for example with a
        /// using block; updateAfter is given when the scope opens.
        /// </summary>
        IDisposable BulkOperation(Boolean updateAfter);

        /// <summary>
        /// Untyped counterparts of the IClientAccessEntity create, modify and delete members,
        /// working on IEntity.
        /// </summary>
        Task<ClientResult<IEntity>> CreateEntity(IEntity entity, EntityPart part = EntityParts.All, IProgressBarUpdate progress = null);

        Task<ClientResult<IEntity>> ModifyEntity(IEntity entity, EntityPart part = EntityParts.All, IProgressBarUpdate progress = null);

        Task<ClientResult<Tuple<EntityId, Boolean>>> DeleteEntity(IEntity entity, IProgressBarUpdate progress = null);

        Task<ClientResult> RunCommand(String cmd, IProgressBarUpdate progress = null);

        Task<ClientResult> LoadAthleteTests(IEnumerable<EntityId> athleteIds, TestSyncAthletesOption testSyncAthletesOption);

        void ClearTestSyncAthletes();

        Task<ClientResult> DownloadSaveData(IEnumerable<EntityId> ids, IProgressBarUpdate progress = null, ICancel cancel = null, Boolean isBackground = false);

        /// <summary>
        /// Only SaveJumps has dedicated input and result types, ClientSaveJumpInput and
        /// ClientSaveJumpResult.
        /// </summary>
        Task<ClientSaveJumpResult> SaveJumps(ClientSaveJumpInput input, IProgressBarUpdate progress = null);

        Task<ClientResult> ModifyAttributes(IEnumerable<EntityId> sourceIds, IEnumerable<EntityId> addValueIds, IEnumerable<EntityId> removeValueIds, IProgressBarUpdate progress = null, ICancel cancel = null);

        Task<ClientResult> MergeRecords(EntityId dest, IEnumerable<EntityId> sources, IProgressBarUpdate progress = null, ICancel cancel = null);

        /// <summary>
        /// Single-source overload of the MergeRecords above.
        /// </summary>
        Task<ClientResult> MergeRecords(EntityId dest, EntityId source, IProgressBarUpdate progress = null, ICancel cancel = null);

        /// <summary>
        /// Bulk record methods take optional progress and cancel objects, both null by default.
        /// </summary>
        Task<ClientResult> DeleteRecords(IEnumerable<EntityId> ids, IProgressBarUpdate progress = null, ICancel cancel = null);

        Task<ClientResult> UnhideRecords(IEnumerable<EntityId> ids, IProgressBarUpdate progress = null, ICancel cancel = null);
    }

}
