/*
 * Per-entity-type progress counters. The flag on EntityProgressValue defaults to incrementing the
 * value.
 */
using ELTENOR.Model;

namespace LorreTra.ClientModel
{
	public interface IClientActionProgress
	{
		int EntityProgressValue(EntityType entity, bool incValue = true);

		int EntityProgressCount(EntityType entity);
	}
}
