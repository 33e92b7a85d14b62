/*
 * Lets an exception report whether it came from a timeout.
 */
namespace LorreTra.ClientModel
{
	public interface IExceptionTimeout
	{
		bool IsTimeout { get; }
	}
}
