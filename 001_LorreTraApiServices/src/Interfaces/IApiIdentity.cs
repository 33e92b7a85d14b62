namespace LorreTra.ApiServices.Interfaces
{
    /// <summary>
    /// The identity server and the client registration used to sign in.
    /// </summary>
    public interface IApiIdentity
    {
        string Environment { get; }
        string Uri { get; }
        string ClientId { get; }
        string ClientSecret { get; }
        string Scope { get; }
    }

    /// <summary>
    /// Gives the identity to sign in with.
    /// </summary>
    public interface IApiIdentityFactory
    {
        IApiIdentity CreateIdentity();
    }

    /// <summary>
    /// The user name and password to sign in with.
    /// </summary>
    public interface IApiCredentials
    {
        string User { get; }
        string Pwd { get; }
    }
}
