/*
 * Read-only holder that gives an action request its action, its transfer input and a disposable
 * start handle, each stored unchecked.
 */
using System;
using LorreTra.ClientModel;

namespace LorreTra.ApiServices.Requests
{
	internal class ActionRequestInput
	{
		public ClientActionInput Action { get; }
		public ClientTransferInput Input { get; }
		public IDisposable Start { get; }

		public ActionRequestInput(ClientActionInput action, ClientTransferInput input, IDisposable start)
		{
			Action = action;
			Input = input;
			Start = start;
		}
	}
}
