/*
 * Request base that stores one input and appends it to ToString. For example, Info Load with input
 * 5 prints "Load (5)", and a null input prints "Load ()".
 */
using LorreTra.ClientModel.Interfaces;

namespace LorreTra.ClientModel.Requests
{
	public abstract class InputClientRequest<TInput, TResult> : ClientRequest<TResult>
		where TResult: class
	{
		public TInput Input { get; }

		public InputClientRequest(TInput input)
		{
			this.Input = input;
		}

		public override string ToString()
		{
			return $"{this.Info} ({this.Input})";
		}
	}
}
