using System;
using LorreTra.ClientModel;
using ELTENOR.Model;

namespace ELTENOR.Client
{
    /// <summary>
    /// Loads the settings from its storage.
    /// </summary>
    public interface IClientSettingsStore
    {
        /// <summary>
        /// Gets the exception on fetching password 
        /// or null if all is okay.
        /// </summary>
        Exception PwdException { get; }

        /// <summary>
        /// Loads the settings.
        /// </summary>
        /// <param name="settings">The settings to load into.</param>
        /// <param name="loadHistory">True if history should be loaded (false for performance on only history not being needed).</param>
        /// <param name="isCsvsAllowed">True if history locations for local CSVs are allowed.</param>
        /// <returns>True if the history csv files were checked for their presence.</returns>
        bool Load(ClientSettings settings, bool loadHistory = true, bool isCsvsAllowed = true);

        /// <summary>
        /// Saves the settings (except the db password onwards).
        /// </summary>
        /// <param name="settings">The settings to save.</param>
        /// <param name="vapePassword">True if password should be deleted.</param>
        void Save(ClientSettings settings, bool vapePassword = false);

        /// <summary>
        /// Saves just the offline mode to the settings (on change without Save).
        /// </summary>
        void SaveOfflineMode(bool isOfflineMode);

        /// <summary>
        /// Saves just the log on status to settings.
        /// </summary>
        void VapePassword(bool alsoUser = false);

        /// <summary>
        /// Saves user preference for auto logout.
        /// </summary>
        void SaveIsAutoLogout(bool isAutoLogout);
    }
}
