/*
 * Database connection settings, saved and loaded, pointed at a local file or a server; a shim
 * holds the current settings and creates blank ones.
 */
using System;

namespace ELTENOR.Model
{
    public interface IDataSettings
    {
        String DatabaseName { get; set; }
        String ServerName { get; set; }
        String ServerUser { get; set; }
        String ServerPwd { get; set; }

        bool IsSet { get; }
        bool IsLocalDatabase { get; }

        void Save();
        bool Load();

        void SetLocalDatabase(String filePath = "");
        /// <summary>
        /// Only serverName is required; database name, user and password default to empty strings.
        /// </summary>
        void SetServerDatabase(string serverName, 
                String databaseName = "",
                String userName = "", 
                String userPwd = "");
    }

    public interface IDataSettingsShim
    {
        IDataSettings GetBlankSettings();
        IDataSettings DataSettings { get; set; }
    }
}
