using System;
using ELTENOR.Library;
using ELTENOR.Model;
using ELTENOR.ImportExport;

namespace ELTENOR.Data
{
	#region Event Handling

	/// <summary>
	/// Provides state arguments in database availability state updates.
	/// </summary>
	public class DatabaseAvailabilityStateEventArgs
	: EventArgs
	{
		/// <summary>
		/// Gets the new availability state.
		/// </summary>
		public DatabaseAvailabilityState NewState { get; }

		/// <summary>
		/// Gets the previous availability state.
		/// </summary>
		public DatabaseAvailabilityState OldState { get; }

		/// <summary>
		/// Create a database availability state update argument set.
		/// </summary>
		/// <param name="newState">The new state.</param>
		/// <param name="oldState">The previous state.</param>
		public DatabaseAvailabilityStateEventArgs(DatabaseAvailabilityState newState, DatabaseAvailabilityState oldState)
		{
			// Both states are stored as given, so handlers can compare the transition from the old
			// state to the new one.
			NewState = newState;
			OldState = oldState;
		}
	}

	/// <summary>
	/// Provides status argumnts in database status updates.
	/// </summary>
	public class DatabaseStatusEventArgs
	: EventArgs
	{
		/// <summary>
		/// Gets the status details of an updated or 'New' status.
		/// </summary>
		public DatabaseStatus NewStatus { get; }

		/// <summary>
		/// Gets the old status details where there was a change.
		/// </summary>
		public DatabaseStatus OldStatus { get; }

		/// <summary>
		/// If true then the last jump file has changed.
		/// </summary>
		public bool IsLastJumpIdChanged { get; }

		/// <summary>
		/// If true then the last jump athlete has changed.
		/// </summary>
		public bool IsLastJumpAthleteIdChanged { get; }

		/// <summary>
		/// If true then the last jump update has changed.
		/// </summary>
		public bool IsLastJumpUpdated { get; }

		/// <summary>
		/// If true then the last athlete update has changed.
		/// </summary>
		public bool IsAthleteUpdated { get; }

		/// <summary>
		/// If true then the last meta data update has changed.
		/// </summary>
		public bool IsAttributeUpdated { get; }

		/// <summary>
		/// Create a database status update argument set.
		/// </summary>
		/// <param name="newStatus">The new status.</param>
		/// <param name="oldStatus">The previous status.</param>
		public DatabaseStatusEventArgs(DatabaseStatus newStatus, DatabaseStatus oldStatus)
		{
			// Both statuses are copied, so the change flags and the stored details stay fixed even
			// if the caller later changes its status objects.
			NewStatus = new DatabaseStatus(newStatus);
			OldStatus = new DatabaseStatus(oldStatus);
			// Each flag compares the new value with the old one, so handlers can skip parts that
			// did not change; two identical statuses give all flags false.
			IsLastJumpIdChanged = NewStatus.LastJumpId != OldStatus.LastJumpId;
			IsLastJumpAthleteIdChanged = NewStatus.LastJumpAthleteId != OldStatus.LastJumpAthleteId;
			// Written as the negation of ==, so these use the == operator of their types.
			IsLastJumpUpdated = !(NewStatus.LastJumpUpdate == OldStatus.LastJumpUpdate);
			IsAthleteUpdated = !(NewStatus.AthleteUpdate == OldStatus.AthleteUpdate);
			IsAttributeUpdated = !(NewStatus.AttributeUpdate == OldStatus.AttributeUpdate);
		}
	}
	#endregion
}
