/*
 * Names the server tier a client location targets, with None as the zero default.
 */
namespace LorreTra.ClientModel
{
	public enum ClientLocationServerType
	{
		None = 0,

		Production = 1,

		Staging = 2,

		Development = 3,
	}
}
