/*
 * Lists the pages of a client data migrator in declared order, from Welcome and the login pages
 * through source setup, selection and work to Results, ClientLog and Support, with None as zero.
 */
using System.Windows;
using LorreTra.ClientModel;
using ELTENOR.Client;
using ELTENOR.Library;
using ELTENOR.Sample;
using ELTENOR.Data;
using Serilog;

namespace ELTENOR.WPFClientLibrary
{
    public enum ClientDataMigratorPageType
    {
        None,
        Welcome,
        NoLogin,
        Login,
        Connecting,
        Permissions,
        FindCsvPaths,
        SourceLogin,
        SourceOptions,
        SourceConnecting,
        SourceTeamSelect,
        Select,
        NoSelect,
        Working,
        Results,
        ClientLog,
        Support
    }
}
