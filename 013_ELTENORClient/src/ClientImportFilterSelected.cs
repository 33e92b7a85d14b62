/*
 * Values for IClientImportService.FilterSelected; All is zero, so it is the default.
 */
namespace ELTENOR.Client
{
    public enum ClientImportFilterSelected
    {
        All = 0, Selected, Unselected
    }
}
