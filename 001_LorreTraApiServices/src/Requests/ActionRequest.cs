/*
 * Base for requests that perform one client action. ExecuteAsync checks that the input holds an
 * action, runs the subclass's ActionAsync and reports progress under Info. Any exception becomes a
 * failed result rather than being rethrown.
 */
using System;
using System.Threading.Tasks;
using LorreTra.ApiServices.Exceptions;
using LorreTra.ApiServices.Services;
using LorreTra.ClientModel;
using ELTENOR.Library;

namespace LorreTra.ApiServices.Requests
{
	internal abstract class ActionRequest : BaseLorreTraApiRequest<ClientActionResult>
	{
		protected abstract Task<ClientResult<ClientActionResult>> ActionAsync();

		public ActionRequestInput Input { get; }
		public override string Info => Input?.Action?.GetValueInfo(" - ") ?? "No Action";
		public ActionRequest(BaseLorreTraApiService apiService, ActionRequestInput input) : base(apiService)
		{
			Input = input;
		}

		public override async Task<ClientResult<ClientActionResult>> ExecuteAsync()
		{
			using var updater =
				Updater?.SnapshotCount($"Performing {Info}");
			try
			{
				var action = Input?.Action;
				// A missing action is thrown here so the catch below reports it like any other
				// failure.
				if (action == null) throw new ApiTraceException("Invalid input");
				var result = await ActionAsync().ConfigureAwait(false);
				updater?.Value($"Performed {Info}", 1, result.Result.ToProgressState(ProgressState.Success));
				return result;
			}
			catch (Exception ex)
			{
				updater?.Exception($"Failed to perform {Info}", ex);
				return new ClientResult<ClientActionResult>(ex);
			}
		}
	}
}
