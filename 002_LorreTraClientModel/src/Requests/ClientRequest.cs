/*
 * Base and ready-made request types. ClientRequest leaves Info and ExecuteAsync to subclasses and
 * makes ToString print Info. ErrorClientRequest builds a result from its message and logs one
 * error step when an updater is set. StaticClientRequest hands back one prebuilt result and
 * ignores cancel and updater assignments. Both concrete ExecuteAsync methods return already
 * completed tasks, and they turn exceptions into faulted tasks instead of throwing them.
 */
using System;
using System.Threading.Tasks;
using LorreTra.ClientModel.Interfaces;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;

namespace LorreTra.ClientModel.Requests
{
	public abstract class ClientRequest<TResult> : IClientRequest<TResult>
	{
		public abstract string Info { get; }

		public abstract Task<ClientResult<TResult>> ExecuteAsync();

		public virtual ICancel Cancel { get; set; }

		public virtual IProgressUpdater Updater { get; set; }

		public override string ToString()
		{
			return this.Info;
		}
	}

	internal class ErrorClientRequest<TResult> : ClientRequest<TResult>
		where TResult : class
	{
		private string Message { get; }

		public override string Info { get; }

		public ErrorClientRequest(string info, string message)
		{
			this.Info = info;
			this.Message = message;
		}

		public override Task<ClientResult<TResult>> ExecuteAsync()
		{
			try
			{
				// A null Updater leaves p null, so the using does nothing and the error report
				// below is skipped.
				using var p = this.Updater?.SnapshotCount(null, 1, null, ProgressLogged.Default);

				p?.Error(this.Message, 1);

				return Task.FromResult(new ClientResult<TResult>(this.Message));
			}
			catch (Exception ex)
			{
				// Exceptions from progress reporting reach the caller as a faulted task, not as a
				// synchronous throw.
				return Task.FromException<ClientResult<TResult>>(ex);
			}
		}
	}

	public class StaticClientRequest<TResult> : IClientRequest<TResult>
	{
		public string Info => "Static client request";

		/// <summary>
		/// The setter discards the value, so an assigned cancel object is never consulted.
		/// </summary>
		public ICancel Cancel
		{
			get => null;
			set { }
		}

		public IProgressUpdater Updater
		{
			// Always null, and assignments are dropped, so no progress is ever reported.
			get => null;
			set { }
		}

		private ClientResult<TResult> Result { get; }

		private StaticClientRequest()
		{
		}

		public StaticClientRequest(TResult result)
		{
			this.Result = new ClientResult<TResult>(result, ClientResultType.Ok);
		}

		/// <summary>
		/// Returns the same stored result object on every call.
		/// </summary>
		public Task<ClientResult<TResult>> ExecuteAsync()
		{
			try
			{
				return Task.FromResult(this.Result);
			}
			catch (Exception ex)
			{
				return Task.FromException<ClientResult<TResult>>(ex);
			}
		}

		/// <summary>
		/// Built through the private constructor, so Result stays null and ExecuteAsync completes
		/// with a null result.
		/// </summary>
		public static StaticClientRequest<TResult> DefaultResult { get; } = new StaticClientRequest<TResult>();
	}
}
