/*
 * Parses a comma-separated extra string into identity server, server type, scope, client id and
 * client secret; the constructor does all the work and the properties stay read-only afterwards.
 */
using ELTENOR.Library;
using System;
using System.Linq;

namespace LorreTra.ClientModel
{
    /// <summary>
    /// The extra is an extended CSV list
    ///     Format1 - http://identityserverurl,[ClientLocationServerType],[Scope],[ClientId],[ClientSecret]
    ///     Format2 - ClientLocationServerType     "production" "staging" "development"
    ///     Format3 - scope
    /// </summary>
    public class ClientLocationExtra
    {
        public string IdentityServer { get; }
        public ClientLocationServerType ServerType { get; }
        public string Scope { get; }
        public string ClientId { get; }
        public string ClientSecret { get; }

        public ClientLocationExtra(string extra)
        {
            this.IdentityServer = null;
            this.ServerType = ClientLocationServerType.None;
            this.Scope = null;
            this.ClientId = null;
            this.ClientSecret = null;

            // Empty or whitespace input keeps every property null and ServerType at None.
            if (extra.IsEmptyOrWhiteSpace()) return;

            var split = new ELTENOR.Library.CsvRow(extra);
            // Field 0 is trimmed and turned to null when blank, so a blank first field leaves no
            // identity server.
            IdentityServer = split.IndexedItem(0)?.Trim().NullIfEmptyOrWhiteSpace();

            var defaultServerType = ClientLocationServerType.None;
            if(!string.IsNullOrEmpty(this.IdentityServer))
            {
                // Example: a host containing "-staging." gives Staging, one with "-dev." gives
                // Development, and any other host gives Production; with no host the default stays
                // None.
                defaultServerType = this.IdentityServer.Contains("-staging.") ? ClientLocationServerType.Staging : this.IdentityServer.Contains("-dev.") ? ClientLocationServerType.Development : ClientLocationServerType.Production;
            }

            // The host-derived value is passed to ParseEnum as the default for field 1.
            this.ServerType = split.IndexedItem(1).ParseEnum(defaultServerType);
            // Scope, client id and secret come from fields 2 to 4.
            Scope = split.IndexedItem(2)?.Trim().NullIfEmptyOrWhiteSpace();
            ClientId = split.IndexedItem(3)?.Trim().NullIfEmptyOrWhiteSpace();
            ClientSecret = split.IndexedItem(4)?.Trim().NullIfEmptyOrWhiteSpace();
        }
    }
}
