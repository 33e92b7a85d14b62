/*
 * A Serilog enricher that adds a version property to each log event. The version comes from the
 * assembly containing AssemblyVersionEnricher and is built once, on first use, then reused.
 * WithAssemblyVersion adds the enricher to a logger configuration.
 */
using Serilog.Core;
using Serilog.Events;
using System;
using System.Reflection;

namespace ELTENOR.Library
{
    public class AssemblyVersionEnricher : ILogEventEnricher
    {
        public const string AssemblyVersionPropertyname = "AssemblyVersion";

        private LogEventProperty cachedProperty;

        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            // The property is created on the first event and cached, so every later event reuses
            // the same instance.
            if (cachedProperty == null)
            {
                var version = GetAssemblyVersion();
                cachedProperty = propertyFactory.CreateProperty(AssemblyVersionPropertyname, version);
            }

            // If an event already has an AssemblyVersion property, it is left unchanged.
            logEvent.AddPropertyIfAbsent(cachedProperty);
        }

        private static string GetAssemblyVersion()
        {
            var ver = Assembly.GetAssembly(typeof(AssemblyVersionEnricher)).GetName().Version;
            return $"{ver.Major}.{ver.Minor}.{ver.Build}";
        }
    }

    public static class AssemblyVersionEnricherExtensions
    {
        public static Serilog.LoggerConfiguration WithAssemblyVersion(
            this Serilog.Configuration.LoggerEnrichmentConfiguration enrichmentConfiguration)
        {
            return enrichmentConfiguration.With(new AssemblyVersionEnricher());
        }
    }
}
