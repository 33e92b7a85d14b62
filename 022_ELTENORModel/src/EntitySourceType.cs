/*
 * Source kinds for an entity, implicitly numbered from None as zero.
 */
namespace ELTENOR.Model
{
    public enum EntitySourceType
    {
        None,
        Master,
        Primary,
        Local,
        Offline,
        Import
    }
}
