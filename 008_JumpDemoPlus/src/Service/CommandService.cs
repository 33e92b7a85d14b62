using System;
using System.Windows.Input;
using ELTENOR.Library;

namespace JumpDemoPlus.Service
{
    /// <summary>
    /// Main Command Service
    /// </summary>
    public class CommandService : BaseService, ICommandService
    {
        /// <summary>
        /// Event raised when the command update should be invoked
        /// </summary>
        public event EventHandler UpdateCommandSuggested;

        /// <summary>
        /// Command to notify all views to update their commands
        /// </summary>
        public void UpdateCommand()
        {
            // Subscribers decide how to refresh; nothing is raised when no view has subscribed.
            UpdateCommandSuggested?.Invoke(this, EventArgs.Empty);
        }

        #region ActionService Commands

        /// <summary>
        /// Offline action command
        /// </summary>
        public ICommand ActionOfflineCommand { get; } = new ActionCommand(ActionTypeEnum.Offline);

        /// <summary>
        /// Online action command
        /// </summary>
        public ICommand ActionOnlineCommand { get; } = new ActionCommand(ActionTypeEnum.Online);

        /// <summary>
        /// Cancel action command
        /// </summary>
        public ICommand ActionCancelCommand { get; } = new ActionCommand(ActionTypeEnum.Cancel);

        /// <summary>
        /// Begin create athlete action command
        /// </summary>
        public ICommand ActionBeginCreateAthleteCommand { get; } = new ActionCommand(ActionTypeEnum.BeginCreateAthlete);
        #endregion

        #region ActionService Capture Commands

        /// <inheritdoc cref="IActionService.ActionStartBlankCommand" />
        public ICommand ActionStartBlankCommand { get; } = new ActionCommand(ActionTypeEnum.StartBlank);

        /// <inheritdoc cref="IActionService.ActionStartBlankReadyCommand" />
        public ICommand ActionStartBlankReadyCommand { get; } = new ActionCommand(ActionTypeEnum.StartBlankReady);

        /// <summary>
        /// Start confirm action command
        /// </summary>
        public ICommand ActionStartConfirmCommand { get; } = new ActionCommand(ActionTypeEnum.StartConfirm);

        /// <inheritdoc cref="IActionService.ActionStartSelectAthleteCommand" />
        public ICommand ActionStartSelectAthleteCommand { get; }

        /// <inheritdoc cref="IActionService.ActionStartSelectAthleteReadyCommand" />
        public ICommand ActionStartSelectAthleteReadyCommand { get; }

        /// <summary>
        /// Start weighing action command
        /// </summary>
        public ICommand ActionStartWeighingCommand { get; } = new ActionCommand(ActionTypeEnum.StartWeighing);

        /// <summary>
        /// Stop action command
        /// </summary>
        public ICommand ActionStopCommand { get; } = new ActionCommand(ActionTypeEnum.Stop);

        /// <summary>
        /// Pause action command
        /// </summary>
        public ICommand ActionPauseCommand { get; } = new ActionCommand(ActionTypeEnum.Pause);

        /// <summary>
        /// Weigh action command
        /// </summary>
        public ICommand ActionWeighCommand { get; } = new ActionCommand(ActionTypeEnum.Weigh);

        /// <summary>
        /// Scroll last action command
        /// </summary>
        public ICommand ActionScrollLastCommand { get; } = new ActionCommand(ActionTypeEnum.ScrollLast);

        /// <summary>
        /// Ignore inactive action command
        /// </summary>
        public ICommand ActionIgnoreInactiveCommand { get; } = new ActionCommand(ActionTypeEnum.IgnoreInactive);

        /// <inheritdoc cref="IActionService.ActionReSelectAthleteCommand" />
        public ICommand ActionReSelectAthleteCommand { get; }

        /// <inheritdoc cref="IActionService.ActionAthleteSelectedCommand" />
        public ICommand ActionAthleteSelectedCommand { get; }

        /// <inheritdoc cref="IActionService.ActionAthleteDeselectCommand" />
        public ICommand ActionAthleteDeselectCommand { get; }

        /// <summary>
        /// Load last action command
        /// </summary>
        public ICommand ActionLoadCommand { get; } = new ActionCommand(ActionTypeEnum.Load);

        /// <summary>
        /// Begin save action command
        /// </summary>
        public ICommand ActionBeginSaveCommand { get; } = new ActionCommand(ActionTypeEnum.BeginSave);

        /// <summary>
        /// Save all action command
        /// </summary>
        public ICommand ActionSaveAllCommand { get; } = new ActionCommand(ActionTypeEnum.SaveAll);

        /// <summary>
        /// Save context action command
        /// </summary>
        public ICommand ActionSaveContextCommand { get; } = new ActionCommand(ActionTypeEnum.SaveContext);

        /// <summary>
        /// Start export action command
        /// </summary>
        public ICommand ActionStartExportCommand { get; } = new ActionCommand(ActionTypeEnum.StartExport);

