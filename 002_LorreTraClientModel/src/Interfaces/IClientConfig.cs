/*
 * Client settings contract exposing a single flag, IsIgnoreDropped.
 */
namespace LorreTra.ClientModel.Interfaces
{
	public interface IClientConfig
	{
		bool IsIgnoreDropped { get; }
	}
}
