using System;
using System.Windows.Input;

namespace JumpDemoPlus.Service
{
	public interface ICommandService : IDisposable
	{
		/// <summary>
		/// Raised when CanExecute may have changed; call UpdateCommand to re-query the commands.
		/// </summary>
		event EventHandler UpdateCommandSuggested;

		void UpdateCommand();

		// can always go offline
		ICommand ActionOfflineCommand { get; }

		// online can only be when offline, but never by itself
		ICommand ActionOnlineCommand { get; }

		// cancel = close dialog, exit settings UIs etc.
		ICommand ActionCancelCommand { get; }

		// create athlete action
		ICommand ActionBeginCreateAthleteCommand { get; }

		#region Action commands

		ICommand ActionStartSelectAthleteCommand { get; }
		ICommand ActionStartSelectAthleteReadyCommand { get; }
		ICommand ActionReSelectAthleteCommand { get; } //change selected athlete 
		ICommand ActionAthleteSelectedCommand { get; }
		ICommand ActionAthleteDeselectCommand { get; }

		ICommand ActionStartBlankCommand { get; } //start without selecting athlete
		ICommand ActionStartBlankReadyCommand { get; } //start without selecting athlete when ready
		ICommand ActionStartConfirmCommand { get; }
		ICommand ActionStartWeighingCommand { get; }

		ICommand ActionStopCommand { get; }
		ICommand ActionPauseCommand { get; }
		ICommand ActionWeighCommand { get; }
		ICommand ActionScrollLastCommand { get; } //advance to last position when scrolling
		ICommand ActionIgnoreInactiveCommand { get; }
		ICommand ActionLoadCommand { get; }

		ICommand ActionBeginSaveCommand { get; }
		ICommand ActionSaveAllCommand { get; }
		ICommand ActionSaveContextCommand { get; }

		ICommand ActionStartExportCommand { get; }

		ICommand ActionSelectNextCommand { get; }

		ICommand ActionClearCommand { get; }
		ICommand ActionClearAllCommand { get; }
		ICommand ActionClearDataCommand { get; }

		// login commands
		ICommand ActionClientLoginCommand { get; } // Client (Server connection) Login
		ICommand ActionClientLoginNoLogoutCommand { get; } // Client (Server connection) Login
		ICommand ActionClientLogoutCommand { get; } // Client (Server connection) Logout
		ICommand ActionClientLogCommand { get; } // Client User/Login Log

		// configuration
		ICommand ActionConfigCommand { get; } // Config control

		ICommand ActionSingleContextCommand { get; }

		ICommand ActionSingleChartCommand { get; }

		ICommand ActionSelectTrialCommand { get; }
		ICommand ActionUpdateTrialCommand { get; }

		ICommand ActionCloseReadyCommand { get; }

		ICommand ActionSaveSupportCommand { get; }

		ICommand ActionOpenUrlCommand { get; }

		ICommand ActionSequenceManageCommand { get; }

		ICommand ActionRedetectAllCommand { get; }
		ICommand ActionRedetectContextCommand { get; }

		ICommand ActionLeaderboardCommand { get; }

		#endregion
	}
}
