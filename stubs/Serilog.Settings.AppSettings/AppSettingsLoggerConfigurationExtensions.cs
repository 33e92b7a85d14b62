// Stand-in for Serilog.Settings.AppSettings (the package is not served): a small replacement
// written from this project's callers (008 App.xaml.cs, 009 Support.cs: ReadFrom.AppSettings()).
// It reads only these keys of the program's app.config <appSettings>; others are ignored:
//   serilog:minimum-level        Verbose, Debug, Information, Warning, Error or Fatal
//   serilog:write-to:File.path   log file (environment variables such as %LOCALAPPDATA% are expanded),
//                                written by Serilog.Sinks.File
using System;
using System.Collections.Specialized;
using System.Configuration;
using Serilog.Configuration;
using Serilog.Events;

namespace Serilog
{
    public static class AppSettingsLoggerConfigurationExtensions
    {
        public static LoggerConfiguration AppSettings(this LoggerSettingsConfiguration settingConfiguration)
        {
            if (settingConfiguration == null)
            {
                throw new ArgumentNullException(nameof(settingConfiguration));
            }
            return settingConfiguration.Settings(new AppSettingsSettings(ConfigurationManager.AppSettings));
        }

        class AppSettingsSettings : ILoggerSettings
        {
            readonly NameValueCollection _settings;

            public AppSettingsSettings(NameValueCollection settings)
            {
                _settings = settings;
            }

            public void Configure(LoggerConfiguration loggerConfiguration)
            {
                string level = _settings["serilog:minimum-level"];
                if (!string.IsNullOrWhiteSpace(level))
                {
                    if (!Enum.TryParse(level.Trim(), true, out LogEventLevel minimumLevel))
                    {
                        throw new ConfigurationErrorsException("serilog:minimum-level: unknown level " + level);
                    }
                    loggerConfiguration.MinimumLevel.Is(minimumLevel);
                }

                string path = _settings["serilog:write-to:File.path"];
                if (!string.IsNullOrWhiteSpace(path))
                {
                    loggerConfiguration.WriteTo.File(Environment.ExpandEnvironmentVariables(path.Trim()));
                }
            }
        }
    }
}
