/*
 * Carries a version string and a status string as a response body.
 */
namespace LorreTra.ApiServices.Dto
{
    public class StatusResponse
    {
        public string Version { get; set; }
        public string Status { get; set; }
    }
}
