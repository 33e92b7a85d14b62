namespace LorreTra.ApiServices.Dto
{
    /// <summary>
    /// What the server includes with each test it sends: nothing more, or its trials (with their
    /// results).
    /// </summary>
    public enum TestInclude
    {
        Nothing,
        Trials,
    }
}
