/*
 * Exception that carries a message plus the EntityId of an owner, exposed read-only as OwnerId.
 */
using ELTENOR.Model;

namespace LorreTra.ClientModel
{
    public class ClientDependsException : ClientException
    {
        public EntityId OwnerId { get; }

        public ClientDependsException(string message, EntityId ownerId) : base(message)
        {
            this.OwnerId = ownerId;
        }
    }
}