        /// <summary>
        /// Select next action command
        /// </summary>
        public ICommand ActionSelectNextCommand { get; } = new ActionCommand(ActionTypeEnum.SelectNext);

        /// <summary>
        /// Clear action command
        /// </summary>
        public ICommand ActionClearCommand { get; } = new ActionCommand(ActionTypeEnum.Clear);

        /// <summary>
        /// Clear all action command
        /// </summary>
        public ICommand ActionClearAllCommand { get; } = new ActionCommand(ActionTypeEnum.ClearAll);

        /// <summary>
        /// Clear data action command
        /// </summary>
        public ICommand ActionClearDataCommand { get; } = new ActionCommand(ActionTypeEnum.ClearData);

        #endregion

        #region ActionService Navigation Commands

        /// <summary>
        /// Client login action command
        /// </summary>
        public ICommand ActionClientLoginCommand { get; } = new ActionCommand(ActionTypeEnum.ClientLogin);

        /// <summary>
        /// Client login (no logout) action command
        /// </summary>
        public ICommand ActionClientLoginNoLogoutCommand { get; } = new ActionCommand(ActionTypeEnum.ClientLoginNoLogout);

        /// <summary>
        /// Client logout action command
        /// </summary>
        public ICommand ActionClientLogoutCommand { get; } = new ActionCommand(ActionTypeEnum.ClientLogout);

        /// <summary>
        /// Client log action command
        /// </summary>
        public ICommand ActionClientLogCommand { get; } = new ActionCommand(ActionTypeEnum.ClientLog);

        /// <summary>
        /// Configuration action command
        /// </summary>
        public ICommand ActionConfigCommand { get; } = new ActionCommand(ActionTypeEnum.Config);

        /// <summary>
        /// Single context view action command
        /// </summary>
        public ICommand ActionSingleContextCommand { get; } = new ActionCommand(ActionTypeEnum.SingleContext);

        /// <summary>
        /// Single chart view action command
        /// </summary>
        public ICommand ActionSingleChartCommand { get; } = new ActionCommand(ActionTypeEnum.SingleChart);

        #endregion

        #region ActionService Trial Commands

        /// <summary>
        /// Trial select action command
        /// </summary>
        /// <remarks>Used with <see cref="Model.SelectEntityKey"/></remarks>
        public ICommand ActionSelectTrialCommand { get; } = new ActionCommand(ActionTypeEnum.SelectTrial);

        /// <summary>
        /// Update trial action command
        /// </summary>
        public ICommand ActionUpdateTrialCommand { get; } = new ActionCommand(ActionTypeEnum.UpdateTrial);
        #endregion

        #region ActionService Message Commands

        /// <summary>
        /// Close last ready action command
        /// </summary>
        public ICommand ActionCloseReadyCommand { get; } = new ActionCommand(ActionTypeEnum.CloseReady);

        /// <summary>
        /// Save customer support information command
        /// </summary>
        public ICommand ActionSaveSupportCommand { get; } = new ActionCommand(ActionTypeEnum.SaveSupport);
		#endregion

        #region ActionService Configuration Command

        /// <summary>
        /// Open URL action command
        /// </summary>
        public ICommand ActionOpenUrlCommand { get; } = new ActionCommand(ActionTypeEnum.OpenUrl);
		#endregion

        #region ActionService Management Commands

        /// <summary>
        /// Sequence management action command
        /// </summary>
        public ICommand ActionSequenceManageCommand { get; } = new ActionCommand(ActionTypeEnum.SequenceManage);

        /// <summary>
        /// Redetect all action command
        /// </summary>
        public ICommand ActionRedetectAllCommand { get; } = new ActionCommand(ActionTypeEnum.RedetectAll);

        /// <summary>
        /// Redetect context action command
        /// </summary>
        public ICommand ActionRedetectContextCommand { get; } = new ActionCommand(ActionTypeEnum.RedetectContext);

        /// <summary>
        /// Leaderboard action command
        /// </summary>
        public ICommand ActionLeaderboardCommand { get; } = new ActionCommand(ActionTypeEnum.Leaderboard);
        #endregion

        #region Initialization

        /// <summary>
        /// Initialisation constructor
        /// </summary>
        public CommandService(IActionService actionService)
        {
            // Only the first service built becomes Instance. Later instances never replace it
            // while it is set, so code reading Instance sees that one until it unlinks.
            ActionService = actionService;

            // keep first service instance
            if (Instance == null)
                Instance = this;
        }

        /// <inheritdoc />
        protected override void Unlink()
        {
            // Instance is only cleared by the service that holds it, so unlinking a later instance
            // leaves the active one in place. Once cleared, Instance stays null until another
            // CommandService is constructed.
            ActionService = null;

            // clear if its the active service
            if (this == Instance)
                Instance = null;
        }

        /// <summary>
        /// The action service
        /// </summary>
        public IActionService ActionService { get; private set; }

        /// <summary>
        /// The active command service
        /// </summary>
        public static CommandService Instance { get; private set; }
        #endregion
    }
}
