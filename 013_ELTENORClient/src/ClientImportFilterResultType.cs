/*
 * Values for IClientImportService.FilterResultType; All is zero, so it is the default.
 */
namespace ELTENOR.Client
{
    public enum ClientImportFilterResultType
    {
        All = 0, Success, Warning, Error                
    }
}
