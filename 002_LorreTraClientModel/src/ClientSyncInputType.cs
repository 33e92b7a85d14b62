/*
 * Enumerates kinds of synchronisation input, with None as the zero default.
 */
namespace LorreTra.ClientModel
{
	public enum ClientSyncInputType
	{
		None = 0,

		All = 1,

		Permission = 2,

		Incremental = 3,

		TokenRequest = 4,

		Athletes = 5,

		Tests = 6,

		Remote = 7,

		Local = 8,
	}
}
