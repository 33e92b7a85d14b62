using System;
using System.Threading;
using System.Threading.Tasks;

namespace ELTENOR.Library
{
	/// <summary>Provides repeating background tasks.</summary>
	public static class TaskRepeater
	{
		/// <summary>Starts a thread interval task.</summary>
		/// <param name="pollInterval">the interval frequency.</param>
		/// <param name="action">the action to call on interval.</param>
		/// <param name="abortToken">the cancellation token used to abort.</param>
		/// <param name="runOnStart">if true then the action is called on task start.</param>
		public static Task Interval(TimeSpan pollInterval, Action action, CancellationToken abortToken, bool runOnStart = false)
		{
			return Task.Factory.StartNew(() =>
			{
				if (runOnStart)
					action();

				while (!abortToken.IsCancellationRequested)
				{
					// Waits on the token's handle rather than sleeping so cancellation ends the
					// wait at once instead of after a full interval.
					if (WaitHandle.WaitAny(new[] { abortToken.WaitHandle }, pollInterval) == 0)
						break;

					// The action runs on this single long-running thread, so a slow action delays
					// the next tick rather than overlapping it.
					action();
				}
			}, abortToken, TaskCreationOptions.LongRunning, TaskScheduler.Default);
		}

		/// <summary>Starts a task that periodically calls an action.</summary>
		/// <param name="pollInterval">the interval frequency to call the action.</param>
		/// <param name="action">the action being invoked each interval supplied with a bool indicating an explicit action request was received.</param>
		/// <param name="abortToken">the cancellation token used to abort.</param>
		/// <param name="immediateActionEvent">supplies the event when signalled will run the action immediately.</param>
		/// <param name="runOnStart">if true the action will be invoked once inside the returned task.</param>
		public static Task Interval(TimeSpan pollInterval, Action<bool> action, CancellationToken abortToken, WaitHandle immediateActionEvent, bool runOnStart = false)
		{
			return Task.Factory.StartNew(() =>
			{
				if (runOnStart)
					action(true);

				while (!abortToken.IsCancellationRequested)
				{
					// Index 0 is abort and index 1 the event; WaitAny returns WaitTimeout on an
					// interval, so the action gets false then.
					var w = WaitHandle.WaitAny(new[] { abortToken.WaitHandle, immediateActionEvent }, pollInterval);
					if (w == 0) // abort
						break;

					action(w == 1);
				}
			}, abortToken, TaskCreationOptions.LongRunning, TaskScheduler.Default);
		}

		/// <summary>Starts a task that calls an action each time the event is signalled.</summary>
		/// <param name="action">the action being invoked each signal.</param>
		/// <param name="abortToken">the cancellation token used to abort.</param>
		/// <param name="actionEvent">supplies the event when signalled will run the action immediately.</param>
		/// <param name="runOnStart">if true the action will be invoked once inside the returned task.</param>
		public static Task Manual(Action<bool> action, CancellationToken abortToken, WaitHandle actionEvent, bool runOnStart = false)
		{
			return Task.Factory.StartNew(() =>
			{
				if (runOnStart)
					action(true);

				while (!abortToken.IsCancellationRequested)
				{
					// There is no timeout here, so the action runs only when the event is
					// signalled; w is always 1 when reached.
					var w = WaitHandle.WaitAny(new[] { abortToken.WaitHandle, actionEvent });
					if (w == 0) // abort
						break;

					action(w == 1);
				}
			}, abortToken, TaskCreationOptions.LongRunning, TaskScheduler.Default);
		}
	}
}
