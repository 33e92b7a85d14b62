/*
 * Chooses whether a transfer failure is raised as Error, the zero default, or ignored.
 */
namespace LorreTra.ClientModel
{
	public enum ClientTransferErrorAction
	{
		Error = 0,

		Ignore = 1,
	}
}
