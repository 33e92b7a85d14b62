/*
 * Produces IClientRequest instances for one result type.
 */
namespace LorreTra.ClientModel.Interfaces
{
	public interface IClientRequestFactory<TResult>
	{
		IClientRequest<TResult> CreateRequest();
	}
}
