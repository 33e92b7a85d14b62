/*
 * A parent lists its embedded entities and how many there are.
 */
using System.Collections.Generic;

namespace ELTENOR.Model
{
    public interface IEmbeddedParentEntity
    {
        IEnumerable<IEntity> EmbeddedContained { get; }
        int EmbeddedCount { get; }
    }
}
