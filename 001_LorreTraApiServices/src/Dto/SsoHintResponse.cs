/*
 * Wraps one SsoHint string as a serializable response body.
 */
namespace LorreTra.ApiServices.Dto
{
    public class SsoHintResponse
    {
        public string SsoHint { get; set; }
    }
}
