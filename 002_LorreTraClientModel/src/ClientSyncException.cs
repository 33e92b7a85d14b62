/*
 * A ClientException subtype that only forwards its message to the base class.
 */
namespace LorreTra.ClientModel
{
    public class ClientSyncException : ClientException
    {
        public ClientSyncException(string message) : base(message) { }
    }
}
