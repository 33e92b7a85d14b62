/*
 * Exposes the HTTP status code and message a server returned with an exception.
 */
using System.Net;

namespace LorreTra.ClientModel
{
	public interface IExceptionResponse
	{
		HttpStatusCode ServerResponse { get; }

		string ServerMessage { get; }
	}
}
