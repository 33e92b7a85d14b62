/*
 * Read-only description of the running application, grouped as app identity, assembly, operating
 * system and cultures, and client or session details such as user agent, accepted language and
 * ids.
 */
namespace ELTENOR.Library.Interfaces
{
    public interface IAppInfo
    {
        string AppId { get; }
        string AppName { get; }
        string AppTitle { get; }
        string AppVersion { get; }

        string AssemblyName { get; }

        string OSInfo { get;  }
        string AppCulture {  get; }
        string OSCulture { get; }

        string ClientInfo { get; }
        string UserAgent {  get; }
        string AcceptLanguage { get; }
        string SessionId { get; }
        string SupportId { get; }
    }
}
