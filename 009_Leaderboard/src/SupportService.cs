/*
 * Saves a support archive through the shared support routine, adding the client's activations when
 * available.
 */
using ELTENOR.Client;
using ELTENOR.Core;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;
using ELTENOR.Library.Utils;
using ELTENOR.Model;
using ELTENOR.WPFClientLibrary;
using Serilog;

namespace Leaderboard
{
    public class SupportService : ISupportService
    {
        public void SaveSupportFile(string filePath)
        {
            // Result waits synchronously for the activations; a null ClientService or Activations
            // passes null instead.
            ELTENOR.Core.Support.SaveSupportFile(
                filePath,
                Services.ClientService?.Activations?.GetCollectionAsync().Result
            );
        }
    }
}
