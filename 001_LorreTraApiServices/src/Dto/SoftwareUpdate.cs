namespace LorreTra.ApiServices.Dto
{
    /// <summary>
    /// Re-exposes ELTENOR.Model.SoftwareUpdate under this DTO namespace without adding members.
    /// </summary>
    public class SoftwareUpdate : ELTENOR.Model.SoftwareUpdate
    {
    }
}
