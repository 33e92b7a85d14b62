/*
 * Declares two flag enums, each made of single bits and named combinations of them. The bit
 * numbers do not follow declaration order; for example, Error is bit 11, and SyncOptions and
 * AutoLogout are bits 14 and 15.
 */
using System;

using LorreTra.ClientModel;

using ELTENOR.Client;
using ELTENOR.Library;

namespace ELTENOR.WPFClientLibrary
{
    [Flags]
    public enum ClientSettingsViewModelFlag
    {
        None = 0,

        Connection = 1 << 0,
        Progress = 1 << 1,
        Error = 1 << 11,

        History = 1 << 3,
        Location = 1 << 4,

        SyncLocal = 1 << 5,
        SyncOptions = 1 << 14,

        Submit = 1 << 6,
        ShowSubmit = 1 << 12,

        Console = 1 << 7,
        CsvEnabled = 1 << 8,
        CsvOptionEnabled = 1 << 13,

        Licence = 1 << 9,
        ShowLicence = 1 << 10,
        
        AutoLogout = 1 << 15,

        /// <summary>
        /// Detail = bits 0, 1 and 11 = 1 + 2 + 2048 = 2051.
        /// </summary>
        Detail = Connection | Progress | Error,
        Login = Submit | Licence | ShowSubmit | AutoLogout,
        BasicLogin = Login | Detail,
        Import = Location | CsvEnabled | Licence,
        ConfigLogin = Login | History | Location | SyncLocal | SyncOptions | Console | ShowLicence,
        /// <summary>
        /// Bits 0, 1 and 3 through 15, so 65535 - 4 = 65531.
        /// </summary>
        All = Connection | Progress | Error | History | Location | SyncLocal | SyncOptions | Submit | ShowSubmit | Console | CsvEnabled | CsvOptionEnabled | Licence | ShowLicence | AutoLogout,

        /// <summary>
        /// Date settings: no part of this view reads it, so it stays out of All; the login screen
        /// masks it off (ClientLoginViewModel).
        /// </summary>
        DateSettings = 1 << 16
    }

    [Flags]
    public enum ClientSettingsViewModelTypes
    {
        None = 0,

        MelvoZoDatabase = 1 << 0,
        PreClientDatabase = 1 << 7,
        LoadDatabaseFile = 1 << 1,
        UserDatabaseFile = 1 << 8,

        DatabaseService = 1 << 2,
        TestService = 1 << 3,
        WebService = 1 << 4,
        CustomerWebService = 1 << 5,
        StagingWebService = 1 << 9,
        DevelopmentWebService = 1 << 10,
        Other = 1 << 6,

        Local = MelvoZoDatabase | PreClientDatabase | LoadDatabaseFile | UserDatabaseFile,
        Testing = TestService | Other,
        BasicLogin = MelvoZoDatabase | WebService,
        /// <summary>
        /// Both BasicLogin and AdvancedLogin equal MelvoZoDatabase | WebService = 1 + 16 = 17, so
        /// at runtime they compare equal and cannot be told apart.
        /// </summary>
        AdvancedLogin = MelvoZoDatabase | WebService,
        EngineerLogin = MelvoZoDatabase | UserDatabaseFile | WebService | CustomerWebService | StagingWebService | DevelopmentWebService,
        Import = MelvoZoDatabase | LoadDatabaseFile
    }

}
