using System;
using System.ComponentModel;
using LorreTra.ClientModel;

namespace ELTENOR.Client
{
    /// <summary>
    /// The service interface for the client settings.
    /// </summary>
    /// <remarks>
    /// By defining an interface for client settings
    /// a view model can decouple from the concrete 
    /// implementation.
    /// </remarks>
    public interface IClientSettingsService : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Gets the shared client settings.
        /// </summary>
        ClientSettings Settings { get; }

        /// <summary>
        /// Gets the retrieved and checked client location.
        /// </summary>
        ClientLocation CheckingLocation { get; }

        /// <summary>
        /// Gets the exception on fetching password for location
        /// or null if all is okay.
        /// </summary>
        Exception PwdException { get; }

        /// <summary>
        /// Reset anything setUp to follow a new settings.Location.
        /// </summary>
        /// <returns>The client location based on the client setting.</returns>
        ClientLocation LoadLocation(bool isCsvsAllowed, string insertCsvPath);

        /// <summary>
        /// Auto password.
        /// </summary>
        void AutoLogoutPassword();
    }
}
