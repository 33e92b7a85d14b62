using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace ELTENOR.Library
{
	/// <summary>Provides extensions for the Task class.</summary>
	public static class TaskUtils
	{
		/// <summary>Converts a bool to a resultant Task bool.</summary>
		/// <param name="result">the boolean value to convert.</param>
		public static Task<bool> FromBool(bool result)
		{
			// Returns cached completed tasks so frequent bool results allocate nothing.
			return result ? TrueTask : FalseTask;
		}

		/// <summary>Gets a completed task with a false result.</summary>
		public static Task<bool> FalseTask { get; } = Task.FromResult(false);

		/// <summary>Gets a completed task with a true result.</summary>
		public static Task<bool> TrueTask { get; } = Task.FromResult(true);

		/// <summary>Gets a completed task with a zero result.</summary>
		public static Task<int> ZeroTask { get; } = Task.FromResult(0);

		/// <summary>Gets a completed task with a result of one.</summary>
		public static Task<int> OneTask { get; } = Task.FromResult(1);

		/// <summary>Converts an integer to a resultant Task int.</summary>
		/// <param name="result">the integer value to convert.</param>
		public static Task<int> FromInt(int result)
		{
			switch (result)
			{
			// Only 0 and 1 are cached; any other value allocates a new completed task.
			case 1: return OneTask;
			case 0: return ZeroTask;
			}
			return Task.FromResult(result);
		}

		/// <summary>Calls the given action on a started task returning it as a task.</summary>
		/// <param name="action">the action to return as a task.</param>
		public static Task FromAction(Action action)
		{
			// The action runs synchronously on the caller's thread; an exception becomes a faulted
			// task instead of propagating.
			try
			{
				action();
				return Task.CompletedTask;
			}
			catch (Exception ex)
			{
				return Task.FromException(ex);
			}
		}

		/// <summary>Calls the given function on a started task returning it as a task.</summary>
		/// <param name="func">the function to return as a task.</param>
		public static Task<TResult> FromFunc<TResult>(Func<TResult> func)
		{
			try
			{
				// The function runs synchronously; an exception from it is stored in the returned
				// task.
				return Task.FromResult(func());
			}
			catch (Exception ex)
			{
				return Task.FromException<TResult>(ex);
			}
		}

		/// <summary>Test the current thread and invokes the action if the Dispatcher supplied is complementing</summary>
		/// <param name="dispatcher">The Dispatcher on which the action method will be invoked</param>
		/// <param name="action">The Method which will perform the action based upon what was entered into the UI</param>
		public static void TestInvoke(this Dispatcher dispatcher, Action action)
		{
			// On the dispatcher's own thread the action runs inline and synchronously; from any
			// other thread it is queued and this returns at once.
			if (Dispatcher.CurrentDispatcher == dispatcher)
				action();
			else
				dispatcher.BeginInvoke(action);
		}

		/// <summary>Test the current thread and invokes the action with the given priority if the Dispatcher supplied is complementing</summary>
		/// <param name="dispatcher">The Dispatcher on which the action method will be invoked</param>
		/// <param name="action">The method which will perform the action based upon what was entered into the UI</param>
		/// <param name="priority">The Priority of the method which will be invoked</param>
		public static void TestInvoke(this Dispatcher dispatcher, Action action, DispatcherPriority priority)
		{
			// The priority applies only when queued; an inline call ignores it.
			if (Dispatcher.CurrentDispatcher == dispatcher)
				action();
			else
				dispatcher.BeginInvoke(action, priority);
		}

		/// <summary>Convert a WaitHandle to a Task.</summary>
		/// <param name="handle">Wait handle to convert</param>
		/// <param name="millisecondsTimeout">Milli-second time-out</param>
		/// <returns>Task</returns>
		public static Task<bool> WaitOneAsync(this WaitHandle handle, int millisecondsTimeout)
		{
			// handle immediate processing of already-signaled handles
			if (handle.WaitOne(0)) return Task.FromResult(true);

			// optimize immediate time-out 
			if (millisecondsTimeout == 0) return Task.FromResult(false);

			// set up a completion source for asynchronous signaling
			var tcs = new TaskCompletionSource<bool>();

			// register a callback that completes the source with true when the handle
			// is signaled and with false on a time-out.
			var threadPoolRegistration =
			ThreadPool.RegisterWaitForSingleObject(
			handle,
			(state, timedOut) => ((TaskCompletionSource<bool>)state).TrySetResult(!timedOut),
			tcs, millisecondsTimeout, true);

			// asynchronously unregister the handle when the completion source
			// is resolved into some state.
			tcs.Task.ContinueWith(_ => threadPoolRegistration.Unregister(null), TaskScheduler.Default);

			// The registration is one-shot, so the callback fires once with true on signal or
			// false on timeout.
			return tcs.Task;
		}

		/// <summary>Performs an exception trace on completion.</summary>
		/// <param name="task">the object instance.</param>
		public static async void FireAndForget(this Task task)
		{
			// Being async void, an exception is logged here and never reaches the caller.
			try
			{
				// configureAwait to remove the warnings.
				await task.ConfigureAwait(false);
			}
			catch (Exception ex)
			{
				// Logged to both Trace and Serilog so the failure is visible in either sink.
				Trace.TraceError(ex.FullMessage());
				Serilog.Log.Error(ex, "FireAndForget exception");
			}
		}

		/// <summary>Performs an exception trace on completion.</summary>
		/// <param name="task">the object instance.</param>
		/// <param name="traceSource">the tracesource used for exception stack output.</param>
		public static async void FireAndForget(this Task task, TraceSource traceSource)
		{
			try
			{
				// configureAwait to remove the warnings.
				await task.ConfigureAwait(false);
			}
			catch (Exception ex)
			{
				// Logged to the given trace source and to Serilog.
				traceSource.TraceExceptionStack(ex, true, "FireAndForget - ", false);
				Serilog.Log.Error(ex, "FireAndForget exception");
			}
		}
	}
}
