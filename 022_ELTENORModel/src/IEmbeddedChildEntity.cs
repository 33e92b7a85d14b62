/*
 * An embedded entity reports the EntityId of its containing parent.
 */
namespace ELTENOR.Model
{
    public interface IEmbeddedChildEntity
    {
        EntityId EmbeddedParentId { get; }
    }
}
