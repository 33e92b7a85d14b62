/*
 * Requests loading of an entity's data by EntityId, returning a bool.
 */
namespace ELTENOR.Model
{
    public interface IEntityDataLoader
    {
        bool RequestLoadData(EntityId entityId);
    }
}
