/*
 * Holds the application-wide services as static properties that Init builds once and Dispose tears
 * down. Init creates them in dependency order: settings, dialog, support and debug services,
 * client provider registrations, dispatcher, the client service, services that wrap the client
 * service, and finally the data shim. DataShim being non-null is the signal that Init has
 * completed, so repeated calls do nothing. Dispose works roughly in reverse. The Activation
 * handler rejects an activation whose flags lack APP_FLAGS.
 */
using LorreTra.ClientModel;
using Leaderboard;
using ELTENOR.Client;
using ELTENOR.Core;
using ELTENOR.DataClient;
using ELTENOR.Library;
using ELTENOR.Library.Interfaces;
using ELTENOR.Library.Utils;
using ELTENOR.Model;
using ELTENOR.WebClient;
using ELTENOR.WPFClientLibrary;
using ELTENOR.WPFLibrary;
using System;
using System.Windows;

namespace Leaderboard
{
    /// <summary>
    /// Static Service
    /// </summary>
    /// <remarks>Application Services used internally in avoid of binding</remarks>
    static class Services
    {
        /// <summary>
        /// Activation flags must contain every bit of this mask.
        /// </summary>
        const ushort APP_FLAGS = 256;

        /// <summary>
        /// Application State Service
        /// </summary>
        public static IAppStateService AppStateService
        {
            get;
            private set;
        }

        /// <summary>
        /// Static DataShim for client API access
        /// </summary>
        public static IFullDataShim DataShim
        {
            get;
            private set;
        }

        /// <summary>
        /// Dispatcher Service
        /// </summary>
        public static IDispatcherService DispatcherService
        {
            get;
            private set;
        }

        /// <summary>
        /// ClientSharedSettings
        /// </summary>
        public static ISettings ClientSharedSettings
        {
            get;
            private set;
        }

        public static IClientSettingsService ClientSettingsService
        {
            get;
            private set;
        }

        public static IClientService ClientService
        {
            get;
            private set;
        }

        public static IClientActionLogService ClientActionLogService
        {
            get;
            private set;
        }

        public static IClientProblemService ClientProblemService
        {
            get;
            private set;
        }

        /// <summary>
        /// DownloadService
        /// </summary>
        public static IClientDownloadTestService DownloadTestService
        {
            get;
            private set;
        }

        public static IFileDialogService FileDialogService
        {
            get;
            private set;
        }

        public static ISupportService SupportService
        {
            get;
            private set;
        }

        /// <summary>
        /// Debug Service
        /// </summary>
        public static IClientDebugService DebugService
        {
            get;
            private set;
        }

        static Services()
        {
        }

        internal static void Init()
        {
            // DataShim is assigned last, so an Init that threw partway leaves it null and the next
            // call rebuilds everything from the start.
            if (DataShim != null)
                return;

            ClientSharedSettings = new ClientSharedSettings();
            AppStateService = new AppStateService();

            FileDialogService = new DialogService();
            SupportService = new SupportService();
            DebugService = new ClientDebugService();

            ClientProviderRegister.RegisterDataClient(typeof(ELTENOR.DataClient.DataClient));
            ClientProviderRegister.RegisterWebClient(typeof(ELTENOR.WebClient.WebClient));

            DispatcherService = new DispatcherService();

            ClientService = new ClientService(ClientSharedSettings, DispatcherService);
            ClientSettingsService = new ClientSettingsService(ClientService, new ClientSettingsStore(), DispatcherService);
            ClientActionLogService = new ClientActionLogService(true, false, ClientService);
            ClientProblemService = new ClientProblemService(ClientService);
            // The handler is attached before settings are loaded and the shim is created, so any
            // activation raised from then on is checked.
            ClientService.Activation += ClientService_Activation;
            ClientService.IsLocalCopyNeeded = true;
            ClientService.IsRemoveRecordingData = false;
            ClientService.IsAthleteTestSyncEnabled = false;

            DownloadTestService = new ClientDownloadTestService(ClientService);

            ClientSettingsService.LoadLocation(false, null);

            DataShim = new ClientServiceShim(ClientService, DispatcherService);
        }

        /// <summary>
        /// Each service is copied to a local, its property is nulled and only then is it disposed,
        /// so code reading Services during teardown sees null rather than a disposed instance.
        /// Services built on ClientService are disposed before it.
        /// </summary>
        internal static void Dispose()
        {
            IDisposable disposable = ClientSettingsService as IDisposable;
            ClientSettingsService = null;
            disposable?.Dispose();

            disposable = DownloadTestService as IDisposable;
            DownloadTestService = null;
            disposable?.Dispose();

            ClientService.Activation -= ClientService_Activation;

            disposable = DataShim as IDisposable;
            DataShim = null;
            disposable?.Dispose();

            disposable = ClientProblemService as IDisposable;
            ClientProblemService = null;
            disposable?.Dispose();

            disposable = ClientActionLogService as IDisposable;
            ClientActionLogService = null;
            disposable?.Dispose();

            disposable = ClientService as IDisposable;
            ClientService = null;
            disposable?.Dispose();

            DispatcherService = null;

            disposable = DebugService as IDisposable;
            DebugService = null;
            disposable?.Dispose();

            SupportService = null;

            FileDialogService = null;

            AppStateService = null;
        }

        /// <summary>
        /// Deactivation is ignored. When activated, a bitwise AND with APP_FLAGS must give back
        /// APP_FLAGS. Example: Flags 257 gives 256 and passes, while Flags 255 gives 0 and throws.
        /// The ClientException goes to whatever raised the Activation event.
        /// </summary>
        private static void ClientService_Activation(object sender, ActivationUpdate e)
        {
            if (!e.IsActivated)
                return;

            if ((e.Flags & APP_FLAGS) != APP_FLAGS)
                throw new ClientException("'" + AppInfo.Info.AppName + "' is not included with your current LorreTra licence");
        }
    }
}
