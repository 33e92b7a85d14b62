/*
 * Formats progress for one entity type as "value of count", for example "3 of 10". The incValue
 * argument is passed through to the value lookup.
 */
using ELTENOR.Library;
using ELTENOR.Model;

namespace LorreTra.ClientModel
{
    public static class ClientActionExtensions
    {
        public static string GetProgressString(this IClientActionProgress progress, EntityType entity,
            bool incValue = true)
        {
            return $"{progress.EntityProgressValue(entity, incValue)} of {progress.EntityProgressCount(entity)}";
        }
    }
}
