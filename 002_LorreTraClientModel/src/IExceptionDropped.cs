/*
 * Lets an exception report whether it is flagged as dropped.
 */
namespace LorreTra.ClientModel
{
	public interface IExceptionDropped
	{
		bool IsDropped { get; }
	}
}
