namespace ELTENOR.Model
{
    // Loadable entity - transferreded on demand from master

    public interface
        IDemandLoadableEntity : ILoadableEntity, IEntity
    {
        /// <summary>
        /// The loader is called when the entity's data is first needed.
        /// </summary>
        void SetDataLoader(IEntityDataLoader loader);
    }
}
