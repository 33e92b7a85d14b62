/*
 * Grades a client result as Ok, Warning or Error, with Ok as the zero default.
 */
namespace LorreTra.ClientModel
{
	public enum ClientResultType
	{
		Ok = 0,

		Warning,

		Error
	}
}
