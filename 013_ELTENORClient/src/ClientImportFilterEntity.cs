/*
 * Values for IClientImportService.FilterEntity; All is zero, so it is the default.
 */
namespace ELTENOR.Client
{
    public enum ClientImportFilterEntity
    {
        All = 0, Attributes, Athletes, Recordings, Tests, Media
    }
}
